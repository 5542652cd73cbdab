/*
 * The site's language, given by a subclass set as Instance.
 */
namespace ScriptEngine.Site
{
    /// <summary>
    /// システムの設定。
    /// </summary>
    public abstract class SystemConfig
    {
        public static SystemConfig Instance { get; set; }

        public abstract Language Language { get; }
    }
}
