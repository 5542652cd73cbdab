/*
 * Shows one coupon's detail popup: a shared block with caption, image, name, count and usage
 * period, plus a part that depends on the mode and the coupon type. ShowCouponDetailPopup stores
 * the id, type, mode and data flag, then starts SetLayout. SetLayout waits on DAO coroutines
 * before reading their data, then fills the shared block and either the story title logos with
 * main/sub tabs, the gacha banners, or the ticket content. Title chips and tab buttons rebuild the
 * story list through ReCreateStoryList and share the static isRoll flag to block repeated taps.
 * Each frame, Update checks the static ResetLayoutFlag to rebuild the popup and, for story
 * coupons, tracks dragging at the end of the scroll to trigger "read more".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// コイン図鑑ポップアップ
/// </summary>
public class CouponDetailPopup : MonoBehaviour
{
    //ストーリー流し
    public enum SCROLL_STATUS
    {
        /// <summary>
        /// Drag cycle used by Update: none, then dragStart in OnDragStarted, then displaying while
        /// readMore runs, then displayFinish, which returns to none on the next drag start or when
        /// scrolling stops.
        /// </summary>
        none = 0, // 未起動
        dragStart = 1, // ドラック中
        displaying = 2, // 表示中
        displayFinish = 3, // 表示終わったら
    }

    // popupのモードを選択する
    public enum POPUP_MODE
    {
        /// <summary>
        /// popupMode is an int, so these values are cast to int before each comparison in
        /// SetLayout.
        /// </summary>
        NORMAL = 1, // 通常モード
        MINI = 2, // 小さいサイズバージョン
        TICKET = 3, // 入院チケットバージョン
    }
    
    // スクロールする
    [SerializeField] private Transform scrollPanel;
    
    //--- レイアウト--------------------------------

    // 閉ボタン
    [SerializeField] private UnityEngine.GameObject closeButton;

    // 背景画像
    [SerializeField] private UnityEngine.GameObject bgStory; // 通常モード
    /// <summary>
    /// Activated only for coupon type 3 in normal mode.
    /// </summary>
    [SerializeField] private UnityEngine.GameObject bgGacha; // 通常モード
    [SerializeField] private UnityEngine.GameObject bgSmall; // 小サイズモード

    // 共通部分
    [SerializeField] private Transform commonObj;
    /// <summary>
    /// Position of commonObj captured in Awake; MINI mode places the block 200 below this base, so
    /// laying out again does not add the offset twice.
    /// </summary>
    private Vector3 commonObjBasePos;

    // ラベル
    [SerializeField] private UnityEngine.GameObject targetLabel;

    //--- パラメータ----------------------------------
    private int getItemId = 0;
    /// <summary>
    /// Values 1 and 2 are handled as story coupons and 3 as gacha in normal mode; Update watches
    /// the scroll only for 1 and 2.
    /// </summary>
    private int couponType = 0;
    private int popupMode = 0;
    /// <summary>
    /// Rows of title logos; sets the title panel height and how far TitlePanelReposition moves the
    /// tabs and story list.
    /// </summary>
    private int rowNumber = 1;
    /// <summary>
    /// Number of logos shown while collapsed, and also the number per row when working out rows
    /// after expanding.
    /// </summary>
    private int displayTitleCount = 4; // 4つしか表示しないから
    /// <summary>
    /// Panel height is logoHeight * rowNumber + buttonHeight; with 7 titles expanded, rowNumber is
    /// ceil(7/4) = 2 and the height is 60*2+30 = 150.
    /// </summary>
    private int logoHeight = 60;
    private int buttonHeight = 30;
    /// <summary>
    /// When false, SetLayout first reloads the campaign list through CampaignTitleListDao.Using.
    /// </summary>
    private bool couponDataFlag = false;
    private CouponListDto couponDto;
    private BeginnerTicketDto ticketDto;

    //--- パーツ設定-------------------------------
    // タイトルstoryパネル
    [SerializeField] private Transform titlePanel;
    /// <summary>
    /// Holds the cloned title logos, each named by its title id so OnTabTitleButton can reach a
    /// mask with grid.Find(id + "/TitleMask").
    /// </summary>
    [SerializeField] private Transform grid;
    private UIWidget titlePanelWidget;
    /// <summary>
    /// Filled from CouponDetailDao.CouponTitleDic; the set's iteration order decides the order in
    /// which logos are created.
    /// </summary>
    private HashSet<int> titleList;
    private bool displayTitleFlag = false; //　もっと見るを表示してるかどうかのフラグ
    private bool refineTitleFlag = false; // 今、タイトル絞ってるかフラグ
    /// <summary>
    /// 0 means no title filter; this value is passed with every tab switch and rebuild.
    /// </summary>
    private int selectTitle = 0; // 選択されてるタイトルID
    private int titleCount = 0;

    //　タブ
    [SerializeField] private Transform tabs;
    [SerializeField] private UnityEngine.GameObject mainTab;
    [SerializeField] private UnityEngine.GameObject subTab;
    /// <summary>
    /// 1 is the main tab and 2 the sub tab; it is passed as the genre id to ShowGstoryTask.
    /// </summary>
    private int selectStoryTab = 0; // メインかサブのタブ

    //　Story一覧
    [SerializeField] private Transform storyContainer;

    // Gacha一覧
    [SerializeField] private Transform gachaContainer;

    // ticket
    [SerializeField] private Transform ticketContainer;

    //--- その他---------------------------
    // ストーリー流しで使用される
    private UIScrollView scrollView;
    private UIScrollBar scrollBar;
    private SCROLL_STATUS moreStart = SCROLL_STATUS.none;
    /// <summary>
    /// Setting none also clears _dragvalueCount, so every drag cycle starts counting from zero.
    /// </summary>
    public SCROLL_STATUS MoreStart
    {
        get { return moreStart; }
        set
        {
            if (value == SCROLL_STATUS.none)
            {
                _dragvalueCount = 0;
            }
            moreStart = value;
        }
    }

    // もっと見る
    private int _dragvalueCount = 0;
    /// <summary>
    /// Keeps readMore from running twice at once, since Update can start it again on later frames.
    /// </summary>
    private bool isReadMore = false;
    /// <summary>
    /// The end-of-scroll frame count must exceed this, so "read more" starts on the 21st counted
    /// frame.
    /// </summary>
    private const int ScrollMoreReadDelay = 20;

    // 連打防止フラグ
    static public bool isRoll = false;

    // レイアウトをし直す
    private static bool resetLayoutFlag = false;
    /// <summary>
    /// Static, so code outside this popup can request a rebuild; the first Update that sees it true
    /// clears it and starts ReSetLayout.
    /// </summary>
    public static bool ResetLayoutFlag
    {
        set { resetLayoutFlag = value; }
        get { return resetLayoutFlag; }
    }

    // ポップアップクローズの判定
    static public bool noCouponFlag = false;

	//------------------------------------------------------
	//　初期化
	//------------------------------------------------------
	private void Awake()
	{
        // Needs a child named "ScrollBar"; the shared block stays hidden until SetLayout has data
        // to show.
        scrollView = scrollPanel.GetComponent<UIScrollView>();
        scrollBar = transform.Find("ScrollBar").gameObject.GetComponent<UIScrollBar>();
        commonObjBasePos = commonObj.localPosition;
        commonObj.gameObject.SetActive(false);
    }
    // Use this for initialization
    void Start()
    {
        // Hooks the scroll view callbacks that drive the MoreStart state used in Update.
        scrollView.onDragStarted = OnDragStarted;
        scrollView.onStoppedMoving = OnStoppedMoving;
        scrollView.ResetPosition();
    }

    // Update is called once per frame
    void Update()
    {
        // The flag is cleared before the coroutine starts, so one request leads to one rebuild.
        if (resetLayoutFlag == true) {
            ResetLayoutFlag = false;
            StartCoroutine(ReSetLayout());
        }

        //ストーリー・チケットの場合
        if (couponType == 1 || couponType == 2)
        {

            // Counts only frames where a drag is in progress and the scroll bar is at its end
            // (value 1).
            if (MoreStart == SCROLL_STATUS.dragStart)
            {
                if (scrollBar.value >= 1f)
                {
                    _dragvalueCount++;
                }
            }
            // readMore switches the state to displaying, so this condition fails on later frames
            // until a new drag cycle.
            if (MoreStart == SCROLL_STATUS.dragStart && _dragvalueCount > ScrollMoreReadDelay)
            {
                StartCoroutine(readMore());
            }
        }
    }

    /// <summary>
    /// 各キャンペーンで見ることができるコイン一覧ポップアップ
    /// </summary>
    /// <param name="id"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public void ShowCouponDetailPopup(int id, int type, int mode, bool flag = true)
    {
        // flag defaults to true, which skips reloading the campaign list in SetLayout.
        getItemId = id;
        couponType = type;
        popupMode = mode;
        couponDataFlag = flag;

        // タブ表示時にはメインを表示する
        selectStoryTab = 1;

        StartCoroutine(SetLayout());
    }

    /// <summary>
    /// 共通部分表示セット
    /// </summary>
    /// <returns></returns>
    private IEnumerator SetLayout()
    {

        // 最新化して無い場合は成分化
        if (couponDataFlag == false)
        {
            // Waits for the reload so that GetDto below reads fresh data.
            yield return StartCoroutine(CampaignTitleListDao.Using());
        }

        if (popupMode == (int)POPUP_MODE.NORMAL)
        {
            bgStory.SetActive(true);
            commonObj.gameObject.SetActive(true);
        }

        // A missing DTO sets noCouponFlag, closes the popup and ends the layout before any field
        // is filled.
        couponDto = CampaignTitleListDao.GetDto(getItemId);
        
        
        if (couponDto == null)
        {
            noCouponFlag = true;
            OnCloseButton();
            yield break;
        }

        // Copy of the base position; only MINI mode changes it before assigning it back.
        Vector3 posPos = commonObjBasePos;

        DateTime startDate;
        DateTime endDate;
        UILabel useLimitTxt;

        // In normal mode a couponType other than 1, 2 or 3 fills no type-specific part, but the
        // shared block below is still set.
        if (popupMode == (int)POPUP_MODE.NORMAL)
        {
            //通常モード
            closeButton.SetActive(true);
            switch (couponType)
            {
                // ストーリーの場合
                case 1:
                case 2:

                    bgStory.SetActive(true);
                    commonObj.Find("Caption").gameObject.SetActive(true);
                    
                    commonObj.Find("Caption/Label").GetComponent<UILabel>().text = couponDto.Caption;

                    targetLabel.SetActive(true);
                    targetLabel.GetComponent<UILabel>().text = Message.CouponTargetStory;

                    // ストーリー一覧を表示させる
                    yield return StartCoroutine(GetCouponDetail());

                    break;

                // ガチャの場合
                case 3:
                    bgGacha.SetActive(true);
                    commonObj.Find("Caption").gameObject.SetActive(true);

                    commonObj.Find("Caption/Label").GetComponent<UILabel>().text = couponDto.Caption;

                    targetLabel.SetActive(true);
                    targetLabel.GetComponent<UILabel>().text = Message.CouponTargetGacha;

                    // ガチャ一覧を表示させる
                    yield return StartCoroutine(CouponDetailDao.Using(getItemId));

                    SetGachaContainer();

                    break;
            }
        }
        else if (popupMode == (int)POPUP_MODE.MINI)
        {
            //小型化モード
            bgSmall.SetActive(true);
            targetLabel.SetActive(false);

            commonObj.Find("Caption").gameObject.SetActive(true);
            commonObj.Find("Caption/Label").GetComponent<UILabel>().text = couponDto.Caption;
            // MINI mode hides the target label and close zone and moves the shared block 200 below
            // its base position.
            posPos.y -= 200f;
            commonObj.localPosition = posPos;
            transform.Find("CloseZoneButton").gameObject.SetActive(false);
            commonObj.gameObject.SetActive(true);
        }
        else if (popupMode == (int)POPUP_MODE.TICKET)
        {
            // 入院チケットの場合
            commonObj.gameObject.SetActive(true);
            bgStory.SetActive(true);
            ticketContainer.gameObject.SetActive(true);

            targetLabel.SetActive(true);

            // Loads the ticket DTO that SetTicketContainer reads from CouponDetailDao.
            yield return StartCoroutine(CouponDetailDao.Using(getItemId));

            SetTicketContainer();
        }

        // The image loads lazily; its callback hides the loading spinner, sets the texture and
        // enables the fade-in tween.
        Transform img = commonObj.transform.Find("Texture");
        img.gameObject.AddComponent<LazyLoadTexture>().SetUrl(couponDto.ImageUrl, (Texture2D texture) => {
            img.Find("Loading").gameObject.SetActive(false);
            img.GetComponent<UITexture>().mainTexture = texture;
            img.GetComponent<TweenAlpha>().enabled = true;
        });

        commonObj.transform.Find("Name").GetComponent<UILabel>().text = couponDto.Name;

        // 使用期限
        commonObj.transform.Find("Count/Count").gameObject.SetActive(true);
        commonObj.transform.Find("Count/Number").GetComponent<UILabel>().text = couponDto.Count.ToString();

        // Dates are parsed with the invariant culture, so the result does not depend on the device
        // locale; a string in the wrong format makes DateTime.Parse throw and stops the coroutine.
        startDate = DateTime.Parse(couponDto.StartDate, CultureInfo.InvariantCulture);
        endDate = DateTime.Parse(couponDto.EndDate, CultureInfo.InvariantCulture);

        useLimitTxt = commonObj.transform.Find("UseLimit").GetComponent<UILabel>();

        // An expired coupon shows the expired text whatever its dates are.
        if (couponDto.ExpiredFlag == true)
        {
            useLimitTxt.text = Message.CouponUseLimitOut;
        }
        else
        {
            // An end year of 9999 counts as no end date, so only the start date is formatted.
            if (endDate.Year == 9999)
            {
                useLimitTxt.text = string.Format(Message.CouponUseLimitless, startDate.Year, startDate.Month, startDate.Day);
            }
            else
            {
                useLimitTxt.text = string.Format(Message.CouponUseLimit, startDate.Year, startDate.Month, startDate.Day, endDate.Year, endDate.Month, endDate.Day);
            }
        }
        yield return null;

    }

    //---- ストーリー系------------------------------
    /// <summary>
    /// ストーリー表示内容
    /// </summary>
    /// <returns></returns>
    private IEnumerator GetCouponDetail()
    {

        //コイン一覧掲載タイトル情報取得
        yield return StartCoroutine(CouponDetailDao.Using(getItemId));
        // Read only after the DAO coroutine above has finished.
        titleList = CouponDetailDao.CouponTitleDic;
        titlePanelWidget = titlePanel.GetComponent<UIWidget>();
        // Started without waiting, so GetCouponDetail, and the SetLayout step waiting on it, end
        // before the logos and list are built.
        StartCoroutine(SetStoryLayout());
    }

    //ギャラリー作成
    private IEnumerator SetStoryLayout()
    {
        titlePanel.gameObject.SetActive(true);
        // Clears logos from an earlier layout so a rebuild does not duplicate them.
        NGUITools.DestroyChildren(grid);

        // Must be set before CreateTitleLogo runs, since that method checks for the single-title
        // case.
        titleCount = titleList.Count;

        // With four titles or fewer everything fits collapsed, so the see-more button is hidden.
        if (titleCount <= displayTitleCount)
        {
            titlePanel.Find("Button").gameObject.SetActive(false);
        }

        foreach (int id in titleList)
        {
            CreateTitleLogo(id);
        }
        // Waits one frame before positioning so that objects removed above through Unity's
        // deferred destruction are gone from the grid.
        yield return null;

        SetPositionOfTitle();

        // タブ
        tabs = scrollPanel.transform.Find("Tabs");
        tabs.gameObject.SetActive(true);
        mainTab.transform.Find("Label").GetComponent<UILabel>().text = Message.MainStory;
        subTab.transform.Find("Label").GetComponent<UILabel>().text = Message.SpinOffStory;

        CreateStoryList();
    }

    // storyリストを生成させる
    private void CreateStoryList()
    {

        // Storyリストを生成
        storyContainer.gameObject.SetActive(true);
        // CouponStoryContainer builds the story rows; this popup only activates its container and
        // asks it to fill.
        CouponStoryContainer container = storyContainer.gameObject.GetComponent<CouponStoryContainer>();
        container.SetStoryContainer();

    }

    //１枚分のタイトルロゴ作成---------------
    private void CreateTitleLogo(int titleId)
    {
        // Clones the hidden TitleButtonBase template into the grid; naming the clone by title id
        // lets the chip handlers find it later.
        GameObject titleLogoBase = titlePanel.Find("TitleButtonBase").gameObject;
        GameObject titleObject = Instantiate(titleLogoBase, grid) as GameObject;
        Transform titleButton = titleObject.transform.Find("Button");
        titleObject.name = titleId.ToString();
        titleObject.transform.localScale = new Vector3(1f, 1f, 1f);
        titleObject.SetActive(true);
        MTitleDto m_titleDto = MasterDao.MTitleDao.GetDto(titleId);

        // カスタム作成部分
        titleObject.AddComponent<LazyLoadTexture>().SetUrl(m_titleDto.ImgUrl, (Texture2D texture) => {
            titleObject.transform.Find("Texture/Loading").gameObject.SetActive(false);
            titleObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
            titleObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        });

        // 1つしか無い場合は後はなし
        if(titleCount == 1)
        {
            titleObject.transform.Find("TitleMask").gameObject.SetActive(false);
            titleButton.gameObject.SetActive(false);
            return;
        }

        // 最初はマスクを表示する
        titleObject.transform.Find("TitleMask").gameObject.SetActive(true);

        // 押下イベント設定
        EventDelegate del = new EventDelegate(this, "OnTabTitleButton");
        del.parameters[0].value = titleId;
        del.parameters[1].value = titleObject;
        titleButton.GetComponent<UIEventTrigger>().onClick.Add(del);
    }

    //---- タイトルの並び替えとボタン設定-------
    private void SetPositionOfTitle()
    {
        // Collapsed: children from index 4 on are hidden, rowNumber goes back to 1, the button
        // reads SeeMore, and the panel clip offset and position are reset. Expanded: every child
        // is shown, and with 10 titles rowNumber becomes ceil(10/4) = 3.
        int i = 0;
        foreach (Transform child in grid)
        {
            // もっとみを表示してないとき
            if (displayTitleFlag == false)
            {
                if (i >= displayTitleCount)
                {
                    child.gameObject.SetActive(false);
                    rowNumber = 1;
                    titlePanel.Find("Button/Label").GetComponent<UILabel>().text = Message.SeeMore;
                }
                i++;

                //横スクロールの高さ変更
                scrollPanel.GetComponent<UIPanel>().clipOffset = new Vector2(0f, 5f);

                scrollPanel.transform.localPosition = new Vector3(0f, -15f, 0f);

            }
            // もっとみを表示してるとき
            else
            {
                child.gameObject.SetActive(true);
                //一列おける限界数
                rowNumber = (int)System.Math.Ceiling((double)titleCount / displayTitleCount);
                titlePanel.Find("Button/Label").GetComponent<UILabel>().text = Message.Close;
            }
        }

        // Example: collapsed gives 60*1+30 = 90; expanded with rowNumber 3 gives 60*3+30 = 210.
        titlePanelWidget.height = (logoHeight * rowNumber) + buttonHeight;
        GridSort();
    }

    // 並び替えの再ロード
    private void GridSort()
    {
        // Lays out the grid again after children were shown or hidden.
        grid.gameObject.GetComponent<UIGrid>().Reposition();
    }

    //---- タイトルのもっと見るボタンの切り替え ---

    //--もっとみるをおした時
    public void SwitchTitleDisplay()
    {
        // The flag value from before the toggle is passed, so TitlePanelReposition gets true when
        // collapsing and false when expanding, and SetPositionOfTitle below then applies the new
        // state.
        if (displayTitleFlag == true)
        {
            StartCoroutine(TitlePanelReposition(displayTitleFlag));
            displayTitleFlag = false;
        }
        else {
            StartCoroutine(TitlePanelReposition(displayTitleFlag));
            displayTitleFlag = true;
        }

        SetPositionOfTitle();
    }


    /// <summary>
    //タイトル一覧の表示切替時のパネル並び替え
    /// </summary>
    /// <param name="flag"></param>
    /// <returns></returns>
    private IEnumerator TitlePanelReposition(bool flag)
    {
        // When flag is true the shift runs at once, using the expanded rowNumber before
        // SetPositionOfTitle resets it to 1. When false it first yields a frame, so it uses the
        // rowNumber that SetPositionOfTitle has just raised.
        tabs = scrollPanel.transform.Find("Tabs");
        Vector3 tabPos = tabs.localPosition;
        Vector3 storyPos = storyContainer.localPosition;

        // 開く処理の場合は高さを増やし、ストーリーリストを下げる
        if (flag == true)
        {
            // Example: with rowNumber 3 the tabs and story list move by 3*60-30 = 150 units, up
            // when true and down when false.
            tabPos.y += (rowNumber * logoHeight) - buttonHeight;
            storyPos.y += (rowNumber * logoHeight) - buttonHeight;

        }
        // 下げる処理の場合は高さを減らし、ストーリーリストを上げる
        else
        {
            yield return null;

            tabPos.y -= (rowNumber * logoHeight) - buttonHeight;
            storyPos.y -= (rowNumber * logoHeight) - buttonHeight;
        }

        tabs.localPosition = tabPos;
        storyContainer.localPosition = storyPos;

        yield return null;
    }

    //タイトルのchipが押された時の処理
    private void OnTabTitleButton(int titleId, GameObject titleObject)
    {

        // Ignores taps while a previous request is still marked in progress.
        if (isRoll == true) return;
        isRoll = true;

        // Resets the story container's "read more" count because the list is about to be rebuilt.
        CouponStoryContainer.Singleton().resetMoreDisplayCount();

        // 今はタイトルしぼってる場合
        if (refineTitleFlag == true)
        {
            // さっきのIDと今のIDが一緒の場合はAll表示する
            if (selectTitle == titleId)
            {
                // 戻す
                grid.Find(titleId + "/TitleMask").gameObject.SetActive(true);

                // フラグ消す
                refineTitleFlag = false;
                // Tapping the selected chip again clears the filter; rebuilding with title id 0
                // shows every title in the current tab.
                StartCoroutine(ReCreateStoryList(selectStoryTab));
                selectTitle = 0;
                return;
            }

            // 他のマスクを全て生やす
            foreach (Transform child in grid)
            {
                // Switching the filter to another chip unmasks only that chip and masks all the
                // others.
                if (child.name == titleId.ToString())
                {
                    child.Find("TitleMask").gameObject.SetActive(false);

                }
                else
                {
                    child.Find("TitleMask").gameObject.SetActive(true);
                }
            }

            // もっと見るが展開されてる場合は元に戻す
            if (displayTitleFlag == true)
            {
                SwitchTitleDisplay();
            }

            // Collapses an expanded title panel first, then rebuilds the list filtered to the new
            // title.
            StartCoroutine(ReCreateStoryList(selectStoryTab, titleId));
            selectTitle = titleId;
            return;
        }
        // First selection with no filter active: unmask the tapped chip and turn filtering on.
        grid.Find(titleId + "/TitleMask").gameObject.SetActive(false);

        // フラグ有効
        refineTitleFlag = true;

        // もっと見るが展開されてる場合は元に戻す
        if (displayTitleFlag == true)
        {
            SwitchTitleDisplay();
        }
        StartCoroutine(ReCreateStoryList(selectStoryTab, titleId));
        selectTitle = titleId;
    }

    //ストーリー流し
    private void OnDragStarted()
    {

        // A finished "read more" lets the next drag start a new cycle; while displaying, drags are
        // ignored.
        if (MoreStart == SCROLL_STATUS.displayFinish)
        {
            MoreStart = SCROLL_STATUS.none;
        }

        if (MoreStart != SCROLL_STATUS.none) return;

        MoreStart = SCROLL_STATUS.dragStart;
    }
    private void OnStoppedMoving()
    {

        // Stopping the scroll also ends a finished cycle, so the next drag can count again.
        if (MoreStart == SCROLL_STATUS.displayFinish)
        {
            MoreStart = SCROLL_STATUS.none;
        }
    }
    private IEnumerator readMore()
    {

        // Runs one "read more" at a time and sets displaying for its whole run, which stops Update
        // from starting it again.
        if (isReadMore == true) yield break;
        isReadMore = true;

        MoreStart = SCROLL_STATUS.displaying;

        yield return CouponStoryContainer.Singleton().ReadMore();

        MoreStart = SCROLL_STATUS.displayFinish;

        isReadMore = false;
    }

    //---  タブの切り替え --------------------------

    /// <summary>
    /// ストーリータブの再構築
    /// </summary>
    private IEnumerator ReCreateStoryList(int genreId, int titleId = 0)
    {
        // 新しくリストを作りなおす
        yield return StartCoroutine(CouponStoryContainer.Singleton().ShowGstoryTask(genreId, titleId));
    }

    // メインストーリーのタブを押したら
    public void SwitchMainTab()
    {
        // 現在ロード中の場合は操作しない
        if (selectStoryTab == 1) return;

        if (isRoll == true) return;
        isRoll = true;

        CouponStoryContainer.Singleton().resetMoreDisplayCount();

        // The selected tab gets the colored background with a white label, and the other tab gets
        // the opposite.
        mainTab.GetComponent<UISprite>().color = GetColor("#CE5296FF");
        subTab.GetComponent<UISprite>().color = GetColor("#FFFFFF");
        mainTab.transform.Find("Label").gameObject.GetComponent<UILabel>().color = GetColor("#FFFFFF");
        subTab.transform.Find("Label").gameObject.GetComponent<UILabel>().color = GetColor("#CE5296FF");


        // IDを変更させる
        selectStoryTab = 1;
        // Keeps the current title filter when switching tabs.
        StartCoroutine(ReCreateStoryList(selectStoryTab, selectTitle));
    }

    // サブストーリータブを押したら
    public void SwitchSubTab()
    {
        // 現在ロード中の場合は操作しない
        if (selectStoryTab == 2) return;
        if (isRoll == true) return;
        isRoll = true;

        CouponStoryContainer.Singleton().resetMoreDisplayCount();
        mainTab.GetComponent<UISprite>().color = GetColor("#FFFFFF");
        subTab.GetComponent<UISprite>().color = GetColor("#CE5296FF");
        mainTab.transform.Find("Label").gameObject.GetComponent<UILabel>().color = GetColor("#CE5296FF");
        subTab.transform.Find("Label").gameObject.GetComponent<UILabel>().color = GetColor("#FFFFFF");


        // IDを変更させる
        selectStoryTab = 2;

        StartCoroutine(ReCreateStoryList(selectStoryTab, selectTitle));
    }

    
    // ガチャの場合はガチャバナー生成
    private void SetGachaContainer()
    {
        // Reads the list loaded by CouponDetailDao.Using in SetLayout; banners are numbered from
        // 1.
        IList<ApplicableGachaSeriesDto> list = CouponDetailDao.getMGachaDtoList;
        NGUITools.DestroyChildren(gachaContainer.Find("GachaGrid"));
        
        int index = 0;
        foreach (ApplicableGachaSeriesDto dto in list)
        {
            index++;
            CreateGachaBanner(dto, index);
        }

        // classでリポジション
        Transform grid = gachaContainer.Find("GachaGrid");
        grid.GetComponent<UIGrid>().Reposition();

        gachaContainer.gameObject.SetActive(true);
    }

    /// <summary>
    /// ガチャバナー作成
    /// </summary>
    /// <param name="mGachaSeriesId"></param>
    private void CreateGachaBanner(ApplicableGachaSeriesDto dto, int index)
    {
        // Clones the BannerBase template into GachaGrid for one gacha series.
        GameObject bannerBase = gachaContainer.Find("BannerBase").gameObject;

        // banner画像生成
        Transform grid = gachaContainer.Find("GachaGrid");
        GameObject banner = Instantiate(bannerBase, grid) as GameObject;
        // Zero-padded names, such as 2 becoming "0002", put name order in the same order as the
        // list, so "0002" comes before "0010".
        banner.name = index.ToString("0000");
        banner.transform.localScale = new Vector3(1f, 1f, 1f);

        // カスタム作成
        banner.transform.Find("Texture").gameObject.AddComponent<LazyLoadTexture>().SetUrl(dto.BannerImagePath, (Texture2D text) => {
            banner.transform.Find("Loading").gameObject.SetActive(false);
            banner.transform.Find("Texture").GetComponent<UITexture>().mainTexture = text;
        });

        // 押下イベント設定
        EventDelegate del = new EventDelegate(this, "OnClickGachaBanner");
        // The gacha series id is bound as the handler's only argument.
        del.parameters[0].value = dto.GachaSeriesId;
        banner.GetComponent<UIEventTrigger>().onClick.Add(del);

        banner.SetActive(true);

    }

    // ガチャバナー押下
    public void OnClickGachaBanner(int mGachaSeriesId)
    {
        // 各ガチャにあるGachaSeriesIDを保持する
        SessionData.Delete(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID);
        SessionData.Set(SessionDataKey.CAMPAIGNPOPUP_OPEN_FLAG, false);
        SessionData.Set(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID, mGachaSeriesId);

        CommonPopupManager.ClosePopup();

        StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventTopScene));
    }

    // 入院チケットの場合はコンテナ生成
    private void SetTicketContainer()
    {
        // Reads the DTO again, so the ticket view depends on the same campaign data SetLayout
        // checked for null.
        couponDto = CampaignTitleListDao.GetDto(getItemId);

        // ticketDTOの設定
        ticketDto = CouponDetailDao.getBeginnerDto;

        // コイン表示系
        GameObject ticketCaption = commonObj.transform.Find("Caption").gameObject;
        ticketCaption.SetActive(true);
        // タイトル名非表示
        ticketCaption.transform.Find("Label").gameObject.SetActive(false);
        // コイン名設定
        GameObject ticketCoinName = ticketCaption.transform.Find("Label2").gameObject;
        ticketCoinName.GetComponent<UILabel>().text = couponDto.Caption;
        ticketCoinName.SetActive(true);

        // 時限設定
        GameObject timeLimit = ticketCaption.transform.Find("LimitTime").gameObject;
        timeLimit.GetComponent<UILabel>().text = string.Format(Message.TicketLimitTime, ticketDto.LimitHours, ticketDto.LimitMinutes);
        timeLimit.SetActive(true);

        // 以前使用した、ストーリー設定がある場合
        if (ticketDto.GstoryId > 0 && ticketDto.TitleId > 0 && ticketDto.StoryName != "")
        {
            GameObject nextStoryObj = ticketContainer.Find("NextStoryContainer").gameObject;
            GameObject storyLabel = nextStoryObj.transform.Find("StoryLabel").gameObject;
            GameObject nextStoryButton = nextStoryObj.transform.Find("Button").gameObject;
            GameObject nextStoryLabel = nextStoryObj.transform.Find("NextStoryLabel").gameObject;

            // ラベル設定
            targetLabel.GetComponent<UILabel>().text = Message.TicketReadingStory;

            // ストーリー名設定
            storyLabel.GetComponent<UILabel>().text = ticketDto.StoryName;


            // ストーリー画像設定
            nextStoryObj.transform.Find("Texture").gameObject.AddComponent<LazyLoadTexture>().SetUrl(ticketDto.ImgUrl, (Texture2D texture) => {
                nextStoryObj.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
            });

            //押下イベント設定
            EventDelegate del;

            // 次話ストーリーのIDがちゃんと取れてる場合
            if (ticketDto.NextStoryName != "" && ticketDto.NextScenarioId != 0)
            {
                nextStoryButton.transform.Find("Label").GetComponent<UILabel>().text = Message.UseTicketAndReadButton;
                nextStoryLabel.GetComponent<UILabel>().text = string.Format(Message.TicketNextStory, ticketDto.NextStoryName);

                del = new EventDelegate(this, "OnUseTicketAndReadButton");
                del.parameters[0].value = ticketDto.GstoryId;
                del.parameters[1].value = ticketDto.NextScenarioId;
                nextStoryButton.GetComponent<UIEventTrigger>().onClick.Add(del);
            }
            else
            {
                // それ以降のストーリーの場合は、推奨タイトル一覧を表示し　そのタイトルへ飛ぶ
                nextStoryButton.transform.Find("Label").GetComponent<UILabel>().text = Message.OtherStoryButton;
                nextStoryLabel.SetActive(false);

                del = new EventDelegate(this, "OnTapTitle");
                del.parameters[0].value = ticketDto.TitleId;
                nextStoryButton.GetComponent<UIEventTrigger>().onClick.Add(del);
            }

            nextStoryObj.SetActive(true);

            // Returning here keeps the recommended list hidden when a previous story exists.
            return;
        }

        // 以前読んだストーリーの記録がない場合
        GameObject recommendContainer = ticketContainer.Find("RecommendTitleContainer").gameObject;
        targetLabel.GetComponent<UILabel>().text = Message.TicketRecommend;

        // Recommended titles come from a static list on BeginnerTicketDto, not from the loaded
        // ticket DTO.
        HashSet<int> titleList = BeginnerTicketDto.BeginnerTicketTitleList;

        int index = 0;
        foreach (int id in titleList)
        {
            index++;
            SetReccomendTitleList(recommendContainer, id, index);
        }

        // classでリポジション
        Transform grid = recommendContainer.transform.Find("Grid");
        grid.GetComponent<UIGrid>().Reposition();

        recommendContainer.SetActive(true);
    }

    // 読書待ちチケットを使用する場合
    private void OnUseTicketAndReadButton(int gstoryId, int scenarioId)
    {

        // すでに使用されてる場合は画面遷移せずに何もしない
        if (UserDao.UnlimitedTicketInfo != null && UserDao.UnlimitedTicketInfo.TicketUseStatus == 1)
        {
            //利用中メッセージ
            MessagePopup.Format popup = new MessagePopup.Format();

            popup.SetButton(Message.OK, () =>
            {
                CommonPopupManager.ClosePopup();
            });
            CommonPopupManager.ShowPopupMessage(Message.BeginnerTicketUsingNotice, null, 20, popup);

            return;
        }

        // チケットを使用する
        StartCoroutine(UseTicketAndRead(gstoryId, scenarioId));
    }
    /// <summary>
    /// Waits for the ticket use flow for this coupon to finish before moving to the story.
    /// </summary>
    public IEnumerator UseTicketAndRead(int gstoryId, int scenarioId)
    {
        // 入院チケット使用処理
        yield return StartCoroutine(BeginnerTicketUsePopup.Using(getItemId));

        // ストーリーへ移動
        OnReadStory(gstoryId, scenarioId);
    }
    // 入院チケットのストーリー遷移
    public void OnReadStory(int gstoryId, int scenarioId)
    {
        // Carries the user's resume story types into the session with the chosen story and
        // scenario before loading the story scene.
        int story = UserDao.ResumeStoryType;
        int chaStory = UserDao.ResumeChapterStoryType;

        // セッションセット
        StoryHelper.SetContinueSession(gstoryId, scenarioId);
        // 通常ストーリーストーリータイプ
        StoryHelper.SetSpecialStorySession(story, chaStory);
        //シーン推移
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }

    // タイトルのイベントボタン押下
    private void OnTapTitle(int titleId)
    {
        // webviewからの飛びの選択セット
        SessionData.Set(SessionDataKey.TITLE_SCENE_TITLE_ID, titleId);
        SessionData.Set(SessionDataKey.TITLE_SCENE_SELECT_TAB_FROM_WEBVIEW, 2);
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
    }

    // 並列に並べるバージョン
    private void SetReccomendTitleList(GameObject obj, int titleId, int index)
    {
        // Clones GridBase into the recommend grid, names it by zero-padded index, loads the title
        // image and binds OnTapTitle with the title id.
        GameObject bannerBase = obj.transform.Find("GridBase").gameObject;

        // banner画像生成
        Transform grid = obj.transform.Find("Grid");
        GameObject banner = Instantiate(bannerBase, grid) as GameObject;
        banner.name = index.ToString("0000");
        banner.transform.localScale = new Vector3(1f, 1f, 1f);

        MTitleDto m_titleDto = MasterDao.MTitleDao.GetDto(titleId);
      
        // カスタム作成
        banner.transform.Find("Texture").gameObject.AddComponent<LazyLoadTexture>().SetUrl(m_titleDto.ImgUrl, (Texture2D texture) => {
            banner.transform.Find("Loading").gameObject.SetActive(false);
            banner.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
        });

        // 押下イベント設定
        EventDelegate del = new EventDelegate(this, "OnTapTitle");
        del.parameters[0].value = titleId;
        banner.GetComponent<UIEventTrigger>().onClick.Add(del);

        banner.SetActive(true);

    }

    /// <summary>
    /// 連打防止フラグをfalse
    /// </summary>
    public static void ResetIsRoll()
    {
        // Lets the tab and title chip handlers accept taps again.
        isRoll = false;
    }

    //カラー変更
    private Color GetColor(string colorCode)
    {
        // Converts an HTML-style color code such as "#FFFFFF" with Unity's ColorUtility.
        Color convC;
        ColorUtility.TryParseHtmlString(colorCode, out convC);
        return convC;
    }

    /// <summary>
    /// Forces a fresh load by clearing couponDataFlag and resetting the campaign DAO, hides the
    /// shared block, runs SetLayout again, then rebuilds the story list for the current tab and
    /// title filter.
    /// </summary>
    public IEnumerator ReSetLayout()
    {
        couponDataFlag = false;
        CampaignTitleListDao.Reset();
        commonObj.gameObject.SetActive(false);

        yield return StartCoroutine(SetLayout());
        StartCoroutine(ReCreateStoryList(selectStoryTab, selectTitle));
    }

    //ポップアップ閉じる
    public void OnCloseButton()
    {
        // Also called from SetLayout when the coupon DTO is missing.
        CommonPopupManager.ClosePopup();
    }


}
