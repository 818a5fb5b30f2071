/*
 * Avalonia user control whose content comes entirely from its XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace BELTEZA.Game.RPG.Importer.Views;

public partial class TilesetView : UserControl
{
	public TilesetView()
	{
		// Without this call the control shows nothing.
		AvaloniaXamlLoader.Load(this);
	}
}
