/*
 * Fetches the latest and recommended review lists for a review search in one coroutine request and
 * keeps them in two static lists shared by all callers. After one completed fetch, Using returns
 * at once until Reset clears isDone, so each new search needs Reset first. The getters create an
 * empty list when none exists, so they never return null. The two constants number the new and
 * recommended tabs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// レビュー検索,
/// </summary>

public class SearchCommentDao : MonoBehaviour
{
    //タブタイプ
    public const int TAB_NEW = 1; //新着レビュー
    public const int TAB_RECOMMEND = 2; //オススメレビュー

    /// <summary>
    /// The flag is static, so one guard covers every caller and every instance.
    /// </summary>
    private static bool isDone = false; // 外部であつからな

    private static IList<LatestReviewListDto> latestReviewList = null;
    /// <summary>
    /// initLatest runs first, so the list returned is never null.
    /// </summary>
    public static IList<LatestReviewListDto> LatestReviewList { get { initLatest(); if (latestReviewList != null) { var d = latestReviewList.Count; }  return latestReviewList; } }

    private static IList<RecommendReviewListDto> recommendReviewList = null;
    public static IList<RecommendReviewListDto> RecommendReviewList { get { initReccomend(); if (recommendReviewList != null) { var d = recommendReviewList.Count; }   return recommendReviewList; } }

    /// <summary>
    /// 初期化機能(コンストラクタ)
    /// </summary>
    private static void initLatest()
    {
        if (latestReviewList == null)
        {
            latestReviewList = new List<LatestReviewListDto>();
        }
    }
    private static void initReccomend()
    {
        if (recommendReviewList == null)
        {
            recommendReviewList = new List<RecommendReviewListDto>();
        }
    }

    /// <summary>
    /// Both arguments may be omitted; they are passed to CommonWebRequest.Api along with true.
    /// </summary>
    public static IEnumerator Using(Dictionary<string, System.Object> sendDic = null, System.Action callback = null)
    {
        // Without Reset, a second search with a different sendDic returns the earlier results
        // unchanged.
        if (isDone) { yield break; }
        
        // The lists are replaced before the request, so an empty response or a missing key leaves
        // an empty list rather than the previous results.
        latestReviewList = new List<LatestReviewListDto>();
        recommendReviewList = new List<RecommendReviewListDto>();

        string responseData = "";

        var path = "/api/review_search_api.php";
        yield return CommonWebRequest.Api(path, sendDic, (string response) => { responseData = response; }, true, callback);
        // An empty response exits without setting isDone, so the next call sends the request
        // again.
        if (string.IsNullOrEmpty(responseData)) { yield break; }

        var rootJSON = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, System.Object>;
        if (rootJSON != null)
        {
            try {
                if (rootJSON.ContainsKey("latest_review_list"))
                {
                    if (rootJSON["latest_review_list"] != null)
                    {
                        var aListJSON = rootJSON["latest_review_list"] as System.Collections.IList;
                        // A value that is not a JSON array gives null here, and the list stays
                        // empty.
                        if(aListJSON != null)
                        {
                            latestReviewList = new List<LatestReviewListDto>(aListJSON.Count);

                            foreach (var aDataJSON in aListJSON)
                            {
                                // Entries are added in server order, and an element that is not a
                                // dictionary is passed on as null.
                                latestReviewList.Add(new LatestReviewListDto(aDataJSON as IDictionary<string, System.Object>));
                            }
                        }
                    }
                }

                // This is read independently of the latest list, so either key may be missing.
                if (rootJSON.ContainsKey("recommend_review_list"))
                {
                    if (rootJSON["recommend_review_list"] != null)
                    {
                        var uListJSON = rootJSON["recommend_review_list"] as System.Collections.IList;
                        if(uListJSON != null)
                        {
                            recommendReviewList = new List<RecommendReviewListDto>(uListJSON.Count);

                            foreach (var uDataJSON in uListJSON)
                            {
                                recommendReviewList.Add(new RecommendReviewListDto(uDataJSON as IDictionary<string, System.Object>));
                            }
                        }
                    }
                }
            }
            catch (KeyNotFoundException e)
            {
                // A KeyNotFoundException raised while building entries stops parsing at that
                // point. The list being filled keeps its earlier entries, any later list stays
                // empty, and isDone is still set below.
                Debug.LogError("データ取得失敗（インターフェースが異なる）");
                Debug.LogError(e.StackTrace);
            }
        }

        // Set for any non-empty response, including one that did not parse to a dictionary.
        isDone = true;
    }

    /// <summary>
    /// Clears the guard so that the next Using sends a new request.
    /// </summary>
    public static void Reset()
    {
        isDone = false;
    }
}
