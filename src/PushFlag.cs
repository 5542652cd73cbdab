/// <summary>
/// Push notice types as UserDao.pushFlag takes them (m_push_notice_type_id).
/// </summary>
public enum PushFlag
{
    /// <summary>
    /// General notices (type 2 of NotificationSettingPopup).
    /// </summary>
    Information = 2,
}
