/*
 * Exports one-row character lists to PNG files. Each check compares an output frame's centre pixel
 * with the colour that Images.Colour gives the source frame's column and row, so row order, frame
 * order, single-character sheets, cell sizing and centring can each be told apart. Other checks
 * cover the output size and the errors for a missing output, a missing input and an unknown
 * version.
 */
using System;
using System.IO;
using BELTEZA.Game.RPG.Importer.Models;
using SkiaSharp;
using Xunit;

namespace BELTEZA.Game.RPG.Importer.Tests;

public class CharacterExportTests
{
    [Fact]
    public void RM2K3CharsetGivesEightCharactersWithRowsDownLeftRightUp()
    {
        // 4 x 2 characters, each 3 frames x 4 rows (up, right, down, left) of 3 x 4 pixels.
        var row = Row(CharacterVersion.RM2K3, Images.Write("charset.png", 36, 32, 3, 4));

        row.Parameters.Export(row);

        using var output = SKBitmap.Decode(row.OutputFile);
        // Each frame is 36 / (4 × 3) = 3 by 32 / (2 × 4) = 4. Eight characters, four to an output
        // row, give 4 × 3 × 3 = 36 by 2 × 4 × 4 = 32.
        Assert.Equal((36, 32), (output.Width, output.Height));
        // RM2K3 takes output rows down, left, right, up from source rows 2, 3, 1, 0, so output row
        // 0 comes from source row 2.
        AssertFrame(output, 3, 4, character: 0, row: 0, frame: 0, source: (0, 2));
        AssertFrame(output, 3, 4, character: 0, row: 3, frame: 2, source: (2, 0));
        AssertFrame(output, 3, 4, character: 3, row: 2, frame: 0, source: (9, 1));
        // Character 5 is second in the sheet's lower half, so its frames start at column 3, row 4.
        // Row 1 (source row 3) frame 1 is therefore source frame (4, 7).
        AssertFrame(output, 3, 4, character: 5, row: 1, frame: 1, source: (4, 7));
    }

    [Fact]
    public void DollarSheetAfterAnExclamationMarkHoldsOneCharacter()
    {
        var row = Row(CharacterVersion.RPGMakerMV, Images.Write("!$door.png", 12, 16, 4, 4));

        row.Parameters.Export(row);

        using var output = SKBitmap.Decode(row.OutputFile);
        // The '!' is trimmed before the '$' test, so the whole sheet is one character of 12 / 3 by
        // 16 / 4 = 4 x 4 frames, and it fills one 12 x 16 block.
        Assert.Equal((12, 16), (output.Width, output.Height));
        AssertFrame(output, 4, 4, character: 0, row: 1, frame: 0, source: (0, 1));
        AssertFrame(output, 4, 4, character: 0, row: 3, frame: 2, source: (2, 3));
    }

    [Fact]
    public void XPCharacterGivesItsFramesOneZeroAndThree()
    {
        var row = Row(CharacterVersion.RPGMakerXP, Images.Write("hero.png", 16, 16, 4, 4));

        row.Parameters.Export(row);

        using var output = SKBitmap.Decode(row.OutputFile);
        // XP reads four frames across, 16 / 4 = 4 pixels wide, but writes only three, so the
        // output is 3 × 4 = 12 wide.
        Assert.Equal((12, 16), (output.Width, output.Height));
        // XP's output frames come from source frames 1, 0 and 3 in that order.
        AssertFrame(output, 4, 4, character: 0, row: 2, frame: 0, source: (1, 2));
        AssertFrame(output, 4, 4, character: 0, row: 2, frame: 1, source: (0, 2));
        AssertFrame(output, 4, 4, character: 0, row: 2, frame: 2, source: (3, 2));
    }

    [Fact]
    public void SmallerFramesAreCentredAtTheBottomOfTheLargestCell()
    {
        var row = Row(CharacterVersion.RPGMakerMV, Images.Write("$small.png", 6, 8, 2, 2));
        row.InputFiles.Add(new ValueContainer<string>(Images.Write("$big.png", 12, 24, 4, 6)));

        row.Parameters.Export(row);

        using var output = SKBitmap.Decode(row.OutputFile);
        // Cells take the big character's 4 x 6 frame, so two characters give 2 × 3 × 4 = 24 by 4 ×
        // 6 = 24.
        Assert.Equal((24, 24), (output.Width, output.Height));
        // The small character's frame 1 of row 2 lies at (4 + 1, 12 + 4) in its 4 x 6 cell.
        Assert.Equal(Images.Colour(1, 2), output.GetPixel(5, 16));
        Assert.Equal(Images.Colour(1, 2), output.GetPixel(6, 17));
        // The 2 x 2 frame sits (4 − 2) / 2 = 1 pixel in from its cell's left edge and flush with
        // the cell's bottom. The column to its left and the row above it stay transparent.
        Assert.Equal(0, output.GetPixel(4, 16).Alpha);
        Assert.Equal(0, output.GetPixel(5, 15).Alpha);
        AssertFrame(output, 4, 6, character: 1, row: 2, frame: 1, source: (1, 2));
    }

    [Fact]
    public void ErrorsNameTheMissingOutputTheMissingInputAndAnUnknownVersion()
    {
        var row = Row(CharacterVersion.RM2K3, "/nonexistent/charset.png");
        row.OutputFile = null;
        // The output path is checked before the inputs, so the missing input does not hide this
        // error.
        Assert.Throws<ArgumentException>(() => row.Parameters.Export(row));

        row.OutputFile = Images.Output();
        Assert.Equal("/nonexistent/charset.png", Assert.Throws<FileNotFoundException>(() => row.Parameters.Export(row)).FileName);

        row = Row(CharacterVersion.Unknown, Images.Write("charset.png", 36, 32, 3, 4));
        Assert.Contains("not supported", Assert.Throws<NotSupportedException>(() => row.Parameters.Export(row)).Message);
        // The version is checked after the inputs are read but before anything is drawn, so no
        // output file gets written.
        Assert.False(File.Exists(row.OutputFile));
    }

    /// <summary>
    /// A row as the Character tab makes it, with one input.
    /// </summary>
    private static CharacterImportModel Row(CharacterVersion version, string input)
    {
        var row = new CharacterImportModel { Version = version, OutputFile = Images.Output() };
        row.InputFiles.Add(new ValueContainer<string>(input));
        return row;
    }

    /// <summary>
    /// Checks that the output frame of a character's row and frame came from the input's frame at <paramref name="source"/>.
    /// </summary>
    private static void AssertFrame(SKBitmap output, int cellWidth, int cellHeight, int character, int row, int frame, (int X, int Y) source) =>
        Assert.Equal(Images.Colour(source.X, source.Y), output.GetPixel(
            character % 4 * 3 * cellWidth + frame * cellWidth + cellWidth / 2,
            character / 4 * 4 * cellHeight + row * cellHeight + cellHeight / 2));
}
