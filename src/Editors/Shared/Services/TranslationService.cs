namespace BELTEZA.Game.Editors.Shared.Services;

/// <summary>
/// The program has one language and its keys are its English texts, so every key is its own value.
/// </summary>
public class TranslationService
{
    public static TranslationService Instance { get; } = new TranslationService();

    public string GetTranslatedValue(string key) => key;
}
