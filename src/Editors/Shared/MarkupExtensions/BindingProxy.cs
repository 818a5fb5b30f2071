using Avalonia;

namespace BELTEZA.Game.Editors.Shared.MarkupExtensions;

/// <summary>
/// Holds a bound value in a resource, where controls outside the binding's scope can reach it.
/// </summary>
public class BindingProxy : AvaloniaObject
{
    public static readonly StyledProperty<object> ValueProperty = AvaloniaProperty.Register<BindingProxy, object>(nameof(Value));

    public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
}
