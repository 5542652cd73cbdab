using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the story last started for the home-screen shortcut that reopens it: the names are held
/// in the prefs until the story is removed.
/// </summary>
public static class ShortCutStoryHelper
{
    private const string KEY_CONTENTS_NAME = "SHORTCUT_CONTENTS_NAME";
    private const string KEY_STORY_NAME = "SHORTCUT_STORY_NAME";

    /// <summary>
    /// Takes "contents_name" and "story_name" from a story start response.
    /// </summary>
    public static void SetStory(IDictionary<string, object> data)
    {
        PlayerPrefs.SetString(KEY_CONTENTS_NAME, System.Convert.ToString(data["contents_name"]));
        PlayerPrefs.SetString(KEY_STORY_NAME, System.Convert.ToString(data["story_name"]));
        PlayerPrefs.Save();
    }

    public static void RemoveStory()
    {
        PlayerPrefs.SetString(KEY_CONTENTS_NAME, "");
        PlayerPrefs.SetString(KEY_STORY_NAME, "");
        PlayerPrefs.Save();
    }
}
