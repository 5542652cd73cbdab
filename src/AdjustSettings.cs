/*
 * Builds and sends Adjust tracking events for app milestones such as launch, tutorial start and
 * end, trial or subscription purchases, beginner missions and rewards. Each public TrackEvent
 * method picks a private event token and passes it to one of two senders: AdjustSend for plain
 * events, or AdjustTutorialSend, which also adds the tutorial title. A third sender,
 * AdjustPurchaseSend, takes a caller-supplied token and price and adds revenue in JPY. All three
 * senders attach the same base callback parameters (platform_id, a fixed contents_id of "182",
 * dlap_uid from permanent data, and the token itself) before calling Adjust.trackEvent. The
 * tutorial methods also read and write session-data state, a start flag and a title token entry.
 */
using UnityEngine;
using com.adjust.sdk;

/// <summary>
/// アジャストのアプリトークン
/// </summary>
public static class AdjustSettings
{
    /// <summary>
    /// アジャストのアプリトークン
    /// </summary>
    public static string AdjustSendAppToken = "YOUR_ADJUST_APP_TOKEN";

    /// <summary>
    /// 課金通貨の設定
    /// </summary>
    private const string AppliEventCurrency = "JPY";

    #region トラッキングイベントのキー

    /// <summary>
    /// VID取得のイベント
    /// </summary>
    private const string VID = "ccefov";

    /// <summary>
    /// アプリ起動のイベントID
    /// </summary>
    private const string WakeUp = "vkxeur";

    /// <summary>
    /// チュートリアル開始イベントのキー
    /// </summary>
    private const string TutorialStart = "b7b217";

    /// <summary>
    /// チュートリアル修了イベントのキー
    /// </summary>
    private const string TutorialEnd = "40383f";

    /// <summary>
    /// 初回おためし購入（購入or体験開始）
    /// </summary>
    private const string FirstPurchase = "rxc5uv";

    /// <summary>
    /// 初回おためし購入（購入or体験開始）（定期購読専用キー）
    /// </summary>
    private const string FirstPurchaseSubscribe = "7hb6xc";

    /// <summary>
    /// 初回おためし購入（購入or体験開始）（新規定期購入専用キー）
    /// </summary>
    private const string FirstPurchaseNewSubscribe = "x8fzgm";

    /// <summary>
    /// 初回ミッション交換
    /// </summary>
    private const string BeginnerMissonExchange = "z0prfg";

    /// <summary>
    /// 初回ミッション獲得（ノーマルストーリー）
    /// </summary>
    private const string BeginnerMissonStory = "i9kx9r";

    /// <summary>
    /// 初回ミッション獲得（スペシャルストーリー）
    /// </summary>
    private const string BeginnerMissoSpecialStory = "1y12jp";

    /// <summary>
    /// 通貨を購入
    /// </summary>
    private const string Purchase = "cj4thm";

    /// <summary>
    /// 報酬を獲得したイベント
    /// </summary>
    private const string Reward = "e7pxtm";

    #endregion トラッキングイベントのキー

    /// <summary>
    /// Every read returns the production environment; no branch can yield any other value.
    /// </summary>
    public static AdjustEnvironment AdjustSendEnvironment
    {
        get
        {
            return (AdjustEnvironment.Production);
        }
    }

