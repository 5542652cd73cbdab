/*
 * Drives the vote ranking screen: it loads ranking data through VoteRankingMasterDao and draws it
 * as rows in either a combined list or a per-group list, with buttons for choosing a group. Awake
 * finds the scene objects and restores the saved tab and group. Start hooks the scroll view
 * callbacks and runs StartTask, which fetches the data and then either shows a status popup or
 * calls SetData to rebuild the grids. Rows are shown in batches: Update watches the scroll bar
 * while MoreStart is dragStart, and readMore adds the next batch through a delayed Invoke. Tab and
 * group taps save the choice, reset the matching paging counter and rerun StartTask. A row's vote
 * button runs ShowVotePopup.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using SolteDor;

/// <summary>
/// The paging counters, the selected tab and group, and MoreStart are shared by the refresh, paging
/// and tap handlers. Any handler that changes the tab or group must reset the matching counter
/// before SetData rebuilds the rows.
/// </summary>
public class VoteRankingSceneController : MonoBehaviour
{

    //状態定数
    public enum STATUS
    {
        /// <summary>
        /// Compared against the integer ActiveStatus the DAO sets. StartTask only stops for NOTVOTE
        /// and the two NOTRANKING values and draws the screen for the rest. ShowVotePopup branches
        /// on all five.
        /// </summary>
        NOTVOTE = 0,
        SUCCESS = 1,
        NOTRANKING = 2,
        NOTPOST = 3,
        NOTRANKING_NOTPOST = 4
    }

    /// <summary>
    /// プルダウンメニューの表示状態を管理する列挙型
    /// </summary>
    public enum TAB
    {
        /// <summary>
        /// Saved as a string under VOTERANKING_SELECT_TAB and read back with Convert.ToInt32, so
        /// renumbering these would misread saved choices. Any other saved number falls into the
        /// default branches, which change no panel.
        /// </summary>
        MULTI = 1,
        GROUP = 2,
    };

    /// <summary>
    /// ScrollView移動状態
    /// </summary>
    public enum SCROLL_STATUS
    {
        /// <summary>
        /// Paging moves none → dragStart (OnDragStarted) → displaying (readMore) → displayFinish
        /// (end of readMore or of its delayed append) → none (the next drag start or scroll stop).
        /// </summary>
        none = 0,
        dragStart = 1,
        apiStart = 2,
        apiComplete = 3,
        displayStart = 4,
        displaying = 5,
        displayFinish = 6,
    }

    [SerializeField] private Transform conditionPanel;
    [SerializeField] private GameObject multiPanel;
    [SerializeField] private GameObject groupPanel;

    /// <summary>
    /// Template cloned once per ranking row into mGrid or gCharaGrid.
    /// </summary>
    [SerializeField] private GameObject rankingBase;

    /// <summary>
    /// Template cloned once per group into gSortGrid. Each clone is named after its group id, which
    /// OnTapGroup uses to find the clone again.
    /// </summary>
    [SerializeField] private GameObject groupSortButtonBase;

    private Transform categoryTable;
    private Transform scrollPanel;
    private UIScrollView scrollView;
    private Transform mGrid;
    private Transform gSortGrid;
    private Transform gCharaGrid;

    /// <summary>
    /// The group-button background is 70 tall for one line of buttons and grows by 50 for each
    /// extra line. For example, 3 lines give 70 + 50 * 2 = 170.
    /// </summary>
    private const int GroupButtonBgDefaultHeight = 70;
    private const int GroupButtonBgAddHeight = 50;

    /// <summary>
    /// Linear curve that maps elapsed fraction 0..1 to itself. MoveScrollTop and
    /// ShowScrollBarButton both use it, so changing it changes the easing of both animations.
    /// </summary>
    private AnimationCurve animCurve = AnimationCurve.Linear(0, 0, 1, 1);

    /// <summary>
    /// Used in place of the normal combined-tab sprite when there are no groups, so only one tab
    /// appears.
    /// </summary>
    private string onlyMultiTab = "1810_event_tab_01";
    private string multiTabSprite = "vote_tab_01";
    private string groupTabSprite = "vote_tab_02";

    /// <summary>
    /// Ranks 1, 2 and 3 get their own backgrounds. Other ranks use the fourth on the combined tab
    /// and the fifth on the group tab.
    /// </summary>
    private string rankingObject1 = "vote_ranking_bg_01";
    private string rankingObject2 = "vote_ranking_bg_02";
    private string rankingObject3 = "vote_ranking_bg_03";
    private string rankingObject4 = "vote_ranking_bg_04";
    private string rankingObject5 = "vote_ranking_bg_05";

    private string rankingVoteButton = "vote_ranking_vote_bt";

    /// <summary>
    /// Both are restored from saved data in Awake. A group id of 0 means no group is chosen yet,
    /// and CreateGroupSortButton then takes the first group it is given.
    /// </summary>
    private int currentTabId = 0;
    private int currentGroupId = 0;

    private GameObject multiTab;
    private GameObject groupTab;

    private UIButton topLinkButton;
    private UIButton backLinkButton;
    private UIScrollBar scrollBar;
    private UISprite handle;

    //ScollBarが動いているのか動いていないことの検知用
    private float scrollBarValue;
    //scrollBarの基準値にしているポジションのY
    //画面の高さによる基準Ycacheしておく
    private float scrollVarValueBase;

    //ScrollBarボタンの表示可否（trueなら表示、falseなら非表示）
    private bool isShowScrollButton = true;

    //ScrollBarが動いているかどうか
    private bool isScroll;

    /// <summary>
    /// Setting none clears the bottom-of-list frame counter, so each new drag must rebuild the full
    /// delay before another batch is loaded.
    /// </summary>
    public SCROLL_STATUS MoreStart
    {
        set
        {
            if (value == SCROLL_STATUS.none)
            {
                _dragvalueCount = 0;
            }
            moreStart = value;
        }
        get
        {
            return moreStart;
        }
    }
    private SCROLL_STATUS moreStart = SCROLL_STATUS.none;
    /// <summary>
    /// Update loads more only once the counter exceeds this value, that is on the 21st counted
    /// frame.
    /// </summary>
    private const int ScrollMoreReadDelay = 20;
    private int _dragvalueCount;


    //もっと見る機能 現在表示している件数
    private int totalRankingListIdx = 0;
    /// <summary>
    /// Combined list: 100 rows at first, then 100 more per load. For example, 250 rows are shown as
    /// 100, then 200, then 250.
    /// </summary>
    private const int totalRankingFirstDisplayCount = 100;
    private const int totalRankingMoreDisplayCount = 100;

    //もっと見る機能 現在表示している件数
    private int groupRankingListIdx = 0;
    /// <summary>
    /// Group list: 30 rows at first, then 20 more per load. For example, 45 rows are shown as 30,
    /// then 45.
    /// </summary>
    private const int groupRankingFirstDisplayCount = 30;
    private const int groupRankingMoreDisplayCount = 20;

    /// <summary>
    /// OnTapGroup finds the highlighted button by comparing its sprite color with colorPurple, so
    /// the highlight and normal colors must stay different.
    /// </summary>
    private Color colorWhite;
    private Color colorPink;
    private Color colorBlue;
    private Color colorPurple;
    private Color colorCheryPink;
    private Color colorLavender;

    private bool isRoll = false;

    private int voteId = 0;

    void Awake()
    {
        // Registers the scene with the common scene manager and marks the footer's vote-office
        // button as selected.
        CommonSceneManager.AwakeScene(Message.VoteRankingName, SelectedFooterButtonType.VOTEOFFICE, true);

        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_SCREEN_VIEW, "VoteRankingScene", "", "", ""));
        //インスタンスを初期化
        VoteRankingMasterDao.Reset();

        // Categoryの情報を取得
        this.categoryTable = GameObject.Find("UIRoot/MainCamera/ScrollPanel/GroupPanel/ContentsTable").transform;
        // The scroll panel is the parent of every grid found below, so it must be resolved first.
        this.scrollPanel = GameObject.Find("UIRoot/MainCamera/ScrollPanel").transform;
        scrollView = scrollPanel.GetComponent<UIScrollView>();

        // 合同順のグリッド同士を管理するPanel
        this.mGrid = scrollPanel.Find("MultiPanel/Grid");
        // グループのグリッド同士を管理するPanel
        this.gSortGrid = scrollPanel.Find("GroupPanel/ContentsTable/GroupSort/Grid").transform;
        // グループ中のグリッドのキャラ達を管理するPanel
        this.gCharaGrid = scrollPanel.Find("GroupPanel/ContentsTable/CharaScroll/Grid").transform;

        this.multiTab = conditionPanel.Find("Tab/Multi").gameObject;
        this.groupTab = conditionPanel.Find("Tab/Group").gameObject;

        // The vote id for this session. Saved view choices are only kept while it matches the id
        // stored with them.
        voteId = SessionData.Get<int>(SessionDataKey.VOTE_ID);
        // A missing or different saved vote id clears both this screen's and the vote-office
        // screen's saved choices. A different vote then opens on the default tab and on the first
        // group.
        if (!VCPermanentData.HasKeyAndNullOrEmptyCheck("VOTE_ID") ||
            voteId != Convert.ToInt32(VCPermanentData.GetData("VOTE_ID")))
        {
            // 前回の表示状態を管理する永続パラメータを削除
            VCPermanentData.Delete("VOTEOFFICE_SELECT_MENU_SORT_MULTI");
            VCPermanentData.Delete("VOTEOFFICE_SELECT_MENU_SORT_GROUP");
            VCPermanentData.Delete("VOTEOFFICE_SELECT_GROUP_SORT");
            VCPermanentData.Delete("VOTEOFFICE_POPUP_TITLE_SORT_MULTI");
            VCPermanentData.Delete("VOTEOFFICE_POPUP_TITLE_SORT_GROUP");
            // 前回の表示状態を管理する永続パラメータを削除
            VCPermanentData.Delete("VOTERANKING_SELECT_TAB");
            VCPermanentData.Delete("VOTERANKING_SELECT_GROUP_SORT");

            // Stores the current id so the next visit to the same vote keeps its saved choices.
            VCPermanentData.SetData("VOTE_ID", voteId.ToString());
        }

        // 前回の表示状態を管理する永続パラメータを取得 
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("VOTERANKING_SELECT_TAB"))
        {
            // The saved tab is reused as it stands. Values other than 1 or 2 leave both panels
            // unchanged in SetData.
            currentTabId = Convert.ToInt32(VCPermanentData.GetData("VOTERANKING_SELECT_TAB"));
        }
        else
        {
            // With nothing saved, the screen opens on the combined tab.
            currentTabId = (int)TAB.MULTI;
        }
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("VOTERANKING_SELECT_GROUP_SORT"))
        {
            currentGroupId = Convert.ToInt32(VCPermanentData.GetData("VOTERANKING_SELECT_GROUP_SORT"));
        }
        else
        {
            // Zero lets CreateGroupSortButton choose the first group while the buttons are built.
            currentGroupId = 0;
        }

        // 色の設定
        ColorUtility.TryParseHtmlString("#FFFFFF", out colorWhite);
        ColorUtility.TryParseHtmlString("#E52A90", out colorPink);
        ColorUtility.TryParseHtmlString("#0E143A", out colorBlue);
        ColorUtility.TryParseHtmlString("#8346E2", out colorPurple);
        ColorUtility.TryParseHtmlString("#FECAEE", out colorCheryPink);
        ColorUtility.TryParseHtmlString("#DAC0FF", out colorLavender);

        //ScrollBarを動かしたときにtweenによるアニメーションが発生しないようにする為
        //Buttonについているtweenを消す
        conditionPanel.Find("Tab/Multi/ChangeGroupButton").GetComponent<UIButton>().tweenTarget = null;
        conditionPanel.Find("Tab/Group/ChangeMultiButton").GetComponent<UIButton>().tweenTarget = null;

        scrollBar = GameObject.Find("UIRoot/MainCamera/ScrollBar").GetComponent<UIScrollBar>();
        // Read before any content is laid out. MoveScrollTop animates the bar back to this value,
        // and Update compares scrollBarValue against later values to detect movement.
        scrollVarValueBase = scrollBar.value;
        scrollBarValue = scrollBar.value;
        handle =scrollBar.transform.Find("ForeGround").GetComponent<UISprite>();
        //アルファをきる
        handle.alpha = 0;
        // The handle starts hidden. ShowScrollBarButton also deactivates it after fading the link
        // buttons in.
        handle.gameObject.SetActive(false);

        //ScrollBarのアクティブをfalseにしておく
        topLinkButton = GameObject.Find("UIRoot/MainCamera/TopLinkButton/TopLinkButtonBase").GetComponent<UIButton>();
        // The top button starts hidden, so the first SetData finds a hidden button and starts the
        // fade-in that shows both buttons.
        topLinkButton.gameObject.SetActive(false);
        backLinkButton = GameObject.Find("UIRoot/MainCamera/BackLinkButton/BackLinkButtonBase").GetComponent<UIButton>();
        backLinkButton.gameObject.SetActive(true);
    }

    //UIの横スクロール実行時に呼ばれるデリゲート郡
    //ドラッグが始まった時
    void OnDragStarted()
    {
        //DLLで再描画後の処理の途中でOnDragStartedが発生した時用の処理。
        if (MoreStart == SCROLL_STATUS.displayFinish)
        {
            // Clears a finished load so this drag can start a new paging cycle.
            MoreStart = SCROLL_STATUS.none;
        }

        // Any other state (a drag already counting, or a load under way) ignores the new drag.
        if (MoreStart != SCROLL_STATUS.none)
            return;
        else
            MoreStart = SCROLL_STATUS.dragStart;
    }
    //ドラッグ終了した時
    void OnDragFinished()
    {
    }
    //スクロール終了した時
    void OnStoppedMoving()
    {
        //DLLで再描画後の処理の途中でOnStoppedMoving!が発生した時用の処理。
        if (MoreStart == SCROLL_STATUS.displayFinish)
        {
            // Ending a scroll after a load resets paging to none, which also clears the frame
            // counter.
            MoreStart = SCROLL_STATUS.none;
        }
    }

    /// <summary>
    /// The callbacks are assigned here rather than in Awake, after the scroll view has been found.
    /// The first StartTask is also the one that builds the group buttons and starts the scene.
    /// </summary>
    void Start()
    {
        // Plain assignment replaces any handler already on the scroll view.
        scrollView.onDragStarted = OnDragStarted;
        scrollView.onDragFinished = OnDragFinished;
        scrollView.onStoppedMoving = OnStoppedMoving;

        // Resets the scroll position before the first rows are added.
        scrollView.ResetPosition();

        // The true flag makes SetData rebuild the group buttons and makes StartTask call
        // CommonSceneManager.StartScene once.
        StartCoroutine(StartTask(true));
    }

    //ScrollBarを横にドラッグしたとき
    private void Update()
    {
        //今のスクロールバーの値と1fame前の値が変わっていない、つまりスクロールしていないならfalse
        if (scrollBar.value == scrollBarValue)
        {
            // isScroll is read by CheckIsScroll to cancel showing the buttons while the bar is
            // moving.
            isScroll = false;
        }
        //違うならスクロールしているのでtrue
        else
        {
            // The saved value only changes when the bar moves, so isScroll is true only on frames
            // where the value differs from the last frame.
            isScroll = true;
            scrollBarValue = scrollBar.value;
        }


        //スクロールが停止して20fかたったら再描画
        if (MoreStart == SCROLL_STATUS.dragStart &&
            scrollBar.value >= 1.0f)
        {
            // Counts frames at the bottom of the list (bar value 1 or more). The count is not
            // reset when the bar leaves the bottom; it is cleared only when MoreStart is set to
            // none.
            _dragvalueCount++;
        }

        // Example: after a drag, once 21 frames have been counted at the bottom, readMore runs.
        // readMore sets MoreStart to displaying at once, so this does not fire again on the next
        // frame.
        if (MoreStart == SCROLL_STATUS.dragStart &&
            _dragvalueCount > ScrollMoreReadDelay &&
            _dragvalueCount > ScrollMoreReadDelay)
        {
            this.readMore();
        }
    }

    //SessionStorageのINITIALIZEの
    //lastUpdateDateと、DBに登録されたものを比較し、
    //一致しないならテーブル情報を取得しローカルストレージを更新する
    private IEnumerator StartTask(bool firstFlag = false)
    {
        // Runs on start and on every tab or group change, so each switch fetches the data again
        // before redrawing.
        Dictionary<string, object> args = new Dictionary<string, object>();

        // Sends the last update date this session saw. The empty default is used on the first
        // fetch.
        string latestUpdateDate = SessionData.Get<string>(SessionDataKey.VOTE_RANKING_LATEST_UPDATE_DATE, "");
        args.Add("latest_update_date", latestUpdateDate);

        // Waits for the DAO request to finish before its ActiveStatus and lists are read.
        yield return StartCoroutine(VoteRankingMasterDao.Using(args));
        // For NOTVOTE and the NOTRANKING states only a popup is shown and the grids are left as
        // they are. The popup's OK button loads the given scene.
        if (VoteRankingMasterDao.ActiveStatus == (int)STATUS.NOTVOTE)
        {
            ShowMessagePopup(Message.VoteStatusNotVote, SceneName.HomeScene);
        }
        else if (VoteRankingMasterDao.ActiveStatus == (int)STATUS.NOTRANKING
              || VoteRankingMasterDao.ActiveStatus == (int)STATUS.NOTRANKING_NOTPOST)
        {
            ShowMessagePopup(Message.VoteStatusNotRanking, SceneName.VoteHomeScene);
        }
        else
        {
            //ランキング更新日の設定
            DateTime dtLastUpdateDate;
            string lastUpdateDateText = Message.VoteRankingUpdateDate;
            // If the date does not parse, the label shows only the suffix message, without a time.
            if (DateTime.TryParse(VoteRankingMasterDao.LatestUpdateDate, out dtLastUpdateDate))

            {
                // Example: a parsed time of 14:05 on 3 July gives "07/03  14:05" followed by the
                // suffix message.
                lastUpdateDateText = dtLastUpdateDate.ToString("MM/dd  HH:mm") + lastUpdateDateText;
            }
            conditionPanel.Find("UpdateDateLabel").GetComponent<UILabel>().text = Message.VoteRankingUpdateLabel + lastUpdateDateText;

            // Saved so the next StartTask sends this date as latest_update_date.
            SessionData.Set<string>(SessionDataKey.VOTE_RANKING_LATEST_UPDATE_DATE, VoteRankingMasterDao.LatestUpdateDate);
            // The grids are rebuilt before the scene is started, so the first frame shown already
            // has rows.
            SetData(firstFlag);
            if (firstFlag)
            {
                // A short wait after building the rows and before StartScene, on the first run
                // only.
                yield return new WaitForSeconds(0.1f);
                StartCoroutine(CommonSceneManager.StartScene());
            }
        }
    }

    public void SetData(bool firstFlag = false)
    {
        // Row grids are always cleared, so a refresh never leaves rows from the previous tab or
        // group.
        NGUITools.DestroyChildren(this.mGrid);
        NGUITools.DestroyChildren(this.gCharaGrid);
        // Group buttons are rebuilt only on the first run. Later refreshes keep them, and
        // OnTapGroup recolors them in place.
        if (firstFlag)
        {
            NGUITools.DestroyChildren(this.gSortGrid);
            SetGroupSortButton();
        }

        // Tab sprites are refreshed before the switch, so SetTabLayout sees the current tab.
        SetSelectedTabButton();
        // The group tab repositions the button grid before filling the character grid. Each grid
        // needs Reposition after its children change.
        switch (currentTabId)
        {
            case (int)TAB.MULTI:
                SetTotalRankingList();
                this.GridReposition(this.mGrid);
                this.multiPanel.SetActive(true);
                this.groupPanel.SetActive(false);
                break;
            case (int)TAB.GROUP:
                this.GridReposition(this.gSortGrid);
                SetGroupCharaList();
                this.GridReposition(this.gCharaGrid);
                this.multiPanel.SetActive(false);
                this.groupPanel.SetActive(true);
                break;
            default:
                break;
        }

        // Sorting by sibling index keeps the table's sections in their hierarchy order when it is
        // repositioned.
        categoryTable.GetComponent<UITable>().onCustomSort = (Transform a, Transform b) => a.GetSiblingIndex().CompareTo(b.GetSiblingIndex());
        categoryTable.GetComponent<UITable>().Reposition();
        // Resets the view after the content size changes, so the scroll view starts at the top of
        // the new rows.
        scrollView.ResetPosition();


        //trueならscrollBarの移動中にボタン押して得るfalseならボタンが表示されているかしていないのどちらか
        if (isShowScrollButton)
        {
            //ボタンが表示されていない時上書きすると、ボタンが出なくなるのでチェックしている
            if (!topLinkButton.gameObject.activeSelf || !backLinkButton.gameObject.activeSelf)
            {
                // The flag is cleared before the coroutine starts, so a second call cannot start
                // another fade-in until this one sets it back to true.
                isShowScrollButton = false;
                StartCoroutine(ShowScrollBarButton());
            }
            
        }
        
        
    }
    /// <summary>
    /// 合同順ランキングリストを最初の表示件数分セットする。
    /// </summary>
    private void SetTotalRankingList()
    {
        // The loop always starts at row 0 while the counter is incremented. The counter therefore
        // only equals the number of rows shown if it was 0 beforehand, which is why callers reset
        // it before rebuilding.
        IList<VoteCharaRankingDto> list = VoteRankingMasterDao.TotalRankingList;

        //表示する件数取得
        int totalRankingFirstDisplayCnt = totalRankingFirstDisplayCount;
        //最後のページまで表示
        if (totalRankingFirstDisplayCnt > list.Count)
        {
            // A list shorter than one batch is shown in full. An empty list creates no rows.
            totalRankingFirstDisplayCnt = list.Count;
        }

        // Example: with 250 rows, 100 rows are created and totalRankingListIdx becomes 100.
        // readMoreTotalRanking then continues from row 100.
        for (int i = 0; i < totalRankingFirstDisplayCnt; i++)
        {
            CreateRankingBase(list[i], this.mGrid);
            totalRankingListIdx++;
        }
        GridSort();

        this.isRoll = false;
    }

    /// <summary>
    /// 押下しているグループのランキングリストを最初の表示件数分セットする。
    /// </summary>
    private void SetGroupCharaList()
    {
        var list = VoteRankingMasterDao.GroupRankingDic;
        // Clears the grid again even though SetData has already done so, so this method also works
        // when called on its own.
        NGUITools.DestroyChildren(this.gCharaGrid);

        IList<VoteCharaRankingDto> newList = new List<VoteCharaRankingDto>();
        // A group with no entry in the dictionary gets an empty list, so the grid stays empty and
        // no error is thrown.
        if (list.ContainsKey(currentGroupId))
        {
            newList = list[currentGroupId];
        }

        //表示する件数取得
        int groupRankingFirstDisplayCnt = groupRankingFirstDisplayCount;
        //最後のページまで表示
        if (groupRankingFirstDisplayCnt > newList.Count)
        {
            groupRankingFirstDisplayCnt = newList.Count;
        }

        for (int i = 0; i < groupRankingFirstDisplayCnt; i++)
        {
            CreateRankingBase(newList[i], this.gCharaGrid);
            groupRankingListIdx++;
        }
        GridSort();

        this.isRoll = false;
    }

    /// <summary>
    /// グループタブのソートボタンをセットする ※プリセットの色はDESIGN参照
    /// </summary>
    private void SetGroupSortButton()
    {
        // Each button is built from this dictionary in its enumeration order. That order also
        // decides which group is chosen by default.
        var list = VoteRankingMasterDao.MVoteGroupDtoDic;
        UIGrid gridTag = this.gSortGrid.GetComponent<UIGrid>();
        // Destroy runs at the end of the frame, so the old buttons are still there while the new
        // ones are created.
        if (gridTag.GetChildList() != null)
        {
            foreach (var btn in gridTag.GetChildList())
            {
                Destroy(btn.gameObject);

            }
        }

        //ソートボタン生成
        foreach (var kvp in list)
        {
            // CreateGroupSortButton may also set currentGroupId on the first entry, so the buttons
            // must be built before SetGroupCharaList reads it.
            CreateGroupSortButton(kvp.Value);
        }

        //ボタンの子要素はget.childlist。子要素にボタン以外のオブジェクトが混じっていでも壊れないように処理
        //次章以隆改修する場合は子要素は必ずボタンしかいないようにすることは絶対条件。

        // 生成したボタンの位置を変更（縦に並ぶ）
        double lines = System.Math.Ceiling(
            (double)gridTag.GetChildList().Count / (double)gridTag.maxPerLine
        );
        // Example: 7 buttons with maxPerLine 3 give Ceiling(7/3) = 3 lines, so the background is
        // 170 tall. With no buttons, lines is 0 and the height comes out as 20.
        scrollPanel.Find("GroupPanel/ContentsTable/GroupSort").transform.gameObject.GetComponent<UISprite>().height = GroupButtonBgDefaultHeight + GroupButtonBgAddHeight * ((int)lines - 1);

        this.isRoll = false;
    }

    private void readMore()
    {
        // Set first so that Update cannot start a second load while this one is waiting on Invoke.
        MoreStart = SCROLL_STATUS.displaying;
        IList<VoteCharaRankingDto> list;
        if (currentTabId == (int)TAB.MULTI)
        {
            list = VoteRankingMasterDao.TotalRankingList;
            // When every row is already shown, the state goes straight to displayFinish without
            // showing the loading panel.
            if (totalRankingListIdx >= list.Count)
            {
                //リストの表示が終わっているならなにもしない
                MoreStart = SCROLL_STATUS.displayFinish;
                return;
            }
        }
        else
        {
            var groupRankingDic = VoteRankingMasterDao.GroupRankingDic;
            IList<VoteCharaRankingDto> newList = new List<VoteCharaRankingDto>();
            if (groupRankingDic.ContainsKey(currentGroupId))
            {
                newList = groupRankingDic[currentGroupId];
            }

            // The group count is checked against the current group's list, or against an empty
            // list when the group is missing.
            if (groupRankingListIdx >= newList.Count)
            {
                //リストの表示が終わっているならなにもしない
                MoreStart = SCROLL_STATUS.displayFinish;
                return;
            }
        }

        // The loading panel stays up until the delayed append hides it.
        CommonWebRequest.GetLoadingPanel().Visible(700);
        // The method is chosen by name for a 0.5 second delayed Invoke. Renaming either target
        // method would break this silently.
        this.Invoke(currentTabId == (int)TAB.MULTI ? "readMoreTotalRanking" : "readMoreGroupRanking", 0.5f);
    }


    /// <summary>
    /// 合同タブを選んだ時のreadMore。
    /// </summary>
    private void readMoreTotalRanking()
    {
        IList<VoteCharaRankingDto> list = VoteRankingMasterDao.TotalRankingList;

        //readMoreで見る件数
        int totalRankingDisplayCount = totalRankingListIdx + totalRankingMoreDisplayCount;
        // Caps the new end of the batch at the list length. Example: index 200 plus 100 is 300,
        // which is capped to 250 for a 250-row list.
        if (totalRankingDisplayCount > list.Count)
        {
            totalRankingDisplayCount = list.Count;
        }

        // Appends from the current counter, so earlier rows stay as they are and only the new
        // batch is created.
        for (int i = totalRankingListIdx; i < totalRankingDisplayCount; i++)
        {
            CreateRankingBase(list[i], this.mGrid);
            totalRankingListIdx++;
        }
        GridSort();
        // Repositions the grid after the rows are added so the new rows are laid out below the
        // existing ones.
        this.GridReposition(this.mGrid);

        // Ending in displayFinish, not none, leaves the next drag start or scroll stop to clear
        // the state and the frame counter.
        MoreStart = SCROLL_STATUS.displayFinish;
        CommonWebRequest.GetLoadingPanel().Invisibul();
        this.isRoll = false;
    }

    /// <summary>
    /// グループタブを選んだ時のreadMore。
    /// </summary>
    private void readMoreGroupRanking()
    {
        var groupRankingDic = VoteRankingMasterDao.GroupRankingDic;
        IList<VoteCharaRankingDto> newList = new List<VoteCharaRankingDto>();
        if (groupRankingDic.ContainsKey(currentGroupId))
        {
            newList = groupRankingDic[currentGroupId];
        }

        // Example: a 45-row group at index 30 gives 50, which is capped to 45, so 15 rows are
        // added.
        int groupRankingDisplayCount = groupRankingListIdx + groupRankingMoreDisplayCount;
        if (groupRankingDisplayCount > newList.Count)
        {
            groupRankingDisplayCount = newList.Count;
        }

        // Rows are added to gCharaGrid with the group button for currentGroupId, since
        // CreateRankingBase reads the current tab and group.
        for (int i = groupRankingListIdx; i < groupRankingDisplayCount; i++)
        {
            CreateRankingBase(newList[i], this.gCharaGrid);
            groupRankingListIdx++;
        }
        GridSort();
        this.GridReposition(this.gCharaGrid);

        MoreStart = SCROLL_STATUS.displayFinish;
        CommonWebRequest.GetLoadingPanel().Invisibul();
        this.isRoll = false;
    }

    /// <summary>
    /// 見る件数登録簿をリセットする
    /// </summary>
    /// <param name="tab">見る件数登録簿リセットタグ</param>
    private void resetMoreDisplayCount(TAB tab)
    {
        // Only the given tab's counter is reset, so the other tab's counter keeps its value.
        switch (tab)
        {
            case TAB.MULTI:
                totalRankingListIdx = 0;
                break;
            case TAB.GROUP:
                groupRankingListIdx = 0;
                break;
        }
    }

    /// <summary>
    /// グループごとのソート条件ボタンを生成 ※プリセットの色はDESIGN参照
    /// </summary>
    /// <param name="groupDto">ソート条件ボタンの情報を持つDTO</param>
    private void CreateGroupSortButton(VoteRankingGroupDto groupDto)
    {
        // Only the first group seen while currentGroupId is 0 is chosen. Later calls keep that
        // choice.
        if (currentGroupId == 0)
        {
            currentGroupId = groupDto.VoteGroupId;
        }

        GameObject groupObject = Instantiate(groupSortButtonBase, gSortGrid) as GameObject;
        // OnTapGroup matches buttons to a group by comparing this name with the group id as a
        // string.
        groupObject.name = groupDto.VoteGroupId.ToString();
        groupObject.transform.localScale = new Vector3(1, 1, 1);
        groupObject.SetActive(true);



        //グループ名を入れる
        groupObject.transform.Find("Label").GetComponent<UILabel>().text = groupDto.Name;

        // 現在選択中なら、グループ選択ボタンのSpriteを変える
        if (currentGroupId == groupDto.VoteGroupId)
        {
            // The selected button is inverted (purple background, white label), and the
            // description area is filled from its group.
            groupObject.GetComponent<UISprite>().color = colorPurple;
            groupObject.transform.Find("Label").GetComponent<UILabel>().color = colorWhite;

            // キャッチフレーズ、説明文を更新
            groupPanel.transform.Find("ContentsTable/Description/NameLabel").GetComponent<UILabel>().text = groupDto.Details;
            groupPanel.transform.Find("ContentsTable/Description/DescriptionLabel").GetComponent<UILabel>().text = groupDto.Description;
        }
        else
        {
            groupObject.GetComponent<UISprite>().color = colorWhite;
            groupObject.transform.Find("Label").GetComponent<UILabel>().color = colorPurple;
        }

        // クリックイベント追加
        EventDelegate onClick = new EventDelegate(this, "OnTapGroup");
        // The delegate passes this group to OnTapGroup, whose parameter count and type must match.
        onClick.parameters[0].value = groupDto;
        groupObject.GetComponent<UIEventTrigger>().onClick.Add(onClick);
        this.isRoll = false;
    }

    /// <summary>
    /// 合同、グループそれぞれでランキング表示を生成 ※プリセットの色はDESIGN参照
    /// </summary>
    /// <param name="rankingDto">ランキング情報DTO</param>
    /// <param name="grid">所属するグリッド</param>
    private void CreateRankingBase(VoteCharaRankingDto rankingDto, Transform grid)
    {
        // Builds one row: rank, trend arrow, background, name, title, icon loaded later, vote
        // count and vote button. The vote count uses the "#,0" format, so 12345 is shown as 12,345
        // with the culture's group separator.
        GameObject rankingObject = Instantiate(rankingBase, grid) as GameObject;
        // Each row is named after its rank number.
        rankingObject.name = rankingDto.CurrentRank.ToString();
        rankingObject.transform.localScale = new Vector3(1, 1, 1);

        // Each lookup may return null. The name and title then show empty text, no icon is loaded,
        // and the vote button falls back to the ranking's own chara id.
        VoteRankingCharaDto voteCharaDto = VoteRankingMasterDao.GetVoteCharaDto(rankingDto.MVoteCharaId);
        VoteRankingGroupDto voteGroupDto = VoteRankingMasterDao.GetVoteGroupDto(rankingDto.MVoteGroupId);
        VoteRankingTitleDto voteTitleDto = VoteRankingMasterDao.GetVoteTitleDto(rankingDto.MVoteTitleId);

        //ランキング
        rankingObject.transform.Find("Rank").gameObject.GetComponent<UILabel>().text = rankingDto.CurrentRank.ToString();

        // Any rank type other than UP or DOWN shows the same arrow as KEEP.
        switch (rankingDto.RankType)
        {
            case VoteCharaRankingDto.RANK_TYPE.UP:
                rankingObject.transform.Find("Arrow").GetComponent<UISprite>().spriteName = "vote_ranking_arrow_01";
                break;
            case VoteCharaRankingDto.RANK_TYPE.DOWN:
                rankingObject.transform.Find("Arrow").GetComponent<UISprite>().spriteName = "vote_ranking_arrow_02";
                break;
            case VoteCharaRankingDto.RANK_TYPE.KEEP:
                rankingObject.transform.Find("Arrow").GetComponent<UISprite>().spriteName = "vote_ranking_arrow_03";
                break;
            default:
                rankingObject.transform.Find("Arrow").GetComponent<UISprite>().spriteName = "vote_ranking_arrow_03";
                break;
        }

        // Ranks 1 to 3 choose a background before the tab is checked. If the tab is neither
        // combined nor group, a lower rank keeps the template's sprite.
        if (rankingDto.CurrentRank == 1)
        {
            rankingObject.GetComponent<UISprite>().spriteName = rankingObject1;
        }
        else if (rankingDto.CurrentRank == 2)
        {
            rankingObject.GetComponent<UISprite>().spriteName = rankingObject2;
        }
        else if (rankingDto.CurrentRank == 3)
        {
            rankingObject.GetComponent<UISprite>().spriteName = rankingObject3;
        }
        else if (currentTabId == (int)TAB.MULTI)
        {
            rankingObject.GetComponent<UISprite>().spriteName = rankingObject4;
        }
        else if (currentTabId == (int)TAB.GROUP)
        {
            rankingObject.GetComponent<UISprite>().spriteName = rankingObject5;
        }


        //キャラ名
        rankingObject.transform.Find("Name").GetComponent<UILabel>().text = voteCharaDto != null ? voteCharaDto.Name : "";

        //称号名
        rankingObject.transform.Find("Title").GetComponent<UILabel>().text = voteTitleDto != null ? voteTitleDto.Name : "";

        //取得した画像をアタッチ
        if (voteCharaDto != null)
        {
        // The icon is set only when the lazy loader calls back with a texture. Until then the row
        // shows the template's icon.
        var lazyLoadTexture = rankingObject.AddComponent<LazyLoadTexture>();
        lazyLoadTexture.SetUrl(voteCharaDto.ImgUrl, (Texture2D texture) =>
        {
            // Wide or square images are shown at 95×95. Taller images keep a width of 80 and scale
            // the height: a 200×400 image has ratio 0.5, so its height is 80 / 0.5 = 160.
            float ratio = (float)texture.width / (float)texture.height;
            if (ratio >= 1)
            {
                rankingObject.transform.Find("Icon").GetComponent<UITexture>().width = 95;
                rankingObject.transform.Find("Icon").GetComponent<UITexture>().height = 95;
            }
            else
            {
                rankingObject.transform.Find("Icon").GetComponent<UITexture>().width = 80;
                rankingObject.transform.Find("Icon").GetComponent<UITexture>().height = Convert.ToInt32(80 / ratio);
            }

            rankingObject.transform.Find("Icon").GetComponent<UITexture>().mainTexture = texture;
        });
        }


        //得票数
        rankingObject.transform.Find("Votes").GetComponent<UILabel>().text = string.Format(Message.VoteCommonRankingTicket, (rankingDto.SummaryTotalCount).ToString("#,0"));

        //投票ボタンの初期設定
        rankingObject.transform.Find("Button").GetComponent<UISprite>().spriteName = rankingVoteButton;

        // クリックイベント追加
        EventDelegate onClick = new EventDelegate(this, "OnTapHeartSend");
        // The first parameter is the chara id passed to OnTapHeartSend.
        onClick.parameters[0].value = voteCharaDto != null ? voteCharaDto.VoteCharaId : rankingDto.MVoteCharaId;

        // Rows on the combined tab send group id 0. Rows on the group tab send the group chosen
        // when the row was built.
        if (currentTabId == (int)TAB.MULTI)
        {
            onClick.parameters[1].value = 0;
        }
        else
        {
            onClick.parameters[1].value = currentGroupId;
        }
        rankingObject.transform.Find("Button").GetComponent<UIEventTrigger>().onClick.Add(onClick);
    }

    /// <summary>
    /// プルダウンの表示設定 ※プリセットの色はDESIGN参照
    /// </summary>
    /// <param name="menuLabel">プルダウンメニューのラベル</param>
    /// <param name="selectBg">表示時の背景</param>
    /// <param name="isSelect">表示条件フラグ</param>
    private void SetPullDownMenuLayout(UILabel menuLabel, UISprite selectBg, bool isSelect)
    {
        // The label color is always the same. Only whether the selected background shows depends
        // on the flag.
        menuLabel.color = colorBlue;

        if (isSelect)
        {
            selectBg.enabled = true;
        }
        else
        {
            selectBg.enabled = false;
        }
    }

    //辞書データ判別処理
    private List<KeyValuePair<int, string>> SortStringByValue(Dictionary<int, string> dict)
    {
        // Copies the dictionary entries into a list so they can be sorted. The dictionary itself
        // is not changed.
        List<KeyValuePair<int, string>> pairs = new List<KeyValuePair<int, string>>(dict);

        pairs.Sort(delegate (KeyValuePair<int, string> kvp1, KeyValuePair<int, string> kvp2)
        {
            // Sorts by value with the culture-aware string.Compare. List.Sort is not stable, so
            // pairs with equal values may come out in any order.
            return string.Compare(kvp1.Value, kvp2.Value);
        });

        return pairs;
    }

    /// <summary>
    /// ここで初めてSortが機能する Enumで設定した条件でソートが行われる（現段階では整列のみ）
    /// </summary>
    private void GridSort()
    {
        // Only sets the sorting mode of the two row grids. The order is applied when Reposition
        // runs on a grid.
        this.mGrid.gameObject.GetComponent<UIGrid>().sorting = UIGrid.Sorting.Custom;
        this.gCharaGrid.gameObject.GetComponent<UIGrid>().sorting = UIGrid.Sorting.Custom;
        this.isRoll = false;
    }

    /// <summary>
    /// キャラを配下するgridの再配列をしてウィンドウ内にいい感じに収まる処理をセット
    /// </summary>
    /// <param name="charaGrid"></param>
    private void GridReposition(Transform charaGrid)
    {
        // Rows added or removed are not laid out until this runs.
        charaGrid.gameObject.GetComponent<UIGrid>().Reposition();
    }

    private void SetSelectedTabButton()
    {
        UISprite multiTabSprite = multiTab.GetComponent<UISprite>();
        // The local names match the fields, so this. is needed to read the sprite-name fields.
        multiTabSprite.spriteName = this.multiTabSprite;
        UISprite groupTabSprite = groupTab.GetComponent<UISprite>();
        groupTabSprite.spriteName = this.groupTabSprite;
        // With no groups, the combined tab loses its group-switch button and uses the single-tab
        // sprite.
        if (VoteRankingMasterDao.MVoteGroupDtoDic.Count == 0)
        {
            multiTab.transform.Find("ChangeGroupButton").gameObject.SetActive(false);
            multiTabSprite.spriteName = onlyMultiTab;
        }

       // Gets both sprites after their names have been reset, so the choice of tab only changes
       // which one is active.
       SetTabLayout(multiTabSprite,groupTabSprite);
    }
    private void SetTabLayout(UISprite mSprite, UISprite gSprite)
    {
        switch (currentTabId)
        {
            case (int)TAB.MULTI:
                mSprite.gameObject.SetActive(true);
                gSprite.gameObject.SetActive(false);
                break;
            case (int)TAB.GROUP:
                mSprite.gameObject.SetActive(false);
                gSprite.gameObject.SetActive(true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 押下していない合同タブの部分のボタンを押した瞬間に動く
    /// </summary>
    public void OnMultiTab()
    {
        // Tapping the tab already shown does nothing, so no fetch is sent.
        if (currentTabId == Convert.ToInt32(TAB.MULTI))
        {
            return;
        }
        // Reset before StartTask, so SetTotalRankingList starts its count from zero.
        resetMoreDisplayCount(TAB.MULTI);
        currentTabId = Convert.ToInt32(TAB.MULTI);
        VCPermanentData.SetData("VOTERANKING_SELECT_TAB", currentTabId.ToString());
        // Runs without the first-run flag, so the group buttons are kept and the scene is not
        // started again.
        StartCoroutine(StartTask());
    }

    /// <summary>
    /// 押下していないグループタブの部分のボタンを押した瞬間に動く
    /// </summary>
    public void OnGroupTab()
    {
        if (currentTabId == Convert.ToInt32(TAB.GROUP))
        {
            return;
        }
        resetMoreDisplayCount(TAB.GROUP);
        currentTabId = Convert.ToInt32(TAB.GROUP);
        VCPermanentData.SetData("VOTERANKING_SELECT_TAB", currentTabId.ToString());
        StartCoroutine(StartTask());
    }

    /// <summary>
    /// 生成したグループソートボタンを押した時の処理 ※プリセットの色はDESIGN参照
    /// </summary>
    public void OnTapGroup(VoteRankingGroupDto group)
    {
        // Tapping the selected group does nothing.
        if (currentGroupId == group.VoteGroupId)
        {
            return;
        }

        // Set before the buttons are recolored, since the loop compares each button's name against
        // it.
        currentGroupId = group.VoteGroupId;
        resetMoreDisplayCount(TAB.GROUP);

        // A plain button is only recolored if it is currently highlighted. Matching is by the name
        // set in CreateGroupSortButton.
        var gridTag = gSortGrid.GetComponent<UIGrid>();
        if (gridTag.GetChildList() != null)
        {
            foreach (var childTag in gridTag.GetChildList())
            {
                if (childTag.gameObject.name == currentGroupId.ToString())
                {
                    childTag.GetComponent<UISprite>().color = colorPurple;
                    childTag.Find("Label").GetComponent<UILabel>().color = colorWhite;
                }
                else if (childTag.GetComponent<UISprite>().color == colorPurple)
                {
                    childTag.GetComponent<UISprite>().color = colorWhite;
                    childTag.Find("Label").GetComponent<UILabel>().color = colorPurple;
                }
            }
        }

        // キャッチフレーズ、説明文を更新
        groupPanel.transform.Find("ContentsTable/Description/NameLabel").GetComponent<UILabel>().text = group.Details;
        groupPanel.transform.Find("ContentsTable/Description/DescriptionLabel").GetComponent<UILabel>().text = group.Description;
        // Saved so the next visit to this vote reopens the same group.
        VCPermanentData.SetData("VOTERANKING_SELECT_GROUP_SORT", group.VoteGroupId.ToString());
        // Fetches the data again and rebuilds gCharaGrid for the new group. The group buttons are
        // kept.
        StartCoroutine(StartTask());
    }

    /// <summary>
    /// 投票ボタンを押した時の処理
    /// </summary>
    public void OnTapHeartSend(int charaId, int groupId)
    {
        //投票先画面へ移行
        StartCoroutine(ShowVotePopup(charaId, groupId));
    }

    //投票のチェックと投票画面ポップアップ表示
    private IEnumerator ShowVotePopup(int charaId, int groupId)
    {
        // The chara and group ids come from the row's delegate. Group id is 0 for rows on the
        // combined tab.
        Dictionary<string, object> args = new Dictionary<string, object>();
        args.Add("vote_id", VoteRankingMasterDao.VoteId);
        args.Add("vote_chara_id", charaId);
        args.Add("group_id", groupId);

        // After the select request finishes, the branch below reads
        // VoteRankingMasterDao.ActiveStatus.
        yield return StartCoroutine(VoteSelectNumberDao.Using(args));
        // SUCCESS and NOTRANKING open the vote popup. NOTVOTE goes back to the home scene. NOTPOST
        // and NOTRANKING_NOTPOST both show the not-post message and return to the vote home scene.
        switch (VoteRankingMasterDao.ActiveStatus)
        {
            case (int)STATUS.NOTVOTE:
                MessagePopup.Format noVoteFormat = new MessagePopup.Format();

                //ポップアップボタンの動作
                noVoteFormat.SetButton(Message.OK, () =>
                {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
                });

                CommonPopupManager.ShowSmallPopupMessage(Message.VoteStatusNotVote, () =>
                {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
                }, 20, noVoteFormat, false, false, "[" + "0e1438" + "]");
                break;
            case (int)STATUS.SUCCESS:
            case (int)STATUS.NOTRANKING:
                // FindObjectOfType picks up the popup that ShowPopup has just created, so the two
                // calls must stay in this order.
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/VoteEvent/VotePopup"), null);
                VotePopup votePopup = FindObjectOfType<VotePopup>();
                votePopup.ShowPopup(charaId, VoteRankingMasterDao.VoteId);
                break;
            case (int)STATUS.NOTPOST:
                MessagePopup.Format noPostFormat = new MessagePopup.Format();
 
                //ポップアップボタンの動作
                noPostFormat.SetButton(Message.OK, () =>
                {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
                });

                CommonPopupManager.ShowSmallPopupMessage(Message.VoteStatusNotPost, () =>
                {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
                }, 20, noPostFormat, false, false, "[" + "0e1438" + "]");
                break;
            case (int)STATUS.NOTRANKING_NOTPOST:
                MessagePopup.Format notRaningNotPostFormat = new MessagePopup.Format();

                //ポップアップボタンの動作
                notRaningNotPostFormat.SetButton(Message.OK, () =>
                {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
                });

                CommonPopupManager.ShowSmallPopupMessage(Message.VoteStatusNotPost, () =>
                {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
                }, 20, notRaningNotPostFormat, false, false, "[" + "0e1438" + "]");
                break;
            default:
                break;
        }
        yield break;
    }

    /// <summary>
    /// Backボタンを押した時の処理
    /// </summary>
    public void OnBackLinkButton()
    {
        // Back always goes to the vote home scene.
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
    }

    /// <summary>
    /// topボタンを押したときの処理
    /// </summary>
    public void OnTopLinkButton()
    {
        // Started as a coroutine because the scroll is animated over several frames.
        StartCoroutine(MoveScrollTop());
    }

    /// <summary>
    /// ScrollBarのvalueを変更しながら0.5f秒ScrollBarを指定の位置まで 
    /// </summary>
    /// <returns>ScrollBarのvalue</returns>
    private IEnumerator MoveScrollTop()
    {
        // Example: from value 0.8 with a base of 0, the value is 0.4 after 0.25 s and reaches 0 at
        // the end.
        float startTime = Time.time;
        float duration = 0.5f; //0.5fでトップに戻れる
        float nowScrollBarValue = scrollBar.value;
        // The distance is measured once at the start, so the animation follows a straight line
        // even if the bar moves meanwhile.
        float moveDistance = nowScrollBarValue - scrollVarValueBase;

        while (Time.time - startTime < duration)
        {
            // Sets the bar value once per frame. The scroll view follows the bar.
            scrollBar.value = nowScrollBarValue - moveDistance * animCurve.Evaluate((Time.time - startTime) / duration);
            yield return 0;
        }

        // After the loop the value is set to exactly 0.
        scrollBar.value = 0;
    }


    /// <summary>
    /// Hides both link buttons at once, then checks for scrolling after a short delay before
    /// showing them again.
    /// </summary>
    public void ShowScrollBar()
    {
        //不透明度変更
        topLinkButton.GetComponent<UISprite>().alpha = 0;
        topLinkButton.gameObject.SetActive(false);
        backLinkButton.GetComponent<UISprite>().alpha = 0;
        backLinkButton.gameObject.SetActive(false);
        // Called by name through Invoke, so the method name must stay the same.
        this.Invoke("StartShowScrollBar", 0.1f);

    }

    public void StartShowScrollBar()
    {
        // Done in a coroutine because the check runs over several frames.
        StartCoroutine(CheckIsScroll());
    }




    /// <summary>
    /// ScrollBarを動かしていないか判別し、動かしていないならボタンを出す
    /// </summary>
    /// <returns>ScrollBarを操作しているかとボタンを表示しているのかどうか</returns>
    private IEnumerator CheckIsScroll()
    {
        // Watches for 0.3 s. If the bar moves in any frame, the check stops and the buttons stay
        // hidden until a later call.
        float startTime = Time.time;
        float duration = 0.3f; //検知時間

        while (Time.time - startTime < duration)
        {
            if (isScroll)
            {
                yield break;
            }
            yield return 0;
        }

        //trueならscrollBarの移動中にボタン押して得るfalseならボタンが表示されているかしていないのどちらか
        if (isShowScrollButton)
        {
            // Cleared before the fade starts so that repeated calls do not start overlapping
            // fades.
            isShowScrollButton = false;
            StartCoroutine(ShowScrollBarButton());
        }
    }

    private IEnumerator ShowScrollBarButton()
    {
        // Fades both link buttons in over 0.3 s, then turns them on and hides the scroll handle.
        float startTime = Time.time;
        float duration = 0.3f;
        float alphaBase = 1;

        //初めて押下で処理が実行されたとき
        while (Time.time - startTime < duration)
        {
            // Each frame adds the curve step to the current alpha, so the alpha adds up over the
            // frames. The back button's alpha is worked out from the top button's new alpha.
            topLinkButton.GetComponent<UISprite>().alpha = topLinkButton.GetComponent<UISprite>().alpha + alphaBase * animCurve.Evaluate((Time.time - startTime) / duration);
            backLinkButton.GetComponent<UISprite>().alpha = topLinkButton.GetComponent<UISprite>().alpha + alphaBase * animCurve.Evaluate((Time.time - startTime) / duration);
            yield return 0;
        }
        //最初からハンドル消す
        handle.gameObject.SetActive(false);
        // The buttons are only turned on after the fade loop, so the fade changes the alpha of
        // buttons that may still be hidden.
        topLinkButton.gameObject.SetActive(true);
        backLinkButton.gameObject.SetActive(true);
        // Lets SetData and CheckIsScroll start the next fade-in.
        isShowScrollButton = true;
    }


    /// <summary>
    /// メッセージポップアップを表示し、ボタン押下で指定のシーンへ遷移する
    /// </summary>
    /// <param name="message">表示するメッセージ</param>
    /// <param name="nextScene">遷移先シーン</param>
    public void ShowMessagePopup(string message, SceneName nextScene)
    {
        // The OK button and the popup's close callback both load the same scene, so the screen is
        // left either way.
        MessagePopup.Format format = new MessagePopup.Format();

        //ポップアップボタンの動作
        format.SetButton(Message.OK, () =>
        {
            // The captured scene is loaded from this component's coroutine, so the component must
            // still exist when the button is pressed.
            StartCoroutine(CommonSceneManager.LoadScene(nextScene));
        });

        CommonPopupManager.ShowSmallPopupMessage(message, () =>
        {
            StartCoroutine(CommonSceneManager.LoadScene(nextScene));
        }, 20, format, false, false, "[" + "0e1438" + "]");
    }
}
