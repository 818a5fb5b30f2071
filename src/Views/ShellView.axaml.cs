/*
 * The main window, whose constructor loads its layout from its XAML.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace BELTEZA.Game.RPG.Importer.Views;

public class ShellView : Window
{
    public ShellView()
    {
        AvaloniaXamlLoader.Load(this);
    }
}
