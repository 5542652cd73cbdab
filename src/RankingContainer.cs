/*
 * Builds and runs the ranking panel of the home screen. It holds three grids of rank banners
 * (titles, stories, characters) for a weekly or monthly range, sorted by review count or by
 * average rating. SetRanking fetches all three lists through RankingTabDao, sorts them and
 * instantiates the first 25 banners of each. StartGrid then parks each grid's BannerBase object
 * outside the grid, and ClearGrid must undo that before any rebuild. Range tabs and the sort
 * pull-down rebuild through coroutines that take turns via isRebuilding, while summary tabs only
 * change which grid is visible. Update watches the scroll panel and, once the user has dragged to
 * the end of the list for enough frames, readMore adds up to 25 more banners to the visible grid,
 * driven by the MoreStart status and stopping at 100 or at the end of the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static RankingTabDao;

public class RankingContainer : IHomeBanner
{
    /// <summary>
    /// Drives the load-more cycle: none becomes dragStart in OnDragStarted, readMore sets
    /// displaying, and displayFinish follows either an exhausted list or a finished batch.
    /// OnDragStarted or OnStoppedMoving then return it to none so a later drag can trigger loading
    /// again.
    /// </summary>
    public enum SCROLL_STATUS
    {
        none,
        dragStart,
        apiStart,
        apiComplete,
        displayStart,
        displaying,
        displayFinish
    }
    /// <summary>
    /// Chooses the comparator in SortList: AVERAGE orders by rating average first, COUNT by review
    /// count first, both descending.
    /// </summary>
    private enum SORT
    {
        AVERAGE = 1,
        COUNT = 2,
    }

    /// <summary>
    /// 表示の上限数（デフォルトは100）
    /// </summary>
    int displayLimitCount = 100;

    /// <summary>
    /// Banner prefabs cloned once per ranking entry by the CreateBanner methods, one per grid. Each
    /// needs a UIEventTrigger and the child paths those methods look up, such as Rank, Label,
    /// Rating, Rating/Background, Num, Loading and Texture.
    /// </summary>
    [SerializeField] GameObject mTitleBannerBase;
    [SerializeField] GameObject mStoryBannerBase;
    [SerializeField] GameObject mCharaBannerBase;
    // テーブル
    private Transform contentsTable;
    // Gridパネル内のタイトル
    private Transform mTitleGrid;
    // Gridパネル内のストーリー
    private Transform mStoryGrid;
    // Gridパネル内のキャラクター
    private Transform mCharaGrid;
    // ソートのプルダウンリスト
    private Transform sortPullDown;
    // スクロールパネル
    private Transform scrollPanel;
    // スクロールパネルの中身
    private UIScrollView scrollView;
    // レイアウトのテーブル
    private GameObject layoutTable;

    /// <summary>
    /// 週間のタブ
    /// </summary>
    private GameObject weekTab;
    /// <summary>
    /// 月間のタブ
    /// </summary>
    private GameObject monthTab;
    /// <summary>
    /// タイトルのタブ
    /// </summary>
    private GameObject titleTab;
    /// <summary>
    /// ストーリーのタブ
    /// </summary>
    private GameObject storyTab;
    /// <summary>
    /// キャラクターのタブ
    /// </summary>
    private GameObject charaTab;
    /// <summary>
    /// ヘッダーのラベル(ホームバナーの一覧に戻る or　ホーム)
    /// </summary>
    private string headerLabel;
    /// <summary>
    /// 週間:1 月間:2 の想定
    /// </summary>
    int selectRangeTab;
    /// <summary>
    /// 作品,キャラ,タイトルは3から順に1:タイトル　2：キャラ　3:ストーリー を想定
    /// </summary>
    int selectSummaryTab;
    /// <summary>
    /// 選択色 Hexデータ
    /// </summary>
    string selectColor;

    /// <summary>
    /// スクロールバー
    /// </summary>
    private UIScrollBar scrollBar;
    private float scrollBarValue;
    // スクロールバーの位置確認用変数
    private float scrollVarValueBase = 0;

    // コルーチンスタートの状態管理
    public SCROLL_STATUS MoreStart
    {
        get
        {
            return moreStart;
        }
        set
        {
            // Returning to none also clears the drag frame counter, so each new drag has to build
            // up its own count of frames at the list end before readMore can fire.
            if (value == SCROLL_STATUS.none)
            {
                _dragvalueCount = 0;
            }
            moreStart = value;
        }
    }
    /// <summary>
    /// コルーチンを呼び出す前の状態
    /// </summary>
    private SCROLL_STATUS moreStart = SCROLL_STATUS.none;


    /// <summary>
    /// スクロール状態などを見て、多重呼び出しを防ぐ確認用
    /// </summary>
    private const int ScrollMoreReadDelay = 20;
    /// <summary>
    /// ドラッグ時間の確認用
    /// </summary>
    private int _dragvalueCount;

    /// <summary>
    /// ランキングのリストインデックス（タイトルタブ用）
    /// </summary>
    private int titleRankingListIdx = 0;
    /// <summary>
    /// ランキングの初回表示件数（タイトルタブ用）
    /// </summary>
    private const int titleRankingFirstDisplayCount = 25;
    /// <summary>
    /// ランキングのさらに見る表示件数（タイトルタブ用）
    /// </summary>
    private const int titleRankingMoreDisplayCount = 25;
    /// <summary>
    /// ランキングのリストインデックス（ストーリータブ用）
    /// </summary>
    private int storyRankingListIdx = 0;
    /// <summary>
    /// ランキングの初回表示件数（ストーリータブ用）
    /// </summary>
    private const int storyRankingFirstDisplayCount = 25;
    /// <summary>
    /// ランキングのさらに見る表示件数（ストーリータブ用）
    /// </summary>
    private const int storyRankingMoreDisplayCount = 25;
    /// <summary>
    /// ランキングのリストインデックス（キャラタブ用）
    /// </summary>
    private int charaRankingListIdx = 0;
    /// <summary>
    /// ランキングの初回表示件数（キャラタブ用）
    /// </summary>
    private const int charaRankingFirstDisplayCount = 25;
    /// <summary>
    /// ランキングのさらに見る表示件数（キャラタブ用）
    /// </summary>
    private const int charaRankingMoreDisplayCount = 25;
    // リストはやめて返却値のIListそのままで
    private IList<RankingDto> titleList = new List<RankingDto>();
    private IList<RankingDto> charaList = new List<RankingDto>();
    private IList<RankingDto> storyList = new List<RankingDto>();
    /// <summary>
    /// Lets OnChangePullDownDelay ignore the first non-empty change it receives; only later
    /// selections rebuild the grids.
    /// </summary>
    bool isOnChangeFirst = true;
    /// <summary>
    /// True from a rebuild's ClearGrid until its SetRanking has run. Another rebuild waits for it.
    /// </summary>
    bool isRebuilding = false;

    /// <summary>
    /// Starts as COUNT to match the entry SetPopupList selects, so the first SetRanking sorts by
    /// review count.
    /// </summary>
    private SORT selectSort = SORT.COUNT;

    /// <summary>
    /// お知らせの表示状態
    /// </summary>
    bool displayAnnounce = false;

    /// <summary>
    /// お知らせバナーが動く際のスクロールパネルポジション
    /// </summary>
    float announceBannerMoveLimit;

    /// <summary>
    /// Runs after Awake has found scrollView. Hooks the drag callbacks that feed MoreStart, resets
    /// the scroll position, then builds the whole panel through SetHomeBanner.
    /// </summary>
    void Start()
    {
        scrollView.onDragStarted = OnDragStarted;
        scrollView.onDragFinished = OnDragFinished;
        scrollView.onStoppedMoving = OnStoppedMoving;
        scrollView.ResetPosition();

        SetHomeBanner();
    }

    /// <summary>
    /// Looks up the shared scroll panel and the small scroll bar by absolute scene path; those
    /// objects must exist when this component wakes, or the lookups throw. The announce limit is
    /// read once here and compared every frame in Update.
    /// </summary>
    void Awake()
    {
        // スクロールパネルを探す
        scrollPanel = GameObject.Find("UIRoot/MainCamera/ScrollPanel/ContentsPanel").transform;

        scrollView = scrollPanel.GetComponent<UIScrollView>();

        // スクロールバーを探す
        scrollBar = GameObject.Find("UIRoot/MainCamera/ScrollBarSmall").GetComponent<UIScrollBar>();
        scrollVarValueBase = scrollBar.value;
        scrollBarValue = scrollBar.value;

        announceBannerMoveLimit = HomeSceneController.Singleton().AnnouncePosittionMoveLimit;
    }

    /// <summary>
    /// Deactivation stops a rebuild's coroutine, so its flag is released here.
    /// </summary>
    void OnDisable()
    {
        isRebuilding = false;
    }

    /// <summary>
    /// 毎フレームの更新
    /// </summary>
    void Update()
    {
        // スクロールパネルのポジションでバナーが表示されてるかを確認する
        if (scrollPanel.localPosition.y >= announceBannerMoveLimit)
        {
            // The scroll bar is attached only on the frame the panel crosses the limit, not on
            // every frame it stays past it.
            if (displayAnnounce == false)
            {
                // まだバーが動いていなければonのフラグが入っていない状態なのでここで立てる
                scrollView.verticalScrollBar = scrollBar.GetComponent<UIScrollBar>();

            }
            // バナーが表示されている状態
            displayAnnounce = true;
        }
        else
        {
            // もしバーが動いていたら動作不具合を起こさないようにスクロールバーの指定を消す
            if (displayAnnounce == true)
            {
                // Detaching on the way back down keeps the scroll bar out of the scroll view while
                // the panel is below the limit; displayAnnounce records which side the panel is
                // on.
                scrollView.verticalScrollBar = null;
            }
            // バナーが表示されていない状態
            displayAnnounce = false;
        }

        // リストの下までスクロールしたとき、ドラッグしているとき更に描画するリストが有るときにAPI通信を行う
        if (MoreStart == SCROLL_STATUS.dragStart)
        {
            // Counts Update frames spent with the bar at its end value of 1 while the panel is
            // past the limit. Frames that fail this test do not reset the count; only a return to
            // none does.
            if (scrollBar.value >= 1.0 && displayAnnounce == true)
            {
                _dragvalueCount++;
            }
        }
        if (MoreStart == SCROLL_STATUS.dragStart)
        {
            // readMore fires on the first frame the count exceeds ScrollMoreReadDelay, which is
            // the 21st qualifying frame. readMore moves MoreStart off dragStart at once, so it is
            // not called again on the next frame.
            if (_dragvalueCount > ScrollMoreReadDelay)
            {
                if (_dragvalueCount > ScrollMoreReadDelay)
                {
                    readMore();
                }
            }
        }

    }

    /// <summary>
    /// Marks the home scene as touched and arms the load-more check, but only from none or after a
    /// finished batch. While a batch is displaying, a new drag does not re-arm loading.
    /// </summary>
    void OnDragStarted()
    {
        HomeSceneController.Singleton().IsOnTap = true;
        // A drag after a finished batch starts a fresh cycle; passing through none also clears the
        // frame counter.
        if (MoreStart == SCROLL_STATUS.displayFinish)
        {
            MoreStart = SCROLL_STATUS.none;
        }

        if (MoreStart != SCROLL_STATUS.none)
        {
            return;
        }

        MoreStart = SCROLL_STATUS.dragStart;
    }

    /// <summary>
    /// Only clears the tap flag. MoreStart stays dragStart, so Update keeps counting frames at the
    /// list end after the finger lifts.
    /// </summary>
    void OnDragFinished()
    {
        HomeSceneController.Singleton().IsOnTap = false;
    }

    /// <summary>
    /// Once scrolling settles after a batch, the cycle resets to none and the next drag can arm
    /// loading again.
    /// </summary>
    void OnStoppedMoving()
    {
        if (MoreStart == SCROLL_STATUS.displayFinish)
        {
            MoreStart = SCROLL_STATUS.none;
        }
    }

    /// <summary>
    /// ・ランキングバナーをセットする
    /// </summary>
    public void SetHomeBanner()
    { 

        // ランキングバナーの本体であるテーブルを探す
        layoutTable = transform.Find("StoryBannerTable").gameObject;

        // Gridパネルを探す
        mTitleGrid = layoutTable.transform.Find("BannerPanel/BannerGridPanel/TitleGrid");
        mStoryGrid = layoutTable.transform.Find("BannerPanel/BannerGridPanel/BannerGrid");
        mCharaGrid = layoutTable.transform.Find("BannerPanel/BannerGridPanel/CharaGrid");

        #region プルダウン

        // ソートのプルダウンリスト
        sortPullDown = layoutTable.transform.Find("Sort/SortPullDown");
        // The pull-down items are filled before the onChange listener is added; OnChangePullDown
        // rebuilds the grids on later selections.
        SetPopupList();
        EventDelegate.Add(sortPullDown.GetComponent<UIPopupList>().onChange, OnChangePullDown);

        #endregion

        #region 状態

        // Defaults are the weekly range, the story tab and the weekly colour. SetRanking reads
        // selectRangeTab and OnStoryTab reads selectColor, so these must be set first.
        selectRangeTab = 1;
        selectColor = "#CE5296FF";
        selectSummaryTab = 3;

        #endregion

        #region ボタン

        #region テーブルの管理

        #endregion
        #region ボタン
        // Tabs are found and wired before SetRanking, and the tab visuals below need the weekTab
        // and monthTab references that SetButtonEvent assigns.
        SetButtonEvent();
        // Builds all three grids for the weekly range. Every later rebuild must call ClearGrid
        // first, because StartGrid moves each grid's BannerBase out of its grid.
        SetRanking();

        // Puts the range tabs into the weekly-selected look, the same one OnWeekTabDelay applies.
        weekTab.transform.GetComponent<UISprite>().spriteName = "tab_rank_on1";
        weekTab.transform.GetComponent<UISprite>().color = GetColor(selectColor);
        weekTab.transform.Find("Label").GetComponent<UILabel>().color = Color.white;
        weekTab.transform.Find("Label").GetComponent<UILabel>().effectColor = Color.white;
        monthTab.transform.GetComponent<UISprite>().spriteName = "tab_rank_off2";
        monthTab.transform.GetComponent<UISprite>().color = GetColor(selectColor);
        monthTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor(selectColor);
        monthTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor(selectColor);

        // Shows the story grid and colours its tab; this call also sends the story-tab tap event
        // log.
        OnStoryTab();

        // Lays out the whole table once tabs, pull-down and grids are in place.
        layoutTable.transform.GetComponent<UITable>().Reposition();

        #endregion

        #endregion
    }

    /// <summary>
    /// 各項目のボタンをセットする
    /// </summary>
    private void SetButtonEvent()
    {
        // ボタンの管理

        Transform tab = layoutTable.transform.Find("Tab");

        // 週・月のタブと、タイトル、ストーリー、キャラのタブを設定する
        weekTab = tab.Find("Tab2/WeeklyTab").gameObject;
        // Range tabs live under Tab2 and summary tabs under Tab3. Each needs a Label child and a
        // UIEventTrigger, and the summary tabs also need the Line child that the tab handlers
        // colour.
        monthTab = tab.Find("Tab2/MonthlyTab").gameObject;
        titleTab = tab.Find("Tab3/TitleTab").gameObject;
        storyTab = tab.Find("Tab3/StorytTab").gameObject;
        charaTab = tab.Find("Tab3/CharaTab").gameObject;

        weekTab.transform.Find("Label").GetComponent<UILabel>().text = Message.RankingWeekTab;
        monthTab.transform.Find("Label").GetComponent<UILabel>().text = Message.RankingMonthTab;
        titleTab.transform.Find("Label").GetComponent<UILabel>().text = Message.RankingTitleTab;
        storyTab.transform.Find("Label").GetComponent<UILabel>().text = Message.RankingStoryTab;
        charaTab.transform.Find("Label").GetComponent<UILabel>().text = Message.RankingCharaTab;

        // NGUI's EventDelegate binds by method name, so renaming OnWeekTab or its siblings
        // silently breaks the tab clicks.
        EventDelegate weekCallback = new EventDelegate(this, "OnWeekTab");
        EventDelegate monthCallback = new EventDelegate(this, "OnMonthTab");
        EventDelegate titleCallback = new EventDelegate(this, "OnTitleTab");
        EventDelegate storyCallback = new EventDelegate(this, "OnStoryTab");
        EventDelegate charaCallback = new EventDelegate(this, "OnCharaTab");

        UIEventTrigger weekUIEvent = weekTab.transform.GetComponent<UIEventTrigger>();
        UIEventTrigger monthUIEvent = monthTab.transform.GetComponent<UIEventTrigger>();
        UIEventTrigger titleUIEvent = titleTab.transform.GetComponent<UIEventTrigger>();
        UIEventTrigger storyUIEvent = storyTab.transform.GetComponent<UIEventTrigger>();
        UIEventTrigger charaUIEvent = charaTab.transform.GetComponent<UIEventTrigger>();

        weekUIEvent.onClick.Add(weekCallback);
        monthUIEvent.onClick.Add(monthCallback);
        titleUIEvent.onClick.Add(titleCallback);
        storyUIEvent.onClick.Add(storyCallback);
        charaUIEvent.onClick.Add(charaCallback);
    }

    /// <summary>
    /// ランキングを設定する
    /// </summary>
    private void SetRanking()
    {
        // All three lists are refetched for the current range on every build, replacing the old
        // ones before SortList sorts them in place.
        titleList = RankingTabDao.RankingDao.GetDtoListTypeTitle(selectRangeTab);
        charaList = RankingTabDao.RankingDao.GetDtoListTypeChara(selectRangeTab);
        storyList = RankingTabDao.RankingDao.GetDtoListTypeStory(selectRangeTab);
        // ソート
        SortList();
        // それぞれタイトル、ストーリー、キャラのリストを作成し、準備できたらグリッドを始める
        SetRankingTitle();
        SetRankingStory();
        SetRankingChara();
        // StartGrid must follow banner creation. It relies on each grid still holding its
        // BannerBase, which ClearGrid puts back before a rebuild.
        StartGrid();

    }

    /// <summary>
    /// タイトルランキングを表示する
    /// </summary>
    private void SetRankingTitle()
    {
        // 有効なバナー数
        int _limitCount = titleRankingFirstDisplayCount;

        // ランキングのタイトル件数とバナーカウントの比較
        if (_limitCount > titleList.Count)
        {
            // Caps the first batch at the list size: a 12-entry list gives 12 banners instead of
            // 25, and an empty list gives none.
            _limitCount = titleList.Count;
        }

        // titleRankingListIdx must be 0 when SetRanking runs, and it advances even when
        // CreateBannerTitle skips an entry. Rank labels therefore keep their list position: a
        // skipped third entry yields banners 1, 2 and 4.
        for (int i = 0; i < _limitCount; i++)
        {
            var titleRankingDto = titleList[i];
            // タイトル形式のバナーを作る
            CreateBannerTitle(titleRankingListIdx, titleList[i]);
            titleRankingListIdx++;
        }
    }

    /// <summary>
    /// ストーリーランキングを表示する
    /// </summary>
    private void SetRankingStory()
    {
        // 有効なバナー数
        int _limitCount = storyRankingFirstDisplayCount;

        // ランキングのタイトル件数とバナーカウントの比較
        if (_limitCount > storyList.Count)
        {
            _limitCount = storyList.Count;
        }
        // Same capped first batch as the title grid; storyRankingListIdx also advances past
        // entries that CreateBannerStory skips.
        for (int i = 0; i < _limitCount; i++)
        {
            var storyRankingDto = storyList[i];
            // ストーリー形式のバナーを作る
            CreateBannerStory(storyRankingListIdx, storyList[i]);
            storyRankingListIdx++;
        }
    }

    /// <summary>
    /// キャラランキングを表示する
    /// </summary>
    private void SetRankingChara()
    {
        // 有効なバナー数
        int _limitCount = charaRankingFirstDisplayCount;

        // ランキングのタイトル件数とバナーカウントの比較
        if (_limitCount > charaList.Count)
        {
            _limitCount = charaList.Count;
        }

        // Same pattern for characters; charaRankingListIdx ends up as the number of list entries
        // consumed, not the number of banners shown.
        for (int i = 0; i < _limitCount; i++)
        {
            // キャラ形式のバナーを作る
            CreateBannerChara(charaRankingListIdx, charaList[i]);
            charaRankingListIdx++;
        }
    }


    /// <summary>
    /// Gridの準備
    /// </summary>
    private void StartGrid()
    {
        //先ほど作成したゲームオブジェクトを取得
        GameObject titleBannerBase = mTitleGrid.transform.Find("BannerBase").gameObject;
        // Each grid holds a child named BannerBase among the new banners. Detaching it to this
        // object leaves only rank banners for the grid to lay out.
        GameObject storyBannerBase = mStoryGrid.transform.Find("BannerBase").gameObject;
        GameObject charaBannerBase = mCharaGrid.transform.Find("BannerBase").gameObject;
        //並び順を変更するために親要素を変更
        titleBannerBase.transform.parent = this.gameObject.transform;
        storyBannerBase.transform.parent = this.gameObject.transform;
        charaBannerBase.transform.parent = this.gameObject.transform;
        //非表示
        titleBannerBase.SetActive(false);
        // Hidden while parked outside its grid.
        storyBannerBase.SetActive(false);
        charaBannerBase.SetActive(false);
        //名前変更（後でFind等で取り出すため）
        titleBannerBase.name = "BannerBaseTitle";
        // ClearGrid searches for these names to put each object back, so the two methods must use
        // the same names.
        storyBannerBase.name = "BannerBaseStory";
        charaBannerBase.name = "BannerBaseChara";
        //順番整理
        mTitleGrid.GetComponent<UIGrid>().Reposition();
        // Lays out each grid now that only rank banners remain in it.
        mStoryGrid.GetComponent<UIGrid>().Reposition();
        mCharaGrid.GetComponent<UIGrid>().Reposition();

    }

    /// <summary>
    /// ランキングを作る前にいったんバナーを空にする
    /// </summary>
    void ClearGrid()
    {
        // Unity delays Destroy until after the current update loop, so the old banners still exist
        // right after these calls; the rebuild coroutines wait 0.3 seconds before SetRanking. The
        // parked BannerBase objects sit outside the grids, so they survive.
        DestroyGridChildren(mTitleGrid);
        DestroyGridChildren(mStoryGrid);
        DestroyGridChildren(mCharaGrid);
        // These names exist only after StartGrid has run, so two ClearGrid calls without a
        // SetRanking between them would fail to find the objects.
        GameObject titleBannerBase = transform.Find("BannerBaseTitle").gameObject;
        GameObject storyBannerBase = transform.Find("BannerBaseStory").gameObject;
        GameObject charaBannerBase = transform.Find("BannerBaseChara").gameObject;
        // Moves each parked object back into its grid and restores the BannerBase name, so the
        // next StartGrid can find and park it again.
        titleBannerBase.transform.parent = mTitleGrid.transform;
        storyBannerBase.transform.parent = mStoryGrid.transform;
        charaBannerBase.transform.parent = mCharaGrid.transform;
        titleBannerBase.name = "BannerBase";
        storyBannerBase.name = "BannerBase";
        charaBannerBase.name = "BannerBase";
    }

    /// <summary>
    /// Gridパネルを空にするする
    /// </summary>
    /// <param name="grid">grid.</param>
    void DestroyGridChildren(Transform grid)
    {
        // Walks the grid's direct children. Destroying inside the loop works because removal only
        // happens after the current update loop.
        foreach (Transform node in grid)
        {
            UnityEngine.Object.Destroy(node.gameObject);
        }

    }

    /// <summary>
    /// さらに読み込む関数
    /// </summary>
    private void readMore()
    {

        // Set before the checks so Update stops calling readMore. If selectSummaryTab is none of
        // 1, 2 or 3, the status stays displaying.
        MoreStart = SCROLL_STATUS.displaying;

        // タイトルタブが選択されている（さらに読み込みに来たので）
        if (selectSummaryTab == 1)
        {
            // Stops once every entry is consumed or the 100-entry cap is reached; for example, a
            // 40-entry list at index 40, or a 150-entry list at index 100, ends loading.
            if (titleRankingListIdx >= titleList.Count || titleRankingListIdx >= displayLimitCount)
            {
                // displayFinish lets the next drag, or the scroll coming to rest, reset the cycle
                // to none.
                MoreStart = SCROLL_STATUS.displayFinish;
                return;
            }
            // なければローディングを表示する
            CommonWebRequest.GetLoadingPanel().Visible(700);

            // Invoke finds the method by name after 0.5 seconds, so renaming readMoreTitleRanking
            // breaks this without a compile error. The loading panel stays up until that method
            // hides it.
            Invoke("readMoreTitleRanking", 0.5f);
        }

        // ストーリータブが選択されている（さらに読み込みに来たので）
        else if (selectSummaryTab == 3)
        {
            if (storyRankingListIdx >= storyList.Count || storyRankingListIdx >= displayLimitCount)
            {
                MoreStart = SCROLL_STATUS.displayFinish;
                return;
            }
            // なければローディングを表示する
            CommonWebRequest.GetLoadingPanel().Visible(700);

            // Same delayed, name-based call as the title branch; value 3 is the story tab.
            Invoke("readMoreStoryRanking", 0.5f);
        }

        // キャラタブが選択されている（さらに読み込みに来たので）
        else if (selectSummaryTab == 2)
        {
            if (charaRankingListIdx >= charaList.Count || charaRankingListIdx >= displayLimitCount)
            {
                MoreStart = SCROLL_STATUS.displayFinish;
                return;
            }
            // なければローディングを表示する
            CommonWebRequest.GetLoadingPanel().Visible(700);

            // Value 2 is the character tab; its batch also runs by name after half a second.
            Invoke("readMoreCharaRanking", 0.5f);
        }
    }

    /// <summary>
    /// 次のランキング読み込み
    /// </summary>
    void readMoreTitleRanking()
    {
        // 有効な取得件数
        int _limitCount = titleRankingListIdx + titleRankingMoreDisplayCount;

        // ランキングのタイトル件数とバナーカウントの比較
        if (_limitCount > titleList.Count)
        {
            // 有効な取得件数がタイトルリストのカウントを大きい（これ未満までしか表示できない）場合、有効な取得件数をタイトルリストのカウントに設定
            _limitCount = titleList.Count;
        }

        // 表示できる上限件数とバナーカウントの比較
        if (_limitCount > displayLimitCount)
        {
            // Example: index 75 with 150 entries stays at 100 after both clamps, so this batch
            // adds ranks 76 to 100 and the next readMore stops at the cap.
            _limitCount = displayLimitCount;
        }


        // i and titleRankingListIdx start equal and advance together, so each pass builds position
        // i with rank i+1. An entry missing from the master data still uses up its position.
        for (int i = titleRankingListIdx; i < _limitCount; i++)
        {
            var titleRankingDto = titleList[i];
            // タイトル形式のバナーを作る
            CreateBannerTitle(titleRankingListIdx, titleList[i]);
            titleRankingListIdx++;
        }
        // Only the title grid is laid out again, since banners were added to it alone.
        mTitleGrid.GetComponent<UIGrid>().Reposition();

        // The status and the loading panel are cleared only after the batch is in place, which
        // ends the cycle readMore started.
        MoreStart = SCROLL_STATUS.displayFinish;
        CommonWebRequest.GetLoadingPanel().Invisibul();
    }

    /// <summary>
    /// 次のストーリー読み込み
    /// </summary>
    void readMoreStoryRanking()
    {
        // 有効な取得件数
        int _limitCount = storyRankingListIdx + storyRankingMoreDisplayCount;

        // ランキングのストーリー件数とバナーカウントの比較
        if (_limitCount > storyList.Count)
        {
            // Example: index 25 with 40 stories gives a limit of 40, adding ranks 26 to 40; the
            // next readMore then finds the list exhausted.
            _limitCount = storyList.Count;
        }
        // 表示できる上限件数とバナーカウントの比較
        if (_limitCount > displayLimitCount)
        {
            _limitCount = displayLimitCount;
        }
        // Same lockstep of i and storyRankingListIdx as the title batch.
        for (int i = storyRankingListIdx; i < _limitCount; i++)
        {
            // ストーリー形式のバナーを作る
            CreateBannerStory(storyRankingListIdx, storyList[i]);
            storyRankingListIdx++;
        }
        // Lays out only the story grid before ending the batch.
        mStoryGrid.GetComponent<UIGrid>().Reposition();

        MoreStart = SCROLL_STATUS.displayFinish;
        CommonWebRequest.GetLoadingPanel().Invisibul();
    }

    /// <summary>
    /// 次のキャラクター読み込み
    /// </summary>
    void readMoreCharaRanking()
    {
        // 有効な取得件数
        int _limitCount = charaRankingListIdx + charaRankingMoreDisplayCount;

        // ランキングのタイトル件数とバナーカウントの比較
        if (_limitCount > charaList.Count)
        {
            // 有効な取得件数がキャラクターリストのカウントを大きい（これ未満までしか表示できない）場合、有効な取得件数をキャラクターカウントに設定
            _limitCount = charaList.Count;
        }

        // 表示できる上限件数とバナーカウントの比較
        if (_limitCount > displayLimitCount)
        {
            // The 100-entry cap applies after the list-size clamp, so a long character list stops
            // at rank 100.
            _limitCount = displayLimitCount;
        }

        for (int i = charaRankingListIdx; i < _limitCount; i++)
        {
            // キャラクター形式のバナーを作る
            CreateBannerChara(charaRankingListIdx, charaList[i]);
            charaRankingListIdx++;
        }
        // The character grid is laid out again, then the status and loading panel are cleared as
        // in the other batches.
        mCharaGrid.GetComponent<UIGrid>().Reposition();

        MoreStart = SCROLL_STATUS.displayFinish;
        CommonWebRequest.GetLoadingPanel().Invisibul();
    }

    /// <summary>
    /// ランキングのさらに見るをリセットするメソッド
    /// </summary>
    private void resetMoreDisplayCount(int selectRangeTab)
    {
        // Ranges 1 and 2 reset all three indices alike, so a rebuild starts every grid from rank
        // 1. Any other value leaves the indices as they are, and the next SetRanking would
        // continue numbering from them.
        switch (selectRangeTab)
        {
            case 1:
                titleRankingListIdx = 0;
                storyRankingListIdx = 0;
                charaRankingListIdx = 0;
                break;
            case 2:
                titleRankingListIdx = 0;
                storyRankingListIdx = 0;
                charaRankingListIdx = 0;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 週間のタブが押された時
    /// </summary>
    void OnWeekTab() { StartCoroutine(OnWeekTabDelay()); }
    /// <summary>
    /// Coroutine started by a week tab click. Only a real range change rebuilds, and the tab
    /// visuals are updated after the new grids exist.
    /// </summary>
    IEnumerator OnWeekTabDelay()
    {
        if (selectRangeTab != 1)
        {
            // Set before waiting, so a second click on the same tab during the wait finds range 1
            // and does nothing.
            selectRangeTab = 1;
            // Waits for a rebuild already in progress, such as a pull-down change, to finish
            // SetRanking before this one clears the grids.
            while (isRebuilding)
            {
                yield return null;
            }
            isRebuilding = true;
            // The indices go back to 0 so the new banners are numbered from rank 1.
            resetMoreDisplayCount(selectRangeTab);
            // タブの表示を切り替える
            ClearGrid();
            // The banners destroyed by ClearGrid are gone by the end of this wait, before
            // SetRanking fills the same grids again.
            yield return new WaitForSeconds(0.3f);
            SetRanking();
            isRebuilding = false;
            // selectColor changes only after the rebuild; the summary tab handlers reuse it for
            // the active tab's line and label.
            selectColor = "#CE5296FF";
            weekTab.transform.GetComponent<UISprite>().spriteName = "tab_rank_on1";
            weekTab.transform.GetComponent<UISprite>().color = GetColor("#CE5296FF");
            weekTab.transform.Find("Label").GetComponent<UILabel>().color = Color.white;
            weekTab.transform.Find("Label").GetComponent<UILabel>().effectColor = Color.white;
            monthTab.transform.GetComponent<UISprite>().spriteName = "tab_rank_off2";
            monthTab.transform.GetComponent<UISprite>().color = GetColor("#CE5296FF");
            monthTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor("#CE5296FF");
            monthTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor("#CE5296FF");
            // Recolours only the active summary tab in the weekly colour; the inactive tabs keep
            // their fixed unselected colour.
            if (selectSummaryTab == 1)
            {
                titleTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor("#CE5296FF");
                titleTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor("#CE5296FF");
                titleTab.transform.Find("Line").GetComponent<UISprite>().color = GetColor("#CE5296FF");
            }
            else if (selectSummaryTab == 3)
            {
                storyTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor("#CE5296FF");
                storyTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor("#CE5296FF");
                storyTab.transform.Find("Line").GetComponent<UISprite>().color = GetColor("#CE5296FF");
            }
            else if (selectSummaryTab == 2)
            {
                charaTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor("#CE5296FF");
                charaTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor("#CE5296FF");
                charaTab.transform.Find("Line").GetComponent<UISprite>().color = GetColor("#CE5296FF");
            }
            // The range tap is logged only when the range actually changed.
            StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_BUTTON_TAP, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "", "RankingWeek", ""));
        }
    }

    /// <summary>
    /// 月間のタブが押された時
    /// </summary>
    void OnMonthTab() { StartCoroutine(OnMonthTabDelay()); }
    /// <summary>
    /// Monthly counterpart of OnWeekTabDelay, with range 2 and the monthly colour; it shares
    /// isRebuilding with the other rebuild coroutines.
    /// </summary>
    IEnumerator OnMonthTabDelay()
    {
        if (selectRangeTab != 2)
        {
            selectRangeTab = 2;
            while (isRebuilding)
            {
                yield return null;
            }
            isRebuilding = true;
            resetMoreDisplayCount(selectRangeTab);
            // タブの表示を切り替える
            ClearGrid();
            yield return new WaitForSeconds(0.3f);
            SetRanking();
            isRebuilding = false;
            // From here on, OnTitleTab, OnStoryTab and OnCharaTab use the monthly colour.
            selectColor = "#8D6DBFFF";
            weekTab.transform.GetComponent<UISprite>().spriteName = "tab_rank_off1";
            weekTab.transform.GetComponent<UISprite>().color = GetColor("#8D6DBFFF");
            weekTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor("#8D6DBFFF");
            weekTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor("#8D6DBFFF");
            monthTab.transform.GetComponent<UISprite>().spriteName = "tab_rank_on2";
            monthTab.transform.GetComponent<UISprite>().color = GetColor("#8D6DBFFF");
            monthTab.transform.Find("Label").GetComponent<UILabel>().color = Color.white;
            monthTab.transform.Find("Label").GetComponent<UILabel>().effectColor = Color.white;
            if (selectSummaryTab == 1)
            {
                titleTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor("#8D6DBFFF");
                titleTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor("#8D6DBFFF");
                titleTab.transform.Find("Line").GetComponent<UISprite>().color = GetColor("#8D6DBFFF");
            }
            else if (selectSummaryTab == 3)
            {
                storyTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor("#8D6DBFFF");
                storyTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor("#8D6DBFFF");
                storyTab.transform.Find("Line").GetComponent<UISprite>().color = GetColor("#8D6DBFFF");
            }
            else if (selectSummaryTab == 2)
            {
                charaTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor("#8D6DBFFF");
                charaTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor("#8D6DBFFF");
                charaTab.transform.Find("Line").GetComponent<UISprite>().color = GetColor("#8D6DBFFF");
            }

            StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_BUTTON_TAP, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "", "RankingMonth", ""));
        }
    }

    /// <summary>
    /// タイトルのタブが押された時
    /// </summary>
    void OnTitleTab()
    {
        // Only changes which grid is visible. The title banners were already built by SetRanking,
        // and their loaded count and index are kept.
        selectSummaryTab = 1;
        // タブの表示を切り替える
        mStoryGrid.gameObject.SetActive(false);
        mCharaGrid.gameObject.SetActive(false);
        mTitleGrid.gameObject.SetActive(true);
        // The active tab's line and label take the current range colour from selectColor; the
        // other two labels get the fixed unselected colour.
        titleTab.transform.Find("Line").GetComponent<UISprite>().color = GetColor(selectColor);
        titleTab.transform.Find("Line").gameObject.SetActive(true);
        storyTab.transform.Find("Line").gameObject.SetActive(false);
        charaTab.transform.Find("Line").gameObject.SetActive(false);
        titleTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor(selectColor);
        titleTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor(selectColor);
        storyTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor("#9B9B9BFF");
        storyTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor("#9B9B9BFF");
        charaTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor("#9B9B9BFF");
        charaTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor("#9B9B9BFF");

        // Logs every title tab tap, even when the tab was already selected.
        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_BUTTON_TAP, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "", "RankingTitle", ""));

    }

    /// <summary>
    /// ストーリーのタブが押された時
    /// </summary>
    void OnStoryTab()
    {
        // Value 3 is the story tab, the one shown after SetHomeBanner; like the other summary
        // tabs, it rebuilds nothing.
        selectSummaryTab = 3;
        // タブの表示を切り替える
        mTitleGrid.gameObject.SetActive(false);
        mCharaGrid.gameObject.SetActive(false);
        mStoryGrid.gameObject.SetActive(true);
        storyTab.transform.Find("Line").GetComponent<UISprite>().color = GetColor(selectColor);
        titleTab.transform.Find("Line").gameObject.SetActive(false);
        storyTab.transform.Find("Line").gameObject.SetActive(true);
        charaTab.transform.Find("Line").gameObject.SetActive(false);
        titleTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor("#9B9B9BFF");
        titleTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor("#9B9B9BFF");
        storyTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor(selectColor);
        storyTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor(selectColor);
        charaTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor("#9B9B9BFF");
        charaTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor("#9B9B9BFF");
        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_BUTTON_TAP, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "", "RankingStory", ""));
    }

    /// <summary>
    /// キャラクターのタブが押された時
    /// </summary>
    void OnCharaTab()
    {
        // Value 2 marks the character tab, which readMore and SetStoryDetailRouteEvent both check.
        selectSummaryTab = 2;
        // タブの表示を切り替える
        mTitleGrid.gameObject.SetActive(false);
        mStoryGrid.gameObject.SetActive(false);
        mCharaGrid.gameObject.SetActive(true);
        charaTab.transform.Find("Line").GetComponent<UISprite>().color = GetColor(selectColor);
        titleTab.transform.Find("Line").gameObject.SetActive(false);
        storyTab.transform.Find("Line").gameObject.SetActive(false);
        charaTab.transform.Find("Line").gameObject.SetActive(true);
        titleTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor("#9B9B9BFF");
        titleTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor("#9B9B9BFF");
        storyTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor("#9B9B9BFF");
        storyTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor("#9B9B9BFF");
        charaTab.transform.Find("Label").GetComponent<UILabel>().color = GetColor(selectColor);
        charaTab.transform.Find("Label").GetComponent<UILabel>().effectColor = GetColor(selectColor);

        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_BUTTON_TAP, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "", "RankingChara", ""));
    }

    /// <summary>
    /// Builds one title banner under mTitleGrid; index is the list position, shown as rank index+1.
    /// </summary>
    private void CreateBannerTitle(int index, RankingDto rankingDto)
    {
        int titleId = rankingDto.Id;
        MTitleDto titleDto = MasterDao.MTitleDao.GetDto(titleId);

        // An entry without master title data gets no banner, though the caller still advances its
        // index.
        if (titleDto == null)
        {
            return;
        }

        // The banner panel is shown as soon as any banner is created.
        layoutTable.transform.Find("BannerPanel").gameObject.SetActive(true);
        GameObject createObject = Instantiate(mTitleBannerBase, mTitleGrid);
        // The name doubles as the rank text and is parsed back just below for the top-three
        // colouring; index 0 becomes "1".
        createObject.name = (index + 1).ToString();
        GameObject rank = createObject.transform.Find("Rank").gameObject;
        createObject.transform.Find("Label").GetComponent<UILabel>().text = createObject.name;
        SetRankNumber(int.Parse(createObject.name), rank);
        var titleName = titleDto.Name;
        createObject.transform.Find("Title").GetComponent<UILabel>().text = titleName;
        var titleCaption = titleDto.Caption;
        createObject.transform.Find("CaptionLabel").GetComponent<UILabel>().text = titleCaption;

        double average = rankingDto.RatingAverage;
        int count = rankingDto.RatingCount;
        // The average is scaled to the bar's 0-to-1 range by dividing by 5, so 4.2 fills 0.84 of
        // the bar.
        createObject.transform.Find("Rating").GetComponent<UIProgressBar>().value = (float)average / 5f;
        // Background moves from under Rating to the banner itself, which is why later lines look
        // it up as Background directly; reversing this order would fail that lookup.
        createObject.transform.Find("Rating/Background").parent = createObject.transform;
        UILabel ratingCount = createObject.transform.Find("Num").GetComponent<UILabel>();
        ratingCount.text = string.Format(Message.ReviewCount, count.ToString());
        Color color1 = GetColor("#0E143AFF");
        createObject.transform.Find("Rating").GetComponent<UISprite>().color = color1;
        createObject.transform.Find("Background").GetComponent<UISprite>().color = color1;
        ratingCount.color = color1;
        // The click handler is bound by name with titleId as its argument, so ShowTitleScene must
        // keep its name and its single int parameter.
        EventDelegate callback = new EventDelegate(this, "ShowTitleScene");
        callback.parameters[0].value = titleId;
        createObject.GetComponent<UIEventTrigger>().onClick.Add(callback);

        var titleImgUrl = titleDto.IntroImgUrl;

        // The image loads asynchronously; the callback hides Loading and sets the texture once it
        // arrives.
        createObject.AddComponent<LazyLoadTexture>().SetUrl(titleImgUrl, (texture) =>
        {
            createObject.transform.Find("Loading").gameObject.SetActive(false);
            // 画像差し込み
            createObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;

        });

        // ShowTitleScene and ShowPopupStoryDetail read this component back from the tapped banner.
        createObject.AddComponent<HomeLayoutBannerItem>().Init(
                   rankingDto,
                   this,
                   HomeSceneController.E_HomeLayoutType.rankingLayoutType);

        // Activated last, after every child and component is set up.
        createObject.SetActive(true);
    }

    private void CreateBannerStory(int index, RankingDto rankingDto)
    {
        int gStoryId = rankingDto.Id;
        MGstoryDto gStoryDto = MasterDao.MGstoryDao.GetDto(gStoryId);

        // Missing story data or a StoryType of 4 skips the banner, which leaves a gap in the rank
        // numbers.
        if (gStoryDto == null || gStoryDto.StoryType == 4)
        {
            return;
        }

        // The story's title must also resolve, because it supplies the title name and logo.
        int titleId = gStoryDto.TitleId;
        MTitleDto titleDto = MasterDao.MTitleDao.GetDto(titleId);

        if (titleDto == null)
        {
            return;
        }

        layoutTable.transform.Find("BannerPanel").gameObject.SetActive(true);
        GameObject createObject = Instantiate(mStoryBannerBase, mStoryGrid);
        createObject.name = (index + 1).ToString();
        GameObject rank = createObject.transform.Find("Rank").gameObject;
        createObject.transform.Find("Label").GetComponent<UILabel>().text = createObject.name;
        SetRankNumber(int.Parse(createObject.name), rank);
        var storyName = gStoryDto.Name;
        createObject.transform.Find("Story").GetComponent<UILabel>().text = storyName;
        var titleName = titleDto.Name;
        createObject.transform.Find("TitleName").GetComponent<UILabel>().text = string.Format(Message.RankingTitleText, titleName);
        // The caption comes from RankingTabDao, not from the story master row.
        var storyCaption = RankingTabDao.RankingDao.GetStoryCaption(gStoryId);
        createObject.transform.Find("CaptionLabel").GetComponent<UILabel>().text = storyCaption;

        bool newFlag = gStoryDto.NewStoryFlag;
        // The NewBand marker follows the story's NewStoryFlag.
        createObject.transform.Find("NewBand").gameObject.SetActive(newFlag);


        double average = rankingDto.RatingAverage;
        int count = rankingDto.RatingCount;
        createObject.transform.Find("Rating").GetComponent<UIProgressBar>().value = (float)average / 5f;
        createObject.transform.Find("Rating/Background").parent = createObject.transform;
        UILabel ratingCount = createObject.transform.Find("Num").GetComponent<UILabel>();
        ratingCount.text = string.Format(Message.ReviewCount, count.ToString());
        Color color1 = GetColor("#0E143AFF");
        createObject.transform.Find("Rating").GetComponent<UISprite>().color = color1;
        createObject.transform.Find("Background").GetComponent<UISprite>().color = color1;
        ratingCount.color = color1;
        EventDelegate callback = new EventDelegate(this, "ShowPopupStoryDetail");
        callback.parameters[0].value = gStoryId;
        createObject.GetComponent<UIEventTrigger>().onClick.Add(callback);

        var gStoryImgUrl = gStoryDto.ImgUrl;
        // Two loaders run on one banner: this one sets the main picture and hides Loading, the
        // second sets only the title logo, and either may finish first.
        createObject.AddComponent<LazyLoadTexture>().SetUrl(gStoryImgUrl, (texture) =>
        {
            createObject.transform.Find("Loading").gameObject.SetActive(false);
            // 画像差し込み
            createObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
        });

        var titleImgUrl = titleDto.ImgUrl;
        createObject.AddComponent<LazyLoadTexture>().SetUrl(titleImgUrl, (texture) =>
        {
            createObject.transform.Find("Texture/TitleLogo").GetComponent<UITexture>().mainTexture = texture;
        });

        createObject.AddComponent<HomeLayoutBannerItem>().Init(
                   rankingDto,
                   this,
                   HomeSceneController.E_HomeLayoutType.rankingLayoutType);

        createObject.SetActive(true);
    }

    /// <summary>
    /// Builds a character banner; tapping it opens the story found for that character.
    /// </summary>
    private void CreateBannerChara(int index, RankingDto rankingDto)
    {
        int charaId = rankingDto.Id;
        MCharaDto charaDto = MasterDao.MCharaDao.GetDto(charaId);
        if (charaDto == null)
        {
            return;
        }

        int titleId = charaDto.TitleId;
        // The character's story comes from RankingTabDao. It must exist and not have StoryType 4,
        // and the character's own TitleId must resolve, or no banner is made.
        int gStoryId = RankingTabDao.RankingDao.GetCharaStory(charaId);
        MGstoryDto gStoryDto = MasterDao.MGstoryDao.GetDto(gStoryId);

        if (gStoryDto == null || gStoryDto.StoryType == 4)
        {
            return;
        }

        MTitleDto titleDto = MasterDao.MTitleDao.GetDto(titleId);
        if (titleDto == null)
        {
            return;
        }

        layoutTable.transform.Find("BannerPanel").gameObject.SetActive(true);
        GameObject createObject = Instantiate(mCharaBannerBase, mCharaGrid);
        createObject.name = (index + 1).ToString();
        GameObject rank = createObject.transform.Find("Rank").gameObject;
        createObject.transform.Find("Label").GetComponent<UILabel>().text = createObject.name;
        SetRankNumber(int.Parse(createObject.name), rank);
        var charaName = charaDto.Name;
        createObject.transform.Find("Chara").GetComponent<UILabel>().text = charaName;
        var titleName = titleDto.Name;
        createObject.transform.Find("Title").GetComponent<UILabel>().text = string.Format(Message.RankingTitleText, titleName);
        var storyCaption = RankingTabDao.RankingDao.GetStoryCaption(gStoryId);
        createObject.transform.Find("CaptionLabel").GetComponent<UILabel>().text = storyCaption;

        double average = rankingDto.RatingAverage;
        int count = rankingDto.RatingCount;
        createObject.transform.Find("Rating").GetComponent<UIProgressBar>().value = (float)average / 5f;
        createObject.transform.Find("Rating/Background").parent = createObject.transform;
        UILabel ratingCount = createObject.transform.Find("Num").GetComponent<UILabel>();
        ratingCount.text = string.Format(Message.ReviewCount, count.ToString());
        Color color1 = GetColor("#0E143AFF");
        createObject.transform.Find("Rating").GetComponent<UISprite>().color = color1;
        createObject.transform.Find("Background").GetComponent<UISprite>().color = color1;
        ratingCount.color = color1;
        // Binds ShowPopupStoryDetail to the character's story id, the same handler the story
        // banners use.
        EventDelegate callback = new EventDelegate(this, "ShowPopupStoryDetail");
        callback.parameters[0].value = gStoryId;
        createObject.GetComponent<UIEventTrigger>().onClick.Add(callback);

        var gStoryImgUrl = gStoryDto.ImgUrl;
        createObject.AddComponent<LazyLoadTexture>().SetUrl(gStoryImgUrl, (texture) =>
        {
            createObject.transform.Find("Loading").gameObject.SetActive(false);
            // 画像差し込み
            createObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
        });

        var titleImgUrl = titleDto.ImgUrl;
        createObject.AddComponent<LazyLoadTexture>().SetUrl(titleImgUrl, (texture) =>
        {
            createObject.transform.Find("Texture/TitleLogo").GetComponent<UITexture>().mainTexture = texture;
        });
        createObject.AddComponent<HomeLayoutBannerItem>().Init(
                   rankingDto,
                   this,
                   HomeSceneController.E_HomeLayoutType.rankingLayoutType);


        createObject.SetActive(true);
    }

    /// <summary>
    /// Click target for title banners, bound by name in CreateBannerTitle.
    /// </summary>
    public void ShowTitleScene(int titleId)
    {
        Debug.Log("CLICK.TITLE:" + titleId);
        // UIEventTrigger.current is the trigger firing this click; its banner carries the
        // HomeLayoutBannerItem added at creation.
        HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto, UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>());

        SessionData.Set<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, titleId);
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
    }

    /// <summary>
    /// Click target for story and character banners, bound by name with a story id.
    /// </summary>
    public void ShowPopupStoryDetail(int gstoryId)
    {
        Debug.Log("CLICK.STORYID:" + gstoryId);

        HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto, UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>());
        // The route is set from the current range and summary tab before the popup opens.
        SetStoryDetailRouteEvent();
        // The popup prefab is loaded from Resources on every tap and shown through
        // CommonPopupManager, then told which story to display.
        var storyDetailPopupPrefab = Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup");
        var storyDetailPopup = CommonPopupManager.ShowPopup(storyDetailPopupPrefab, null);
        var storyDetailPopupController = storyDetailPopup.GetComponent<StoryDetailPopup>();
        storyDetailPopupController.ShowStoryDetailPopup(gstoryId);
    }

    public void SetStoryDetailRouteEvent()
    {
        // A route is set only for the story (3) and character (2) tabs, in the weekly and monthly
        // ranges; any other combination leaves the route as it was.
        if (selectRangeTab == 1)
        {
            if (selectSummaryTab == 3)
            {
                EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_RANKING_WEEK_STORY_TAB);
            }
            else if (selectSummaryTab == 2)
            {
                EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_RANKING_WEEK_CHARA_TAB);
            }
        }
        else if (selectRangeTab == 2)
        {
            if (selectSummaryTab == 3)
            {
                EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_RANKING_MONTH_STORY_TAB);
            }
            else if (selectSummaryTab == 2)
            {
                EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_RANKING_MONTH_CHARA_TAB);
            }

        }
    }
    /// <summary>
    /// 順位に応じた色を設定する（4位以下は何もしない）
    /// </summary>
    /// <param name="number">Number.</param>
    /// <param name="Rank">Rank.</param>
    private void SetRankNumber(int number, GameObject Rank)
    {
        // Colours only ranks 1 to 3; rank 4 and below keep the prefab's sprite colour.
        switch (number)
        {
            case 1:
                Rank.GetComponent<UISprite>().color = GetColor("#BCAF75FF");
                break;
            case 2:
                Rank.GetComponent<UISprite>().color = GetColor("#9B9B9BFF");
                break;
            case 3:
                Rank.GetComponent<UISprite>().color = GetColor("#CE5296FF");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Color値を返却する
    /// </summary>
    /// <returns>The color.</returns>
    /// <param name="colorCode">Color code.</param>
    private Color GetColor(string colorCode)
    {
        // Parses an HTML-style colour string such as #RRGGBBAA. The TryParse result is ignored, so
        // a bad string returns whatever the out parameter holds.
        Color color;
        ColorUtility.TryParseHtmlString(colorCode, out color);
        return color;
    }

    /// <summary>
    /// プルダウンリストのセット
    /// </summary>
    private void SetPopupList()
    {
        // Rebuilds the sort items; OnChangePullDownDelay matches selections against the same
        // Message strings.
        UIPopupList list = sortPullDown.GetComponent<UIPopupList>();
        list.Clear();
        list.AddItem(Message.RankingSortAverage);
        list.AddItem(Message.RankingSortCount);
        // Selects review count to agree with the initial value of selectSort.
        list.Set(Message.RankingSortCount, true);
    }

    //プルダウンで変更がある場合の処理
    public void OnChangePullDown() { StartCoroutine(OnChangePullDownDelay()); }

    /// <summary>
    /// Coroutine behind the sort pull-down; it rebuilds the grids in the new order after waiting
    /// out any other rebuild.
    /// </summary>
    IEnumerator OnChangePullDownDelay()
    {
        // 参照する項目が更新された
        if (UIPopupList.current.value != "")
        {
            // The first non-empty change is swallowed once; the grids built by SetHomeBanner
            // already use the default order.
            if (isOnChangeFirst)
            {
                isOnChangeFirst = false;
                yield break;
            }

            // Indices are reset before waiting on isRebuilding, so the new ranks start from 1.
            resetMoreDisplayCount(selectRangeTab);
            // The pull-down's label is set by hand to the chosen text.
            sortPullDown.Find("Label").GetComponent<UILabel>().text = (UIPopupList.current.value);

            // Any value other than the average entry falls back to COUNT.
            if (UIPopupList.current.value == Message.RankingSortAverage)
            {
                selectSort = SORT.AVERAGE;
            }
            else
            {
                selectSort = SORT.COUNT;
            }
            // Same turn-taking as the range tab coroutines, followed by clear, wait and rebuild.
            while (isRebuilding)
            {
                yield return null;
            }
            isRebuilding = true;
            ClearGrid();
            yield return new WaitForSeconds(0.3f);
            SetRanking();
            isRebuilding = false;

        }
    }

    /// <summary>
    /// リストをソートする
    /// </summary>
    private void SortList()
    {
        // The DAO lists must be List<RankingDto> instances. The as-casts give null for any other
        // IList, and Sort would then throw.
        List<RankingDto> tmpTitleList = titleList as List<RankingDto>;
        List<RankingDto> tmpStoryList = storyList as List<RankingDto>;
        List<RankingDto> tmpCharaList = charaList as List<RankingDto>;

        // Sorting is in place. List.Sort is not stable, so entries equal in both count and average
        // may come out in either order.
        switch (selectSort)
        {
            case SORT.AVERAGE:
                tmpTitleList.Sort(CompareAverage);
                tmpStoryList.Sort(CompareAverage);
                tmpCharaList.Sort(CompareAverage);
                break;
            case SORT.COUNT:
                tmpTitleList.Sort(CompareCount);
                tmpStoryList.Sort(CompareCount);
                tmpCharaList.Sort(CompareCount);
                break;
            default:
                tmpTitleList.Sort(CompareAverage);
                tmpStoryList.Sort(CompareAverage);
                tmpCharaList.Sort(CompareAverage);
                break;
        }

        // Puts the same sorted instances back into the IList fields.
        titleList = tmpTitleList;
        storyList = tmpStoryList;
        charaList = tmpCharaList;
    }

    /// <summary>
    /// DBのカウント値順にリスト並び替え
    /// </summary>
    private static int CompareCount(RankingDto a, RankingDto b)
    {
        // Descending by review count, with ties broken by the higher average. For example, two
        // entries with 10 reviews each and averages of 3.0 and 4.5 put the 4.5 entry first.
        if (a.RatingCount < b.RatingCount)
        {
            return +1;
        }
        else if (a.RatingCount > b.RatingCount)
        {
            return -1;
        }
        else if (a.RatingAverage < b.RatingAverage)
        {
            return +1;
        }
        else if (a.RatingAverage > b.RatingAverage)
        {
            return -1;
        }
        // Entries with equal count and average compare as equal.
        return 0;
    }

    /// <summary>
    /// DBの平均値順にリスト並び替え
    /// </summary>
    private static int CompareAverage(RankingDto a, RankingDto b)
    {
        // Descending by average, with ties broken by the higher count. For example, 4.8 with 1
        // review beats 4.5 with 200, and two 4.5 entries with 3 and 20 reviews put the 20-review
        // entry first.
        if (a.RatingAverage < b.RatingAverage)
        {
            return +1;
        }
        else if (a.RatingAverage > b.RatingAverage)
        {
            return -1;
        }
        else if (a.RatingCount < b.RatingCount)
        {
            return +1;
        }
        else if (a.RatingCount > b.RatingCount)
        {
            return -1;
        }
        return 0;
    }
}
