/*
 * Holds one first-story release ticket parsed from a response dictionary: the story's IDs and
 * name, the next scenario, the time limit split into hours and minutes, and a thumbnail name. The
 * thumbnail URL is assembled on each read from the title and story IDs plus the stored image name.
 * Each constructed instance also adds the title IDs it receives to one static set that all
 * instances share. Nothing in this class removes entries from that set, so it keeps growing across
 * responses.
 */
using System.Collections;
using System.Collections.Generic;
using System;

// 初回ストーリー解放チケットを保持するDto
public class BeginnerTicketDto
{

    // ゲームにおいてのストーリーの識別用のID
    private int gstoryId;
    public int GstoryId
    {
        get { return gstoryId; }
    }

    // ストーリーのタイトル
    private string story_name = "";
    public string StoryName
    {
        get { return story_name; }
    }

    private int titleId;
    public int TitleId
    {
        get { return titleId; }
    }

    // 画像URL
    private string imgUrl = "";
    public string ImgUrl
    {
        // Joins the source domain, a path derived from titleId and gstoryId, and a suffix that
        // MasterDao.SetCacheType computes from imgUrl. When there is no image_url key, imgUrl is
        // passed in as its empty-string default.
        get { return MasterDao.SRC_DOMAIN + MasterDao.GetSrcFilePath(MasterDao.KEY.m_gstory, MasterDao.SUB_KEY.thumbnail_file_name, titleId, gstoryId) + MasterDao.SetCacheType(MasterDao.KEY.m_gstory, MasterDao.SUB_KEY.thumbnail_file_name, imgUrl); }
    }

    private string nextStoryName = "";
    public string NextStoryName
    {
        get { return nextStoryName; }
    }

    private int nextScenarioId = 0;
    public int NextScenarioId
    {
        get { return nextScenarioId; }
    }

    /// <summary>
    /// Hours and minutes come from separate keys and are kept apart. For example, hours 2 and
    /// minutes 30 are stored as 2 and 30, not combined into one value.
    /// </summary>
    private int limitHours = 0;
    public int LimitHours
    {
        get { return limitHours; }
    }

    private int limitMinutes = 0;
    public int LimitMinutes
    {
        get { return limitMinutes; }
    }

    /// <summary>
    /// Static and shared by every instance. As a HashSet it ignores a title ID that is added again,
    /// so repeated responses add no duplicates.
    /// </summary>
    static private HashSet<int> beginnerTicketTitleList = new HashSet<int>();
    static public HashSet<int> BeginnerTicketTitleList
    {
        get
        {
            // Recreates the set if it has been set to null, so readers of the property always
            // receive a set.
            init();
            return beginnerTicketTitleList;
        }
    }

    /// <summary>
    /// 初期化チェック
    /// </summary>
    static void init()
    {
        if (beginnerTicketTitleList == null)
        {
            beginnerTicketTitleList = new HashSet<int>();
        }
    }

    /// <summary>
    /// BeginnerTicketDtoインスタンスを生成する
    /// </summary>
    public BeginnerTicketDto(IDictionary<string, object> data)
    {
        // Each field keeps its initial value when its key is missing: empty strings for the names
        // and the image, and 0 for the IDs and the time limits.
        this.story_name = (data.ContainsKey("name") ? (string)data["name"] : this.story_name);
        this.gstoryId = (data.ContainsKey("m_gstory_id") ? System.Convert.ToInt32(data["m_gstory_id"]) : this.gstoryId);
        this.titleId = (data.ContainsKey("title_id") ? System.Convert.ToInt32(data["title_id"]) : this.titleId);
        this.nextStoryName = (data.ContainsKey("next_story_name") ? (string)data["next_story_name"] : this.nextStoryName);
        this.nextScenarioId = (data.ContainsKey("next_scenario_id") ? System.Convert.ToInt32(data["next_scenario_id"]) : this.nextScenarioId);
        this.limitHours = (data.ContainsKey("hours") ? System.Convert.ToInt32(data["hours"]) : this.limitHours);
        this.limitMinutes = (data.ContainsKey("minutes") ? System.Convert.ToInt32(data["minutes"]) : this.limitMinutes);
        this.imgUrl = (data.ContainsKey("image_url") ? (string)data["image_url"] : this.imgUrl);

        // Each element of title_list is converted to int and added to the shared static set, not
        // to this instance. For example, a list of 3, 5, 3 adds 3 and 5.
        if (data.ContainsKey("title_list") && data["title_list"] != null)
        {
            IList dataList = data["title_list"] as IList;
            foreach (var item in dataList)
            {
                // Goes through the property rather than the field, so the null check in init runs
                // first.
                BeginnerTicketTitleList.Add(Convert.ToInt32(item));
            }
        }
    }
}
