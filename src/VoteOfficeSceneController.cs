/*
 * Drives the vote office screen, which lists characters that can be voted for under a multi tab or
 * a per-group tab. Awake looks up the UI objects and restores the saved sort and group choices,
 * clearing them when the stored vote id differs from the session one. Start hooks the scroll view
 * callbacks and runs StartTask, which fetches data through VoteOfficeDao and has SetData rebuild
 * the grids: the list is filtered by the saved title ids, ordered by release date, and only a
 * first batch of buttons is created. Later batches are added when a drag holds the list at its
 * bottom, tracked by MoreStart and charaListIdx. Tab, sort and group taps save the choice, reset
 * the paging index and rerun StartTask; tapping a character asks the server for a vote status
 * before any vote popup opens.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using SolteDor;

/// <summary>
/// Fields are declared at the end of the class; the serialized panels and button prefabs must be
/// assigned in the scene, because Awake and the builders dereference them without checks.
/// </summary>
public class VoteOfficeSceneController : MonoBehaviour
{
    /// <summary>
    /// Paging cycle: OnDragStarted moves none to dragStart, Update calls readMore after enough
    /// frames at the bottom, readMore and readMoreChara set displaying and then displayFinish, and
    /// the next drag start or scroll stop returns the state to none.
    /// </summary>
    public enum SCROLL_STATUS // スクロールの状態
    {
        none = 0, // 通常状態
        dragStart = 1, // ドラッグスタート
        apiStart = 2, // APIスタート
        apiComplete = 3, // APIレスポンスレスポンス完了待機
        displayStart = 4, // 表示データ追 加処理スタート
        displaying = 5, // 表示データ追加処理中
        displayFinish = 6 // 表示データ追加処理完了
    }

    /// <summary>
    /// Frames a drag must spend with the scroll bar at its bottom before the next batch loads; the
    /// count has to exceed 20, so the 21st such frame triggers it. The same value is passed as the
    /// third argument of ShowSmallPopupMessage in ShowVotePopup.
    /// </summary>
    private const int ScrollMoreReadDelay = 20;

    /// <summary>
    /// Setting none also zeroes _dragvalueCount, so frames counted in an earlier cycle never carry
    /// over into the next drag.
    /// </summary>
    public SCROLL_STATUS MoreStart
    {
        get { return moreStart; }
        set
        {
            if (value == SCROLL_STATUS.none)
            {
                this._dragvalueCount = 0;
            }
            this.moreStart = value;
        }
    }

    /// <summary>
    /// Runs before Start, so every lookup and saved setting is ready before the first StartTask
    /// builds the list.
    /// </summary>
    private void Awake()
    {
        CommonSceneManager.AwakeScene(Message.VoteOfficeName, SelectedFooterButtonType.VOTEOFFICE, true);
        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_SCREEN_VIEW, "VoteOfficeScene", "", "", ""));
        VoteOfficeDao.Reset(); // ステータスをリセット

        // The two absolute paths must match the scene hierarchy; the grids and pulldowns below are
        // found relative to the scroll panel and to the serialized panels.
        categoryTable = GameObject.Find("UIRoot/MainCamera/ScrollPanel/GroupPanel/ContentsTable").transform;
        scrollPanel = GameObject.Find("UIRoot/MainCamera/ScrollPanel").transform;
        scrollView = scrollPanel.GetComponent<UIScrollView>();

        mGrid = scrollPanel.Find("MultiPanel/Grid");
        gSortGrid = scrollPanel.Find("GroupPanel/ContentsTable/GroupSort/Grid").transform;
        gCharaGrid = scrollPanel.Find("GroupPanel/ContentsTable/CharaScroll/Grid").transform;
        mSortPullDownPanel = multiPanel.transform.Find("SortPullDownBase").transform;
        gSortPullDownPanel = groupPanel.transform.Find("ContentsTable/SortPullDownBase").transform;

        // Label
        conditionPanel.Find("HowToSendButton/Label").GetComponent<UILabel>().text = Message.VoteInfoLabel;

        // Tab
        multiTab = conditionPanel.Find("Tab/Multi").gameObject;
        groupTab = conditionPanel.Find("Tab/Group").gameObject;
        currentTab = TAB.MULTI;

        // The session vote id defaults to 0 when absent; it is compared with the stored id to
        // decide whether saved selections still apply.
        voteId = SessionData.Get<int>(SessionDataKey.VOTE_ID, 0);
        // The stored id is rewritten after the deletions, so the keys survive the next visit as
        // long as the same vote is active.
        if (!VCPermanentData.HasKeyAndNullOrEmptyCheck("VOTE_ID") || this.voteId != Convert.ToInt32(VCPermanentData.GetData("VOTE_ID")))
        {
            // コラボが変わっていたらデータを初期化する必要がある
            VCPermanentData.Delete("VOTEOFFICE_SELECT_MENU_SORT_MULTI");
            VCPermanentData.Delete("VOTEOFFICE_SELECT_MENU_SORT_GROUP");
            VCPermanentData.Delete("VOTEOFFICE_SELECT_GROUP_SORT");
            VCPermanentData.Delete("VOTEOFFICE_POPUP_TITLE_SORT_MULTI");
            VCPermanentData.Delete("VOTEOFFICE_POPUP_TITLE_SORT_GROUP");
            VCPermanentData.Delete("VOTERANKING_SELECT_TAB");
            VCPermanentData.Delete("VOTERANKING_SELECT_GROUP_SORT");

            VCPermanentData.SetData("VOTE_ID", this.voteId.ToString());
        }

        // ソートタイプ
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("VOTEOFFICE_SELECT_MENU_SORT_MULTI"))
        {
            // Sorts are saved as the integer value of SORT in string form, e.g. "1" restores
            // NEWARRIVAL; with nothing saved the default is NEWARRIVAL for both tabs.
            this.currentSort = (SORT)Enum.ToObject(typeof(SORT), Convert.ToInt32(VCPermanentData.GetData("VOTEOFFICE_SELECT_MENU_SORT_MULTI")));
        }
        else
        {
            this.currentSort = SORT.NEWARRIVAL;
        }
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("VOTEOFFICE_SELECT_MENU_SORT_GROUP"))
        {
            this.currentSortGroup = (SORT)Enum.ToObject(typeof(SORT), Convert.ToInt32(VCPermanentData.GetData("VOTEOFFICE_SELECT_MENU_SORT_GROUP")));
        }
        else
        {
            this.currentSortGroup = SORT.NEWARRIVAL;
        }

        // 選択中グループ
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("VOTEOFFICE_SELECT_GROUP_SORT"))
        {
            // A value of 0 means no group is chosen yet; CreateGroupSortButton then adopts the
            // first group it builds.
            this.currentGroupSortID = Convert.ToInt32(VCPermanentData.GetData("VOTEOFFICE_SELECT_GROUP_SORT"));
        }
        else
        {
            this.currentGroupSortID = 0;
        }

        // Parses the fixed colours used for tab labels, group buttons and pulldown items.
        ColorUtility.TryParseHtmlString("#FFFFFF", out this.colorWhite); // 白
        ColorUtility.TryParseHtmlString("#E52A90", out this.colorPink);  // ピンク
        ColorUtility.TryParseHtmlString("#0E143A", out this.colorBlue);  // 青
        ColorUtility.TryParseHtmlString("#8346E2", out this.colorPurple); // 紫

        // Clearing tweenTarget stops NGUI from colour-tweening these tab switch buttons when
        // pressed.
        conditionPanel.Find("Tab/Multi/ChangeGroupButton").GetComponent<UIButton>().tweenTarget = null;
        conditionPanel.Find("Tab/Group/ChangeMultiButton").GetComponent<UIButton>().tweenTarget = null;

        // scrollBarValueBase keeps the starting bar position, which MoveScrollTop animates back
        // to; scrollBarValue is the per-frame baseline Update compares against.
        scrollBar = GameObject.Find("UIRoot/MainCamera/ScrollBar").GetComponent<UIScrollBar>();
        scrollBarValueBase = scrollBar.value;
        scrollBarValue = scrollBar.value;
        handle = scrollBar.transform.Find("ForeGround").GetComponent<UISprite>();
        handle.alpha = 0;
        handle.gameObject.SetActive(false);

        // The top button starts hidden and the back button visible; ShowScrollBar and
        // ShowScrollBarButton toggle both later.
        topLinkButton = GameObject.Find("UIRoot/MainCamera/TopLinkButton/TopLinkButtonBase").GetComponent<UIButton>();
        topLinkButton.gameObject.SetActive(false);
        backLinkButton = GameObject.Find("UIRoot/MainCamera/BackLinkButton/BackLinkButtonBase").GetComponent<UIButton>();
        backLinkButton.gameObject.SetActive(true);
    }

    // Use this for initialization
    void Start()
    {
        // The scroll callbacks are attached before the first load, so drags on the freshly built
        // list already drive the paging state.
        scrollView.onDragStarted = this.OnDragStarted;
        scrollView.onDragFinished = this.OnDragFinished;
        scrollView.onStoppedMoving = this.OnStoppedMoving;
        scrollView.ResetPosition();

        // firstFlag true also builds the group sort buttons and starts the scene transition once
        // the list is in place.
        StartCoroutine(StartTask(true));
    }

    /// <summary>
    /// Sets isScroll for any frame in which the bar moved since the previous frame; CheckIsScroll
    /// reads it to tell whether the user is scrolling.
    /// </summary>
    void Update()
    {
        // スクロールが止まっているか
        if (scrollBar.value == scrollBarValue)
        {
            isScroll = false;
        }
        else
        {
            isScroll = true;
            scrollBarValue = scrollBar.value;
        }

        // Frames are counted only in the dragStart state and only near the bottom, with 0.999
        // allowing for float error; leaving the bottom does not reset the count, only a return to
        // none does.
        if (this.MoreStart == SCROLL_STATUS.dragStart && (this.scrollBar.value >= 0.999f)) {
           _dragvalueCount++;
        }

        // readMore switches MoreStart to displaying at once, so this fires a single time per drag
        // cycle.
        if (this.MoreStart == SCROLL_STATUS.dragStart && (_dragvalueCount > ScrollMoreReadDelay && _dragvalueCount > ScrollMoreReadDelay)) {
            readMore();
        }
    }

    /// <summary>
    /// A finished batch is first returned to none, which also clears the frame counter; drags
    /// during a running load (displaying) leave the state untouched.
    /// </summary>
    void OnDragStarted()
    {
        if (this.MoreStart == SCROLL_STATUS.displayFinish)
        {
            this.MoreStart = SCROLL_STATUS.none;
        }
        if (this.MoreStart != SCROLL_STATUS.none)
        {
            return;
        }
        this.MoreStart = SCROLL_STATUS.dragStart;
    }
    /// <summary>
    /// Drag end has no effect on paging; the cycle advances only through Update and
    /// OnStoppedMoving.
    /// </summary>
    void OnDragFinished()
    {
        return;
    }
    /// <summary>
    /// Once the list settles after a batch was added, the state returns to none so a new drag can
    /// start another cycle.
    /// </summary>
    void OnStoppedMoving()
    {
        if (this.MoreStart == SCROLL_STATUS.displayFinish)
        {
            this.MoreStart = SCROLL_STATUS.none;
        }
    }

    /// <summary>
    /// The multi tab requests group id 0 and the group tab the selected group, so both tabs share
    /// VoteOfficeDao.
    /// </summary>
    IEnumerator StartTask(bool firstFlag = false)
    {
        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        switch (currentTab)
        {
            case TAB.MULTI:
                paramDic.Add("m_vote_group_id", 0);
                break;
            case TAB.GROUP:
                paramDic.Add("m_vote_group_id", currentGroupSortID);
                break;
        }

        // Yielding on the nested coroutine waits for the request to finish before SetData reads
        // the DAO's lists.
        yield return StartCoroutine(VoteOfficeDao.Using(paramDic));

        SetData(firstFlag);

        // Only on the first load, the scene transition starts 0.1 s after the list is built.
        if (firstFlag)
        {
            yield return new WaitForSeconds(0.1f);
            StartCoroutine(CommonSceneManager.StartScene());
        }
    }

    /// <summary>
    /// Reads the saved title filter for the active tab only, then rebuilds that tab's grid and
    /// shows its panel while hiding the other.
    /// </summary>
    public void SetData(bool firstFlag = false)
    {
        if (currentTab == TAB.MULTI)
        {
            currentTitleList = PrefsCustomData.Get("VOTEOFFICE_POPUP_TITLE_SORT_MULTI");
        }
        else
        {
            currentTitleListGroup = PrefsCustomData.Get("VOTEOFFICE_POPUP_TITLE_SORT_GROUP");
        }

        // リストアイテム初期化
        NGUITools.DestroyChildren(mGrid);
        // Both character grids are cleared whichever tab is active, so no stale buttons remain in
        // the hidden panel.
        NGUITools.DestroyChildren(gCharaGrid);

        // Group sort buttons are rebuilt only on the first load; later group changes recolour the
        // existing buttons in OnTapGroupSort.
        if (firstFlag)
        {
            NGUITools.DestroyChildren(gSortGrid);
            SetGroupSortButton();
        }
        // charaListIdx must be 0 before SetCharaList, since the first batch starts at that index.
        resetMoreDisplayCount(currentTab);
        SetSortButtonLayout();
        SetSelectedTabButton();

        switch (currentTab)
        {
            case TAB.MULTI:
                SetCharaList(mGrid, currentTitleList);
                GridReposition(mGrid);
                multiPanel.SetActive(true);
                groupPanel.SetActive(false);
                break;
            case TAB.GROUP:
                // In the group tab the sort button grid is laid out before the character grid is
                // filled.
                GridReposition(gSortGrid);
                SetCharaList(gCharaGrid, currentTitleListGroup);
                GridReposition(gCharaGrid);
                multiPanel.SetActive(false);
                groupPanel.SetActive(true);
                break;
        }

        // NOTE: 上の単純な呼び出しでは、適切にレイアウトされません。 あとで補正します。
        categoryTable.GetComponent<UITable>().onCustomSort = (a, b) => a.GetSiblingIndex().CompareTo(b.GetSiblingIndex());
        categoryTable.GetComponent<UITable>().Reposition();
        scrollView.ResetPosition();
    }

    /// <summary>
    /// Multi shows the whole list with a first batch of 200, group shows the selected group's list
    /// with 100. Example: 150 filtered multi entries clamp displayCount to 150, charaListIdx ends
    /// at 150 and readMore later finds nothing left.
    /// </summary>
    void SetCharaList(Transform grid, List<int> titleList)
    {
        int displayCount = 0;
        IList<VoteInfoListDto> charaList;
        if (this.currentTab == TAB.MULTI)
        {
            charaList = VoteOfficeDao.VoteInfoListDao.GetCharaDtoList();
            displayCount = multiCharaFirstDisplayCount;
        }
        else
        {
            charaList = VoteOfficeDao.VoteInfoListDao.GetCharaGroupDtoList(this.currentGroupSortID);
            displayCount = groupCharaFirstDisplayCount;
        }

        createCharaList(charaList, titleList);
        charaListSort();

        // タイトル内のキャラクター生成
        if (displayCount > sortCharaList.Count)
        {
            displayCount = sortCharaList.Count;
        }

        for (int i = 0 ;i < displayCount;i++)
        {
            VoteInfoListDto charaDto = sortCharaList[i];
            CreateCharaButton(charaDto, grid);
            charaListIdx++;
        }

        // UIGrid再配置 一度にグリッドにObjectを生成させると表示が乱れる対策
        index = 0;
        GridSort();
        isRoll = false;
    }

    /// <summary>
    /// A null or empty title list keeps every entry in source order; otherwise an entry stays when
    /// any of its title ids is selected, and the break adds it at most once. Example: selection [3]
    /// and an entry with ids [1, 3, 3] adds that entry once.
    /// </summary>
    void createCharaList(IList<VoteInfoListDto> charaList, List<int> titleList)
    {   
        sortCharaList = new List<VoteInfoListDto>();

        if (titleList == null || titleList.Count == 0)
        {
            foreach (VoteInfoListDto charaDto in charaList)
            {
                sortCharaList.Add(charaDto);
            }
        }
        else
        {
            foreach (VoteInfoListDto charaDto in charaList)
            {
                foreach (int titleId in charaDto.VoteTitleIdList)
                {
                    if (titleList.Contains(titleId))
                    {
                        sortCharaList.Add(charaDto);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Every order starts from CompareRelese, oldest release first with ties by id; NEWARRIVAL and
    /// TITLE reverse that into newest first, and the title filter itself comes from
    /// createCharaList.
    /// </summary>
    void charaListSort()
    {
        switch(this.currentTab) {
            case TAB.MULTI:
                switch(this.currentSort) {
                    case SORT.RELEASE:
                        // 公開日
                        sortCharaList.Sort(CompareRelese);
                        break;
                    case SORT.NEWARRIVAL:
                        // 新着
                        sortCharaList.Sort(CompareRelese);
                        sortCharaList.Reverse();
                        break;
                    case SORT.TITLE:
                        // タイトル
                        sortCharaList.Sort(CompareRelese);
                        sortCharaList.Reverse();
                        break;
                }
                break;
            case TAB.GROUP:
                switch(this.currentSortGroup) {
                    case SORT.RELEASE:
                        // 公開日
                        sortCharaList.Sort(CompareRelese);
                        break;
                    case SORT.NEWARRIVAL:
                        // 新着
                        sortCharaList.Sort(CompareRelese);
                        sortCharaList.Reverse();
                        break;
                    case SORT.TITLE:
                        // タイトル
                        sortCharaList.Sort(CompareRelese);
                        sortCharaList.Reverse();
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Replaces the group buttons with one per entry in MGroupDtoDic, then sizes the background to
    /// 70 + 50 × (rows − 1), where rows = ceil(buttons / maxPerLine). Example: 5 groups at 2 per
    /// line give 3 rows and a height of 170.
    /// </summary>
    void SetGroupSortButton()
    {
        IDictionary<int, MVoteGroupDto> groupDtoList = VoteOfficeDao.MGroupDtoDic;

        UIGrid grid = gSortGrid.GetComponent<UIGrid>();
        if (grid.GetChildList() != null)
        {
            foreach (Transform child in grid.GetChildList())
            {
                GameObject.Destroy(child.gameObject);
            }
        }

        foreach (KeyValuePair<int, MVoteGroupDto> groupDto in groupDtoList)
        {
            CreateGroupSortButton(groupDto.Value);
        }

        double cellCount = Math.Ceiling((double)grid.GetChildList().Count / (double)grid.maxPerLine);
        scrollPanel.Find("GroupPanel/ContentsTable/GroupSort").transform.gameObject.GetComponent<UISprite>().height = GroupButtonBgDefaultHeight + GroupButtonBgAddHeighe * ((int)cellCount - 1);
        isRoll = false;
    }

    /// <summary>
    /// With no group chosen, the first group passed in becomes current, so dictionary enumeration
    /// order decides the default group.
    /// </summary>
    void CreateGroupSortButton(MVoteGroupDto groupDto)
    {
        if (this.currentGroupSortID == 0)
        {
            this.currentGroupSortID = groupDto.VoteGroupId;
        }

        GameObject groupButton = Instantiate<GameObject>(this.groupSortButtonBase, gSortGrid);
        // The button is named after the group id; OnTapGroupSort matches buttons to the selection
        // by this name.
        groupButton.name = groupDto.VoteGroupId.ToString();
        groupButton.transform.localScale = new Vector3(1, 1, 1);
        groupButton.SetActive(true);
        groupButton.transform.Find("Label").GetComponent<UILabel>().text = groupDto.GroupName;
        // The selected button gets inverted colours and fills the description panel with that
        // group's texts.
        if (this.currentGroupSortID == groupDto.VoteGroupId)
        {
            groupButton.GetComponent<UISprite>().color = colorPurple;
            groupButton.transform.Find("Label").GetComponent<UILabel>().color = colorWhite;
            groupPanel.transform.Find("ContentsTable/Description/NameLabel").GetComponent<UILabel>().text = groupDto.Details;
            groupPanel.transform.Find("ContentsTable/Description/DescriptionLabel").GetComponent<UILabel>().text = groupDto.Description;
        }
        else
        {
            groupButton.GetComponent<UISprite>().color = colorWhite;
            groupButton.transform.Find("Label").GetComponent<UILabel>().color = colorPurple;
        }

        // NGUI binds the delegate by method name, so OnTapGroupSort must keep its name and single
        // parameter; parameter 0 carries the group shown on this button.
        EventDelegate groupSortDelegate = new EventDelegate(this, "OnTapGroupSort");
        groupSortDelegate.parameters[0].value = groupDto;
        groupButton.GetComponent<UIEventTrigger>().onClick.Add(groupSortDelegate);
        isRoll = false;
    }

    /// <summary>
    /// Builds one character button from the prefab inside the given grid, named after the character
    /// id, with a background sprite chosen by the active tab.
    /// </summary>
    void CreateCharaButton(VoteInfoListDto charaDto, Transform grid)
    {
        GameObject charaObject = Instantiate<GameObject>(this.charaButtonBase, grid);
        charaObject.name = charaDto.VoteCharaId.ToString();
        charaObject.transform.localScale = new Vector3(1, 1, 1);
        switch (currentTab)
        {
            case TAB.MULTI:
                charaObject.transform.Find("Background").GetComponent<UISprite>().spriteName = "vote_bg_01";
                break;
            case TAB.GROUP:
                charaObject.transform.Find("Background").GetComponent<UISprite>().spriteName = "vote_bg_02";
                break;
        }

        charaObject.transform.Find("Name").GetComponent<UILabel>().text = charaDto.CharaName;
        // The title label shows the first title id's name only; entries without titles get an
        // empty label.
        if (charaDto.VoteTitleIdList != null && charaDto.VoteTitleIdList.Count != 0)
        {
            charaObject.transform.Find("Title").GetComponent<UILabel>().text = VoteOfficeDao.GetTitle(charaDto.VoteTitleIdList[0]).TitleName;
        }
        else
        {
            charaObject.transform.Find("Title").GetComponent<UILabel>().text = "";
        }

        // When the image arrives, square or wide images are shown at 95×95, tall ones at width 80
        // with height 80 / ratio. Example: a 200×300 image has ratio 0.667 and is shown at 80×120.
        charaObject.AddComponent<LazyLoadTexture>().SetUrl(charaDto.ImgFileName, texture =>
        {
            float texRatio = (float)texture.width / (float)texture.height;
            if (texRatio >= 1)
            {
                charaObject.transform.Find("Texture").GetComponent<UITexture>().width = 95;
                charaObject.transform.Find("Texture").GetComponent<UITexture>().height = 95;
            }
            else
            {
                charaObject.transform.Find("Texture").GetComponent<UITexture>().width = 80;
                charaObject.transform.Find("Texture").GetComponent<UITexture>().height = Convert.ToInt32(80 / texRatio);
            }
            charaObject.transform.Find( "Texture").GetComponent<UITexture>().mainTexture = texture;
        });

        // OnTapChara receives the character id and a group id, which is 0 in the multi tab.
        EventDelegate charaDelegate = new EventDelegate(this, "OnTapChara");
        charaDelegate.parameters[0].value = charaDto.VoteCharaId;
        if (currentTab == TAB.MULTI)
        {
            charaDelegate.parameters[1].value = 0;
        }
        else
        {
            charaDelegate.parameters[1].value = this.currentGroupSortID;
        }
        charaObject.transform.Find("Button").GetComponent<UIEventTrigger>().onClick.Add(charaDelegate);
    }

    /// <summary>
    /// Sets the menu item texts, writes each pulldown header from that tab's current sort, and
    /// marks the selected item through SetPullDownMenuLayout.
    /// </summary>
    void SetSortButtonLayout()
    {
        // ラベルセット
        UILabel multiPDLabel = mSortPullDownPanel.Find("SortPullDown/Label").GetComponent<UILabel>();
        UILabel groupPDLabel = gSortPullDownPanel.Find("SortPullDown/Label").GetComponent<UILabel>();
        UILabel mTitlePDLabel = mSortPullDownPanel.Find("SortMenuList/TitleSort/Label").GetComponent<UILabel>();
        mTitlePDLabel.text = Message.VoteTitleSelectLabel;
        UISprite mTitleBgPDLabel = mSortPullDownPanel.Find("SortMenuList/TitleSort/Bg").GetComponent<UISprite>();
        UILabel gTitlePDLabel = gSortPullDownPanel.Find("SortMenuList/TitleSort/Label").GetComponent<UILabel>();
        gTitlePDLabel.text = Message.VoteTitleSelectLabel;
        UISprite gTitleBgPDLabel = gSortPullDownPanel.Find("SortMenuList/TitleSort/Bg").GetComponent<UISprite>();
        UILabel mReleasePDLabel = mSortPullDownPanel.Find("SortMenuList/ReleaseSort/Label").GetComponent<UILabel>();
        mReleasePDLabel.text = Message.VoteReleaseSelectLabel;
        UISprite mReleaseBgPDLabel = mSortPullDownPanel.Find("SortMenuList/ReleaseSort/Bg").GetComponent<UISprite>();
        UILabel gReleasePDLabel = gSortPullDownPanel.Find("SortMenuList/ReleaseSort/Label").GetComponent<UILabel>();
        gReleasePDLabel.text = Message.VoteReleaseSelectLabel;
        UISprite gReleaseBgPDLabel = gSortPullDownPanel.Find("SortMenuList/ReleaseSort/Bg").GetComponent<UISprite>();
        UILabel mNewArrivalPDLabel = mSortPullDownPanel.Find("SortMenuList/NewArrivalSort/Label").GetComponent<UILabel>();
        mNewArrivalPDLabel.text = Message.VoteNewArrivalSelectLabel;
        UISprite mNewArrivalBgPDLabel = mSortPullDownPanel.Find("SortMenuList/NewArrivalSort/Bg").GetComponent<UISprite>();
        UILabel gNewArrivalPDLabel = gSortPullDownPanel.Find("SortMenuList/NewArrivalSort/Label").GetComponent<UILabel>();
        gNewArrivalPDLabel.text = Message.VoteNewArrivalSelectLabel;
        UISprite gNewArrivalBgPDLabel = gSortPullDownPanel.Find("SortMenuList/NewArrivalSort/Bg").GetComponent<UISprite>();
        switch (this.currentSort)
        {
            case SORT.TITLE:
                multiPDLabel.text = Message.VoteTitleSelectLabel;
                break;
            case SORT.RELEASE:
                multiPDLabel.text = Message.VoteReleaseSelectLabel;
                break;
            case SORT.NEWARRIVAL:
                multiPDLabel.text = Message.VoteNewArrivalSelectLabel;
                break;
        }
        switch (this.currentSortGroup)
        {
            case SORT.TITLE:
                groupPDLabel.text = Message.VoteTitleSelectLabel;
                break;
            case SORT.RELEASE:
                groupPDLabel.text = Message.VoteReleaseSelectLabel;
                break;
            case SORT.NEWARRIVAL:
                groupPDLabel.text = Message.VoteNewArrivalSelectLabel;
                break;
        }

        SetPullDownMenuLayout(mTitlePDLabel, mTitleBgPDLabel, this.currentSort == SORT.TITLE);
        SetPullDownMenuLayout(gTitlePDLabel, gTitleBgPDLabel, this.currentSortGroup == SORT.TITLE);
        SetPullDownMenuLayout(mReleasePDLabel, mReleaseBgPDLabel, this.currentSort == SORT.RELEASE);
        SetPullDownMenuLayout(gReleasePDLabel, gReleaseBgPDLabel, this.currentSortGroup == SORT.RELEASE);
        SetPullDownMenuLayout(mNewArrivalPDLabel, mNewArrivalBgPDLabel, this.currentSort == SORT.NEWARRIVAL);
        SetPullDownMenuLayout(gNewArrivalPDLabel, gNewArrivalBgPDLabel, this.currentSortGroup == SORT.NEWARRIVAL);
    }

    /// <summary>
    /// When every filtered entry is already shown, the cycle ends at once without the loading
    /// panel; otherwise the panel is shown and readMoreChara runs 0.5 s later through Invoke, which
    /// finds the method by its name.
    /// </summary>
    private void readMore()
    {
        this.MoreStart = SCROLL_STATUS.displaying;
        if (charaListIdx >= sortCharaList.Count) {
            this.MoreStart = SCROLL_STATUS.displayFinish;
            return;
        }
        CommonWebRequest.GetLoadingPanel().Visible(700);
        Invoke("readMoreChara", 0.5f);
    }

    /// <summary>
    /// Continues from charaListIdx with up to 200 more buttons in either tab. Example: 450 multi
    /// entries after a first batch of 200 add indexes 200–399 on the first call and 400–449 on the
    /// second.
    /// </summary>
    void readMoreChara()
    {
        Transform grid;
        int displayCount = 0;
        this.MoreStart = SCROLL_STATUS.displaying;
        if (this.currentTab == TAB.MULTI)
        {
            displayCount = charaListIdx + multiCharaMoreDisplayCount;
            grid = mGrid;
        }
        else
        {
            grid = gCharaGrid;
            displayCount = charaListIdx + groupCharaMoreDisplayCount;
        }

        // タイトル内のキャラクター生成
        if (displayCount > sortCharaList.Count)
        {
            displayCount = sortCharaList.Count;
        }

        for (int i = charaListIdx; i < displayCount; i++)
        {
            VoteInfoListDto charaDto = sortCharaList[i];
            CreateCharaButton(charaDto, grid);
            charaListIdx++;
        }

        GridSort();
        GridReposition(grid);
        // displayFinish lets the next drag start or scroll stop reset the cycle; the loading panel
        // shown in readMore is hidden here.
        this.MoreStart = SCROLL_STATUS.displayFinish;
        CommonWebRequest.GetLoadingPanel().Invisibul();
        isRoll = false;
    }

    /// <summary>
    /// Resets the paging index whichever tab is passed.
    /// </summary>
    void resetMoreDisplayCount(TAB tab = TAB.MULTI)
    {
        charaListIdx = 0;
    }

    /// <summary>
    /// Every item label is blue; only the selected item's background sprite is enabled.
    /// </summary>
    void SetPullDownMenuLayout(UILabel menuLabel, UISprite selectBg, bool isSelect)
    {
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

    /// <summary>
    /// Maps each character id to its rank by ReleaseDate in ascending string order. Example: ids 7
    /// and 9 with dates A &lt; B give {7: 0, 9: 1}. A repeated id makes Dictionary.Add throw
    /// ArgumentException.
    /// </summary>
    private Dictionary<int, int> SetReleaseSortIndex(IList<VoteInfoListDto> charaList)
    {
        Dictionary<int, int> releaseIndex = new Dictionary<int, int>();
        if (charaList != null)
        {
            Dictionary<int, string> charaReleaseDate = new Dictionary<int, string>();
            foreach (VoteInfoListDto charaDto in charaList)
            {
                charaReleaseDate.Add(charaDto.VoteCharaId, charaDto.ReleaseDate);
            }

            int index = 0;
            foreach (KeyValuePair<int, string> data in SortStringByValue(charaReleaseDate))
            {
                releaseIndex.Add(data.Key, index++);
            }
        }

        return releaseIndex;
    }

    /// <summary>
    /// Same ranking as SetReleaseSortIndex but reversed, so the newest release gets index 0.
    /// </summary>
    private Dictionary<int, int> SetNewArrivalSortIndex(IList<VoteInfoListDto> charaList)
    {
        Dictionary<int, int> newArrivalIndex = new Dictionary<int, int>();
        if (charaList != null)
        {
            Dictionary<int, string> charaReleaseDate = new Dictionary<int, string>();
            foreach (VoteInfoListDto charaDto in charaList)
            {
                charaReleaseDate.Add(charaDto.VoteCharaId, charaDto.ReleaseDate);
            }

            int index = 0;
            List<KeyValuePair<int, string>> sortData = SortStringByValue(charaReleaseDate);
            sortData.Reverse();
            foreach (KeyValuePair<int, string> data in sortData)
            {
                newArrivalIndex.Add(data.Key, index++);
            }
        }

        return newArrivalIndex;
    }

    /// <summary>
    /// Copies the pairs into a list sorted by value with culture-sensitive string.Compare;
    /// List.Sort is not stable, so pairs with equal values may come out in either order.
    /// </summary>
    private List<KeyValuePair<int, string>> SortStringByValue(Dictionary<int, string> dict)
    { // Dictをヴァリュー値でソートして、返却する
        List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>(dict);
        list.Sort((kvp1, kvp2) => string.Compare(kvp1.Value, kvp2.Value));
        return list;
    }

    /// <summary>
    /// Sets both character grids to Custom sorting before they are repositioned, and clears isRoll.
    /// </summary>
    void GridSort()
    {
        mGrid.gameObject.GetComponent<UIGrid>().sorting = UIGrid.Sorting.Custom;
        gCharaGrid.gameObject.GetComponent<UIGrid>().sorting = UIGrid.Sorting.Custom;
        isRoll = false;
    }

    void GridReposition(Transform charaGrid)
    {
        charaGrid.gameObject.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Resets both tab sprites; with no groups defined, the switch-to-group button is hidden and
    /// the multi tab uses the single-tab sprite.
    /// </summary>
    void SetSelectedTabButton()
    {
        UISprite multiTabSpriteObj = multiTab.GetComponent<UISprite>();
        multiTabSpriteObj.GetComponent<UISprite>().spriteName = multiTabSprite;
        UISprite groupTabSpriteObj = groupTab.GetComponent<UISprite>();
        groupTabSpriteObj.GetComponent<UISprite>().spriteName = groupTabSprite;

        if (VoteOfficeDao.MGroupDtoDic.Count == 0)
        {
            multiTab.transform.Find("ChangeGroupButton").gameObject.SetActive(false);
            multiTabSpriteObj.GetComponent<UISprite>().spriteName = onlyMultiTab;
        }

        SetTabLayout(multiTabSpriteObj, groupTabSpriteObj);
    }

    /// <summary>
    /// Only the active tab's sprite object stays enabled.
    /// </summary>
    void SetTabLayout(UISprite mSprite, UISprite gSprite)
    {
        switch (currentTab)
        {
            case TAB.MULTI:
                mSprite.gameObject.SetActive(true);
                gSprite.gameObject.SetActive(false);
                break;
            case TAB.GROUP:
                mSprite.gameObject.SetActive(false);
                gSprite.gameObject.SetActive(true);
                break;
        }
    }

    #region UNITY EDITOR

    /// <summary>
    /// Tapping the active tab does nothing; otherwise the sort menu closes and the list reloads
    /// through StartTask(false), which keeps the existing group buttons.
    /// </summary>
    public void OnMultiTab()
    {
        if (currentTab == TAB.MULTI)
        {
            return;
        }
        this.currentTab = TAB.MULTI;
        this.resetMoreDisplayCount(this.currentTab);
        OnTapCloseSortMenuButton();
        StartCoroutine(StartTask(false));
    }

    public void OnGroupTab()
    {
        if (currentTab == TAB.GROUP)
        {
            return;
        }
        this.currentTab = TAB.GROUP;
        this.resetMoreDisplayCount(this.currentTab);
        OnTapCloseSortMenuButton();
        StartCoroutine(StartTask(false));
    }

    /// <summary>
    /// Opens the sort menu of whichever panel is visible.
    /// </summary>
    public void OnTapSortMenuButton()
    {
        if (multiPanel.activeSelf)
        {
            mSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(true);
        }
        if (groupPanel.activeSelf)
        {
            gSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(true);
        }
    }

    public void OnTapCloseSortMenuButton()
    {
        if (mSortPullDownPanel.transform.Find("SortMenuList").gameObject.activeSelf)
        {
            mSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(false);
        }
        if (gSortPullDownPanel.transform.Find("SortMenuList").gameObject.activeSelf)
        {
            gSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// isRoll drops repeated taps. The title popup opens and TITLE (2) is saved for the active tab;
    /// StartTask is not called here, so the shown list keeps its order until another reload.
    /// </summary>
    public void OnTapTitleSortButton()
    {
        if (isRoll == true)
        {
            return;
        }

        isRoll = true;

        GameObject popup = Resources.Load<GameObject>("Prefabs/Popup/VoteEvent/VoteTitleSortPopup");
        CommonPopupManager.ShowPopup(popup, null);

        if (multiPanel.activeSelf)
        {
            mSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(false);
        }
        if (groupPanel.activeSelf)
        {
            gSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(false);
        }

        int selectedTab = 0;
        switch (currentTab)
        {
            case TAB.MULTI:
                currentSort = SORT.TITLE;
                selectedTab = (int)currentSort;
                VCPermanentData.SetData("VOTEOFFICE_SELECT_MENU_SORT_MULTI", selectedTab.ToString());
                break;
            case TAB.GROUP:
                currentSortGroup = SORT.TITLE;
                selectedTab = (int)currentSortGroup;
                VCPermanentData.SetData("VOTEOFFICE_SELECT_MENU_SORT_GROUP", selectedTab.ToString());
                break;
        }

        isRoll = false;
    }

    /// <summary>
    /// Choosing the sort already in effect only closes the menu. Otherwise RELEASE (0) is saved and
    /// the list reloads; isRoll stays set until SetCharaList clears it, so taps during the request
    /// are dropped.
    /// </summary>
    public void OnTapReleaseSortButton()
    {
        if (currentSort == SORT.RELEASE && currentTab == TAB.MULTI)
        {
            mSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(false);
            return;
        }

        if (currentSortGroup == SORT.RELEASE && currentTab == TAB.GROUP)
        {
            gSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(false);
            return;
        }

        if (isRoll == true)
        {
            return;
        }

        isRoll = true;

        int selectedTab = 0;
        switch (currentTab)
        {
            case TAB.MULTI:
                currentSort = SORT.RELEASE;
                selectedTab = (int)currentSort;
                VCPermanentData.SetData("VOTEOFFICE_SELECT_MENU_SORT_MULTI", selectedTab.ToString());
                break;
            case TAB.GROUP:
                currentSortGroup = SORT.RELEASE;
                selectedTab = (int)currentSortGroup;
                VCPermanentData.SetData("VOTEOFFICE_SELECT_MENU_SORT_GROUP", selectedTab.ToString());
                break;
        }

        if (multiPanel.activeSelf)
        {
            mSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(false);
        }
        if (groupPanel.activeSelf)
        {
            gSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(false);
        }

        this.resetMoreDisplayCount(this.currentTab);
        SetSortButtonLayout();

        StartCoroutine(StartTask(false));
    }

    /// <summary>
    /// Same flow as OnTapReleaseSortButton, saving NEWARRIVAL (1) for the active tab.
    /// </summary>
    public void OnTapNewArrivalSortButton()
    {
        if (currentSort == SORT.NEWARRIVAL && currentTab == TAB.MULTI)
        {
            mSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(false);
            return;
        }

        if (currentSortGroup == SORT.NEWARRIVAL && currentTab == TAB.GROUP)
        {
            gSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(false);
            return;
        }

        if (isRoll == true)
        {
            return;
        }

        isRoll = true;

        int selectedTab = 0;
        switch (currentTab)
        {
            case TAB.MULTI:
                currentSort = SORT.NEWARRIVAL;
                selectedTab = (int)currentSort;
                VCPermanentData.SetData("VOTEOFFICE_SELECT_MENU_SORT_MULTI", selectedTab.ToString());
                break;
            case TAB.GROUP:
                currentSortGroup = SORT.NEWARRIVAL;
                selectedTab = (int)currentSortGroup;
                VCPermanentData.SetData("VOTEOFFICE_SELECT_MENU_SORT_GROUP", selectedTab.ToString());
                break;
        }

        if (multiPanel.activeSelf)
        {
            mSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(false);
        }
        if (groupPanel.activeSelf)
        {
            gSortPullDownPanel.transform.Find("SortMenuList").gameObject.SetActive(false);
        }

        this.resetMoreDisplayCount(this.currentTab);
        SetSortButtonLayout();

        StartCoroutine(StartTask(false));
    }

    /// <summary>
    /// Opens the web view popup on a relative page path, with the current vote id inserted as a
    /// query parameter.
    /// </summary>
    public void OnHowToButton()
    {
        GameObject instance = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
        instance.GetComponent<WebViewPopup>().SetUrl(string.Format("/webview/vote_event/vote_common.php?vote={0}&tf={1}", VoteOfficeDao.VoteEventDto.MVoteId, "71aHVhcmReaHVscA"));
    }

    /// <summary>
    /// Reselecting the current group does nothing. Otherwise the existing buttons are recoloured by
    /// matching their names to the new id instead of being rebuilt, the description is updated, the
    /// id is saved and that group's list is fetched.
    /// </summary>
    public void OnTapGroupSort(MVoteGroupDto group)
    {
        if (this.currentGroupSortID == group.VoteGroupId)
        {
            return;
        }

        this.currentGroupSortID = group.VoteGroupId;

        resetMoreDisplayCount(TAB.GROUP);

        UIGrid grid = gSortGrid.GetComponent<UIGrid>();
        if (grid.GetChildList() != null)
        {
            foreach (Transform child in grid.GetChildList())
            {
                if (child.gameObject.name == this.currentGroupSortID.ToString())
                {
                    child.GetComponent<UISprite>().color = colorPurple;
                    child.transform.Find("Label").GetComponent<UILabel>().color = colorWhite;
                }
                else
                {
                    child.GetComponent<UISprite>().color = colorWhite;
                    child.transform.Find("Label").GetComponent<UILabel>().color = colorPurple;
                }
            }
        }

        groupPanel.transform.Find("ContentsTable/Description/NameLabel").GetComponent<UILabel>().text = group.Details;
        groupPanel.transform.Find("ContentsTable/Description/DescriptionLabel").GetComponent<UILabel>().text = group.Description;

        VCPermanentData.SetData("VOTEOFFICE_SELECT_GROUP_SORT", group.VoteGroupId.ToString());

        StartCoroutine(StartTask(false));
    }

    public void OnTapChara(int charaId, int groupId)
    {
        StartCoroutine(ShowVotePopup(charaId, groupId));
    }

    /// <summary>
    /// Asks the server for the vote status of this character and group, then branches on it: 0
    /// shows a message and goes home, 1 and 2 open the vote popup, 3 and 4 show a message and
    /// return to the vote home. Any other status shows nothing.
    /// </summary>
    IEnumerator ShowVotePopup(int charaId, int groupId)
    {
        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        paramDic.Add("vote_id", VoteOfficeDao.VoteEventDto.MVoteId);
        paramDic.Add("vote_chara_id", charaId);
        paramDic.Add("group_id", groupId);

        yield return StartCoroutine(VoteSelectNumberDao.Using(paramDic));
        switch (VoteSelectNumberDao.VoteActiveStatusDto.ActiveStatus)
        {
            case (int)STATUS.NOTVOTE:
                // 0 : VOTE期間外である為、投票不可
                MessagePopup.Format format = new MessagePopup.Format();
                // Both the OK button and the popup's own callback load the home scene, so the
                // screen is left however the message is closed.
                format.SetButton(Message.OK, () => {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
                });
                CommonPopupManager.ShowSmallPopupMessage(Message.VoteStatusNotVote, () => {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
                }, ScrollMoreReadDelay, format, false, false, "[0e1438]");
                break;
            case (int)STATUS.SUCCESS:
            case (int)STATUS.NOTRANKING:
                // 1 : OK VOTEポップアップ表示
                GameObject obj = Resources.Load<GameObject>("Prefabs/Popup/VoteEvent/VotePopup");
                CommonPopupManager.ShowPopup(obj, null);
                // Passes the character id and vote id to the VotePopup found in the scene after
                // the prefab is shown.
                UnityEngine.Object.FindObjectOfType<VotePopup>().ShowPopup(charaId, VoteOfficeDao.VoteEventDto.MVoteId);
                break;
            case (int)STATUS.NOTPOST:
                // 3 : 残VOTE数(daily/総数)が0の為、投票不可
                MessagePopup.Format noPost = new MessagePopup.Format();
                noPost.SetButton(Message.OK, () => {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
                });
                CommonPopupManager.ShowSmallPopupMessage(Message.VoteStatusNotPost, () => {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
                }, ScrollMoreReadDelay, noPost, false, false, "[0e1438]");

                break;
            case (int)STATUS.NOTRANKING_NOTPOST:
                // 4 : 見込み残VOTE数(restDaily/restAll)が1～4かつ残VOTE数(daily,all)が0の為、投票不可
                MessagePopup.Format noRankAndPost = new MessagePopup.Format();
                noRankAndPost.SetButton(Message.OK, () => {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
                });
                CommonPopupManager.ShowSmallPopupMessage(Message.VoteStatusNotPost, () => {
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
                }, ScrollMoreReadDelay, noRankAndPost, false, false, "[0e1438]");
                break;
        }
    }

    /// <summary>
    /// Returns to the vote home scene.
    /// </summary>
    public void OnBackLinkButton()
    {
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
    }

    public void OnTopLinkButton()
    {
        StartCoroutine(MoveScrollTop());
    }

    /// <summary>
    /// Over 0.5 s, moves the bar from its current value toward scrollBarValueBase along the linear
    /// curve, then sets it to 0. Example: from 0.8 with base 0, the value is 0.4 at 0.25 s. A start
    /// at or below the base skips the loop.
    /// </summary>
    IEnumerator MoveScrollTop()
    {
        float startTime = Time.time;
        float duration = 0.5f;
        float nowScrollBarValue = scrollBar.value;
        float moveDistance = nowScrollBarValue - scrollBarValueBase;
        while (Time.time - startTime < duration && nowScrollBarValue > scrollBarValueBase)
        {
            scrollBar.value = nowScrollBarValue - (moveDistance * animCurve.Evaluate((Time.time - startTime) / duration));
            yield return 0;
        }
        scrollBar.value = 0f;
    }

    /// <summary>
    /// Hides both link buttons at once, then checks 0.1 s later whether scrolling is still going on
    /// before showing them again.
    /// </summary>
    public void ShowScrollBar()
    {
        topLinkButton.GetComponent<UISprite>().alpha = 0;
        topLinkButton.gameObject.SetActive(false);
        backLinkButton.GetComponent<UISprite>().alpha = 0;
        backLinkButton.gameObject.SetActive(false);
        Invoke("StartShowScrollBar", 0.1f);
    }

    public void StartShowScrollBar()
    {
        StartCoroutine(CheckIsScroll());
    }

    /// <summary>
    /// Any scroll movement within 0.3 s ends the check with the buttons still hidden;
    /// isShowScrollButton stops a second fade from starting while one runs.
    /// </summary>
    IEnumerator CheckIsScroll()
    {
        float startTime = Time.time;
        float duration = 0.3f;
        while (Time.time - startTime < duration)
        {
            if (isScroll)
            {
                yield break;
            }

            yield return 0;
        }

        // ドラッグが一切されていない場合にスクロールバーを表示
        if (isShowScrollButton)
        {
            isShowScrollButton = false;
            StartCoroutine(ShowScrollBarButton());
        }
    }

    /// <summary>
    /// Each frame adds the curve value to the top button's alpha and sets the back button's alpha
    /// one curve value above it. Example: at 0.1 s of 0.3 s, 0.333 is added. The buttons are
    /// reactivated after the loop, and the flag is restored so a later check can fade them in
    /// again.
    /// </summary>
    IEnumerator ShowScrollBarButton()
    {
        float startTime = Time.time;
        float duration = 0.3f;
        float alphaBase = 1f;
        while (Time.time - startTime < duration)
        {
            topLinkButton.GetComponent<UISprite>().alpha += (alphaBase * animCurve.Evaluate((Time.time - startTime) / duration));
            backLinkButton.GetComponent<UISprite>().alpha = topLinkButton.GetComponent<UISprite>().alpha + (alphaBase * animCurve.Evaluate((Time.time - startTime) / duration));
            yield return 0;
        }
        handle.gameObject.SetActive(false);
        topLinkButton.gameObject.SetActive(true);
        backLinkButton.gameObject.SetActive(true);
        isShowScrollButton = true;
    }

    #endregion

    #region Compare

    // 公開日の比較（リリース）
    private static int CompareRelese(VoteInfoListDto a, VoteInfoListDto b)
    {
        if (String.Compare(a.ReleaseDate, b.ReleaseDate) != 0)
        {
            return String.Compare(a.ReleaseDate, b.ReleaseDate);
        }

        if (a.VoteCharaId < b.VoteCharaId)
        {
            return -1;
        }

        if (a.VoteCharaId > b.VoteCharaId)
        {
            return 1;
        }

        return 0;
    }

    #endregion

    public enum TAB
    {
        MULTI = 1,
        GROUP = 2
    }

    /// <summary>
    /// These numbers are what gets saved in VCPermanentData, so renumbering them would change what
    /// saved selections restore.
    /// </summary>
    public enum SORT
    {
        RELEASE = 0,
        NEWARRIVAL = 1,
        TITLE = 2
    }

    /// <summary>
    /// Values of ActiveStatus returned by VoteSelectNumberDao, matched in ShowVotePopup.
    /// </summary>
    public enum STATUS
    {
        NOTVOTE = 0,
        SUCCESS = 1,
        NOTRANKING = 2,
        NOTPOST = 3,
        NOTRANKING_NOTPOST = 4
    }

    [SerializeField]
    Transform conditionPanel; // 条件一覧パネル
    [SerializeField]
    GameObject multiPanel; // マルチ一覧パネル
    [SerializeField]
    GameObject groupPanel; // グループ一覧パネル
    Transform categoryTable; // タイトル配置用グリッド
    Transform scrollPanel; // タイトルが配置されたスクロールパネル
    [SerializeField]
    GameObject charaButtonBase; // キャラボタンbase
    [SerializeField]
    GameObject groupSortButtonBase; // グルーブボタンbase

    UIScrollView scrollView;
    Transform mGrid; // マルチ用グリッドObject
    Transform gSortGrid; // グループソート用グリッドObject
    Transform gCharaGrid; // グループ用グリッドObject
    Transform mSortPullDownPanel; // マルチ用プルダウンメニュー
    Transform gSortPullDownPanel; // グループ用プルダウンメニュー

    /// <summary>
    /// Group button background height: 70 for a single row plus 50 for each further row.
    /// </summary>
    const int GroupButtonBgDefaultHeight = 70;
    const int GroupButtonBgAddHeighe = 50;

    public TAB currentTab; // マルチ/グループ 判断
    private SORT currentSort; // 新着順/タイトル順 判断
    private SORT currentSortGroup; // 新着順/タイトル順 判断
    private List<int> currentTitleList = new List<int>(); // 選択中タイトル(MULTI)
    private List<int> currentTitleListGroup = new List<int>(); // 選択中タイトル(GROUP)
    private int currentGroupSortID; // 選択中グループ
    /// <summary>
    /// Filtered and sorted entries for the active tab; charaListIdx counts how many of them already
    /// have buttons.
    /// </summary>
    private List<VoteInfoListDto> sortCharaList; // 表示用サーバーから受け取ったデータのリスト

    private GameObject multiTab; // マルチタブ
    private GameObject groupTab; // グループタブ

    private UIButton topLinkButton; // TOP移動ボタン
    private UIButton backLinkButton; // 戻る移動ボタン
    private UIScrollBar scrollBar; // スクロールバー
    private UISprite handle; // スクロールバーの操作部分
    private float scrollBarValue; // スクロールバーの位置(%)
    private float scrollBarValueBase; // スクロールバーの初期位置(%)
    private bool isScroll; // スクロール中か
    private SCROLL_STATUS moreStart = SCROLL_STATUS.none;

    /// <summary>
    /// Frames spent at the bottom during the current drag; cleared whenever MoreStart is set to
    /// none.
    /// </summary>
    private int _dragvalueCount = 0;

    /// <summary>
    /// Linear from (0, 0) to (1, 1), so Evaluate(t) returns t for the scroll and fade animations.
    /// </summary>
    private AnimationCurve animCurve = AnimationCurve.Linear(0, 0, 1, 1);

    int charaListIdx; // 表示中キャラリストの現在地
    /// <summary>
    /// Batch sizes: the first load creates up to 200 (multi) or 100 (group) buttons, and each
    /// further load adds up to 200.
    /// </summary>
    const int multiCharaFirstDisplayCount = 200; // マルチキャラの初期表示数
    const int multiCharaMoreDisplayCount = 200; // マルチキャラの追加表示数
    const int groupCharaFirstDisplayCount = 100; // グループキャラの初期表示数
    const int groupCharaMoreDisplayCount = 200; // グループキャラの追加表示数

    // colorCode
    Color colorWhite;
    Color colorPink;
    Color colorBlue;
    Color colorPurple;
    string onlyMultiTab = "1810_event_tab_03";
    string multiTabSprite = "vote_tab_03";
    string groupTabSprite = "vote_tab_04";

    /// <summary>
    /// Set while a sort tap is handled; cleared by SetCharaList, GridSort, readMoreChara and the
    /// group button builders.
    /// </summary>
    bool isRoll; // 連打対策

    /// <summary>
    /// Reset to 0 in SetCharaList.
    /// </summary>
    int index; // キャラボタン生成用カウント

    /// <summary>
    /// False while ShowScrollBarButton runs, so only one fade-in happens at a time.
    /// </summary>
    bool isShowScrollButton = true; // TOP, 戻る ボタン表示用固定フラグ

    /// <summary>
    /// Vote id from the session, compared with the stored one in Awake.
    /// </summary>
    private int voteId;
}
