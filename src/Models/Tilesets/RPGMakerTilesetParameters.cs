using System;
using System.Collections.Generic;
using System.Linq;
using BELTEZA.Game.RPG.Models.Tilesets;
using Newtonsoft.Json;
using SkiaSharp;

namespace BELTEZA.Game.RPG.Importer.Models.Tilesets;

/// <summary>
/// The settings of an RPG Maker tileset row: which sheet its inputs are and the tile size they are cut at.
/// </summary>
public class RPGMakerTilesetParameters : TilesetParameters
{
    private RPGMakerTileSheet sheet;
    public RPGMakerTileSheet Sheet { get => sheet; set => UpdateProperty(ref sheet, value, nameof(Sheet), nameof(IsA3)); }

    /// <summary>
    /// An A3 sheet is read either as walls (Terraforming) or as whole tiles (Structural).
    /// </summary>
    [JsonIgnore]
    public bool IsA3 => Sheet == RPGMakerTileSheet.A3;

    private bool isStructural;
    public bool IsStructural { get => isStructural; set => UpdateProperty(ref isStructural, value, nameof(IsStructural), nameof(IsTerraforming)); }

    /// <summary>
    /// The other side of <see cref="IsStructural"/>, for the second radio button; the default.
    /// </summary>
    [JsonIgnore]
    public bool IsTerraforming { get => !IsStructural; set => IsStructural = !value; }

    /// <summary>
    /// Shows the MZ tile-size choice; the row sets it from its version, so it is not saved.
    /// </summary>
    private bool isMZ;
    [JsonIgnore]
    public bool IsMZ { get => isMZ; set => UpdateProperty(ref isMZ, value); }

    public override int[] SupportedTileSizes => Version switch
    {
        TilesetVersion.RPGMakerXP or TilesetVersion.RPGMakerVX or TilesetVersion.RPGMakerVXAce => [32],
        TilesetVersion.RPGMakerMV => [48],
        TilesetVersion.MZ => [48, 32, 24, 16],
        _ => [],
    };

    /// <summary>
    /// The output holds whole tiles, 8 to a row; an autotile block starts a new row.
    /// </summary>
    private const int TilesPerRow = 8;

    /// <summary>
    /// The shape tables: for each shape, the [qx, qy] quarter of the block drawn into the tile's
    /// top-left, top-right, bottom-left and bottom-right quarters.
    /// </summary>
    private static readonly int[][] Floor =
    [
        [2, 4, 1, 4, 2, 3, 1, 3], [2, 0, 1, 4, 2, 3, 1, 3], [2, 4, 3, 0, 2, 3, 1, 3], [2, 0, 3, 0, 2, 3, 1, 3],
        [2, 4, 1, 4, 2, 3, 3, 1], [2, 0, 1, 4, 2, 3, 3, 1], [2, 4, 3, 0, 2, 3, 3, 1], [2, 0, 3, 0, 2, 3, 3, 1],
        [2, 4, 1, 4, 2, 1, 1, 3], [2, 0, 1, 4, 2, 1, 1, 3], [2, 4, 3, 0, 2, 1, 1, 3], [2, 0, 3, 0, 2, 1, 1, 3],
        [2, 4, 1, 4, 2, 1, 3, 1], [2, 0, 1, 4, 2, 1, 3, 1], [2, 4, 3, 0, 2, 1, 3, 1], [2, 0, 3, 0, 2, 1, 3, 1],
        [0, 4, 1, 4, 0, 3, 1, 3], [0, 4, 3, 0, 0, 3, 1, 3], [0, 4, 1, 4, 0, 3, 3, 1], [0, 4, 3, 0, 0, 3, 3, 1],
        [2, 2, 1, 2, 2, 3, 1, 3], [2, 2, 1, 2, 2, 3, 3, 1], [2, 2, 1, 2, 2, 1, 1, 3], [2, 2, 1, 2, 2, 1, 3, 1],
        [2, 4, 3, 4, 2, 3, 3, 3], [2, 4, 3, 4, 2, 1, 3, 3], [2, 0, 3, 4, 2, 3, 3, 3], [2, 0, 3, 4, 2, 1, 3, 3],
        [2, 4, 1, 4, 2, 5, 1, 5], [2, 0, 1, 4, 2, 5, 1, 5], [2, 4, 3, 0, 2, 5, 1, 5], [2, 0, 3, 0, 2, 5, 1, 5],
        [0, 4, 3, 4, 0, 3, 3, 3], [2, 2, 1, 2, 2, 5, 1, 5], [0, 2, 1, 2, 0, 3, 1, 3], [0, 2, 1, 2, 0, 3, 3, 1],
        [2, 2, 3, 2, 2, 3, 3, 3], [2, 2, 3, 2, 2, 1, 3, 3], [2, 4, 3, 4, 2, 5, 3, 5], [2, 0, 3, 4, 2, 5, 3, 5],
        [0, 4, 1, 4, 0, 5, 1, 5], [0, 4, 3, 0, 0, 5, 1, 5], [0, 2, 3, 2, 0, 3, 3, 3], [0, 2, 1, 2, 0, 5, 1, 5],
        [0, 4, 3, 4, 0, 5, 3, 5], [2, 2, 3, 2, 2, 5, 3, 5], [0, 2, 3, 2, 0, 5, 3, 5], [0, 0, 1, 0, 0, 1, 1, 1],
    ];

