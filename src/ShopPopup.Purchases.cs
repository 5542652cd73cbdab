/*
 * Runs the shop popup's tab switching, loads shop and store product data, and drives each kind of
 * in-app purchase and the restore flow. ChangeTab slides the tab bar and cross-fades the item
 * containers, with isChanging allowing only one switch at a time. GetStoreInfo and the purchase
 * taps read the ShopDao item lists, and the taps also read the mMonthTotalPayment value that
 * GetShopInfo fills in. Each purchase tap checks the monthly payment limit, shows the loading
 * cover, passes the product to VCPurchase.StartPurchase and sends the outcome through
 * CheckPurchaseResult, which refreshes user data and containers or hands a retry decision back.
 * Restore asks for confirmation, replays purchases on Android or the platform restore on iOS, then
 * re-reads user data to report whether anything changed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using SolteDor;
using static SolteDor.VCPurchase;
using System.Linq;
using UnityEngine.UI;

/// <summary>
/// ショップポップアップ
/// </summary>
public partial class ShopPopup : MonoBehaviour
{
    #region タブ切り替え

    /// <summary>
    /// 各タブの切り替えタスク
    /// </summary>
    /// <param name="nextTab">次のタブ</param>
    private IEnumerator ChangeTab(TAB nextTab)
    {
        // Drops a second request while a switch is still animating. isChanging is cleared only at
        // the end of this coroutine, so taps made during the fade are ignored rather than queued.
        if (isChanging) { yield break; }
        // Selecting the tab already shown does nothing, except on the first display. There
        // isShopFirst lets the initial tab be shown even when mNowShopTab already holds the same
        // value.
        if (!isShopFirst && mNowShopTab == nextTab) { yield break; }

        isChanging = true;

        // nextTab must be one of the four TAB values handled below, because both display paths
        // read components from nextContainer.
        GameObject nextContainer = null;
        Vector3 tabTargetPosition = Vector3.zero;

        if (nextTab == TAB.POINT)
        {
            // Only the point and heart tabs have time-limited items. The subscribe and
            // unlimited-ticket tabs set uLimitedItemList to null.
            uLimitedItemList = uLimitedItemPointList; //現在表示している時間限定商品を変更

            nextContainer = mPointContainer;
            tabTargetPosition = mTabTweenPositionPoint;

            // The container is prepared before its fade-in starts, so it already has content when
            // it becomes visible.
            CreatePointContainer();

            // A tab's own tween plays forward when the tab is selected and in reverse when it is
            // left, in the fade-out branch below.
            mPointTabTween.PlayForward();
        }
        else if (nextTab == TAB.SUBSCRIBE)
        {
            uLimitedItemList = null; //現在表示している時間限定商品を変更
            
            nextContainer = mSubscribeContainer;
            tabTargetPosition = mTabTweenPositionSubscribe;

            CreateSubscribeContainer();

            mSubscribeTabTween.PlayForward();
        }
        else if (nextTab == TAB.HEART)
        {
            uLimitedItemList = uLimitedItemHeartList; //現在表示している時間限定商品を変更

            nextContainer = mHeartContainer;
            tabTargetPosition = mTabTweenPositionHeart;

            CreateHeartContainer();

            mHeartTabTween.PlayForward();
        }
        else if (nextTab == TAB.UNLIMITED_TICKET)
        {
            uLimitedItemList = null; //現在表示している時間限定商品を変更

            nextContainer = mUnlimitedTicketContainer;
            tabTargetPosition = mTabTweenPositionUnlimitedTicket;

            CreateUnlimitedTicketContainer();

            mUnlimitedTicketTabTween.PlayForward();
        }

        // On first display there is no previous container to fade out, and the tab bar jumps
        // straight to its target instead of tweening.
        if (isShopFirst)
        {
            // 初回表示時
            mShopTabBar.localPosition = tabTargetPosition;

            // Alpha is zeroed before SetActive(true), so the container does not show at full
            // opacity for a frame before the TweenAlpha takes over.
            nextContainer.GetComponent<UIWidget>().alpha = 0;
            nextContainer.SetActive(true);

            TweenAlpha nextContainerTween = nextContainer.GetComponent<TweenAlpha>();
            nextContainerTween.from = 0;
            nextContainerTween.to = 1;
            // The first fade-in lasts as long as the tab bar tween, so the same timing is used on
            // every path.
            nextContainerTween.duration = mShopTabBarTween.duration;
            nextContainerTween.ResetToBeginning();
            nextContainerTween.PlayForward();

            // Resets the scroll: the spring is disabled so a running spring-back cannot pull the
            // list, y goes to 0, and the clip offset is cleared. The new list then starts at its
            // top.
            mShopScrollView.DisableSpring();
            mShopScroll.localPosition = new Vector3(mShopScroll.localPosition.x, 0, mShopScroll.localPosition.z);
            mShopScrollPanel.clipOffset = Vector2.zero;
            mShopScrollView.ResetPosition();

            // Waits out the whole fade-in, so isChanging keeps blocking taps until the container
            // is fully shown.
            yield return new WaitForSeconds(nextContainerTween.duration);
        }
        else
        {
            // タブ切り替え時

            // タブバーが移動するTween
            mShopTabBarTween.from = mShopTabBar.localPosition;
            // The bar tweens from its current position, which may be part-way through an earlier
            // move, to the new tab's position.
            mShopTabBarTween.to = tabTargetPosition;
            mShopTabBarTween.ResetToBeginning();
            mShopTabBarTween.PlayForward();

            // 現在表示しているコンテナのフェードアウト
            GameObject nowContainer = null;
            // mNowShopTab still holds the tab being left, because it is updated only after all
            // waits below.
            if (mNowShopTab == TAB.POINT)
            {
                nowContainer = mPointContainer;
                mPointTabTween.PlayReverse();
            }
            else if (mNowShopTab == TAB.SUBSCRIBE)
            {
                nowContainer = mSubscribeContainer;
                mSubscribeTabTween.PlayReverse();
            }
            else if (mNowShopTab == TAB.HEART)
            {
                nowContainer = mHeartContainer;
                mHeartTabTween.PlayReverse();
            }
            else if (mNowShopTab == TAB.UNLIMITED_TICKET)
            {
                nowContainer = mUnlimitedTicketContainer;
                mUnlimitedTicketTabTween.PlayReverse();
            }

            TweenAlpha nowContainerTween = nowContainer.GetComponent<TweenAlpha>();
            nowContainerTween.from = 1;
            nowContainerTween.to = 0;
            // Timing example: if the tab bar tween lasts 0.4 s, the old container fades out in 0.2
            // s and is hidden, then the new one fades in over 0.4 s. The switch takes 0.6 s, and
            // the bar arrives while the new content is still fading in.
            nowContainerTween.duration = mShopTabBarTween.duration / 2;
            nowContainerTween.ResetToBeginning();
            nowContainerTween.PlayForward();

            yield return new WaitForSeconds(nowContainerTween.duration);

            // The old container is deactivated only after its fade-out wait, so after a switch
            // just one container stays active.
            nowContainer.SetActive(false);

            nextContainer.GetComponent<UIWidget>().alpha = 0;
            nextContainer.SetActive(true);

            TweenAlpha nextContainerTween = nextContainer.GetComponent<TweenAlpha>();
            nextContainerTween.from = 0;
            nextContainerTween.to = 1;
            nextContainerTween.duration = mShopTabBarTween.duration;
            nextContainerTween.ResetToBeginning();
            nextContainerTween.PlayForward();

            mShopScrollView.DisableSpring();
            mShopScroll.localPosition = new Vector3(mShopScroll.localPosition.x, 0, mShopScroll.localPosition.z);
            mShopScrollPanel.clipOffset = Vector2.zero;
            mShopScrollView.ResetPosition();

            yield return new WaitForSeconds(nextContainerTween.duration);
        }

        // The new tab and the flags are committed only after the animations finish. Clearing
        // isShopFirst sends every later call down the tween path.
        this.mNowShopTab = nextTab;
        isChanging = false;
        isShopFirst = false;
    }
    #endregion

    #region ショップ試算処理
    /// <summary>
    /// ショップデータを取得
    /// </summary>
    private IEnumerator GetShopInfo()
    {
        // Waits until ShopDao.Using completes, because the lines below read values it fills in.
        yield return StartCoroutine(ShopDao.Using());

        // mMonthTotalPayment is the baseline for the monthly limit check in every purchase tap.
        // Each tap then adds the price of its own NORMAL result locally, without reloading.
        mMonthTotalPayment = ShopDao.MMonthTotalPayment;
        mSubscribeSelect = ShopDao.MSubscribeSelect;

        //セールアイコンの表示をセットする
        SetSaleIcon();
        SetHeartSaleIcon();
    }

    /// <summary>
    /// セールアイコンを表示するかをセットする
    /// </summary>
    private void SetSaleIcon()
    {
        // The tab sale icon shows only when the sale flag is on and at least one point item has
        // both sale_point and limit_count above zero.
        if (UserDao.SaleFlag)
        {
            foreach (Dictionary<string, object> itemData in ShopDao.MPointItemList)
            {
                //セールポイント数と表示数が０以上なら表示する
                if (Convert.ToInt32(itemData["sale_point"]) > 0 &&
                    Convert.ToInt32(itemData["limit_count"]) > 0)
                {
                    // Stops at the first match, so later items cannot switch the icon off again.
                    // Earlier non-matching items only set it to false, so the result depends only
                    // on whether any item matches. If the list is empty while the flag is on, the
                    // icon keeps its previous state.
                    mTabSaleIcon.SetActive(true);
                    return;

                }
                else
                {
                    mTabSaleIcon.SetActive(false);
                }
            }
        }
        else
        {
            mTabSaleIcon.SetActive(false);
        }
    }

    /// <summary>
    /// ハートのセールアイコンを表示するかをセットする
    /// </summary>
    private void SetHeartSaleIcon()
    {
        // Applies the same rule to the heart item list, using sale_heart, and drives
        // mTabHeartSaleIcon.
        if (UserDao.SaleFlag)
        {
            foreach (Dictionary<string, object> itemData in ShopDao.MHeartItemList)
            {
                //セールハート数と表示数が０以上なら表示する
                if (Convert.ToInt32(itemData["sale_heart"]) > 0 &&
                    Convert.ToInt32(itemData["limit_count"]) > 0)
                {
                    mTabHeartSaleIcon.SetActive(true);
                    return;

                }
                else
                {
                    mTabHeartSaleIcon.SetActive(false);
                }
            }
        }
        else
        {
            mTabHeartSaleIcon.SetActive(false);
        }
    }

    /// <summary>
    /// ポイント購入一覧データを取得
    /// </summary>
    private IEnumerator GetPointList()
    {
        // Waits for the point purchase history to load. The null argument is passed through as it
        // is.
        yield return StartCoroutine(PointHistoryDao.Using(null));
    }

    /// <summary>
    /// 課金アイテムの情報を取得
    /// </summary>
    private IEnumerator GetStoreInfo()
    {
        // Gathers the product IDs of the point, subscription and heart lists. The unlimited-ticket
        // list is included only for the full shop popup type.
        List<string> itemList = new List<string>();

        // 定期課金・定期課金（新）・ハート・ポイント・無制限チケットの商品IDリストを作成
        if (ShopDao.MPointItemList != null)
        {
            foreach (Dictionary<string, object> item in ShopDao.MPointItemList)
            {
                itemList.Add((string)item["product_id"]);
                Dictionary<string, object> priceDic = new Dictionary<string, object>();
                CreatePriceDic(item);
            }
        }

        if (ShopDao.MSubscribeItemList != null)
        {
            foreach (Dictionary<string, object> item in ShopDao.MSubscribeItemList)
            {
                itemList.Add((string)item["product_id"]);
                Dictionary<string, object> priceDic = new Dictionary<string, object>();
                CreatePriceDic(item);
            }
        }

        if (ShopDao.MHeartItemList != null)
        {
            foreach (Dictionary<string, object> item in ShopDao.MHeartItemList)
            {
                itemList.Add((string)item["product_id"]);
                Dictionary<string, object> priceDic = new Dictionary<string, object>();
                CreatePriceDic(item);
            }
        }

        // Unlimited-ticket IDs are queried only when the popup was opened as ShopPopupType.SHOP.
        if (shopPopupType == ShopPopupType.SHOP && ShopDao.MUnlimitedTicketItemList != null)
        {
            foreach (Dictionary<string, object> item in ShopDao.MUnlimitedTicketItemList)
            {
                itemList.Add((string)item["product_id"]);
                Dictionary<string, object> priceDic = new Dictionary<string, object>();
                CreatePriceDic(item);
            }
        }

        // Drains itemList in batches of at most 19, and each batch call is awaited before the next
        // starts. Example: 45 IDs give batches of 19, 19 and 7, which is three calls. An empty
        // list makes no call.
        while (itemList.Count > 0)
        {
            // 指定のAPIでは一度に取得できる商品数に上限があるため、
            // 商品リストの先頭から最大19商品ずつ取り出して指定のAPIを呼ぶ

            // 取得する商品リストを作成
            List<string> itemIds = new List<string>(itemList.GetRange(0, Math.Min(19, itemList.Count)));

            // 取得する商品リストにある商品を商品リストから削除
            itemList.RemoveRange(0, itemIds.Count);

            // 商品リストの商品情報を取得
            yield return StartCoroutine(
                VCPurchase.Instance.GetProducts(
                    itemIds,
                    consume: true,
                    (pluginResult, products) => {
                        // A plugin result of -1 counts as success here and everywhere else in this
                        // file. Any other code drops that batch's products without a message.
                        if (-1 == pluginResult)
                        {
                            // 取得した商品の名称、価格を保持
                            foreach (KeyValuePair<string, object> product in products)
                            {
                                // The first entry for a product ID is kept, and a repeated ID in a
                                // later batch does not overwrite it.
                                if (!mProductMap.ContainsKey(product.Key))
                                {
                                    mProductMap.Add(product.Key, product.Value);
                                }
                            }
                        }
                    }
                )
            );
        }
    }

    /// <summary>
    /// 商品価格の辞書を作り直す
    /// </summary>
    /// <param name="map"></param>
    /// <returns></returns>
    private Dictionary<string, object> CreatePriceDic(Dictionary<string, object> map)
    {
        // Returns a one-entry dictionary whose "price" value is the item's price, with a yen sign
        // and thousands grouping; for example, 1200 becomes "¥1,200". A null or empty map returns
        // null, and a non-empty map must contain a "price" key.
        Dictionary<string, object> priceDic = new Dictionary<string, object>();
        if (map != null && map.Count != 0)
        {
            string price = string.Format("¥{0}", Convert.ToInt32(map["price"]).ToString("#,0"));
            priceDic.Add("price", price);
        }
        else
        {
            priceDic = null;
        }

        return priceDic;
    }
    #endregion

    #region 購入系処理
    /// <summary>
    /// 定期課金をタップ
    /// </summary>
    /// <param name="productId">選択商品のProductID</param>
    public void OnTapSubscribe(string productId)
    {
        // Starts the subscription flow as a coroutine on this MonoBehaviour, so Unity stops it if
        // the popup's GameObject is deactivated or destroyed.
        StartCoroutine(OnTapSubscribeTask(productId));
    }

    /// <summary>
    /// 定期課金をタップするタスク
    /// </summary>
    /// <param name="productId">選択商品のProductID</param>
    private IEnumerator OnTapSubscribeTask(string productId)
    {
        // If the product ID is not in the subscription list, price stays 0 and the flow goes on.
        // The point, heart and ticket taps stop in that case instead.
        int price = 0;
        foreach (Dictionary<string, object> subscribeItem in ShopDao.MSubscribeItemList)
        {
            if (productId.Equals((string)subscribeItem["product_id"]))
            {
                price = Convert.ToInt32(subscribeItem["price"]);
                break;
            }
        }
        
        // 月間の決済可能額を取得
        mMonthPaymentLimit = SessionData.Get<int>(SessionDataKey.MONTH_PAYMENT_LIMIT);
        // 残りの決済可能額を取得
        int nLeft = mMonthPaymentLimit - mMonthTotalPayment;
        // nLeft is clamped only for the message text, so it never shows a negative amount when the
        // total already exceeds the limit.
        if (nLeft < 0)
        {
            nLeft = 0;
        }

        // 今月に決済した金額がお金賞の上限価格を超えたら、年齢確認メッセージを表示して、決済をしない。
        if (mMonthPaymentLimit < mMonthTotalPayment + price)
        {
            CommonPopupManager.ShowSmallPopupMessage(string.Format(Message.ShopAgeConfirm, mMonthTotalPayment, nLeft));
            yield break;
        }

        //カバーを出す
        CommonWebRequest.GetLoadingPanel().Visible();

        //実料金取得
        string price_per = GetPrice(productId);

        //プラグインに渡すパラメータ作成
        Dictionary<string, object> pluginCustomParams = new Dictionary<string, object>();
        // The price text from GetPrice reaches the plugin under PARAM_KEY_PF_PRICE.
        pluginCustomParams.Add(PARAM_KEY_PF_PRICE, price_per);

        PURCHASE_API_RESULT resultPurchaseApi = PURCHASE_API_RESULT.NONE;

        // This purchase is awaited, unlike the other taps, so resultPurchaseApi is set by the
        // callback before the user-data refresh below decides whether to run.
        yield return StartCoroutine(
            VCPurchase.Instance.StartPurchase(
                productId,
                consume: true,
                pluginCustomParams: pluginCustomParams,
                (pluginResult, apiResult, apiResponse) => {

                    //念のためにカバーを消しておく
                    CommonWebRequest.GetLoadingPanel().Invisibul();

                    //課金結果をチェック
                    CheckPurchaseResult(productId, pluginResult, apiResult, apiResponse, false, false, false,
                        retry => {
                            // A retry starts a fresh tap from the top, which re-reads the limit.
                            // The current coroutine still runs to its end with the failed result.
                            if (retry) { OnTapSubscribe(productId); return; }
                        }
                    );

                    // Only NORMAL adds the price to the local monthly total; SUB_NORMAL does not.
                    if (PURCHASE_API_RESULT.NORMAL == apiResult)
                    {
                        this.mMonthTotalPayment += price;
                    }

                    resultPurchaseApi = apiResult;
                }
            )
        );

        // 購入できた場合はユーザー情報を取り直す
        if (resultPurchaseApi == PURCHASE_API_RESULT.NORMAL || resultPurchaseApi == PURCHASE_API_RESULT.SUB_NORMAL)
        {
            // The user API is called with these device details to reload user state, so the
            // membership check and header refresh below see the result of the purchase.
            IDictionary<string, object> param = new Dictionary<string, object>
                {
                    { "country_code", DeviceInfo.Country }, // 国コード
                    { "language_code", DeviceInfo.Language }, // 言語コード
                    { "device_time", DeviceInfo.DeviceTime }, // 端末時間
                    { "connection_type", DeviceInfo.ConnectType }, // 通信タイプ
                    { "push_notification_setting_flag", (DeviceInfo.PushNotificationSettings ? 1 : 0).ToString() } // プッシュ通知設定状態
                };
            yield return StartCoroutine(CommonWebRequest.Api("/api/user_api.php", param));

            SetPopupHeaderPoint();

            // Outcomes: a member with SUB_NORMAL gets the deprivation message. A member with a
            // pending bonus gacha series is sent to the gacha event scene. A non-member gets the
            // expired message.
            if (UserDao.IsSubscriptionMember()) 
            {
                if (resultPurchaseApi == PURCHASE_API_RESULT.SUB_NORMAL)
                {
                    CommonPopupManager.ShowSmallPopupMessage(Message.ShopSubscribeDeprivation);
                }
                else if (UserDao.BonusPlayGachaSeriesId > 0)
                {
                    SessionData.Set(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID, UserDao.BonusPlayGachaSeriesId);
                    // The series ID is cleared right after it is stored in the session. The > 0
                    // check will not send the user to the scene again on a later subscription
                    // purchase.
                    UserDao.BonusPlayGachaSeriesId = 0;
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventTopScene));
                }
            }
            else
            {
                CommonPopupManager.ShowSmallPopupMessage(Message.ShopSubscribeExpired);
            }
        }
    }

    /// <summary>
    /// 定期課金(新)をタップ
    /// </summary>
    /// <param name="productId">選択商品のProductID</param>
    public void OnTapNewSubscribe(string productId, IList subscriptionSelectInfo)
    {
        // Only opens the selection popup with the product ID and selection info; no purchase
        // starts here.
        ShopSubscriptionSelectPopup selectPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopSubscriptionSelectPopup")).
                                                                    GetComponent<ShopSubscriptionSelectPopup>();
        selectPopup.ShowPopup(productId, subscriptionSelectInfo);
    }

    public void OnTapSubscriptionSelect(int subscriptionSelectId, int beforeSelectBonusType, int afterSelectBonusType)
    {
        // The selection type is captured before the confirmation popup opens, so the callback can
        // tell whether it changed.
        int beforeSubscribeSelect = SubscriptionSelectDao.SubscriptionSelectType;
        ShopSubscriptionChangeConfirmPopup confirmPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopSubscriptionChangeConfirmPopup"),
            () => {
                // In the popup's callback the selection type is re-read, and the subscription
                // layout is rebuilt only when it differs from the captured value.
                this.mSubscribeSelect = SubscriptionSelectDao.SubscriptionSelectType;
                if (beforeSubscribeSelect != this.mSubscribeSelect)
                {
                    CreateNewSubscribeLayout();
                }
            }).GetComponent<ShopSubscriptionChangeConfirmPopup>();
        confirmPopup.ShowPopup(subscriptionSelectId, beforeSelectBonusType, afterSelectBonusType);
    }

    
    /// <summary>
    /// 課金結果をチェック
    /// </summary>
    /// <param name="pluginResult">プラグイン結果</param>
    /// <param name="apiResult">正常な課金結果</param>
    /// <param name="apiResponse">API結果</param>
    /// <param name="isPoint">ポイント</param>
    /// <param name="isHeart">ハート</param>
    /// <param name="callback">リトライするかどうかを受け取るコールバック</param>
    private void CheckPurchaseResult(string productId, int pluginResult, PURCHASE_API_RESULT apiResult, ApiResponseInfo apiResponse
        , bool isPoint, bool isHeart, bool isUnlimitedTicket, Action<bool> callback)
    {
        // Everything depends on plugin success. Any other plugin result skips straight to
        // callback(false) with no message from this method.
        if (-1 == pluginResult)
        {
            if (PURCHASE_API_RESULT.NORMAL == apiResult)
            {
                // On NORMAL, common user data is updated and the ad result is sent before the
                // header and the matching container are refreshed.
                UserDao.CheckCommonUserData(apiResponse.data);
                sendAdResult(productId);
                if (isPoint)
                {
                    SetPopupHeaderPoint();
                    UpdatePointContainer();
                }
                if (isHeart)
                {
                    SetPopupHeaderPoint();
                    UpdateHeartContainer();
                }
                if (isUnlimitedTicket)
                {
                    UpdateUnlimiteTicketContainer();
                    SetPopupHeaderPoint();
                }
            }
            else if (PURCHASE_API_RESULT.SUB_NORMAL == apiResult)
            {
                // On SUB_NORMAL, user data and the header are updated and a message for the item
                // kind is shown. No ad result is sent.
                UserDao.CheckCommonUserData(apiResponse.data);
                if (isPoint)
                {
                    SetPopupHeaderPoint();
                    CommonPopupManager.ShowSmallPopupMessage(Message.ShopApiPointSubNormal);
                }
                if (isHeart)
                {
                    SetPopupHeaderPoint();
                    CommonPopupManager.ShowSmallPopupMessage(Message.ShopApiHeartSubNormal);
                }
                if (isUnlimitedTicket)
                {
                    SetPopupHeaderPoint();
                    CommonPopupManager.ShowSmallPopupMessage(Message.ShopApiUnlimitedTicketSubNormal);
                }
            }
            else if (PURCHASE_API_RESULT.ERROR_CORE == apiResult)
            {
                // ERROR_CORE is the only branch that lets the error handling decide on a retry.
                // The return keeps callback(false) below from also firing.
                CommonWebRequest.CheckErrorInfoAction(apiResponse.errorInfo, retry => {
                    callback(retry);
                }, 0);
                return;
            }
            else if (PURCHASE_API_RESULT.ERROR_RECEIPT == apiResult)
            {
                //認められないレシートであれば、トップ画面に戻るように
                CommonPopupManager.ShowSmallPopupMessage(Message.ApiErrorUnknown, () => {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.TopScene));
                }) ;
            }
        }


        // Every path except ERROR_CORE ends here, so the caller's retry callback runs and can
        // clear its busy flag.
        callback(false);
    }

    /// <summary>
    /// ポイントをタップ
    /// </summary>
    /// <param name="productId">選択商品のProductID</param>
    public void OnTapPoint(string productId)
    {
        // isBuyPointProcess stays true while a point purchase runs. It is cleared on an unknown
        // product and in the result callback when no retry follows.
        isBuyPointProcess = true;

        bool isExistsPointItem = false;
        int price = 0;
        foreach (Dictionary<string, object> pointItem in ShopDao.MPointItemList)
        {
            if (productId.Equals((string)pointItem["product_id"]))
            {
                price = Convert.ToInt32(pointItem["price"]);
                isExistsPointItem = true;
                break;
            }
        }

        // An unknown product ID stops the tap silently.
        if (!isExistsPointItem)
        {
            isBuyPointProcess = false;
            return;
        }

        // 月間の決済可能額を取得
        mMonthPaymentLimit = SessionData.Get<int>(SessionDataKey.MONTH_PAYMENT_LIMIT);
        // 残りの決済可能額を取得
        int nLeft = mMonthPaymentLimit - mMonthTotalPayment;
        if (nLeft < 0)
        {
            nLeft = 0;
        }

        // 今月に決済した金額がお金賞の上限価格を超えたら、年齢確認メッセージを表示して、決済をしない。
        if (mMonthPaymentLimit < mMonthTotalPayment + price)
        {
            CommonPopupManager.ShowSmallPopupMessage(string.Format(Message.ShopAgeConfirm, mMonthTotalPayment, nLeft));
            return;
        }

        //カバーを出す
        CommonWebRequest.GetLoadingPanel().Visible();

        //実料金取得
        string price_per = GetPrice(productId);

        //プラグインに渡すパラメータ作成
        Dictionary<string, object> pluginCustomParams = new Dictionary<string, object>();
        // The point purchase coroutine is not awaited. The method returns at once and the outcome
        // is handled in the callback.
        pluginCustomParams.Add(PARAM_KEY_PF_PRICE, price_per);

        StartCoroutine(
            VCPurchase.Instance.StartPurchase(
                productId,
                consume: true,
                pluginCustomParams: pluginCustomParams,
                (pluginResult, apiResult, apiResponse) => {

                    //念のためにカバーを消しておく
                    CommonWebRequest.GetLoadingPanel().Invisibul();

                    //課金結果をチェック
                    CheckPurchaseResult(productId, pluginResult, apiResult, apiResponse, true, false, false,
                        retry => {
                            // On retry the tap re-enters from the top and sets the flag again.
                            // Otherwise the flag is cleared here.
                            if (retry) { OnTapPoint(productId); return; }
                            isBuyPointProcess = false;
                        }
                    );

                    if (PURCHASE_API_RESULT.NORMAL == apiResult)
                    {
                        // The local total grows only on NORMAL, after CheckPurchaseResult has run,
                        // so the next tap's limit check includes this purchase.
                        this.mMonthTotalPayment += price;
                    }
                }
            )
        );
    }

    /// <summary>
    /// ハートをタップ
    /// </summary>
    /// <param name="productId">選択商品のProductID</param>
    public void OnTapHeart(string productId)
    {

        // Mirrors the point flow with isBuyHeartProcess and the heart flag, so a NORMAL result
        // refreshes the heart container.
        isBuyHeartProcess = true;

        bool isExistsHeartItem = false;
        int price = 0;
        foreach (Dictionary<string, object> heartItem in ShopDao.MHeartItemList)
        {
            if (productId.Equals((string)heartItem["product_id"]))
            {
                price = Convert.ToInt32(heartItem["price"]);
                isExistsHeartItem = true;
                break;
            }
        }

        if (!isExistsHeartItem)
        {
            isBuyHeartProcess = false;
            return;
        }
        // 月間の決済可能額を取得
        mMonthPaymentLimit = SessionData.Get<int>(SessionDataKey.MONTH_PAYMENT_LIMIT);
        // 残りの決済可能額を取得
        int nLeft = mMonthPaymentLimit - mMonthTotalPayment;
        if (nLeft < 0)
        {
            nLeft = 0;
        }

        // 今月に決済した金額がお金賞の上限価格を超えたら、年齢確認メッセージを表示して、決済をしない。
        if (mMonthPaymentLimit < mMonthTotalPayment + price)
        {
            CommonPopupManager.ShowSmallPopupMessage(string.Format(Message.ShopAgeConfirm, mMonthTotalPayment, nLeft));
            return;
        }

        //カバーを出す
        CommonWebRequest.GetLoadingPanel().Visible();

        //実料金取得
        string price_per = GetPrice(productId);

        //プラグインに渡すパラメータ作成
        Dictionary<string, object> pluginCustomParams = new Dictionary<string, object>();
        pluginCustomParams.Add(PARAM_KEY_PF_PRICE, price_per);

        StartCoroutine(
            VCPurchase.Instance.StartPurchase(
                productId,
                consume: true,
                pluginCustomParams: pluginCustomParams,
                (pluginResult, apiResult, apiResponse) => {

                    //念のためにカバーを消しておく
                    CommonWebRequest.GetLoadingPanel().Invisibul();

                    //課金結果をチェック
                    CheckPurchaseResult(productId, pluginResult, apiResult, apiResponse, false, true, false,
                        retry => {
                            // A retry restarts the heart tap from the top; otherwise the heart
                            // busy flag is cleared.
                            if (retry) { OnTapHeart(productId); return; }
                            isBuyHeartProcess = false;
                        }
                    );

                    if (PURCHASE_API_RESULT.NORMAL == apiResult)
                    {
                        this.mMonthTotalPayment += price;
                    }
                }
            )
        );
    }

    /// <summary>
    /// 無制限チケットをタップ
    /// </summary>
    /// <param name="productId">選択商品のProductID</param>
    public void OnTapUnlimitedTicket(string productId)
    {
        // Follows the same lookup and limit check as the point tap, then adds two beginner-ticket
        // checks before buying.
        isBuyUnlimitedTicketProcess = true;

        bool isExistsUnlimitedTicketItem = false;
        int price = 0;

        foreach (Dictionary<string, object> unlimitedTicketItem in ShopDao.MUnlimitedTicketItemList)
        {
            if (productId.Equals((string)unlimitedTicketItem["product_id"]))
            {
                price = Convert.ToInt32(unlimitedTicketItem["price"]);
                isExistsUnlimitedTicketItem = true;
                break;
            }
        }

        if (!isExistsUnlimitedTicketItem)
        {
            isBuyUnlimitedTicketProcess = false;
            return;
        }

        // 月間の決済可能額を取得
        mMonthPaymentLimit = SessionData.Get<int>(SessionDataKey.MONTH_PAYMENT_LIMIT);
        // 残りの決済可能額を取得
        int nLeft = mMonthPaymentLimit - mMonthTotalPayment;
        if (nLeft < 0)
        {
            nLeft = 0;
        }

        // 今月に決済した金額がお金賞の上限価格を超えたら、年齢確認メッセージを表示して、決済をしない。
        if (mMonthPaymentLimit < mMonthTotalPayment + price)
        {
            CommonPopupManager.ShowSmallPopupMessage(string.Format(Message.ShopAgeConfirm, mMonthTotalPayment, nLeft));
            return;
        }

        // 使用中の初心者用チケットがある場合は購入させない
        if (UserDao.UsedBeginnerTicketData != null && UserDao.UsedBeginnerTicketData.TicketUseStatus == 1) 
        {
            MessagePopup.Format format = new MessagePopup.Format();

            format.SetButton(Message.OK, () => {
                CommonPopupManager.ClosePopup();
            });

            CommonPopupManager.ShowSmallPopupMessage(Message.ShopUnlimitedTicketUsingNotice, format: format);
            return;
        }

        // 購入することで期限無制限のバトル開放が効力を失くす注意を促す
        if (UserDao.BeginnerTicketValidFlag)
        {
            // When the beginner ticket flag is set, a caution popup appears. The purchase runs
            // only from its purchase button, after the popup closes; Cancel only closes it.
            MessagePopup.Format format = new MessagePopup.Format();

            format.SetButton(Message.TimeSaleLabelPurchase, () => {
                CommonPopupManager.ClosePopup();
                BuyUnlimitedTicket(productId, price);
            }, Message.Cancel, () => {
                CommonPopupManager.ClosePopup();
            });

            CommonPopupManager.ShowPopupMessage(Message.ShopUnlimitedTicketCaution, format: format);

            return;
        }

        // With no beginner-ticket state to warn about, the purchase starts directly.
        BuyUnlimitedTicket(productId, price) ;
    }

    /// <summary>
    /// Shared purchase step for the direct path and the caution popup's button. The price is passed
    /// in so a NORMAL result can be added to the monthly total.
    /// </summary>
    private void BuyUnlimitedTicket(string productId, int price)
    {
        //カバーを出す
        CommonWebRequest.GetLoadingPanel().Visible();

        //実料金取得
        string price_per = GetPrice(productId);

        //プラグインに渡すパラメータ作成
        Dictionary<string, object> pluginCustomParams = new Dictionary<string, object>();
        pluginCustomParams.Add(PARAM_KEY_PF_PRICE, price_per);

        StartCoroutine(
            VCPurchase.Instance.StartPurchase(
                productId,
                consume: true,
                pluginCustomParams: pluginCustomParams,
                (pluginResult, apiResult, apiResponse) => {

                    //念のためにカバーを消しておく
                    CommonWebRequest.GetLoadingPanel().Invisibul();

                    //課金結果をチェック
                    CheckPurchaseResult(productId, pluginResult, apiResult, apiResponse, false, false, true,
                        retry => {
                            // A retry re-enters OnTapUnlimitedTicket, so the limit check, the
                            // beginner-ticket checks and the caution popup all run again.
                            if (retry) { OnTapUnlimitedTicket(productId); return; }
                            isBuyUnlimitedTicketProcess = false;
                        }
                    );

                    if (PURCHASE_API_RESULT.NORMAL == apiResult)
                    {
                        this.mMonthTotalPayment += price;
                    }
                }
            )
        );
    }

    /// <summary>
    /// 復元処理タップ
    /// </summary>
    public void OnRestore()
    {
        // isYes is captured by the button and popup callbacks. Yes sets it before closing, and the
        // message popup's callback reads it, so a restore starts only after the Yes choice.
        bool isYes = false;

        MessagePopup.Format format = new MessagePopup.Format();

        format.SetButton(Message.Yes, () => {
            isYes = true;
            CommonPopupManager.ClosePopup();
        }, Message.No, () => {
            CommonPopupManager.ClosePopup();
        });

        CommonPopupManager.ShowSmallPopupMessage(Message.ShopRestoreMessage, () => {
            if (isYes)
            {
                StartCoroutine(OnRestoreTask());
            }
        }, format: format);
    }

    /// <summary>
    /// 復元処理タスク
    /// </summary>
    private IEnumerator OnRestoreTask()
    {
        //アラート表示で使われている変数
        bool isError = false;
        // isError becomes true if any plugin call returns a value other than -1. isRestore becomes
        // true once a successful call returns NORMAL or SUB_NORMAL.
        bool isRestore = false;

        // Android asks which subscription products are already purchased and replays each one; iOS
        // uses the platform restore. On other platforms both flags stay false, so the "restore
        // none" message is shown.
        if (Application.platform == RuntimePlatform.Android)
        {
            // 定期課金・定期課金（新）の商品IDリストを作成
            IList productIds = new List<string>();
            if (ShopDao.MSubscribeItemList != null)
            {
                foreach (Dictionary<string, object> subscribeItem in ShopDao.MSubscribeItemList)
                {
                    productIds.Add(subscribeItem["product_id"]);
                }
            }

            // 購入済み確認結果
            Dictionary<string, object> purchasedResult = new Dictionary<string, object>();

            // purchasedResult starts as an empty dictionary and is replaced only on plugin
            // success. If the check fails, the loop below runs zero times and the cover is only
            // shown and hidden.
            yield return StartCoroutine(
                VCPurchase.Instance.CheckPurchased(
                    productIds,
                    consume: true,
                    (pluginResult, purchased) => {

                        //成功!!!
                        if (-1 == pluginResult)
                        {
                            purchasedResult = purchased;
                        }
                    }
                )
            );
            
            // 商品が購入済みかどうかで分岐
            if (purchasedResult != null)
            {
                //カバーを出す
                CommonWebRequest.GetLoadingPanel().Visible();
                
                // Each purchased product is replayed one at a time. Every call is awaited and
                // followed by a 0.5 s pause before the next.
                foreach (KeyValuePair<string, object> pair in purchasedResult)
                {
                    //購入済みフラグが1の価格アイテムがあればリストア処理を行う
                    if (1 == Convert.ToInt32(pair.Value))
                    {
                        yield return StartCoroutine(
                            VCPurchase.Instance.StartPurchase(
                                pair.Key,
                                consume: true,
                                null,
                                (pluginResult, apiResult, apiResponse) => {
                                    //成功以外が帰ってきたらエラー扱い
                                    if (-1 != pluginResult)
                                    {
                                        isError = true;
                                    }

                                    //リストア処理の結果取得（何かしらのリストアを行っているかどうかのフラグ）
                                    if (!isRestore && (-1 == pluginResult))
                                    {
                                        // The !isRestore guard means the flag, once set, is never
                                        // reset by a later item.
                                        if (PURCHASE_API_RESULT.NORMAL == apiResult || PURCHASE_API_RESULT.SUB_NORMAL == apiResult)
                                        {
                                            isRestore = true;
                                        }
                                    }
                                }
                            )
                        );

                        yield return new WaitForSeconds(0.5f);
                    }
                }

                CommonWebRequest.GetLoadingPanel().Invisibul();
            }

        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            //iOSは長めの処理に見せるため、カバーを出しておく
            CommonWebRequest.GetLoadingPanel().Visible();

            yield return StartCoroutine(
                VCPurchase.Instance.StartRestore(
                    null,
                    (pluginResult, apiResult, apiResponse) => {
                        //成功以外が帰ってきたらエラー扱い
                        if (-1 != pluginResult)
                        {
                            isError = true;
                        }

                        if (-1 == pluginResult)
                        {
                            if (PURCHASE_API_RESULT.NORMAL == apiResult || PURCHASE_API_RESULT.SUB_NORMAL == apiResult)
                            {
                                isRestore = true;
                            }
                        }

                    }
                )
            );

            // The cover is hidden after the iOS restore call completes, whatever the result.
            CommonWebRequest.GetLoadingPanel().Invisibul();
        }

        //リストア後に定期課金の契約状態を取り直すために、ユーザー情報を取りにいく処理
        if (!isError)
        {
            if (isRestore)
            {
                // Both continued-month counters are read before and after the refresh. A change in
                // either one reports success; otherwise "none" is shown even though the restore
                // call succeeded.
                int beforeOld = UserDao.SubscriptionContinuedMonths;
                int beforeNew = UserDao.NewSubscriptionContinuedMonths;

                IDictionary<string, object> param = new Dictionary<string, object>
                {
                    { "country_code", DeviceInfo.Country }, // 国コード
                    { "language_code", DeviceInfo.Language }, // 言語コード
                    { "device_time", DeviceInfo.DeviceTime }, // 端末時間
                    { "connection_type", DeviceInfo.ConnectType }, // 通信タイプ
                    { "push_notification_setting_flag", (DeviceInfo.PushNotificationSettings ? 1 : 0).ToString() } // プッシュ通知設定状態
                };
                yield return StartCoroutine(CommonWebRequest.Api("/api/user_api.php", param));

                int afterOld = UserDao.SubscriptionContinuedMonths;
                int afterNew = UserDao.NewSubscriptionContinuedMonths;
                
                if(beforeOld != afterOld || beforeNew != afterNew)
                {
                    CommonPopupManager.ShowSmallPopupMessage(Message.ShopSubscribeRestoreSuccess, () => {
                        SetPopupHeaderPoint();
                    });
                }
                else
                {
                    CommonPopupManager.ShowSmallPopupMessage(Message.ShopSubscribeRestoreNone, () => {
                        SetPopupHeaderPoint();
                    });
                }
            }
            else
            {
                // A successful call without NORMAL or SUB_NORMAL reports "none" without refreshing
                // the header. When isError is set, no message is shown from here.
                CommonPopupManager.ShowSmallPopupMessage(Message.ShopSubscribeRestoreNone);
            }
        }
    }
    #endregion

    #region ヘルプ
    /// <summary>
    /// ヘルプ初心者の方へをタップ
    /// </summary>
    public void OnBeginnerHelp()
    {
        // An empty help URL opens nothing; otherwise the URL is shown in a WebViewPopup. The other
        // help taps below follow the same rule.
        if (0 >= ShopDao.MBeginerHelpUrl.Length) { return; }

        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup")).
            GetComponent<WebViewPopup>().SetUrl(ShopDao.MBeginerHelpUrl);
    }

    /// <summary>
    /// ヘルプ定期お得プランをタップ
    /// </summary>
    public void OnSubscribeHelp()
    {
        // Same length guard and web view popup, using the subscription help URL.
        if (0 >= ShopDao.MSubscribeHelpUrl.Length) { return; }

        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup")).
            GetComponent<WebViewPopup>().SetUrl(ShopDao.MSubscribeHelpUrl);
    }

    /// <summary>
    /// ヘルプ「お得プランとは？」をタップ
    /// </summary>
    public void OnHowToSubscribe()
    {
        // Same length guard and web view popup, using the subscription explanation URL.
        if (0 >= ShopDao.MHowToSubscribeUrl.Length) { return; }

        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup")).
            GetComponent<WebViewPopup>().SetUrl(ShopDao.MHowToSubscribeUrl);
    }

    /// <summary>
    /// ヘルプポイントをタップ
    /// </summary>
    public void OnPointHelp()
    {
        // Same length guard and web view popup, using the point help URL.
        if (0 >= ShopDao.MPointHelpUrl.Length) { return; }

        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup")).
            GetComponent<WebViewPopup>().SetUrl(ShopDao.MPointHelpUrl);
    }

    /// <summary>
    /// ヘルプハートをタップ
    /// </summary>
    public void OnHeartHelp()
    {
        // Same length guard and web view popup, using the heart help URL.
        if (0 >= ShopDao.MHeartHelpUrl.Length) { return; }

        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup")).
            GetComponent<WebViewPopup>().SetUrl(ShopDao.MHeartHelpUrl);
    }
    #endregion
}
