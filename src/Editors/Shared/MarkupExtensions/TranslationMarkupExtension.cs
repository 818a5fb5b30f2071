using System;
using Avalonia.Markup.Xaml;
using BELTEZA.Game.Editors.Shared.Services;

namespace BELTEZA.Game.Editors.Shared.MarkupExtensions;

/// <summary>
/// The translated text of a key: <c>{ext:TranslationMarkup Key}</c>.
/// </summary>
public class TranslationMarkupExtension(string key) : MarkupExtension
{
    public override object ProvideValue(IServiceProvider serviceProvider) => TranslationService.Instance.GetTranslatedValue(key);
}