    /// <summary>
    ///アプリイベントのアジャストトークンメソッド-------------------------------------------スタート
    /// </summary>
    public static void TrackEventVID()
    {
        // IsVidSend is false here, so this event carries no vid1 or vid2 parameters.
        AdjustSend(VID, false);
    }
    public static void TrackEventWakeUp()
    {
        // If the permanent-data check on "POLICY_VERSION" returns false, the launch event is sent
        // without vid1 and vid2. If it returns true, the default path adds both VID parameters.
        if (!SolteDor.VCPermanentData.HasKeyAndNullOrEmptyCheck("POLICY_VERSION"))
        {
            //アプリ起動イベント
            AdjustSend(WakeUp, false);
        }
        else
        {
            //アプリ起動イベント
            AdjustSend(WakeUp);
        }
    }
    public static void TrackEventTutorialPrologue(int titleId)
    {
        // The stored tutorial title token is deleted on every call, even when titleId is 0 and no
        // event is sent.
        SessionData.Delete(SessionDataKey.TUTORIAL_TITLE_TOKEN_ID);
        // A titleId of 0 skips the event and leaves TUTORIAL_START_FLAG unchanged. Any other value
        // sets the flag before sending.
        if (titleId != 0)
        {
            SessionData.Set<bool>(SessionDataKey.TUTORIAL_START_FLAG, true);
            //チュートリアル開始イベントのキー
            AdjustTutorialSend(TutorialStart, titleId);
        }
    }
    public static void TrackEventTutorialEnd(int titleId)
    {
        // The start flag is cleared on every call. A zero titleId still ends the tutorial state
        // but skips the Adjust event.
        SessionData.Set<bool>(SessionDataKey.TUTORIAL_START_FLAG, false);
        if (titleId != 0)
        {
            //チュートリアル終了イベントのキー
            AdjustTutorialSend(TutorialEnd, titleId);
        }
    }
    public static void TrackEventFirstPurchase()
    {
        //初回おためし購入（購入or体験開始）
        AdjustSend(FirstPurchase);
    }
    public static void TrackEventFirstPurchaseSubscribe()
    {
        //初回おためし購入（購入or体験開始）（定期購読専用キー）
        AdjustSend(FirstPurchaseSubscribe);
    }
    public static void TrackEventFirstPurchaseNewSubscribe()
    {
        //初回おためし購入（購入or体験開始）（新規定期購入専用キー）
        AdjustSend(FirstPurchaseNewSubscribe);
    }
    public static void TrackEventPurchase()
    {
        //通貨を購入
        AdjustSend(Purchase);
    }
    public static void TrackEventBeginnerMissonExchange()
    {
        //初回ミッション交換
        AdjustSend(BeginnerMissonExchange);
    }
    public static void TrackEventBeginnerMissonStory()
    {
        //初回ミッション獲得（ノーマルストーリー）
        AdjustSend(BeginnerMissonStory);
    }
    public static void TrackEventBeginnerMissoSpecialStory()
    {
        //初回ミッション獲得（スペシャルストーリー）
        AdjustSend(BeginnerMissoSpecialStory);
    }
    public static void TrackEventReward()
    {
        //報酬を獲得したイベント
        AdjustSend(Reward);
    }

    /// <summary>
    /// IsVidSend defaults to true, so every TrackEvent method here sends vid1 and vid2, except
    /// TrackEventVID and the false branch of TrackEventWakeUp. The base parameters are repeated
    /// separately in the other two senders, so a key added here does not reach tutorial or purchase
    /// events.
    /// </summary>
    public static void AdjustSend(string AdjustEventToken, bool IsVidSend = true)
    {
        //トラッキングイベントオブジェクトを生成
        AdjustEvent adjustevent = new AdjustEvent(AdjustEventToken);

        //VIDを送る必要のないイベントはオブション引数にfalseを指定して上げる
        //引数無指定の場合はVIDを送るようになる

        // プラットフォームIDを設定
        adjustevent.addCallbackParameter("platform_id", SolteDor.VCPlugin.GetPlatformID().ToString());

        //コンテンツIDを設定
        adjustevent.addCallbackParameter("contents_id", "182");

        // dlap_uid is read from the permanent-data UID entry on each send.
        adjustevent.addCallbackParameter("dlap_uid", SolteDor.VCPermanentData.GetData(SolteDor.VCPermanentData.KEY.UID));
        if (IsVidSend)
        {
            //アプリのログイン中に保持しているVIDの設定
            adjustevent.addCallbackParameter("vid1", SolteDor.VCPlugin.GetOldVID(false));

            // vid1 and vid2 come from two separate sources, GetOldVID(false) and
            // TALSARIXLinkUtility.GetVID(), and both are sent side by side.
            adjustevent.addCallbackParameter("vid2", SolteDor.TALSARIXLinkUtility.GetVID());
        }

        //トークンを送る
        adjustevent.addCallbackParameter("token", AdjustEventToken);

        //トラッキングイベントを送る
        Adjust.trackEvent(adjustevent);
    }

