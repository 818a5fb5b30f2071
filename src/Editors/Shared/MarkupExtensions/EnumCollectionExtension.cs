using System;
using Avalonia.Markup.Xaml;

namespace BELTEZA.Game.Editors.Shared.MarkupExtensions;

/// <summary>
/// The values of an enum type in the enum's order, so that an index into them is the value.
/// </summary>
public class EnumCollectionExtension(Type type) : MarkupExtension
{
    public override object ProvideValue(IServiceProvider serviceProvider) => Enum.GetValues(type);
}