    private static readonly int[][] Wall =
    [
        [2, 2, 1, 2, 2, 1, 1, 1], [0, 2, 1, 2, 0, 1, 1, 1], [2, 0, 1, 0, 2, 1, 1, 1], [0, 0, 1, 0, 0, 1, 1, 1],
        [2, 2, 3, 2, 2, 1, 3, 1], [0, 2, 3, 2, 0, 1, 3, 1], [2, 0, 3, 0, 2, 1, 3, 1], [0, 0, 3, 0, 0, 1, 3, 1],
        [2, 2, 1, 2, 2, 3, 1, 3], [0, 2, 1, 2, 0, 3, 1, 3], [2, 0, 1, 0, 2, 3, 1, 3], [0, 0, 1, 0, 0, 3, 1, 3],
        [2, 2, 3, 2, 2, 3, 3, 3], [0, 2, 3, 2, 0, 3, 3, 3], [2, 0, 3, 0, 2, 3, 3, 3], [0, 0, 3, 0, 0, 3, 3, 3],
    ];

    private static readonly int[][] Waterfall =
    [
        [2, 0, 1, 0, 2, 1, 1, 1], [0, 0, 1, 0, 0, 1, 1, 1], [2, 0, 3, 0, 2, 1, 3, 1], [0, 0, 3, 0, 0, 1, 3, 1],
    ];

    /// <summary>
    /// Where a FLOOR block's quarter columns and rows lie in an XP autotile frame, in quarters.
    /// </summary>
    private static readonly int[] XPColumns = [0, 1, 4, 5];
    private static readonly int[] XPRows = [0, 1, 2, 3, 6, 7];

    /// <summary>
    /// An output tile: one part of the image drawn whole, or four quarters; it may start a new row.
    /// </summary>
    private sealed record Tile(SKBitmap Image, SKRectI[] Parts, bool StartsRow);

    /// <summary>
    /// The size of an autotile quarter.
    /// </summary>
    private int Half => TileSize / 2;

    public override void Export(TilesetImportModel model)
    {
        var inputs = ImageFiles.Read(model.OutputFile, model.InputFiles);
        try
        {
            var tiles = inputs.SelectMany(input => Cut(input.Image)).ToList();

            // Places the tiles 8 to a row, a tile that starts a row going to the next one.
            var places = new List<(Tile Tile, int Column, int Row)>();
            int column = 0, row = 0;
            foreach (var tile in tiles)
            {
                if (tile.StartsRow && column > 0)
                    (column, row) = (0, row + 1);
                places.Add((tile, column, row));
                if (++column == TilesPerRow)
                    (column, row) = (0, row + 1);
            }

            using var output = new SKBitmap(TilesPerRow * TileSize, (column > 0 ? row + 1 : row) * TileSize);
            using (var canvas = new SKCanvas(output))
            {
                canvas.Clear(SKColors.Transparent);
                foreach (var (tile, x, y) in places)
                    for (int i = 0; i < tile.Parts.Length; i++)
                        ImageFiles.Copy(canvas, tile.Image, tile.Parts[i], x * TileSize + i % 2 * Half, y * TileSize + i / 2 * Half);
            }
            ImageFiles.Write(output, model.OutputFile);
        }
        finally
        {
            inputs.ForEach(input => input.Image?.Dispose());
        }
    }

