/*
 * Shows the daily free character popup. ShowDailyFreePopup or Redisplay starts a coroutine that
 * loads daily free data by id, then fills the information panel and the chapter buttons, fades the
 * panel in and runs the first-time help, the reveal effect and the tutorial. The information panel
 * parses the next release time and the server's current time, and Update counts down between them
 * each frame. The resulting diffTime also sets the local push delay and is handed to the exchange
 * popup. Buttons are bound to handlers by method name through EventDelegate; the handlers open
 * other popups, or store session values and load the story scene.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class DailyFreePopup : MonoBehaviour
{
    private Transform storyTab;          // ストーリー一覧表示部分のTransform
    private Transform storyGrid;         // ストーリー一覧部分のTransform

    private Transform informationPanel;  // 付加情報表示部分のTransform

    /// <summary>
    /// Root of the scrollable content. Awake looks up the information panel, countdown label, story
    /// tab, grid and button template beneath it, so those children must exist when Awake runs.
    /// </summary>
    [SerializeField]
    private Transform scrollPanel;

    [SerializeField]
    private Transform popupPanel;

    [SerializeField]
    private Transform popupBackGround;

    /// <summary>
    /// Plays the character reveal in ShowEffect. Its OnFinishAnimation callback turns closing back
    /// on, schedules the push notification and starts the tutorial check.
    /// </summary>
    [SerializeField]
    private MeetHimEffectController effectController;

    /// <summary>
    /// Template cloned for each visible chapter; SetStoryTab hides it after cloning, and the clones
    /// are activated one by one.
    /// </summary>
    private GameObject episodeButtonBase;// ストーリーボタンのベース

    private const int FLAG_ON = 1;           // フラグON
    private const int FLAG_OFF = 0;          // フラグOFF

    /// <summary>
    /// Id of the daily free entry now shown. It is set only after a load returns a non-zero
    /// CheckResult, and is used for session data, the local push id (50 + id) and the exchange
    /// popup.
    /// </summary>
    private int dailyFree;

    /// <summary>
    /// Tutorial step counter. ShowTutorial adds one when the tutorial starts, and each background
    /// tap acts on the current value and then adds one.
    /// </summary>
    private int tutorialCnt;

    private const int CHAPTER_TYPE_FREE = 1;              // ストーリーの情報：章：復刻章

    private const int CHAPTER_CLEAR_TYPE_NOT_CLEARED = 0; // ストーリーのクリア状態：未クリア
    private const int CHAPTER_CLEAR_TYPE_CLEAR = 1;       // ストーリーのクリア状態：クリア済み

    /// <summary>
    /// Ids and master records filled by SetInformationPanel. ShowEffect reads the character and
    /// title names, and the guide buttons read titleId and mCharaDto, so these need a completed
    /// load.
    /// </summary>
    private int titleId;
    private int gstoryId;
    private int charaId;
    private MTitleDto mTitleDto;
    private MGstoryDto mGstoryDto;
    private MCharaDto mCharaDto;

    private bool isRoll;

    /// <summary>
    /// Pending reload request. RedisplayAnimation stores these values, and PopupPanelFinish reloads
    /// with moveGstoryId when the panel fade ends, only if isErase was set.
    /// </summary>
    private int moveGstoryId;
    private bool isErase;

    private UILabel countDownLabel;
    /// <summary>
    /// Countdown state. Both times come from the server response, and nowTime is moved forward by
    /// frame time rather than read from the device clock; diffTime keeps the last remaining span.
    /// </summary>
    private DateTime nextOpenDailyFreeTime;
    private DateTime nowTime;
    private TimeSpan diffTime;

    /// <summary>
    /// Set when the times are parsed and cleared once the remaining time drops below zero; Update
    /// runs CountDown only while it is set.
    /// </summary>
    private bool isCountDownFlag;

    private const string SPRITE_COLOR_NAVY = "#0E143AFF"; // スプライトの色：ネイビー
    private const string SPRITE_COLOR_PINK = "#CE5296FF"; // スプライトの色：ピンク

    /// <summary>
    /// オブジェクトの初期化処理
    /// プロパティ以外なら、こちらに初期化処理を記述する。
    /// プレハブでSetActive(true)からの初期化を行う際には、Start()は呼ばれず、Awake()が呼ばれる。
    /// </summary>
    private void Awake()
    {
        // These paths must match the prefab hierarchy; if Find returns null, the following
        // GetComponent or gameObject access throws.
        informationPanel = scrollPanel.Find("InformationPanel");
        countDownLabel = informationPanel.Find("CountDownLabel").GetComponent<UILabel>();

        storyTab = scrollPanel.Find("StoryTab");
        storyGrid = storyTab.Find("StoryGrid");
        episodeButtonBase = storyTab.Find("EpisodeButtonBase").gameObject;

        // Set replaces any delegates already on onFinished, so each end of the panel fade calls
        // PopupPanelFinish once.
        EventDelegate.Set(popupPanel.gameObject.GetComponent<TweenAlpha>().onFinished, PopupPanelFinish);
    }

    /// <summary>
    /// オブジェクトの初期化処理
    /// 変数の初期化に適したメソッド
    /// </summary>
    private void Start()
    {

    }

    /// <summary>
    /// フレーム単位の操作が必要なもの
    /// </summary>
    private void Update()
    {
        if(isCountDownFlag)
        {
            CountDown();
        }
    }

    // 経過時間をカウントダウンする
    public void CountDown()
    {
        // Example: nowTime 12:00:00.000 plus a 0.016 s frame gives 12:00:00.016. Against a release
        // time of 13:02:03, the span is 1:02:02.984, shown as Hours 1, Minutes 2, Seconds 2.
        nowTime = nowTime.AddSeconds(Time.deltaTime);
        diffTime = nextOpenDailyFreeTime - nowTime;

        if (diffTime.TotalSeconds >= 0)
        {
            // Only the Hours, Minutes and Seconds components fill the Message.CountDown format, so
            // a whole-day part of the span is not shown.
            countDownLabel.text = string.Format(Message.CountDown,Mathf.Abs(diffTime.Hours),Mathf.Abs(diffTime.Minutes),Mathf.Abs(diffTime.Seconds));
        }
        else
        {
            // Stopping leaves the label at its last shown value, and diffTime stays negative until
            // the next load.
            isCountDownFlag = false;
        }
    }

    /// <summary>
    /// 演出あり
    /// </summary>
    public void ShowEffect()
    {
        // The session flag is cleared right away, so the reveal plays once each time the flag is
        // set; without it, only the tutorial check runs.
        if (SessionData.Get<bool>(SessionDataKey.DAILY_FREE_EFFECT_START_FLAG, false))
        {
            SessionData.Set<bool>(SessionDataKey.DAILY_FREE_EFFECT_START_FLAG, false);
            // エフェクト表示
            transform.Find("MeetHimEffect").gameObject.SetActive(true);

            // Both close controls stay hidden until the effect finishes, so the popup cannot be
            // closed during the animation.
            popupPanel.transform.Find("PopupElements/ClosePanel").gameObject.SetActive(false);
            transform.Find("CloseZoneButton").gameObject.SetActive(false);
            // SessionData.Get defaults to HomeScene when no scene name is stored, so that case
            // also counts as the home screen.
            if (SceneName.HomeScene == SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene))
            {
                SessionData.Set<bool>(SessionDataKey.DAILY_FREE_ICON_FLAG, false);

                HomeSceneController homeSceneController = FindObjectOfType<HomeSceneController>();
                homeSceneController.SetIconButton();
            }
            // When a FreeTabContainer exists, its layout is rebuilt after the home data reload
            // finishes; otherwise only the reload runs.
            FreeTabContainer freeTab = FindObjectOfType<FreeTabContainer>();

            if (freeTab != null)
            {
                StartCoroutine(SetHomeFreeLayout(freeTab));
            }
            else
            {
                StartCoroutine(HomeCommonDao.Using());
            }

            // The names are captured now, so the callback, which runs after the download, uses the
            // values from this load.
            string url = DailyFreeDao.DailyFreeInfo.CharaImg;
            var nameText = mCharaDto.Name;
            var storyText = mTitleDto.Name;
            StartCoroutine(CommonWebRequest.Texture(url, texture =>
            {
                // エフェクトにキャラクター情報を設定
                this.effectController.SetData(texture, nameText, storyText);
                this.effectController.OnFinishAnimation = () =>
                {
                    Debug.Log("結果画面表示");
                    // 結果画面表示
                    popupPanel.transform.Find("PopupElements/ClosePanel").gameObject.SetActive(true);
                    transform.Find("CloseZoneButton").gameObject.SetActive(true);

                    // Marks this daily free entry as no longer first-time in HomeDao.IsFirstFrag.
                    HomeDao.IsFirstFrag[dailyFree] = false;

                    PushFlag kind = PushFlag.Information;

                    // The push id is 50 plus the daily free id, e.g. 53 for id 3. Cancelling first
                    // keeps one pending notice per entry. A new notice is reserved only if
                    // information pushes are on, timed by the whole remaining seconds in diffTime.
                    LocalPushHelper.CancelLocalPush(50 + dailyFree);

                    if (UserDao.pushFlag((int)kind))
                    {
                        LocalPushHelper.ReserveLocalPush(Message.LocalPushDailyFree, (int)diffTime.TotalSeconds, 50 + dailyFree);
                    }
                    ShowTutorial();
                };
            }));
        }
        else
        {
            ShowTutorial();
        }
    }

    // ホーム画面上部にデイリーフリーの項目追加
    private IEnumerator SetHomeFreeLayout(FreeTabContainer homeFreeTab)
    {
        yield return StartCoroutine(HomeCommonDao.Using());
        homeFreeTab.RemakeHomeFreeLayout();
    }

    /// <summary>
    /// チュートリアル
    /// </summary>
    public void ShowTutorial()
    {
        // Decides whether the first-time tutorial shows. TutorialUpdateDao is called for it only
        // when the last tutorial step is tapped.
        bool firstTime = UserDao.GetDtoTutorialDisplay(TutorialType.DailyFreePopupFirstTime, 0);
        GameObject tutorialPanel = transform.Find("TutorialPanel").gameObject;

        tutorialPanel.transform.Find("Background").GetComponent<UIButton>().tweenTarget = null;


        if (firstTime)
        {
            // First step: mask 1 and message 1 are shown and messages 2 to 4 are hidden. All four
            // texts are set now, so later steps only toggle visibility.
            tutorialPanel.SetActive(true);
            tutorialPanel.transform.Find("Background").gameObject.SetActive(true);
            tutorialPanel.transform.Find("TutorialMask1").gameObject.SetActive(true);
            tutorialPanel.transform.Find("MessageLabel1").gameObject.SetActive(true);

            tutorialPanel.transform.Find("MessageLabel2").gameObject.SetActive(false);
            tutorialPanel.transform.Find("MessageLabel3").gameObject.SetActive(false);
            tutorialPanel.transform.Find("MessageLabel4").gameObject.SetActive(false);

            tutorialPanel.transform.Find("MessageLabel1/Label").GetComponent<UILabel>().text = Message.DailyFreeTutorialMessage1;
            tutorialPanel.transform.Find("MessageLabel2/Label").GetComponent<UILabel>().text = Message.DailyFreeTutorialMessage2;
            tutorialPanel.transform.Find("MessageLabel3/Label").GetComponent<UILabel>().text = Message.DailyFreeTutorialMessage3;
            tutorialPanel.transform.Find("MessageLabel4/Label").GetComponent<UILabel>().text = Message.DailyFreeTutorialMessage4;

            // The close button stays hidden until the tutorial ends in OntapTutorialBackground;
            // the increment makes the first tap run step 2.
            transform.Find("CloseZoneButton").gameObject.SetActive(false);
            tutorialCnt++;
        }
        else
        {
            tutorialPanel.SetActive(false);
            transform.Find("CloseZoneButton").gameObject.SetActive(true);
        }

    }

    /// <summary>
    /// デイリーフリーIDから情報を取得して、ポップアップの内容を書き換える
    /// ロールアニメ用
    /// </summary>
    /// <param name="dailyFreeId">デイリーフリーID</param>
    public void ShowDailyFreePopup(int dailyFreeId)
    {
        isRoll = false;
        StartCoroutine(ShowStoryPopupTask(dailyFreeId));
    }

    IEnumerator ShowStoryPopupTask(int dailyFreeId)
    {
        // Both panels stay hidden during the request, so content from an earlier load is not
        // shown.
        transform.Find("PopupPanel").gameObject.SetActive(false);
        transform.Find("PopupBackGround").gameObject.SetActive(false);

        Dictionary<string, object> parameters = new Dictionary<string, object>();

        parameters.Add("m_daily_free_id", dailyFreeId);
        yield return StartCoroutine(DailyFreeDao.Using(parameters));

        // A CheckResult of 0 shows the all-characters message and exits with the panels still
        // hidden, leaving dailyFree and the session id unchanged.
        if (DailyFreeDao.CheckResult == 0)
        {
            // 全員揃えた場合
            CommonPopupManager.ShowSmallPopupMessage(Message.AllCharaClearMessage, () =>
            {
                CommonPopupManager.ClosePopup();
            },20);
            yield break;
        }

        transform.Find("PopupPanel").gameObject.SetActive(true);
        transform.Find("PopupBackGround").gameObject.SetActive(true);

        // dailyFree changes only after a successful check.
        dailyFree = dailyFreeId;

        SessionData.Set<int>(SessionDataKey.DAILY_FREE_ID, dailyFree);

        // 情報欄
        SetInformationPanel();

        // ストーリータブ
        SetStoryTab();

        // Runs after the panel contents are set. It fades the panel and background in from alpha 0
        // to 1; with erase false, PopupPanelFinish does nothing when the fade ends.
        RedisplayAnimation(false);

        // http版ヘルプ
        if (UserDao.GetDtoTutorialDisplay(TutorialType.DailyFreePopupFirstTime, 0))
        {
            // On the first visit, the web help popup opens with ShowEffect as its callback, so the
            // effect and tutorial follow it; otherwise ShowEffect runs at once.
            GameObject webViewPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"),() =>
            {
                ShowEffect();
            });
            webViewPopup.GetComponent<WebViewPopup>().SetUrl("/webview/help_info.php?tf=70ZHFpbGleZmJlZV9oZXxw");
        }
        else
        {
            // ユニティのヘルプ
            ShowEffect();
        }

        // Logs the popup view with the current scene name from the session.
        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_POPUP_VIEW, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "DailyFreePopup"));
    }

    private void SetInformationPanel()
    {
        // Reads the DailyFreeDao data loaded by ShowStoryPopupTask, then looks up master records
        // by the ids it returned.
        titleId = DailyFreeDao.GStoryinfo.TitleId;
        gstoryId = DailyFreeDao.GStoryinfo.GstoryId;
        charaId = DailyFreeDao.DailyFreeInfo.CharaId;

        mTitleDto = MasterDao.MTitleDao.GetDto(titleId); // タイトル情報を取得
        mGstoryDto = MasterDao.MGstoryDao.GetDto(gstoryId);　// ストーリー情報を取得
        mCharaDto = MasterDao.MCharaDao.GetDto(charaId);　// キャラ情報を取得

        informationPanel.Find("CharaLabel").GetComponent<UILabel>().text = mCharaDto.Name;  // キャラ名を表示
        informationPanel.Find("StoryLabel").GetComponent<UILabel>().text = DailyFreeDao.GStoryinfo.GstoryName; // ストーリー名を表示
        informationPanel.Find("CaptionLabel").GetComponent<UILabel>().text = DailyFreeDao.GStoryinfo.Caption; // 引用を表示

        informationPanel.Find("CharaCaptionLabel").GetComponent<UILabel>().text = DailyFreeDao.DailyFreeInfo.CharaDetail; // キャラ紹介

        informationPanel.Find("CharaComment/Label").GetComponent<UILabel>().text = DailyFreeDao.DailyFreeInfo.CharaComment; // 吹き出しコメント

        string strNextOpenDailyFreeTime = DailyFreeDao.DailyFreeInfo.NextReleaseTime;
        string strNowTime = DailyFreeDao.DailyFreeInfo.NowTime;

        // Invariant culture keeps parsing independent of the device locale. A string that fails to
        // parse throws FormatException here, before the countdown flag is set.
        nextOpenDailyFreeTime = DateTime.Parse(strNextOpenDailyFreeTime, CultureInfo.InvariantCulture);
        nowTime = DateTime.Parse(strNowTime, CultureInfo.InvariantCulture);
        isCountDownFlag = true;

        // キャラ画像を取得して表示
        StartCoroutine(CommonWebRequest.Texture(DailyFreeDao.DailyFreeInfo.CharaImg, texture =>
        {
            // The three downloads run in parallel, and each sets its texture whenever it
            // completes, in any order.
            informationPanel.Find("CharaTexture").GetComponent<UITexture>().mainTexture = texture;
        }));

        // ロゴ画像を取得して表示
        StartCoroutine(CommonWebRequest.Texture(mTitleDto.ImgUrl, texture =>
        {
            informationPanel.Find("LogoTexture").GetComponent<UITexture>().mainTexture = texture;
        }));

        // サムネイルを取得して表示
        StartCoroutine(CommonWebRequest.Texture(mGstoryDto.ImgUrl, texture =>
        {
            informationPanel.Find("ThumbnailTexture").GetComponent<UITexture>().mainTexture = texture;
        }));

        // ボタン0
        Transform button0Transform = informationPanel.Find("Button0");
        // EventDelegate binds by method name, so renaming OnTapNextCharaGacha, OnTapTitleGuide,
        // OnTapCharaGuide or OnTapStoryDetail breaks these buttons without a compile error.
        EventDelegate button0Callback = new EventDelegate(this, "OnTapNextCharaGacha");
        // Clearing before adding matters because this runs on every load; without it, each reload
        // would add another handler and one tap would fire several.
        button0Transform.GetComponent<UIEventTrigger>().onClick.Clear();
        button0Transform.GetComponent<UIEventTrigger>().onClick.Add(button0Callback);

        // ボタン1
        var mv1 = informationPanel.Find("Button1");
        var ev1 = mv1.GetComponent<UIEventTrigger>();
        ev1.onClick.Clear();
        // Triggers are re-enabled and buttons activated on each load, so their state here does not
        // depend on earlier loads.
        ev1.enabled = true;
        mv1.Find("Label").GetComponent<UILabel>().text = Message.TitleGuide;
        EventDelegate eventDelegate1 = new EventDelegate(this, "OnTapTitleGuide");
        mv1.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate1);

        // ボタン2
        var mv2 = informationPanel.Find("Button2");
        var ev2 = mv2.GetComponent<UIEventTrigger>();
        ev2.onClick.Clear();
        ev2.enabled = true;
        mv2.Find("Label").GetComponent<UILabel>().text = Message.CharaGuide;
        EventDelegate eventDelegate2 = new EventDelegate(this, "OnTapCharaGuide");
        mv2.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate2);

        // 記念ストーリーを読むボタン
        var mv3 = informationPanel.Find("Button3");
        var ev3 = mv3.GetComponent<UIEventTrigger>();
        ev3.onClick.Clear();
        ev3.enabled = true;
        mv3.Find("Label").GetComponent<UILabel>().text = Message.ReadStory;
        EventDelegate eventDelegate3 = new EventDelegate(this, "OnTapStoryDetail");
        mv3.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate3);

        // ボタンを表示
        mv1.gameObject.SetActive(true);
        mv2.gameObject.SetActive(true);
        mv3.gameObject.SetActive(true);
    }
    public void OnTapNextCharaGacha()
    {
        // Closes this popup before opening the exchange confirmation. It passes the current id and
        // the remaining time from the last CountDown.
        CommonPopupManager.ClosePopup();

        GameObject dailyFreeExchangeComfirmPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/DaiiyFreeExchangeComfirmPopup"));

        dailyFreeExchangeComfirmPopup.GetComponent<DailyFreeExchangeComfirmPopup>().ShowPopupDailyFreeExchange(dailyFree, diffTime);
    }

    private void OnTapTitleGuide()
    {
        GameObject webViewPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"));
        // The title id fills the tid query parameter.
        webViewPopup.GetComponent<WebViewPopup>().SetUrl(string.Format("/webview/common_title.php?tf=52cGl1bGVfZ3VoZGU&tid={0}", titleId.ToString()));
    }

    private void OnTapCharaGuide()
    {
        // The guide opens only when the first introduction image URL is non-empty; both URLs are
        // passed to the popup.
        if (mCharaDto.IntroductionImgUrl1.Length > 0)
        {
            GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CharaIntroductionPopup"));
            popup.GetComponent<CharaIntroductionPopup>().SetUrl(mCharaDto.IntroductionImgUrl1, mCharaDto.IntroductionImgUrl2);
        }
    }

    private void OnTapStoryDetail()
    {
        // The route is stored in the session before the detail popup opens.
        SessionData.Set<string>(SessionDataKey.EVENT_LOG_STORY_DETAL_ROUTE, EventLogDao.ROUTE_DAILY_FREE_POPUP);
        GameObject storyDetailPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"));

        storyDetailPopup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(DailyFreeDao.DailyFreeInfo.MainPartGstoryId);
    }

    /// <summary>
    /// ストーリータブの表示処理
    /// </summary>
    private void SetStoryTab()
    {

        // ストーリー一覧を初期化して更新対象となる行数を計算する
        NGUITools.DestroyChildren(storyGrid);

        // The tab position is reset on each load.
        SetLocalPosition(storyTab, 0.0f, -587.0f);

        // 更新した行数をチェック
        int dispRowCount = DailyFreeDao.ChapterInfoList.Count; // ステージにある総チャプター数を更新行数とする

        // チャプター(GRID)を作成する
        foreach (DailyFreeChapterInfoDto chapterDto in DailyFreeDao.ChapterInfoList)
        {
            // CreateEpisodeButton skips chapters whose DisplayFlag is off, so the grid can hold
            // fewer buttons than ChapterInfoList has entries.
            CreateEpisodeButton(chapterDto);
        }

        episodeButtonBase.SetActive(false);

        UIGrid grid = storyGrid.GetComponent<UIGrid>();

        // Reposition lays out the clones before the rows are counted.
        grid.Reposition();

        int m_height = grid.GetChildList().Count;

        // Rows are the ceiling of buttons divided by maxPerLine. Example: 5 buttons with
        // maxPerLine 2 give 3 rows; with cellHeight 80, the background becomes 10 + 240 = 250.
        double height = Math.Ceiling((double)m_height / grid.maxPerLine);

        // タブの背景
        UISprite bgSprite = storyTab.Find("TabBackground").GetComponent<UISprite>();
        // This 71 is overwritten below by the computed height.
        bgSprite.height = 71;

        int defHeight = 10;

        SetLocalPosition(storyGrid, -150.0f, -33);

        int cellHeight = (int)(grid.cellHeight * height);

        bgSprite.height = defHeight + cellHeight;

        // The tab is hidden only when the chapter list is empty. A list whose chapters are all
        // hidden still shows an empty tab with a background height of 10.
        if (dispRowCount == 0 )
        {
            storyTab.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// ボタンを作成する
    /// </summary>
    /// <param name="chapterInfo">チャプター情報</param>
    private void CreateEpisodeButton(DailyFreeChapterInfoDto chapterInfo) {
        // 表示フラグが0の場合はボタンを生成しない
        if (chapterInfo.DisplayFlag == FLAG_OFF) { return; }

        // エピソードボタンを生成する
        GameObject episodeButton = UnityEngine.Object.Instantiate(episodeButtonBase, storyTab);
        // The clone is created under storyTab and then moved into the grid so the UIGrid lays it
        // out.
        Transform episodeButtonClone = episodeButton.transform;
        episodeButtonClone.parent = storyGrid;

        UISprite buttonSprite = episodeButtonClone.GetComponent<UISprite>();
        UISprite buttonBg = episodeButtonClone.Find("Background").GetComponent<UISprite>();
        UILabel textLabel = episodeButtonClone.Find("Label").GetComponent<UILabel>();
        UISprite clearSprite = episodeButtonClone.Find("IconTexture").GetComponent<UISprite>();
        UISprite continueSprite = episodeButtonClone.Find("ContinueTexture").GetComponent<UISprite>();
        UISprite continueBgSprite = episodeButtonClone.Find("ContinueTexture/Backgrounf").GetComponent<UISprite>();

        // オブジェクトのネームを付ける
        episodeButton.name = int.Parse(chapterInfo.SortNo).ToString("00");
        // The name set above pads SortNo to two digits ("3" becomes "03"), so name order matches
        // sort order up to 99; int.Parse throws if SortNo is not numeric. Scale is reset because
        // reparenting keeps world scale.
        episodeButtonClone.localScale = new Vector3(1, 1, 1);
        episodeButton.SetActive(true);
        // 背景を生成
        buttonSprite.color = GetColor(SPRITE_COLOR_NAVY);
        buttonBg.color = Color.white;
        textLabel.color = GetColor(SPRITE_COLOR_NAVY);

        // クリア情報を表示
        if (chapterInfo.ChapterClearType == CHAPTER_CLEAR_TYPE_NOT_CLEARED)
        {
            // The clear icon shows for any ChapterClearType other than not-cleared.
            episodeButtonClone.Find("IconTexture").gameObject.SetActive(false);
        }
        else
        {
            episodeButtonClone.Find("IconTexture").gameObject.SetActive(true);
            clearSprite.color = GetColor(SPRITE_COLOR_NAVY);
        }

        // When IsContinueFlag is set, the continue badge is drawn pink on white.
        if (chapterInfo.IsContinueFlag == true)
        {
            episodeButtonClone.Find("ContinueTexture").gameObject.SetActive(true);
            continueSprite.color = GetColor(SPRITE_COLOR_PINK);
            continueBgSprite.color = Color.white;
        }
        else
        {
            episodeButtonClone.Find("ContinueTexture").gameObject.SetActive(false);
        }

        // ボタンにクリック時イベントを設定
        EventDelegate eventDelegate = new EventDelegate(this, "StartStory");
        // StartStory is bound by name and receives ScenarioId as its first parameter when the
        // button is clicked.
        eventDelegate.parameters[0].value = chapterInfo.ScenarioId;
        episodeButton.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);

        // テキストを設定
        string openDate = "";

        if (openDate == "")
        {
            textLabel.text = chapterInfo.ChapterName;
        }
        else
        {
            textLabel.text = chapterInfo.ChapterName + "\n" + "(" + openDate + ")";
        }
    }
    public void PopupPanelFinish()
    {
        // Runs each time the panel fade ends. Only a fade-out requested with erase triggers a
        // reload, and the flag is cleared first, so the reload's own fade-in does not reload
        // again.
        if (isErase)
        {
            isErase = false;
            Redisplay(moveGstoryId);
        }
    }
    private void RedisplayAnimation(bool erase, int gstoryId = 0)
    {
        // Both tweens fade over 0.35 s after a 0.05 s delay, and ResetToBeginning restarts each
        // from its new from value. Only the panel's tween reports to PopupPanelFinish.
        isErase = erase;
        moveGstoryId = gstoryId;
        popupPanel.gameObject.GetComponent<TweenAlpha>().enabled = true;
        popupPanel.gameObject.GetComponent<TweenAlpha>().from = isErase ? 1 : 0;
        popupPanel.gameObject.GetComponent<TweenAlpha>().to = isErase ? 0 : 1;
        popupPanel.gameObject.GetComponent<TweenAlpha>().duration = 0.35f;
        popupPanel.gameObject.GetComponent<TweenAlpha>().delay = 0.05f;
        popupPanel.gameObject.GetComponent<TweenAlpha>().ResetToBeginning();

        popupBackGround.gameObject.GetComponent<TweenAlpha>().enabled = true;
        popupBackGround.gameObject.GetComponent<TweenAlpha>().from = isErase ? 1 : 0;
        popupBackGround.gameObject.GetComponent<TweenAlpha>().to = isErase ? 0 : 1;
        popupBackGround.gameObject.GetComponent<TweenAlpha>().duration = 0.35f;
        popupBackGround.gameObject.GetComponent<TweenAlpha>().delay = 0.05f;
        popupBackGround.gameObject.GetComponent<TweenAlpha>().ResetToBeginning();
    }

    /// <summary>
    /// ストーリーを開始する
    /// </summary>
    /// <param name="scenarioId"></param>
    private void StartStory(int scenarioId)
    {
        // Session values are written before the scene load begins, so they are in place for the
        // story scene.
        CommonPopupManager.ClosePopup();

        SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, scenarioId);
        SessionData.Set<int>(SessionDataKey.DAILY_FREE_POPUP_FLAG, 1);
        SessionData.Set<int>(SessionDataKey.DAILY_FREE_ID, dailyFree);
        // The play mode comes from the story info of the current load.
        SessionData.Set<ScriptEngine.PlaySetting.E_PlayMode>(SessionDataKey.PLAY_MODE, DailyFreeDao.GStoryinfo.PlayMode);

        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }

    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();

        // The stored daily free id is reset to 0 on close.
        SessionData.Set<int>(SessionDataKey.DAILY_FREE_ID, 0);

        ChallengePopup popup = FindObjectOfType<ChallengePopup>();
        // If a ChallengePopup is open, it is closed and a new instance is opened from its prefab.
        if(popup != null)
        {
            popup.OnCloseButton();
            GameObject challengePopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ChallengePopup"));
        }
    }

    public void OntapTutorialBackground()
    {
        GameObject tutorialPanel = transform.Find("TutorialPanel").gameObject;

        UIGrid grid = storyGrid.GetComponent<UIGrid>();

        // Each case hides the current mask and label, shows the next ones and restarts that
        // label's TutorialTween after Reposition. The counter is then incremented; for example, 1
        // becomes 2, so the next tap runs case 2.
        switch (tutorialCnt)
        {
            case 1:
                tutorialPanel.transform.Find("TutorialMask1").gameObject.SetActive(false);
                tutorialPanel.transform.Find("TutorialMask2").gameObject.SetActive(true);
                tutorialPanel.transform.Find("MessageLabel1").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel2").gameObject.SetActive(true);
                TutorialTween tweenLabel2 = tutorialPanel.transform.Find("MessageLabel2").GetComponent<TutorialTween>();
                tweenLabel2.Reposition();
                tweenLabel2.enabled = true;
            break;
            case 2:
                tutorialPanel.transform.Find("TutorialMask2").gameObject.SetActive(false);
                tutorialPanel.transform.Find("TutorialMask3").gameObject.SetActive(true);
                tutorialPanel.transform.Find("MessageLabel2").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel3").gameObject.SetActive(true);
                TutorialTween tweenLabel3 = tutorialPanel.transform.Find("MessageLabel3").GetComponent<TutorialTween>();
                tweenLabel3.Reposition();
                tweenLabel3.enabled = true;
            break;
            case 3:
                tutorialPanel.transform.Find("TutorialMask3").gameObject.SetActive(false);
                tutorialPanel.transform.Find("TutorialMask4").gameObject.SetActive(true);
                tutorialPanel.transform.Find("MessageLabel3").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel4").gameObject.SetActive(true);
                TutorialTween tweenLabel4 = tutorialPanel.transform.Find("MessageLabel4").GetComponent<TutorialTween>();
                tweenLabel4.Reposition();
                tweenLabel4.enabled = true;
            break;

            // Any other value closes the tutorial, restores the close button and sends completion
            // through TutorialUpdateDao.
            default:
                tutorialPanel.SetActive(false);
                transform.Find("CloseZoneButton").gameObject.SetActive(true);
                StartCoroutine(TutorialUpdateDao.Using(TutorialType.DailyFreePopupFirstTime, true));
            break;
        }

        tutorialCnt++;
    }

    /// <summary>
    /// Works like ShowDailyFreePopup; the argument is sent as m_daily_free_id.
    /// </summary>
    public void Redisplay(int gstoryId)
    {
        isRoll = false;
        StartCoroutine(ShowStoryPopupTask(gstoryId));
    }

    #region private関数

    /// <summary>
    /// 色コードを色情報に変換して返却する
    /// </summary>
    /// <param name="colorCode"></param>
    /// <returns></returns>
    private Color GetColor(string colorCode)
    {
        Color color;
        // The return value is ignored. The constants are eight-digit #RRGGBBAA codes with alpha
        // FF, so they parse to opaque colors.
        ColorUtility.TryParseHtmlString(colorCode, out color);
        return color;
    }

    // ローカルポジションを設定
    private void SetLocalPosition(Transform t, float x, float y)
    {
        // Keeps z and replaces only x and y in local space.
        Vector3 position = t.localPosition;
        position.x = x;
        position.y = y;
        t.localPosition = position;
    }

    // ポジションを設定
    private void SetPosition(Transform t, float x, float y)
    {
        // World-space counterpart of SetLocalPosition, also keeping z.
        Vector3 position = t.position;
        position.x = x;
        position.y = y;
        t.position = position;
    }

    // スプライトのゲージを切り取る
    private void SetFillAmount(UISprite sprite, float score, int review)
    {
        // Example with review 4: score 4.5 gives 1, 3.4 gives 0.4 (its fractional part), 3.0 gives
        // 0 and 2.7 gives 0.
        float fill = 0;

        if (score >= review)
        {
            fill = 1;
        }
        else if (score >= (review - 1) & score <= review)
        {
            fill = score % 1;
        }
        else if (score <= review)
        {
            fill = 0;
        }

        sprite.fillAmount = fill;
    }

    private void rollControl()
    {
        if (isRoll) { return; }

    }


    #endregion
}
