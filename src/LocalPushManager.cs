/// <summary>
/// Base numbers of local notification ids that a chara id is added to.
/// </summary>
public class LocalPushManager
{
    public enum LocalPushID
    {
        /// <summary>
        /// End of a My Room chara's break. Kept apart from the other id ranges (1-99, 100000+,
        /// 1000000+, 10000000+, 20000000+, 100000001+, 200000001+, 500000000+).
        /// </summary>
        ENDOFBREAK = 30000000,
    }
}
