/*
 * Shows a popup with four history lists (subscription purchases, point use, heart use,
 * unlimited-ticket use), a header with balances, and a live countdown for a time-limited ticket.
 * Awake looks up every child by path, fills the header, reads the ticket times, and starts
 * ShowTask. ShowTask binds the tab clicks, loads each list through its Dao coroutine, fetches
 * store products, then opens the tab saved in SessionData. ChangeTab reloads the chosen list and
 * rebuilds its grid from template objects, showing nine rows plus a More button. It cross-fades
 * the containers while isChanging blocks overlapping switches, and mNowTab and isFirst carry the
 * state from one switch to the next.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using UnityEngine;
using SolteDor;

/// <summary>
/// ポイント履歴ポップアップ
/// </summary>
public class HistoryPopup : MonoBehaviour
{
    // タブ情報
    public enum MAIN_TAB
    {
        /// <summary>
        /// SetChangeTab uses this to decide which header tab, shop or history, is drawn selected.
        /// </summary>
        SHOP,
        HISTORY,
    }

    /// <summary>
    /// ChangeTab maps each value to one container, one tab color tween and one tab bar position. As
    /// the first member, SUBSCRIBE_HISTORY is also the default value of mNowTab before any switch
    /// has finished.
    /// </summary>
    public enum TAB
    {
        SUBSCRIBE_HISTORY,  // サブスクリプション購入履歴
        HISTORY,            // ポイント利用履歴
        HEART_HISTORY,      // ハート利用履歴
        UNLIMITED_HISTORY,  // 時間無制限チケット利用履歴
    }

    // 時間無制限チケット利用種別
    private enum UnlimitedTicketType
    {
        /// <summary>
        /// These are compared against the integer Type of each unlimited-ticket history entry. An
        /// entry with any other Type gets no text filled in and keeps the template labels.
        /// </summary>
        Purchase = 1,         // 購入
        Free = 2              // 無料
    }

    // 共通定数
    private const int TYPE_ADD = 0;
    /// <summary>
    /// TYPE_ADD and TYPE_USE pick a plus or a minus format for point and heart rows. A row whose
    /// Type matches neither keeps its template amount text.
    /// </summary>
    private const int TYPE_USE = 1;

    // ポイントデータ種別
    private const int DATA_FREE_POINT = 0;
    /// <summary>
    /// For an added point row, DATA_FREE_POINT shows only FreePoint. Every other Data value,
    /// including DATA_PURCHASE, shows ChargePoint plus FreePoint.
    /// </summary>
    private const int DATA_PURCHASE = 1;
    // サブスクリプション購入
    private const int DATA_MONTHLY   = 2;
    private const int DATA_EXTRA_MONTHLY  = 3;

    // グリッド（サブスクリプション購入履歴）
    private GameObject mHistoryContainer;
    /// <summary>
    /// Each container holds a GridBase template, and a "Grid" clone of that template is rebuilt on
    /// every visit. Awake deactivates all four containers; ChangeTab activates only the selected
    /// one.
    /// </summary>
    private GameObject mSubscribeHistoryContainer;
    private GameObject mHeartHistoryContainer;
    private GameObject mUnlimitedTicketHistoryContainer;

    // タブ情報
    private Transform mTabBar;
    private Transform mHistoryTabBar;
    private TweenPosition mTabBarTween;

    // ショップ情報のTS
    private IList mSubscribeItemList;
    /// <summary>
    /// GetStoreInfo reads the product ids from these lists and skips a list when it is null.
    /// </summary>
    private IList mPointItemList;
    private IList mHeartItemList;
    private IList mUnlimitedTicketList;

    //サブスクリプション購入履歴の履歴を生成したか
    private bool isCreatedSubscribeHistory;
    //ポイント消費・履歴フラグを生成したか
    private bool isCreatedHistory;
    //ハート消費・履歴フラグを生成したか
    private bool isCreatedHeartHistory;
    //時間無制限チケット消費・履歴フラグを生成したか
    private bool isCreatedUnlimitedTicketHistory;

    // TabLabel
    private UILabel mSubscribeHistoryTabLabel;
    private UILabel mHistoryTabLabel;
    private UILabel mHeartHistoryTabLabel;
    private UILabel mUnlimitedTicketHistoryTabLabel;

    // TabPanelの切り替え
    private TweenColor mSubscribeHistoryTabTween;   // サブスクリプション購入履歴
    /// <summary>
    /// PlayForward on a tab's tween marks it as selected, and PlayReverse on it marks it as
    /// deselected when ChangeTab leaves that tab.
    /// </summary>
    private TweenColor mHistoryTabTween;            // ポイント利用履歴 
    private TweenColor mHeartHistoryTabTween;       // ハート利用履歴
    private TweenColor mUnlimitedTicketHistoryTabTween;  // 時間無制限チケット利用履歴

    // TabPanelUIEvent
    private UIEventTrigger mSubscribeTabEvent;      // サブスクリプション購入履歴
    private UIEventTrigger mPointTabEvent;          // ポイント利用履歴
    private UIEventTrigger mHeartTabEvent;          // ハート利用履歴
    private UIEventTrigger mUnlimitedTicketTabEvent;     // 時間無制限チケット利用履歴

    /// <summary>
    /// The header labels are filled by SetPopupHeaderPoint. mUnlimitedTicket and mRemainingTime are
    /// also rewritten by SetUnlimitedTicket and then on every frame by UnlimitedTicketCountDown.
    /// </summary>
    private UILabel mTotalPoint;
    private UILabel mFreePoint;
    private UILabel mCoase;
    private UILabel mHeartPoint;
    private UILabel mFreeStory;
    private UILabel mFreeHeart;
    private UILabel mUnlimitedTicket;
    private UILabel mRemainingTime;

    // ポイント利用第２階層の管理
    private TAB mNowTab;

    // タブチェンジ中か
    private bool isChanging;
    // ポップアップを閉じたか
    private bool isClose;
    /// <summary>
    /// Maps a product id to that product's info dictionary. GetStoreInfo replaces it and GetPrice
    /// reads the "price" entry from it. It starts empty, so lookups before the store reply find
    /// nothing.
    /// </summary>
    private Dictionary<string, object> mProductMap = new Dictionary<string, object>();
    /// <summary>
    /// Stays true until the first ChangeTab has finished. It lets the first switch skip the
    /// same-tab check and place the tab bar directly instead of animating it.
    /// </summary>
    private bool isFirst = true;

    private Transform mScroll;
    private UIPanel mScrollPanel;
    private UIScrollView mScrollView;
    private Transform mShopMenu;
    private Transform mCloseButton;
    private TweenAlpha mShopMenuTween;

    // 各タブの表示制限数
    private const int DISPLAY_LIMIT_COUNT = 9;
    // 時間指定無料チケットの有効期限日時・現在日時
    private System.DateTime limitTime;
    /// <summary>
    /// nowTime is a local clock seeded from a parsed time string and advanced by Time.deltaTime
    /// each frame, and limitTime is the expiry it counts toward. Both stay at DateTime's default
    /// when no usable ticket was found.
    /// </summary>
    private System.DateTime nowTime;

    /// <summary>
    /// Holds the latest limitTime minus nowTime, recomputed on every frame.
    /// </summary>
    System.TimeSpan diffTime;

    // 時間無制限チケットの有効期限日時・現在日時の保持用
    string uLimitTime = "";
    /// <summary>
    /// These hold the raw time strings before SetUnlimitedTicket parses them with the invariant
    /// culture.
    /// </summary>
    string uNowTime = "";

    // TabPanelTween(座標は直で)
    private Vector3 mTabTweenPositionSubscribeHistory = new Vector3(-164f, -25f, 0f);      // サブスクリプション購入履歴
    /// <summary>
    /// These are the local positions of the tab bar under each of the four history tabs.
    /// ShowHistoryMenu and ChangeTab move mTabBar to one of them.
    /// </summary>
    private Vector3 mTabTweenPositionHistory = new Vector3(-60f, -25f, 0f);                 // ポイント利用履歴
    private Vector3 mTabTweenPositionHeartHistory = new Vector3(60f, -25f, 0f);             // ハート利用履歴
    private Vector3 mTabTweenPositionUnlimitedTicketHistory = new Vector3(164f, -25f, 0f);  // 時間無制限チケット利用履歴

    string mBeginerHelpUrl = "";

    // ショップ・履歴のタブ変更用
    private Transform changeShopHistoryTab;
    private Transform mShopScroll;
    private Transform mShopTabBar;

    /// <summary>
    /// ポイント履歴ポップアップ初期設定
    /// </summary>
    private void Awake()
    {
        // Transform.Find returns null for a missing path, so every path used in Awake must exist
        // in the prefab, or the following member access throws.
        mShopMenu = transform.Find("ShopMenu");
        mCloseButton = transform.Find("CloseButton");
        mCloseButton.gameObject.SetActive(true);

        mScroll = transform.Find("ShopMenu/HistoryScroll");
        mScroll.gameObject.SetActive(true);
        // ChangeTab uses the panel and scroll view to return the list to the top when it switches
        // tabs.
        mScrollPanel = mScroll.GetComponent<UIPanel>();
        mScrollView = mScroll.GetComponent<UIScrollView>();

        // 初期化処理(サブスクリプション購入履歴・ポイント利用履歴・ハート利用履歴・時間無制限チケット利用履歴)
        mSubscribeHistoryContainer = transform.Find("ShopMenu/HistoryScroll/SubscribeHistoryContainer").gameObject;
        mHistoryContainer = transform.Find("ShopMenu/HistoryScroll/PointHistoryContainer").gameObject;
        mHeartHistoryContainer = transform.Find("ShopMenu/HistoryScroll/HeartHistoryContainer").gameObject;
        mUnlimitedTicketHistoryContainer = transform.Find("ShopMenu/HistoryScroll/UnlimitedTicketHistoryContainer").gameObject;

        Debug.LogError(mSubscribeHistoryContainer.transform.position.ToString() + "__his" + mHistoryContainer.transform.position.y.ToString() +
             "hear" + mHeartHistoryContainer.transform.position.y.ToString() + "lim" + mUnlimitedTicketHistoryContainer.transform.position.y.ToString());
        // All containers start hidden so that ChangeTab can fade in only the selected one.
        mSubscribeHistoryContainer.SetActive(false);
        mHistoryContainer.SetActive(false);
        mHeartHistoryContainer.SetActive(false);
        mUnlimitedTicketHistoryContainer.SetActive(false);

        // ポイント利用タブバー
        mHistoryTabBar = transform.Find("ShopMenu/TabPanel/HistoryTab");
        // The history tab bar is shown here; OnShopButton hides it again when the user moves to
        // the shop.
        mHistoryTabBar.gameObject.SetActive(true);
        mTabBar = transform.Find("ShopMenu/TabPanel/HistoryTab/TabBar");
        mTabBarTween = mTabBar.GetComponent<TweenPosition>();

        // サブスクリプション購入履歴
        mSubscribeHistoryTabTween = transform.Find("ShopMenu/TabPanel/HistoryTab/SubscribeHistoryTab").GetComponent<TweenColor>();
        // Each history tab object carries three components: a TweenColor for the selected look, a
        // UILabel for its caption, and a UIEventTrigger that SetTabEvent binds.
        mSubscribeHistoryTabLabel = transform.Find("ShopMenu/TabPanel/HistoryTab/SubscribeHistoryTab").GetComponent<UILabel>();
        mSubscribeHistoryTabLabel.text = Message.ShopTabSubscribeHistory;
        mSubscribeTabEvent = transform.Find("ShopMenu/TabPanel/HistoryTab/SubscribeHistoryTab").GetComponent<UIEventTrigger>();

        // ポイント利用履歴
        mHistoryTabTween = transform.Find("ShopMenu/TabPanel/HistoryTab/PointHistoryTab").GetComponent<TweenColor>();
        mHistoryTabLabel = transform.Find("ShopMenu/TabPanel/HistoryTab/PointHistoryTab").GetComponent<UILabel>();
        mHistoryTabLabel.text = Message.ShopTabHistory;
        mPointTabEvent = transform.Find("ShopMenu/TabPanel/HistoryTab/PointHistoryTab").GetComponent<UIEventTrigger>();

        // ハート利用履歴
        mHeartHistoryTabTween = transform.Find("ShopMenu/TabPanel/HistoryTab/HeartHistoryTab").GetComponent<TweenColor>();
        mHeartHistoryTabLabel = transform.Find("ShopMenu/TabPanel/HistoryTab/HeartHistoryTab").GetComponent<UILabel>();
        mHeartHistoryTabLabel.text = Message.ShopTabHeartHistory;
        mHeartTabEvent = transform.Find("ShopMenu/TabPanel/HistoryTab/HeartHistoryTab").GetComponent<UIEventTrigger>();

        // 時間無制限チケット利用履歴
        mUnlimitedTicketHistoryTabTween = transform.Find("ShopMenu/TabPanel/HistoryTab/UnlimitedTicketHistoryTab").GetComponent<TweenColor>();
        mUnlimitedTicketHistoryTabLabel = transform.Find("ShopMenu/TabPanel/HistoryTab/UnlimitedTicketHistoryTab").GetComponent<UILabel>();
        mUnlimitedTicketHistoryTabLabel.text = Message.ShopTabUnlimitedTicketHistory;
        mUnlimitedTicketTabEvent = transform.Find("ShopMenu/TabPanel/HistoryTab/UnlimitedTicketHistoryTab").GetComponent<UIEventTrigger>();

        // ショップ・履歴のタブ
        changeShopHistoryTab = transform.Find("ShopMenu/Header/Tab").transform;

        // ヘッダー
        mTotalPoint = transform.Find("ShopMenu/PointLabel").GetComponent<UILabel>();
        // These are the header labels; SetPopupHeaderPoint fills all of them except
        // mRemainingTime.
        mFreePoint = transform.Find("ShopMenu/FreePointLabel").GetComponent<UILabel>();
        mCoase = transform.Find("ShopMenu/SubscribeLabel").GetComponent<UILabel>();
        mHeartPoint = transform.Find("ShopMenu/HeartLabel").GetComponent<UILabel>();
        mFreeStory = transform.Find("ShopMenu/FreeStoryLabel").GetComponent<UILabel>();
        mFreeHeart = transform.Find("ShopMenu/FreeHeartLabel").GetComponent<UILabel>();
        mUnlimitedTicket = transform.Find("ShopMenu/UnlimitedTicketLabel").GetComponent<UILabel>();
        mRemainingTime = transform.Find("ShopMenu/RemainingTime").GetComponent<UILabel>();

        // ヘッダー設定
        SetPopupHeaderPoint();

        // 時間無制限チケットの設定
        SetUnlimitedTicket();

        // リソース取得
        StartCoroutine(ShowTask());
    }

    /// <summary>
    /// Runs the ticket countdown on every frame, for as long as the popup exists.
    /// </summary>
    public void Update()
    {
        UnlimitedTicketCountDown();
    }

    /// <summary>
    /// ポップアップのヘッダー設定
    /// </summary>
    private void SetPopupHeaderPoint()
    {
        // ポイント取得
        mTotalPoint.text = string.Format(Message.ShopPt, UserDao.TotalPoint);

        // ハート取得
        mHeartPoint.text = UserDao.Heart + Message.HeartUnit;

        // 無料ポイント
        if (0 < UserDao.FreePointInvalidDate.Length)
        {
            // When a free-point expiry date is present, the text adds the expiry caption, the date
            // and the expiring amount after the balance; otherwise only the balance is shown.
            mFreePoint.text = string.Format(Message.ShopHeaderFree, UserDao.FreePoint) 
                + Message.ShopHeaderInvalidDate + UserDao.FreePointInvalidDate
                + " " + string.Format(Message.ShopPt, UserDao.FreePointInvalidCount);
        }
        else
        {
            mFreePoint.text = string.Format(Message.ShopHeaderFree, UserDao.FreePoint);
        }
       
        // 時間無制限チケット
        mUnlimitedTicket.text = Message.ShopHeaderNoUnlimitedTicket;

        // ハート無料チケット
        if (0 < UserDao.FreeHeartInvalidDate.Length)
        {
            // This works like the free-point text: the expiry date and the expiring heart count
            // are appended only when a date string is present.
            mFreeHeart.text = string.Format(Message.ShopHeaderHeartFree, UserDao.FreeHeart)
                + Message.ShopHeaderInvalidDate + UserDao.FreeHeartInvalidDate
                + " " + UserDao.FreeHeartInvalidCount + Message.HeartUnit;
        }
        else
        {
            mFreeHeart.text = string.Format(Message.ShopHeaderHeartFree, UserDao.FreeHeart);
        }

        // Members see the subscribed caption and their story ticket count; non-members get the
        // not-subscribed caption and an empty story line.
        if (UserDao.IsSubscriptionMember())
        {
            // サブスクリプション購入
            mCoase.text = Message.ShopHeaderSubscribe;
            // ストーリー無料チケット
            mFreeStory.text = string.Format(Message.ShopHeaderSubscribeStory, UserDao.MemberStoryTicket);
        }
        else
        {
            // サブスクリプション購入
            mCoase.text = Message.ShopHeaderSubscribeNone;
            // ストーリー無料チケット
            mFreeStory.text = string.Empty;
        }
    }

    /// <summary>
    /// 時間指定無料チケットカウントダウン
    /// </summary>
    private void UnlimitedTicketCountDown()
    {
        // This advances the local clock by the frame time instead of reading the system clock. For
        // example, at 60 frames per second each frame adds about 0.0167 seconds.
        nowTime = nowTime.AddSeconds((double)Time.deltaTime);

        // If both times were left at their defaults, the difference turns negative on the first
        // frame with a non-zero deltaTime, so the no-ticket branch is shown.
        diffTime = limitTime - nowTime;
        
        // The ticket still counts as active at exactly zero seconds left and changes to the
        // no-ticket text once the time has passed.
        if (0 <= diffTime.TotalSeconds)
        {
            mUnlimitedTicket.text = Message.ShopHeaderUnlimitedTicket;
            // Only the Hours, Minutes and Seconds parts are passed, so whole days are dropped. For
            // example, 1 day 2:03:04 remaining passes 2, 3 and 4.
            mRemainingTime.text = string.Format(Message.ShopHeaderUnlimitedTicketTime, Mathf.Abs(diffTime.Hours), Mathf.Abs(diffTime.Minutes), Mathf.Abs(diffTime.Seconds));
        }
        else
        {
            mUnlimitedTicket.text = Message.ShopHeaderNoUnlimitedTicket;
            mRemainingTime.text = "";
        }
    }

    /// <summary>
    /// 時間無制限チケットの設定
    /// </summary>
    private void SetUnlimitedTicket()
    {
        // There are three outcomes here: a usable ticket seeds the countdown times, an unusable
        // ticket clears the labels, and missing info shows the no-ticket caption in both labels.
        if (UserDao.UnlimitedTicketInfo != null)
        {
            // 利用状況が利用可状態か
            if (1 == UserDao.UnlimitedTicketInfo.TicketUseStatus)
            {
                // ストーリー画面が時間計算途中の可能性があるので、保持していた現在日時から算出する
                uLimitTime = UserDao.UnlimitedTicketInfo.LimitTime;

                // ストーリー画面が切り替えOKだが、切り替え中(HeaderFooterPanelが存在している、切り替え時は消されるらしい)
                if (null != GameObject.Find("HeaderFooterPanel"))
                {
                    // While the story screen's HeaderFooterPanel is present, its _nowTimeDelta is
                    // taken as the current time so the countdown continues from where that screen
                    // had reached.
                    uNowTime = GameObject.Find("HeaderFooterPanel").GetComponent<HeaderFooterPanel>()._nowTimeDelta.ToString();
                }
                else
                {
                    // Without that panel, the current time comes from the stored ticket info.
                    uNowTime = UserDao.UnlimitedTicketInfo.NowTime;
                }

                // DateTime.Parse throws a FormatException if either string cannot be read as a
                // date in the invariant culture.
                limitTime = DateTime.Parse(uLimitTime, CultureInfo.InvariantCulture);
                nowTime = DateTime.Parse(uNowTime, CultureInfo.InvariantCulture);
            }
            // 利用不可能ならば
            else
            {
                // In this branch the times stay at their defaults, so the per-frame countdown
                // keeps showing the no-ticket text.
                mUnlimitedTicket.text = Message.ShopHeaderNoUnlimitedTicket;
                mRemainingTime.text = "";
            }
        }
        // TSが空ならば(有効なチケットはない)
        else
        {
            // Both labels get the no-ticket caption here. The next Update then replaces the
            // remaining-time label with an empty string.
            mUnlimitedTicket.text = Message.ShopHeaderNoUnlimitedTicket;
            mRemainingTime.text = Message.ShopHeaderNoUnlimitedTicket;
        }
    }

    /// <summary>
    /// 戻るボタン
    /// </summary>
    public void OnCloseButton()
    {
        // The isClose flag makes repeated taps close the popup only once.
        if(isClose)
        {
            return;
        }

        CommonPopupManager.ClosePopup();

        isClose = true;
    }

    /// <summary>
    /// ポイント履歴ボタン
    /// </summary>
    public void OnHistoryButton()
    {
        // This is one of four tab handlers. Each starts ChangeTab for its own tab, and ChangeTab
        // drops the request if a switch is in progress or the tab is already shown.
        StartCoroutine(ChangeTab(TAB.HISTORY));
    }

    /// <summary>
    /// ポイント項目もっと見るボタン
    /// </summary>
    public void OnMoreButton()
    {
        // This looks up the grid that CreateHistoryContainer rebuilt under the name "Grid", with
        // its More button and empty-list label.
        Transform grid = mHistoryContainer.transform.Find("Grid");
        UIGrid gridComponent = grid.GetComponent<UIGrid>();
        GameObject obj = grid.Find("More/MoreButton").gameObject;
        GameObject obj2 = grid.Find("Label").gameObject;

        // With hideInactive off, GetChildList also returns the rows that were deactivated beyond
        // the ninth, so the loop can turn them back on.
        gridComponent.hideInactive = false;

        // Every child is activated, including the More container and the label. The two lines
        // after the loop hide the button and the label again.
        foreach (Transform trans in gridComponent.GetChildList())
        {
            trans.gameObject.SetActive(true);
        }

        // This is switched back on so that Reposition lays out only the active children, which
        // leaves out the hidden button and label.
        gridComponent.hideInactive = true;

        obj.SetActive(false);
        obj2.SetActive(false);

        // Reposition lays out the grid again so the newly shown rows follow the first nine without
        // overlapping.
        grid.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// ハート履歴ボタン
    /// </summary>
    public void OnHeartHistoryButton()
    {
        StartCoroutine(ChangeTab(TAB.HEART_HISTORY));
    }

    /// <summary>
    /// ハート項目もっと見るボタン
    /// </summary>
    public void OnHeartMoreButton()
    {
        // This is the same expand step as OnMoreButton, applied to the heart history grid.
        Transform grid = mHeartHistoryContainer.transform.Find("Grid");
        UIGrid gridComponent = grid.GetComponent<UIGrid>();
        GameObject obj = grid.Find("More/MoreButton").gameObject;
        GameObject obj2 = grid.Find("Label").gameObject;

        gridComponent.hideInactive = false;

        foreach (Transform trans in gridComponent.GetChildList())
        {
            trans.gameObject.SetActive(true);
        }

        gridComponent.hideInactive = true;

        obj.SetActive(false);
        obj2.SetActive(false);

        grid.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// 時間無制限チケット項目履歴ボタン
    /// </summary>
    public void OnUnlimitedTicketHistoryButton()
    {
        StartCoroutine(ChangeTab(TAB.UNLIMITED_HISTORY));
    }

    /// <summary>
    /// 時間無制限チケット項目もっと見るボタン
    /// </summary>
    public void OnUnlimitedTicketMoreButton()
    {
        // This is the same expand step as OnMoreButton, applied to the unlimited-ticket history
        // grid.
        Transform grid = mUnlimitedTicketHistoryContainer.transform.Find("Grid");
        UIGrid gridComponent = grid.GetComponent<UIGrid>();
        GameObject obj = grid.Find("More/MoreButton").gameObject;
        GameObject obj2 = grid.Find("Label").gameObject;

        gridComponent.hideInactive = false;

        foreach (Transform trans in gridComponent.GetChildList())
        {
            trans.gameObject.SetActive(true);
        }

        gridComponent.hideInactive = true;

        obj.SetActive(false);
        obj2.SetActive(false);

        grid.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// サブスクリプション購入履歴履歴ボタン
    /// </summary>
    public void OnSubscribeHistoryButton()
    {
        StartCoroutine(ChangeTab(TAB.SUBSCRIBE_HISTORY));
    }

    /// <summary>
    /// サブスクリプション購入項目もっと見るボタン
    /// </summary>
    public void OnSubscribeMoreButton()
    {
        // This is the same expand step as OnMoreButton, applied to the subscription history grid.
        Transform grid = mSubscribeHistoryContainer.transform.Find("Grid");
        UIGrid gridComponent = grid.GetComponent<UIGrid>();
        GameObject obj = grid.Find("More/MoreButton").gameObject;
        GameObject obj2 = grid.Find("Label").gameObject;

        gridComponent.hideInactive = false;
        
        foreach (Transform trans in gridComponent.GetChildList())
        {
            trans.gameObject.SetActive(true);
        }

        gridComponent.hideInactive = true;

        obj.SetActive(false);
        obj2.SetActive(false);

        grid.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// ポイント履歴Container作成
    /// </summary>
    private void CreateHistoryContainer()
    {
        // 作成済みならば
        if (isCreatedHistory)
        {
            // ChangeTab clears this flag right before calling, so the grid is rebuilt from the
            // freshly loaded list on each visit to the tab.
            return;
        }

        // 前の物を消します
        if (null != mHistoryContainer.transform.Find("Grid"))
        {
            // This removes the grid built on a previous visit so the rows are not shown twice.
            Destroy(mHistoryContainer.transform.Find("Grid").gameObject);
        }

        // The template is briefly activated because a clone copies its active state. The clone
        // therefore starts active while the template itself goes back to hidden.
        Transform trans = mHistoryContainer.transform.Find("GridBase");
        trans.gameObject.SetActive(true);
        GameObject itemGridObj = Instantiate<Transform>(trans).gameObject;
        // The grid is created without a parent and attached afterwards. Setting transform.parent
        // keeps the world scale, so the local scale is reset to 1 on the next lines.
        itemGridObj.transform.parent = mHistoryContainer.transform;
        trans.gameObject.SetActive(false);
        itemGridObj.transform.localScale = new Vector3(1f, 1f, 1f);
        itemGridObj.transform.localPosition = new Vector3(230f, -20f, 0f);
        // The name "Grid" is how OnMoreButton and the next rebuild find this clone.
        itemGridObj.name = "Grid";

        // プレファブ変数いよるものは中抜きしない方よい
        GameObject historyItem = itemGridObj.transform.Find("ItemBase").gameObject;
        // The row template, the More button and the empty-list label are all taken from inside the
        // new clone, not from GridBase.
        GameObject moreBtn = itemGridObj.transform.Find("More/MoreButton").gameObject;
        Transform labelTrans = itemGridObj.transform.Find("Label");

        // count is the row index. Rows with index 9 or higher (DISPLAY_LIMIT_COUNT) start hidden
        // until More is pressed.
        int count = 0;
        // 項目を追加
        foreach (PointHistoryDto pointHistoryDto in PointHistoryDao.PointHistoryList)
        {
            // Each row is cloned from ItemBase while ItemBase is still active, so the rows start
            // active.
            GameObject obj = Instantiate<GameObject>(historyItem, itemGridObj.transform);
            // Zero-padded names keep name order equal to list order. For example, row 7 becomes
            // "00007" and row 12 becomes "00012".
            obj.name = count.ToString("00000");

            // 年月日
            obj.transform.Find("DateLabel").GetComponent<UILabel>().text = pointHistoryDto.Date;

            // 利用内容
            string name = pointHistoryDto.Name;
            obj.transform.Find("ReasonLabel").GetComponent<UILabel>().text = name;

            // ポイント符号(追加)
            if (pointHistoryDto.Type == TYPE_ADD)
            {
                // 無料分ならば
                if (pointHistoryDto.Data == DATA_FREE_POINT)
                {
                    // For a free grant, only FreePoint is shown.
                    obj.transform.Find("PointLabel").GetComponent<UILabel>().text = string.Format(Message.ShopPlusPoint, pointHistoryDto.FreePoint.ToString());
                }
                // 購入分ならば
                else
                {
                    // For an added purchase, the charged and free parts are summed. For example,
                    // ChargePoint 100 and FreePoint 20 show 120 with the plus format.
                    obj.transform.Find("PointLabel").GetComponent<UILabel>().text = string.Format(Message.ShopPlusPoint, (pointHistoryDto.ChargePoint + pointHistoryDto.FreePoint).ToString());
                }
            }
            // ポイント符号(消費)
            else if (pointHistoryDto.Type == TYPE_USE)
            {
                // Spent points also show the sum of the charged and free parts, using the minus
                // format.
                obj.transform.Find("PointLabel").GetComponent<UILabel>().text = string.Format(Message.ShopMinusPoint, (pointHistoryDto.ChargePoint + pointHistoryDto.FreePoint).ToString());
            }

            // 表示制限数を超えたら非表示
            if (DISPLAY_LIMIT_COUNT <= count)
            {
                // For example, with 12 entries, rows 0 to 8 stay visible and rows 9 to 11 are
                // hidden.
                obj.SetActive(false);
            }

            count++;
        }

        // 非表示は最後に実行
        historyItem.transform.parent = this.transform;
        // The template is moved out of the grid and hidden only after the loop. Hiding it earlier
        // would make every clone start inactive, and leaving it in the grid would make Reposition
        // lay it out as a row.
        historyItem.SetActive(false);

        // 位置確定
        itemGridObj.GetComponent<UIGrid>().Reposition();

        // 表示する項目があるか
        if (0 < PointHistoryDao.PointHistoryList.Count)
        {
            // A non-empty list hides the empty-list label; an empty list shows it with the
            // NoHistory message.
            labelTrans.gameObject.SetActive(false);
        }
        else
        {
            // 項目がないことを知らせるメッセージを表示
            labelTrans.GetComponent<UILabel>().text = Message.NoHistory;
            labelTrans.gameObject.SetActive(true);
            var posX = labelTrans.position.x;
            var posY = labelTrans.position.y;
        }

        // 9項目以下ならば
        if (PointHistoryDao.PointHistoryList.Count <= 9)
        {
            // The cut-off of 9 matches DISPLAY_LIMIT_COUNT. With 9 or fewer entries every row is
            // already visible, so the More button stays hidden.
            moreBtn.SetActive(false);
            // 1個目
            var posX2 = itemGridObj.transform.GetChild(0).position.x;
            var posY2 = itemGridObj.transform.GetChild(0).position.y;
        }
        else
        {
            // With 10 or more entries, the button is shown so OnMoreButton can reveal the rest.
            moreBtn.SetActive(true);
            // もっと見る
            var posX2 = moreBtn.transform.position.x;
            var posY2 = moreBtn.transform.position.y;
        }

        // This marks the grid as built. ChangeTab clears the flag again before the next rebuild.
        isCreatedHistory = true;
    }

    /// <summary>
    /// ハート履歴Container作成
    /// </summary>
    private void CreateHeartHistoryContainer()
    {
        // 作成済みならば
        if (isCreatedHeartHistory)
        {
            // This follows the same build steps as CreateHistoryContainer, using the heart list
            // and the HeartLabel field.
            return;
        }

        // 前の物を消します
        if (null != mHeartHistoryContainer.transform.Find("Grid"))
        {
            Destroy(mHeartHistoryContainer.transform.Find("Grid").gameObject);
        }

        Transform trans = mHeartHistoryContainer.transform.Find("GridBase");
        trans.gameObject.SetActive(true);
        GameObject itemGridObj = Instantiate<Transform>(trans).gameObject;
        itemGridObj.transform.parent = mHeartHistoryContainer.transform;
        trans.gameObject.SetActive(false);
        itemGridObj.transform.localScale = new Vector3(1f, 1f, 1f);
        itemGridObj.transform.localPosition = new Vector3(230f, -20f, 0f);
        itemGridObj.name = "Grid";

        // プレファブ変数いよるものは中抜きしない方よい
        GameObject heartHistoryItem = itemGridObj.transform.Find("ItemBase").gameObject;
        GameObject heartMoreBtn = itemGridObj.transform.Find("More/MoreButton").gameObject;
        Transform labelTrans = itemGridObj.transform.Find("Label");

        int count = 0;
        // 項目を追加
        foreach (HeartHistoryDto heartHistoryDto in HeartHistoryDao.HeartHistoryList)
        {
            GameObject obj = Instantiate<GameObject>(heartHistoryItem, itemGridObj.transform);
            obj.name = count.ToString("00000");

            // 年月日
            obj.transform.Find("DateLabel").GetComponent<UILabel>().text = heartHistoryDto.Date;

            // 利用内容
            string name = heartHistoryDto.Name;
            obj.transform.Find("ReasonLabel").GetComponent<UILabel>().text = name;

            // 付与の場合
            if (TYPE_ADD == heartHistoryDto.Type)
            {
                // ハート数
                obj.transform.Find("HeartLabel").GetComponent<UILabel>().text = string.Format(Message.ShopPlusHeart, (heartHistoryDto.ChargeHeart + heartHistoryDto.FreeHeart).ToString());
            }
            // 消費の場合
            else if (TYPE_USE == heartHistoryDto.Type)
            {
                // ハート数
                obj.transform.Find("HeartLabel").GetComponent<UILabel>().text = string.Format(Message.ShopMinusHeart, (heartHistoryDto.ChargeHeart + heartHistoryDto.FreeHeart).ToString());
            }

            // 表示制限数を超えたら非表示
            if (DISPLAY_LIMIT_COUNT <= count)
            {
                obj.SetActive(false);
            }

            count++;
        }

        // 非表示は最後に実行
        heartHistoryItem.transform.parent = this.transform;
        heartHistoryItem.SetActive(false);

        // 位置確定
        itemGridObj.GetComponent<UIGrid>().Reposition();

        // 表示する項目があるか
        if (0 < HeartHistoryDao.HeartHistoryList.Count)
        {
            labelTrans.gameObject.SetActive(false);
        }
        else
        {
            // 項目がないことを知らせるメッセージを表示
            labelTrans.GetComponent<UILabel>().text = Message.NoHistory;
            labelTrans.gameObject.SetActive(true);
            var posX = labelTrans.position.x;
            var posY = labelTrans.position.y;
        }

        // 9項目以下ならば
        if (HeartHistoryDao.HeartHistoryList.Count <= 9)
        {
            heartMoreBtn.SetActive(false);
            // 1個目
            var posX2 = itemGridObj.transform.GetChild(0).position.x;
            var posY2 = itemGridObj.transform.GetChild(0).position.y;
        }
        else
        {
            heartMoreBtn.SetActive(true);
            // もっと見る
            var posX2 = heartMoreBtn.transform.position.x;
            var posY2 = heartMoreBtn.transform.position.y;
        }

        isCreatedHeartHistory = true;
    }

    /// <summary>
    /// 時間無制限チケット履歴Container作成
    /// </summary>
    private void CreateUnlimitedTicketHistoryContainer()
    {
        // 作成済みならば
        if (isCreatedUnlimitedTicketHistory)
        {
            // This follows the same build steps as CreateHistoryContainer, using the
            // unlimited-ticket list.
            return;
        }

        // 前の物を消します
        if (null != mUnlimitedTicketHistoryContainer.transform.Find("Grid"))
        {
            Destroy(mUnlimitedTicketHistoryContainer.transform.Find("Grid").gameObject);
        }

        Transform trans = mUnlimitedTicketHistoryContainer.transform.Find("GridBase");
        trans.gameObject.SetActive(true);
        GameObject itemGridObj = Instantiate<Transform>(trans).gameObject;
        itemGridObj.transform.parent = mUnlimitedTicketHistoryContainer.transform;
        trans.gameObject.SetActive(false);
        itemGridObj.transform.localScale = new Vector3(1f, 1f, 1f);
        itemGridObj.transform.localPosition = new Vector3(230f, -20f, 0f);
        itemGridObj.name = "Grid";

        // プレファブ変数いよるものは中抜きしない方よい
        GameObject unlimitedTicketHistoryItem = itemGridObj.transform.Find("ItemBase").gameObject;
        GameObject unlimitedTicketMoreBtn = itemGridObj.transform.Find("More/MoreButton").gameObject;
        Transform labelTrans = itemGridObj.transform.Find("Label");

        int count = 0;
        // 項目を追加
        foreach(UnlimitedTicketHistoryDto unlimitedTicketHistoryDto in UnlimitedTicketHistoryDao.UnlimitedTicketHistoryList)
        {
            GameObject obj = Instantiate<GameObject>(unlimitedTicketHistoryItem, itemGridObj.transform);
            obj.name = count.ToString("00000");

            // The purchase and free cases fill the same three labels the same way. Any other Type
            // leaves the row with its template text.
            switch (unlimitedTicketHistoryDto.Type)
            {
                // 購入
                case (int)UnlimitedTicketType.Purchase:
                    // 使用日
                    obj.transform.Find("DateLabel").GetComponent<UILabel>().text = unlimitedTicketHistoryDto.UseDate;
                    
                    // 利用内容
                    obj.transform.Find("NameLabel").GetComponent<UILabel>().text = unlimitedTicketHistoryDto.Name;

                    // 付与時間
                    obj.transform.Find("TimeLabel").GetComponent<UILabel>().text = string.Format("{0:D2}:00", unlimitedTicketHistoryDto.LimitTime);

                    break;

                // 無料
                case (int)UnlimitedTicketType.Free:
                    // 使用日
                    obj.transform.Find("DateLabel").GetComponent<UILabel>().text = unlimitedTicketHistoryDto.UseDate;
                    
                    // 利用内容
                    obj.transform.Find("NameLabel").GetComponent<UILabel>().text = unlimitedTicketHistoryDto.Name;

                    // 付与時間
                    obj.transform.Find("TimeLabel").GetComponent<UILabel>().text = string.Format("{0:D2}:00", unlimitedTicketHistoryDto.LimitTime);
                    
                    break;
            }

            // 表示制限数を超えたら非表示
            if (DISPLAY_LIMIT_COUNT <= count)
            {
                obj.SetActive(false);
            }

            count++;
        }

        // 非表示は最後に実行
        unlimitedTicketHistoryItem.transform.parent = this.transform;
        unlimitedTicketHistoryItem.SetActive(false);

        // 位置確定
        itemGridObj.GetComponent<UIGrid>().Reposition();

        // 表示する項目があるか
        if (0 < UnlimitedTicketHistoryDao.UnlimitedTicketHistoryList.Count)
        {
            labelTrans.gameObject.SetActive(false);
        }
        else
        {
            // 項目がないことを知らせるメッセージを表示
            labelTrans.GetComponent<UILabel>().text = Message.NoHistory;
            labelTrans.gameObject.SetActive(true);
            var posX = labelTrans.position.x;
            var posY = labelTrans.position.y;
        }

        // 9項目以下ならば
        if (UnlimitedTicketHistoryDao.UnlimitedTicketHistoryList.Count <= 9)
        {
            unlimitedTicketMoreBtn.SetActive(false);
            // 1個目
            var posX2 = itemGridObj.transform.GetChild(0).position.x;
            var posY2 = itemGridObj.transform.GetChild(0).position.y;
        }
        else
        {
            unlimitedTicketMoreBtn.SetActive(true);
            // もっと見る
            var posX2 = unlimitedTicketMoreBtn.transform.position.x;
            var posY2 = unlimitedTicketMoreBtn.transform.position.y;
        }

        isCreatedUnlimitedTicketHistory = true;
    }

    /// <summary>
    /// サブスクリプション購入履歴Container作成
    /// </summary>
    private void CreateSubscribeHistoryContainer()
    {
        // 作成済みならば
        if (isCreatedSubscribeHistory)
        {
            // This follows the same build steps as CreateHistoryContainer, using the subscription
            // list.
            return;
        }

        // 前の物を消します
        if (null != mSubscribeHistoryContainer.transform.Find("Grid"))
        {
            Destroy(mSubscribeHistoryContainer.transform.Find("Grid").gameObject);
        }

        Transform trans = mSubscribeHistoryContainer.transform.Find("GridBase");
        trans.gameObject.SetActive(true);
        GameObject itemGridObj = Instantiate<Transform>(trans).gameObject;
        itemGridObj.transform.parent = mSubscribeHistoryContainer.transform;
        trans.gameObject.SetActive(false);
        itemGridObj.transform.localScale = new Vector3(1f, 1f, 1f);
        itemGridObj.transform.localPosition = new Vector3(230f, -20f, 0f);
        itemGridObj.name = "Grid";
            
        // プレファブ変数いよるものは中抜きしない方よい
        GameObject subscribeHistoryItem = itemGridObj.transform.Find("ItemBase").gameObject;
        GameObject subscribeMoreBtn = itemGridObj.transform.Find("More/MoreButton").gameObject;
        Transform labelTrans = itemGridObj.transform.Find("Label");

        int count = 0;
        // 項目を追加
        foreach (SubscribeHistoryDto subscribeHistoryDto in SubscribeHistoryDao.SubscribeHistoryList)
        {
            GameObject obj = Instantiate<GameObject>(subscribeHistoryItem, itemGridObj.transform);
            obj.name = count.ToString("00000");

            // 年月日
            obj.transform.Find("DateLabel").GetComponent<UILabel>().text = subscribeHistoryDto.Date;

            // プラン名
            string planName = subscribeHistoryDto.PlanName;
            obj.transform.Find("ReasonLabel").GetComponent<UILabel>().text = planName;

            // プラン価格
            obj.transform.Find("PointLabel").GetComponent<UILabel>().text = subscribeHistoryDto.Name;

            // 表示制限数を超えたら非表示
            if (DISPLAY_LIMIT_COUNT <= count)
            {
                obj.SetActive(false);
            }

            count++;
        }

        // 非表示は最後に実行
        subscribeHistoryItem.transform.parent = this.transform;
        subscribeHistoryItem.SetActive(false);

        // 位置確定
        itemGridObj.GetComponent<UIGrid>().Reposition();

        // 表示する項目があるか
        if (0 < SubscribeHistoryDao.SubscribeHistoryList.Count)
        {
            labelTrans.gameObject.SetActive(false);
        }
        else
        {
            // 項目がないことを知らせるメッセージを表示
            labelTrans.GetComponent<UILabel>().text = Message.NoHistory;
            labelTrans.gameObject.SetActive(true);
            var posX = labelTrans.position.x;
            var posY = labelTrans.position.y;
        }

        // 9項目以下ならば
        if (SubscribeHistoryDao.SubscribeHistoryList.Count <= 9)
        {
            subscribeMoreBtn.SetActive(false);
            // 1個目
            var posX2 = itemGridObj.transform.GetChild(0).position.x;
            var posY2 = itemGridObj.transform.GetChild(0).position.y;
        }
        else
        {
            subscribeMoreBtn.SetActive(true);
            // もっと見る
            var posX2 = subscribeMoreBtn.transform.position.x;
            var posY2 = subscribeMoreBtn.transform.position.y;
        }

        isCreatedSubscribeHistory = true;
    }

    /// <summary>
    /// 履歴ボタンイベント生成
    /// </summary>
    private void SetTabEvent()
    {
        // EventDelegate finds the handler by its method name as a string, so renaming one of these
        // public methods breaks the click binding without a compile error.
        mPointTabEvent.onClick.Add(new EventDelegate(this, "OnHistoryButton"));
        mHeartTabEvent.onClick.Add(new EventDelegate(this, "OnHeartHistoryButton"));
        mSubscribeTabEvent.onClick.Add(new EventDelegate(this, "OnSubscribeHistoryButton"));
        mUnlimitedTicketTabEvent.onClick.Add(new EventDelegate(this, "OnUnlimitedTicketHistoryButton"));
    }

    /// <summary>
    /// ショップ履歴切り替え
    /// </summary>
    /// <param name="changeTab"></param>
    private void SetChangeTab(MAIN_TAB changeTab)
    {
        // Both header tabs are found under the Tab object that Awake stored.
        Transform labelShop = changeShopHistoryTab.Find("ShopTab");
        Transform labelHistory = changeShopHistoryTab.Find("HistoryTab");

        labelShop.Find("Label").GetComponent<UILabel>().text = "ショップ";
        labelHistory.Find("Label").GetComponent<UILabel>().text = "履歴";

        // These two colors are parsed from HTML-style codes. Both backgrounds are set to the off
        // color first, and the selected side then gets the on color for its label and icon.
        Color off = GetColor("#CE5296FF");
        Color on = GetColor("#FFFFFF");

        labelShop.GetComponent<UISprite>().color = off;
        labelHistory.GetComponent<UISprite>().color = off;

        // ショップ側
        if (changeTab == MAIN_TAB.SHOP)
        {
            // The shop side uses the "on" background and its icon color. The history side switches
            // to the off background and the off icon sprite.
            labelShop.GetComponent<UISprite>().spriteName = "tab_rank_on1";
            labelHistory.GetComponent<UISprite>().spriteName = "tab_rank_off2";
            
            labelShop.Find("Label").GetComponent<UILabel>().color = on;
            labelShop.Find("Label").GetComponent<UILabel>().effectColor = on;

            labelHistory.Find("Label").GetComponent<UILabel>().color = off;
            labelHistory.Find("Label").GetComponent<UILabel>().effectColor = off;

            labelShop.Find("Icon").GetComponent<UISprite>().color = on;
            labelHistory.Find("Icon").GetComponent<UISprite>().spriteName = "ic_history_off";

        }
        // 履歴側
        else if (changeTab == MAIN_TAB.HISTORY)
        {
            // This mirrors the shop branch: the history background and label use the on state and
            // the history icon sprite is set.
            labelShop.GetComponent<UISprite>().spriteName = "tab_rank_off1";
            labelHistory.GetComponent<UISprite>().spriteName = "tab_rank_on2";

            labelShop.Find("Label").GetComponent<UILabel>().color = off;
            labelShop.Find("Label").GetComponent<UILabel>().effectColor = off;

            labelHistory.Find("Label").GetComponent<UILabel>().color = on;
            labelHistory.Find("Label").GetComponent<UILabel>().effectColor = on;

            labelShop.Find("Icon").GetComponent<UISprite>().color = off;
            labelHistory.Find("Icon").GetComponent<UISprite>().spriteName = "info_icon_history";
        }
    }

    /// <summary>
    /// カラーコードから色を取得
    /// </summary>
    private Color GetColor(string colorCode)
    {
        // ColorUtility.TryParseHtmlString reads codes in the #RRGGBB or #RRGGBBAA form, and the
        // parsed value is returned.
        Color convertColor;
        ColorUtility.TryParseHtmlString(colorCode, out convertColor);
        return convertColor;
    }

    /// <summary>
    /// ショップ・履歴切り替えイベント設定
    /// </summary>
    private void SetChangeTabEvent()
    {
        // Only the shop tab gets a click handler here, which starts OnShopButton.
        UIEventTrigger labelShopTab = changeShopHistoryTab.Find("ShopTab").GetComponent<UIEventTrigger>();
        labelShopTab.onClick.Add(new EventDelegate(this, "OnShopButton"));
    }

    /// <summary>
    /// 初期化(タブ、一番最初の設定)
    /// </summary>
    /// <returns></returns>
    private IEnumerator ShowTask()
    {
        // 各タブのイベントを設定
        SetTabEvent();

        // ショップ・履歴切り替え
        SetChangeTabEvent();

        // ポイント利用履歴取得
        yield return StartCoroutine(GetPointList());

        // ハート利用履歴取得
        yield return StartCoroutine(GetHeartList());

        // 時間無制限チケット利用履歴取得
        yield return StartCoroutine(GetUnlimitedTicketList());

        // サブスクリプション購入履歴取得
        yield return StartCoroutine(GetSubscribeList());

        // ストア情報取得
        yield return StartCoroutine(GetStoreInfo());

        // メニュー表示
        ShowHistoryMenu();
    }

    /// <summary>
    /// メニュー表示
    /// </summary>
    private void ShowHistoryMenu()
    {
        // The shop menu starts fully transparent and its TweenAlpha is enabled so it fades in once
        // it becomes active.
        UIWidget mShopMenuWidget = mShopMenu.GetComponent<UIWidget>();
        TweenAlpha mShopMenuTween = mShopMenu.GetComponent<TweenAlpha>();


        mShopMenuWidget.alpha = 0f;
        mShopMenuTween.enabled = true;
        mShopMenu.gameObject.SetActive(true);

        // The saved tab falls back to point history when SessionData has no value for the key.
        TAB nowTab = SessionData.Get<TAB>(SessionDataKey.HISTORY_POPUP_TAB, TAB.HISTORY);

        // 最初にタブバーのポジションを合わせる
        if (nowTab == TAB.HISTORY)
        {
            // The bar is placed under the saved tab before the first switch. ChangeTab's
            // first-time branch then sets the same position again without animation.
            mTabBar.localPosition = mTabTweenPositionHistory;
        }
        else if (nowTab == TAB.HEART_HISTORY)
        {
            mTabBar.localPosition = mTabTweenPositionHeartHistory;
        }
        else if (nowTab == TAB.UNLIMITED_HISTORY)
        {
            mTabBar.localPosition = mTabTweenPositionUnlimitedTicketHistory;
        }
        else if (nowTab == TAB.SUBSCRIBE_HISTORY)
        {
            mTabBar.localPosition = mTabTweenPositionSubscribeHistory;
        }

        // isFirst is still true at this point, so this call bypasses the same-tab check even when
        // the saved tab equals mNowTab's default.
        StartCoroutine(ChangeTab(nowTab));
    }

    /// <summary>
    /// ポイント利用タブ切り替え
    /// </summary>
    /// <param name="nextTab"></param>
    /// <returns></returns>
    private IEnumerator ChangeTab(TAB nextTab)
    {
        // タブ切り替え中は処理しません
        if (isChanging)
        {
            // A tap during a running switch is dropped, not queued.
            yield break;
        }

        // 初回以外で、同じタブを押したら無視する
        if (!isFirst && (mNowTab == nextTab))
        {
            // After the first switch, tapping the tab that is already shown does nothing. The
            // first call skips this check because mNowTab has not yet been set.
            yield break;
        }

        // The flag is raised before the first yield so that taps during the data load are also
        // blocked.
        isChanging = true;

        GameObject nextContainer = null;
        Vector3 nextTabPosition = Vector3.zero;

        // 次のタブのリソースを取得
        if (nextTab == TAB.HISTORY)
        {
            nextContainer = mHistoryContainer;
            nextTabPosition = mTabTweenPositionHistory;
            // The list is fetched again on every visit, so the grid reflects the current server
            // state.
            yield return StartCoroutine(GetPointList());
            // 再生成のために、一度フラグを外します。
            isCreatedHistory = false;
            CreateHistoryContainer();
            // The newly selected tab plays its color tween forward; the old tab is reversed
            // further down.
            mHistoryTabTween.PlayForward();
        }
        else if (nextTab == TAB.HEART_HISTORY)
        {
            nextContainer = mHeartHistoryContainer;
            nextTabPosition = mTabTweenPositionHeartHistory;
            yield return StartCoroutine(GetHeartList());
            // 再生成のために、一度フラグを外します。
            isCreatedHeartHistory = false;
            CreateHeartHistoryContainer();
            mHeartHistoryTabTween.PlayForward();
        }
        else if (nextTab == TAB.UNLIMITED_HISTORY)
        {
            nextContainer = mUnlimitedTicketHistoryContainer;
            nextTabPosition = mTabTweenPositionUnlimitedTicketHistory;
            yield return StartCoroutine(GetUnlimitedTicketList());
            // 再生成のために、一度フラグを外します。
            isCreatedUnlimitedTicketHistory = false;
            CreateUnlimitedTicketHistoryContainer();
            mUnlimitedTicketHistoryTabTween.PlayForward();
        }
        else if (nextTab == TAB.SUBSCRIBE_HISTORY)
        {
            nextContainer = mSubscribeHistoryContainer;
            nextTabPosition = mTabTweenPositionSubscribeHistory;
            yield return StartCoroutine(GetSubscribeList());
            // 再生成のために、一度フラグを外します。
            isCreatedSubscribeHistory = false;
            CreateSubscribeHistoryContainer();
            mSubscribeHistoryTabTween.PlayForward();
        }

        // 最初の一回(最初の時はタブバーの移動が不要なので)
        if (isFirst)
        {
            // バーを移動
            mTabBar.localPosition = nextTabPosition;

            // Containerを透明にして表示
            nextContainer.GetComponent<UIWidget>().alpha = 0f;
            nextContainer.SetActive(true);
            // The first container fades in over the tab bar tween's duration, and the coroutine
            // waits that long before it clears the flags.
            TweenAlpha nextTween = nextContainer.GetComponent<TweenAlpha>();
            nextTween.from = 0f;
            nextTween.to = 1f;
            nextTween.duration = mTabBarTween.duration;

            // 表示開始
            nextTween.ResetToBeginning();
            nextTween.PlayForward();
            yield return new WaitForSeconds(nextTween.duration);
        }
        // 2回め以降
        else
        {
            // タブバーを移動
            mTabBarTween.from = mTabBar.localPosition;
            // Later switches animate the bar from where it is now to the new tab's position.
            mTabBarTween.to = nextTabPosition;
            mTabBarTween.ResetToBeginning();
            mTabBarTween.PlayForward();

            GameObject nowContainer = null;

            // 今迄の奴を非表示
            if (mNowTab == TAB.HISTORY)
            {
                nowContainer = mHistoryContainer;
                // The leaving tab's color is reversed and its container is chosen for the
                // fade-out.
                mHistoryTabTween.PlayReverse();
            }
            else if (mNowTab == TAB.HEART_HISTORY)
            {
                nowContainer = mHeartHistoryContainer;
                mHeartHistoryTabTween.PlayReverse();
            }
            else if (mNowTab == TAB.UNLIMITED_HISTORY)
            {
                nowContainer = mUnlimitedTicketHistoryContainer;
                mUnlimitedTicketHistoryTabTween.PlayReverse();
            }
            else if (mNowTab == TAB.SUBSCRIBE_HISTORY)
            {
                nowContainer = mSubscribeHistoryContainer;
                mSubscribeHistoryTabTween.PlayReverse();
            }
           
            TweenAlpha nowTween = nowContainer.GetComponent<TweenAlpha>();
            nowTween.from = 1f;
            nowTween.to = 0f;
            // The old container fades out in half the bar duration and the new one fades in over
            // the full duration. For example, a 0.4-second bar gives 0.2 seconds out and 0.4
            // seconds in, and taps stay blocked for 0.6 seconds.
            nowTween.duration = mTabBarTween.duration / 2;
            nowTween.ResetToBeginning();
            nowTween.PlayForward();

            yield return new WaitForSeconds(nowTween.duration);
            // The old container is deactivated only after its fade has finished.
            nowContainer.SetActive(false);

            // The spring is stopped, and the transform's y and the clip offset are reset together,
            // so the new list opens at the top. Resetting only one of them would leave the content
            // out of line with its clip area.
            mScrollView.DisableSpring();
            mScroll.localPosition = new Vector3(mScroll.localPosition.x, 0f, mScroll.localPosition.z);
            mScrollPanel.clipOffset = Vector2.zero;

            // Containerを表示
            nextContainer.GetComponent<UIWidget>().alpha = 0f;
            nextContainer.SetActive(true);
            TweenAlpha nextTween = nextContainer.GetComponent<TweenAlpha>();
            nextTween.from = 0f;
            nextTween.to = 1f;
            nextTween.duration = mTabBarTween.duration;
            nextTween.ResetToBeginning();
            nextTween.PlayForward();
            yield return new WaitForSeconds(nextTween.duration);
        }

        // 次のタブを記憶
        mNowTab = nextTab;

        // mNowTab is stored before the flags are cleared. Clearing isFirst here makes later calls
        // use the animated branch and the same-tab check.
        isChanging = false;
        isFirst = false;
    }

    /// <summary>
    /// ポイントリスト
    /// </summary>
    /// <returns></returns>
    private IEnumerator GetPointList()
    {
        // Each of these wrappers runs its Dao's Using coroutine with a null argument and waits for
        // it to finish. After that, the matching static list is ready for the Create method.
        yield return StartCoroutine(PointHistoryDao.Using(null));
    }

    /// <summary>
    /// ハートリスト
    /// </summary>
    /// <returns></returns>
    private IEnumerator GetHeartList()
    {
        yield return StartCoroutine(HeartHistoryDao.Using(null));
    }
    
    /// <summary>
    /// 時間無制限リスト
    /// </summary>
    /// <returns></returns>
    private IEnumerator GetUnlimitedTicketList()
    {
        yield return StartCoroutine(UnlimitedTicketHistoryDao.Using(null));
    }
    /// <summary>
    /// サブスクリプション購入履歴リスト
    /// </summary>
    /// <returns></returns>
    private IEnumerator GetSubscribeList()
    {
        yield return StartCoroutine(SubscribeHistoryDao.Using(null));
    }

    /// <summary>
    /// ストア情報を取得
    /// </summary>
    /// <returns></returns>
    private IEnumerator GetStoreInfo()
    {
        // This collects product ids from the point and heart item lists and skips any list that is
        // null.
        IList mergeItemIdList = new List<string>();

        if (null != mPointItemList)
        {
            foreach (Dictionary<string, object> item in mPointItemList)
            {
                mergeItemIdList.Add(item["product_id"]);
            }
        }

        if (null != mHeartItemList)
        {
            foreach (Dictionary<string, object> item in mHeartItemList)
            {
                mergeItemIdList.Add(item["product_id"]);
            }
        }

        // The call waits for the purchase plugin to return products for the collected ids.
        yield return StartCoroutine(VCPurchase.Instance.GetProducts(mergeItemIdList, true, (pluginResult, products) =>
        {
            // The map is replaced only when the plugin reports -1. Any other result keeps the
            // previous map, which starts as an empty dictionary.
            if (-1 == pluginResult)
            {
                mProductMap = products;
            }
        }));
    }

    /// <summary>
    /// 初心者ヘルプへボタン
    /// </summary>
    public void OnBeginnerHelp()
    {
        // URLが取れていなければ早期リターン
        if (mBeginerHelpUrl.Length <= 0)
        {
            // The help popup opens only once a non-empty URL is stored.
            return;
        }

        // WebViewPopupを開く
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null).GetComponent<WebViewPopup>().SetUrl(mBeginerHelpUrl);
    }

    /// <summary>
    /// ショップへ戻る
    /// </summary>
    public void OnShopButton()
    {
        // Stores the shop's point tab in SessionData before the history views are swapped for the
        // shop views.
        SessionData.Set<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.POINT);

        // 必要なオブジェクトを非表示
        mScroll.gameObject.SetActive(false);
        // Hiding the history scroll and tab bar, then showing the shop ones found by path, moves
        // the popup to the shop without closing it.
        mHistoryTabBar.gameObject.SetActive(false);
        SetChangeTab(MAIN_TAB.SHOP);

        // 必要なオブジェクトを表示
        mShopScroll = transform.Find("ShopMenu/ShopScroll");
        mShopTabBar = transform.Find("ShopMenu/TabPanel/ShopTab");
        mShopScroll.gameObject.SetActive(true);
        mShopTabBar.gameObject.SetActive(true);
    }

    //---Tips------------------
    /// <summary>
    /// 価格情報を取得
    /// </summary>
    /// <param name="productId"></param>
    /// <returns></returns>
    private string GetPrice(string productId)
    {
        // 価格情報が取得できていれば
        if (null != mProductMap && mProductMap.ContainsKey(productId))
        {
            // The try covers three failures: a value that is not a dictionary, since the as cast
            // gives null; a missing "price" key; and a price that is not a string. Each of these
            // returns the ShopPriceExc text.
            try
            {
                Dictionary<string, object> memberValue = mProductMap[productId] as Dictionary<string, object>;
                return (string)memberValue["price"];
            }
            catch (Exception)
            {
                return Message.ShopPriceExc;
            }
        }

        // A product id that is not in the map returns the ShopPriceNo text.
        return Message.ShopPriceNo;
    }
}
