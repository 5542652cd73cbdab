using System;
using System.Collections.Generic;

/// <summary>
/// Values kept for the running session only, keyed by SessionDataKey. Nothing here is written to
/// storage, so every value is gone when the app starts again.
/// </summary>
public static class SessionData
{
    private static Dictionary<SessionDataKey, object> mData = new Dictionary<SessionDataKey, object>();

    /// <summary>
    /// The values of one scenario's progress. A new script response writes them again, so they are
    /// cleared before it; the chat and comic flags set by the caller that started the story stay.
    /// The ids the script was asked for go too, so the next caller that names only its story gets it.
    /// </summary>
    private static readonly SessionDataKey[] SCENARIO_KEYS =
    {
        SessionDataKey.SCRIPT_ID,
        SessionDataKey.SCENARIO_ID,
        SessionDataKey.BRANCH_SCORE,
        SessionDataKey.SCORE,
        SessionDataKey.SCORE_BASE_LIST,
        SessionDataKey.STORY_SCENARIO_ID,
        SessionDataKey.STORY_GSTORY_ID,
        SessionDataKey.STORY_TITLE_ID,
        SessionDataKey.STORY_CHAPTER_ID,
    };

    /// <summary>
    /// Returns default(T) when the key holds nothing.
    /// </summary>
    public static T Get<T>(SessionDataKey key)
    {
        return Get<T>(key, default(T));
    }

    /// <summary>
    /// Returns defaultValue when the key holds nothing. A value stored as another type is
    /// converted, e.g. an int read as an enum or a bool.
    /// </summary>
    public static T Get<T>(SessionDataKey key, T defaultValue)
    {
        object value;
        if (!mData.TryGetValue(key, out value))
        {
            return defaultValue;
        }
        if (value == null)
        {
            return default(T);
        }
        if (value is T)
        {
            return (T)value;
        }
        Type type = typeof(T);
        if (type.IsEnum)
        {
            return (T)Enum.ToObject(type, Convert.ToInt32(value));
        }
        return (T)Convert.ChangeType(value, type);
    }

    public static void Set<T>(SessionDataKey key, T value)
    {
        mData[key] = value;
    }

    public static void Delete(SessionDataKey key)
    {
        mData.Remove(key);
    }

    public static void DeleteAll()
    {
        mData.Clear();
    }

    /// <summary>
    /// Clears the progress values of the current scenario.
    /// </summary>
    public static void ScenarioSessionDataClear()
    {
        foreach (SessionDataKey key in SCENARIO_KEYS)
        {
            mData.Remove(key);
        }
    }
}
