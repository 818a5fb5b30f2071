/*
 * Tests push synthetic PNGs through TilesetImportModel rows and Parameters.Export, then decode the
 * output and sample pixels. Each input cell has its own colour, so a sample shows which input
 * quarter or tile landed where. Output is read as tiles laid eight to a row.
 */
using System;
using System.IO;
using BELTEZA.Game.RPG.Importer.Models;
using BELTEZA.Game.RPG.Importer.Models.Tilesets;
using SkiaSharp;
using Xunit;

namespace BELTEZA.Game.RPG.Importer.Tests;

/// <summary>
/// Test images: each pixel's colour tells which cell (a quarter or a frame) of its image it came from.
/// </summary>
internal static class Images
{
    /// <summary>
    /// Channels step by 20 from 10, so cell (2,4) gives (50, 90, 128); indexes above 12 wrap
    /// through the byte cast, 15 giving 54.
    /// </summary>
    public static SKColor Colour(int a, int b) => new SKColor((byte)(a * 20 + 10), (byte)(b * 20 + 10), 128);

    /// <summary>
    /// Writes a PNG of cells of the given size, each coloured after its column and row, in a folder of its own.
    /// </summary>
    public static string Write(string name, int width, int height, int cellWidth, int cellHeight)
    {
        // A fresh temporary folder per call keeps equal names from different tests apart.
        var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, name);
        using var image = new SKBitmap(width, height);
        for (int x = 0; x < width; x++)
            for (int y = 0; y < height; y++)
                image.SetPixel(x, y, Colour(x / cellWidth, y / cellHeight));
        using var data = image.Encode(SKEncodedImageFormat.Png, 100);
        File.WriteAllBytes(path, data.ToArray());
        return path;
    }

    public static string Output() => Path.Combine(Directory.CreateTempSubdirectory().FullName, "out.png");
}

public class TilesetExportTests
{
    [Fact]
    public void A2BlockExpandsIntoItsFortyEightShapes()
    {
        // The 8-pixel cells are quarters of 16-pixel tiles, so the 4×6-quarter image is one A2
        // block; 128×96 holds its 48 shapes at eight per row.
        var row = Row(TilesetVersion.MZ, RPGMakerTileSheet.A2, 16, Images.Write("a2.png", 32, 48, 8, 8));

        row.Parameters.Export(row);

        using var output = SKBitmap.Decode(row.OutputFile);
        Assert.Equal((128, 96), (output.Width, output.Height));
        AssertShape(output, 16, 0, [2, 4, 1, 4, 2, 3, 1, 3]);
        AssertShape(output, 16, 20, [2, 2, 1, 2, 2, 3, 1, 3]);
        AssertShape(output, 16, 33, [2, 2, 1, 2, 2, 5, 1, 5]);
        AssertShape(output, 16, 47, [0, 0, 1, 0, 0, 1, 1, 1]);
    }

    [Fact]
    public void WholeTilesFollowThePaletteOrder()
    {
        var row = Row(TilesetVersion.MZ, RPGMakerTileSheet.B, 16, Images.Write("b.png", 256, 32, 16, 16));

        row.Parameters.Export(row);

        using var output = SKBitmap.Decode(row.OutputFile);
        Assert.Equal((128, 64), (output.Width, output.Height));
        // Input columns 0–7 fill output rows 0–1 and columns 8–15 fill rows 2–3, so tile (15,1)
        // lands at output row 3, column 7.
        Assert.Equal(Images.Colour(7, 0), output.GetPixel(7 * 16 + 8, 8));
        Assert.Equal(Images.Colour(0, 1), output.GetPixel(8, 16 + 8));
        Assert.Equal(Images.Colour(8, 0), output.GetPixel(8, 32 + 8));
        Assert.Equal(Images.Colour(15, 1), output.GetPixel(7 * 16 + 8, 48 + 8));
    }

