/*
 * Language the site reports through SystemConfig. JAPANESE is the only value.
 */
namespace ScriptEngine.Site
{
    public enum Language
    {
        JAPANESE = 0,
    }
}
