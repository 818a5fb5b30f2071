/*
 * Once Avalonia has loaded the App's XAML, this builds a ShellView over a new ShellViewModel and
 * keeps it in Shell for code that needs an owner window. It makes that window the main window
 * under a classic desktop lifetime, and shows it under any lifetime.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using BELTEZA.Game.RPG.Importer.ViewModels;
using BELTEZA.Game.RPG.Importer.Views;

namespace BELTEZA.Game.RPG.Importer;

public class App : Application
{
    /// <summary>
    /// The main window, which owns the file pickers and dialogs.
    /// </summary>
    public static Window Shell { get; private set; }

    public override void Initialize() => AvaloniaXamlLoader.Load(this);

    public override void OnFrameworkInitializationCompleted()
    {
        Shell = new ShellView { DataContext = new ShellViewModel() };
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            desktop.MainWindow = Shell;
        Shell.Show();

        base.OnFrameworkInitializationCompleted();
    }
}
