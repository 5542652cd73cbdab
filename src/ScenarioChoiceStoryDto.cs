/*
 * Holds the choice and chapter progress for a story, read from a single response dictionary. Every
 * key is optional. A missing key keeps the field initializer: 0 for the three ids that have one, 0
 * for the chapter counts, null for the strings. The times and the chapter name are kept as the raw
 * strings received.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;



/// <summary>
/// ストーリーに紐づく選択肢情報
/// </summary>
public class ScenarioChoiceStoryDto
{
    #region ------フィールド変数------

    // --変数領域-- //
    // 最初の選択肢id
    private int firstScenarioId = 0;
    //現在の時間
    private string nowTime;
    //次の解放時間
    private string nextReleaseTime;
    //次のチャプターid
    private int nextChapterId = 0;
    //チャプター名称
    private string chapterName;
    //次のシナリオID
    private int nextScenarioId = 0;
    // 現在のチャプター番号
    private int nowChapterNo;
    //全チャプター数
    private int allChapterNo;

    // --getter/setter-- //
    // 最初の選択肢id
    public int FirstScenarioId
    {
        // Stays 0 when first_scenario_id is absent, which callers can tell apart from any id that
        // was sent.
        get { return firstScenarioId; }
    }
    //現在の時間
    public string NowTime
    {
        // Not parsed into a time value; callers get the string exactly as sent.
        get { return nowTime; }
    }
    //次の解放時間
    public string NextReleaseTime
    {
        get { return nextReleaseTime; }
    }

    //次のチャプターid
    public int NextChapterId
    {
        // 0 when next_chapter_id was not sent.
        get { return nextChapterId; }
    }

    //チャプター名称
    public string ChapterName
    {
        get { return chapterName; }
    }

    //次のシナリオid
    public int NextScenarioId
    {
        // 0 when next_scenario_id was not sent.
        get { return nextScenarioId; }
    }
    // 現在のチャプター番号
    public int NowChapterNo
    {
        get { return nowChapterNo; }
    }
    //全チャプター数
    public int AllChapterNo
    {
        get { return allChapterNo; }
    }

    #endregion

    #region ------publicメソッド------
    /// <summary>
    /// DTO初期化
    /// </summary>
    /// <param name="data"></param>
    public ScenarioChoiceStoryDto(IDictionary<string, object> data)
    {
        // Each assignment falls back to the field's current value, which at this point is still
        // its initializer. A dictionary without first_scenario_id therefore leaves FirstScenarioId
        // at 0.
        firstScenarioId = data.ContainsKey("first_scenario_id") ? Convert.ToInt32(data["first_scenario_id"]) : firstScenarioId;
        // The string values are cast directly, so a present key whose value is not a string throws
        // InvalidCastException.
        nowTime = data.ContainsKey("now_time") ? (string)data["now_time"] : nowTime;
        nextReleaseTime = data.ContainsKey("next_release_time") ? (string)data["next_release_time"] : nextReleaseTime;
        nextChapterId = data.ContainsKey("next_chapter_id") ? Convert.ToInt32(data["next_chapter_id"]) : nextChapterId;
        chapterName = data.ContainsKey("chapter_name") ? (string)data["chapter_name"] : chapterName;
        nextScenarioId = data.ContainsKey("next_scenario_id") ? Convert.ToInt32(data["next_scenario_id"]) : nextScenarioId;
        // The chapter number and count are taken as sent, and nothing checks that nowChapterNo is
        // at most allChapterNo.
        nowChapterNo = data.ContainsKey("now_chapter_no") ? Convert.ToInt32(data["now_chapter_no"]) : nowChapterNo;
        allChapterNo = data.ContainsKey("all_chapter_no") ? Convert.ToInt32(data["all_chapter_no"]) : allChapterNo;
    }
    #endregion
}
