/*
 * Runs the gacha play request as a coroutine and copies the response into static fields that the
 * rest of the game reads through getters. Using sends the series, type, play count and coupon
 * values, steps the request enumerator to completion, and deserializes the JSON. It then
 * overwrites each field whose key is present and non-null, while absent keys keep the value from
 * the previous play. isDone guards against repeat requests: once it is set, Using returns at once
 * until Reset clears it, so Reset must run before each new play. The constants are the item type
 * and rarity codes; GetItemInfoDto compares item types against them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;
using SolteDor;

/// <summary>
/// Gachaレスポンス
/// </summary>
public class GachaPlayDao
{
    /// <summary>
    /// 通信済みかどうかのフラグ
    /// </summary>
    public static bool isDone;

    /// <summary>
    /// ストーリーガチャ
    /// </summary>
    public const int GET_ITEM_TYPE_STORY = 1;

    /// <summary>
    /// イラストガチャ
    /// </summary>
    public const int GET_ITEM_TYPE_ILLUST = 2;

    /// <summary>
    /// BGMガチャ
    /// </summary>
    public const int GET_ITEM_TYPE_BGM = 8;

    /// <summary>
    /// マイルームガチャ（衣装)
    /// </summary>
    public const int GET_ITEM_TYPE_MYROOM_CHARA_DRESS = 16;

    /// <summary>
    /// マイルームガチャ（コメント)
    /// </summary>
    public const int GET_ITEM_TYPE_MYROOM_CHARA_COMMENT_PACK = 17;

    /// <summary>
    /// マイルームガチャ（背景)
    /// </summary>
    public const int GET_ITEM_TYPE_MYROOM_BG_IMAGE = 18;

    /// <summary>
    /// ノーマルレアだね
    /// </summary>
    public const int RATE_NORMAL = 1;

    /// <summary>
    /// レアだね
    /// </summary>
    public const int RATE_RARE = 2;

    /// <summary>
    /// スーパーレアだね
    /// </summary>
    public const int RATE_SUPER_RARE = 3;

    //お疲れ様でした。
    private static int playStatus;

    //マス目交換申請ダイアログ
    private static int exchangeHeartNumber;

    //無料ガチャフラグ
    private static int freePlayFlag;

    //現在の無料ガチャ数
    private static int freePlayCount;

    //最大引ける数
    private static int maxGetCount;

    //引いた数
    private static int getCount;

    //体験プレイフラグ
    private static bool myroomTrialStatus;

    //ガチャで獲得したアイテムの情報
    private static IList<GetItemInfoDto> getItemInfoList;

	//初心者のマス目フラグ
	public static bool beginnerSetHeartStatusFlag = false;

    //お疲れ様ダイアログ
    private static int bonusPopupDisplayFlag;

    //マルチプレイフラグ(リザルト画面移行判定用)
    private static bool multiPlayFlag;

    //クーポンフラグ
    private static bool couponFlag;

    /// <summary>
    /// Gacha状態
    /// </summary>
    public static int PlayStatus
    {
        get
        {
            return playStatus;
        }
    }

    /// <summary>
    /// マス目交換申請ダイアログ
    /// </summary>
    public static int ExchangeHeartNumber
    {
        get
        {
            return exchangeHeartNumber;
        }
    }

    /// <summary>
    /// 無料ガチャフラグ
    /// </summary>
    public static int FreePlayFlag
    {
        get
        {
            return freePlayFlag;
        }
    }
    /// <summary>
    /// 現在の無料ガチャ数
    /// </summary>
    public static int FreePlayCount
    {
        get
        {
            return freePlayCount;
        }
    }

    /// <summary>
    /// 引ける数
    /// </summary>
    public static int MaxGetCount
    {
        get
        {
            return maxGetCount;
        }
    }

    /// <summary>
    /// 引いた数
    /// </summary>
    public static int GetCount
    {
        get
        {
            return getCount;
        }
    }

    /// <summary>
    /// マイルーム体験プレイフラグ
    /// </summary>
    public static bool MyroomTrialStatus
    {
        get
        {
            return myroomTrialStatus;
        }
    }

    /// <summary>
    /// ガチャで獲得したアイテムの情報
    /// </summary>
    public static IList<GetItemInfoDto> GetItemInfoList
    {
        get
        {
            // init creates an empty list only when none exists, so this getter never returns null;
            // until a play returns get_item_info the list is empty.
            init();
            return getItemInfoList;
        }
    }

	/// <summary>
    /// 初心者のマス目フラグ
    /// </summary>
    public static bool BeginnerSetHeartStatusFlag
    {
        get
        {
            return beginnerSetHeartStatusFlag;
        }
        // Writable from outside, and overwritten by Using whenever the response carries
        // beginner_set_heart_status_flag.
        set
        {
            beginnerSetHeartStatusFlag = value;
        }
    }

    /// <summary>
    /// お疲れ様ダイアログ
    /// </summary>
    public static int BonusPopupDisplayFlag
    {
        get
        {
            return bonusPopupDisplayFlag;
        }
        // Writable from outside; the next Using that receives bonus_popup_display_flag overwrites
        // whatever was set here.
        set
        {
            bonusPopupDisplayFlag = value;
        }
    }

    /// <summary>
    /// マルチプレイフラグ(リザルト画面移行判定用)
    /// </summary>
    public static bool MultiPlayFlag
    {
        get
        {
            return multiPlayFlag;
        }
    }

    /// <summary>
    /// クーポンフラグ
    /// </summary>
    public static bool CouponFlag
    {
        get
        {
            return couponFlag;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private static void init()
    {
        if (GachaPlayDao.getItemInfoList == null)
        {
            GachaPlayDao.getItemInfoList = new List<GetItemInfoDto>();
        }
    }

    /// <summary>
    /// 同期通信コルーチン
    /// </summary>
    /// <returns></returns>
    public static IEnumerator Using(int gachaSeriesId, int gachaType, int gachaPlayNumber, int couponMGetItemId = 0, int couponNumber = 0)
    {
        // A completed earlier call leaves isDone true, so this returns without sending a request
        // until Reset is called.
        if (GachaPlayDao.isDone) { yield break; }

        Dictionary<String, Object> sendDic = new Dictionary<String, Object>();
        sendDic.Add("m_gacha_series_id", gachaSeriesId);
        //条件付きガチャの遷移を考慮し、フリーガチャフラグを常に1を設定
        sendDic.Add("free_gacha_appli_flag", 1);
        sendDic.Add("gacha_type", gachaType);
        sendDic.Add("play_number", gachaPlayNumber);
		//課題No.20 クーポンを使用しない場合、0を入れるように
        sendDic.Add("coupon_m_get_item_id", couponMGetItemId);
        sendDic.Add("coupon_number", couponNumber);
        // Stays empty unless the callback runs with a response, which the empty check below relies
        // on.
        String responseData = "";

        IEnumerator process = CommonWebRequest.Api("/api/gacha_play_api.php", sendDic, (String response) => {
            responseData = response;
        });

        // Each step of the request enumerator is followed by one yielded frame, so this coroutine
        // continues only after the request enumerator has finished.
        while (process.MoveNext()) { yield return null; }

        // An empty response returns before isDone is set, so the next Using call sends the request
        // again, and the static fields keep their previous values.
        if (String.IsNullOrEmpty(responseData)) { yield break; }

        // The as-cast gives null when the JSON root is not an object; then no field changes, but
        // isDone is still set below.
        IDictionary<String, Object> dic = MiniJson.Deserialize(responseData) as Dictionary<String, Object>;

        try
        {
            if (dic != null)
            {
                //お疲れ様でした。
                if (dic.ContainsKey("play_status") && dic["play_status"] != null)
                {
                    playStatus = Convert.ToInt32(dic["play_status"]);
                }

                //マス目交換申請ダイアログ
                if (dic.ContainsKey("exchange_heart_number") && dic["exchange_heart_number"] != null)
                {
                    exchangeHeartNumber = Convert.ToInt32(dic["exchange_heart_number"]);
                }

                //無料ガチャフラグ
                if (dic.ContainsKey("free_play_flag") && dic["free_play_flag"] != null)
                {
                    freePlayFlag = Convert.ToInt32(dic["free_play_flag"]);
                }

                //現在の無料ガチャ数
                if (dic.ContainsKey("free_play_count") && dic["free_play_count"] != null)
                {
                    freePlayCount = Convert.ToInt32(dic["free_play_count"]);
                }

                //ガチャ獲得ステータス
                if (dic.ContainsKey("gacha_get_status") && dic["gacha_get_status"] != null)
                {
                    // A gacha_get_status value that is not an object becomes null and is skipped,
                    // so the max and current counts stay as they were.
                    IDictionary<String, Object> gachaGet = dic["gacha_get_status"] as IDictionary<String, Object>;

                    if (gachaGet != null)
                    {
                        // Each count falls back to its previous value when its key is missing; a
                        // gacha_get_status holding only get_count updates just getCount.
                        maxGetCount = gachaGet.ContainsKey("max_get_count") ? Convert.ToInt32(gachaGet["max_get_count"]) : maxGetCount;
                        getCount = gachaGet.ContainsKey("get_count") ? Convert.ToInt32(gachaGet["get_count"]) : getCount;
                    }
                }

                //体験プレイフラグ
                if (dic.ContainsKey("myroom_trial_status") && dic["myroom_trial_status"] != null)
                {
                    // Convert.ToBoolean accepts a JSON boolean or a number, where 0 gives false
                    // and any other number gives true.
                    myroomTrialStatus = Convert.ToBoolean(dic["myroom_trial_status"]);
                }

                //ガチャで獲得したアイテムの情報
                if (dic.ContainsKey("get_item_info") && dic["get_item_info"] != null)
                {
                    IList list = dic["get_item_info"] as IList;

                    if (list != null)
                    {
                        // A fresh list sized to the incoming count replaces the previous play's
                        // items instead of adding to them.
                        getItemInfoList = new List<GetItemInfoDto>(list.Count);

                        // Every element must be a JSON object, because the foreach casts each one
                        // to a dictionary.
                        foreach (IDictionary<String, Object> getItemInfo in list)
                        {
                            getItemInfoList.Add(new GetItemInfoDto(getItemInfo));
                            // The debug panel's gacha auto-play lists each prize it drew on its result page.
                            if (DebugPanelRe.IsDebugGachaPlay)
                            {
                                // Reads the item just added at Count - 1 and appends its name and
                                // a newline to the stored session string.
                                SessionData.Set(SessionDataKey.DEBUG_GCHA_RESULT, SessionData.Get<string>(SessionDataKey.DEBUG_GCHA_RESULT) + getItemInfoList[getItemInfoList.Count - 1].ItemName + "\n");
                            }
                        }
                    }
                }

				//初心者のマス目フラグ
                if (dic.ContainsKey("beginner_set_heart_status_flag") && dic["beginner_set_heart_status_flag"] != null)
                {
                    // The unboxing cast needs a real JSON boolean here; unlike
                    // myroom_trial_status, a numeric 0 or 1 is not converted. The same holds for
                    // the two flags below.
                    beginnerSetHeartStatusFlag = (bool)dic["beginner_set_heart_status_flag"];
                }
                //お疲れ様ダイアログ
                if (dic.ContainsKey("bonus_popup_display_flag") && dic["bonus_popup_display_flag"] != null)
                {
                    bonusPopupDisplayFlag = Convert.ToInt32(dic["bonus_popup_display_flag"]);
                }
                //マルチプレイフラグ
                if (dic.ContainsKey("multi_play_flag") && dic["multi_play_flag"] != null)
                {
                    multiPlayFlag = (bool)dic["multi_play_flag"];
                }
                //クーポンフラグ
                if (dic.ContainsKey("coupon_flag") && dic["coupon_flag"] != null)
                {
                    couponFlag = (bool)dic["coupon_flag"];
                }

            }

            GachaPlayDao.isDone = true;
        }
        catch (KeyNotFoundException e)
        {
            Debug.LogError("データ取得失敗（インターフェースが異なる）");
            Debug.LogError(e.StackTrace);
        }

		// Also reached after a logged KeyNotFoundException, so a response that failed to parse
		// still blocks further requests until Reset.
		GachaPlayDao.isDone = true;
	}

	/// <summary>
	/// リセット機構
	/// </summary>
	public static void Reset()
	{
		// Clears only the done flag; the stored results stay readable until the next play
		// overwrites them.
		GachaPlayDao.isDone = false;
	}

}
