/*
 * Drives the shell window headlessly. It starts with the first tab selected and only that tab's
 * TilesetView realised. Choosing index 1 on the single TabControl must flow back to the view
 * model, leaving exactly one tab flagged selected and the CharacterView shown.
 */
using System.Linq;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using BELTEZA.Game.RPG.Importer.ViewModels;
using BELTEZA.Game.RPG.Importer.Views;
using Xunit;

namespace BELTEZA.Game.RPG.Importer.Tests;

public class ShellTests
{
    [AvaloniaFact]
    public void MainWindowShowsEachTabViewAndKeepsOneTabSelected()
    {
        var shell = App.Shell;
        var shellViewModel = Assert.IsType<ShellViewModel>(shell.DataContext);
        Assert.True(shell.IsVisible);
        Assert.Same(shellViewModel.TabItems[0], shellViewModel.SelectedTabItem);
        Assert.Single(shell.GetVisualDescendants().OfType<TilesetView>());

        shell.GetVisualDescendants().OfType<TabControl>().Single().SelectedIndex = 1;
        // Runs queued dispatcher work so bindings and the new tab content settle before the
        // asserts read them.
        Dispatcher.UIThread.RunJobs();

        Assert.True(shellViewModel.TabItems[1].IsSelected);
        Assert.False(shellViewModel.TabItems[0].IsSelected);
        Assert.Same(shellViewModel.TabItems[1], shellViewModel.SelectedTabItem);
        Assert.Single(shell.GetVisualDescendants().OfType<CharacterView>());
    }
}
