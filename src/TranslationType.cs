/// <summary>
/// Kinds of translation request sent as translation_type (see LanguageDao.TranslationType).
/// </summary>
public enum TranslationType
{
    /// <summary>
    /// The texts of one gstory.
    /// </summary>
    GStory = MTranslateDao.TYPE_GSTORY_CAPTION,
}
