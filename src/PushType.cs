/// <summary>
/// Push notice types passed to UserDao.pushFlag.
/// </summary>
public static class PushType
{
    /// <summary>
    /// General notices (the whole-notification setting, type 2 of NotificationSettingPopup).
    /// </summary>
    public const int others = 2;
}
