/*
 * Builds the subscription shop screen and gates it behind age verification. ShowPopup marks the
 * screen as open in SessionData, hides both panels and instantiates the container under the scroll
 * view. It then starts ShowTask, which waits for ShopDao, loads store prices into mProductMap in
 * batches and shows either the age check or the menu. Verification stores a monthly payment limit
 * that the confirm popup reads, and sets AGE_VERIFY_FLAG so later openings skip it.
 * SetSubscribeContainer fills the new-plan banner and wires its buy button to the selection popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/// <summary>
/// サブスク画面クラス
/// </summary>
public class ShopSubscriptionPopup : MonoBehaviour{
    /// <summary>
    /// ストアの情報
    /// </summary>
    private readonly Dictionary<string, object> mProductMap = new Dictionary<string, object>();

    /// <summary>
    /// 年齢認証
    /// </summary>
    private bool isShowAgeVerify = false;

    /// <summary>
    /// 年齢認証オブジェクト
    /// </summary>
    private Transform mAgeVerify;

    /// <summary>
    /// ショップメニューオブジェクト
    /// </summary>
    private Transform mShopMenu;

    private GameObject scroll;
    /// <summary>
    /// Created once per ShowPopup; SetSubscribeContainer finds every section by its child name
    /// under this object.
    /// </summary>
    private GameObject subscribeContainer;

    /// <summary>
    /// Set together with the session limit by the age buttons; in this class it only feeds the
    /// parent confirmation text.
    /// </summary>
    private int mMonthPaymentLimit;

    private const string SPRITE_NAME_SUBSCRIPTION_BACKGROUND = "shop_subscription_new_background";
    private const string SPRITE_NAME_SUBSCRIPTION_POINT = "shop_subscription_new_icon_point";
    private const string SPRITE_NAME_SUBSCRIPTION_HALF = "shop_subscription_new_icon_half";
    private const string SPRITE_NAME_SUBSCRIPTION_HEART = "shop_subscription_new_icon_heart";

    /// <summary>
    /// 画面の構築
    /// </summary>
    public void ShowPopup()
    {
        // The confirm popup's postSubscriptionPurchase reads this to decide how many popups to
        // close; OnDestroy sets it back to 0.
        SessionData.Set<int>(SessionDataKey.OPEN_SUBSCRIPTION_POPUP_FLAG, 1);

        mAgeVerify = transform.Find("AgeVerify");
        mShopMenu = transform.Find("ShopMenu");
        mAgeVerify.gameObject.SetActive(false);
        mShopMenu.gameObject.SetActive(false);

        scroll = transform.Find("ShopMenu/Scroll").gameObject;
        GameObject obj = Resources.Load<GameObject>("Prefabs/Popup/Shop/SubscribeContainer");
        // Parented under the scroll, then given unit scale and a fixed local position before being
        // anchored to it.
        subscribeContainer = Instantiate(obj, scroll.transform);
        subscribeContainer.transform.localScale = new Vector3(1, 1, 1);
        subscribeContainer.name = "SubscribeContainer";
        subscribeContainer.transform.localPosition = new Vector3(460, 270, 0);

        subscribeContainer.GetComponent<UIWidget>().SetAnchor(scroll);
        // Anchors to the scroll and updates them on start rather than every frame.
        subscribeContainer.GetComponent<UIWidget>().updateAnchors = UIRect.AnchorUpdate.OnStart;

        // Everything that needs ShopDao data or store prices runs inside this coroutine, after its
        // awaits.
        StartCoroutine(ShowTask());
    }

    /// <summary>
    /// 画面の構築
    /// </summary>
    private IEnumerator ShowTask() {

		//NativeTaskの完了を待つ
		yield return StartCoroutine(ShopDao.Using());

		//ストアの情報を取得
        yield return StartCoroutine(GetStoreInfo());

        // 年齢確認が必要
        if (!SessionData.Get<bool>(SessionDataKey.AGE_VERIFY_FLAG))
        {
	        // AGE_VERIFY_FLAG is kept in SessionData, so once verification is confirmed, later
	        // openings of this screen go straight to the menu.
	        ShowAgeVerify();
	    }
	    // 年齢確認済
	    else
	    {
	        ShowShopMenu();
	    }
	}

	/// <summary>
	/// ショップメニュー画面表示
	/// </summary>
	private void ShowShopMenu()
	{
		// フェード表示
		var widgetShopMenu = mShopMenu.GetComponent<UIWidget>();
		// Alpha starts at 0 and enabling the TweenAlpha fades the menu in; the container is filled
		// immediately after.
		var tweenShopMenu = mShopMenu.GetComponent<TweenAlpha>();
		widgetShopMenu.alpha = 0f;
        tweenShopMenu.enabled = true;
		mShopMenu.gameObject.SetActive(true);

        SetSubscribeContainer();
	}

    /// <summary>
    /// Safe to call again: section visibility is reset each time, and the HowTo and buy handlers
    /// are cleared before new ones are added.
    /// </summary>
    public void SetSubscribeContainer()
    {
        GameObject btnHowTo = null;
        GameObject btnGuide = null;
        GameObject newPlanBanner = null;
        GameObject memberInfo = null;
        GameObject oldPlanBanner = null;
        GameObject btnDescription = null;
        GameObject btnRestore = null;
        GameObject bottomButtons = null;

        // Sections of other layouts are hidden, leaving only the HowTo button and the new-plan
        // banner visible.
        subscribeContainer.transform.Find("0_Head").gameObject.SetActive(false);
        subscribeContainer.transform.Find("1_Info").gameObject.SetActive(false);
        subscribeContainer.transform.Find("1_MemberInfo").gameObject.SetActive(false);
        subscribeContainer.transform.Find("3_Restore").gameObject.SetActive(false);
        subscribeContainer.transform.Find("99_Buttons").gameObject.SetActive(false);

        btnHowTo = subscribeContainer.transform.Find("10_HowToButton").gameObject;
        btnGuide = subscribeContainer.transform.Find("20_GuideButton").gameObject;
        newPlanBanner = subscribeContainer.transform.Find("30_BuyNewPlan").gameObject;
        memberInfo = subscribeContainer.transform.Find("40_MemberInfo").gameObject;
        oldPlanBanner = subscribeContainer.transform.Find("50_BuyOldPlan").gameObject;
        btnDescription = subscribeContainer.transform.Find("60_DescriptionButton").gameObject;
        btnRestore = subscribeContainer.transform.Find("70_RestoreButton").gameObject;
        bottomButtons = subscribeContainer.transform.Find("99_BottomButtons").gameObject;

        btnHowTo.SetActive(true);
        btnGuide.SetActive(false);
        newPlanBanner.SetActive(true);
        oldPlanBanner.SetActive(false);
        memberInfo.SetActive(false);
        btnDescription.SetActive(false);
        btnRestore.SetActive(false);
        bottomButtons.SetActive(false);

        newPlanBanner.transform.Find("Texture").GetComponent<UISprite>().spriteName = SPRITE_NAME_SUBSCRIPTION_BACKGROUND;
        newPlanBanner.transform.Find("Texture/IconPoint").GetComponent<UISprite>().spriteName = SPRITE_NAME_SUBSCRIPTION_POINT;
        newPlanBanner.transform.Find("Texture/IconHalf").GetComponent<UISprite>().spriteName = SPRITE_NAME_SUBSCRIPTION_HALF;
        newPlanBanner.transform.Find("Texture/IconHeart").GetComponent<UISprite>().spriteName = SPRITE_NAME_SUBSCRIPTION_HEART;
        newPlanBanner.transform.Find("Texture/Label").GetComponent<UILabel>().text = Message.ShopSubscriptionSelectHead;
        newPlanBanner.transform.Find("Caution").GetComponent<UILabel>().text = Message.ShopSubscriptionNewPlanCaution;

        btnHowTo.transform.Find("Button/Label").GetComponent<UILabel>().text = Message.ShopHowToSubscrive;
        btnHowTo.transform.Find("Button").GetComponent<UIButton>().onClick.Clear();
        btnHowTo.transform.Find("Button").GetComponent<UIButton>().onClick.Add(new EventDelegate(this, "OnWhatSubscribe"));

        // サブスク選択情報
        foreach (Dictionary<string, object> item in ShopDao.MNewSubscriptionSelectInfo)
        {
            // Missing keys read as 0, so an entry without a type matches no branch below and
            // changes no label.
            int subscriptionSelectId = item.ContainsKey("subscription_select_id") ? Convert.ToInt32(item["subscription_select_id"]) : 0;
            int subscriptionSelectType = item.ContainsKey("type") ? Convert.ToInt32(item["type"]) : 0;

            int chargePoint = item.ContainsKey("charge_point") ? Convert.ToInt32(item["charge_point"]) : 0;
            int freePoint = item.ContainsKey("free_point") ? Convert.ToInt32(item["free_point"]) : 0;
            int bonusPoint = item.ContainsKey("bonus_point") ? Convert.ToInt32(item["bonus_point"]) : 0;

            int chargeHeart = item.ContainsKey("charge_heart") ? Convert.ToInt32(item["charge_heart"]) : 0;
            int freeHeart = item.ContainsKey("free_heart") ? Convert.ToInt32(item["free_heart"]) : 0;
            int bonusHeart = item.ContainsKey("bonus_heart") ? Convert.ToInt32(item["bonus_heart"]) : 0;

            string subscription = "";

            // Example: charge 1000, free 200 and bonus 100 points give a total of 1300 and a
            // subscription share of 300; type 1 shows 1300 as the item and 1000 and 300 in the
            // detail.
            int totalPoint = chargePoint + freePoint + bonusPoint;
            int totalHeart = chargeHeart + freeHeart + bonusHeart;
            int subscriptionPoint = freePoint + bonusPoint;
            int subscriptionHeart = freeHeart + bonusHeart;

            // Each type writes only its own icon labels, so when several entries share a type, the
            // last one wins.
            if (subscriptionSelectType == 1)
            {
                subscription = string.Format(Message.ShopSubscriptionSelectItemPoint, totalPoint);

                newPlanBanner.transform.Find("Texture/IconPoint/Item").GetComponent<UILabel>().text = subscription;
                newPlanBanner.transform.Find("Texture/IconPoint/Detail").GetComponent<UILabel>().text = string.Format(Message.ShopSubscriptionSelectItemPointDetail, chargePoint, subscriptionPoint);
            }
            else if (subscriptionSelectType == 2)
            {
                subscription = string.Format(Message.ShopSubscriptionSelectItemHalf, totalPoint, totalHeart);

                newPlanBanner.transform.Find("Texture/IconHalf/Item").GetComponent<UILabel>().text = subscription;
                newPlanBanner.transform.Find("Texture/IconHalf/Detail").GetComponent<UILabel>().text = string.Format(Message.ShopSubscriptionSelectItemHalfDetail, chargePoint, subscriptionPoint, chargeHeart, subscriptionHeart);
            }
            else if (subscriptionSelectType == 3)
            {
                subscription = string.Format(Message.ShopSubscriptionSelectItemHeart, totalHeart);

                newPlanBanner.transform.Find("Texture/IconHeart/Item").GetComponent<UILabel>().text = subscription;
                newPlanBanner.transform.Find("Texture/IconHeart/Detail").GetComponent<UILabel>().text = string.Format(Message.ShopSubscriptionSelectItemHeartDetail, chargeHeart, subscriptionHeart);
            }
        }

        // 商品設定
        foreach (Dictionary<string, object> item in ShopDao.MSubscribeItemList)
        {
            string productId = (string)item["product_id"];
            // A missing type counts as 1, which never matches the type 2 check below.
            int type = item.ContainsKey("type") ? Convert.ToInt32(item["type"]) : 1;
            // Relies on mProductMap, which GetStoreInfo fills before ShowTask reaches this method;
            // an unknown id yields the not-found text.
            string price = GetPrice(productId);

            // 1本
            if (type == 2)
            {
                newPlanBanner.transform.Find("BuyButton/Label").GetComponent<UILabel>().text = string.Format(Message.ShopCourseAdmissionNew, price);
                // Binds OnTapNewSubscribe by name with the product id, the whole select info list
                // and the price text, matching its three parameters in order.
                var buyButtonEventDelegate = new EventDelegate(this, "OnTapNewSubscribe");
                buyButtonEventDelegate.parameters[0].value = productId;
                buyButtonEventDelegate.parameters[1].value = ShopDao.MNewSubscriptionSelectInfo;
                buyButtonEventDelegate.parameters[2].value = price;
                newPlanBanner.transform.Find("BuyButton").GetComponent<UIButton>().onClick.Clear();
                newPlanBanner.transform.Find("BuyButton").GetComponent<UIButton>().onClick.Add(buyButtonEventDelegate);

                // Only the first type 2 product is wired; if none exists, the buy button keeps its
                // prefab label and handlers.
                break;
            }
        }

        subscribeContainer.SetActive(true);
        // Repositioning after activation lays out only the sections left visible above.
        subscribeContainer.GetComponent<UITable>().Reposition();

        // Spring motion is stopped and the scroll offset is zeroed before ResetPosition, so the
        // list starts from its top rather than an old offset.
        scroll.GetComponent<UIScrollView>().DisableSpring();
        scroll.transform.localPosition = new Vector3(scroll.transform.localPosition.x, 0, scroll.transform.localPosition.z);
        scroll.GetComponent<UIPanel>().clipOffset = Vector2.zero;
        scroll.GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// サブスク購入
    /// </summary>
    public void OnTapNewSubscribe(string productId, IList subscriptionSelectInfo, string priceText)
    {
        // Hands the product id, select info list and price text straight to the selection popup's
        // ShowPopup.
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopSubscriptionSelectPopup"), null)
        .GetComponent<ShopSubscriptionSelectPopup>().ShowPopup(productId, subscriptionSelectInfo, priceText);
    }

    /// <summary>
    /// ストアの情報を取得
    /// </summary>
    private IEnumerator GetStoreInfo()
    {
        //製品一覧
        List<string> itemList = new List<string>();
        // With no subscription list, no products are requested and every price lookup falls back
        // to ShopPriceNo.
        if (null != ShopDao.MSubscribeItemList)
        {
            foreach (Dictionary<string, object> item in ShopDao.MSubscribeItemList)
            {
                itemList.Add((string)item["product_id"]);
            }
        }

        //商品情報取得
        while (0 < itemList.Count)
        {
	        // Ids are requested in batches of at most 19 and removed from the list as they are
	        // sent; 45 ids go out as 19, 19 and 7.
	        IList allowlist = new List<string>(itemList.GetRange(0, Math.Min(19, itemList.Count)));
		    itemList.RemoveRange(0, allowlist.Count);
			// Each batch is awaited before the next. A batch whose pluginResult is not -1 adds
			// nothing, and its products later show the not-found price.
			yield return StartCoroutine(VCPurchase.Instance.GetProducts(allowlist, true, (pluginResult, products) =>
			{
	            //商品情報取得成功
	            if (-1 == pluginResult)
	            {
	                foreach (KeyValuePair<string, object> pr in products)
	                {
	                    // If the store returns the same id more than once, the first entry is
	                    // kept.
	                    if (!mProductMap.ContainsKey(pr.Key))
	                    {
	                        mProductMap.Add(pr.Key, pr.Value);
	                    }
	                }
	            }
			}));
        }
    }

    /// <summary>
    /// 価格取得
    /// </summary>
    private string GetPrice(string productId)
    {
        if (mProductMap != null)
        {
            if (mProductMap.ContainsKey(productId))
            {
                try
                {
                    // The casts fail when the entry is not a dictionary or its price is not a
                    // string, and the indexer throws when there is no price key; all three cases
                    // show ShopPriceExc.
                    return (string)((Dictionary<string, object>)mProductMap[productId])["price"];
                }
                catch (Exception)
                {
                    return Message.ShopPriceExc;
                }
            }
            else
            {
                // Ids absent from every store response, including those in failed batches, show
                // ShopPriceNo.
                return Message.ShopPriceNo;
            }
        }
        else
        {
            return Message.ShopPriceNo;
        }
    }

    /// <summary>
    /// 年齢認証表示
    /// </summary>
    private void ShowAgeVerify()
    {
        // Set before the automatic path too, because CloseAgeVerify exits at once while this is
        // false.
        isShowAgeVerify = true;
        // A stored birthday of exactly 8 digits is read as year, month and day, and the band is
        // chosen without asking; any other value shows the manual panel.
        if (UserDao.BirthDay != 0 && UserDao.BirthDay.ToString().Length == 8)
        {
            var tmpBirthDay = UserDao.BirthDay.ToString();
            var birthday = new DateTime(int.Parse(tmpBirthDay.Substring(0, 4)), int.Parse(tmpBirthDay.Substring(4, 2)), int.Parse(tmpBirthDay.Substring(6, 2)));
            var today = DateTime.Today;
            var age = today.Year - birthday.Year;
            // Subtracts one while this year's birthday is still ahead. Someone born 16 calendar
            // years ago but later in the year than today is 15, so they fall in band 1.
            age -= (birthday > today.AddYears(-age)) ? 1 : 0;
            // Under 16 maps to band 1, 16 to 19 maps to band 2, and 20 or over maps to band 3.
            if(age < 16)
            {
                OnAgeType1Button();
            }
            else if(age < 20)
            {
                OnAgeType2Button();
            }
            else
            {
                OnAgeType3Button();
            }
        }
        else
        {
            // フェード表示
            var widget = mAgeVerify.GetComponent<UIWidget>();
            var tween = mAgeVerify.GetComponent<TweenAlpha>();
            widget.alpha = 0f;
            tween.enabled = true;
            mAgeVerify.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 年齢認証ボタン1
    /// </summary>
    public void OnAgeType1Button()
    {
        // The monthly limit goes into SessionData, where the confirm popup reads it, and into the
        // field used for the parent message.
        SessionData.Set<int>(SessionDataKey.MONTH_PAYMENT_LIMIT, 5000);
        mMonthPaymentLimit = 5000;
        StartCoroutine(CloseAgeVerify(1));
    }

    /// <summary>
    /// 年齢認証ボタン2
    /// </summary>
    public void OnAgeType2Button()
    {
        SessionData.Set<int>(SessionDataKey.MONTH_PAYMENT_LIMIT, 20000);
        mMonthPaymentLimit = 20000;
        StartCoroutine(CloseAgeVerify(2));
    }

    /// <summary>
    /// 年齢認証ボタン3
    /// </summary>
    public void OnAgeType3Button()
    {
        // Band 3 stores the largest int as the limit, and CloseAgeVerify skips the parent
        // confirmation for it.
        SessionData.Set<int>(SessionDataKey.MONTH_PAYMENT_LIMIT, int.MaxValue);
        mMonthPaymentLimit = int.MaxValue;
        StartCoroutine(CloseAgeVerify(3));
    }

    /// <summary>
    /// 年齢認証を閉じる
    /// </summary>
    private IEnumerator CloseAgeVerify(int ageType)
    {
        // Runs only once per shown verification; a second button tap starts a coroutine that exits
        // here.
        if(!isShowAgeVerify)
        {
            yield break;
        }
        isShowAgeVerify = false;

        // 選択時のフェード非表示
        var tween = mAgeVerify.GetComponent<TweenAlpha>();
        // The verify panel's fade-out starts for every band.
        tween.PlayReverse();

        // 20歳未満の場合
        if(ageType != 3)
        {
	        // The wait loop below ends when isDone is set, either by the No button or by the
	        // message's own callback; Yes only sets isYes and closes the message.
	        bool isYes = false;
	        bool isDone = false;
	        var format = new MessagePopup.Format();
	        format.SetButton(Message.Yes, () => {
	                isYes = true;
		            CommonPopupManager.ClosePopup();
	        }, Message.No, () => {
	                isDone = true;
		            CommonPopupManager.ClosePopup();
	        });
            CommonPopupManager.ShowSmallPopupMessage(string.Format(Message.ShopParentConfirm, ShopDao.MMonthTotalPayment, mMonthPaymentLimit),
                () => isDone = true,
                20, format, false, false, "[0e1438]");

            // ポップアップの終了待ち
            while(!isDone)
            {
                yield return null;
            }

            // Yes records verification and swaps to the menu. No closes one more popup and leaves
            // AGE_VERIFY_FLAG unset, so the check returns on the next opening.
            if(isYes) {
				SessionData.Set<bool>(SessionDataKey.AGE_VERIFY_FLAG, true);
        		mAgeVerify.gameObject.SetActive(false);
				ShowShopMenu();
            }
		    else {
			    CommonPopupManager.ClosePopup();
		    }
        }

        // 20歳以上の場合
        else
        {
            // Band 3 records verification straight away, with no parent confirmation.
            SessionData.Set<bool>(SessionDataKey.AGE_VERIFY_FLAG, true);
            // 時間を待ってから、非表示にしないと、フェードアウトエフェクトが消える
            yield return new WaitForSeconds(tween.duration);
            mAgeVerify.gameObject.SetActive(false);
            ShowShopMenu();
        }

        yield break;
    }

    public void OnWhatSubscribe()
    {
        // An empty URL makes the HowTo button do nothing.
        if (ShopDao.MWhatSubscribeUrl.Length <= 0)
        {
            return;
        }

        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null)
                          .GetComponent<WebViewPopup>().SetUrl(ShopDao.MWhatSubscribeUrl);
	}

    /// <summary>
    /// 閉じるボタンで閉じる
    /// </summary>
    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }

    /// <summary>
    /// Clears the open flag whenever this screen is destroyed, so a later purchase made without it
    /// takes the shorter close path in postSubscriptionPurchase.
    /// </summary>
    private void OnDestroy()
    {
        SessionData.Set<int>(SessionDataKey.OPEN_SUBSCRIPTION_POPUP_FLAG, 0);
    }
}
