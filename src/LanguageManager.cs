/// <summary>
/// The language the texts are shown in. none and ja are the game's own language, for which no
/// translation is asked for; en is the one translation the server offers.
/// </summary>
public static class LanguageManager
{
    /// <summary>
    /// Sent to the server as its number, as language_code.
    /// </summary>
    public enum LanguageCode
    {
        none = 0,
        ja = 1,
        en = 2,
    }

    public static LanguageCode currentLanguage = LanguageCode.none;

    /// <summary>
    /// True while the game's own language is shown.
    /// </summary>
    public static bool isDefault()
    {
        return currentLanguage == LanguageCode.none || currentLanguage == LanguageCode.ja;
    }
}
