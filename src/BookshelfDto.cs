/*
 * Wraps one purchased-story row from the parsed JSON as a read-only object. The constructor reads
 * the story ID and two date strings from the row dictionary.
 */
using System.Collections.Generic;

/// <summary>
/// 本棚にて利用するデータ
/// </summary>
public class BookshelfDto
{
    /// <summary>物語ID</summary>
    private int storyId;
    /// <summary>ゲット時間</summary>
    private string getDate;
    /// <summary>ストーリの更新された時間</summary>
    private string storyReleaseDate;

    /// <summary>
    ///物語IDAccessor
    /// </summary>
    public int StoryId
    {
        get { return storyId; }
    }

    /// <summary>
    /// ゲット時間
    /// </summary>
    public string GetDate
    {
        get { return getDate; }
    }

    /// <summary>
    /// ストーリの更新された時間
    /// </summary>
    public string StoryReleaseDate
    {
        get { return storyReleaseDate; }
    }

    /// <summary> コンストラクタ
    /// </summary>
    public BookshelfDto(IDictionary<string, object> data)
    {
        if (data != null)
        {
            // Null data leaves the defaults 0, null and null. A row missing any of the three keys
            // makes the indexer throw. The dates stay as the server's raw strings and are never
            // parsed.
            storyId = System.Convert.ToInt32(data["story_id"]);
            getDate = (string)data["get_date"];
            storyReleaseDate = (string)data["story_release_date"];
        }
    }
}
