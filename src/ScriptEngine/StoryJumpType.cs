/*
 * Declares the story jump kinds; NONE is 0, the enum default.
 */
namespace ScriptEngine
{
    public enum StoryJumpType
    {
        NONE = 0,
    }
}
