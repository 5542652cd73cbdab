/*
 * Choice styles the site reports through SelectorConfig.Style. DEFAULT is the only value.
 */
namespace ScriptEngine
{
    public enum SelectorStyleType
    {
        DEFAULT = 0,
    }
}
