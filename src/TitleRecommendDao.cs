/*
 * Fetches one title-recommendation question set, optionally for a given question id, and caches it
 * in a static field until Reset. After Reset, Using must run again to load another question,
 * because a loaded Using returns at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class TitleRecommendDao
{
    private static bool isDone = false;
    private static int questionId = 0;


    //データ
    public static TitleRecommendInfoDao titleRecommendInfoDao;

    public int QuestionId
    {
        get { return questionId; }
    }

    public static IEnumerator Using(int questionId = 0)
    {

        if (isDone)
        {
            yield break;
        }

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // A question id of 0 leaves the parameter out of the request entirely.
        if (questionId != 0) parameters.Add("m_title_recommend_question_id", questionId);

        string responseData = "";
        yield return CommonWebRequest.Api(
                                         "/api/get_title_recommend_api.php",
                                         parameters,
                                         response => responseData = response,
                                         true
                                        );
        // An empty reply leaves isDone false and keeps the earlier cached set.
        if (string.IsNullOrEmpty(responseData)) { yield break; }
        IDictionary<string, object> DicData = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        try
        {
            var TitleRecommendInfo = DicData as IDictionary<string, object>;
            // When title_recommend_info is missing, the cached set keeps its earlier value, yet
            // isDone is still set below.
            if (TitleRecommendInfo != null && TitleRecommendInfo.ContainsKey("title_recommend_info") && TitleRecommendInfo["title_recommend_info"] != null)
            {
                titleRecommendInfoDao = new TitleRecommendInfoDao(TitleRecommendInfo["title_recommend_info"] as IDictionary<string, object>);
            }

            // Not reached when a choice entry lacks a key. The catch then logs the trace, isDone
            // stays false, and the cached set is unchanged because the assignment never completed.
            isDone = true;
        }
        catch (KeyNotFoundException e) { Debug.LogError(e.StackTrace); }
    }

    public static void Reset()
    {
        isDone = false;
    }

    /// <summary>
    /// Returns the same object as the public field above.
    /// </summary>
    public static TitleRecommendInfoDao TitleRecommendInfoDao { get { return titleRecommendInfoDao; } }

}
