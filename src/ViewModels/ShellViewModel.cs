/*
 * A shell view model holds the two import tabs and keeps exactly one of them selected. It
 * subscribes to each tab's property changes and records the tab that was just selected. It then
 * clears the flag on all other tabs.
 */
using BELTEZA.Game.Editors.Shared.ViewModels;
using BELTEZA.Game.Shared.Extensions;
using System.Linq;

namespace BELTEZA.Game.RPG.Importer.ViewModels;

public class ShellViewModel : ViewModelBase
{
    private ITabItemViewModel selectedTabItem;
    public ITabItemViewModel SelectedTabItem
    {
        get => selectedTabItem;
        set => UpdateProperty(ref selectedTabItem, value);
    }

    public ITabItemViewModel[] TabItems { get; } = new ITabItemViewModel[] {
        new TilesetViewModel(),
        new CharacterViewModel()
    };

    public ShellViewModel() : base()
    {
        foreach (var tabItem in TabItems) tabItem.PropertyChanged += OnTabItemViewModelPropertyChanged;
        // This comes after the subscriptions so the handler sees this first selection and records
        // it.
        TabItems.FirstOrDefault().IsSelected = true;

        JsonExtensions.PrepareTypes();
    }

    private void OnTabItemViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only a tab becoming selected counts, so clearing the other tabs below does not run this
        // branch again.
        if (e.PropertyName == nameof(ITabItemViewModel.IsSelected) && sender is ITabItemViewModel tabItem && tabItem.IsSelected)
        {
            SelectedTabItem = tabItem;
            foreach (var tabItemOther in TabItems.Where(t => t != tabItem))
                tabItemOther.IsSelected = false;
        }
    }
}
