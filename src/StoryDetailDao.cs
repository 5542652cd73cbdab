/*
 * Fetches one story's detail screen data from /api/story_detail_api.php and caches it in static
 * fields. Using clears the cached lists and DTOs, drives the request frame by frame, parses the
 * JSON with MiniJson and wraps each present section in its DTO, such as albums, chapters, reviews,
 * gift and coupons. Getters for the lists call init, which logs when Using has not finished and
 * substitutes empty lists for null ones. The single-object getters return null when the response
 * lacked that section. An exception while parsing leads to the error scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using SolteDor;

/// <summary>
/// 画面情報取得用
/// </summary>
public class StoryDetailDao
{
    /// <summary>
    /// False while a load is in progress or after an empty response; true once Using has parsed the
    /// response.
    /// </summary>
    private static bool isDone;

    // アルバム情報一覧
    private static IList<AlbumInfoDto> albumInfoList;

    // チャプター情報一覧
    private static IList<ChapterInfoDto> chapterInfoList;

    // Gストーリー情報
    private static GStoryInfoDto gStoryinfo;

    // 特別アイテム情報
    private static SpecialItemInfoDto specialIteminfo;

    // 続きから情報
    private static ContinueInfoDto continueInfo;

    // プレイ制限情報
    private static PlayLimitInfoDto playLimitInfoDto;

    // ストーリー配信情報
    private static StoryBundleInfoDto storyBundleInfoDto;

    // 【多重結末】の遷移先に【結末】の存在を判定するためのフラグ
    private static int choiceStoryMultiEndFlag;

    // 【多重結末】の選択肢の所有を判定するためのフラグ
    private static int choiceStoryPossessionFlag;

    // レビュー一覧
    private static IList<StoryReviewListDto> reviewList;

    // レビュー総件数
    private static int reviewTotalNumber;

    // 作品のベスト順位
    private static int bestStoryRank;

    // 差し入れ
    private static GiftInfoDto giftInfo;

    // クーポン
    private static IList<CouponInfoDto> couponInfoList;

    // LCクーポン利用中フラグ
    private static int couponLcFlag;

    /// <summary>
    /// No init call here, so there is no load-state log; null when gstory_info was absent.
    /// </summary>
    public static GStoryInfoDto GStoryinfo
    {
        get
        {
            return gStoryinfo;
        }
    }

    public static SpecialItemInfoDto SpecialItemInfo
    {
        get
        {
            return specialIteminfo;
        }
    }


    /// <summary>
    /// Calls init, so it returns an empty list when album_info was missing or not an object, or
    /// before any Using.
    /// </summary>
    public static IList<AlbumInfoDto> AlbumInfoList
    {
        get
        {
            init();
            return albumInfoList;
        }
    }



    /// <summary>
    /// 続きからデータ
    /// </summary>
    public static ContinueInfoDto ContinueInfo
    {
        // init runs for its log but does not create continueInfo, so this is null whenever
        // continue_info was missing.
        get
        {
            init();
            return continueInfo;
        }
    }

    /// <summary>
    /// 再生限定チケット情報格納用
    /// </summary>
    public static StoryBundleInfoDto StoryBundleInfoDto
    {
        get
        {
            return storyBundleInfoDto;
        }
    }

    /// <summary>
    /// プレイ制限データ
    /// </summary>
    public static PlayLimitInfoDto PlayLimitInfo
    {
        // Null when play_limit_info was absent; init does not create it.
        get
        {
            init();
            return playLimitInfoDto;
        }
    }

    public static IList<ChapterInfoDto> ChapterInfoList
    {
        get
        {
            init();
            return chapterInfoList;
        }
    }

    public static int ChoiceStoryMultiEndFlag
    {
        get
        {
            return choiceStoryMultiEndFlag;
        }
    }

    public static int ChoiceStoryPossessionFlag
    {
        get
        {
            return choiceStoryPossessionFlag;
        }
    }

    /// <summary>
    /// init does not allocate reviewList, so this is null before the first Using call; Using always
    /// starts it as an empty list.
    /// </summary>
    public static IList<StoryReviewListDto> ReviewList
    {
        get
        {
            init();
            return reviewList;
        }
    }

    /// <summary>
    /// Not cleared at the start of Using, so an absent review_total_number keeps the count from the
    /// previous story.
    /// </summary>
    public static int ReviewTotalNumber
    {
        get
        {
            return reviewTotalNumber;
        }
    }

    /// <summary>
    /// Like ReviewTotalNumber, it keeps the previous story's rank when best_story_rank is absent.
    /// </summary>
    public static int BestStoryRank
    {
        get
        {
            return bestStoryRank;
        }
    }

    public static GiftInfoDto GiftInfo
    {
        get
        {
            return giftInfo;
        }
    }

    /// <summary>
    /// Empty rather than null when story_coupon_list was absent, because Using and init both create
    /// the list.
    /// </summary>
    public static IList<CouponInfoDto> CouponInfoList
    {
        get
        {
            init();
            return couponInfoList;
        }
    }

    /// <summary>
    /// Linear search through CouponInfoList that returns the first coupon whose MGetItemId matches,
    /// or null when none does; with duplicate ids the earliest one in the list wins.
    /// </summary>
    public static CouponInfoDto GetCouponInfoDto(int getItemId)
    {
        foreach (CouponInfoDto coupon in CouponInfoList)
        {
            if (coupon.MGetItemId == getItemId) return coupon;
        }
        return null;
    }

    public static int CouponLcFlag
    {
        get
        {
            return couponLcFlag;
        }
    }

    /// <summary>
    /// Logs but continues, then fills only the album, chapter and coupon lists when they are null.
    /// </summary>
    private static void init()
    {
        if (!isDone)
        {
            Debug.LogError("MasterDaoへのアクセスはUsing後!!");
        }

        if (albumInfoList == null)
        {
            albumInfoList = new List<AlbumInfoDto>();
        }

        if (chapterInfoList == null)
        {
            chapterInfoList = new List<ChapterInfoDto>();
        }

        if (couponInfoList == null)
        {
            couponInfoList = new List<CouponInfoDto>();
        }
    }

    /// <summary>
    /// sendDic goes to the API unchanged, so the request content depends wholly on the caller.
    /// </summary>
    public static IEnumerator Using(Dictionary<string, object> sendDic)
    {

        isDone = false;
        if (isDone)
        {
            yield break;
        }

        // 各変数を初期化
        gStoryinfo = null;
        // Each call starts from empty lists and null DTOs, so no list or DTO from a previous story
        // survives; the int fields are not cleared here.
        albumInfoList = new List<AlbumInfoDto>();
        chapterInfoList = new List<ChapterInfoDto>();
        specialIteminfo = null;
        continueInfo = null;
        playLimitInfoDto = null;
        storyBundleInfoDto = null;
        couponInfoList = new List<CouponInfoDto>();
        reviewList = new List<StoryReviewListDto>();
        giftInfo = null;

        string responseData = "";

        // API叩いて情報取得
        IEnumerator process = CommonWebRequest.Api("/api/story_detail_api.php", sendDic,
            (response) =>
            {
                responseData = response;
            }
        );

        while (process.MoveNext())
        {
            yield return null;
        }

        // An empty response exits with isDone false, no error scene, and the freshly cleared
        // values in place.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        // A non-object top-level value gives null, so the block below is skipped and even the
        // flags that have else branches are not reset.
        IDictionary<string, object> json = MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        try
        {
            if (json != null)
            {
                // Gストーリー情報
                if (json.ContainsKey("gstory_info") && json["gstory_info"] != null)
                {
                    gStoryinfo = new GStoryInfoDto(json["gstory_info"] as IDictionary<string, object>);
                }
                // 特別アイテム交換情報
                if (json.ContainsKey("special_item_info") && json["special_item_info"] != null)
                {
                    // A non-object value is cast to null, and the SpecialItemInfoDto constructor
                    // then leaves all its fields at 0 rather than throwing.
                    specialIteminfo = new SpecialItemInfoDto(json["special_item_info"] as IDictionary<string, object>);
                }

                // アルバム情報一覧
                if (json.ContainsKey("album_info") && json["album_info"] != null)
                {
                    IDictionary<string, object> albumInfo = json["album_info"] as Dictionary<string, object>;
                    if (albumInfo != null)
                    {
                        // Each entry's dictionary key is passed to the DTO along with its value.
                        albumInfoList = new List<AlbumInfoDto>(albumInfo.Count);
                        foreach (KeyValuePair<string, object> dataVal in albumInfo)
                        {
                            IDictionary<string, object> dataValData = dataVal.Value as IDictionary<string, object>;
                            albumInfoList.Add(new AlbumInfoDto(dataValData, dataVal.Key));
                        }
                    }
                }

                // チャプター情報一覧
                if (json.ContainsKey("chapter_info") && json["chapter_info"] != null)
                {
                    // Unlike album_info there is no null check: a non-object chapter_info makes
                    // list null, list.Count throws, and the catch sends the app to the error
                    // scene.
                    Dictionary<string, object> list = json["chapter_info"] as Dictionary<string, object>;
                    chapterInfoList = new List<ChapterInfoDto>(list.Count);
                    foreach (KeyValuePair<string, object> dataVal in list)
                    {
                        IDictionary<string, object> dataValData = dataVal.Value as IDictionary<string, object>;
                        chapterInfoList.Add(new ChapterInfoDto(dataValData, dataVal.Key));

                    }
                }
                // 続きから情報
                if (json.ContainsKey("continue_info") && json["continue_info"] != null)
                {
                    continueInfo = new ContinueInfoDto(json["continue_info"] as IDictionary<string, object>);
                }

                // プレイ制限情報
                if (json.ContainsKey("play_limit_info") && json["play_limit_info"] != null)
                {
                    playLimitInfoDto = new PlayLimitInfoDto(json["play_limit_info"] as IDictionary<string, object>);
                }

                // 【多重結末】の遷移先に【結末】の存在を判定するためのフラグ
                if (json.ContainsKey("choice_story_multi_end_flag") && json["choice_story_multi_end_flag"] != null)
                {
                    choiceStoryMultiEndFlag = Convert.ToInt32(json["choice_story_multi_end_flag"]);
                }
                else
                {
                    // Set back to 0 so a flag from an earlier story does not carry over.
                    choiceStoryMultiEndFlag = 0;
                }

                // 【多重結末】の選択肢の所有を判定するためのフラグ
                if (json.ContainsKey("choice_story_possession_flag") && json["choice_story_possession_flag"] != null)
                {
                    choiceStoryPossessionFlag = Convert.ToInt32(json["choice_story_possession_flag"]);
                }
                else
                {
                    choiceStoryPossessionFlag = 0;
                }

                // 再生限定チケット情報
                if (json.ContainsKey("bundle_info") && json["bundle_info"] != null)
                {
                    // 再生限定チケット情報格納用
                    storyBundleInfoDto = new StoryBundleInfoDto(json["bundle_info"] as IDictionary<string, object>);
                }

                // レビュー情報
                if (json.ContainsKey("review_list") && json["review_list"] != null)
                {
                    // A review_list that is not an array leaves the reviews empty. The foreach
                    // casts each element to a dictionary, so a non-object element throws.
                    IList list = json["review_list"] as IList;
                    if (list != null)
                    {
                        reviewList = new List<StoryReviewListDto>(list.Count);
                        foreach (IDictionary<string, object> data in list)
                        {
                            reviewList.Add(new StoryReviewListDto(data));
                        }
                    }
                }

                // レビュー総件数
                if (json.ContainsKey("review_total_number") && json["review_total_number"] != null)
                {
                    reviewTotalNumber = Convert.ToInt32(json["review_total_number"]);
                }

                // 作品のベスト順位
                if (json.ContainsKey("best_story_rank") && json["best_story_rank"] != null)
                {
                    bestStoryRank = Convert.ToInt32(json["best_story_rank"]);
                }

                // 差し入れ
                if (json.ContainsKey("gift_info") && json["gift_info"] != null)
                {
                    IDictionary<string, object> dic = json["gift_info"] as IDictionary<string, object>;
                    // A non-object gift_info leaves giftInfo null, as set at the start of Using.
                    if (dic != null)
                    {
                        giftInfo = new GiftInfoDto(dic);
                    }
                }

                // クーポン
                if (json.ContainsKey("story_coupon_list") && json["story_coupon_list"] != null)
                {
                    IDictionary<string, object> storyCouponList = json["story_coupon_list"] as Dictionary<string, object>;
                    if (storyCouponList != null)
                    {
                        // Coupons arrive keyed in an object, but only the values are kept;
                        // GetCouponInfoDto searches them by MGetItemId.
                        couponInfoList = new List<CouponInfoDto>(storyCouponList.Count);
                        foreach (KeyValuePair<string, object> couponInfo in storyCouponList)
                        {
                            IDictionary<string, object> coupon = couponInfo.Value as IDictionary<string, object>;
                            couponInfoList.Add(new CouponInfoDto(coupon));
                        }
                    }
                }

                // LCクーポン利用中フラグ
                if (json.ContainsKey("lc_coupon_flag") && json["lc_coupon_flag"] != null)
                {
                    couponLcFlag = Convert.ToInt32(json["lc_coupon_flag"]);
                }
                else
                {
                    // Set to 0 when absent, like the choice flags.
                    couponLcFlag = 0;
                }
            }

            // Reached when every section parsed, including the case where json was null.
            isDone = true;
        }
        catch (Exception ex)
        {
            Debug.LogError("何かしらエラーしてます。");
            Debug.LogError(ex.StackTrace);
        }

        // Only a thrown exception reaches here with isDone false, and unlike ShopDao, isDone stays
        // false after the error scene.
        if (!isDone)
        {
            // エラー遷移
            IEnumerator process2 = CommonSceneManager.ErrorScene();
            while (process2.MoveNext())
            {
                yield return null;
            }

            // Waits one second after the error scene coroutine before this coroutine ends.
            yield return new WaitForSeconds(1.0f);
        }
    }
}
