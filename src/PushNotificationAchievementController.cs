using UnityEngine;

/// <summary>
/// Lives across scene loads to take the device's report that the app was opened from a push
/// notification. No notification is delivered on this machine, so none ever arrives.
/// </summary>
public class PushNotificationAchievementController : MonoBehaviour
{
}
