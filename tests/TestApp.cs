/*
 * The assembly attribute has the headless xUnit runner build the app through BuildAvaloniaApp,
 * which injects a storage provider factory returning one shared substitute picker. Pick sets that
 * picker so every open-file call returns a single file at the given path. It must run before the
 * code under test opens the dialog, and since the picker is static, the latest call wins.
 */
using Avalonia;
using Avalonia.Controls.Platform;
using Avalonia.Headless;
using Avalonia.Platform.Storage;
using Avalonia.ReactiveUI;
using BELTEZA.Game.RPG.Importer;
using NSubstitute;
using System;
using System.Collections.Generic;

[assembly: AvaloniaTestApplication(typeof(BELTEZA.Game.RPG.Importer.Tests.TestApp))]

namespace BELTEZA.Game.RPG.Importer.Tests;

/// <summary>
/// Starts the program's own App on Avalonia's headless platform, whose open-file picker answers
/// the file that <see cref="Pick"/> names.
/// </summary>
public static class TestApp
{
    private static readonly IStorageProvider Picker = Substitute.For<IStorageProvider>();

    public static AppBuilder BuildAvaloniaApp()
    {
        var factory = Substitute.For<IStorageProviderFactory>();
        factory.CreateProvider(default).ReturnsForAnyArgs(Picker);
        return AppBuilder.Configure<App>().UseHeadless(new AvaloniaHeadlessPlatformOptions()).UseReactiveUI().With(factory);
    }

    public static void Pick(string path)
    {
        var file = Substitute.For<IStorageFile>();
        // new Uri needs an absolute path; a relative one throws UriFormatException.
        file.Path.Returns(new Uri(path));
        Picker.OpenFilePickerAsync(default).ReturnsForAnyArgs(new List<IStorageFile> { file });
    }
}
