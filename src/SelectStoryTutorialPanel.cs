/*
 * Builds the first-launch tutorial popup that offers titles to start reading. Awake hides both
 * scroll panels and the choice button, caches the hidden template rows and grids, and sets the
 * label texts. It then starts GetTutorialTitleList and logs a view event. GetTutorialTitleList
 * waits for the web API, fills four dictionaries keyed by title id, reserves local pushes and
 * calls CheckTitleList. CheckTitleList attaches an InstallCheckController whose callback picks the
 * panel to show and clones one row per chosen title through SetLayout or SetTornerexLayout. Those
 * rows wire their buttons back to OnTapTitle, OnTapPrologue and OnTapTitleGuide, which store a
 * title id in session data before loading a scene or opening a web view.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
    
public class SelectStoryTutorialPanel : MonoBehaviour {

    /// <summary>
    /// Panel shown when the install callback leaves isPossesion false. Awake finds its Grid,
    /// template row and experience background by child path, so those children must exist under it.
    /// </summary>
    [SerializeField]
    private Transform scrollPanel = null;
    /// <summary>
    /// Turned on only together with scrollPanel, never on the possession path.
    /// </summary>
    [SerializeField]
    private Transform buttonTitleChoice = null;

    /// <summary>
    /// Panel shown when isPossesion ends true. Its Grid holds the TitleButtonBase clones made by
    /// SetTornerexLayout.
    /// </summary>
    [SerializeField]
    private Transform scrollPosseionPanel = null;

    /// <summary>
    /// Last title id added to titleIdList. CheckTitleList resets it to 0, and the callback's
    /// null-result branch fills the list only while it is still 0.
    /// </summary>
    private int titleId1;
    /// <summary>
    /// Title id mapped to active_scheme_name from the API. It is handed to InstallCheckController,
    /// and its key order decides the order rows are created.
    /// </summary>
    private Dictionary<int, string> titleList = null;
    /// <summary>
    /// Running index mapped to a title id for every title to display. The layout loop reads its
    /// Values in insertion order.
    /// </summary>
    private Dictionary<int, int> titleIdList = null;
    /// <summary>
    /// Master row of the title laid out most recently. SetCaptionLabel, SetPrologue and
    /// SetLPTransitionPanel read it, so they must run right after SetLayout loads it.
    /// </summary>
    private MTitleDto mTitle;
    private GameObject tutorialPanelBase;
    private GameObject tutorialPossesionPanelBase;
    private Transform grid;
    private Transform possesiongrid;
    private Transform experienceBackground;
    private Transform experiencePossesionBackground;
    /// <summary>
    /// Title id mapped to sort_number. It becomes the zero-padded clone name, and the grids sort
    /// rows by that name.
    /// </summary>
    private Dictionary<int, int> mDataSortIndex;
    private Dictionary<int, string> titleCaptionList;
    /// <summary>
    /// Title id mapped to display_flag. The branches that check it add a title only when the value
    /// is 1.
    /// </summary>
    private Dictionary<int, int> tutorialTitleDisp;
    /// <summary>
    /// Selects the possession panel when true and scrollPanel when false. The install callback
    /// decides it.
    /// </summary>
    private bool isPossesion = false;

    /// <summary>
    /// オブジェクトが有効になった初回に呼ばれます
    /// </summary>
    public void Awake() {
        // Everything starts hidden until the title list arrives; the install callback turns on the
        // panel that fits.
        scrollPanel.gameObject.SetActive(false);
        buttonTitleChoice.gameObject.SetActive(false);
        scrollPosseionPanel.gameObject.SetActive(false);
        // The template rows stay inactive so they never show in the grid. Clones copy that
        // inactive state, which is why the layout methods activate each clone.
        this.tutorialPanelBase = scrollPanel.Find("Grid/BeginnerBackground").gameObject;
        this.tutorialPossesionPanelBase = scrollPosseionPanel.Find("Grid/TitleButtonBase").gameObject;
        tutorialPanelBase.SetActive(false);
        tutorialPossesionPanelBase.SetActive(false);
        this.grid = scrollPanel.Find("Grid");
        this.possesiongrid = scrollPosseionPanel.Find("Grid");
        this.experienceBackground = scrollPanel.Find("Grid/ExperienceBackground");
        this.experiencePossesionBackground = scrollPosseionPanel.Find("Grid/ExperienceBackground");
        // These backgrounds are turned back on only after the API data has been parsed.
        experienceBackground.gameObject.SetActive(false);
        experiencePossesionBackground.gameObject.SetActive(false);

        // どんな作品を探しますか？のラベル設定
        scrollPanel.Find("bgTexcure/Label").GetComponent<UILabel>().text = Message.TutorialMessage15;

        // もう一度あなたにも出会わせたいのラベル設定
        scrollPanel.Find("Grid/ExperienceBackground/Button/Label").GetComponent<UILabel>().text = Message.TutorialMessage4;

        // どの作品がいいですか？
        scrollPosseionPanel.Find("bgTexcure/Label").GetComponent<UILabel>().text = Message.TutorialMessage21;

        // もう一度あなたにも出会わせたいのラベル設定
        scrollPosseionPanel.Find("Grid/ExperienceBackground/Button/Label").GetComponent<UILabel>().text = Message.TutorialMessage4;

        // チュートリアルタイトルList取得
        StartCoroutine(GetTutorialTitleList());

        // View画面遷移
        StartCoroutine(
            EventLogDao.DoEventLogAPI(
            EventLogDao.ACTION_POPUP_VIEW,
            SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(),
            "SelectStoryTutorial",
            "",
            "")
        );
    }

    /// <summary>
    /// プロローグへ進む
    /// </summary>
    public void OnTapPrologue(int titleId)
    {
        // A zero id skips tracking, but the prologue still starts.
        if (titleId != 0)
        {
            // Adjustチュートリアルイベントトラッキング
            AdjustSettings.TrackEventTutorialPrologue(titleId);
        }

        // The tap returns at once; the tutorial update and the scene load run inside the
        // coroutine.
        StartCoroutine(StartPrologue(titleId));
    }

    /// <summary>
    /// 作品を探しに行く場合
    /// </summary>
    public void OnTapButton()
    {
        // 作品を探しに行きます
        StartCoroutine(
            EventLogDao.DoEventLogAPI(
            EventLogDao.ACTION_BUTTON_TAP,
            SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(),
            "SelectStoryTutorial",
            "FindYourselfButton",
            "")
        );

        // Closes the popup without sending the tutorial update, unlike the title and prologue
        // paths.
        CommonPopupManager.ClosePopup();
    }

    /// <summary>
    /// 作品毎のプロローグを表示
    /// </summary>
    /// <returns>The prologue.</returns>
    /// <param name="titleId">Title identifier.</param>
    private IEnumerator StartPrologue(int titleId)
    {
        // チュートリアルアップデートAPIを実行
        yield return StartCoroutine(TutorialUpdateDao.Using(
            TutorialType.FirstLaunchApp, // チュートリアルタイプ：アプリ初回起動時
            true)); // 実行フラグ : ON

        // Runs only after the tutorial update coroutine has finished, so the update is sent before
        // any scene change.
        var dtoList = MasterDao.MTitlePageDao.GetDtoListTitle(titleId);
        foreach (MTitleLayoutDto dto in dtoList)
        {
            // Only the first PROLOGUE entry is used. If there is none, nothing happens after the
            // update and the popup stays open.
            if (dto.Type == MTitleLayoutDto.TYPE.PROLOGUE)
            {
                // The entry's File field is parsed as the story id; a non-numeric value makes
                // Convert.ToInt32 throw.
                SessionData.Set(SessionDataKey.STORY_GSTORY_ID, Convert.ToInt32(dto.File));

                // プロローグ画面へ
                StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));

                // Stops at the first prologue so only one scene load is started.
                break;
            }
        }
    }

    /// <summary>
    /// Fetches the tutorial title list, parses it into the title dictionaries, reserves the reward
    /// pushes it describes, and then hands off to CheckTitleList.
    /// </summary>
    private IEnumerator GetTutorialTitleList ()
    {
        // Filled by the API callback. The parse step treats any result that isn't a JSON object as
        // an empty one.
        string responseData = "";

        IDictionary<string, object> data = new Dictionary<string, object>();
        // The request is driven by hand. It advances one step per frame, and whatever the inner
        // enumerator yields is ignored.
        IEnumerator process = CommonWebRequest.Api(
            "/api/get_tutorial_title_list_api.php",
            data,
            response =>
            {
                responseData = response;
            }
        );
        // responseData is read only after the inner enumerator has run to its end.
        while (process.MoveNext())
        {
            yield return null;
        }
        // Fresh dictionaries on every run, so a second call does not mix old and new titles.
        this.titleList = new Dictionary<int, string>();
        this.titleCaptionList = new Dictionary<int, string>();
        this.tutorialTitleDisp = new Dictionary<int, int>();
        this.mDataSortIndex = new Dictionary<int, int>();

        // 取得したデータをパースする

        // プッシュフラグ
        bool push = false;

        Dictionary<string, object> dic = (SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>) ?? new Dictionary<string, object>();
        // Keys are handled in the parsed dictionary's order. Once push is set, the later
        // local_push, local_push_heart and local_push_heart_another branches are skipped.
        // local_push_another, local_push_heart_another_jp and the ticket branches do not check
        // push.
        foreach (KeyValuePair<string, object> item in dic)
        {
            // Records are visited in numeric key order, for example "2" before "10". A key that
            // isn't an integer makes int.Parse throw.
            if (item.Key == "tutorial_title_list" && item.Value != null)
            {
                // キーの数値順でソート
                foreach (KeyValuePair<string, object> item2 in (item.Value as IDictionary<string, object>).OrderBy(x => int.Parse(x.Key)))
                {
                    // All five fields are read by indexer, so each record must carry them.
                    var record = item2.Value as IDictionary<string, object>;
                    // A repeated m_title_id overwrites the earlier record's values in all four
                    // dictionaries.
                    this.titleCaptionList[Convert.ToInt32(record["m_title_id"])] = (string)record["caption"];
                    this.mDataSortIndex[Convert.ToInt32(record["m_title_id"])] = Convert.ToInt32(record["sort_number"]);
                    this.tutorialTitleDisp[Convert.ToInt32(record["m_title_id"])] = Convert.ToInt32(record["display_flag"]);
                    this.titleList[Convert.ToInt32(record["m_title_id"])] = (string)record["active_scheme_name"];
                }
            }
            else if (item.Key == "local_push" 
                    && item.Value != null 
                    && !push)
            {

                IDictionary<string, object> record = item.Value as IDictionary<string, object>;
                if (record != null)
                {
                    // アイテム付与プッシュ
                    int noticeId = 80 + Convert.ToInt32(record["limited_item_id"]);
                    // The notice id is 80 plus limited_item_id, for example 3 gives 83. The push
                    // is reserved, and push set, only when UserDao.pushFlag(0) is true.
                    if (UserDao.pushFlag(0))
                    {
                        LocalPushHelper.ReserveLocalPush(
                            Message.LocalPushBeginnerItem,
                            Convert.ToInt32(record["push_time"]),
                            noticeId
                        );
                        push = true;
                    }
                }
            }
            else if (item.Key == "local_push_another"
                     && item.Value != null)
            {

                // Same id rule as local_push with a different message. It runs even when push is
                // already set, and it sets push for the branches that check it.
                IDictionary<string, object> record = item.Value as IDictionary<string, object>;
                if (record != null)
                {
                    // アイテム付与プッシュ
                    int noticeId = 80 + Convert.ToInt32(record["limited_item_id"]);
                    if (UserDao.pushFlag(0))
                    {
                        LocalPushHelper.ReserveLocalPush(
                            Message.LocalPushBeginnerItemAnother,
                            Convert.ToInt32(record["push_time"]),
                            noticeId
                        );
                        push = true;
                    }
                }
            }
            else if (item.Key == "local_push_heart_another_jp"
                     && item.Value != null)
            {

                // Same pattern with the heart message. It also ignores push but sets it.
                IDictionary<string, object> record = item.Value as IDictionary<string, object>;
                if (record != null)
                {
                    // アイテム付与プッシュ
                    int noticeId = 80 + Convert.ToInt32(record["limited_item_id"]);
                    if (UserDao.pushFlag(0))
                    {
                        LocalPushHelper.ReserveLocalPush(
                            Message.LocalPushBeginnerHeartAnother,
                            Convert.ToInt32(record["push_time"]),
                            noticeId
                        );
                        push = true;
                    }
                }
            }
            else if (item.Key == "beginner_flag" && item.Value != null)
            {
                // Stored as a string in permanent data under LIMITED_ITEM_BEGINNER.
                int beginnerFlag = Convert.ToInt32(item.Value);
                SolteDor.VCPermanentData.SetData("LIMITED_ITEM_BEGINNER", beginnerFlag.ToString());
            }
            else if (item.Key == "local_push_heart" 
                     && item.Value != null 
                     && !push)
            {

                IDictionary<string, object> record = item.Value as IDictionary<string, object>;
                if (record != null)
                {
                    // アイテム付与プッシュ
                    int noticeId = 81;
                    // Fixed id 81, the same id local_push produces for limited_item_id 1.
                    // local_push_heart_another below uses it too.
                    if (UserDao.pushFlag(0))
                    {
                        LocalPushHelper.ReserveLocalPush(
                            Message.LocalPushBeginnerItem,
                            Convert.ToInt32(record["push_time"]),
                            noticeId
                        );
                        push = true;
                    }
                }
            }
            else if (item.Key == "local_push_heart_another" 
                     && item.Value != null
                     && !push)
            {

                // Like local_push_heart but with the other message; it is skipped once push is
                // set.
                IDictionary<string, object> record = item.Value as IDictionary<string, object>;
                if (record != null)
                {
                    // アイテム付与プッシュ
                    int noticeId = 81;
                    if (UserDao.pushFlag(0))
                    {
                        LocalPushHelper.ReserveLocalPush(
                            Message.LocalPushBeginnerItemAnother,
                            Convert.ToInt32(record["push_time"]),
                            noticeId
                        );
                        push = true;
                    }
                }
            }
            else if (item.Key == "local_push_beginner_ticket" &&
                     item.Value != null &&
                     MasterDao.FunctionDao.isEnableBeginnerReading())
            {
                // 初めての方へ無料チケットお渡しプッシュ
                IDictionary<string, object> record = item.Value as IDictionary<string, object>;

                // Reached only when isEnableBeginnerReading is true. These two pushes neither read
                // nor set push.
                if (record != null)
                {
                    foreach (KeyValuePair<string, object> beginnerTicketPushItem in record)
                    {
                        if (beginnerTicketPushItem.Key == "beginner_ticket_push" &&
                            beginnerTicketPushItem.Value != null)
                        {
                            IDictionary<string, object> ticketPushRecord =
                                beginnerTicketPushItem.Value as IDictionary<string, object>;
                            if (ticketPushRecord != null)
                            {
                                // The id is 300000000 plus m_get_item_id, for example 5 gives
                                // 300000005.
                                int noticeId = 300000000 + Convert.ToInt32(ticketPushRecord["m_get_item_id"]);
                                if (UserDao.pushFlag(0))
                                {
                                    LocalPushHelper.ReserveLocalPush(
                                        Message.LocalPushBeginnerTicket,
                                        Convert.ToInt32(ticketPushRecord["push_time"]),
                                        noticeId
                                    );
                                }
                            }
                        }
                        else if (beginnerTicketPushItem.Key == "beginner_ticket_next_push" &&
                            beginnerTicketPushItem.Value != null)
                        {
                            IDictionary<string, object> ticketNextPushRecord =
                                beginnerTicketPushItem.Value as IDictionary<string, object>;
                            if (ticketNextPushRecord != null)
                            {
                                // The id is 400000000 plus m_get_item_id, so the follow-up push
                                // never shares an id with the first for the same item id.
                                int noticeId = 400000000 + Convert.ToInt32(ticketNextPushRecord["m_get_item_id"]);
                                if (UserDao.pushFlag(0))
                                {
                                    LocalPushHelper.ReserveLocalPush(
                                        Message.LocalPushBeginnerTicketNext,
                                        Convert.ToInt32(ticketNextPushRecord["push_time"]),
                                        noticeId
                                    );
                                }
                            }
                        }
                    }
                }
            }
        }
        // Runs even if no titles were parsed; the callback then has nothing to lay out.
        CheckTitleList();

        // Shown whatever the install result; it is visible only if the possession panel is turned
        // on later.
        experiencePossesionBackground.gameObject.SetActive(true);

        // The plain panel's background appears only for UserInstallType 2.
        if ((UserDao.UserInstallType == 2))
        {
            experienceBackground.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Resets the display list, attaches a new InstallCheckController carrying titleList, and
    /// builds the rows inside its callback, so the layout runs whenever the controller reports
    /// back.
    /// </summary>
    private void CheckTitleList()
    {
        titleIdList = new Dictionary<int, int>();
        titleId1 = 0;
        InstallCheckController installCheckController = gameObject.AddComponent<InstallCheckController>();
        //読み込んだ作品リストを送る
        installCheckController.SendTitleList = titleList;

        installCheckController.Callback += (Dictionary<string, object> result) =>
        {
            // 画面に表示した作品のインストール状態をチェックしてデータを検索
            if (result != null)
            {
                int i = 0;
                // Equal counts mean every listed title is in the result. Then only display_flag 1
                // titles are kept and the plain panel is used; for example, 4 titles and 4 results
                // take this path.
                if (titleList.Count == result.Count)
                {
                    isPossesion = false; //Volko作品なし
                    foreach (int tutorialTitleKey in titleList.Keys)
                    {
                        if (tutorialTitleDisp[tutorialTitleKey] == 1)
                        {
                            titleId1 = tutorialTitleKey;
                            titleIdList.Add(i, tutorialTitleKey);
                            i++;
                        }
                    }
                }
                else
                {
                    // Otherwise, titles whose id string is missing from the result keys are kept,
                    // whatever their display_flag. For example, titles 10, 20, 30 with only "10"
                    // in the result keep 20 and 30. If every id is found, nothing is added and
                    // isPossesion keeps its earlier value.
                    foreach (int tutorialTitleKey in titleList.Keys)
                    {
                        if (!(result.ContainsKey(tutorialTitleKey.ToString()) ||
                            titleIdList.ContainsValue(tutorialTitleKey)))
                        {
                            isPossesion = true; //Volko作品あり
                            titleId1 = tutorialTitleKey;
                            titleIdList.Add(i, tutorialTitleKey);
                            i++;
                        }
                    }
                }
            }
            else
            {
                // With no result, all display_flag 1 titles go to the possession panel, but only
                // if titleId1 is still 0. isPossesion becomes true whenever titleList has any
                // entry.
                if (titleId1 == 0)
                {
                    int i1 = 0;
                    foreach (int tutorialTitleKey in titleList.Keys)
                    {
                        isPossesion = true; //Volko作品あり
                        if (tutorialTitleDisp[tutorialTitleKey] == 1)
                        {
                            titleId1 = tutorialTitleKey;
                            titleIdList.Add(i1, tutorialTitleKey);
                            i1++;
                        }
                    }
                }
            }

            // 表示するタイトルを作っていく
            int j = 0;
            if (isPossesion)
            {
                // Only one of the two panels is ever turned on here.
                scrollPosseionPanel.gameObject.SetActive(true);
                foreach (int tutorialTitle in titleIdList.Values)
                {
                    this.SetTornerexLayout(tutorialTitle);
                    j++;
                }
            }
            else
            {
                scrollPanel.gameObject.SetActive(true);
                buttonTitleChoice.gameObject.SetActive(true);
                foreach (int tutorialTitle in titleIdList.Values)
                {
                    this.SetLayout(tutorialTitle);
                    j++;
                }
            }

            // Volko作品を最後にスクロールと同じ位置に設置
            if (isPossesion)
            {
                // Alphabetic sorting orders the clones by their padded sort_number names: sort 7
                // becomes "007" and lands before "012". This holds while sort numbers stay within
                // three digits.
                UIGrid nextGrid = this.possesiongrid.gameObject.GetComponent<UIGrid>();
                nextGrid.sorting = UIGrid.Sorting.Alphabetic;
                nextGrid.Reposition();
                Vector3 pos = this.experiencePossesionBackground.gameObject.transform.localPosition;
                // Both moves start from the position read before either assignment. An even count
                // ends 40 units lower; an odd count, such as 3 titles, ends 200 lower, not 240.
                this.experiencePossesionBackground.gameObject.transform.localPosition = new Vector3(0, pos.y - 40, pos.z);
                if (titleIdList.Count % 2 == 1)
                {
                    this.experiencePossesionBackground.gameObject.transform.localPosition = new Vector3(0, pos.y - 200, pos.z);
                }
            }
            else
            {
                // The plain grid is re-sorted the same way but its background is not moved.
                UIGrid nextGrid = this.grid.gameObject.GetComponent<UIGrid>();
                nextGrid.sorting = UIGrid.Sorting.Alphabetic;
                nextGrid.Reposition();
            }
        };
    }

    /// <summary>
    /// 作品ボタンを配置します
    /// </summary>
    /// <param name="dicId">作品ID</param>
    public void SetTornerexLayout(int dicId)
    {
        // Clones the possession template into possesiongrid. mTitle is replaced on every call.
        mTitle = MasterDao.MTitleDao.GetDto(dicId);
        GameObject tutorialPanel = Instantiate(tutorialPossesionPanelBase, possesiongrid);
        // mDataSortIndex must contain dicId, or the indexer throws.
        tutorialPanel.name = mDataSortIndex[dicId].ToString().PadLeft(3, '0');
        tutorialPanel.SetActive(true);
        tutorialPanel.transform.localScale = new Vector3(1, 1, 1);

        // 作品ボタンをタップした際の動作を定義
        EventDelegate eTitle = new EventDelegate(this, "OnTapTitle");
        // NGUI calls OnTapTitle by name with this value as its single argument.
        eTitle.parameters[0].value = mTitle.TitleId;
        tutorialPanel.transform.Find("Button").GetComponent<UIEventTrigger>().onClick.Add(eTitle);

        // サムネイル差し込み
        tutorialPanel.AddComponent<LazyLoadTexture>().SetUrl(
            mTitle.ImgUrl,
            (Texture2D texture) =>
            {
                // The thumbnail goes into the inner Texture. Each LazyLoadTexture component
                // handles one URL, so the row carries two.
                tutorialPanel.transform.Find("TitleTexture/Texture").GetComponent<UITexture>().mainTexture = texture;
            }
        );

        // 広告バナー差し込み
        tutorialPanel.AddComponent<LazyLoadTexture>().SetUrl(
            mTitle.IntroImgUrl,
            (Texture2D texture) =>
            {
                // When the intro banner arrives, the loading marker is hidden and the fade-in
                // tween on TitleTexture starts.
                tutorialPanel.transform.Find("TitleTexture/Loading").gameObject.SetActive(false);
                tutorialPanel.transform.Find("TitleTexture").GetComponent<UITexture>().mainTexture = texture;
                tutorialPanel.transform.Find("TitleTexture").GetComponent<TweenAlpha>().enabled = true;
            }
        );

    }

    /// <summary>
    /// Clones the plain template into grid and fills the banner, caption and the prologue and guide
    /// buttons from master data for dicId.
    /// </summary>
    public void SetLayout(int dicId)
    {

        mTitle = MasterDao.MTitleDao.GetDto(dicId);
        GameObject tutorialPanel = Instantiate(tutorialPanelBase, grid);
        tutorialPanel.name = mDataSortIndex[dicId].ToString().PadLeft(3, '0');
        tutorialPanel.SetActive(true);
        tutorialPanel.transform.localScale = new Vector3(1, 1, 1);

        // A null list logs an error and leaves the clone active without a banner or any button
        // wiring.
        IList<MTitleAnnounceBannerDto> mAdBannerLists = MasterDao.MTitleAnnounceBannerDao.GetDtoListTitle(dicId);

        if (mAdBannerLists == null)
        {
            Debug.LogError("MAdBannerList is null");
            return;
        }
        // 広告バナーのURL取得
        string bannerUrl = "";
        // The last entry with TutorialId 1 wins. If none matches, bannerUrl is passed on as the
        // empty string.
        foreach (MTitleAnnounceBannerDto dto in mAdBannerLists)
        {
            if (dto.TutorialId == 1)
            {
                bannerUrl = dto.ImgUrl;
            }
        }

        // 広告バナーをセット
        tutorialPanel.AddComponent<LazyLoadTexture>().SetUrl(
            bannerUrl,
            (Texture2D texture) =>
            {
                tutorialPanel.transform.Find("TitleTexture1").GetComponent<UITexture>().mainTexture = texture;
            }
        );

        // 広告リリース前
        if (mAdBannerLists.Count == 0)
        {
            // With an empty list the banner load is still requested, but the caption and buttons
            // keep the template's defaults.
            return;
        }

        // These helpers read this.mTitle loaded above, so they must stay in this call.
        SetCaptionLabel(dicId, tutorialPanel.transform.Find("CaptionLabel"));
        SetLPTransitionPanel(dicId, tutorialPanel.transform.Find("LPTransitionPanel"));
        SetPrologue(dicId, tutorialPanel.transform.Find("ProloguePanel"));

    }

    /// <summary>
    /// イントロページを作成します
    /// </summary>
    /// <param name="titleId">作品ID</param>
    /// <param name="intro">差し込む先</param>
    private void SetCaptionLabel(int titleId, Transform intro)
    {
        // The caption is prefixed with TextColor1Str; titleCaptionList must contain titleId.
        intro.GetComponent<UILabel>().text = this.mTitle.TextColor1Str +  this.titleCaptionList[titleId];
    }

	/// <summary>
	/// Labels the prologue button and binds it to OnTapPrologue with mTitle.TitleId; the titleId
	/// argument is not used.
	/// </summary>
	private void SetPrologue(int titleId, Transform intro)
	{
		intro.Find("Button/Label").GetComponent<UILabel>().text = Message.TutorialMessage13;
		EventDelegate e = new EventDelegate (this, "OnTapPrologue");
		e.parameters[0].value = mTitle.TitleId;
		intro.Find("Button").GetComponent<UIEventTrigger> ().onClick.Add (e);
        // Each call adds another ButtonActionManager to the button.
        intro.Find("Button").gameObject.AddComponent<ButtonActionManager>();
    }

    /// <summary>
    /// Lps the transition panel.
    /// </summary>
    /// <param name="titleId">Title identifier.</param>
    /// <param name="intro">Intro.</param>
    private void SetLPTransitionPanel(int titleId, Transform intro)
    {
        // Same wiring as SetPrologue, but the button opens the title guide web view.
        intro.Find("Button/Label").GetComponent<UILabel>().text = Message.TutorialMessage27;
        EventDelegate e = new EventDelegate(this, "OnTapTitleGuide");
        e.parameters[0].value = mTitle.TitleId;
        intro.Find("Button").GetComponent<UIEventTrigger>().onClick.Add(e);
        intro.Find("Button").gameObject.AddComponent<ButtonActionManager>();
    }

    /// <summary>
    /// 作品ガイドをタップした際の処理
    /// </summary>
    /// <param name="titleId">Title identifier.</param>
    private void OnTapTitleGuide(int titleId)
    {
        // 作品トークンページへ遷移（webview）ログインボーナス後にポップアップの場合があるので遷移前にセッションから削除
        SessionData.Delete(SessionDataKey.TUTORIAL_TITLE_TOKEN_ID);
        // The token id is deleted and then set, so the session ends up holding only the title just
        // tapped.
        SessionData.Set(SessionDataKey.TUTORIAL_TITLE_TOKEN_ID, titleId);
        WebViewPopup webViewPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup")).GetComponent<WebViewPopup>();
        // The title id is appended as the tid query value, for example tid=12.
        webViewPopup.SetUrl(string.Format("/webview/common_title.php?tf=52cGl1bGVfZ3VoZGU&tid={0}", titleId.ToString()));
    }

    /// <summary>
    /// 作品ボタンをタップした際の動作
    /// </summary>
    /// <param name="titleId">作品ID</param>
    private void OnTapTitle(int titleId)
    {
        // チュートリアルアップデートAPIを実行
        StartCoroutine(TutorialUpdateDao.Using(
            TutorialType.FirstLaunchApp, // チュートリアルタイプ：アプリ初回起動時
            true)); // 実行フラグ : ON

        // 選択した作品タイトルを渡します
        SessionData.Set(SessionDataKey.TITLE_SCENE_TITLE_ID, titleId);

        // タイトル画面へ
        // シーン遷移
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));

    }

    /// <summary>
    /// ポップアップを閉じる
    /// </summary>
    public void OnTapTitleChoice()
    {
        // Only closes this popup; no session data or events are touched.
        CommonPopupManager.ClosePopup();
    }

    /// <summary>
    /// タイトル推薦ボタンをタップした際
    /// </summary>
    public void OnTitleRecommendButton()
    {
        // タイトル推薦ボタンをタップ
        StartCoroutine(
            EventLogDao.DoEventLogAPI(
            EventLogDao.ACTION_BUTTON_TAP,
            SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(),
            "SelectStoryTutorial",
            "DiagnosisButton",
            "")
        );

        // This popup is closed before the recommendation popup is opened; the empty callback
        // passes nothing back.
        CommonPopupManager.ClosePopup();

        CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Panel/Tutorial/TitleRecommendPopup"),
            () => { }
        );
    }
}
