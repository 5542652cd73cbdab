using UnityEngine;

/// <summary>
/// The margin around the game's screen area, made again for each scene as it starts (the scene
/// load destroys the one before). It covers what lies outside the design size; this build draws no
/// image, so it is an empty object named WindowMargin.
/// </summary>
public static class WindowMargin
{
    public static void Create()
    {
        new GameObject("WindowMargin");
    }
}
