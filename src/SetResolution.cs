using UnityEngine;

/// <summary>
/// Screen orientation of the scenes: portrait for the menus and novel stories, landscape-left
/// first for the stories played sideways and the movies.
/// </summary>
public static class SetResolution
{
    public enum Resolution
    {
        Portrait,
    }

    public static void Set(Resolution resolution)
    {
        if (resolution == Resolution.Portrait)
        {
            Screen.orientation = ScreenOrientation.Portrait;
        }
    }

    public static bool IsScreenPortrait()
    {
        return Screen.orientation == ScreenOrientation.Portrait;
    }

    /// <summary>
    /// Turns the screen to landscape with the left side down.
    /// </summary>
    public static void SettingFirstLeftOrientation()
    {
        Screen.orientation = ScreenOrientation.LandscapeLeft;
    }

    /// <summary>
    /// Ends the first turn to the left: the screen stays in landscape. (There is no sensor here to
    /// turn it round to the other landscape side.)
    /// </summary>
    public static void ResetFirstLeftOrientation()
    {
        Screen.orientation = ScreenOrientation.LandscapeLeft;
    }
}
