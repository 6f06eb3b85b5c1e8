using Assets.Scripts.Components;

public static class StringExtensions
{
    /// <summary>
    /// The translation of a "Section.Key" text; any other text is returned as it is.
    /// </summary>
    public static string TranslateText(this string text)
    {
        return LocalizationComponent.TranslateText(text);
    }
}
