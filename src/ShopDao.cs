/*
 * Downloads the shop configuration from /api/get_shop_api.php and keeps it in static fields that
 * screens read through static getters. Using is a coroutine: it calls Reset, steps the web request
 * one frame at a time, parses the JSON with MiniJson and copies each present, non-null key into
 * its field. Item lists are kept as the raw deserialized IList values, while URLs, dates and
 * counts become strings and ints. The list getters pass through init, so they return an empty list
 * instead of null; the other getters return whatever Using or Reset last stored. An exception
 * while copying leads to the error scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using SolteDor;
/// <summary>
/// Every member is static, so all callers share one copy of the shop data, and each Using call
/// replaces what the previous one stored.
/// </summary>
public class ShopDao : MonoBehaviour
{
    // 取得準備完了＝true
    private static bool isDone;

    // ポイント情報一覧
    private static IList mPointItemList;

    // サブスクリプション情報一覧
    private static IList mSubscribeItemList;

    // 回復アイテム情報一覧
    private static IList mHeartItemList;

    // 無制限チケットの情報一覧
    private static IList mUnlimitedTicketItemList;

    // 商品名
    private static string mUnlimitedTicketNoItemName;

    // 初心者ヘルプリンク
    private static string mBeginerHelpUrl;

    // サブスクヘルプリンク
    private static string mSubscribeHelpUrl;

    // 特商法（取引法）リンク
    private static string mTorihikiHouUrl;

    // 特商法（決済法）リンク
    private static string mKessaiHouUrl;

    // ポイントヘルプリンク
    private static string mPointHelpUrl;

    // ハートヘルプリンク
    private static string mHeartHelpUrl;

    // サブスクに戻るリンク
    private static string mHowToSubscribeUrl;

    // サブスク解約に再登録リンク
    private static string mWhatSubscribeUrl;

    // 旧サブスクガイドリンク
    private static string mOldSubscribeGuideUrl;

    // 新サブスク範囲用リンク
    private static string mNewSubscribeNoticeUrl;

    // 新サブスク範囲用のイメージ
    private static string newSubscribeAnnounceImage;

    // ボーナスポイントアイテムリンク
    private static string mBonusItemUrl;

    // 無制限チケットヘルプリンク
    private static string mUnlimitedTicketHelpUrl;

    // 一ヶ月支払い総額
    private static int mMonthTotalPayment;

    // 契約開始日
    private static string mSubscriptionStartDate;

    // 契約終了日
    private static string mSubscriptionEndDate;

    // 不正ユーザーのストーリー回数
    private static int invalidMemberStoryTicketNum;

    // プラン選択画面イメージ
    private static string shopPlanInfoImgUrl;

    // サブスク情報一覧
    private static IList mNewSubscriptionSelectInfo;

    // 契約開始日
    private static string mNewSubscriptionStartDate;

    // 契約終了日
    private static string mNewSubscriptionEndDate;

    // サブスク契約状態
    private static int mSubscribeSelect;

    // 継続ボーナス%
    private static int continuedBonus;

    /// <summary>
    /// Calls init first, so before Using, after Reset, or when the server sent point_item as
    /// something other than a JSON array, this returns a new empty list instead of null.
    /// </summary>
    public static IList MPointItemList
    {
        get
        {
            init();
            return mPointItemList;
        }
    }

    /// <summary>
    /// Same lazy fallback as MPointItemList: a missing or non-array subscribe_item yields an empty
    /// list.
    /// </summary>
    public static IList MSubscribeItemList
    {
        get
        {
            init();
            return mSubscribeItemList;
        }
    }

    public static IList MHeartItemList
    {
        get
        {
            init();
            return mHeartItemList;
        }
    }

    public static IList MUnlimitedTicketItemList
    {
        get
        {
            init();
            return mUnlimitedTicketItemList;
        }
    }

    /// <summary>
    /// The scalar getters below do not call init; after Reset they return an empty string or 0, and
    /// before Reset has ever run the string fields are still null.
    /// </summary>
    public static string MUnlimitedTicketNoItemName
    {
        get
        {
            return mUnlimitedTicketNoItemName;
        }
    }

    public static string MBeginerHelpUrl
    {
        get
        {
            return mBeginerHelpUrl;
        }
    }

    public static string MSubscribeHelpUrl
    {
        get
        {
            return mSubscribeHelpUrl;
        }
    }

    public static string MTorihikiHouUrl
    {
        get
        {
            return mTorihikiHouUrl;
        }
    }

    public static string MKessaiHouUrl
    {
        get
        {
            return mKessaiHouUrl;
        }
    }

    public static string MPointHelpUrl
    {
        get
        {
            return mPointHelpUrl;
        }
    }

    public static string MHeartHelpUrl
    {
        get
        {
            return mHeartHelpUrl;
        }
    }

    public static string MHowToSubscribeUrl
    {
        get
        {
            return mHowToSubscribeUrl;
        }
    }

    public static string MWhatSubscribeUrl
    {
        get
        {
            return mWhatSubscribeUrl;
        }
    }

    public static string MOldSubscribeGuideUrl
    {
        get
        {
            return mOldSubscribeGuideUrl;
        }
    }

    public static string MNewSubscribeNoticeUrl
    {
        get
        {
            return mNewSubscribeNoticeUrl;
        }
    }

    public static string NewSubscribeAnnounceImage
    {
        get
        {
            return newSubscribeAnnounceImage;
        }
    }

    public static string MBonusItemUrl
    {
        get
        {
            return mBonusItemUrl;
        }
    }

    public static string MUnlimitedTicketHelpUrl
    {
        get
        {
            return mUnlimitedTicketHelpUrl;
        }
    }

    /// <summary>
    /// Converted with Convert.ToInt32 in Using, so 0 means either the key was absent or the server
    /// sent zero.
    /// </summary>
    public static int MMonthTotalPayment
    {
        get
        {
            return mMonthTotalPayment;
        }
    }
    public static string MSubscriptionStartDate
    {
        get
        {
            return mSubscriptionStartDate;
        }
    }
    public static string MSubscriptionEndDate
    {
        get
        {
            return mSubscriptionEndDate;
        }
    }

    /// <summary>
    /// Stays 0 when invalid_member_ticket is missing, because Reset zeroes it before each load.
    /// </summary>
    public static int InvalidMemberStoryTicketNum
    {
        get
        {
            return invalidMemberStoryTicketNum;
        }
    }

    /// <summary>
    /// Unlike the plain URL fields, this value was passed through MasterDao.SetPathUrl before it
    /// was stored.
    /// </summary>
    public static string ShopPlanInfoImgUrl
    {
        get
        {
            return shopPlanInfoImgUrl;
        }
    }

    /// <summary>
    /// Also backed by init, so a missing or non-array new_subscription_select_info gives an empty
    /// list.
    /// </summary>
    public static IList MNewSubscriptionSelectInfo
    {
        get
        {
            init();
            return mNewSubscriptionSelectInfo;
        }
    }

    public static string MNewSubscriptionStartDate
    {
        get
        {
            return mNewSubscriptionStartDate;
        }
    }

    public static string MNewSubscriptionEndDate
    {
        get
        {
            return mNewSubscriptionEndDate;
        }
    }

    public static int MSubscribeSelect
    {
        get
        {
            return mSubscribeSelect;
        }
    }

    /// <summary>
    /// Holds the whole number sent in continued_bonus; no percentage arithmetic is done here.
    /// </summary>
    public static int ContinuedBonus
    {
        get
        {
            return continuedBonus;
        }
    }

    /// <summary>
    /// Only replaces null fields, so lists already filled by Using are returned untouched; it runs
    /// on every list getter call and never touches the string or int fields.
    /// </summary>
    private static void init()
    {
        if (mPointItemList == null)
        {
            mPointItemList = new List<object>();
        }
        if (mSubscribeItemList == null)
        {
            mSubscribeItemList = new List<object>();
        }
        if (mHeartItemList == null)
        {
            mHeartItemList = new List<object>();
        }
        if (mUnlimitedTicketItemList == null)
        {
            mUnlimitedTicketItemList = new List<object>();
        }
        if (mNewSubscriptionSelectInfo == null)
        {
            mNewSubscriptionSelectInfo = new List<object>();
        }
    }

    /// <summary>
    /// Coroutine that must be iterated to the end, for example with StartCoroutine, before the
    /// getters hold server data. It clears everything first, so fields whose keys the response
    /// omits end up at their Reset defaults rather than at values from an earlier call.
    /// </summary>
    public static IEnumerator Using()
    {
        Reset();

        // Filled by the request callback; it stays empty if the callback never runs, which is
        // handled as no response.
        string responseData = "";

        IDictionary<string, object> sendDic = new Dictionary<string, object>();
        // The only request parameter; the shop API receives the integer 1 under this key on every
        // call.
        sendDic.Add("bonus_set_appli_flag", 1); // ボーナスアイテムの内容の一部変更対応のフラグ

        // API叩いて情報取得
        IEnumerator process = CommonWebRequest.Api("/api/get_shop_api.php", sendDic,
            (response) =>
            {
                responseData = response;
            }
        );

        // Drives the request enumerator by hand and yields one frame per step, so the response
        // callback has run, if it runs at all, by the time the loop ends.
        while (process.MoveNext())
        {
            yield return null;
        }

        // An empty or missing response exits here with isDone still false from Reset and without
        // showing the error scene; all fields keep their Reset defaults.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }

        // If the top-level JSON is not an object the cast yields null, so the guarded block below
        // is skipped while isDone still becomes true.
        IDictionary<string, object> json = MiniJson.Deserialize(responseData) as Dictionary<string, object>;

        try
        {
            if (json != null)
            {
                // ポイント商品情報一覧
                if (json.ContainsKey("point_item") && json["point_item"] != null)
                {
                    // The as IList cast stores null when the value is not an array, and the
                    // getter's init then replaces it with an empty list.
                    mPointItemList = json["point_item"] as IList;
                }

                // サブスクリプション情報一覧
                if (json.ContainsKey("subscribe_item") && json["subscribe_item"] != null)
                {
                    mSubscribeItemList = json["subscribe_item"] as IList;
                }

                // 回復アイテム情報一覧
                if (json.ContainsKey("heart_item") && json["heart_item"] != null)
                {
                    mHeartItemList = json["heart_item"] as IList;
                }

                // 無制限チケットの情報一覧
                if (json.ContainsKey("unlimited_ticket_item") && json["unlimited_ticket_item"] != null)
                {
                    mUnlimitedTicketItemList = json["unlimited_ticket_item"] as IList;
                }

                // 無制限チケットの商品名
                if (json.ContainsKey("unlimited_ticket_no_item") && json["unlimited_ticket_no_item"] != null)
                {
                    // The direct string cast throws InvalidCastException for a non-string value,
                    // which lands in the catch below with every earlier field already assigned.
                    mUnlimitedTicketNoItemName = (string)json["unlimited_ticket_no_item"];
                }

                // 初心者ヘルプリンク
                if (json.ContainsKey("beginner_help_url") && json["beginner_help_url"] != null)
                {
                    mBeginerHelpUrl = (string)json["beginner_help_url"];
                }

                // サブスクヘルプリンク
                if (json.ContainsKey("subscribe_help_url") && json["subscribe_help_url"] != null)
                {
                    mSubscribeHelpUrl = (string)json["subscribe_help_url"];
                }

                // 特商法（取引法）リンク
                if (json.ContainsKey("laws_torihiki_url") && json["laws_torihiki_url"] != null)
                {
                    mTorihikiHouUrl = (string)json["laws_torihiki_url"];
                }

                // 特商法（決済法）リンク
                if (json.ContainsKey("laws_kessai_url") && json["laws_kessai_url"] != null)
                {
                    mKessaiHouUrl = (string)json["laws_kessai_url"];
                }

                // ポイントヘルプリンク
                if (json.ContainsKey("point_help_url") && json["point_help_url"] != null)
                {
                    mPointHelpUrl = (string)json["point_help_url"];
                }

                // ハートヘルプリンク
                if (json.ContainsKey("heart_help_url") && json["heart_help_url"] != null)
                {
                    mHeartHelpUrl = (string)json["heart_help_url"];
                }

                // サブスクに戻るリンク
                if (json.ContainsKey("how_to_subscribe_url") && json["how_to_subscribe_url"] != null)
                {
                    mHowToSubscribeUrl = (string)json["how_to_subscribe_url"];
                }

                // サブスク解約に再登録リンク
                if (json.ContainsKey("what_subscribe_url") && json["what_subscribe_url"] != null)
                {
                    mWhatSubscribeUrl = (string)json["what_subscribe_url"];
                }

                // 旧サブスクガイドリンク
                if (json.ContainsKey("old_subscribe_guide_url") && json["old_subscribe_guide_url"] != null)
                {
                    mOldSubscribeGuideUrl = (string)json["old_subscribe_guide_url"];
                }

                // 新サブスク範囲用リンク
                if (json.ContainsKey("new_subscribe_notice_url") && json["new_subscribe_notice_url"] != null)
                {
                    mNewSubscribeNoticeUrl = (string)json["new_subscribe_notice_url"];
                }

                // 新サブスク範囲用のイメージ
                if (json.ContainsKey("new_subscribe_announce_image") && json["new_subscribe_announce_image"] != null)
                {
                    // Image paths go through MasterDao.SetPathUrl with none keys and zero ids
                    // instead of being stored as received like the URL fields.
                    newSubscribeAnnounceImage = MasterDao.SetPathUrl((string)json["new_subscribe_announce_image"], MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
                }

                // ボーナスポイントアイテムリンク
                if (json.ContainsKey("bonus_item_url") && json["bonus_item_url"] != null)
                {
                    mBonusItemUrl = (string)json["bonus_item_url"];
                }

                // 無制限チケットヘルプリンク
                if (json.ContainsKey("unlimited_ticket_help") && json["unlimited_ticket_help"] != null)
                {
                    mUnlimitedTicketHelpUrl = (string)json["unlimited_ticket_help"];
                }

                // 一ヶ月支払い総額
                if (json.ContainsKey("month_total_payment") && json["month_total_payment"] != null)
                {
                    // Convert.ToInt32 accepts numeric and numeric-string values; a number outside
                    // the int range throws OverflowException, and a fractional number is rounded,
                    // so 2.5 becomes 2.
                    mMonthTotalPayment = Convert.ToInt32(json["month_total_payment"]);
                }

                // 契約開始日
                if (json.ContainsKey("subscription_start_date") && json["subscription_start_date"] != null)
                {
                    mSubscriptionStartDate = (string)json["subscription_start_date"];
                }

                // 契約終了日
                if (json.ContainsKey("subscription_end_date") && json["subscription_end_date"] != null)
                {
                    mSubscriptionEndDate = (string)json["subscription_end_date"];
                }

                // 不正ユーザーのストーリー回数
                if (json.ContainsKey("invalid_member_ticket") && json["invalid_member_ticket"] != null)
                {
                    // Same conversion as month_total_payment; an absent key keeps the 0 set by
                    // Reset.
                    invalidMemberStoryTicketNum = Convert.ToInt32(json["invalid_member_ticket"]);
                }

                // プラン選択画面イメージ
                if (json.ContainsKey("plan_info_img") && json["plan_info_img"] != null)
                {
                    shopPlanInfoImgUrl = MasterDao.SetPathUrl((string)json["plan_info_img"], MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
                }

                // サブスクリプション情報一覧
                if (json.ContainsKey("new_subscription_select_info") && json["new_subscription_select_info"] != null)
                {
                    // Stored raw like the other item lists, with the same null-to-empty fallback
                    // through init.
                    mNewSubscriptionSelectInfo = json["new_subscription_select_info"] as IList;
                }

                // 契約開始日
                if (json.ContainsKey("new_subscription_start_date") && json["new_subscription_start_date"] != null)
                {
                    mNewSubscriptionStartDate = (string)json["new_subscription_start_date"];
                }

                // 契約終了日
                if (json.ContainsKey("new_subscription_end_date") && json["new_subscription_end_date"] != null)
                {
                    mNewSubscriptionEndDate = (string)json["new_subscription_end_date"];
                }

                // サブスク契約状態
                if (json.ContainsKey("subscribe_select") && json["subscribe_select"] != null)
                {
                    mSubscribeSelect = Convert.ToInt32(json["subscribe_select"]);
                }

                // 継続ボーナス%
                if (json.ContainsKey("continued_bonus") && json["continued_bonus"] != null)
                {
                    continuedBonus = Convert.ToInt32(json["continued_bonus"]);
                }
            }

            // Reached only if every copy above succeeded, including the case where json was null.
            isDone = true;
        }
        catch (Exception ex)
        {
            // Only the stack trace is logged, not the exception message.
            Debug.LogError("何かしらエラーしてます。");
            Debug.LogError(ex.StackTrace);
        }

        // isDone is false here only when the try block threw, because the empty-response case has
        // already returned.
        if (!isDone)
        {
            // エラー遷移
            IEnumerator process2 = CommonSceneManager.ErrorScene();
            while (process2.MoveNext())
            {
                yield return null;
            }

            // Waits one second after the error scene coroutine has finished before going on.
            yield return new WaitForSeconds(1.0f);
        }

        // Set on both the success and the error path, so isDone ends true whenever the coroutine
        // runs to its end; only the empty-response exit leaves it false.
        isDone = true;
    }

    /// <summary>
    /// Clears every cached value and the isDone flag; Using calls this before each request.
    /// </summary>
    public static void Reset()
    {
        // Lists are set to null rather than emptied, so a caller still holding an old list keeps
        // its contents, and the next list getter call allocates a new empty one through init.
        mPointItemList = null;
        mSubscribeItemList = null;
        mHeartItemList = null;
        mUnlimitedTicketItemList = null;
        // Strings are reset to an empty string rather than null, so after any Reset the scalar
        // getters never return null.
        mUnlimitedTicketNoItemName = "";
        mBeginerHelpUrl = "";
        mSubscribeHelpUrl = "";
        mTorihikiHouUrl = "";
        mKessaiHouUrl = "";
        mPointHelpUrl = "";
        mHeartHelpUrl = "";
        mHowToSubscribeUrl = "";
        mWhatSubscribeUrl = "";
        mOldSubscribeGuideUrl = "";
        mNewSubscribeNoticeUrl = "";
        newSubscribeAnnounceImage = "";
        mBonusItemUrl = "";
        mUnlimitedTicketHelpUrl = "";
        mMonthTotalPayment = 0;
        mSubscriptionStartDate = "";
        mSubscriptionEndDate = "";
        invalidMemberStoryTicketNum = 0;
        shopPlanInfoImgUrl = "";
        mNewSubscriptionSelectInfo = null;
        mNewSubscriptionStartDate = "";
        mNewSubscriptionEndDate = "";
        mSubscribeSelect = 0;
        continuedBonus = 0;

        // Marks the data as not loaded until a later Using run finishes.
        isDone = false;
    }

}