    /// <summary>
    /// The output tiles of one input image.
    /// </summary>
    private IEnumerable<Tile> Cut(SKBitmap image)
    {
        bool autotiles = Sheet is RPGMakerTileSheet.A1 or RPGMakerTileSheet.A2 or RPGMakerTileSheet.A4 || (IsA3 && IsTerraforming);
        if (!autotiles)
            return WholeTiles(image);

        if (Version == TilesetVersion.RPGMakerXP)
        {
            // An XP autotile file holds frames of 3 x 4 tiles side by side, each read as a floor block.
            return Enumerable.Range(0, image.Width / (3 * TileSize)).SelectMany(frame =>
                Expand(image, Floor, (qx, qy) => new SKPointI(frame * 3 * TileSize + XPColumns[qx] * Half, XPRows[qy] * Half)));
        }
        return Blocks().SelectMany(block =>
            Expand(image, block.Shapes, (qx, qy) => new SKPointI((block.X * 2 + qx) * Half, (block.Y * 2 + qy) * Half)));
    }

    /// <summary>
    /// The sheet's whole tiles in palette order: columns 0 to 7 of every row, top to bottom, then
    /// columns 8 to 15 of every row.
    /// </summary>
    private IEnumerable<Tile> WholeTiles(SKBitmap image)
    {
        int columns = image.Width / TileSize, rows = image.Height / TileSize;
        for (int first = 0; first < columns; first += TilesPerRow)
            for (int y = 0; y < rows; y++)
                for (int x = first; x < Math.Min(first + TilesPerRow, columns); x++)
                    yield return new Tile(image, [SKRectI.Create(x * TileSize, y * TileSize, TileSize, TileSize)], false);
    }

    /// <summary>
    /// Every shape of one autotile block, each tile drawn quarter by quarter; nothing where the
    /// block does not lie wholly inside the image.
    /// </summary>
    /// <param name="quarter">The top-left pixel of the block's quarter (qx, qy).</param>
    private List<Tile> Expand(SKBitmap image, int[][] shapes, Func<int, int, SKPointI> quarter)
    {
        var tiles = shapes.Select((shape, index) => new Tile(image,
            Enumerable.Range(0, 4).Select(i => SKRectI.Create(quarter(shape[2 * i], shape[2 * i + 1]), new SKSizeI(Half, Half))).ToArray(),
            index == 0)).ToList();
        var bounds = SKRectI.Create(image.Width, image.Height);
        return tiles.All(tile => tile.Parts.All(bounds.Contains)) ? tiles : [];
    }

    /// <summary>
    /// The sheet's autotile blocks in kind order, each as its top-left tile and its shape table;
    /// an animated A1 kind gives its frames 0, 1 and 2 in turn.
    /// </summary>
    private IEnumerable<(int X, int Y, int[][] Shapes)> Blocks()
    {
        switch (Sheet)
        {
            case RPGMakerTileSheet.A1:
                for (int kind = 0; kind < 16; kind++)
                {
                    int tx = kind % 8, ty = kind / 8;
                    int x = kind < 4 ? kind / 2 * 6 : tx / 4 * 8;
                    int y = kind < 4 ? kind % 2 * 3 : ty * 6 + tx / 2 % 2 * 3;
                    if (kind is 2 or 3)
                    {
                        yield return (x, y, Floor);
                        continue;
                    }
                    for (int frame = 0; frame < 3; frame++)
                        yield return kind >= 4 && kind % 2 == 1 ? (x + 6, y + frame, Waterfall) : (x + 2 * frame, y, Floor);
                }
                break;
            case RPGMakerTileSheet.A2:
                for (int kind = 0; kind < 32; kind++)
                    yield return (kind % 8 * 2, kind / 8 * 3, Floor);
                break;
            case RPGMakerTileSheet.A3:
                for (int kind = 0; kind < 32; kind++)
                    yield return (kind % 8 * 2, kind / 8 * 2, Wall);
                break;
            case RPGMakerTileSheet.A4:
                // Rows 0, 2 and 4 are wall tops (floor blocks), rows 1, 3 and 5 wall sides.
                for (int kind = 0; kind < 48; kind++)
                {
                    int ty = kind / 8;
                    yield return (kind % 8 * 2, ty / 2 * 5 + ty % 2 * 3, ty % 2 == 0 ? Floor : Wall);
                }
                break;
        }
    }
}
