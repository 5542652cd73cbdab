/*
 * Confirms a chosen subscription plan and runs its purchase. ShowPopup fills the labels and shows
 * the plan type. It also binds the Yes button to OnTapSubscribe with the product id and select id.
 * That tap starts a coroutine that marks the selection, checks the monthly spending limit, buys
 * through VCPurchase, refreshes the user record and then routes the player. CheckPurchaseResult
 * turns the store outcome into data updates, tracking events or error popups, and reports whether
 * to retry. postSubscriptionPurchase closes popups and reopens the shop on its subscription tab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/// <summary>
/// サブスク購入確認ポップアップ
/// </summary>
public class ShopSubscriptionConfirmPopup : MonoBehaviour
{
    /// <summary>
    /// Month-to-date payment copied from ShopDao when ShopPopup runs. It is raised by the price
    /// after each NORMAL purchase, so a retry from the same popup is checked against the new total.
    /// </summary>
    private int mMonthTotalPayment;
    /// <summary>
    /// Read from SessionData on every purchase attempt; the subscription screen writes this limit
    /// during age verification.
    /// </summary>
    private int mMonthPaymentLimit;

    /// <summary>
    /// Display price text kept from ShowPopup and sent as pf_price with the purchase request.
    /// </summary>
    private string priceText;

    /// <summary>
    /// ポップアップの表示
    /// </summary>
    public void ShowPopup(string productId, int subscriptionSelectId, int subscriptionSelectType, string argPriceText)
    {
        priceText = argPriceText;

        mMonthTotalPayment = ShopDao.MMonthTotalPayment;

        //ラベル等の設定
        transform.Find("Header/Label").GetComponent<UILabel>().text = Message.ShopSubscriptionSelectHead;
        transform.Find("Label1").GetComponent<UILabel>().text = Message.ShopSubscriptionConfirmLabel1;
        transform.Find("Label2").GetComponent<UILabel>().text = Message.ShopSubscriptionConfirmLabel2;
        transform.Find("Caution").GetComponent<UILabel>().text = Message.ShopSubscriptionConfirmCaution;
        transform.Find("YesButton/Label").GetComponent<UILabel>().text = Message.Yes;
        transform.Find("NoButton/Label").GetComponent<UILabel>().text = Message.No;

        // A type other than 1, 2 or 3 matches no case, so the SelectItem label is set to an empty
        // string.
        string subscribeType = "";
        switch (subscriptionSelectType)
        {
            case 1: //ポイント
                subscribeType = string.Format(Message.ShopSubscriptionConfirmTypeLabel, Message.ShopSubscriptionConfirmTypePoint);
                break;
            case 2: //ペコ&ポイント
                subscribeType = string.Format(Message.ShopSubscriptionConfirmTypeLabel, Message.ShopSubscriptionConfirmTypeHalf);
                break;
            case 3: //ペコリン
                subscribeType = string.Format(Message.ShopSubscriptionConfirmTypeLabel, Message.ShopSubscriptionConfirmTypeHeart);
                break;
        }
        transform.Find("SelectItem").GetComponent<UILabel>().text = subscribeType;

		//YESボタンに決定処理を追加
		var yesButtonEventDelegate = new EventDelegate(this, "OnTapSubscribe");
        yesButtonEventDelegate.parameters[0].value = productId;
		yesButtonEventDelegate.parameters[1].value = subscriptionSelectId;
        transform.Find("YesButton").GetComponent<UIButton>().onClick.Add(yesButtonEventDelegate);

    }

    /// <summary>
    /// サブスク購入処理
    /// </summary>
    public void OnTapSubscribe(string productId, int subscriptionSelectId)
    {
        // This is also the retry entry point: a retry passed back from CheckPurchaseResult calls
        // this again and repeats the whole flow, including the selection call and the limit check.
        StartCoroutine(OnTapSubscribeTask(productId, subscriptionSelectId));
    }
    private IEnumerator OnTapSubscribeTask(string productId, int subscriptionSelectId)
    {
		// 選択したサブスク一時種別にする
		yield return StartCoroutine(SubscriptionSelectDao.Using(subscriptionSelectId));

        // 価格設定
        int price = 0;
        // Takes the first list entry whose product id matches; if none matches, price stays 0 and
        // the limit check compares only the current total.
        foreach (Dictionary<string, object> item in ShopDao.MSubscribeItemList)
        {
            if (productId.Equals((string)item["product_id"]))
            {
                price = Convert.ToInt32(item["price"]);
                break;
            }
        }

        // 年齢⇒保護者
        mMonthPaymentLimit = SessionData.Get<int>(SessionDataKey.MONTH_PAYMENT_LIMIT);

        // 残りいくらまで課金できるか
        int restAmountOfCharge = mMonthPaymentLimit - mMonthTotalPayment;
        // When the stored total already exceeds the limit the difference is negative; it is shown
        // as 0 instead.
        if (restAmountOfCharge < 0)
        {
            restAmountOfCharge = 0;
        }

        // 残り課金額のチェック
        if (mMonthPaymentLimit < mMonthTotalPayment + price)
        {
            // Example: limit 5000, total 4000, price 1200 gives 5200, which is over 5000, so this
            // message shows 4000 spent and 1000 remaining and no purchase is started.
            CommonPopupManager.ShowSmallPopupMessage(string.Format(Message.ShopAgeConfirm, mMonthTotalPayment, restAmountOfCharge), null, 20, null, false, false, "[0e1438]");
            yield break;
        }

		//ロード画面を表示
		CommonWebRequest.GetLoadingPanel().Visible(700);

		//購入処理
		Dictionary<string, object> extraData = new Dictionary<string, object>();
		// pf_price carries the display text from ShowPopup, not the integer price used in the
		// limit check above.
		extraData.Add("pf_price", priceText);
		// Stays NONE unless the purchase callback sets it; with NONE the refresh and routing block
		// after the purchase is skipped.
		VCPurchase.PURCHASE_API_RESULT result = VCPurchase.PURCHASE_API_RESULT.NONE;
        // All store-result handling happens inside this callback; the code after this yield reads
        // only the result it stored.
        yield return StartCoroutine(VCPurchase.Instance.StartPurchase(productId, true, extraData, (pluginResult, apiResult, apiResponse) =>
        {
			//ロード画面を隠す
			CommonWebRequest.GetLoadingPanel().Invisibul();

			//購入結果による処理
			CheckPurchaseResult(productId, pluginResult, apiResult, apiResponse, false, false, false, (retry) =>
			{
				// Only the ERROR_CORE path of CheckPurchaseResult can pass true; every other
				// outcome passes false and the flow stops here.
				if (retry)
				{
                    OnTapSubscribe(productId, subscriptionSelectId);
				}
			});

            //成功なら購入記録を確保
            if (VCPurchase.PURCHASE_API_RESULT.NORMAL == apiResult)
            {
                // Only NORMAL adds to the local total; SUB_NORMAL leaves it unchanged.
                mMonthTotalPayment += price;
            }

            result = apiResult;

        }));

        // Both success codes await the user API call before UserDao.IsSubscriptionMember is read
        // below.
        if (result == VCPurchase.PURCHASE_API_RESULT.NORMAL || result == VCPurchase.PURCHASE_API_RESULT.SUB_NORMAL)
        {
            //最新状態に更新しておく
            IDictionary<string, object> userParams = new Dictionary<string, object>();
            userParams.Add("country_code", DeviceInfo.Country);
            userParams.Add("language_code", DeviceInfo.Language);
            userParams.Add("device_time", DeviceInfo.DeviceTime);
            userParams.Add("connection_type", DeviceInfo.ConnectType);
            userParams.Add("push_notification_setting_flag", (DeviceInfo.PushNotificationSettings ? 1 : 0).ToString());
            yield return StartCoroutine(CommonWebRequest.Api("/api/user_api.php", userParams, null, true, null));

            //購入したサブスクがサブスク会員か
            if (UserDao.IsSubscriptionMember())
            {
                // SUB_NORMAL with membership shows the deprivation message. NORMAL with a pending
                // bonus gacha series loads the gacha event scene, and other NORMAL members go
                // straight to postSubscriptionPurchase. Non-members see the expired message. Each
                // message's callback then runs postSubscriptionPurchase.
                if (result == VCPurchase.PURCHASE_API_RESULT.SUB_NORMAL)
                {
                    CommonPopupManager.ShowSmallPopupMessage(Message.ShopSubscribeDeprivation, () =>
                    {
                        postSubscriptionPurchase();
                    }, 20, null, false, false, "[0e1438]");
                }
                else
                {
                    if (UserDao.BonusPlayGachaSeriesId > 0)
                    {
                        // ガチャイベントTOP画面へ遷移
                        SessionData.Set<int>(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID, UserDao.BonusPlayGachaSeriesId);
                        // Cleared right after being copied into the session, so the bonus route is
                        // taken only once.
                        UserDao.BonusPlayGachaSeriesId = 0;
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventTopScene));
                    }
                    else
                    {
                        postSubscriptionPurchase();
                    }
                }
            }
            else
            {
                CommonPopupManager.ShowSmallPopupMessage(Message.ShopSubscribeExpired, () =>
                {
                    postSubscriptionPurchase();
                }, 20, null, false, false, "[0e1438]");
            }
        }
    }

    /// <summary>
    /// サブスク購入後の処理
    /// </summary>
    private void postSubscriptionPurchase()
    {
        // 全てのポップアップを閉じる
        CommonPopupManager.ClosePopup();
        // Both branches start with these two pops, then add three more when the flag is 1 or one
        // more otherwise: five or three in total before the shop is reopened.
        CommonPopupManager.ClosePopup();

        // サブスク記録後は、サブスク画面
        if(SessionData.Get<int>(SessionDataKey.OPEN_SUBSCRIPTION_POPUP_FLAG, 0) == 1)
        {
            // 商品購入ポップアップから遷移
            SessionData.Set<int>(SessionDataKey.OPEN_SUBSCRIPTION_POPUP_FLAG, 0);
            // The flag is 1 while a ShopSubscriptionPopup is alive: its ShowPopup sets it and its
            // OnDestroy clears it. It is also reset here before the extra pops.
            CommonPopupManager.ClosePopup();
            CommonPopupManager.ClosePopup();
            CommonPopupManager.ClosePopup();

            // Both branches reopen the shop on the SUBSCRIBE tab, using the small prefab in
            // LandscapeLeft and the full prefab in any other orientation.
            SessionData.Set<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.SUBSCRIBE);
            if (Screen.orientation == ScreenOrientation.LandscapeLeft)
            {
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopSmallPopup") , null);
            }
            else
            {
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopPopup") , null);
            }
        }
        else
        {
            // サブスク画面から遷移
            CommonPopupManager.ClosePopup();

            SessionData.Set<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.SUBSCRIBE);
            if (Screen.orientation == ScreenOrientation.LandscapeLeft)
            {
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopSmallPopup") , null);
            }
            else
            {
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopPopup") , null);
            }
        }
    }

    /// <summary>
    /// 購入結果による処理
    /// </summary>
    private void CheckPurchaseResult(string productId, int pluginResult, VCPurchase.PURCHASE_API_RESULT apiResult, ApiResponseInfo apiResponse, bool isPoint, bool isHeart, bool isUnlimitedTicket, Action<bool> callback)
    {
		//エラー
		if (-1 != pluginResult)
		{
			// A pluginResult of -1 is treated as plugin success; any other value ends the flow
			// with no retry and no data update.
			callback.Invoke(false);
			return;
		}

		//成功
		if (VCPurchase.PURCHASE_API_RESULT.NORMAL == apiResult)
		{
			//課金情報を更新
			UserDao.CheckCommonUserData(apiResponse.data);

            //広告トラッキング処理
            sendAdResult(productId);
		}
        //サブスク
        else if (VCPurchase.PURCHASE_API_RESULT.SUB_NORMAL == apiResult)
        {
            //課金情報を更新
            UserDao.CheckCommonUserData(apiResponse.data);
        }
		else
		{
			//外部要因エラー
			if (VCPurchase.PURCHASE_API_RESULT.ERROR_CORE == apiResult)
			{
				// This path returns before the final callback, so the retry answer comes only from
				// the error handler's own callback.
				CommonWebRequest.CheckErrorInfoAction(apiResponse.errorInfo, (retry) =>
				{
					callback.Invoke(retry);
				}, 0);
				return;
			}

			//レシート検証異常
			if (VCPurchase.PURCHASE_API_RESULT.ERROR_RECEIPT == apiResult)
			{
				// Closing this message loads the top scene, while the callback below still
				// receives false.
				CommonPopupManager.ShowSmallPopupMessage(Message.ApiErrorUnknown,
					() => StartCoroutine(CommonSceneManager.LoadScene(SceneName.TopScene)),
                    20, null, false, false, "[0e1438]");
			}
		}

        //初期化
        callback.Invoke(false);
    }

    /// <summary>
    /// Sends first-purchase tracking events, each guarded by a persistent flag. bIsSubscription
    /// becomes 1 only when the product id appears in the subscription list.
    /// </summary>
    private void sendAdResult(string productId)
    {
        //広告Results送信
        int bIsSubscription = 0;
        foreach (Dictionary<string, object> item in ShopDao.MSubscribeItemList)
        {
            if (productId.Equals((string)item["product_id"]))
            {
                string productToken = (string)item["token"];
                string productAdPrice = (string)item["ad_price"];

                bIsSubscription = 1;
            }
        }

        // The flag is written right after the event, so later purchases skip this block.
        if (!VCPermanentData.HasKeyAndNullOrEmptyCheck("FIRST_PURCHASED_FLAG"))
        {
            AdjustSettings.TrackEventFirstPurchase();
            VCPermanentData.SetData("FIRST_PURCHASED_FLAG", "purchased");
        }

        if (0 < bIsSubscription)
        {
            // On the first subscription purchase, both the new-subscribe event and a plain
            // purchase event are sent.
            if (!VCPermanentData.HasKeyAndNullOrEmptyCheck("FIRST_PURCHASED_NEW_SUBSCRIBE_FLAG"))
            {
                AdjustSettings.TrackEventFirstPurchaseNewSubscribe();
                VCPermanentData.SetData("FIRST_PURCHASED_NEW_SUBSCRIBE_FLAG", "purchased");

                // 初めてのサブスク加入の場合、通常の購入とみなす様にAdjust上で設定されていたので。
                AdjustSettings.TrackEventPurchase();
            }
        }
    }

    /// <summary>
    /// 閉じるボタンで閉じる
    /// </summary>
    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }
}
