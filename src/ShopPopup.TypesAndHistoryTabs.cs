/*
 * Declares the shop popup's type and tab enums and runs the history side of the popup, plus a few
 * shop helpers. ShowHistoryTask binds the tab click handlers and loads the point, heart, unlimited
 * ticket and subscription histories in turn. If NOW_TAB is the history main tab, it then calls
 * ShowHistoryMenu. That method reads the saved tab from SessionData and starts ChangeHistoryTab,
 * which reloads one list, rebuilds its container and swaps containers with tweens. isChanging
 * blocks overlapping switches, and isHistoryFirst makes the first switch snap into place instead
 * of animating. The file also builds the expiry label for free points and hearts, resizes the
 * subscription info item once, and raises a ticket flag when destroyed in the vote home scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class ShopPopup : MonoBehaviour
{
    /// <summary>
    /// The aliases all hold value 0, the same as SHOP_POPUP, so they compare equal to it and to
    /// each other; only SHOP_SMALL_POPUP differs, at 1. For value 0, ToString may return any of the
    /// names that share it.
    /// </summary>
    public enum ShopPopupType
    {
        SHOP_POPUP,
        SHOP_SMALL_POPUP,
        // The full-size shop (four tabs, history, tickets) is tested under these names too.
        SubscriptionReg = SHOP_POPUP,
        MAIN = SHOP_POPUP,
        SHOP_TAB_POPUP = SHOP_POPUP,
        SHOP = SHOP_POPUP
    }

    /// <summary>
    /// Values run from 0 to 7; SessionData stores one under SHOP_POPUP_TAB. ShowHistoryMenu accepts
    /// only the four *_HISTORY values and maps any other value, such as the POINT that OnShopTab
    /// stores, to HISTORY.
    /// </summary>
    public enum TAB
    {
        SUBSCRIBE,
        POINT,
        HEART,
        UNLIMITED_TICKET,
        SUBSCRIBE_HISTORY,
        HISTORY,
        HEART_HISTORY,
        UNLIMITED_HISTORY
    }

    private Dictionary<string, object> mProductMap = new Dictionary<string, object>();
    private string newPlanProductId = "";
    private bool isShopFirst = true;
    private Dictionary<string, Dictionary<string, object>> mSaleItemMap = new Dictionary<string, Dictionary<string, object>>();
    private Dictionary<string, bool> isLimitedItemCount = new Dictionary<string, bool>();
    private Dictionary<string, Dictionary<string, object>> uLimitedItemList = new Dictionary<string, Dictionary<string, object>>();
    private Dictionary<string, Dictionary<string, object>> uLimitedItemPointList = new Dictionary<string, Dictionary<string, object>>();
    private Dictionary<string, Dictionary<string, object>> uLimitedItemHeartList = new Dictionary<string, Dictionary<string, object>>();

    /// <summary>
    /// Target positions for mHistoryTabBar, one per history tab, from left to right: subscribe at x
    /// -164, point at -60, heart at 60 and unlimited ticket at 164, all at y -25.
    /// </summary>
    private Vector3 mTabTweenPositionSubscribeHistory = new Vector3(-164, -25, 0);
    private Vector3 mTabTweenPositionHistory = new Vector3(-60, -25, 0);
    private Vector3 mTabTweenPositionHeartHistory = new Vector3(60, -25, 0);
    private Vector3 mTabTweenPositionUnlimitedTicketHistory = new Vector3(164, -25, 0);

    /// <summary>
    /// Stays true until the first ChangeHistoryTab finishes. While true, the tab bar snaps into
    /// place, no old container is faded out, and choosing the current tab again is still allowed.
    /// </summary>
    private bool isHistoryFirst = true;

    /// <summary>
    /// ShowHistoryTask compares these as ints against NOW_TAB: SHOP is 0 and HISTORY is 1.
    /// </summary>
    public enum MAIN_TAB
    {
        SHOP,
        HISTORY
    }

    public enum SubscribeItemType
    {
        OLD = 1, //旧プラン
        NEW = 2  //新プラン
    }

    /// <summary>
    /// Runs only while isCreatedSubscribeHistory is false, and ChangeHistoryTab clears that flag
    /// first, so each visit rebuilds the list. It clones the hidden GridBase into a new "Grid",
    /// adds one row per SubscribeHistoryDao entry, and then sets the empty label and the More
    /// button from the entry count.
    /// </summary>
    private void CreateSubscribeHistoryContainer()
    {
        if (!isCreatedSubscribeHistory)
        {
            //Gridがある場合は破棄して作り直す
            if (mSubscribeHistoryContainer.transform.Find("Grid") != null)
            {
                // Destroy takes effect at the end of the frame, so the rest of the method uses the
                // local clone and does not look it up by the name "Grid".
                Destroy(mSubscribeHistoryContainer.transform.Find("Grid").gameObject);
            }

            //Gridゲームオブジェクト作成
            var gridBase = mSubscribeHistoryContainer.transform.Find("GridBase");
            // GridBase is turned on before Instantiate so the clone starts active, then turned off
            // again so the template itself stays hidden.
            gridBase.gameObject.SetActive(true);
            var gridGameObject = Instantiate(gridBase);
            gridGameObject.parent = mSubscribeHistoryContainer.transform;
            gridBase.gameObject.SetActive(false);

            //サイズと座標を設定
            gridGameObject.localScale = new Vector3(1, 1, 1);
            gridGameObject.localPosition = new Vector3(230, -20, 0);
            gridGameObject.name = "Grid";

            var itemPrefab = gridGameObject.Find("ItemBase").gameObject;
            var moreButton = gridGameObject.Find("More/MoreButton").gameObject;

            var noHistoryLabel = gridGameObject.Find("Label");

            var i = 0;
            foreach (var dto in SubscribeHistoryDao.SubscribeHistoryList)
            {
                var child = Instantiate(itemPrefab, gridGameObject);
                // The row name is the index padded to five digits, for example 0 gives "00000" and
                // 12 gives "00012", so name order matches list order.
                child.name = i.ToString("00000");
                child.transform.Find("DateLabel").GetComponent<UILabel>().text = dto.Date;

                var reason = dto.PlanName;
                child.transform.Find("ReasonLabel").GetComponent<UILabel>().text = reason;

                // PointLabel is reused here to show the entry's Name.
                child.transform.Find("PointLabel").GetComponent<UILabel>().text = dto.Name;

                // Rows from index 9 onward are created inactive. For example, with 12 entries,
                // rows 0 to 8 show and rows 9 to 11 stay hidden.
                if (i >= 9)
                {
                    child.SetActive(false);
                }

                i++;
            }

            // The ItemBase row template sits inside the clone, so it is moved under the popup and
            // hidden to keep it from being laid out as a row.
            itemPrefab.transform.parent = transform;
            itemPrefab.SetActive(false);

            gridGameObject.GetComponent<UIGrid>().Reposition();

            if (SubscribeHistoryDao.SubscribeHistoryList.Count > 0)
            {
                noHistoryLabel.gameObject.SetActive(false);
            }
            else
            {
                //履歴がない場合はテキスト表示
                noHistoryLabel.GetComponent<UILabel>().text = Message.NoHistory;
                noHistoryLabel.gameObject.SetActive(true);
            }

            // The More button shows only when there are more than nine entries, that is 10 or
            // more.
            var viewCount = 9f;
            if (viewCount < SubscribeHistoryDao.SubscribeHistoryList.Count)
            {
                moreButton.SetActive(true);
            }
            else
            {
                moreButton.SetActive(false);
            }

            isCreatedSubscribeHistory = true;
        }
    }

    /// <summary>
    /// Handlers are bound by method name string, so renaming OnHistoryButton or the other targets
    /// breaks the binding without a compile error. The point history tab calls OnHistoryButton.
    /// </summary>
    private void SetHistoryTabEvent()
    {
        //履歴ボタンのタップイベント登録
        var bonusHistoryTabEventDelegate = new EventDelegate(this, "OnHistoryButton");
        mPointHistoryTabEvent.onClick.Add(bonusHistoryTabEventDelegate);

        //履歴ボタンのタップイベント登録
        var heartHistoryTabEventDelegate = new EventDelegate(this, "OnHeartHistoryButton");
        mHeartHistoryTabEvent.onClick.Add(heartHistoryTabEventDelegate);

        //プレミア履歴ボタンのタップイベント登録
        var subscribeHistoryTabEventDelegate = new EventDelegate(this, "OnSubscribeHistoryButton");
        mSubscribeHistoryTabEvent.onClick.Add(subscribeHistoryTabEventDelegate);

        //ドッカンチケット履歴ボタンのタップイベント登録
        var unlimitedTicketHistoryTabEventDelegate = new EventDelegate(this, "OnUnlimitedTicketHistoryButton");
        mUnlimitedTicketHistoryTabEvent.onClick.Add(unlimitedTicketHistoryTabEventDelegate);
    }

    /// <summary>
    /// Binds the ShopTab child of changeShopHistoryTab to OnShopTab, which is also bound by name.
    /// </summary>
    private void SetChangeToShopTabEvent()
    {
        var trigger = changeShopHistoryTab.Find("ShopTab").GetComponent<UIEventTrigger>();
        var eventDelegate = new EventDelegate(this, "OnShopTab");
        trigger.onClick.Add(eventDelegate);
    }

    /// <summary>
    /// Each fetch waits for the one before it to finish, so all four histories are loaded before
    /// the menu opens. For any NOW_TAB value other than HISTORY, the coroutine only binds events
    /// and loads the data.
    /// </summary>
    private IEnumerator ShowHistoryTask()
    {
        SetHistoryTabEvent();
        SetChangeToShopTabEvent();

        //リスト部分を更新
        yield return StartCoroutine(GetPointList());
        yield return StartCoroutine(GetHeartList());
        yield return StartCoroutine(GetUnlimitedTicketList());
        yield return StartCoroutine(GetSubscribeList());

        if(NOW_TAB != (int)MAIN_TAB.SHOP)
        {
            if(NOW_TAB == (int)MAIN_TAB.HISTORY)
            {
                mCloseButton.gameObject.SetActive(true);
                ShowHistoryMenu();
            }
        }
    }

    /// <summary>
    /// Makes mShopMenu active with its TweenAlpha turned on, then places the tab bar at the saved
    /// tab before ChangeHistoryTab runs.
    /// </summary>
    private void ShowHistoryMenu()
    {
        var uiWidget = mShopMenu.GetComponent<UIWidget>();
        mShopMenu.GetComponent<TweenAlpha>().enabled = true;
        mShopMenu.gameObject.SetActive(true);

        //プレミア履歴、神引き履歴、ポイント履歴ボタンのタブを表示
        var nowTab = SessionData.Get<TAB>(SessionDataKey.SHOP_POPUP_TAB, TAB.HISTORY);
        if (nowTab == TAB.HISTORY)
        {
            mHistoryTabBar.localPosition = mTabTweenPositionHistory;
        }
        else if (nowTab == TAB.HEART_HISTORY)
        {
            mHistoryTabBar.localPosition = mTabTweenPositionHeartHistory;
        }
        else if (nowTab == TAB.UNLIMITED_HISTORY)
        {
            mHistoryTabBar.localPosition = mTabTweenPositionUnlimitedTicketHistory;
        }
        else if (nowTab == TAB.SUBSCRIBE_HISTORY)
        {
            mHistoryTabBar.localPosition = mTabTweenPositionSubscribeHistory;
        }
        else
        {
            nowTab = TAB.HISTORY;
            mHistoryTabBar.localPosition = mTabTweenPositionHistory;
        }

        StartCoroutine(ChangeHistoryTab(nowTab));
    }

    /// <summary>
    /// nextTab must be one of the four history tabs, because each branch sets the container that is
    /// used below. A call made while another switch is running is dropped, not queued.
    /// </summary>
    private IEnumerator ChangeHistoryTab(TAB nextTab)
    {
        if(isChanging)
        {
            yield break;
        }

        //初めてじゃなくて、現在と同じタブ移動はなにもしない
        if(!isHistoryFirst && mNowHistoryTab == nextTab)
        {
            yield break;
        }

        isChanging = true;

        GameObject nextContainer = null;
        Vector3 nextTabPosition = Vector3.zero;

        if(nextTab == TAB.HISTORY)
        {
            nextContainer = mPointHistoryContainer;
            nextTabPosition = mTabTweenPositionHistory;

            // The list is fetched again and the isCreated flag is cleared, so the container is
            // rebuilt from fresh data on every switch.
            yield return StartCoroutine(GetPointList());
            isCreatedHistory = false;
            CreateHistoryContainer();
            mHistoryTabTween.PlayForward();
        }
        else if (nextTab == TAB.HEART_HISTORY)
        {
            nextContainer = mHeartHistoryContainer;
            nextTabPosition = mTabTweenPositionHeartHistory;

            yield return StartCoroutine(GetHeartList());
            isCreatedHeartHistory = false;
            CreateHeartHistoryContainer();
            mHeartHistoryTabTween.PlayForward();
        }
        else if (nextTab == TAB.UNLIMITED_HISTORY)
        {
            nextContainer = mUnlimitedTicketHistoryContainer;
            nextTabPosition = mTabTweenPositionUnlimitedTicketHistory;

            yield return StartCoroutine(GetUnlimitedTicketList());
            isCreatedUnlimitedTicketHistory = false;
            CreateUnlimitedTicketHistoryContainer();
            mUnlimitedTicketHistoryTabTween.PlayForward();
        }
        else if (nextTab == TAB.SUBSCRIBE_HISTORY)
        {
            nextContainer = mSubscribeHistoryContainer;
            nextTabPosition = mTabTweenPositionSubscribeHistory;

            yield return StartCoroutine(GetSubscribeList());
            isCreatedSubscribeHistory = false;
            CreateSubscribeHistoryContainer();
            mSubscribeHistoryTabTween.PlayForward();
        }

        //初回起動時は演出なし
        if (isHistoryFirst)
        {
            mHistoryTabBar.localPosition = nextTabPosition;
            //次のコンテナを出す
            nextContainer.GetComponent<UIWidget>().alpha = 0;
            nextContainer.SetActive(true);
            var tweenAlpha = nextContainer.GetComponent<TweenAlpha>();
            tweenAlpha.from = 0;
            tweenAlpha.to = 1;
            tweenAlpha.duration = mHistoryTabBarTween.duration;
            tweenAlpha.ResetToBeginning();
            tweenAlpha.PlayForward();
            mHistoryScrollView.DisableSpring();
            mHistoryScroll.localPosition = new Vector3(mHistoryScroll.localPosition.x, 0, mHistoryScroll.localPosition.z);
            mHistoryScrollPanel.clipOffset = Vector2.zero;
            mHistoryScrollView.ResetPosition();
            yield return new WaitForSeconds(tweenAlpha.duration);
        }
        else
        {
            //プレミア履歴、神引き履歴、ポイント履歴ボタンのタブを出す
            mHistoryTabBarTween.from = mHistoryTabBar.localPosition;
            mHistoryTabBarTween.to = nextTabPosition;
            mHistoryTabBarTween.ResetToBeginning();
            mHistoryTabBarTween.PlayForward();

            //今表示しているコンテナを消す色を変える
            GameObject nowContainer = null;

            if(mNowHistoryTab == TAB.HISTORY)
            {
                nowContainer = mPointHistoryContainer;
                mHistoryTabTween.PlayReverse();
            }
            else if (mNowHistoryTab == TAB.HEART_HISTORY)
            {
                nowContainer = mHeartHistoryContainer;
                mHeartHistoryTabTween.PlayReverse();
            }
            else if (mNowHistoryTab == TAB.UNLIMITED_HISTORY)
            {
                nowContainer = mUnlimitedTicketHistoryContainer;
                mUnlimitedTicketHistoryTabTween.PlayReverse();
            }
            else if (mNowHistoryTab == TAB.SUBSCRIBE_HISTORY)
            {
                nowContainer = mSubscribeHistoryContainer;
                mSubscribeHistoryTabTween.PlayReverse();
            }

            var tweenAlpha = nowContainer.GetComponent<TweenAlpha>();
            tweenAlpha.from = 1;
            tweenAlpha.to = 0;
            tweenAlpha.duration = mHistoryTabBarTween.duration / 2;
            tweenAlpha.ResetToBeginning();
            tweenAlpha.PlayForward();
            yield return new WaitForSeconds(tweenAlpha.duration);

            //今表示しているコンテナを消す
            nowContainer.SetActive(false);

            //次のコンテナを出す
            nextContainer.GetComponent<UIWidget>().alpha = 0;
            nextContainer.SetActive(true);
            tweenAlpha = nextContainer.GetComponent<TweenAlpha>();
            tweenAlpha.from = 0;
            tweenAlpha.to = 1;
            tweenAlpha.duration = mHistoryTabBarTween.duration;
            tweenAlpha.ResetToBeginning();
            tweenAlpha.PlayForward();
            mHistoryScrollView.DisableSpring();
            mHistoryScroll.localPosition = new Vector3(mHistoryScroll.localPosition.x, 0, mHistoryScroll.localPosition.z);
            mHistoryScrollPanel.clipOffset = Vector2.zero;
            mHistoryScrollView.ResetPosition();
            yield return new WaitForSeconds(tweenAlpha.duration);
        }

        //現在の表示タブを更新
        mNowHistoryTab = nextTab;
        isChanging = false;
        isHistoryFirst = false;
    }

    /// <summary>
    /// Waits for HeartHistoryDao.Using(null) to finish, so callers can read the heart history once
    /// this yields. GetUnlimitedTicketList and GetSubscribeList below work the same way with their
    /// own DAOs.
    /// </summary>
    private IEnumerator GetHeartList()
    {
        yield return StartCoroutine(HeartHistoryDao.Using(null));
    }

    private IEnumerator GetUnlimitedTicketList()
    {
        yield return StartCoroutine(UnlimitedTicketHistoryDao.Using(null));
    }

    private IEnumerator GetSubscribeList()
    {
        yield return StartCoroutine(SubscribeHistoryDao.Using(null));
    }

    private string uUnlimitedTicketTime = "";
    private string uNowTime = "";

    /// <summary>
    /// Saves POINT as the shop tab and switches the main tab to SHOP. Then it hides the history
    /// scroll view and tab bar and shows the shop ones.
    /// </summary>
    public void OnShopTab()
    {
        SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, TAB.POINT);

        SetChangeTab(MAIN_TAB.SHOP);

        //初回のみ年齢認証表示
        if (!firstShopDisplay)
        {
            // The flag is set before the check, so only the first call in this popup's life shows
            // either the age check or the shop menu. The shop menu's alpha is set to 0 before the
            // age check is shown.
            firstShopDisplay = true;
            if (!SessionData.Get<bool>(SessionDataKey.AGE_VERIFY_FLAG))
            {
                var uiWidget = mShopMenu.GetComponent<UIWidget>();
                var tween = mShopMenu.GetComponent<TweenAlpha>();
                uiWidget.alpha = 0;

                ShowAgeVerify();
            }
            else
            {
                ShowShopMenu();
            }
        }

        mHistoryScroll.gameObject.SetActive(false);
        mHistoryTab.gameObject.SetActive(false);

        //スクロールバーを表示
        mShopScroll.gameObject.SetActive(true);
        //ショップタブを表示
        mShopTab.gameObject.SetActive(true);
    }

    /// <summary>
    /// A date counts only if it is non-empty and DateTime.TryParse accepts it. It is printed as
    /// "M/d", with no leading zeros. Color tags wrap each count, and the base color [0e1438] is
    /// applied again after each one so the text that follows goes back to it.
    /// </summary>
    private void SetInvalidLabel()
    {
        bool isSetPoint = false;
        bool isSetHeart = false;
        DateTime pointTime = DateTime.MinValue;
        DateTime heartTime = DateTime.MinValue;
        string pointTimeStr = "";
        string heartTimeStr = "";
        string pointCount = "";
        string heartCount = "";
        const string dtFormat = "M/d";

        if (!string.IsNullOrEmpty(UserDao.FreePointInvalidDate) && DateTime.TryParse(UserDao.FreePointInvalidDate, out pointTime))
        {
            isSetPoint = true;
            pointTimeStr = pointTime.ToString(dtFormat);
            pointCount = "[bcaf75]" + string.Format(Message.ShopPt, UserDao.FreePointInvalidCount);
        }
        if (!string.IsNullOrEmpty(UserDao.FreeHeartInvalidDate) && DateTime.TryParse(UserDao.FreeHeartInvalidDate, out heartTime))
        {
            isSetHeart = true;
            heartTimeStr = heartTime.ToString(dtFormat);
            heartCount = "[ce5396]" + Message.HeartSymbol + UserDao.FreeHeartInvalidCount + Message.HeartUnit;
        }

        if (isSetPoint && isSetHeart)
        {
            //ポイントとハートの有効期限
            if(pointTime == heartTime)
            {
                mInvalidLabel.text = "[0e1438]" + string.Format(Message.ShopInvalidDouble, pointTimeStr, pointCount + "[0e1438]", heartCount + "[0e1438]");
            }
            else if(pointTime < heartTime)
            {
                mInvalidLabel.text = "[0e1438]" + string.Format(Message.ShopInvalid, pointTimeStr, pointCount + "[0e1438]");
            }
            else
            {
                mInvalidLabel.text = "[0e1438]" + string.Format(Message.ShopInvalid, heartTimeStr, heartCount + "[0e1438]");
            }
        }
        else if (isSetPoint && !isSetHeart)
        {
            //ポイント有効期限
            mInvalidLabel.text = "[0e1438]" + string.Format(Message.ShopInvalid, pointTimeStr, pointCount + "[0e1438]");
        }
        else if (!isSetPoint && isSetHeart)
        {
            //ハート有効期限
            mInvalidLabel.text = "[0e1438]" + string.Format(Message.ShopInvalid, heartTimeStr, heartCount + "[0e1438]");
        }
        else if (!isSetPoint && !isSetHeart)
        {
            //有効期限なし
            mInvalidLabel.text = string.Empty;
        }
    }

    /// <summary>
    /// Does nothing until the texture is loaded and the subscribe list is built, and runs only
    /// once. The item height becomes image height plus label height plus 30; for example, 300 + 60
    /// + 30 gives 390. The label is moved to -imageHeight/2 using integer division, so a height of
    /// 301 gives -150.
    /// </summary>
    private void SetSubscribeTexture()
    {
        if (isSubscribeTextureLoaded && isCreatedSubscribe && !isResizeSubscribeTexture)
        {
            var item = mSubscribeContainer.transform.Find("1_Info");
            var imageHeight = item.Find("Texture").GetComponent<UITexture>().height;
            var labelHeight = item.Find("Label").GetComponent<UILabel>().height;
            var height = imageHeight + labelHeight + 30;//マージン分を上乗せ
            item.GetComponent<UIWidget>().height = height;
            item.GetComponent<BoxCollider>().size = new Vector3(460, height, 0);

            item.Find("Label").localPosition = new Vector2(0, -(imageHeight/2));
            mSubscribeContainer.GetComponent<UITable>().Reposition();

            mShopScrollView.ResetPosition();

            isResizeSubscribeTexture = true;
        }
    }

    private void OnDestroy()
    {
        // The flag is raised only if the vote home scene is the active scene when this popup is
        // destroyed.
        if (SceneManager.GetActiveScene().name == SceneName.VoteHomeScene.ToString())
        {
            VoteHomeDao.UpdateTicketFlag = true;
        }
    }

    private enum UnlimitedTicketType
    {
        Purchase = 1,
        Free = 2
    }
}