    [Fact]
    public void A3IsExpandedAsWallsWhenTerraformingAndCopiedWholeWhenStructural()
    {
        // The 4×4 quarters form one 2×2-tile wall block, expanded into 16 wall shapes on two rows.
        var row = Row(TilesetVersion.MZ, RPGMakerTileSheet.A3, 16, Images.Write("a3.png", 32, 32, 8, 8));

        row.Parameters.Export(row);
        // Scoped so this decode is disposed before the second export writes the same OutputFile.
        using (var walls = SKBitmap.Decode(row.OutputFile))
        {
            Assert.Equal((128, 32), (walls.Width, walls.Height));
            AssertShape(walls, 16, 0, [2, 2, 1, 2, 2, 1, 1, 1]);
            AssertShape(walls, 16, 15, [0, 0, 3, 0, 0, 3, 3, 3]);
        }

        ((RPGMakerTilesetParameters)row.Parameters).IsStructural = true;
        row.Parameters.Export(row);
        using var whole = SKBitmap.Decode(row.OutputFile);
        // As a structural sheet the block is copied whole onto one row of eight, and tile 1 is the
        // input's top-right tile.
        Assert.Equal((128, 16), (whole.Width, whole.Height));
        AssertShape(whole, 16, 1, [2, 0, 3, 0, 2, 1, 3, 1]);
    }

    [Fact]
    public void XPAutotileExpandsEachFrameAsAFloorBlockOnRowsOfItsOwn()
    {
        // With 32-pixel tiles the 16-pixel cells are quarters; 192 pixels wide holds two 96-pixel
        // frames, each expanded into 48 shapes on six rows, hence 256×384.
        var row = Row(TilesetVersion.RPGMakerXP, RPGMakerTileSheet.A1, 32, Images.Write("water.png", 192, 128, 16, 16));

        row.Parameters.Export(row);

        using var output = SKBitmap.Decode(row.OutputFile);
        Assert.Equal((256, 384), (output.Width, output.Height));
        AssertShape(output, 32, 47, [0, 0, 1, 0, 0, 1, 1, 1]);
        // Shape 0 of the second frame: floor quarters [2,4][1,4][2,3][1,3], 6 quarters to the right.
        AssertShape(output, 32, 48, [10, 6, 7, 6, 10, 3, 7, 3]);
    }

    [Fact]
    public void MissingOutputIsCheckedBeforeAMissingInput()
    {
        var row = Row(TilesetVersion.MZ, RPGMakerTileSheet.B, 16, "/nonexistent/b.png");
        row.OutputFile = string.Empty;
        // An empty OutputFile fails with ArgumentException although the input is missing too,
        // showing the output is checked first.
        Assert.Throws<ArgumentException>(() => row.Parameters.Export(row));

        row.OutputFile = Images.Output();
        Assert.Equal("/nonexistent/b.png", Assert.Throws<FileNotFoundException>(() => row.Parameters.Export(row)).FileName);
    }

    /// <summary>
    /// A row as the Tileset tab makes it: the version set, then the sheet and tile size chosen.
    /// </summary>
    private static TilesetImportModel Row(TilesetVersion version, RPGMakerTileSheet sheet, int tileSize, string input)
    {
        var row = new TilesetImportModel { Version = version, OutputFile = Images.Output() };
        row.InputFiles.Add(new ValueContainer<string>(input));
        ((RPGMakerTilesetParameters)row.Parameters).Sheet = sheet;
        row.Parameters.TileSize = tileSize;
        return row;
    }

    /// <summary>
    /// Checks that output tile <paramref name="index"/> holds, quarter by quarter, the input's
    /// quarters at the given [qx, qy].
    /// </summary>
    private static void AssertShape(SKBitmap output, int tileSize, int index, int[] quarters)
    {
        int half = tileSize / 2;
        // Quarters go top-left, top-right, bottom-left, bottom-right, sampled at their centres:
        // tile size 16, index 20, i = 3 gives (64 + 8 + 4, 32 + 8 + 4) = (76, 44).
        for (int i = 0; i < 4; i++)
            Assert.Equal(Images.Colour(quarters[2 * i], quarters[2 * i + 1]),
                output.GetPixel(index % 8 * tileSize + i % 2 * half + half / 2, index / 8 * tileSize + i / 2 * half + half / 2));
    }
}
