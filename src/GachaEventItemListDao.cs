/*
 * Fetches the item list of one gacha series from the gacha item list API. It keeps that list, with
 * its pull counts, image paths, trial status and odds, in static fields that every caller shares.
 * Using is a coroutine that runs the request and then sets isDone, so later calls return at once
 * until Reset clears the flag. The properties and GetDto read whatever the last completed call
 * stored. The odds read here are also pushed into GachaEventTopDao through setGachaOdds, so
 * running Using updates that class's odds too. Lists are made non-null on demand by init, so reads
 * before Using give empty collections rather than null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

/// <summary>
/// ガチャアイテムリスト
/// </summary>
public class GachaEventItemListDao : MonoBehaviour
{
    /// <summary>
    /// 最大取得数
    /// </summary>
    private static int maxGetCount = 0;
    /// <summary>
    /// 取得済み数
    /// </summary>
    private static int getCount = 0;
    /// <summary>
    /// 完了演出用画像
    /// </summary>
	private static string completeImage;
    /// <summary>
    /// 低画質用画像
    /// </summary>
	private static string lowQualityImage;
    /// <summary>
    /// バナー用画像
    /// </summary>
    private static string bannerImage;
    /// <summary>
    /// ガチャ取得確率
    /// </summary>
    private static IDictionary<string, float> oddsList = new Dictionary<string, float>();
    /// <summary>
    /// マイルーム限定おためしステータス
    /// </summary>
    private static bool myroomTrialStatus = false;
    /// <summary>
    /// ガチャアイテム一覧
    /// </summary>
    private static IList<GachaItemDto> gachaItemList;
    /// <summary>
    /// メソッドの実行状態
    /// 実行済みならtrue
    /// </summary>
    public static bool isDone = false;

    /// <summary>
    /// 最大取得数
    /// </summary>
    public static int MaxGetCount
    {
        get
        {
            return maxGetCount;
        }
    }
    /// <summary>
    /// 取得済み数
    /// </summary>
    public static int GetCount
    {
        get
        {
           return getCount;
        }
    }
    /// <summary>
    /// 完了演出用画像
    /// </summary>
    public static string CompleteImage
    {
        get
        {
            return completeImage;
        }
    }
    /// <summary>
    /// 低画質用画像
    /// </summary>
    public static string LowQualityImage
    {
        get
        {
            return lowQualityImage;
        }
    }
    /// <summary>
    /// バナー画像
    /// </summary>
    public static string BannerImage
    {
        get
        {
            return bannerImage;
        }
    }
    /// <summary>
    /// マイルーム限定おためしステータス
    /// </summary>
    public static bool MyroomTrialStatus
    {
        get
        {
            return myroomTrialStatus;
        }
    }
    /// <summary>
    /// ガチャアイテム一覧
    /// </summary>
    public static IList<GachaItemDto> GachaItemList
    {
        get
        {
            init();
            return gachaItemList;
        }
    }
    /// <summary>
    /// ガチャ取得確率を取得
    /// </summary>
    public static IDictionary<string, float> getOddsList
    {
        get
        {
            init();
            return oddsList;
        }
    }

    /// <summary>
    /// ガチャアイテム取得
    /// </summary>
    public static GachaItemDto GetDto(int gachaItemId)
    {
        init();
        foreach (GachaItemDto gachaItemDto in gachaItemList)
        {
            // Linear scan on MGachaItemId; if the response held duplicate ids, the first one in
            // API order is returned.
            if (gachaItemDto.MGachaItemId == gachaItemId)
            {
                return gachaItemDto;
            }
        }
        // Returned when no item in the list from the last load has this id, including before any
        // load has happened.
        return null;
    }

    /// <summary>
    /// 完了演出用画像取得
    /// </summary>
    /// <returns></returns>
    public static string GetCompleteImageUrl()
    {
        // The stored path is handed to MasterDao.SetPathUrl with no key, no sub key and zero
        // numbers; it is null until a response has carried complete_image.
        return MasterDao.SetPathUrl(completeImage, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
    }

    /// <summary>
    /// 低画質用画像取得
    /// </summary>
    /// <returns></returns>
    public static string GetLowQualityImageUrl()
    {
        // Same conversion as the complete image, applied to the path taken from low_quality_image.
        return MasterDao.SetPathUrl(lowQualityImage, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
    }

    /// <summary>
    /// バナー画像取得
    /// </summary>
    /// <returns></returns>
    public static string GetBannerImageUrl()
    {
        // Same conversion again, applied to the path taken from the top-level banner_image key.
        return MasterDao.SetPathUrl(bannerImage, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private static void init()
    {
        // gachaItemList has no initializer, so the first read creates an empty list here; Using
        // later replaces it with a new list rather than filling this one.
        if (gachaItemList == null)
        {
            gachaItemList = new List<GachaItemDto>();
        }
        if (oddsList == null)
        {
            oddsList = new Dictionary<string, float>();
        }
    }

    /// <summary>
    /// 使用開始API
    /// </summary>
    public static IEnumerator Using(int gachaSeriesId)
    {
        // Here isDone marks a finished load. Once it is set, Using exits at once, even for a
        // different gachaSeriesId, until Reset is called.
        if (isDone)
        {
            yield break;
        }

        var param = new Dictionary<string, object>();
        // The series id is the only request parameter; isCache: true is passed through to
        // CommonWebRequest.Api.
        param.Add("m_gacha_series_id", gachaSeriesId);

        string responseData = "";
        // APIリクエストを実行
        var process = CommonWebRequest.Api("/api/gacha_item_list_api.php", param,
                 (string response) =>
                 {
                     // コールバックで返却されたresponse(API実行結果)の代入
                     responseData = response;
                 },
                 isCache: true
                 );
        // The request enumerator is stepped by hand, yielding one frame per step; responseData
        // stays empty unless the callback ran while it was being stepped.
        while (process.MoveNext())
        {
            yield return null;
        }

        // An empty response leaves isDone false and every stored value unchanged, so the next
        // Using call sends the request again.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }
   
        // MiniJson gives a Dictionary only for a JSON object; any other top-level value makes Json
        // null, and the try block then just sets isDone.
        var Json = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        try
        {
            // APIのディクショナリ型で返却されたデータをDtoに格納
            if (Json != null)
            {
                //最大取得数
                if (Json.ContainsKey("gacha_get_status") && Json["gacha_get_status"] != null)
                {
                    var gachaGetStatus = Json["gacha_get_status"] as IDictionary<string, object>;
                    if (gachaGetStatus != null)
                    {
                        // Each count keeps its previous value when its key is absent. On a first
                        // load with gacha_get_status of {max_get_count: 10}, maxGetCount becomes
                        // 10 and getCount stays 0.
                        maxGetCount = gachaGetStatus.ContainsKey("max_get_count") ? System.Convert.ToInt32(gachaGetStatus["max_get_count"]) : maxGetCount;
                        getCount = gachaGetStatus.ContainsKey("get_count") ? System.Convert.ToInt32(gachaGetStatus["get_count"]) : getCount;
                    }
                }
                //完了演出用画像
                if (Json.ContainsKey("complete_image") && Json["complete_image"] != null)
                {
                    // Images, trial status and the item list are each overwritten only when their
                    // key is present and non-null, so an omitted key keeps the value from an
                    // earlier load.
                    completeImage = (string)Json["complete_image"];
                }
				
                if (Json.ContainsKey("low_quality_image") && Json["low_quality_image"] != null)
                {
                    lowQualityImage = (string)Json["low_quality_image"];
                }
				
                //バナー画像
                if (Json.ContainsKey("banner_image") && Json["banner_image"] != null)
                {
                    bannerImage = (string)Json["banner_image"];
                }
                //マイルーム限定おためしステータス
                if (Json.ContainsKey("myroom_trial_status") && Json["myroom_trial_status"] != null)
                {
                    myroomTrialStatus = System.Convert.ToBoolean(Json["myroom_trial_status"]);
                }
                //ガチャアイテム一覧
                if (Json.ContainsKey("gacha_item_list") && Json["gacha_item_list"] != null)
                {
                    var gachaItemDataList = Json["gacha_item_list"] as IList;
                    if (gachaItemDataList != null)
                    {
                        // A fresh list replaces the old one, so items from a previously loaded
                        // series are dropped; each element must be a JSON object because the
                        // foreach casts it to IDictionary.
                        gachaItemList = new List<GachaItemDto>(gachaItemDataList.Count);
                        foreach (IDictionary<string, object> data in gachaItemDataList)
                        {
                            gachaItemList.Add(new GachaItemDto(data));
                        }
                    }
                }
                //ガチャ取得確率
                if (Json.ContainsKey("gacha_item_odds") && Json["gacha_item_odds"] != null)
                {
                    var gachaItemOddsDictionary = Json["gacha_item_odds"] as Dictionary<string, object>;
                    if (gachaItemOddsDictionary != null)
                    {
                        // The odds map is emptied and refilled with up to three keys, then passed
                        // to GachaEventTopDao.setGachaOdds, which reads all three. If odds_rare,
                        // say, is missing, that call throws KeyNotFoundException and the catch
                        // below handles it.
                        oddsList.Clear();
                        if (gachaItemOddsDictionary.ContainsKey("odds_normal") && gachaItemOddsDictionary["odds_normal"] != null)
                        {
                            oddsList.Add("odds_normal", System.Convert.ToSingle(gachaItemOddsDictionary["odds_normal"]));
                        }
                        if (gachaItemOddsDictionary.ContainsKey("odds_rare") && gachaItemOddsDictionary["odds_rare"] != null)
                        {
                            oddsList.Add("odds_rare", System.Convert.ToSingle(gachaItemOddsDictionary["odds_rare"]));
                        }
                        if (gachaItemOddsDictionary.ContainsKey("odds_sr") && gachaItemOddsDictionary["odds_sr"] != null)
                        {
                            oddsList.Add("odds_sr", System.Convert.ToSingle(gachaItemOddsDictionary["odds_sr"]));
                        }
                        //排出確率を親側に渡す。
                        GachaEventTopDao.setGachaOdds(oddsList);
                    }
                }
            }
            //実行フラグをtrueに
            isDone = true;
        }
        #region 例外処理
        catch (KeyNotFoundException e)
        {
            // Only KeyNotFoundException is caught. It is logged with its stack trace, and
            // execution falls through so isDone is still set; a partial load is therefore not
            // requested again until Reset.
            Debug.LogError("データ取得失敗（インターフェースが異なる）");
            Debug.LogError(e.StackTrace);
        }
        #endregion
        //実行フラグをtrueに
        isDone = true;
    }

    /// <summary>
    /// リセット用メソッド
    /// </summary>
    public static void Reset()
    {
        // Clearing the flag lets the next Using call send the request again; the stored values
        // stay until that response replaces them.
        isDone = false;
    }
}
