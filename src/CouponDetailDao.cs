/*
 * Fetches what a coupon item can be used on from the coupon detail API and keeps it in static
 * fields. These hold stories split into main and sub lists, the set of their title ids, applicable
 * gacha series and beginner ticket info. Using is a coroutine that clears all of these, waits for
 * the response and fills them; the getters then read the stored data. GetDtoMainList and
 * GetDtoSubList leave out stories the user already bought and record in PurchasedFlag whether any
 * were skipped, so the flag reflects whichever of them ran last.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using SolteDor;
using UnityEngine;
using System.Linq;
/// <summary>
/// クーポン取得クラス
/// </summary>
public class CouponDetailDao : MonoBehaviour {

    //! -----------------
    //! パブリック
    //! -----------------
    /// <summary>クーポンタイプ</summary>
    public enum COUPON_TYPE
    {
        /// <summary>限定ストーリー</summary>
        STORY = 1,
        /// <summary>ラブチョイス</summary>
        LOVECHOICE = 2,
        /// <summary>ガチャ</summary>
        GACHA = 3,
        /// <summary>ビギナーチケット1</summary>
        beginnerTicket1 = 4,
        /// <summary>ビギナーチケット2</summary>
        beginnerTicket2 = beginnerTicket1 + 1,
        /// <summary>ビギナーチケット3</summary>
        beginnerTicket3 = beginnerTicket2 + 1,
    }
    /// <summary>ジャンルタイプ</summary>
    public enum GENRE_TYPE
    {
        /// <summary>メインストーリー</summary>
        MAIN = 1,
        /// <summary>サブストーリー</summary>
        SUB,
    }

    /// <summary>対象タイプ</summary>
    public enum SPECIFIED_TYPE
    {
        /// <summary>全てのストーリー</summary>
        ALL = 0,
        /// <summary>全メインストーリー</summary>
        ALL_MAIN,
        /// <summary>全サブストーリー</summary>
        ALL_SUB,
        /// <summary>タイトル指定の全ストーリー</summary>
        TITLE,
        /// <summary>タイトル指定</summary>
        TITLE_MAIN,
        /// <summary>タイトル指定のサブストーリー</summary>
        TITLE_SUB,
        /// <summary>Gストーリー指定</summary>
        GSTORY,
    }

    /// <summary>すでに購入済みのストーリーがあるかどうか</summary>
    public static  bool PurchasedFlag { get { return purchasedFlag; } }
    /// <summary>クーポンタイトルステータス</summary>
    public static HashSet<int> CouponTitleDic {
        // init recreates any null collection, so these getters return empty collections rather
        // than null.
        get {
            init();
            return couponTitleDic;
        }
    }

    /// <summary>ガチャシリーズ情報</summary>
    public static IList<ApplicableGachaSeriesDto> getMGachaDtoList {
        get {
            init();
            return mGachaDtoList;
        }
    }

    /// <summary>ドリコンストーリー情報</summary>
    public static BeginnerTicketDto getBeginnerDto { 
        // init does not create this one, so it is null unless the last response carried a
        // ticket_info object.
        get {
            init();
            return mBeginnerDto;
        }
    }

    //! ------------------
    //! プライベート
    //! ------------------
    private static bool isDone = false;
    /// <summary>すでに購入済みのストーリーがあるかどうか</summary>
    private static bool purchasedFlag = false;
    /// <summary>メインストーリー情報</summary>
    private static IList<CouponDetailDto> mDtoMainList = new List<CouponDetailDto>();
    /// <summary>サブストーリー情報</summary>
    private static IList<CouponDetailDto> mDtoSubList = new List<CouponDetailDto>();
    /// <summary>クーポンタイトルステータス</summary>
    private static HashSet<int> couponTitleDic = new HashSet<int>();
    /// <summary>ガチャシリーズ情報</summary>
    private static IList<ApplicableGachaSeriesDto> mGachaDtoList = new List<ApplicableGachaSeriesDto>();
    /// <summary>ドリコンストーリー情報</summary>
    private static BeginnerTicketDto mBeginnerDto;

    ///<summary>主ストーリーの内容を格納する</summary>
    ///<param name="dataList">主ストーリーリスト</param>
    private static void setStoryList(IList dataList) {
        // Genre 1 goes to the main list and 2 to the sub list. Other genre values are dropped from
        // both lists, yet their non-zero title ids still reach couponTitleDic. The HashSet keeps
        // each title id once, however many stories share it.
        foreach (IDictionary<string, object> data in dataList) {
            CouponDetailDto tmp = new CouponDetailDto(data);
            if (tmp.GenreType == 1) {
                mDtoMainList.Add(new CouponDetailDto(data));
            } else if (tmp.GenreType == 2) {
                mDtoSubList.Add(new CouponDetailDto(data));
            }
            // タイトルIdがあればクーポンタイトルステータスに置く
            if (tmp.TitleId != 0) {
                couponTitleDic.Add(tmp.TitleId);
            }
        }
    }

    /// <summary>
    /// アクセスして情報が入ってきたら使う。
    /// タイトル指定と、購入した直後の情報を省いたデータを取得。
    /// </summary>
    /// <param name="titleId">タイトルId</param>
    /// <param name="sort">新タイトルリストの取得、購入リストの取得</param>
    /// <returns>画面に表示するストーリー一覧</returns>
    public static IList<CouponDetailDto> GetDtoList(int genreType, int titleId = 0, bool sort = true) {
        // Genre 1 and 2 match GENRE_TYPE MAIN and SUB. Any other value returns an empty list
        // without touching PurchasedFlag.
        List<CouponDetailDto> returnData = new List<CouponDetailDto>();
        if (genreType == 1) {
            returnData = GetDtoMainList(titleId, sort);
        } else if (genreType == 2) {
            returnData = GetDtoSubList(titleId, sort);
        }
        return returnData;
    }

    /// <summary>
    /// アクセスして情報が入ってきたら使う
    /// タイトル指定と、購入した直後の情報を省いたメインストーリーデータを取得
    /// </summary>
    /// <param name="titleId">タイトルId</param>
    /// <param name="sort">新タイトルリストの取得、購入リストの取得</param>
    /// <returns>画面に表示するストーリー一覧</returns>
    public static List<CouponDetailDto> GetDtoMainList(int titleId = 0, bool sort = true) {
        List<CouponDetailDto> returnData = new List<CouponDetailDto>();
        // Reset on each call, so the flag reports only this pass over the main list.
        purchasedFlag = false;
        foreach (CouponDetailDto tmp in mDtoMainList) {
            // The purchase test comes before the title filter, so a bought story from another
            // title also sets the flag. Example: main stories A (title 5), B (title 7, bought) and
            // C (title 5), with titleId 5 and sort false. B sets the flag, A and C are kept, and
            // the reversed result is C, A.
            if (UserDao.isGstoryPurchase(tmp.GstoryId)) {
                purchasedFlag = true;
            } else {
                // titleId 0 means no title filter.
                if (titleId == 0 || tmp.TitleId == titleId) {
                    returnData.Add(tmp);
                }
            }
        }
        // 逆順にする
        if (sort == false) {
            // sort true keeps the server order; false reverses it.
            returnData.Reverse();
        }
        return returnData;
    }

    /// <summary>
    /// アクセスして情報が入ってきたら使う
    /// タイトル指定と、購入した直後の情報を省いたサブストーリーデータを取得
    /// </summary>
    /// <param name="titleId">タイトルId</param>
    /// <param name="sort">新タイトルリストの取得、購入リストの取得</param>
    /// <returns>画面に表示するストーリー一覧</returns>
    public static List<CouponDetailDto> GetDtoSubList(int titleId = 0, bool sort = true) {
        List<CouponDetailDto> returnData = new List<CouponDetailDto>();
        // Same rules as GetDtoMainList, applied to the sub stories; calling one after the other
        // overwrites PurchasedFlag.
        purchasedFlag = false;
        foreach (CouponDetailDto tmp in mDtoSubList) {
            if (UserDao.isGstoryPurchase(tmp.GstoryId)) {
                purchasedFlag = true;
            } else {
                if (titleId == 0 || tmp.TitleId == titleId) {
                    returnData.Add(tmp);
                }
            }
        }
        // 逆順にする
        if (sort == false) {
            returnData.Reverse();
        }
        return returnData;
    }

    /// 初期化
    private static void init() {
        if (mDtoMainList == null) {
            mDtoMainList = new List<CouponDetailDto>();
        }
        if (mDtoSubList == null) {
            mDtoSubList = new List<CouponDetailDto>();
        }
        if (couponTitleDic == null) {
            couponTitleDic = new HashSet<int>();
        }
        if (mGachaDtoList == null) {
            mGachaDtoList = new List<ApplicableGachaSeriesDto>();
        }
    }

    /// <summary>
    /// アクセスしてリストを取得
    /// </summary>
    /// <param name="getItemId">アイテムID</param>
    public static IEnumerator Using(int getItemId) {
        // Lowered at the start and raised only after parsing finishes without a
        // KeyNotFoundException.
        isDone = false;

        Dictionary<string, object> mDic = new Dictionary<string, object>();
        mDic.Add("m_get_item_id", getItemId);

        // Every store is replaced before the request, so an empty response leaves them all empty
        // and the beginner ticket null.
        mDtoMainList = new List<CouponDetailDto>();
        mDtoSubList = new List<CouponDetailDto>();
        couponTitleDic = new HashSet<int>();
        mGachaDtoList = new List<ApplicableGachaSeriesDto>();
        mBeginnerDto = null;

        string responseData = "";
        IEnumerator process = CommonWebRequest.Api("/api/get_coupon_detail_api.php", mDic,
        response => {
            responseData = response;
        }, true, null);
        while (process.MoveNext()) {
            yield return null;
        }
        if (string.IsNullOrEmpty(responseData)) { yield break; } // 失敗

        // 共通レスポンス取得
        IDictionary<string, object> resultData = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        try {
            if (resultData != null) {
                if (resultData.ContainsKey("applicable_gstory_list") && resultData["applicable_gstory_list"] != null) {
                    setStoryList((resultData["applicable_gstory_list"] as IList));
                }
                if (resultData.ContainsKey("applicable_gacha_series_list") && resultData["applicable_gacha_series_list"] != null) {
                    IList dataList = (resultData["applicable_gacha_series_list"] as IList);
                    // A non-array value is skipped, leaving the empty list set before the request.
                    if (dataList != null) {
                        mGachaDtoList = new List<ApplicableGachaSeriesDto>(dataList.Count);
                        foreach (IDictionary<string, object> data in dataList) {
                            mGachaDtoList.Add(new ApplicableGachaSeriesDto(data));
                        }
                    }
                }
                if (resultData.ContainsKey("ticket_info") && resultData["ticket_info"] != null) {
                    IDictionary<string, object> dataDic = (resultData["ticket_info"] as IDictionary<string, object>);
                    // Only an object value builds the ticket; otherwise mBeginnerDto stays null.
                    if (dataDic != null) {
                        mBeginnerDto = new BeginnerTicketDto(dataDic);
                    }
                }
            }
            // A KeyNotFoundException from any DTO constructor skips this line and keeps whatever
            // entries were added before it.
            isDone = true;
        } catch (KeyNotFoundException e) {
            Debug.LogError("クーポン詳細データ取得失敗（インターフェースが異なる）");
            Debug.LogError(e.StackTrace);
        }
    }
}
