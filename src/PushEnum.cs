/// <summary>
/// Push notice types passed to UserDao.pushFlag.
/// </summary>
public static class PushEnum
{
    /// <summary>
    /// The daily gacha reminder, sent as a general notice (type 2).
    /// </summary>
    public const int FLAG_GACHA = 2;
}
