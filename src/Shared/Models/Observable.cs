using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BELTEZA.Game.Shared.Models;

/// <summary>
/// Base class for objects whose properties raise <see cref="PropertyChanged"/>.
/// </summary>
public abstract class Observable : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Sets the field and raises a change for the calling property; returns whether the value changed.
    /// </summary>
    protected bool UpdateProperty<T>(ref T field, T value, [CallerMemberName] string name = null) =>
        UpdateProperty(ref field, value, new[] { name });

    /// <summary>
    /// Sets the field and raises a change for each of the given names; returns whether the value changed.
    /// </summary>
    protected bool UpdateProperty<T>(ref T field, T value, params string[] names)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
            return false;

        field = value;
        foreach (var name in names)
            RaisePropertyChanged(name);
        return true;
    }

    protected void RaisePropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}
