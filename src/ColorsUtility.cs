using UnityEngine;

/// <summary>
/// Colours given as HTML codes.
/// </summary>
public static class ColorsUtility
{
    /// <summary>
    /// "#A0A0A0FF" gives that colour; a code that does not parse gives white.
    /// </summary>
    public static Color GetColor(string code)
    {
        Color color;
        if (!ColorUtility.TryParseHtmlString(code, out color))
        {
            color = Color.white;
        }
        return color;
    }
}
