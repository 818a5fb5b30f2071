/*
 * A user control with no code-behind logic, whose content comes entirely from its paired XAML
 * markup.
 */
#pragma warning disable 5014
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using System.Text.Json;
using Avalonia.Media;

namespace BELTEZA.Game.RPG.Importer.Views.Tilesets;

public class RPGMakerTilesetParametersView : UserControl
{
    public RPGMakerTilesetParametersView()
    {
        // Builds the control's visual tree from the XAML; without this call it would render empty.
        AvaloniaXamlLoader.Load(this);
    }
}
