using Avalonia;
using Avalonia.Headless;
using Avalonia.ReactiveUI;
using BELTEZA.Game.RPG.Importer;

[assembly: AvaloniaTestApplication(typeof(BELTEZA.Game.RPG.Importer.Tests.TestApp))]

namespace BELTEZA.Game.RPG.Importer.Tests;

/// <summary>
/// Starts the program's own App on Avalonia's headless platform.
/// </summary>
public static class TestApp
{
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions()).UseReactiveUI();
}
