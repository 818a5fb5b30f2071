using System.ComponentModel;

namespace BELTEZA.Game.Editors.Shared.ViewModels;

/// <summary>
/// A tab of the main window.
/// </summary>
public interface ITabItemViewModel : INotifyPropertyChanged
{
    string Name { get; }

    bool IsSelected { get; set; }
}
