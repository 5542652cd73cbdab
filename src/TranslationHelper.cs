using System;
using System.Collections;

/// <summary>
/// Finds the script of a story in the current language. A translated script sits beside the
/// original in a folder named after the language: .../scripts/12.bytes becomes
/// .../scripts/en/12.bytes.
/// </summary>
public static class TranslationHelper
{
    /// <summary>
    /// What GetTranslatedPath hands to its callback.
    /// </summary>
    public class TranslatedPath
    {
        public string url;
    }

    /// <summary>
    /// Gives the translated URL of the script at url to callback.
    /// </summary>
    public static IEnumerator GetTranslatedPath(string url, string gstoryId, MTitleDto titleDto, Action<TranslatedPath> callback)
    {
        int slash = url.LastIndexOf('/');
        TranslatedPath path = new TranslatedPath();
        path.url = url.Substring(0, slash + 1) + LanguageManager.currentLanguage + url.Substring(slash);
        callback(path);
        yield break;
    }
}
