/*
 * Coroutine that requests the home-type recommendations from home_recommend_api.php. It turns each
 * entry of recommend_review_list into a RecommendReviewListDto and saves header_image_file_name,
 * all in static fields. Callers run Using as a coroutine and can poll IsDone. Reset clears the
 * flag before the next fetch.
 */
using UnityEngine; 
using System.Collections; 
using System.Collections.Generic; 

public class HomeRecommendDao : MonoBehaviour { 

    public const int HOME_RECOMMEND_TYPE_HOME = 1;
    public const int HOME_RECOMMEND_TYPE_POPUP = 2;

    private static bool isDone = false;

    public static bool IsDone { get { return isDone; } }

    private static IList<RecommendReviewListDto> recommendReviewHomeList;

    private static string headerImageFileName;
    public static string HeaderImageFileName { get { return headerImageFileName; } }
    public static string HeaderImageFileUrl { get { return MasterDao.SRC_DOMAIN + headerImageFileName; } }

    /// <summary>
    /// init guarantees a non-null list, even before Using has run.
    /// </summary>
    public static IList<RecommendReviewListDto> RecommendReviewHomeList { get { init(); return recommendReviewHomeList; } }

    private static void init() {
        if (HomeRecommendDao.recommendReviewHomeList == null) {
            HomeRecommendDao.recommendReviewHomeList = new List<RecommendReviewListDto>();
        }
    }

    public static IEnumerator Using() {

        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("home_recommend_type", HOME_RECOMMEND_TYPE_HOME);
        // The list is cleared before the request, so a failed or empty response leaves an empty
        // list rather than stale entries. headerImageFileName is not cleared and keeps its
        // previous value.
        HomeRecommendDao.recommendReviewHomeList = new List<RecommendReviewListDto>();

        string responseData = "";
        IEnumerator process = CommonWebRequest.Api("/api/home_recommend_api.php", sendDic, delegate (string response) {
            responseData = response;
        });
        // Steps the request enumerator by hand, yielding one frame per step until it finishes.
        while (process.MoveNext()) {
            yield return null;
        }
        // An empty response exits before isDone is touched. IsDone then stays false, or keeps an
        // earlier true if Reset was not called.
        if (string.IsNullOrEmpty(responseData)) { yield break; }

        IDictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        try
        {
            if (responseDataDic != null) {
                if (responseDataDic.ContainsKey("recommend_review_list") && responseDataDic["recommend_review_list"] != null) {
                    IList recommendReviewList = responseDataDic["recommend_review_list"] as IList;
                    if (recommendReviewList != null) {
                        HomeRecommendDao.recommendReviewHomeList = new List<RecommendReviewListDto>(recommendReviewList.Count);
                        // Each element is cast to IDictionary<string, object>. An element of any
                        // other type throws InvalidCastException, which is not caught here.
                        foreach ( IDictionary<string, object> recommendReview in recommendReviewList) {
                            HomeRecommendDao.recommendReviewHomeList.Add(new RecommendReviewListDto(recommendReview));
                        }
                    }
                }

                if (responseDataDic.ContainsKey("header_image_file_name") && responseDataDic["header_image_file_name"] != null) {
                    headerImageFileName = (string)responseDataDic["header_image_file_name"];
                }
            }
            isDone = true;
        }
        catch (KeyNotFoundException ex)
        {
            Debug.LogError("データ取得失敗（インターフェースが異なる）");
            Debug.LogError(ex.StackTrace);
        }

        // Set again after the try block, so a fetch interrupted by KeyNotFoundException is still
        // marked done.
        isDone = true;
    }

    public static void Reset() {
        isDone = false;
    }
}
