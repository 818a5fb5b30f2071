using System.Collections.ObjectModel;

namespace BELTEZA.Game.Shared.Models;

/// <summary>
/// The observable collection the models and view models keep their lists in.
/// </summary>
public class BulkObservableCollection<T> : ObservableCollection<T>
{
}
