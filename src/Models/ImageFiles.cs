using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SkiaSharp;

namespace BELTEZA.Game.RPG.Importer.Models;

/// <summary>
/// Reads a row's input images and writes its output PNG, for the tileset and character conversions.
/// </summary>
public static class ImageFiles
{
    private static readonly SKPaint CopyPaint = new SKPaint { BlendMode = SKBlendMode.Src };

    /// <summary>
    /// Checks the output path, then reads every input file in order.
    /// </summary>
    /// <exception cref="ArgumentException">The output path is null or empty.</exception>
    /// <exception cref="FileNotFoundException">An input file does not exist; its FileName is the path.</exception>
    public static List<(string Path, SKBitmap Image)> Read(string outputFile, IEnumerable<ValueContainer<string>> inputFiles)
    {
        if (string.IsNullOrEmpty(outputFile))
            throw new ArgumentException("An output file is needed.", nameof(outputFile));

        var paths = inputFiles.Select(f => f.Data).ToList();
        foreach (var path in paths)
            if (!File.Exists(path))
                throw new FileNotFoundException("The file does not exist.", path);

        return paths.Select(p => (p, SKBitmap.Decode(p))).ToList();
    }

    /// <summary>
    /// Copies a part of an image, its pixels unchanged, to (x, y) on the canvas.
    /// </summary>
    public static void Copy(SKCanvas canvas, SKBitmap image, SKRectI source, int x, int y) =>
        canvas.DrawBitmap(image, source, SKRect.Create(x, y, source.Width, source.Height), CopyPaint);

    public static void Write(SKBitmap output, string path)
    {
        using var data = output.Encode(SKEncodedImageFormat.Png, 100);
        using var stream = File.Create(path);
        data.SaveTo(stream);
    }
}
