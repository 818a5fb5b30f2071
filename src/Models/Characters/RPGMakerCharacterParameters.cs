using System;
using System.IO;
using System.Linq;
using BELTEZA.Game.RPG.Models.Characters;
using SkiaSharp;

namespace BELTEZA.Game.RPG.Importer.Models.Characters;

/// <summary>
/// Converts RPG Maker character sheets; the row's version says how its inputs are laid out.
/// </summary>
public class RPGMakerCharacterParameters : CharacterParameters
{
    /// <summary>
    /// The output puts four characters side by side in a row of blocks.
    /// </summary>
    private const int CharactersPerRow = 4;

    public override void Export(CharacterImportModel model)
    {
        var inputs = ImageFiles.Read(model.OutputFile, model.InputFiles);
        try
        {
            if (model.Version == CharacterVersion.Unknown)
                throw new NotSupportedException($"The version {model.Version} is not supported.");

            // The source row of each output row (down, left, right, up) and the source frame of
            // each output frame (step, stand, step).
            int[] rows = model.Version == CharacterVersion.RM2K3 ? [2, 3, 1, 0] : [0, 1, 2, 3];
            int[] frames = model.Version == CharacterVersion.RPGMakerXP ? [1, 0, 3] : [0, 1, 2];

            // Every character as its image, the top-left pixel of its frames and its frame size,
            // left to right then top to bottom within a sheet.
            var characters = inputs.SelectMany(input =>
            {
                bool single = model.Version == CharacterVersion.RPGMakerXP ||
                    (model.Version != CharacterVersion.RM2K3 && Path.GetFileName(input.Path).TrimStart('!').StartsWith('$'));
                int across = single ? 1 : 4, down = single ? 1 : 2;
                int framesAcross = model.Version == CharacterVersion.RPGMakerXP ? 4 : 3;
                int width = input.Image.Width / (across * framesAcross), height = input.Image.Height / (down * 4);
                return Enumerable.Range(0, across * down).Select(i =>
                    (input.Image, X: i % across * framesAcross * width, Y: i / across * 4 * height, Width: width, Height: height));
            }).ToList();

            // Every cell takes the largest frame; a smaller one is drawn centred at its bottom.
            int cellWidth = characters.Max(c => c.Width), cellHeight = characters.Max(c => c.Height);
            using var output = new SKBitmap(
                Math.Min(characters.Count, CharactersPerRow) * 3 * cellWidth,
                (characters.Count + CharactersPerRow - 1) / CharactersPerRow * 4 * cellHeight);
            using (var canvas = new SKCanvas(output))
            {
                canvas.Clear(SKColors.Transparent);
                for (int i = 0; i < characters.Count; i++)
                {
                    var c = characters[i];
                    int left = i % CharactersPerRow * 3 * cellWidth, top = i / CharactersPerRow * 4 * cellHeight;
                    for (int row = 0; row < 4; row++)
                        for (int frame = 0; frame < 3; frame++)
                            ImageFiles.Copy(canvas, c.Image,
                                SKRectI.Create(c.X + frames[frame] * c.Width, c.Y + rows[row] * c.Height, c.Width, c.Height),
                                left + frame * cellWidth + (cellWidth - c.Width) / 2,
                                top + row * cellHeight + cellHeight - c.Height);
                }
            }
            ImageFiles.Write(output, model.OutputFile);
        }
        finally
        {
            inputs.ForEach(input => input.Image?.Dispose());
        }
    }
}
