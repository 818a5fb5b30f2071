using System;
using Avalonia.Markup.Xaml;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace BELTEZA.Game.Editors.Shared.MarkupExtensions;

/// <summary>
/// A bitmap from the program's own Assets folder, by file name.
/// </summary>
public class ImageFinderExtension(string fileName) : MarkupExtension
{
    public override object ProvideValue(IServiceProvider serviceProvider) =>
        new Bitmap(AssetLoader.Open(new Uri($"avares://{typeof(ImageFinderExtension).Assembly.GetName().Name}/Assets/{fileName}")));
}
