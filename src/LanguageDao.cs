/// <summary>
/// Kinds of translation request sent as translation_type.
/// </summary>
public class LanguageDao
{
    public enum TranslationType
    {
        /// <summary>
        /// The language was changed.
        /// </summary>
        Change = 1,
    }
}
