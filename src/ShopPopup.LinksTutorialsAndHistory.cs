/*
 * Drives the shop popup's secondary controls. It opens web pages and policy popups from URLs held
 * in ShopDao, and runs two first-time tutorials. It tells the user when a timed ticket has run
 * out, stores an age-based monthly payment limit, reports purchases to Adjust, and builds the
 * point, heart and unlimited-ticket purchase-history lists. Link handlers load a WebViewPopup or
 * PolicyPopup prefab through CommonPopupManager and hand it a URL or API path. Each tutorial keeps
 * its progress in a step field that the background-tap handler moves from 0 to 1 and then closes
 * on. Each history builder runs only while its isCreated flag is false and sets that flag at the
 * end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SolteDor;

public partial class ShopPopup : MonoBehaviour
{
    //
    // 取引法ボタンを押す。
    //
    public void OnTorihikiHou()
    {
        // 取引法URLが正しくない場合、
        if (ShopDao.MTorihikiHouUrl.Length <= 0)
            return;

        // WebViewポップアップを表示する。
        GameObject lWebViewPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>(
            "Prefabs/Popup/WebViewPopup"), null);

        // 取引法URLをセットする。
        lWebViewPopup.GetComponent<WebViewPopup> ().SetUrl (ShopDao.MTorihikiHouUrl);
    }

    //
    // 決済法ボタンを押す。
    //
    public void OnKessaiHou()
    {
        // 決済法URLが正しくない場合、
        if (ShopDao.MKessaiHouUrl.Length <= 0)
            return;

        // WEBPOPUPを表示する
        var lWebPopup = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);

        // URLを設定する
        lWebPopup.GetComponent<WebViewPopup>().SetUrl(ShopDao.MKessaiHouUrl);
    }

    /// <summary>
    /// Unlike the URL buttons, this passes a relative API path and an agreement title to
    /// PolicyPopup.ShowPopup instead of a full URL, and the path is a constant, so nothing is
    /// checked before opening.
    /// </summary>
    public void OnPolicyButton()
    {
        PolicyPopup obj = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/PolicyPopup"), null).GetComponent<PolicyPopup>();
        obj.ShowPopup ("/api/get_policy_api.php", Message.TitlePolicyAgree);
    }

    /// <summary>
    /// Same flow as the terms button, differing only in the API path and the title message.
    /// </summary>
    public void OnPrivacyPolicyButton()
    {
        PolicyPopup obj = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/PolicyPopup"), null).GetComponent<PolicyPopup>();
        obj.ShowPopup ("/api/get_privacy_policy_api.php", Message.TitlePrivacyPolicyAgree);
    }

    /// <summary>
    /// Opens the new-subscription notice page. An empty URL in ShopDao returns before any popup is
    /// created, so no blank web view appears.
    /// </summary>
    public void OnGuideSubscribe()
    {
        if (ShopDao.MNewSubscribeNoticeUrl.Length <= 0)
            return;

        var lWebPopup = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);

        lWebPopup.GetComponent<WebViewPopup>().SetUrl(ShopDao.MNewSubscribeNoticeUrl);
    }

    /// <summary>
    /// Same pattern as the other link buttons, using the what-is-subscription URL; an empty value
    /// does nothing.
    /// </summary>
    public void OnWhatSubscribe()
    {
        if (ShopDao.MWhatSubscribeUrl.Length <= 0)
            return;

        var lWebPopup = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);

        lWebPopup.GetComponent<WebViewPopup>().SetUrl(ShopDao.MWhatSubscribeUrl);
    }

    /// <summary>
    /// Same pattern, using the old subscription guide URL; an empty value does nothing.
    /// </summary>
    public void OnOldSubscribeGuide()
    {
        if (ShopDao.MOldSubscribeGuideUrl.Length <= 0)
            return;

        var lWebPopup = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);

        lWebPopup.GetComponent<WebViewPopup>().SetUrl(ShopDao.MOldSubscribeGuideUrl);
    }

    /// <summary>
    /// Same pattern, using the bonus item URL; an empty value does nothing.
    /// </summary>
    public void OnTapBonusItem()
    {
        if (ShopDao.MBonusItemUrl.Length <= 0)
            return;

        var lWebPopup = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);

        lWebPopup.GetComponent<WebViewPopup>().SetUrl(ShopDao.MBonusItemUrl);
    }

    //
    // 履歴タブを押す
    //
    public void OnHistoryTab()
    {   
        // タブ表示を変更する
        SetChangeTab(MAIN_TAB.HISTORY);

        // The history menu is built only on the first visit to this tab. The flag keeps later
        // switches back to the tab from calling ShowHistoryMenu again.
        if ( firstHisotryDisplay == false )
        {
            // フラグを変更する
            firstHisotryDisplay = true;

            // 履歴メニューを表示する
            ShowHistoryMenu();
        }

        // The shop list and its tab row are hidden before the history list and its tab row are
        // shown, so only one set is active at a time.
        mShopScroll.gameObject.SetActive(false);
        mShopTab.gameObject.SetActive(false);

        // 一覧を表示する
        mHistoryScroll.gameObject.SetActive(true);
        mHistoryTab.gameObject.SetActive(true);
    }

    //
    // 無制限チケット説明文を押す。
    //
    public void OnTapInfo(string url)
    {
        // The URL comes from the caller rather than ShopDao; an empty string returns without
        // opening anything.
        if (url.Length <= 0)
            return;

        var lWebPopup = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);

        lWebPopup.GetComponent<WebViewPopup>().SetUrl(url);
    }

    //
    // ?ボタンを押す。
    //
    public void OnHowToUnlimitedTicket()
    {
        // Opens the unlimited-ticket help page stored in ShopDao in the shared web view popup.
        var lWebPopup = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);

        lWebPopup.GetComponent<WebViewPopup>().SetUrl(ShopDao.MUnlimitedTicketHelpUrl);
    }

    /// <summary>
    /// Shows the shop detail prefab; nothing is passed to it after it is created.
    /// </summary>
    public void OnShopDetailButton()
    {
        CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopDetailPopup"), null);
    }

    /// <summary>
    /// Same behaviour as OnTapInfo: an empty URL is ignored, otherwise it opens in the web view
    /// popup.
    /// </summary>
    public void OnTapLoginBonusSetDetail(string url)
    {
        if (url.Length <= 0)
            return;

        var lWebPopup = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);

        lWebPopup.GetComponent<WebViewPopup>().SetUrl(url);
    }

    /// <summary>
    /// Shows the caption text in a small message popup with one OK button that only closes it; an
    /// empty message shows nothing.
    /// </summary>
    public void OnTapLoginBonusSetCaption(string message)
    {
        if (message.Length <= 0)
            return;

        var format = new MessagePopup.Format();
        format.SetButton(Message.OK, () => { CommonPopupManager.ClosePopup(); });
        // Every small message popup in this file uses the same size argument and colour tag
        // string; the two flags are true and false here, but false and false in the ticket popups
        // below.
        CommonPopupManager.ShowSmallPopupMessage(message, null, 20, format, true, false, "[0e1438]");
    }

    /// <summary>
    /// Shows a time-over notice for each of two tickets, the unlimited ticket and the beginner
    /// ticket, when its TicketUseStatus equals 2. The two blocks are not exclusive: when both
    /// statuses equal 2, both run in order, and each begins with ClosePopup before showing its own
    /// message.
    /// </summary>
    private void UnlimitedTicketFinishPopup()
    {
        // The null check comes first so that a missing ticket skips the block instead of reading
        // its status.
        if (UserDao.UnlimitedTicketInfo != null && UserDao.UnlimitedTicketInfo.TicketUseStatus == 2)
        {
            CommonPopupManager.ClosePopup();

            // The interval is shown as whole hours padded to two digits. For example, 3 becomes
            // "03:00:00" and 24 becomes "24:00:00"; D2 only pads, so 100 gives "100:00:00".
            string setHourTime = String.Format("{0:D2}:00:00", UserDao.UnlimitedTicketInfo.LimitTimeInterval);

            // Placeholder 0 of the shared time-over message receives the time string and
            // placeholder 1 the ticket name.
            String lMessage = String.Format(Message.UnlimitedTicketTimeOverNotScriptMessage, setHourTime, UserDao.UnlimitedTicketInfo.TicketName);

            MessagePopup.Format format = new MessagePopup.Format();
            // The first button reopens the shop on the unlimited-ticket tab, storing that tab in
            // session data before the new ShopPopup is shown. The second button closes this notice
            // and chains to the finish message.
            format.SetButton(Message.MoreRead, () =>
            {
                CommonPopupManager.ClosePopup();
                SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, TAB.UNLIMITED_TICKET);
                CommonPopupManager.ShowPopup(
                    Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopPopup"), null);
            }, Message.Finish, () =>
            {
                CommonPopupManager.ClosePopup();
                UnlimitedTicketFinishMessagePopup();
            });
            CommonPopupManager.ShowSmallPopupMessage(lMessage, null, 20, format, false, false, "[0e1438]");
        }

        // The beginner ticket gets the same time-over text but only an OK button, which also leads
        // on to the finish message.
        if (UserDao.UsedBeginnerTicketData != null && UserDao.UsedBeginnerTicketData.TicketUseStatus == 2)
        {
            CommonPopupManager.ClosePopup();

            string setHourTime = String.Format("{0:D2}:00:00", UserDao.UsedBeginnerTicketData.LimitTimeInterval);

            String lMessage = String.Format(Message.UnlimitedTicketTimeOverNotScriptMessage, setHourTime, UserDao.UsedBeginnerTicketData.TicketName);

            MessagePopup.Format format = new MessagePopup.Format();
            format.SetButton(Message.OK, () =>
            {
                CommonPopupManager.ClosePopup();
                UnlimitedTicketFinishMessagePopup();
            });
            CommonPopupManager.ShowSmallPopupMessage(lMessage, null, 20, format, false, false, "[0e1438]");
        }
    }

    /// <summary>
    /// Last step of the time-over chain, reached from either ticket's button. It shows the fixed
    /// finish message with an OK button that just closes it.
    /// </summary>
    private void UnlimitedTicketFinishMessagePopup()
    {
        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(Message.OK, () => { CommonPopupManager.ClosePopup(); });
        CommonPopupManager.ShowSmallPopupMessage(Message.UnlimitedTicketFinishMessage, null, 20, format, false, false, "[0e1438]");
    }

    /// <summary>
    /// Returns the store price string for a product id. A null map or an unknown id yields
    /// Message.ShopPriceNo. An entry that is not a string-keyed dictionary, lacks a price key or
    /// holds a non-string price throws inside the try, and that exception yields
    /// Message.ShopPriceExc.
    /// </summary>
    private string GetPrice(string productId)
    {
        if (mProductMap == null)
            return Message.ShopPriceNo;
        
        if (!mProductMap.ContainsKey(productId))
            return Message.ShopPriceNo;
        
        Dictionary<string, object> productInfo = mProductMap[productId] as Dictionary<string, object>;
        try{
            return (string)productInfo["price"];
        }catch(Exception){
            return Message.ShopPriceExc;
        }
    }
    
    /// <summary>
    /// Shows or hides the first-purchase tutorial from the stored display flag for
    /// PurchasePopupFirstTime. The sprite name depends on two choices: small popup adds "_small"
    /// and new subscriptions enabled adds "_new". For example, a small popup with new subscriptions
    /// on shows tutorial_img_small_new, and the full shop with them off shows tutorial_img.
    /// </summary>
    public void ShowTutorial()
    {
        bool lDisplayFlag = UserDao.GetDtoTutorialDisplay(TutorialType.PurchasePopupFirstTime, 0);

        GameObject lTutorialPanel = this.transform.Find("ShopMenu/TutorialPanel").gameObject;

        // In the small popup the tutorial panel is placed one depth above the shop scroll panel,
        // so it draws over the list.
        if ( shopPopupType == ShopPopupType.SHOP_SMALL_POPUP ) {
            lTutorialPanel.GetComponent<UIPanel>().depth = mShopScroll.GetComponent<UIPanel>().depth + 1;
        }

        // The mask starts hidden and is only shown after the first background tap in
        // OntapTutorialBackground.
        this.transform.Find("ShopMenu/TutorialMask").gameObject.SetActive(false);

        if (lDisplayFlag == true)
        {
            lTutorialPanel.SetActive(true);

            // UILocalize is turned off so that localization does not replace the sprite name
            // chosen below.
            lTutorialPanel.transform.Find("TutorialTexture/Texture").GetComponent<UILocalize>().enabled = false;

            if (MasterDao.FunctionDao.isEnableNewSubscription())
            {
                if (shopPopupType == ShopPopupType.SHOP_POPUP)
                {
                    lTutorialPanel.transform.Find("TutorialTexture/Texture").GetComponent<UISprite>().spriteName = "tutorial_img_new";
                    lTutorialPanel.transform.Find("TutorialTexture/Texture").GetComponent<UISprite>().spriteName = "tutorial_img_new";
                }
                else {
                    lTutorialPanel.transform.Find("TutorialTexture/Texture").GetComponent<UISprite>().spriteName = "tutorial_img_small_new";
                    lTutorialPanel.transform.Find("TutorialTexture/Texture").GetComponent<UISprite>().spriteName = "tutorial_img_small_new";
                }
            }
            else
            {
                if (shopPopupType == ShopPopupType.SHOP_POPUP)
                {
                    lTutorialPanel.transform.Find("TutorialTexture/Texture").GetComponent<UISprite>().spriteName = "tutorial_img";
                    lTutorialPanel.transform.Find("TutorialTexture/Texture").GetComponent<UISprite>().spriteName = "tutorial_img";
                }
                else
                {
                    lTutorialPanel.transform.Find("TutorialTexture/Texture").GetComponent<UISprite>().spriteName = "tutorial_img_small";
                    lTutorialPanel.transform.Find("TutorialTexture/Texture").GetComponent<UISprite>().spriteName = "tutorial_img_small";
                }
            }

            // The first step shows the image and hides the message label; the next background tap
            // swaps them.
            lTutorialPanel.transform.Find("TutorialTexture").gameObject.SetActive(true);
            lTutorialPanel.transform.Find("MessageLabel").gameObject.SetActive(false);
        }
        else
            lTutorialPanel.SetActive(false);
    }

    /// <summary>
    /// Starts the unlimited-ticket tutorial when its display flag for UnlimitedTicketFirstTime is
    /// set. The full mask is shown and the field mask hidden, and the first text shown is
    /// TutorialMessage17; otherwise the panel is simply hidden.
    /// </summary>
    public void ShowUnlimitedTicketTutorial()
    {
        bool lDisplayFlag = UserDao.GetDtoTutorialDisplay(TutorialType.UnlimitedTicketFirstTime, 0);

        GameObject panel = this.transform.Find("ShopMenu/UnlimitedTicketTutorialPanel").gameObject;

        if (lDisplayFlag == true)
        {
            panel.SetActive(true);
            this.transform.Find("ShopMenu/UnlimitedTicketTutorialMask").gameObject.SetActive(true);
            this.transform.Find("ShopMenu/UnlimitedTicketTutorialMask/AllMask").gameObject.SetActive(true);
            this.transform.Find("ShopMenu/UnlimitedTicketTutorialMask/FieldMask").gameObject.SetActive(false);
            // Sets the shop scroll panel's depth to 610 while this tutorial is shown.
            this.transform.Find("ShopMenu/ShopScroll").GetComponent<UIPanel>().depth = 610;
            panel.transform.Find("AboutMessageLabel").gameObject.SetActive(true);
            panel.transform.Find("AboutMessageLabel/Label").GetComponent<UILabel>().text = Message.TutorialMessage17;
        }
        else
        {
            panel.SetActive(false);
        }
    }

    /// <summary>
    /// Advances the first-purchase tutorial on each background tap. With tutorialStep at 0, it
    /// swaps the image for the TutorialMessage8 label, moves to step 1, starts
    /// TutorialUpdateDao.Using for PurchasePopupFirstTime and shows the mask. Any later tap hides
    /// both the panel and the mask.
    /// </summary>
    public void OntapTutorialBackground()
    {
        GameObject panel = this.transform.Find("ShopMenu/TutorialPanel").gameObject;

        // Reapplies the same small-popup depth rule as ShowTutorial on every tap.
        if ( shopPopupType == ShopPopupType.SHOP_SMALL_POPUP ) {
            panel.GetComponent<UIPanel>().depth = mShopScroll.GetComponent<UIPanel>().depth + 1;
        }

        if (tutorialStep == 0)
        {
            panel.transform.Find("TutorialTexture").gameObject.SetActive(false);
            panel.transform.Find("MessageLabel").gameObject.SetActive(true);
            panel.transform.Find("MessageLabel/Label").GetComponent<UILabel>().text = Message.TutorialMessage8;
            tutorialStep += 1;

            // The seen flag is sent on the first tap, not on close, so it is recorded even if the
            // second tap never comes.
            StartCoroutine(TutorialUpdateDao.Using(TutorialType.PurchasePopupFirstTime, true));

            this.transform.Find("ShopMenu/TutorialMask").gameObject.SetActive(true);
        }
        else
        {
            panel.SetActive(false);
            this.transform.Find("ShopMenu/TutorialMask").gameObject.SetActive(false);
        }
    }

    // OnTapUnlimitedTicketTutorialBackground
    public void OnTapUnlimitedTicketTutorialBackground()
    {
        // Every tap swaps the full mask for the field mask before the step is checked. The closing
        // tap therefore leaves FieldMask active under a parent mask that is then hidden.
        GameObject panel = this.transform.Find("ShopMenu/UnlimitedTicketTutorialPanel").gameObject;
        this.transform.Find("ShopMenu/UnlimitedTicketTutorialMask/AllMask").gameObject.SetActive(false);
        this.transform.Find("ShopMenu/UnlimitedTicketTutorialMask/FieldMask").gameObject.SetActive(true);

        // Step 0 replaces the about text with the details text TutorialMessage18 and starts the
        // seen-flag update for UnlimitedTicketFirstTime. Step 1 or higher hides the panel and the
        // whole tutorial mask.
        if (unlimitedTicketTutorialStep == 0)
        {
            panel.transform.Find("AboutMessageLabel").gameObject.SetActive(false);
            panel.transform.Find("DetailsMessageLabel").gameObject.SetActive(true);
            panel.transform.Find("DetailsMessageLabel/Label").GetComponent<UILabel>().text = Message.TutorialMessage18;
            unlimitedTicketTutorialStep += 1;

            StartCoroutine(TutorialUpdateDao.Using(TutorialType.UnlimitedTicketFirstTime, true));
        }
        else
        {
            panel.SetActive(false);
            this.transform.Find("ShopMenu/UnlimitedTicketTutorialMask").gameObject.SetActive(false);
        }
    }

    /// <param name="t">T.</param>
    /// <param name="x">The x coordinate.</param>
    /// <param name="y">The y coordinate.</param>
    private void SetPosition(Transform t, float x, float y)
    {
        // Transform.position returns a Vector3 value, so it is edited in a local and assigned
        // back. Z is kept as it was, and x and y are world-space coordinates, not local ones.
        Vector3 loc = t.position;
        loc.x = x;
        loc.y = y;
        t.position = loc;
    }

    /// <summary>
    /// Each age button stores its monthly payment cap both in session data and in
    /// mMonthPaymentLimit, then starts CloseAgeVerify with its type number: 1 stores 5000, 2 stores
    /// 20000 and 3 stores the largest int.
    /// </summary>
    public void OnAgeType1Button()
    {
        SessionData.Set(SessionDataKey.MONTH_PAYMENT_LIMIT, 5000);
        this.mMonthPaymentLimit = 5000;
        StartCoroutine(CloseAgeVerify(1));
    }

    public void OnAgeType2Button()
    {
        SessionData.Set(SessionDataKey.MONTH_PAYMENT_LIMIT, 20000);
        this.mMonthPaymentLimit = 20000;
        StartCoroutine(CloseAgeVerify(2));
    }

    public void OnAgeType3Button()
    {
        SessionData.Set(SessionDataKey.MONTH_PAYMENT_LIMIT, int.MaxValue);
        this.mMonthPaymentLimit = int.MaxValue;
        StartCoroutine(CloseAgeVerify(3));
    }

    /// <summary>
    /// Reports a finished purchase to Adjust. The product id is searched in the point, subscription
    /// and heart lists, and in the unlimited-ticket list only for the full shop popup. A later
    /// match overwrites the token and ad_price from an earlier one, so the last list holding the id
    /// supplies the values.
    /// </summary>
    private void sendAdResult(string productId)
    {
        string tokenValue = "";
        string adPrice = "";
        bool pointPurchase = false;
        bool subsPurchase = false;
        bool heartPurchase = false;
        bool ticketPurchase = false;

        foreach (Dictionary<string,object> item in ShopDao.MPointItemList){
            // Each entry must hold string values under product_id, token and ad_price; a missing
            // key or a non-string value throws here.
            if (productId.Equals((string)item["product_id"])){
                tokenValue = (string)item["token"];
                adPrice = (string)item["ad_price"];
                pointPurchase = true;
            }
        }
        foreach (Dictionary<string,object> item in ShopDao.MSubscribeItemList){
            if (productId.Equals((string)item["product_id"])){
                tokenValue = (string)item["token"];
                adPrice = (string)item["ad_price"];
                subsPurchase = true;
            }
        }
        foreach (Dictionary<string,object> item in ShopDao.MHeartItemList){
            if (productId.Equals((string)item["product_id"])){
                tokenValue = (string)item["token"];
                adPrice = (string)item["ad_price"];
                heartPurchase = true;
            }
        }
        if (shopPopupType == ShopPopupType.SHOP_POPUP){
            foreach (Dictionary<string,object> item in ShopDao.MUnlimitedTicketItemList){
                if (productId.Equals((string)item["product_id"])){
                    tokenValue = (string)item["token"];
                    adPrice = (string)item["ad_price"];
                    ticketPurchase = true;
                }
            }
        }
        // The first-purchase event fires whenever the FIRST_PURCHASED_FLAG check fails, for any
        // product type. The flag is then written, so later purchases skip this event.
        if (!SolteDor.VCPermanentData.HasKeyAndNullOrEmptyCheck("FIRST_PURCHASED_FLAG")){
            AdjustSettings.TrackEventFirstPurchase();
            SolteDor.VCPermanentData.SetData("FIRST_PURCHASED_FLAG", "purchased");
        }
        // Points, hearts and tickets send revenue only when both the token and the ad price are
        // non-empty. Subscriptions send no revenue here and log a purchase event only on the first
        // subscription, tracked by their own flag. If an id also matched another list with values,
        // the first branch is taken.
        if ((pointPurchase || heartPurchase || ticketPurchase) && tokenValue != "" && adPrice != ""){
            AdjustSettings.AdjustPurchaseSend(tokenValue, adPrice);
            AdjustSettings.TrackEventPurchase();
        }else{
            if (subsPurchase){
                if (!SolteDor.VCPermanentData.HasKeyAndNullOrEmptyCheck("FIRST_PURCHASED_SUBSCRIBE_FLAG")){
                    AdjustSettings.TrackEventFirstPurchaseSubscribe();
                    SolteDor.VCPermanentData.SetData("FIRST_PURCHASED_SUBSCRIBE_FLAG", "purchased");
                    AdjustSettings.TrackEventPurchase();
                }
            }
        }
    }

    /// <summary>
    /// Each history sub-tab button starts ChangeHistoryTab with its own tab value.
    /// </summary>
    public void OnHistoryButton()
    {
        StartCoroutine(ChangeHistoryTab(TAB.HISTORY));
    }

    /// <summary>
    /// Reveals every row of the point history list that CreateHistoryContainer built, removing the
    /// nine-row limit.
    /// </summary>
    public void OnMoreButton()
    {
        Transform pointHistory = this.mPointHistoryContainer.transform.Find("Grid");

        UIGrid grid = pointHistory.GetComponent<UIGrid>();
        GameObject more = pointHistory.Find("More/MoreButton").gameObject;
        GameObject label = pointHistory.Find("Label").gameObject;

        // UIGrid.GetChildList leaves out inactive children while hideInactive is true, so it is
        // cleared first to include the hidden rows, then restored.
        grid.hideInactive = false;
        foreach (Transform item in grid.GetChildList())
        {
            item.gameObject.SetActive(true);
        }
        grid.hideInactive = true;

        // With all rows shown, the More button and the empty-history label are hidden.
        more.SetActive(false);
        label.SetActive(false);

        // Reposition runs after the rows are active, so the full list is laid out again.
        pointHistory.GetComponent<UIGrid>().Reposition();
    }

    public void OnHeartHistoryButton()
    {
        StartCoroutine(ChangeHistoryTab(TAB.HEART_HISTORY));
    }

    /// <summary>
    /// Same as OnMoreButton, for the heart history grid.
    /// </summary>
    public void OnHeartMoreButton()
    {
        Transform heartHistory = this.mHeartHistoryContainer.transform.Find("Grid");

        UIGrid grid = heartHistory.GetComponent<UIGrid>();
        GameObject more = heartHistory.Find("More/MoreButton").gameObject;
        GameObject label = heartHistory.Find("Label").gameObject;

        grid.hideInactive = false;
        foreach (Transform item in grid.GetChildList())
        {
            item.gameObject.SetActive(true);
        }
        grid.hideInactive = true;

        more.SetActive(false);
        label.SetActive(false);

        heartHistory.GetComponent<UIGrid>().Reposition();
    }

    public void OnUnlimitedTicketHistoryButton()
    {
        StartCoroutine(ChangeHistoryTab(TAB.UNLIMITED_HISTORY));
    }

    /// <summary>
    /// Same as OnMoreButton, for the unlimited-ticket history grid.
    /// </summary>
    public void OnUnlimitedTicketMoreButton()
    {
        Transform unlimitedTicketHistory = this.mUnlimitedTicketHistoryContainer.transform.Find("Grid");

        UIGrid grid = unlimitedTicketHistory.GetComponent<UIGrid>();
        GameObject more = unlimitedTicketHistory.Find("More/MoreButton").gameObject;
        GameObject label = unlimitedTicketHistory.Find("Label").gameObject;

        grid.hideInactive = false;
        foreach (Transform item in grid.GetChildList())
        {
            item.gameObject.SetActive(true);
        }
        grid.hideInactive = true;

        more.SetActive(false);
        label.SetActive(false);

        unlimitedTicketHistory.GetComponent<UIGrid>().Reposition();
    }

    public void OnSubscribeHistoryButton()
    {
        StartCoroutine(ChangeHistoryTab(TAB.SUBSCRIBE_HISTORY));
    }

    /// <summary>
    /// Same as OnMoreButton, for the subscription history grid.
    /// </summary>
    public void OnSubscribeMoreButton()
    {
        Transform subscribeHistory = this.mSubscribeHistoryContainer.transform.Find("Grid");

        UIGrid grid = subscribeHistory.GetComponent<UIGrid>();
        GameObject more = subscribeHistory.Find("More/MoreButton").gameObject;
        GameObject label = subscribeHistory.Find("Label").gameObject;

        grid.hideInactive = false;
        foreach (Transform item in grid.GetChildList())
        {
            item.gameObject.SetActive(true);
        }
        grid.hideInactive = true;

        more.SetActive(false);
        label.SetActive(false);

        subscribeHistory.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Builds the point history list. It destroys any earlier Grid, clones GridBase into a new
    /// Grid, and clones one row from ItemBase per history entry. The template row is then moved out
    /// of the grid and hidden. Rows at index 0 to 8 start visible, and More appears only when there
    /// are more than nine entries.
    /// </summary>
    private void CreateHistoryContainer()
    {
        if (!this.isCreatedHistory)
        {
            if (this.mPointHistoryContainer.transform.Find("Grid") != null)
            {
                // GameObject.Destroy takes effect at the end of the frame, so the old Grid is
                // still a child while the new one is set up.
                GameObject.Destroy(this.mPointHistoryContainer.transform.Find("Grid").gameObject);
            }

            Transform gridBase = this.mPointHistoryContainer.transform.Find("GridBase");
            // GridBase is activated only for the copy so the clone starts active; the template is
            // hidden again right after.
            gridBase.gameObject.SetActive(true);
            Transform grid = GameObject.Instantiate(gridBase);
            grid.parent = this.mPointHistoryContainer.transform;
            gridBase.gameObject.SetActive(false);

            grid.localScale = new Vector3(1, 1, 1);
            grid.localPosition = new Vector3(230, -20, 0);
            grid.name = "Grid";

            GameObject item = grid.Find("ItemBase").gameObject;
            GameObject more = grid.Find("More/MoreButton").gameObject;
            Transform label = grid.Find("Label");

            int i = 0;
            foreach (var dto in PointHistoryDao.PointHistoryList)
            {
                GameObject o = (GameObject)GameObject.Instantiate(item, grid);
                // Row names are the index padded to five digits, so name order matches list order.
                // For example, 0 becomes "00000" and 12 becomes "00012".
                o.name = i.ToString("00000");

                o.transform.Find("DateLabel").GetComponent<UILabel>().text = dto.Date;
                String lName = dto.Name;
                o.transform.Find("ReasonLabel").GetComponent<UILabel>().text = lName;
                // Type 0 uses ShopPlusPoint and type 1 uses ShopMinusPoint; other types keep the
                // template's text. For type 0, a Data of 0 shows only FreePoint, otherwise
                // ChargePoint plus FreePoint, so 100 charged and 20 free shows 120.
                if(dto.Type == 0)
                {
                    if (dto.Data == 0)
                    {
                        o.transform.Find("PointLabel").GetComponent<UILabel>().text = string.Format(Message.ShopPlusPoint, dto.FreePoint.ToString());
                    }
                    else
                    {
                        o.transform.Find("PointLabel").GetComponent<UILabel>().text = string.Format(Message.ShopPlusPoint, (dto.ChargePoint + dto.FreePoint).ToString());
                    }
                }
                else if(dto.Type == 1)
                {
                     o.transform.Find("PointLabel").GetComponent<UILabel>().text = string.Format(Message.ShopMinusPoint, (dto.ChargePoint + dto.FreePoint).ToString());
                }

                // Rows from the tenth one on (index 9 and up) start hidden until More is tapped.
                if (i >= 9)
                {
                    o.SetActive(false);
                }

                ++i;
            }
            // The template row is reparented to this popup and hidden, so it is no longer a grid
            // child and neither the layout nor the More handler picks it up.
            item.transform.parent = base.transform;
            item.SetActive(false);

            grid.GetComponent<UIGrid>().Reposition();

            // An empty list shows the NoHistory text in the label in place of rows.
            if (PointHistoryDao.PointHistoryList.Count > 0)
            {
                label.gameObject.SetActive(false);
            }
            else
            {
                label.GetComponent<UILabel>().text = Message.NoHistory;
                label.gameObject.SetActive(true);
                Vector3 loc = label.position;
            }

            // More is shown only for more than nine entries, matching the nine rows that start
            // visible.
            if (PointHistoryDao.PointHistoryList.Count <= 9)
            {
                more.SetActive(false);
                Vector3 loc = grid.GetChild(0).position;		
            }
            else
            {
                more.SetActive(true);
                Vector3 loc = more.transform.position;		
            }

            this.isCreatedHistory = true;
        }
    }

    /// <summary>
    /// Same construction as CreateHistoryContainer, for heart history. Both types add ChargeHeart
    /// and FreeHeart, so 3 and 2 show as 5, with the plus message for type 0 and the minus message
    /// for type 1.
    /// </summary>
    private void CreateHeartHistoryContainer()
    {
        if (!this.isCreatedHeartHistory)
        {
            if (this.mHeartHistoryContainer.transform.Find("Grid") != null)
            {
                GameObject.Destroy(this.mHeartHistoryContainer.transform.Find("Grid").gameObject);
            }

            Transform gridBase = this.mHeartHistoryContainer.transform.Find("GridBase");
            gridBase.gameObject.SetActive(true);
            Transform grid = GameObject.Instantiate(gridBase);
            grid.parent = this.mHeartHistoryContainer.transform;
            gridBase.gameObject.SetActive(false);

            grid.localScale = new Vector3(1, 1, 1);
            grid.localPosition = new Vector3(230, -20, 0);
            grid.name = "Grid";

            GameObject item = grid.Find("ItemBase").gameObject;
            GameObject more = grid.Find("More/MoreButton").gameObject;
            Transform label = grid.Find("Label");

            int i = 0;
            foreach (var dto in HeartHistoryDao.HeartHistoryList)
            {
                GameObject o = (GameObject)GameObject.Instantiate(item, grid);
                o.name = i.ToString("00000");

                o.transform.Find("DateLabel").GetComponent<UILabel>().text = dto.Date;
                String lName = dto.Name;
                o.transform.Find("ReasonLabel").GetComponent<UILabel>().text = lName;
                if (dto.Type == 0)
                {
                    o.transform.Find("HeartLabel").GetComponent<UILabel>().text = string.Format(Message.ShopPlusHeart, (dto.ChargeHeart + dto.FreeHeart).ToString());
                }
                else if (dto.Type == 1)
                {
                    o.transform.Find("HeartLabel").GetComponent<UILabel>().text = string.Format(Message.ShopMinusHeart, (dto.ChargeHeart + dto.FreeHeart).ToString());
                }

                if (i >= 9)
                {
                    o.SetActive(false);
                }

                ++i;
            }
            item.transform.parent = base.transform;
            item.SetActive(false);

            grid.GetComponent<UIGrid>().Reposition();

            if (HeartHistoryDao.HeartHistoryList.Count > 0)
            {
                label.gameObject.SetActive(false);
            }
            else
            {
                label.GetComponent<UILabel>().text = Message.NoHistory;
                label.gameObject.SetActive(true);
                Vector3 loc = label.position;
            }

            if (HeartHistoryDao.HeartHistoryList.Count <= 9)
            {
                more.SetActive(false);
                Vector3 loc = grid.GetChild(0).position;
            }
            else
            {
                more.SetActive(true);
                Vector3 loc = more.transform.position;
            }

            this.isCreatedHeartHistory = true;
        }
    }

    /// <summary>
    /// Same construction, for unlimited-ticket history. Buy and BonusCredit rows fill the date,
    /// name and time the same way; rows of any other type keep the template's text.
    /// </summary>
    private void CreateUnlimitedTicketHistoryContainer()
    {
        if (!this.isCreatedUnlimitedTicketHistory)
        {
            if (this.mUnlimitedTicketHistoryContainer.transform.Find("Grid") != null)
            {
                GameObject.Destroy(this.mUnlimitedTicketHistoryContainer.transform.Find("Grid").gameObject);
            }

            Transform gridBase = this.mUnlimitedTicketHistoryContainer.transform.Find("GridBase");
            gridBase.gameObject.SetActive(true);
            Transform grid = GameObject.Instantiate(gridBase);
            grid.parent = this.mUnlimitedTicketHistoryContainer.transform;
            gridBase.gameObject.SetActive(false);

            grid.localScale = new Vector3(1, 1, 1);
            grid.localPosition = new Vector3(230, -20, 0);
            grid.name = "Grid";

            GameObject item = grid.Find("ItemBase").gameObject;
            GameObject more = grid.Find("More/MoreButton").gameObject;
            Transform label = grid.Find("Label");

            int i = 0;
            foreach (var dto in UnlimitedTicketHistoryDao.UnlimitedTicketHistoryList)
            {
                GameObject o = (GameObject)GameObject.Instantiate(item, grid);
                o.name = i.ToString("00000");


                switch(dto.Type)
                {
                    case (int)UnlimitedTicketHistoryType.Buy:
                        o.transform.Find("DateLabel").GetComponent<UILabel>().text = dto.UseDate;
                        o.transform.Find("NameLabel").GetComponent<UILabel>().text = dto.Name;
                        // LimitTime is shown as whole hours padded to two digits followed by
                        // ":00", so 5 becomes "05:00" and 12 becomes "12:00".
                        o.transform.Find("TimeLabel").GetComponent<UILabel>().text = String.Format( "{0:D2}:00", dto.LimitTime);

                        break;
                    case (int)UnlimitedTicketHistoryType.BonusCredit:
                        o.transform.Find("DateLabel").GetComponent<UILabel>().text = dto.UseDate;
                        o.transform.Find("NameLabel").GetComponent<UILabel>().text = dto.Name;
                        o.transform.Find("TimeLabel").GetComponent<UILabel>().text = String.Format( "{0:D2}:00", dto.LimitTime); 
                        break;
                }
                
                // As in the other lists, only the first nine rows start visible.
                if (i >= 9)
                {
                    o.SetActive(false);
                }

                ++i;
            }
            item.transform.parent = base.transform;
            item.SetActive(false);

            grid.GetComponent<UIGrid>().Reposition(); 

            if (UnlimitedTicketHistoryDao.UnlimitedTicketHistoryList.Count > 0)
            {
                label.gameObject.SetActive(false);
            }
            else
            {
                label.GetComponent<UILabel>().text = Message.NoHistory;
                label.gameObject.SetActive(true);
                Vector3 loc = label.position;
            }

            if (UnlimitedTicketHistoryDao.UnlimitedTicketHistoryList.Count <= 9)
            {
                more.SetActive(false);
                Vector3 loc = grid.GetChild(0).position;		
            }
            else
            {
                more.SetActive(true);
                Vector3 loc = more.transform.position;		
            }

            this.isCreatedUnlimitedTicketHistory = true;
        }
    }
}
