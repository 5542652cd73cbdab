/*
 * Holds campaign and coupon data in static fields, fetched from the campaign title API, and
 * answers per-title and per-item queries from them. Using runs as a coroutine: it waits on
 * CommonWebRequest.Api, parses the JSON with MiniJson and fills campaignDataDic, keyed by the
 * integer keys of campaign_list, which GetDtoCurrentList looks up as title ids. It also fills the
 * coupon list and sets isDone, so later calls skip the request until Reset clears the flag. The
 * title queries read the fields directly, while GetDto goes through the property that creates
 * empty collections on demand. None of them fetch anything, so Using must have finished for them
 * to return data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;
/// <summary>
/// キャンペーンタイトルデータ取得クラス
/// </summary>
public class CampaignTitleListDao {

    public enum SortType { DEFAULT = 0, YEAR_RANGE = 1 }

    /// <summary>
    /// Set only after a response parses without a KeyNotFoundException; while true, Using returns
    /// at once and keeps the current data.
    /// </summary>
    private static bool isDone;
    /// <summary>キャンペーンデータ</summary>
    public static IDictionary<int, IList<CampaignTitleListDto>> campaignDataDic;
    /// <summary>クーポンデータ</summary>
    private static IList<CouponListDto> couponDataDic;

    /// <summary>
    /// キャンペーンタイトルリスト
    /// </summary>
    public static IDictionary<int, IList<CampaignTitleListDto>> CampaignDataDic {
        get {
            // init only creates a collection when the field is null, so before Using the caller
            // gets an empty dictionary rather than null.
            init();
            return campaignDataDic;
        }
    }

    /// <summary>
    /// クーポンデータリスト
    /// </summary>
    public static IList<CouponListDto> CouponDataDic {
        get {
            init();
            return couponDataDic;
        }
    }

    /// <summary>値上げ日</summary>
    private static string ustockLatestDate;
    /// <summary>アイテム更新日</summary>
    private static string itemLatestDate;

    /// <summary>
    /// キャンペーン・値上げ日時
    /// </summary>
    public static string UstockLatestDate {
        get { return ustockLatestDate; }
    }

    /// <summary>
    /// アイテム更新日
    /// </summary>
    public static string ItemLatestDate {
        get { return itemLatestDate; }
    }

    /// <summary>
    /// カレンダー表示用のデータを取得する
    /// </summary>
    public static IDictionary<int, string> GetCurrentTitleList(int dateFrag = 0) {
        // Each title gets one entry. For dateFrag 0 it is the latest start date among the title's
        // enabled, unreleased campaigns; otherwise it is the earliest end date. Titles with no
        // such campaign are left out.
        IDictionary<int, string> resultList = new Dictionary<int, string>();
        // Reads the field, not the property, so before Using has run this returns null instead of
        // an empty dictionary.
        if (campaignDataDic == null) {
            return null;
        }
        foreach (KeyValuePair<int, IList<CampaignTitleListDto>> pair in campaignDataDic) {
            List<CampaignTitleListDto> dto = (List<CampaignTitleListDto>)pair.Value;
            List<CampaignTitleListDto> releaseList = new List<CampaignTitleListDto>();
            foreach (var list in dto) {
                // Only campaigns with enable flag 1 and release flag 0 count here;
                // GetHistoryTitleList takes the release flag 1 ones instead.
                if (list.EnableFlag == 1 && list.ReleaseFlag == 0) {
                    releaseList.Add(list);
                }
            }

            if (releaseList.Count != 0) {
                if(dateFrag == 0) {
                    // string.Compare orders the date strings as text, which matches time order
                    // only for fixed-width, year-first strings. Example: start strings ordered S1
                    // < S2 < S3 sort ascending, Reverse puts S3 first, and index 0 gives the
                    // latest start.
                    releaseList.Sort((a, b) => { return string.Compare(a.StartDate, b.StartDate); });
                    releaseList.Reverse();
                    resultList.Add(Convert.ToInt32(pair.Key), releaseList[0].StartDate);
                } else {
                    // Sorted ascending without reversing, so index 0 holds the smallest end
                    // string, the campaign ending soonest.
                    releaseList.Sort((a, b) => { return string.Compare(a.EndDate, b.EndDate); });
                    resultList.Add(Convert.ToInt32(pair.Key), releaseList[0].EndDate);
                }

            }
        }
        return resultList;
    }
    /// <summary>
    /// カレンダー表示用のデータを取得する(履歴用)
    /// </summary>
    public static IDictionary<int, string> GetHistoryTitleList() {
        IDictionary<int, string> resultList = new Dictionary<int, string>();
        foreach (KeyValuePair<int, IList<CampaignTitleListDto>> pair in campaignDataDic) {
            List<CampaignTitleListDto> dto = (List<CampaignTitleListDto>)pair.Value;
            List<CampaignTitleListDto> releaseList = new List<CampaignTitleListDto>();
            foreach (var list in dto) {
                if (list.ReleaseFlag == 1) {
                    releaseList.Add(list);
                }
            }

            if (releaseList.Count != 0) {
                // Same sort-and-reverse as the start-date case, so each title maps to the latest
                // acquisition date among its released campaigns.
                releaseList.Sort((a, b) => { return string.Compare(a.GetDate, b.GetDate); });
                releaseList.Reverse();
                resultList.Add(Convert.ToInt32(pair.Key), releaseList[0].GetDate);
            }
        }
        return resultList;
    }

    /// <summary>
    /// 引数タイトルにおけるキャンペーン情報一覧を取得する
    /// </summary>
    /// <param name="titleId">タイトルID</param>
    /// <returns></returns>
    public static IList<CampaignTitleListDto> GetDtoCurrentList(int titleId) {
        IList<CampaignTitleListDto> returnData = new List<CampaignTitleListDto>();
        // An unknown title id yields a new empty list. A known one returns the stored list itself,
        // so changes made by the caller alter the cached data.
        if (campaignDataDic.ContainsKey(titleId)) {
            returnData = campaignDataDic[titleId];
        }
        return returnData;
    }

    /// <summary>
    /// 該当するクーポン情報を取得
    /// </summary>
    /// <param name="getItemId">アイテムID</param>
    public static CouponListDto GetDto(int getItemId) {
        if (CouponDataDic == null) {
            return null;
        }

        // Linear scan that returns the first coupon whose item id matches, or null when none
        // match.
        foreach (var item in CouponDataDic) {
            if (item.CouponGetItemId == getItemId) {
                return item;
            }
        }
        return null;
    }

    /// 初期化
    private static void init() {
        if (campaignDataDic == null) {
            campaignDataDic = new Dictionary<int, IList<CampaignTitleListDto>>();
        }
        if (couponDataDic == null) {
            couponDataDic = new List<CouponListDto>();
        }
    }

    /// <summary>
    /// 初期情報取得
    /// </summary>
    public static IEnumerator Using() {
        // Reset is the only way in this class to clear isDone, so a second Using after a success
        // makes no request.
        if (isDone) {
            yield break;
        }
        // Both collections are replaced before the request. An empty response therefore leaves
        // them empty with isDone still false, and the next Using tries again.
        campaignDataDic = new Dictionary<int, IList<CampaignTitleListDto>>();
        couponDataDic = new List<CouponListDto>();
        string responseData = "";
        IEnumerator process = CommonWebRequest.Api("/api/get_campaign_title_api.php", null,
            response => {
                responseData = response;
            }, true, null);
        // Steps the request coroutine by hand, yielding one frame per step, so the response
        // callback has run by the time the loop ends.
        while (process.MoveNext()) {
            yield return null;
        }
        if (string.IsNullOrEmpty(responseData)) { yield break; } // 失敗

        // 共通レスポンス取得
        IDictionary<string, object> resultData = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        try {
            foreach (KeyValuePair<string, object> data in resultData) {
                // The object under campaign_list maps numeric key strings to arrays of campaign
                // objects; each key is parsed to int and its array becomes that key's DTO list.
                if (data.Key == "campaign_list" && data.Value != null) {
                    Dictionary<string, object> campaignList = data.Value as Dictionary<string, object>;

                    IList<int> tmp = new List<int>();
                    foreach (KeyValuePair<string, object> tmpData in campaignList) {
                        tmp.Add(int.Parse(tmpData.Key));
                        IList titleList = tmpData.Value as IList;
                        List<CampaignTitleListDto> dtoData = new List<CampaignTitleListDto>(titleList.Count);

                        foreach (IDictionary<string, object> list in titleList) {
                            dtoData.Add(new CampaignTitleListDto(list));
                        }
                        campaignDataDic.Add(int.Parse(tmpData.Key), dtoData);
                    }
                    continue;

                } else if (data.Key == "coupon_list" && data.Value != null) {
                    foreach (var tmpData in (data.Value as IList)) {
                        CouponListDto tmp = new CouponListDto((IDictionary<string, object>)tmpData);
                        // Adds through the property; the list was created at the top of Using, so
                        // init does not replace it.
                        CouponDataDic.Add(tmp);
                    }
                    continue;
                } else if (data.Key == "ustock_latest_date" && data.Value != null) {
                    // Keys other than the three handled here are ignored.
                    ustockLatestDate = (string)data.Value;
                    continue;
                }
            }
            // Reached only if every element parsed. A KeyNotFoundException from a DTO constructor
            // skips this line, keeping the entries added so far with isDone still false.
            isDone = true;
        } catch (KeyNotFoundException e) {
            Debug.LogError("キャンペーンデータ取得失敗（インターフェースが異なる）");
            Debug.LogError(e.StackTrace);
        }
    }

    /// <summary>キャンペーン一覧をリセットしたい時に使用</summary>
    public static void Reset() {
        // Only clears the flag; the stored data stays readable until the next Using replaces it.
        isDone = false;
    }

}