    /// <summary>
    /// チュートリアル開始のアジャストトークンメソッド
    /// </summary>
    /// <param name="AdjustEventToken">アジャストトークン</param>
    /// <param name="TitleId">開始タイトルのID</param>
    public static void AdjustTutorialSend(string AdjustEventToken, int TitleId)
    {
        //トラッキングイベントオブジェクトを生成
        AdjustEvent adjustevent = new AdjustEvent(AdjustEventToken);

        // プラットフォームIDを設定
        adjustevent.addCallbackParameter("platform_id", SolteDor.VCPlugin.GetPlatformID().ToString());

        //コンテンツIDを設定
        adjustevent.addCallbackParameter("contents_id", "182");

        adjustevent.addCallbackParameter("dlap_uid", SolteDor.VCPermanentData.GetData(SolteDor.VCPermanentData.KEY.UID));
        //アプリのログイン中に保持しているVIDの設定
        adjustevent.addCallbackParameter("vid1", SolteDor.VCPlugin.GetOldVID(false));

        // This sender has no IsVidSend switch, so tutorial events always include both VID
        // parameters.
        adjustevent.addCallbackParameter("vid2", SolteDor.TALSARIXLinkUtility.GetVID());

        //トークンを送る
        adjustevent.addCallbackParameter("token", AdjustEventToken);
        // start_title holds the decimal text of TitleId, so 12 becomes "12". The two tutorial
        // TrackEvent methods only call this with a nonzero id.
        adjustevent.addCallbackParameter("start_title", TitleId.ToString());
        //トラッキングイベントを送る
        Adjust.trackEvent(adjustevent);
    }

    /// <summary>
    ///アジャストのアプリ課金イベントトークンメソッド
    /// </summary>
    /// <param name="AdjustEventToken">アジャストトークン</param>
    /// <param name="AdjustEventPrice">課金価格</param>
    public static void AdjustPurchaseSend(string AdjustEventToken, string AdjustEventPrice)
    {
        //トラッキングイベントオブジェクトを生成
        AdjustEvent adjustevent = new AdjustEvent(AdjustEventToken);

        //課金情報を設定（通貨と個別課金）
        adjustevent.setRevenue(double.Parse(AdjustEventPrice), AppliEventCurrency);

        // プラットフォームIDを設定
        adjustevent.addCallbackParameter("platform_id", SolteDor.VCPlugin.GetPlatformID().ToString());

        //コンテンツIDを設定
        adjustevent.addCallbackParameter("contents_id", "182");

        adjustevent.addCallbackParameter("dlap_uid", SolteDor.VCPermanentData.GetData(SolteDor.VCPermanentData.KEY.UID));
        //アプリのログイン中に保持しているVIDの設定
        adjustevent.addCallbackParameter("vid1", SolteDor.VCPlugin.GetOldVID(false));

        // Purchase events, like tutorial events, always include both VID parameters.
        adjustevent.addCallbackParameter("vid2", SolteDor.TALSARIXLinkUtility.GetVID());

        //トークンを送る
        adjustevent.addCallbackParameter("token", AdjustEventToken);
        // price repeats the raw string that setRevenue parsed, so "480" gives revenue 480.0 in JPY
        // and a price of "480". double.Parse uses the current culture. A null or non-numeric
        // string makes it throw before any callback parameter is added, so no event is tracked.
        adjustevent.addCallbackParameter("price", AdjustEventPrice);
        //トラッキングイベントを送る
        Adjust.trackEvent(adjustevent);

    }
}
