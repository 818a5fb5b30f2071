/*
 * Drives both tabs through their commands in a headless Avalonia app and checks the rows their
 * views list. It covers adding, cloning, removing and resetting rows, saving and loading lists as
 * JSON, and how a tileset row's parameters follow its version. Each tab is first shown in a window
 * so its ListBox's items can be read back. Dispatcher jobs are run before checks that depend on
 * queued UI work.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using BELTEZA.Game.Editors.Shared.ViewModels;
using BELTEZA.Game.RPG.Importer.Models;
using BELTEZA.Game.RPG.Importer.Models.Characters;
using BELTEZA.Game.RPG.Importer.Models.Tilesets;
using BELTEZA.Game.RPG.Importer.ViewModels;
using BELTEZA.Game.Shared.Extensions;
using Xunit;

namespace BELTEZA.Game.RPG.Importer.Tests;

/// <summary>
/// The rows of both tabs. These run in the program's App, whose ShellViewModel has set the serializer up.
/// </summary>
public class RowTests
{
    [AvaloniaFact]
    public void RowsAreAddedClonedRemovedAndResetOnBothTabs()
    {
        var tileset = new TilesetViewModel();
        // Changing the output of the second row makes it differ from a fresh row, so its clone can
        // be told apart by its JSON.
        var tilesetRows = AddCloneRemove<TilesetImportModel>(tileset, tileset.AddCommand, tileset.CloneCommand, tileset.RemoveCommand, row => row.OutputFile = "b.png");
        Assert.All(tilesetRows, row => Assert.Equal(TilesetVersion.MZ, row.Version));
        // The kept rows are the second added row and its clone. A newly added row holds one input
        // whose path is empty.
        Assert.Equal(string.Empty, Assert.Single(tilesetRows[0].InputFiles).Data);

        var character = new CharacterViewModel();
        var characterRows = AddCloneRemove<CharacterImportModel>(character, character.AddCommand, character.CloneCommand, character.RemoveCommand, row => row.OutputFile = "b.png");
        Assert.All(characterRows, row => Assert.Equal(CharacterVersion.RM2K3, row.Version));
        Assert.Equal(string.Empty, Assert.Single(characterRows[0].InputFiles).Data);
    }

    [AvaloniaFact]
    public void SavedListLoadsBackWithEachRowsVersionFilesAndParameters()
    {
        var tilesetRow = new TilesetImportModel { Version = TilesetVersion.MZ, OutputFile = "out.png" };
        tilesetRow.InputFiles.Add(new ValueContainer<string>("a2.png"));
        tilesetRow.InputFiles.Add(new ValueContainer<string>("a3.bmp"));
        var parameters = (RPGMakerTilesetParameters)tilesetRow.Parameters;
        parameters.Sheet = RPGMakerTileSheet.A3;
        parameters.IsStructural = true;
        parameters.TileSize = 24;

        // The abstract Parameters only comes back as RPGMakerTilesetParameters because the
        // serializer writes type names, as PrepareTypes sets it to do.
        var loaded = Assert.Single(new List<TilesetImportModel> { tilesetRow }.Serialize().Deserialize<List<TilesetImportModel>>());
        Assert.Equal(TilesetVersion.MZ, loaded.Version);
        Assert.Equal(["a2.png", "a3.bmp"], loaded.InputFiles.Select(f => f.Data));
        Assert.Equal("out.png", loaded.OutputFile);
        var loadedParameters = Assert.IsType<RPGMakerTilesetParameters>(loaded.Parameters);
        Assert.Equal(RPGMakerTileSheet.A3, loadedParameters.Sheet);
        Assert.True(loadedParameters.IsStructural);
        Assert.Equal(24, loadedParameters.TileSize);
        // IsMZ is not saved, so the true here comes from the loaded row's MZ version.
        Assert.True(loadedParameters.IsMZ);

        var characterRow = new CharacterImportModel { Version = CharacterVersion.RPGMakerMV, OutputFile = "c.png" };
        characterRow.InputFiles.Add(new ValueContainer<string>("$hero.png"));
        var loadedCharacter = Assert.Single(new List<CharacterImportModel> { characterRow }.Serialize().Deserialize<List<CharacterImportModel>>());
        Assert.Equal(CharacterVersion.RPGMakerMV, loadedCharacter.Version);
        Assert.Equal("$hero.png", Assert.Single(loadedCharacter.InputFiles).Data);
        Assert.IsType<RPGMakerCharacterParameters>(loadedCharacter.Parameters);

        // Through the Character tab's Load: a list saved by the Tileset tab is refused with a
        // message and the tab keeps its rows; a list of its own replaces them.
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        File.WriteAllText(path, new List<TilesetImportModel> { tilesetRow }.Serialize());
        TestApp.Pick(path);
        var tab = new CharacterViewModel();
        var (window, rows) = Show(tab);
        // Two rows are added first, so a refused load shows as the count staying at 2.
        tab.AddCommand.Execute(null);
        tab.AddCommand.Execute(null);

        tab.LoadCommand.Execute(null);
        // Runs the dispatcher's pending jobs so that whatever Load queued has run before the
        // checks.
        Dispatcher.UIThread.RunJobs();
        Assert.Equal(2, rows.Count);
        // The error dialog is found in App.Shell's overlay layer by a TextBlock that reads
        // "Error".
        Assert.Contains(OverlayLayer.GetOverlayLayer(App.Shell).GetVisualDescendants().OfType<TextBlock>(), text => text.Text == "Error");

        File.WriteAllText(path, new List<CharacterImportModel> { characterRow }.Serialize());
        tab.LoadCommand.Execute(null);
        Dispatcher.UIThread.RunJobs();
        // A list saved by this tab replaces both rows with its single row.
        Assert.Equal("$hero.png", Assert.Single(rows).InputFiles.Single().Data);
        window.Close();
        File.Delete(path);
    }

    [AvaloniaFact]
    public void VersionSwitchKeepsTheSettingsAndResetsAnUnsupportedTileSize()
    {
        var row = new TilesetImportModel { Version = TilesetVersion.MZ };
        // A new MZ row starts at tile size 48.
        Assert.Equal(48, row.Parameters.TileSize);
        ((RPGMakerTilesetParameters)row.Parameters).Sheet = RPGMakerTileSheet.B;
        row.Version = TilesetVersion.RPGMakerXP;
        var xp = (RPGMakerTilesetParameters)row.Parameters;
        // Switching to XP keeps the sheet, resets the tile size to XP's only size, 32, and clears
        // IsMZ.
        Assert.Equal((TilesetVersion.RPGMakerXP, 32, false, RPGMakerTileSheet.B), (xp.Version, xp.TileSize, xp.IsMZ, xp.Sheet));

        row = new TilesetImportModel { Version = TilesetVersion.MZ };
        row.Parameters.TileSize = 32;
        row.Version = TilesetVersion.RPGMakerMV;
        // 32 is not among MV's sizes, which are only [48], so the size is reset to 48.
        Assert.Equal(48, row.Parameters.TileSize);

        row = new TilesetImportModel { Version = TilesetVersion.MZ };
        row.Parameters.TileSize = 24;
        row.Parameters.IgnoreTileSizeRestrictions = true;
        row.Version = TilesetVersion.RPGMakerMV;
        // With restrictions ignored, the unsupported 24 is kept.
        Assert.Equal(24, row.Parameters.TileSize);

        row.Version = TilesetVersion.Unknown;
        // An unknown version leaves the row without parameters.
        Assert.Null(row.Parameters);
    }

    [AvaloniaFact]
    public void ChoosingTheSameVersionAgainKeepsTheRowsParameters()
    {
        var row = new TilesetImportModel { Version = TilesetVersion.MZ };
        var parameters = row.Parameters;
        parameters.TileSize = 16;

        row.Version = TilesetVersion.MZ;

        // Choosing the same version again keeps the same parameters object, and with it the tile
        // size of 16.
        Assert.Same(parameters, row.Parameters);
        Assert.Equal(16, row.Parameters.TileSize);
    }

    /// <summary>
    /// Adds two rows, clones the second and removes the first through the tab's commands, and
    /// checks the list its view shows at each step; then resets it.
    /// </summary>
    private static IList<T> AddCloneRemove<T>(TabItemViewModel<T> tab, ICommand add, ICommand clone, ICommand remove, Action<T> change)
        where T : class
    {
        var (window, rows) = Show(tab);
        // Save is disabled while the tab has no rows.
        Assert.False(tab.SaveCommand.CanExecute(null));

        add.Execute(null);
        add.Execute(null);
        change(rows[1]);
        clone.Execute(rows[1]);
        Assert.Equal(3, rows.Count);
        // The clone is a separate object with the same JSON as its source. It differs from row 0
        // only through the change.
        Assert.NotSame(rows[1], rows[2]);
        Assert.Equal(rows[1].Serialize(), rows[2].Serialize());
        Assert.NotEqual(rows[0].Serialize(), rows[2].Serialize());

        remove.Execute(rows[0]);
        Assert.Equal(2, rows.Count);
        // Save becomes enabled once rows exist.
        Assert.True(tab.SaveCommand.CanExecute(null));
        var kept = rows.ToList();

        tab.ResetCommand.Execute(null);
        Assert.Empty(rows);
        // After reset, Convert is disabled along with the emptied list.
        Assert.False(tab.ConvertCommand.CanExecute(null));
        window.Close();
        return kept;
    }

    /// <summary>
    /// Shows the tab in a window and returns the list its view's ListBox shows.
    /// </summary>
    private static (Window, IList<T>) Show<T>(TabItemViewModel<T> tab)
        where T : class
    {
        var window = new Window { Content = tab };
        window.Show();
        Dispatcher.UIThread.RunJobs();
        // Single throws unless the view holds exactly one ListBox. The cast expects its
        // ItemsSource to be an IList<T>.
        return (window, (IList<T>)window.GetVisualDescendants().OfType<ListBox>().Single().ItemsSource);
    }
}
