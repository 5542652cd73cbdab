/// <summary>
/// Writes the session values that StoryScene reads to start a story.
/// </summary>
public static class StoryHelper
{
    /// <summary>
    /// Story types of MGstoryDto.StoryType that some lists treat apart: TUYOKISS stories get no
    /// read or exchange buttons, and these four get no rating.
    /// </summary>
    public enum STORY_TYPE
    {
        KOKORO = 1,
        SERIES = 2,
        TUYOKISS = 3,
        ZYOUNETSU = 4,
    }

    /// <summary>
    /// The story and the scenario to continue from.
    /// </summary>
    public static void SetContinueSession(int gstoryId, int scenarioId)
    {
        SessionData.Set<int>(SessionDataKey.STORY_GSTORY_ID, gstoryId);
        SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, scenarioId);
    }

    /// <summary>
    /// Sets the chat and comic flags from the story type and the chapter's story type, so
    /// StoryScene picks the matching play scene.
    /// </summary>
    public static void SetSpecialStorySession(int storyType, int chapterStoryType)
    {
        SessionData.Set<bool>(SessionDataKey.CHAT_STORY_FLAG, storyType == MGstoryDao.TYPE_CHAT || chapterStoryType == MGstoryDao.TYPE_CHAT);
        SessionData.Set<bool>(SessionDataKey.COMIC_STORY_FLAG, storyType == MGstoryDao.TYPE_COMIC || chapterStoryType == MGstoryDao.TYPE_COMIC);
    }
}
