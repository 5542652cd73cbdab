/*
 * Holds one chapter entry of the mysterious door feature. DailyFreeDao builds each instance from
 * one value of the chapter_info dictionary and passes that entry's key in as the sort number.
 */
using System.Collections;
using System.Collections.Generic;

// 不思議な扉のチャプターの情報を保存する
public class DailyFreeChapterInfoDto
{
    // 現在どのような状態かが分かる。
    // 0=>FREEだけを表示する
    // 1=> 限定DL or 無料で見る を表示する
    // 2=> 限定DL or 有料で見る を表示する
    private int displayFlag;
    public int DisplayFlag
    {
        get { return displayFlag; }
    }

    // チャプターのID
    private int chapterId;
    public int ChapterId
    {
        get { return chapterId; }
    }

    // シナリオのID
    private int scenarioId;
    public int ScenarioId
    {
        get { return scenarioId; }
    }

    // 0=>初めて読んだ
    // 1=>読んだことがある
    // 2=>スタートを設定したから途中から読める。
    private int chapterClearType;
    public int ChapterClearType
    {
        get { return chapterClearType; }
    }

    // チャプターの名前
    private string chapterName;
    public string ChapterName
    {
        get { return chapterName; }
    }

    /// <summary>
    /// Holds the key of this chapter's entry in the chapter_info map, which arrives as index, so it
    /// is a string rather than a number.
    /// </summary>
    private string sortNo;
    public string SortNo
    {
        get { return sortNo; }
    }

    /// <summary>
    /// 0=>最新。無料から有料に切り替わった時
    /// </summary>
    private bool isContinueFlag;
    public bool IsContinueFlag
    {
        get { return isContinueFlag; }
    }

    /// <summary>
    /// 不思議な扉のチャプターの情報を保存する
    /// </summary>
    /// <param name="data"></param>
    public DailyFreeChapterInfoDto(IDictionary<string, object> data, string index)
    {
        // Unlike most DTOs here, every key is read directly, so a missing key throws
        // KeyNotFoundException and a null dictionary throws NullReferenceException. The bool cast
        // also requires the value to be a boolean. Inside DailyFreeDao.Using, any of these
        // exceptions lands in its catch block and leads to the error scene.
        this.displayFlag = System.Convert.ToInt32(data["display_flag"]);
        this.chapterId = System.Convert.ToInt32(data["chapter_id"]);
        this.scenarioId = System.Convert.ToInt32(data["scenario_id"]);
        this.chapterClearType = System.Convert.ToInt32(data["chapter_clear_type"]);
        this.chapterName = (string)data["chapter_name"];
        this.isContinueFlag = (bool)data["is_continue_flag"];
        this.sortNo = index;
    }
}
