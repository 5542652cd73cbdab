/*
 * Shadows UnityEngine.Debug for code in the global namespace. Every logging and DrawLine overload
 * has an empty body, so calls such as Debug.LogError in these files compile but do nothing.
 * isDebugBuild still forwards to Unity's real flag.
 */
using UnityEngine;
class Debug
{
    public static void Log(object message) { }
    public static void Log(object message, object context) { }
    public static void LogError(object message) { }
    public static void LogError(object message, object context) { }
    public static void LogWarning(object message) { }
    public static void LogWarning(object message, object context) { }
    public static void LogException(object message) { }
    public static void LogException(object message, object context) { }
    public static void DrawLine(Vector3 p1, Vector3 p2, Color color) { }

    /// <summary>
    /// This is the only member that does real work, returning the value of
    /// UnityEngine.Debug.isDebugBuild.
    /// </summary>
    public static bool isDebugBuild
    {
        get { return UnityEngine.Debug.isDebugBuild; }
    }
}
