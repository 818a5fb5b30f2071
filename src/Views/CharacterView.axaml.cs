/*
 * Avalonia user control whose content is built from its paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace BELTEZA.Game.RPG.Importer.Views;

public class CharacterView : UserControl
{
    public CharacterView()
    {
        // Must run in the constructor, or the control stays empty.
        AvaloniaXamlLoader.Load(this);
    }
}
