/*
 * Where the story goes when it finishes, carried in FinishSetting.
 */
namespace ScriptEngine
{
    public enum FinishDestination
    {
        NONE = 0,
        STORY_SELECT,
        SELECT,
        EXTRA_SELECT,
        ITEM_VIEW,
        COMPLETE_PANEL,
    }
}
