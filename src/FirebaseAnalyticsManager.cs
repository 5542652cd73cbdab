using UnityEngine;
using Sdk;

/// <summary>
/// Bridge to the analytics SDK (stubs/Sdk AnalyticsService). CommonSceneManager keeps one on a
/// DontDestroyOnLoad object.
/// </summary>
public class FirebaseAnalyticsManager : MonoBehaviour
{
    /// <summary>
    /// Logs a screen view for the scene.
    /// </summary>
    public static void AnalyticsLoadScene(string sceneName)
    {
        AnalyticsService.LogScreen(sceneName);
    }
}
