/// <summary>
/// 全話無料キャンペーン
/// </summary>
public class AllFreeCampaignDao
{
    /// <summary>
    /// Values of MGstoryDto.AllStoryFreeFlag, the same numbers as MGstoryDao.ALL_FREE_STORY_TYPE_NORMAL
    /// and ALL_FREE_STORY_TYPE_REWARD; 0 means the story is not in the campaign.
    /// </summary>
    public enum ALL_FREE_STORY
    {
        FREE_INCLUDE = 1,
        FREE_EXCLUDE = 2,
    }
}
