/*
 * Follows the same request-and-parse flow as HomeRecommendDao, but sends HOME_RECOMMEND_TYPE_POPUP
 * and stores the results in its own static list and header image name. It keeps no completion
 * flag, so a caller knows the fetch has finished only when the coroutine ends.
 */
using UnityEngine; 
using System.Collections; 
using System.Collections.Generic; 

public class HomeRecommendPopupDao : MonoBehaviour { 

    private static IList<RecommendReviewListDto> recommendReviewPopupList;

    private static string headerImageFileName;
    public static string HeaderImageFileName { get { return headerImageFileName; } }

    public static string HeaderImageFileUrl { get { return MasterDao.SRC_DOMAIN + headerImageFileName; } }

    /// <summary>
    /// init guarantees a non-null list, even before Using has run.
    /// </summary>
    public static IList<RecommendReviewListDto> RecommendReviewPopupList { get { init(); return recommendReviewPopupList; } }

    private static void init() {
        if (HomeRecommendPopupDao.recommendReviewPopupList == null) {
            HomeRecommendPopupDao.recommendReviewPopupList = new List<RecommendReviewListDto>();
        }
    }

    public static IEnumerator Using() {

        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("home_recommend_type", HomeRecommendDao.HOME_RECOMMEND_TYPE_POPUP);
        // Cleared before the request so that a failed fetch cannot leave entries from an earlier
        // one.
        HomeRecommendPopupDao.recommendReviewPopupList = new List<RecommendReviewListDto>();

        string responseData = "";
        IEnumerator process = CommonWebRequest.Api("/api/home_recommend_api.php", sendDic, delegate (string response) {
            responseData = response;
        });
        while (process.MoveNext()) {
            yield return null;
        }
        // On an empty response the list stays empty and headerImageFileName keeps its previous
        // value.
        if (string.IsNullOrEmpty(responseData)) { yield break; }

        IDictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        try
        {
            if (responseDataDic != null) {
                if (responseDataDic.ContainsKey("recommend_review_list") && responseDataDic["recommend_review_list"] != null) {
                    IList recommendReviewList = responseDataDic["recommend_review_list"] as IList;
                    if (recommendReviewList != null) {
                        HomeRecommendPopupDao.recommendReviewPopupList = new List<RecommendReviewListDto>(recommendReviewList.Count);
                        // A non-dictionary element throws InvalidCastException, which the
                        // KeyNotFoundException handler below does not catch.
                        foreach ( IDictionary<string, object> recommendReview in recommendReviewList) {
                            HomeRecommendPopupDao.recommendReviewPopupList.Add(new RecommendReviewListDto(recommendReview));
                        }
                    }
                }

                if (responseDataDic.ContainsKey("header_image_file_name") && responseDataDic["header_image_file_name"] != null) {
                    headerImageFileName = (string)responseDataDic["header_image_file_name"];
                }
            }
        }
        catch (KeyNotFoundException ex)
        {
            // After a KeyNotFoundException the list keeps whatever entries were added before the
            // failure.
            Debug.LogError("データ取得失敗（インターフェースが異なる）");
            Debug.LogError(ex.StackTrace);
        }
    }
}
