/*
 * Fetches the mysterious door details from the daily free API and keeps the parsed character info,
 * story info, chapter list and check result in static fields. Using is a coroutine that has to
 * finish before the getters are read; ChapterInfoList logs an error if it is read when the last
 * run did not succeed. Each run clears the story info and the chapter list first. dailyFreeInfo
 * and checkResult keep their earlier values when a new response lacks them. An exception while
 * parsing sends the app to the error scene.
 */
using System.Collections;
using System.Collections.Generic;
using ScriptEngine;
using SolteDor;

/// <summary>
/// 不思議な扉APIで取得したデータを保存する
/// </summary>
public class DailyFreeDao
{
    /// <summary>
    /// Becomes true only after a response has been parsed without an exception, and goes back to
    /// false at the start of each Using run.
    /// </summary>
    private static bool isDone = false;

    // チャプターの情報
    private static IList<DailyFreeChapterInfoDto> chapterInfoList;

    // 不思議な扉の情報
    private static DailyFreeInfoDto dailyFreeInfo;
    public static DailyFreeInfoDto DailyFreeInfo
    {
        get { return dailyFreeInfo; }
    }

    // 不思議な扉のストーリー情報
    private static DailyFreeGStoryInfoDto gStoryinfo;
    public static DailyFreeGStoryInfoDto GStoryinfo
    {
        get
        {
            return gStoryinfo;
        }
    }

    public static IList<DailyFreeChapterInfoDto> ChapterInfoList
    {
        get
        {
            // Logs an error if the last Using run did not succeed, but still returns a list and
            // never null.
            init();
            return chapterInfoList;
        }
    }

    private static int checkResult = 0;
    public static int CheckResult
    {
        get
        {
            return checkResult;
        }
    }

    /// <summary>
    /// 初期化チェック
    /// </summary>
    private static void init()
    {
        if (isDone == false)
        {
            UnityEngine.Debug.LogError("MasterDaoへのアクセスはUsing後!!");
        }

        if (chapterInfoList == null)
        {
            chapterInfoList = new List<DailyFreeChapterInfoDto>();
        }
    }

    /// <summary>
    /// 不思議な扉の情報を生成して返す
    /// </summary>
    /// <returns>The using.</returns>
    /// <param name="sendDic">Send dic.</param>
    public static IEnumerator Using(Dictionary<string, object> sendDic)
    {
        isDone = false;

        if (isDone == true)
        {
            yield break;
        }

        // Clearing these first means that a response without gstory_info or chapter_info leaves
        // them null and empty, rather than holding data from an earlier run.
        gStoryinfo = null;
        chapterInfoList = new List<DailyFreeChapterInfoDto>();
        string responseData = "";

        yield return CommonWebRequest.Api("/api/get_daily_free_detail_api.php", sendDic, (string response) =>
        {
            responseData = response;
        });

        // An empty response ends the coroutine with isDone still false, and the error scene is not
        // shown.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        var dic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        try
        {
            if (dic != null)
            {
                if (dic.ContainsKey("daily_free_info") && dic["daily_free_info"] != null)
                {
                    dailyFreeInfo = new DailyFreeInfoDto(dic["daily_free_info"] as IDictionary<string, object>);
                }

                if (dic.ContainsKey("gstory_info") && dic["gstory_info"] != null)
                {
                    gStoryinfo = new DailyFreeGStoryInfoDto(dic["gstory_info"] as IDictionary<string, object>);
                }

                if (dic.ContainsKey("chapter_info") && dic["chapter_info"] != null)
                {
                    // chapter_info is read as an object keyed by chapter entry. Each key becomes
                    // that chapter's SortNo, and the list follows the order in which the
                    // dictionary enumerates its entries.
                    var chapterInfo = dic["chapter_info"] as Dictionary<string, object>;
                    chapterInfoList = new List<DailyFreeChapterInfoDto>(chapterInfo.Count);

                    foreach (KeyValuePair<string, object> item in chapterInfo)
                    {
                        var list = item.Value as IDictionary<string, object>;
                        chapterInfoList.Add(new DailyFreeChapterInfoDto(list, item.Key));
                    }
                }

                // checkResult is not reset between runs, so it keeps the last received value when
                // check_result is absent.
                if (dic.ContainsKey("check_result") && dic["check_result"] != null)
                {
                    checkResult = System.Convert.ToInt32(dic["check_result"]);
                }
            }

            // Also reached when dic is null, for example when the response is not a JSON object.
            // In that case the run counts as done while nothing is updated.
            isDone = true;
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogError("何かしらエラーしてます。");
            UnityEngine.Debug.LogError(e.StackTrace);
        }

        // Only an exception in the parsing block leads here, because the empty-response path has
        // already returned.
        if (!isDone)
        {
            // スクリーンを切り替える(失敗)
            yield return CommonSceneManager.ErrorScene();

            yield return new UnityEngine.WaitForSeconds(1);
        }
    }

}
