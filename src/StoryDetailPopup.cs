/*
 * Builds and drives a popup that shows one story's details: an information panel with action
 * buttons, an episode grid, an album grid, a review list, best-story ranking, favorites and
 * tutorials. ShowStoryPopupTask does the loading: it fetches the detail data through
 * StoryDetailDao (plus ticket lists and translations when needed) and then fills the panels in a
 * fixed order. SetInformationPanel must run first, because it loads mTitleDto and decides whether
 * the prologue panel is shown, and the later tab builders read both. Buttons are wired at runtime
 * with EventDelegate handlers named by method string, so those handler methods must keep their
 * names and parameter order. Moving to another story, or refreshing after a purchase, runs a
 * fade-out. The tween's finish callback then calls Redisplay, which reruns ShowStoryPopupTask and
 * fades the popup back in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Attached to the popup prefab. Most state is rebuilt on each ShowStoryPopupTask pass, but
/// changeFavoriteDic, the tutorial tap counters and the bundle-purchase fields set in Awake last
/// for the life of the instance.
/// </summary>
public class StoryDetailPopup : MonoBehaviour
{
    /// <summary>
    /// レビューリストの表示位置
    /// </summary>
    private readonly Vector3 REVIEW_LIST_POSITION = new Vector3(0, -44, 0);

    /// <summary>
    /// 変更したお気に入りのデータ
    /// </summary>
    private Dictionary<int, int> changeFavoriteDic = new Dictionary<int, int>();

    /// <summary>
    /// The tab, grid and panel transforms below are resolved by name from scrollPanel in Awake, so
    /// renaming a child in the prefab breaks these lookups.
    /// </summary>
    private Transform storyTab;   // あらすじタブのパーツ群
    private Transform albumTab;   //えっちタブのパーツ群
    private Transform reviewTab;   // レビュータブのパーツ群
    private Transform storyGrid;   // エピソードボタンのグリッド
    private Transform albumGrid;   // サムネイルボタンのグリッド
    private Transform reviewTable; // レビューテーブル
    private Transform informationPanel; // ストーリー情報部
    /// <summary>
    /// Inspector-assigned root of the scrollable content; Awake finds every other tab and template
    /// under it, so it must be set before Awake runs.
    /// </summary>
    [SerializeField]
    private Transform scrollPanel; // スクロールしうる全体
    [SerializeField]
    private Transform popupPanel; // ポップアップ全体
    /// <summary>
    /// Faded together with popupPanel in RedisplayAnimation so the backdrop and content appear and
    /// disappear as one.
    /// </summary>
    [SerializeField]
    private Transform popupBackGround; // ポップアップ背景
    
    /// <summary>
    /// Inactive template objects that get cloned with Instantiate for each episode, album item,
    /// filler cell, end-set panel and review; each builder hides its template again after cloning.
    /// </summary>
    private GameObject episodeButtonBase; // エピソードボタンの元
    private GameObject albumButtonBase;   // サムネイルボタンの元
    private GameObject balanceObjectBase; // 見た目の調整用オブジェクトの元
    private GameObject endSetPanelBase;   // 全話読むボタン全体の元
    private GameObject reviewBase;        // レビューボタン全体の元
    private GameObject SNSBase;           // シェアボタン全体の元
    
    /// <summary>
    /// ベストストーリーボタン
    /// </summary>
    private Transform buttonBestStory;
    /// <summary>
    /// ベストストーリーのフレーム
    /// </summary>
    private Transform bestStoryPanel;

    /// <summary>
    /// お気に入りON
    /// </summary>
    private const int FAVORITE_ON = 1;
    /// <summary>
    /// お気に入りOFF
    /// </summary>
    private const int FAVORITE_OFF = 0;
    /// <summary>
    /// ON
    /// </summary>
    private const int FLAG_ON = 1;
    /// <summary>
    /// OFF
    /// </summary>
    private const int FLAG_OFF = 0;
    // 定数
    // ベストストーリーアイコン名
    private const string BEST_RANK_ICON_NAME = "rank_icon_0";

    // インフォメーションパネルボタンのY座標初期値
    private const float BUTTON1_DEFAULT_Y = 100.3f;
    /// <summary>
    /// Default Y positions written back to the information panel buttons at the start of every
    /// SetInformationPanel call, so offsets added later in that method (for example +7 on button2)
    /// do not pile up across redisplays: button2 returns to 47.1 and can become 54.1, never 61.1.
    /// </summary>
    private const float BUTTON2_DEFAULT_Y = 47.1f;
    private const float BUTTON3_DEFAULT_Y = -5.4f;
    private const float BUTTON5_DEFAULT_Y = -5.4f;

    // インフォメーションパネルボタンのY座標恋の選択肢限定表示時
    private const float BUTTON1_LOVECHOICE_DISPLAY_Y = 8.5f;
    private const float BUTTON2_LOVECHOICE_DISPLAY_Y = 7f;
    /// <summary>
    /// Added to the current Y rather than assigned, and only in the play-limit case with a pending
    /// release: button3 goes from -5.4 to -8.4.
    /// </summary>
    private const float BUTTON3_LOVECHOICE_DISPLAY_Y = -3f;
    private const float BUTTON5_LOVECHOICE_DISPLAY_Y = -3f;

    /// <summary>
    /// Story currently shown; set once the detail fetch completes and used by favorites, exchange
    /// popups, logging and Redisplay callbacks.
    /// </summary>
    private int gstory;    // ストーリーのID
    private int favorite;  // お気に入りのON,OFF
    /// <summary>
    /// Counts taps on the first-time tutorial background: 0 means the first message is up, and any
    /// later tap closes the tutorial.
    /// </summary>
    private int tutorialCnt;
    /// <summary>
    /// Same tap counter for the play-limit tutorial; the tutorial is recorded as seen only on the
    /// second tap.
    /// </summary>
    private int playLimitTutorialCnt;

    /// ここからapiから取ってきたやつ
    private const int CHAPTER_TYPE_FREE = 1; // 無料フラグ

    private const int CHAPTER_CLEAR_TYPE_NOT_CLEARED = 0; // クリアタイプ = 未読
    private const int CHAPTER_CLEAR_TYPE_CLEAR = 1; // クリアタイプ = クリア
    private const int CHAPTER_CLEAR_TYPE_ALBUM_CLEAR = 2; // アルバムクリアタイプ
    /// <summary>
    /// Title of the current story, taken from the detail response; used for the title scene jump
    /// and the movie player.
    /// </summary>
    private int titleId;
    /// <summary>
    /// Reset in SetStoryTab before episode buttons are built; the first qualifying episode sets it
    /// so that only that episode's scenario is also bound to Button1.
    /// </summary>
    private bool hasSetFreeChapter;

    // アルバムタイプ
    private const int ALBUM_TYPE_STILL = 1; // 静止画
    private const int ALBUM_TYPE_MOVIE = 2; // ムービー
    private const int ALBUM_TYPE_VOICE = 3; // ボイス
    private const int ALBUM_TYPE_LIVE2D = 4; // Live2D
    // リワードリリースタイプ
    private const int CHAPTER_RELEASE_TYPE_NO                   = 0; // リリース不可（※看板のみ無料フラグON && 購入対象読了なし）
    private const int CHAPTER_RELEASE_TYPE_FREE                 = 1; // 無料（※看板無料フラグON or 看板が敷かれていない or 看板配下の収録話が1話目）
    private const int CHAPTER_RELEASE_TYPE_EXCHANGE             = 2; // 交換（※リワードポイント）
    private const int CHAPTER_RELEASE_TYPE_ALREADY_EXCHANGE     = 3; // 交換済み（※購入対象扱い）
    private const int CHAPTER_RELEASE_TYPE_REWARD               = 4; // リワードで獲得済み（※リワード獲得済みで完結１歩手前まで読んでいない場合は完結していない看板のストーリー内はこちら）
    public const int CHAPTER_RELEASE_TYPE_REWARD_CHAPTER        = 5; // リワードで獲得済み（※リワード獲得済みで完結１歩手前まで読んだ看板のストーリー内はこちら）

    /// ここまでapiから取ってきたやつ

    // ベストストーリーのランク
    private int bestStoryRank;
    /// <summary>
    /// Rank 0 means no best-story rank; ranks 1 to 3 pick the panel entry and the icon suffix.
    /// </summary>
    private const int BEST_RANK_UNSELECTED = 0; // 未設定
    private const int BEST_RANK_1 = 1;
    private const int BEST_RANK_2 = 2;
    private const int BEST_RANK_3 = 3;

    // 解放日時の初期値
    private const string DEFAULT_DATE = "0000-00-00 00:00:00";

    /// <summary>
    /// Title master data for the shown story; nearly every colour below comes from it, so it must
    /// be loaded in SetInformationPanel before the tab builders run.
    /// </summary>
    private MTitleDto mTitleDto;   // タイトル情報
    private bool isBookshelf;      // 本棚フラグ
    private bool isCampaign;       // キャンペーンフラグ
    /// <summary>
    /// Blocks repeated prologue, previous and next taps while a fade-out is in progress; Redisplay
    /// clears it.
    /// </summary>
    private bool isRoll;           // 艦砲射撃ロールインターバルフラグ
    /// <summary>
    /// Story to load when the fade-out finishes; read by PopupPanelFinish.
    /// </summary>
    private int moveGstoryId;      // 再表示するストーリーのID
    /// <summary>
    /// True while the popup fades out for a restart; PopupPanelFinish consumes it so that the
    /// fade-in at the end of the reload does not trigger another reload.
    /// </summary>
    private bool isErase;          // リスタートのフラグ
    /// <summary>
    /// Set in Awake from session data left by a bundle purchase; when true, exchange taps check the
    /// story's bundles against bundleProductName and show a reminder.
    /// </summary>
    private bool purchaseBundleFlag;   // 看板購入後フラグ
    private string bundleProductName;  // 購入した看板の商品名
    private string nowBundleType;      // 購入した看板の種類

    /// <summary>
    /// Resolves child transforms and templates, hooks the fade tween's finish event, and consumes
    /// any pending bundle-purchase info.
    /// </summary>
    private void Awake()
    {
        // These Find calls depend on the prefab hierarchy names; a missing child gives a null here
        // and an exception on first use.
        informationPanel = scrollPanel.Find("InformationPanel");
        storyTab = scrollPanel.Find("StoryTab");
        albumTab = scrollPanel.Find("AlbumTab");
        reviewTab = scrollPanel.Find("ReviewTab");
        storyGrid = storyTab.Find("StoryGrid");
        albumGrid = albumTab.Find("ThumbnailGrid");
        reviewTable = reviewTab.Find("ReviewTable");
        episodeButtonBase = storyTab.Find("EpisodeButtonBase").gameObject;
        albumButtonBase = albumTab.Find("ThumbnailButtonBase").gameObject;
        balanceObjectBase = storyTab.Find("BalanceObjectBase").gameObject;
        endSetPanelBase = storyTab.Find("EndSetPanel").gameObject;
        reviewBase = reviewTab.Find("ReviewBase").gameObject;
        SNSBase = scrollPanel.Find("SNSPanel").gameObject;
        // The same PopupPanelFinish handler runs after every popupPanel fade, both in and out; it
        // acts only when isErase is set.
        EventDelegate.Set(popupPanel.gameObject.GetComponent<TweenAlpha>().onFinished, PopupPanelFinish);

        // 看板購入後の情報
        if (SessionData.Get<List<string>>(SessionDataKey.BUNDLE_PRODUCT_NANE) != null)
        {
            // The stored list holds the bundle type at index 0 and the product name at index 1,
            // and must have at least two entries.
            List<string> bundleData = SessionData.Get<List<string>>(SessionDataKey.BUNDLE_PRODUCT_NANE);
            purchaseBundleFlag = true;
            nowBundleType = bundleData[0];
            bundleProductName = bundleData[1];
            // Deleted right after reading, so only the first popup created after the purchase gets
            // the bundle reminder data.
            SessionData.Delete(SessionDataKey.BUNDLE_PRODUCT_NANE);
        }
    }

    /// <summary>
    /// Chooses one of three tutorials: the normal one when the story has no play limit, the
    /// first-time play-limit one when no next release is scheduled, and otherwise the post-limit
    /// one.
    /// </summary>
    public void ShowTutorial()
    {
        // プレイ制限時
        if (StoryDetailDao.PlayLimitInfo == null)
        {
            // 初回のみ
            ShowTutorialStoryDetail();
            return;
        }
        // DEFAULT_DATE or a next chapter id of 0 both mean no pending timed release; the same test
        // recurs throughout the file.
        if (StoryDetailDao.PlayLimitInfo.NextReleaseTime == DEFAULT_DATE || StoryDetailDao.PlayLimitInfo.NextChapterId == 0)
        {
            // 初回のみ(プレイ制限)
            ShowTutorialPlayLimit();
            return;
        }
        // 制限後(プレイ制限)
        ShowTutorialPlayLimitAfter();
    }

    private void ShowTutorialStoryDetail()
    {
        // 初回
        var isTutorial = UserDao.GetDtoTutorialDisplay(TutorialType.StoryDetailPopupFirstTime, 0);
        var tutorialObj = transform.Find("TutorialPanel").gameObject;
        tutorialObj.transform.Find("Background").GetComponent<UIButton>().tweenTarget = null;
        // 初回
        if (isTutorial)
        {
            transform.Find("TutorialMask").gameObject.SetActive(true);
            tutorialObj.SetActive(true);
            tutorialObj.transform.Find("MessageLabel1").gameObject.SetActive(true);
            tutorialObj.transform.Find("MessageLabel2").gameObject.SetActive(false);
            tutorialObj.transform.Find("MessageLabel1/Label").GetComponent<UILabel>().text = Message.TutorialMessage1;
            // Recorded as seen as soon as it is shown, unlike the play-limit tutorial, which
            // records only after its second tap.
            StartCoroutine(TutorialUpdateDao.Using(TutorialType.StoryDetailPopupFirstTime, true, 0));
        }
        else
        {
            tutorialObj.SetActive(false);
            transform.Find("TutorialMask").gameObject.SetActive(false);
        }
    }

    private void ShowTutorialPlayLimit()
    {
        // 初回
        var isTutorial = UserDao.GetDtoTutorialDisplay(TutorialType.StoryDetailPopupPlayLimitFirstTime, 0);
        var tutorialObj = transform.Find("PlayLimitTutorialPanel").gameObject;
        tutorialObj.transform.Find("Background").GetComponent<UIButton>().tweenTarget = null;
        // 初回
        if (isTutorial)
        {
            transform.Find("PlayLimitTutorialMask1").gameObject.SetActive(true);
            tutorialObj.SetActive(true);
            tutorialObj.transform.Find("MessageLabel1").gameObject.SetActive(true);
            tutorialObj.transform.Find("MessageLabel2").gameObject.SetActive(false);
            tutorialObj.transform.Find("MessageLabel1/Label").GetComponent<UILabel>().text = Message.PlayLimitTutorialMessage1;
        }
        else
        {
            tutorialObj.SetActive(false);
            transform.Find("PlayLimitTutorialMask1").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows a single message; OntapPlayLimitAfterTutorialBackground just hides it.
    /// </summary>
    private void ShowTutorialPlayLimitAfter()
    {
        // 初回
        var isTutorial = UserDao.GetDtoTutorialDisplay(TutorialType.StoryDetailPopupPlayLimitReadAfter, 0);
        var tutorialObj = transform.Find("PlayLimitAfterTutorialPanel").gameObject;
        tutorialObj.transform.Find("Background").GetComponent<UIButton>().tweenTarget = null;
        // 初回
        if (isTutorial)
        {
            transform.Find("PlayLimitTutorialMask3").gameObject.SetActive(true);
            tutorialObj.SetActive(true);
            tutorialObj.transform.Find("MessageLabel3").gameObject.SetActive(true);
            tutorialObj.transform.Find("MessageLabel3/Label").GetComponent<UILabel>().text = Message.PlayLimitTutorialMessage3;
            StartCoroutine(TutorialUpdateDao.Using(TutorialType.StoryDetailPopupPlayLimitReadAfter, true, 0));
        }
        else
        {
            tutorialObj.SetActive(false);
            transform.Find("PlayLimitTutorialMask3").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 本棚以外からstorydetailpopup表示
    /// </summary>
    /// <param name="gstoryId">gstoryID</param>
    public void ShowStoryDetailPopup(int gstoryId)
    {
        // Opening from anywhere other than the bookshelf or a campaign clears both origin flags,
        // so OnCloseButton and Redisplay take their default path.
        isBookshelf = false; // 本棚フラグfalse
        isCampaign = false; // キャンペーンフラグfalse
        isRoll = false; // 艦砲射撃ロールインターバルフラグ

        // ストーリー詳細ポップアップ表示処理
        StartCoroutine(ShowStoryPopupTask(gstoryId));
    }

    /// <summary>
    /// 本棚からstorydetailpopup表示
    /// </summary>
    /// <param name="gstoryId">gstoryID</param>
    public void ShowStoryDetailPopupFromBookshelf(int gstoryId)
    {
        // isCampaign is left untouched here; OnCloseButton and Redisplay test isBookshelf before
        // isCampaign, so the bookshelf path wins.
        isBookshelf = true; // 本棚フラグtrue
        isRoll = false; // 艦砲射撃ロールインターバルフラグ = false
        // ストーリー詳細ポップアップ表示処理
        StartCoroutine(ShowStoryPopupTask(gstoryId));
    }

    /// <summary>
    /// キャンペーンからstorydetailpopup表示
    /// </summary>
    /// <param name="gstoryId">gstoryId</param>
    public void ShowStoryDetailPopupFromCampaign(int gstoryId)
    {
        // Campaign origin makes OnCloseButton only clear the detail-open flag and makes Redisplay
        // store CAMPAIGN_SELECT_STORY_ID.
        isBookshelf = false; // 本棚フラグfalse
        isCampaign = true; // キャンペーンフラグ
        isRoll = false; // 艦砲射撃ロールインターバルフラグ = false

        // ストーリー詳細ポップアップ表示処理
        StartCoroutine(ShowStoryPopupTask(gstoryId));
    }

    /// <summary>
    /// 表示処理制御
    /// </summary>
    /// <param name="storyId">ストーリーのid</param>
    IEnumerator ShowStoryPopupTask(int storyId)
    {
        // Tap and view logs are sent before any data is loaded, so they go out even if a later
        // fetch fails.
        sendTapLogOfTapStoryDetailFromHome(storyId);        /*タップログ送信*/

        /* シーンログ送信 */
        var customData = "|story=" + storyId + "|";
        // The custom data takes the form "|story=123|" for story 123.
        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_POPUP_VIEW, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "StoryDetailPopup", "", customData));


        // OP
        transform.Find("PopupPanel").gameObject.SetActive(false);
        transform.Find("PopupBackGround").gameObject.SetActive(false);
        // API
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        // reward_chapter_appli_flag is always 1 from here; the detail response it produces feeds
        // every panel below.
        sendDic.Add("gstory_id", storyId);
        sendDic.Add("reward_chapter_appli_flag", 1);

        // With an unlimited ticket, the ticket's story list for this story's title is fetched
        // first; a story missing from the master gives title id 0.
        if (UserDao.UnlimitedTicketInfo != null)
        {
            var titleId = 0;
            // 見放題ストーリー一覧取得
            var gStoryDto = MasterDao.MGstoryDao.GetDto(storyId);
            if (gStoryDto != null)
            {
                titleId = gStoryDto.TitleId;
            }

            var getUnlimitedTicketStoryListParam = new Dictionary<string, object>()
            {
                {"m_unlimited_ticket_id", UserDao.UnlimitedTicketInfo.UnlimitedTicketId},
                {"m_title_id", titleId}
            };
            // Waited on so that UnlimitedTicketStoryListDao.GstoryIdList is ready for the ticket
            // checks in SetInformationPanel and CreateEpisodeButton.
            yield return StartCoroutine(UnlimitedTicketStoryListDao.Using(getUnlimitedTicketStoryListParam));
        }

        // An expired unlimited or beginner ticket refreshes the header's ticket display before the
        // expiry message is shown.
        if (UserDao.UnlimitedTicketInfo != null && UserDao.UnlimitedTicketInfo.TicketUseStatus == (int)UnlimitedTicketInfoDto.TicketUsingStatus.TIME_OVER ||
            UserDao.UsedBeginnerTicketData != null && UserDao.UsedBeginnerTicketData.TicketUseStatus == (int)UnlimitedTicketInfoDto.TicketUsingStatus.TIME_OVER)
        {
            GameObject.Find("HeaderFooterPanel").GetComponent<HeaderFooterPanel>().SetUnlimitedTicket();
        }

        // Shows the ticket expiry messages, and for an expired unlimited ticket also closes popups
        // and opens a fresh detail popup for the same story.
        UnlimitedTicketFinishPopup(storyId);
        var popup = FindObjectOfType<MessagePopup>();
        while (popup!=null){
            yield return null;
        }
        // 通信
        yield return StartCoroutine(StoryDetailDao.Using(sendDic));

        // 多言語設定
        if (!LanguageManager.isDefault())
        {
            // API
            var sendDicTranslate = new Dictionary<string, object>();
            // Only for non-default languages: fetches the translated caption, which
            // SetInformationPanel prefers when GstoryCaptionList is present.
            sendDicTranslate.Add("language_code", (int)LanguageManager.currentLanguage);
            sendDicTranslate.Add("translation_type", (int)TranslationType.GStory);
            sendDicTranslate.Add("id", storyId);

            // 通信
            yield return StartCoroutine(MTranslateDao.Using(sendDicTranslate));
        }

        // Re-shown only after the awaited detail fetch and optional translation fetch, so no panel
        // appears with the previous story's data.
        transform.Find("PopupPanel").gameObject.SetActive(true);
        transform.Find("PopupBackGround").gameObject.SetActive(true);

        // ストーリー別のおすみさんチェック用のlocalstrage保存用
        PrefsCustomData.Set("RECCOMEND_DATA", storyId, 25);
        // Stores the story id under both recommend keys, then removes it from the not-bought key
        // when the story has no exchange or is already purchased.
        PrefsCustomData.Set("RECCOMEND_NOT_BUY_DATA", storyId, 25);
        // StoryExchangeFlag 0 means no purchase is needed; StoryExCompFlag 1 means the story is
        // already bought.
        if (StoryDetailDao.GStoryinfo.StoryExchangeFlag == 0 || StoryDetailDao.GStoryinfo.StoryExCompFlag == 1)
        {
            PrefsCustomData.Remove("RECCOMEND_NOT_BUY_DATA", storyId);
        }

        // gstory is assigned only here, after the fetch, so handlers bound in earlier passes act
        // on whichever story is now loaded.
        this.gstory = storyId;  // ストーリーのID
        // The favorite flag from the response drives Button3's label, and FavoriteTask sends this
        // value to the server.
        favorite = StoryDetailDao.GStoryinfo.FavoriteFlag;  // apiからの情報取ってくる

        // LPは未読ではないとき
        if (StoryDetailDao.GStoryinfo.LpUrl != null && StoryDetailDao.GStoryinfo.StoryDetailHistoryFlag == 1)
        {
            // The landing page opens automatically only when an LP URL exists and
            // StoryDetailHistoryFlag is 1; the LandingPageButton lets the user open it at any
            // time.
            GameObject webViewPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
            webViewPopup.GetComponent<WebViewPopup>().SetUrl(StoryDetailDao.GStoryinfo.LpUrl);
        }

        // 見た目設定//ギャラリーのものを入れるとき用
        scrollPanel.Find("PreviousPanel").gameObject.SetActive(StoryDetailDao.GStoryinfo.BackGstoryId != 0);
        // Previous and next arrows exist only when the neighbour id is non-zero; SetStoryTab reads
        // these active states to place the tab.
        scrollPanel.Find("NextPanel").gameObject.SetActive(StoryDetailDao.GStoryinfo.NextGstoryId != 0);

        // Must run first: it loads mTitleDto, assigns buttonBestStory and sets FirstProloguePanel,
        // which all the calls below use.
        SetInformationPanel();

        // The episode buttons may bind Button1's start action (see hasSetFreeChapter), so this
        // follows the Button1 setup above.
        SetStoryTab();

        // Built after the story tab; when reviews are off or absent, its onChange handler moves
        // the title panel below the album grid.
        SetAlbumTab();

        // Hides review UI when the feature is off; it needs buttonBestStory, which
        // SetInformationPanel assigns.
        SetReview(); // レビュー機能の可否

        // Started as a coroutine; the review tab waits a short delay before it lays out and moves
        // the title panel, so its layout lands after everything else.
        if (MasterDao.FunctionDao.isEnableReview())
        {
            StartCoroutine(SetReivewTab());
        }

        // The title button uses BgColor4 for both background and shadow, with TextColor2 for the
        // label.
        SetShadowButtonColor(scrollPanel.Find("TitlePanel/TitleButton"),
                                        mTitleDto.BgColor4,
                                        mTitleDto.BgColor4,
                                        mTitleDto.TextColor2);
        scrollPanel.Find("TitlePanel/TitleButton/Label").GetComponent<UILabel>().text = Message.ReturnTitleTopLabel;
        scrollPanel.Find("PreviousPanel/PreviousStoryButton").GetComponent<UISprite>().color = mTitleDto.BgColor1;
        scrollPanel.Find("NextPanel/NextStoryButton").GetComponent<UISprite>().color = mTitleDto.BgColor1;

        // Fades the popup in from alpha 0 to 1; the PopupPanelFinish callback then ignores it
        // because isErase is false.
        RedisplayAnimation(false);  // 最後付近でポップアップに高速回転表示させる

        // Tutorials come last so their masks can be placed over buttons that now exist.
        ShowTutorial();// 高速回転表示のあと
    }

    /// <summary>
    /// APIから取ってきた値のセット
    /// </summary>
    private void SetInformationPanel()
    {
        // Reads the title and story masters; if either is missing, the method stops and the
        // remaining information panel controls keep their previous state.
        titleId = StoryDetailDao.GStoryinfo.TitleId;  // タイトルID

        // mTitleDto is assigned before the null check, so a missing title leaves it null for the
        // tab builders that run afterwards.
        mTitleDto = MasterDao.MTitleDao.GetDto(titleId);
        if (mTitleDto == null)
        {
            return;
        }
        // Looked up by the story id from the response rather than by the requested id.
        MGstoryDto gstoryDto = MasterDao.MGstoryDao.GetDto(StoryDetailDao.GStoryinfo.GstoryId);
        if (gstoryDto == null)
        {
            return;
        }

        // パネル背景
        informationPanel.GetComponent<UISprite>().color = mTitleDto.BgColor1;

        UILabel nameLabel = informationPanel.Find("StoryLabel").GetComponent<UILabel>(); // ストーリータイトルのラベル
        nameLabel.text = StoryDetailDao.GStoryinfo.GstoryName;    // ストーリー名
        nameLabel.color = mTitleDto.TextColor1;

        // ストーリーサムネイル
        StartCoroutine(CommonWebRequest.Texture(gstoryDto.ImgUrl, (texture) => {
            // The thumbnail loads asynchronously; the callback sets the texture whenever the
            // download finishes.
            informationPanel.Find("ThumbnailTexture").GetComponent<UITexture>().mainTexture = texture;
            }, 0));

        // NEWフラグ処理---------------------------------------
       bool newStoryFlag = gstoryDto.NewStoryFlag;
        // NEW帯
        informationPanel.transform.Find("NewBand").gameObject.SetActive(newStoryFlag);
        // -----------------------------------------------------

        // ストーリー紹介文
        UILabel caption = informationPanel.Find("CaptionLabel").GetComponent<UILabel>();
        if (LanguageManager.isDefault())
        {// 日本語の場合
            caption.text = mTitleDto.TextColor1Str + StoryDetailDao.GStoryinfo.Caption;
        }
        else
        {// 多言語の場合
            // For non-default languages the translated caption is used when the translation fetch
            // returned a record, and the original caption otherwise.
            if (MTranslateDao.GstoryCaptionList == null)
            {
                caption.text = mTitleDto.TextColor1Str + StoryDetailDao.GStoryinfo.Caption;
            }
            else
            {
                caption.text = mTitleDto.TextColor1Str + MTranslateDao.GstoryCaptionList.Word;
            }
        }
        // Hidden here first; the prologue panel is re-enabled further down only when the story has
        // a prologue and no play limit.
        scrollPanel.Find("FirstProloguePanel").gameObject.SetActive(false);


        /// ここからUI
        //--------------------------------------------------------------------------------

        // 作品ガイド
        Transform titleGuide = informationPanel.Find("Button0");
        // Each information button gets its background, shadow and label colours from the title's
        // palette through SetShadowButtonColor.
        SetShadowButtonColor(titleGuide, mTitleDto.BgColor3, mTitleDto.BgColor2, mTitleDto.TextColor1);
        UILabel titleGuideLabel = titleGuide.Find("Label").GetComponent<UILabel>();
        titleGuideLabel.color = mTitleDto.TextColor1;
        titleGuideLabel.text = Message.TitleGuide;

        // ①表示
        // 常盤色ストーリー
        Transform button1 = informationPanel.Find("Button1");
        // Position, click handlers and enabled state are reset on every pass, because Redisplay
        // reuses this same popup and earlier passes may have moved, disabled or wired these
        // buttons.
        button1.localPosition = new Vector3(button1.localPosition.x, BUTTON1_DEFAULT_Y, button1.localPosition.z);
        // Clearing onClick is required: SetStoryEvent and the bundle handler use Add, so without
        // the clear a redisplay would fire several handlers per tap.
        button1.GetComponent<UIEventTrigger>().onClick.Clear();
        button1.GetComponent<UIEventTrigger>().enabled = true;
        SetShadowButtonColor(button1, mTitleDto.BgColor3, mTitleDto.BgColor2, mTitleDto.TextColor1);

        // ②表示
        // 試読
        Transform button2 = informationPanel.Find("Button2");
        button2.localPosition = new Vector3(button2.localPosition.x, BUTTON2_DEFAULT_Y, button2.localPosition.z);
        button2.GetComponent<UIEventTrigger>().onClick.Clear();
        button2.GetComponent<UIEventTrigger>().enabled = true;
        // The countdown label is hidden by default and shown again only in the timed play-limit
        // case.
        button2.Find("Remaining").gameObject.SetActive(false);
        SetShadowButtonColor(button2, mTitleDto.BgColor3, mTitleDto.BgColor2, mTitleDto.TextColor1);

        // ③表示
        // いいカゴちゃん
        Transform button3 = informationPanel.Find("Button3");
        button3.localPosition = new Vector3(button3.localPosition.x, BUTTON3_DEFAULT_Y, button3.localPosition.z);
        button3.GetComponent<UIEventTrigger>().onClick.Clear();
        button3.GetComponent<UIEventTrigger>().enabled = true;
        // button3's onClick is cleared above before a favorite or bulk-download handler is added
        // below.
        SetShadowButtonColor(button3, mTitleDto.BgColor3, mTitleDto.BgColor2, mTitleDto.TextColor1);
        //データ容量更新が正常に行われないのでCapacityをなくす
        button3.Find("Capacity").gameObject.SetActive(false);

        // ベストストーリーボタン
        bestStoryPanel = informationPanel.Find("BestStoryPanel");
        // Assigned on every pass; SetReview, ChangeBestStoryIcon and the best-story handlers all
        // rely on these fields.
        buttonBestStory = informationPanel.Find("ButtonBestStory");
        buttonBestStory.localPosition = new Vector3(buttonBestStory.localPosition.x, BUTTON5_DEFAULT_Y, buttonBestStory.localPosition.z);
        SetShadowButtonColor(buttonBestStory, mTitleDto.BgColor3, mTitleDto.BgColor2, mTitleDto.TextColor1);

        // ①~③ボタン表示
        button1.gameObject.SetActive(true);
        button2.gameObject.SetActive(true);
        button3.gameObject.SetActive(true);

        //特別ページページ移動ボタン
        Transform specialItemButton = storyTab.Find("DescriptionButton");
        // The spoiler-free description button starts hidden and is shown only in the special-info,
        // multi-ending love-choice or play-limit cases further down.
        specialItemButton.gameObject.SetActive(false);

        // Landing pageボタン表示
        Transform landingPageButton = informationPanel.Find("LandingPageButton");
        UILabel landingPageLabel = landingPageButton.Find("Label").GetComponent<UILabel>();
        UISprite landingPageSubLabel = landingPageButton.Find("SubLabel").GetComponent<UISprite>();
        landingPageLabel.text = Message.LandindPage;
        landingPageLabel.color = mTitleDto.TextColor1;
        landingPageSubLabel.color = mTitleDto.TextColor1;
        // LandingPageButton visibility simply tracks whether an LP URL was returned.
        if (StoryDetailDao.GStoryinfo.LpUrl != null)
        {
            landingPageButton.gameObject.SetActive(true);
        }
        else
        {
            landingPageButton.gameObject.SetActive(false);
        }

        // 従来の初読1話目読むボタン表示
        if (StoryDetailDao.PlayLimitInfo != null)
        {
            // A play-limited story never shows the prologue panel, even with a prologue id,
            // because its first chapter is reached through Button1.
            scrollPanel.Find("FirstProloguePanel").gameObject.SetActive(false);
        }
        else if (StoryDetailDao.GStoryinfo.ProloguGstoryId != 0)
        {
            // SetStoryTab reads this active state to decide how far down to place the story tab.
            scrollPanel.Find("FirstProloguePanel").gameObject.SetActive(true);
            scrollPanel.Find("FirstProloguePanel/Button/Label").GetComponent<UILabel>().text = Message.ReadPrologue;
            SetShadowButtonColor(scrollPanel.Find("FirstProloguePanel/Button"),
                                               mTitleDto.BgColor4,
                                               mTitleDto.BgColor4,
                                               mTitleDto.TextColor2);
        }
        else
        {
            scrollPanel.Find("FirstProloguePanel").gameObject.SetActive(false);
        }

        // Button1's label is chosen below by the first matching case: play limit, then trial story
        // not yet bought, then everything else.
        UILabel label1 = informationPanel.Find("Button1/Label").GetComponent<UILabel>();
        label1.color = mTitleDto.TextColor1;
        informationPanel.Find("Button1/MarkSprite").GetComponent<UISprite>().color = mTitleDto.TextColor4;
        // Under a play limit, Button1 always reads ReadFirst; with no pending release it starts
        // the first scenario directly, and otherwise it asks for confirmation first through
        // StartPlayLimitFirstStory.
        if (StoryDetailDao.PlayLimitInfo != null)
        {
            label1.text = Message.ReadFirst;
            // When a release is pending, Button1 goes through the confirmation that resets the
            // timed release before the story starts.
            if (StoryDetailDao.PlayLimitInfo.NextReleaseTime == DEFAULT_DATE || StoryDetailDao.PlayLimitInfo.NextChapterId == 0)
            {
                // プレイ制限制限なし
                SetStoryEvent(button1.gameObject,
                              StoryDetailDao.PlayLimitInfo.FirstScenarioId,
                              StoryDetailDao.PlayLimitInfo.NextChapterStoryType);
            }
            else
            {
                // プレイ制限制限あり
                SetPlayLimitFirstStoryEvent(button1.gameObject, StoryDetailDao.PlayLimitInfo.FirstScenarioId);
            }
        }
        else if (StoryDetailDao.GStoryinfo.StoryExchangeFlag == 1 && StoryDetailDao.GStoryinfo.TrialStoryFlag == 1 &&
                 StoryDetailDao.GStoryinfo.StoryExCompFlag == 0)
        {
            // 看板交換可能かつ最初無料かつ未購入
            if (StoryDetailDao.StoryBundleInfoDto != null && StoryDetailDao.StoryBundleInfoDto.BundleId != 0)
            {
                // A linked bundle takes priority over every other trial label, and Button1 then
                // opens the bundle detail instead of a story.
                label1.text = Message.StoryBundle;
                informationPanel.Find("Button1/MarkSprite").GetComponent<UISprite>().spriteName = ICON_POINT_NAME;
                // The EventDelegate calls OnTapBundleInfo by name with the bundle id as its only
                // parameter.
                EventDelegate bundleEvent = new EventDelegate(this, "OnTapBundleInfo");
                bundleEvent.parameters[0].value = StoryDetailDao.StoryBundleInfoDto.BundleId;
                button1.gameObject.GetComponent<UIEventTrigger>().onClick.Add(bundleEvent);

                // The balloon is hidden first and shown only when the bundle has a non-empty
                // caption, so an old caption never stays visible.
                var BalloonObject = button1.Find("BalloonObject").gameObject;
                BalloonObject.SetActive(false);
                if (!string.IsNullOrEmpty(StoryDetailDao.StoryBundleInfoDto.BundlStoryPopupCaption))
                {
                    BalloonObject.SetActive(true);
                    BalloonObject.transform.Find("BalloonLabel").GetComponent<UILabel>().text = StoryDetailDao.StoryBundleInfoDto.BundlStoryPopupCaption;
                }
            }
            else if (UserDao.UnlimitedTicketInfo != null && UserDao.UnlimitedTicketInfo.TicketUseStatus == (int)UnlimitedTicketInfoDto.TicketUsingStatus.USING
                         && UnlimitedTicketStoryListDao.GstoryIdList.Contains(StoryDetailDao.GStoryinfo.GstoryId)
                         || UserDao.UsedBeginnerTicketData != null && UserDao.UsedBeginnerTicketData.TicketUseStatus == (int)UnlimitedTicketInfoDto.TicketUsingStatus.USING)
            {
                #region 見放題説明文・ボタンUI変更
                // Under an active ticket that covers this story, or an active beginner ticket,
                // only the label and colours change here; the first episode in CreateEpisodeButton
                // supplies the click handler.
                label1.text = Message.ReadUnlimited;
                button1.Find("MarkSprite").GetComponent<UISprite>().spriteName = "story_detail_icon_clock";
                button1.Find("MarkSprite").GetComponent<UISprite>().color = mTitleDto.TextColor2;
                SetShadowButtonColor(button1, mTitleDto.BgColor4, mTitleDto.BgColor2, mTitleDto.TextColor2);
                #endregion
            }
            else if (gstoryDto.AllStoryFreeFlag == 1)
            {
                // AllStoryFreeFlag values 1 and 2 both show the all-free label.
                label1.text = Message.ReadAllFree;
            
            }else if(gstoryDto.AllStoryFreeFlag == 2)
            {
                label1.text = Message.ReadAllFree;
            }
            else
            {
                // No click handler is added in this branch; the first releasable episode binds
                // Button1 in CreateEpisodeButton.
                label1.text = Message.ReadTrial;
                informationPanel.Find("Button1/MarkSprite").GetComponent<UISprite>().spriteName = "story_detail_icon_book";
            }
        }
        else
        {
            // 看板交換可能&&最初無料 || 看板交換不可
            button1.gameObject.SetActive(false);

            // Outside the trial case, Button1 is hidden unless a bundle is linked, in which case
            // it becomes the bundle button.
            if (StoryDetailDao.StoryBundleInfoDto != null && StoryDetailDao.StoryBundleInfoDto.BundleId != 0)
            {
                label1.text = Message.StoryBundle;
                informationPanel.Find("Button1/MarkSprite").GetComponent<UISprite>().spriteName = ICON_POINT_NAME;
                EventDelegate bundleEvent = new EventDelegate(this, "OnTapBundleInfo");
                bundleEvent.parameters[0].value = StoryDetailDao.StoryBundleInfoDto.BundleId;
                button1.gameObject.GetComponent<UIEventTrigger>().onClick.Add(bundleEvent);
                button1.gameObject.SetActive(true);

                var BalloonObject = button1.Find("BalloonObject").gameObject;
                BalloonObject.SetActive(false);
                if (!string.IsNullOrEmpty(StoryDetailDao.StoryBundleInfoDto.BundlStoryPopupCaption))
                {
                    BalloonObject.SetActive(true);
                    BalloonObject.transform.Find("BalloonLabel").GetComponent<UILabel>().text = StoryDetailDao.StoryBundleInfoDto.BundlStoryPopupCaption;
                }
            }

            // The end-set button shows the special item's point cost; SetStoryTab clones the
            // EndSetPanel and binds the exchange to the clone's button.
            if (StoryDetailDao.SpecialItemInfo != null)
            {

                // Styles the EndSetPanel template's button, so the copy created in SetStoryTab
                // inherits these colours and this label.
                Transform button4 = storyTab.Find("EndSetPanel/EndSetButton");
                button4.GetComponent<UIEventTrigger>().onClick.Clear();
                button4.GetComponent<UIEventTrigger>().enabled = true;
                SetShadowButtonColor(button4, mTitleDto.BgColor3, mTitleDto.BgColor2, mTitleDto.TextColor1);

                button4.gameObject.SetActive(true);
                UILabel label4 = button4.Find("Label").GetComponent<UILabel>();
                label4.color = mTitleDto.TextColor1;
                button4.Find("MarkSprite").GetComponent<UISprite>().color = mTitleDto.TextColor4;
                button4.GetComponent<UIEventTrigger>().enabled = true;
                // EndSetPoint is formatted with the special item's point value.
                label4.text = string.Format(Message.EndSetPoint, StoryDetailDao.SpecialItemInfo.Point);
                button4.Find("MarkSprite").GetComponent<UISprite>().spriteName = ICON_POINT_NAME;
            }
        }

        // 「乙女の作法」ラベル非表示
        Transform loveChoiceFreeIcon = informationPanel.Find("LoveChoiceFreeIcon");
        // Both love-choice markers are hidden first; at most one of the chapter label and the
        // coupon balloon is turned back on.
        Transform loveChoiceCouponBalloon = informationPanel.Find("LoveChoiceCouponBalloon");
        loveChoiceFreeIcon.gameObject.SetActive(false);
        loveChoiceCouponBalloon.gameObject.SetActive(false);

        // 恋の選択肢限定項目--------------------------------------
        if (StoryDetailDao.ChoiceStoryPossessionFlag == 1)
        {
            // 恋の選択肢「乙女の作法」所持
            Transform chapterTypeLabel = informationPanel.Find("Chapter");
            UISprite chapterTypeBackGround = chapterTypeLabel.GetComponent<UISprite>();
            UILabel chapterTypeMessage = chapterTypeLabel.Find("Label").GetComponent<UILabel>();
            chapterTypeBackGround.color = mTitleDto.TextColor1;
            // The Chapter label becomes visible only when the love-choice item is owned; the
            // coupon balloon is used only when it is not owned and a coupon applies.
            chapterTypeMessage.text = mTitleDto.TextColor1Str + Message.ChoicePossession;
            informationPanel.Find("Chapter").gameObject.SetActive(true);
        }
        else if (StoryDetailDao.CouponLcFlag == 1)
        {
            // 恋の選択肢限定クーポン対象かつ未所持
            loveChoiceCouponBalloon.Find("Label").GetComponent<UILabel>().text = Message.LoveChoiceCoupon;
            loveChoiceCouponBalloon.gameObject.SetActive(true);
        }
        // --------------------------------------------------------

        // 特別ページリンク
        if (StoryDetailDao.GStoryinfo.SpecialInfoFlag == 1 || //看板判定1の時
            (gstoryDto.StoryType == (int)StoryType.Type.LOVE_CHOICE && StoryDetailDao.ChoiceStoryMultiEndFlag == 1)      || //乙女の作法かつ複数エンド所持の時
            StoryDetailDao.PlayLimitInfo != null)                       // プレイ制限の時
        {
            // The description button is tinted with TextColor2 and BgColor2; its label differs
            // between play-limited and other stories.
            specialItemButton.gameObject.SetActive(true);
            specialItemButton.Find("Label").GetComponent<UILabel>().color = mTitleDto.TextColor2;
            specialItemButton.GetComponent<UISprite>().color = mTitleDto.TextColor2;
            specialItemButton.transform.Find("Background").GetComponent<UISprite>().color = mTitleDto.BgColor2;
            if (StoryDetailDao.PlayLimitInfo != null)
            {
                specialItemButton.Find("Label").GetComponent<UILabel>().text = Message.LoveChoiceEndHelpLabel;
            }
            else
            {
                specialItemButton.Find("Label").GetComponent<UILabel>().text = Message.EndHelpLabel;
            }
        }

        // ボタン2の設定
        UILabel label2 = button2.Find("Label").GetComponent<UILabel>();
        // Button2 starts as a filled BgColor4 button with white text each pass, and the ticket
        // branch restyles it to the normal palette.
        button2.GetComponent<UISprite>().color = mTitleDto.BgColor4;
        label2.color = Color.white;
        button2.Find("MarkSprite").GetComponent<UISprite>().color = Color.white;
        button2.Find("Label").gameObject.SetActive(true);
        button2.Find("SaleObject").gameObject.SetActive(false);
        button2.Find("CouponBalloon").gameObject.SetActive(false);
        // The same ticket test appears in several places: an unlimited ticket in USING state whose
        // story list contains this story, or any beginner ticket in USING state.
        if (UserDao.UnlimitedTicketInfo != null && UserDao.UnlimitedTicketInfo.TicketUseStatus == (int)UnlimitedTicketInfoDto.TicketUsingStatus.USING 
                        && UnlimitedTicketStoryListDao.GstoryIdList.Contains(StoryDetailDao.GStoryinfo.GstoryId)
                        || UserDao.UsedBeginnerTicketData != null && UserDao.UsedBeginnerTicketData.TicketUseStatus == (int)UnlimitedTicketInfoDto.TicketUsingStatus.USING)
        {
            //見放題ちけっと利用中
            #region 見放題説明文・ボタンUI変更
            button2.Find("MarkSprite").GetComponent<UISprite>().color = mTitleDto.TextColor4;
            label2.color = mTitleDto.TextColor1;
            SetShadowButtonColor(button2, mTitleDto.BgColor3, mTitleDto.BgColor2, mTitleDto.TextColor1);
            #endregion
        }
        // Button2's cases run in priority order: play limit, already purchased, purchasable, and
        // otherwise hidden.
        if (StoryDetailDao.PlayLimitInfo != null)
        {
            // プレイ制限時は読みにくさ回避のためにlabel2の表記を変える
            label2.text = string.Format(Message.ReadChapter, StoryDetailDao.PlayLimitInfo.ChapterName);

            // With no pending release, Button2 is hidden, and Button1 moves into Button2's reset
            // position and takes its filled style.
            if (StoryDetailDao.PlayLimitInfo.NextReleaseTime == DEFAULT_DATE || StoryDetailDao.PlayLimitInfo.NextChapterId == 0)
            {
                // プレイ制限制限なし、非表示予定のbutton2を非表示
                button2.gameObject.SetActive(false);
                // button2 was reset to BUTTON2_DEFAULT_Y above, so Button1 lands at y 47.1.
                SetLocalPosition(button1, button2.localPosition.x, button2.localPosition.y);
                // button1ボタンの設定をプレイ制限時の真ん中ボタンの設定と同じにする
                button1.GetComponent<UISprite>().color = mTitleDto.BgColor4;
                label1.color = Color.white;
                informationPanel.Find("Button1/MarkSprite").GetComponent<UISprite>().color = Color.white;
            }
            else
            {
                // プレイ制限制限あり
               
                // 真ん中ボタンのボタン表記調整
                // 残り時間ラベルを取得
                Transform button2RemaingT = button2.Find("Remaining");
                // 書籍アイコンに合わせる
                button2.Find("MarkSprite").GetComponent<UILocalize>().enabled = false;
                button2.Find("MarkSprite").GetComponent<UISprite>().spriteName = "story_detail_icon_book";
                // Both times are parsed with the invariant culture, so device locale settings do
                // not change how the server strings are read.
                DateTime nextDate = DateTime.Parse(StoryDetailDao.PlayLimitInfo.NextReleaseTime, CultureInfo.InvariantCulture);
                DateTime nowDate = DateTime.Parse(StoryDetailDao.PlayLimitInfo.NowTime, CultureInfo.InvariantCulture);
                // 日付が0000-00-00 00:00:00の場合表示章ですにならないので解放日時がnowDate以下の場合表示を変える
                if (nextDate <= nowDate)
                {
                    // A release time that has already passed makes Button2 start the next scenario
                    // directly instead of showing a countdown.
                    button2RemaingT.gameObject.GetComponent<UILabel>().text = string.Format(Message.StoryRelease, mTitleDto.TextColor1Str);
                    SetStoryEvent(button2.gameObject,
                                  StoryDetailDao.PlayLimitInfo.NextScenarioId,
                                  StoryDetailDao.PlayLimitInfo.NextChapterStoryType);
                }
                else
                {
                    // Hours include whole days: 1 day, 2 h, 3 min and 4 s is shown as "26:03:04";
                    // D2 pads to at least two digits, so 100 hours stays "100".
                    TimeSpan ts = nextDate - nowDate;
                    var hour = ts.Hours + (ts.Days * 24);
                    var min = ts.Minutes;
                    var sec = ts.Seconds;
                    var secondTime = string.Format("{0:D2}", hour) + ":" + string.Format("{0:D2}", min) + ":" + string.Format("{0:D2}", sec);
                    button2RemaingT.gameObject.GetComponent<UILabel>().text = string.Format(Message.StoryRemaining, mTitleDto.TextColor1Str, secondTime);
                    // A countdown component is added to this popup to update the label every tick
                    // from the starting text.
                    gameObject.AddComponent<TimeReleaseCountDown>().StartCountDown(
                                    button2RemaingT.gameObject.GetComponent<UILabel>(),Message.StoryRemaining,new string[]{mTitleDto.TextColor1Str,secondTime},1);

                    // Before the release time, tapping Button2 goes through the shared
                    // TimeLimitReleaseConfirm trigger instead of starting the story.
                    TimeLimitReleaseConfirm confirm = TimeLimitReleaseConfirm.Singleton();
                    confirm.SetCallTrigger(button2.GetComponent<UIEventTrigger>(), 0);
                }
                // In the timed case, Button2 is raised by 7 from its reset Y to make room for the
                // countdown label.
                SetLocalPosition(button2, button2.localPosition.x, ((button2.localPosition.y) + 7f));
                button2RemaingT.GetComponent<UILabel>().color = mTitleDto.BgColor4;
                button2RemaingT.gameObject.SetActive(true);
            } 
        }
        else if (StoryDetailDao.GStoryinfo.StoryExCompFlag == 1)
        {
            // 購入済みストーリー
            label2.text = Message.ReadMore;
            // UILocalize is disabled first, so it cannot replace the sprite name set on the next
            // line.
            button2.Find("MarkSprite").GetComponent<UILocalize>().enabled = false;
            button2.Find("MarkSprite").GetComponent<UISprite>().spriteName = "story_detail_icon_book";
            // A ContinueScenarioId of 0 means nothing to resume: Button2 is disabled and turned
            // gray instead of getting a handler.
            if (StoryDetailDao.ContinueInfo.ContinueScenarioId == 0)
            {
                button2.GetComponent<UIEventTrigger>().enabled = false;
                button2.GetComponent<UISprite>().color = Color.gray;
            }
            else
            {
                // The chapter story type of the resume point comes from UserDao, not from the
                // response.
                int chapterStoryType = UserDao.GetGstoryContinueChapterStoryType(StoryDetailDao.GStoryinfo.GstoryId);
                SetStoryEvent(button2.gameObject, StoryDetailDao.ContinueInfo.ContinueScenarioId,chapterStoryType);
            }
        }
        else if (StoryDetailDao.GStoryinfo.StoryExchangeFlag == 1)
        {
            // 購入対象ストーリー
            label2.text = string.Format(Message.PurchaseStory, StoryDetailDao.GStoryinfo.Point);
            // A purchasable story shows its point price; the tap opens StoryExchangePopup with the
            // story and exchange item ids.
            button2.Find("MarkSprite").GetComponent<UISprite>().spriteName = ICON_POINT_NAME;
            // The handler is bound by name to StoryExchangePopup with gstoryId and itemId as
            // parameters, in that order.
            SetExchangeStoryEvent(button2.gameObject, StoryDetailDao.GStoryinfo.GstoryId, StoryDetailDao.GStoryinfo.ExchangeItemId);
            if (StoryDetailDao.GStoryinfo.SaleBeforePoint > 0)
            {
                // セール期間中
                Transform saleObject = button2.Find("SaleObject");
                UILabel beforePointLabel = saleObject.Find("BeforePointLabel").GetComponent<UILabel>();
                UILabel afterPointLabel = saleObject.Find("AfterPointLabel").GetComponent<UILabel>();
                UILabel discountLabel = saleObject.Find("DiscountLabel").GetComponent<UILabel>();
                // Discount is the pre-sale price minus the current price, for example 500 - 300 =
                // 200; the sale display replaces the plain label only when this is above 0.
                double discountPoint = StoryDetailDao.GStoryinfo.SaleBeforePoint - StoryDetailDao.GStoryinfo.Point;
                beforePointLabel.text = string.Format(Message.PurchaseStory, StoryDetailDao.GStoryinfo.SaleBeforePoint);
                afterPointLabel.text = string.Format(Message.SaleAfterPoint, StoryDetailDao.GStoryinfo.Point);
                discountLabel.text = string.Format(Message.SaleDiscountPoint, discountPoint);
                // A SaleBeforePoint at or below the current price leaves the plain price label
                // showing.
                if (discountPoint > 0)
                {
                    button2.Find("Label").gameObject.SetActive(false);
                    saleObject.gameObject.SetActive(true);
                }
                if (
                    UserDao.UnlimitedTicketInfo != null && UserDao.UnlimitedTicketInfo.TicketUseStatus == (int)UnlimitedTicketInfoDto.TicketUsingStatus.USING 
                    && UnlimitedTicketStoryListDao.GstoryIdList.Contains(StoryDetailDao.GStoryinfo.GstoryId)
                    || UserDao.UsedBeginnerTicketData != null && UserDao.UsedBeginnerTicketData.TicketUseStatus == (int)UnlimitedTicketInfoDto.TicketUsingStatus.USING)
                {
                    //見放題ちけっと利用中
                    #region 見放題説明文・ボタンUI変更
                    beforePointLabel.color = mTitleDto.TextColor1;
                    afterPointLabel.color = mTitleDto.TextColor1;
                    button2.Find("SaleObject/LineSprite").GetComponent<UISprite>().color = mTitleDto.TextColor1;
                    #endregion
                }
            }
            // Any coupon in the response marks the story as coupon-eligible and shows the balloon;
            // StoryExchangePopup then opens the coupon popup instead of the plain one.
            if (StoryDetailDao.CouponInfoList.Count > 0)
            {
                // クーポン利用対象ストーリー
                button2.Find("CouponBalloon/Label").GetComponent<UILabel>().text = Message.CouponStoryBalloon;
                button2.Find("CouponBalloon").gameObject.SetActive(true);
            }
            // セール&クーポン利用対象ストーリー
            if (StoryDetailDao.GStoryinfo.SaleBeforePoint > 0 && StoryDetailDao.CouponInfoList.Count > 0)
            {
                // With both sale and coupon, the strike-through prices are hidden, the plain label
                // returns, the sale badge fades in, and the coupon balloon fades in 2.5 s later.
                button2.Find("SaleObject/BeforePointLabel").gameObject.SetActive(false);
                button2.Find("SaleObject/AfterPointLabel").gameObject.SetActive(false);
                button2.Find("SaleObject/LineSprite").gameObject.SetActive(false);
                button2.Find("Label").gameObject.SetActive(true);
                button2.Find("SaleObject").GetComponent<TweenAlpha>().enabled = true;
                // DelayBalloonAnimation starts the coupon balloon's tween after the delay.
                StartCoroutine(DelayBalloonAnimation(2.5f, () =>
                    {
                        button2.Find("CouponBalloon").GetComponent<TweenAlpha>().enabled = true;
                    }));                       
            }
        }
        else
        {
            // notActiveにすると表記を微妙に調整できるので
            button2.gameObject.SetActive(false);
        }

        // いいカゴちゃんの場合
        UILabel label3 = button3.Find("Label").GetComponent<UILabel>();
        // Button3 is bulk download for purchased stories with chapters, a favorite toggle for
        // unpurchased stories, and hidden otherwise.
        label3.color = mTitleDto.TextColor1;
        button3.Find("MarkSprite").GetComponent<UISprite>().color = mTitleDto.TextColor4;
        // A purchased story with no chapters falls through to the final else and hides Button3.
        if (StoryDetailDao.ChapterInfoList.Count != 0 && StoryDetailDao.GStoryinfo.StoryExCompFlag == 1)
        {
            // The prefs check switches the label to re-download once this story has been
            // bulk-downloaded before.
            if (!PrefsCustomData.IsCheckData("BULK_DOWNLOAD_DATA", StoryDetailDao.GStoryinfo.GstoryId))
            {
                label3.text = Message.StoryDownload;
            }
            else
            {
                label3.text = Message.ReStoryDownload;
            }
            button3.Find("MarkSprite").GetComponent<UISprite>().spriteName = "story_detail_icon_download";
            EventDelegate bulkEvent = new EventDelegate(this, "OnTapBulkEvent");
            button3.GetComponent<UIEventTrigger>().onClick.Add(bulkEvent);
            // Capacity is switched on here even though the defaults above hide it, so only
            // purchased stories show the file size.
            button3.Find("Capacity").GetComponent<UILabel>().text = mTitleDto.TextColor1Str + StoryDetailDao.GStoryinfo.FileSize;
            button3.transform.Find("Capacity").gameObject.SetActive(true);
        }
        else if (StoryDetailDao.GStoryinfo.StoryExCompFlag == 0)
        {
            // The label and pin icon mirror the current favorite flag; FavoriteTask updates them
            // after each toggle.
            if (favorite == FAVORITE_ON)
            {
                label3.text = Message.RemoveFromCart;
                button3.Find("MarkSprite").GetComponent<UISprite>().spriteName = "story_detail_icon_pin_2";
            }
            else
            {
                label3.text = Message.AddToCart;
                button3.Find("MarkSprite").GetComponent<UISprite>().spriteName = "story_detail_icon_pin_1";
            }
            // OnFavoriteEvent takes no parameters; it reads gstory and favorite when tapped.
            EventDelegate favoriteEvent = new EventDelegate(this, "OnFavoriteEvent");
            button3.GetComponent<UIEventTrigger>().onClick.Add(favoriteEvent);
        }
        else
        {
            // Purchased stories with no chapter list show no Button3.
            button3.gameObject.SetActive(false);
        }

        // リンク先
        if (StoryDetailDao.PlayLimitInfo != null && StoryDetailDao.PlayLimitInfo.NextReleaseTime != DEFAULT_DATE && StoryDetailDao.PlayLimitInfo.NextChapterId != 0)
        {
            // Only in the timed play-limit case are Button3 and the best-story button shifted by
            // the offsets; both were reset to their defaults at the top.
            SetLocalPosition(button3, button3.localPosition.x, ((button3.localPosition.y) + BUTTON3_LOVECHOICE_DISPLAY_Y));
            SetLocalPosition(buttonBestStory, buttonBestStory.localPosition.x, ((buttonBestStory.localPosition.y) + BUTTON5_LOVECHOICE_DISPLAY_Y));
        }
        //--------------------------------------------------------------------------------
        //レビューパネル
        if (gstoryDto.StoryType == ((int)StoryType.Type.TRAINING_COURSE) || 
            gstoryDto.StoryType == ((int)StoryType.Type.CDDVD_SPECIAL) || 
            gstoryDto.StoryType == ((int)StoryType.Type.LOVE_CHOICE))
        {
            // Training course, CD/DVD special and love-choice stories hide the rating panel.
            informationPanel.transform.Find("ReviewPanel").gameObject.SetActive(false);
        }else{
            informationPanel.transform.Find("ReviewPanel").gameObject.SetActive(true);
            //評価数
            informationPanel.transform.Find("ReviewPanel" + "/Label").GetComponent<UILabel>().text
            = string.Format(Message.ReviewCount,gstoryDto.RatingCount.ToString());
            //星マーク
            SetReviewPanel(informationPanel,(float)gstoryDto.RatingAverage);
        }


        // レビュー一覧ボタン
        Transform reviewButton = informationPanel.transform.Find("ReviewButton");
        //ボタンの文字設定
        UILabel reviewLabel = reviewButton.transform.Find("Label").GetComponent<UILabel>();
        // The review-list button shows the total review count from the detail response.
        reviewLabel.text = string.Format(Message.CheckReview, StoryDetailDao.ReviewTotalNumber.ToString());
        reviewLabel.color = mTitleDto.TextColor1;
        reviewButton.GetComponent<UISprite>().color = mTitleDto.TextColor1;
        reviewButton.transform.Find("Icon").GetComponent<UISprite>().color = mTitleDto.TextColor4;
        informationPanel.transform.Find("LineSprite").GetComponent<UISprite>().color = mTitleDto.TextColor1;
        informationPanel.transform.Find("StorySprite").GetComponent<UISprite>().color = mTitleDto.TextColor1;

        // ベストストーリーボタン表記
        UILabel bestStoryLabel = buttonBestStory.transform.Find("Label").GetComponent<UILabel>();
        bestStoryLabel.color = mTitleDto.TextColor1;
        bestStoryLabel.text = Message.BestStory;
        // The saved best rank from the response is copied into bestStoryRank before the icon is
        // drawn, so the icon reflects the server state.
        bestStoryRank = StoryDetailDao.BestStoryRank;

        // ベストストーリーポップアップ表記
        bestStoryPanel.Find("BestListPopup/Unselected/Label").GetComponent<UILabel>().text =  Message.StoryReviewUserPageNoSet;
        // Must follow the rank assignment; it picks the icon from bestStoryRank.
        ChangeBestStoryIcon();

        // Stored so OnTapReview opens reviews for the story that was loaded.
        displayReviewId = StoryDetailDao.GStoryinfo.GstoryId;
        GameObject reviewButtonObject = informationPanel.transform.Find("ReviewButton").gameObject;
        // Unlike the rating panel, love-choice stories keep the review button; only training
        // course and CD/DVD special hide it.
        if (gstoryDto.StoryType != (int)StoryType.Type.TRAINING_COURSE && gstoryDto.StoryType != (int)StoryType.Type.CDDVD_SPECIAL)
        {
            reviewButtonObject.SetActive(true);
            EventDelegate reviewEvent = new EventDelegate(this, "OnTapReview");
            UIEventTrigger eventTrigger = reviewButtonObject.GetComponent<UIEventTrigger>();
            eventTrigger.onClick.Clear();
            eventTrigger.onClick.Add(reviewEvent);
        }
        else
        {
            reviewButtonObject.SetActive(false);
        }
    }

    /// <summary>
    /// レビュー一覧ボタン
    /// </summary>
    private void OnTapReview()
    {
        // Looks up the header/footer panel by its full scene path and hands the review list
        // display to its StoryReviewPanel.
        GameObject headerFooterPanel = GameObject.Find("UIRoot/MainCamera/HeaderFooterPanel").gameObject;
        headerFooterPanel.GetComponent<StoryReviewPanel>().OnTapReviewList(displayReviewId);
        /* タップログ送信 */
        var customData = "|story=" + gstory + "|";
        // Logs the tap with the same "|story=id|" custom data format as the view log.
        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_BUTTON_TAP, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "StoryDetailPopup", "RecommendCommentButton", customData));
        
    }

    /// <summary>
    /// 初回無料ストーリー再生ボタン
    /// </summary>
    public void OnTapPrologButton()
    {
        // 演出のスパム防止
        if (isRoll)
        {
            // falseはありえん
            return;
        }
        // Set before the fade so that a second tap during the animation is ignored; Redisplay
        // clears it.
        isRoll = true;
        // 艦砲射撃付きリスタート
        RedisplayAnimation(true, StoryDetailDao.GStoryinfo.ProloguGstoryId);
    }

    /// <summary>
    /// 無料部分ストーリースタート
    /// </summary>
    /// <param name="scenarioId"></param>
    private void SetStoryEvent(GameObject obj, int scenarioId, int chapterStoryType)
    {
        // The handler is bound by name to StartStory, and the parameter order is scenarioId then
        // chapterStoryType. Calls add to existing handlers, so the caller is responsible for
        // clearing onClick.
        EventDelegate storyEvent = new EventDelegate(this, "StartStory");
        storyEvent.parameters[0].value = scenarioId;
        storyEvent.parameters[1].value = chapterStoryType;
        obj.GetComponent<UIEventTrigger>().onClick.Add(storyEvent);
    }

    /// <summary>
    /// プレイ制限時の無料部分ストーリースタート
    /// </summary>
    /// <param name="scenarioId"></param>
    private void SetPlayLimitFirstStoryEvent(GameObject obj, int scenarioId)
    {
        // Routes the tap through StartPlayLimitFirstStory, which asks for confirmation and resets
        // the timed release.
        EventDelegate storyEvent = new EventDelegate(this, "StartPlayLimitFirstStory");
        storyEvent.parameters[0].value = scenarioId;
        obj.GetComponent<UIEventTrigger>().onClick.Add(storyEvent);
    }

    // 章クリア報酬
    private void SetExchangeEvent(GameObject obj, int id)
    {
        // Binds ExchangePopup with the exchange item id; used for paid episodes and the end-set
        // button.
        EventDelegate storyEvent = new EventDelegate(this, "ExchangePopup");
        storyEvent.parameters[0].value = id; // exchange_id
        obj.GetComponent<UIEventTrigger>().onClick.Add(storyEvent);
    }

    // ストーリー交換&追加読み
    private void SetExchangeStoryEvent(GameObject obj, int gstoryId, int itemId)
    {
        // Parameter order must match StoryExchangePopup(gstoryId, itemId).
        EventDelegate storyEvent = new EventDelegate(this, "StoryExchangePopup");
        storyEvent.parameters[0].value = gstoryId; // gstory_id
        storyEvent.parameters[1].value = itemId; // item_id
        obj.GetComponent<UIEventTrigger>().onClick.Add(storyEvent);
    }

    // リワード獲得済みストーリー
    private void SetRewardPlayEvent(GameObject obj, int rewardEnablePlayFlag, int exchangeId, int scenarioId, int chapterRewardFlag)
    {
        // The four values are passed in RewardPlayConfirmPopup's parameter order: play flag,
        // exchange id, scenario id, chapter reward flag.
        EventDelegate storyEvent = new EventDelegate(this, "RewardPlayConfirmPopup");
        storyEvent.parameters[0].value = rewardEnablePlayFlag; // 0:リワードページ / 1:ストーリー起動
        storyEvent.parameters[1].value = exchangeId; // exchange_id
        storyEvent.parameters[2].value = scenarioId; // scenario_id
        storyEvent.parameters[3].value = chapterRewardFlag;
        obj.GetComponent<UIEventTrigger>().onClick.Add(storyEvent);
    }

    // リワードストーリComfirmポップアップの共通化
    private void RewardPlayConfirmPopup(int rewardEnablePlayFlag, int exchangeId, int scenarioId, int chapterRewardFlag)
    {
        // Maps the chapter reward flag onto the reward popup's release type: 1 gives 3, anything
        // else gives 2.
        var releaseType = chapterRewardFlag == 1 ? 3 : 2;

        // When the reward popup closes, the detail popup is reloaded for the current story so that
        // unlock states refresh.
        GameObject rewardPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/RewardPopup"), () => { Redisplay(gstory); });
        rewardPopup.GetComponent<RewardStoryPopup>().ShowPopupRewardReleaseItemTypeStory(
            rewardEnablePlayFlag,
            releaseType,
            0,//リワードデータ保持力-> リワードタブから飛んでこないため0
            exchangeId,
            scenarioId,
            StoryDetailDao.GStoryinfo.PlayMode);
    }

    private void BundleRemindPopup()
    {
        // Yes only closes the reminder; No closes it and then closes the detail popup as well.
        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(Message.Yes, () =>
        {
            CommonPopupManager.ClosePopup();
        },
        Message.No, () =>
        {
            CommonPopupManager.ClosePopup();
            OnCloseButton();
        });
        // Only NORMAL and SALE bundle types get a message; any other stored type shows nothing but
        // still leaves the format unused.
        if (nowBundleType == BundleDetailPopup.bundleType.NORMAL.ToString())
        {
            CommonPopupManager.ShowSmallPopupMessage(string.Format(Message.BundleRemindMessage, bundleProductName),
                null, 20, format, false, false, "[0e1438]"
                );
        }
        else if (nowBundleType == BundleDetailPopup.bundleType.SALE.ToString())
        {
            CommonPopupManager.ShowSmallPopupMessage(string.Format(Message.SaleBundleRemindMessage, bundleProductName),
                null, 20, format, false, false, "[0e1438]"
                );
        }
    }

    //交換ポップアップ
    private void ExchangePopup(int id)
    {
        // When the exchange popup closes, the detail popup is reloaded so the unlocked episode
        // shows.
        GameObject exchangePopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ExchangePopup"), () => { Redisplay(gstory); });
        exchangePopup.GetComponent<ExchangePopup>().ShowPopupExchangeItem(id, 0);
        //看板購入後区切りポップアップ
        if (purchaseBundleFlag)
        {
            // The bundles tied to this story are compared by master name with the purchased
            // product name.
            IList<MBundleGetItemDto> bundlemBundleGetItemDtoList = null;
            if(MasterDao.MBundleGetItemDao != null)
            {
                bundlemBundleGetItemDtoList = MasterDao.MBundleGetItemDao.GetDtoBundleList(gstory);
            }
            if (bundlemBundleGetItemDtoList != null)
            {
                // A reminder is shown for every matching entry, so a product listed twice would
                // show two reminders.
                for (int j = 0; j < bundlemBundleGetItemDtoList.Count; j++)
                {
                    string productId = MasterDao.MBundleDao.GetDto(bundlemBundleGetItemDtoList[j].BundleId).Name;
                    if (bundleProductName == productId)
                    {
                        BundleRemindPopup();
                    }
                }
            }
        }
    }

    // ストーリー交換ポップアップ
    private void StoryExchangePopup(int gstoryId, int itemId)
    {
        // Marks the exchange as coming from the story detail popup for event logging before any
        // popup opens.
        EventLogDao.SetExchageRoute(EventLogDao.ROUTE_STORY_DETAIL_POPUP);
        // Type 0 tells the coupon popup the request comes from story detail.
        int type = 0; // story_detailからの場合は０
        // With coupons, the coupon-capable exchange popup is used and told whether a sale price
        // applies; without coupons, the plain exchange popup is used.
        if (StoryDetailDao.CouponInfoList.Count != 0)
        {

            // リニューアルした交換ポップアップ
            bool isExchangeSale = false;
            if (StoryDetailDao.GStoryinfo.SaleBeforePoint > 0)
            {
                // セール許可状態
                isExchangeSale = true;
            }
            // Both exchange popups reload this detail popup on close, so purchase state and
            // buttons refresh.
            GameObject gstoryExchangeCouponPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangeCouponPopup"), () => { Redisplay(gstory); });
            gstoryExchangeCouponPopup.GetComponent<GstoryExchangeCouponPopup>().SetLayout(itemId, gstory, type, 0, isExchangeSale);
        }
        else
        {
            GameObject storyExchangePopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GstoryExchangePopup"), () => { Redisplay(gstory); });
            storyExchangePopup.GetComponent<GstoryExchangePopup>().SetData(gstoryId);
        }
        //看板購入後区切りポップアップ
        if (purchaseBundleFlag) 
        { 
            // Same bundle reminder check as in ExchangePopup, written with a conditional
            // expression.
            IList<MBundleGetItemDto> bundlemBundleGetItemDtoList = MasterDao.MBundleGetItemDao == null ? null : MasterDao.MBundleGetItemDao.GetDtoBundleList(gstory);
            if (bundlemBundleGetItemDtoList != null)
            {
                for (int j = 0; j < bundlemBundleGetItemDtoList.Count; j++)
                {
                    string productId = MasterDao.MBundleDao.GetDto(bundlemBundleGetItemDtoList[j].BundleId).Name;
                    if (bundleProductName == productId)
                    {
                        BundleRemindPopup();
                    }
                }
            }
        }
    }

    // 見放題ちけっと終了時の座標計算ポップアップ
    private void UnlimitedTicketFinishPopup(int storyId)
    {
        // Runs only when the unlimited ticket has expired: it closes the current top popup, plus
        // any ticket detail or ticket title popup found, then reopens a new detail popup for the
        // story.
        if (UserDao.UnlimitedTicketInfo != null && UserDao.UnlimitedTicketInfo.TicketUseStatus == (int)UnlimitedTicketInfoDto.TicketUsingStatus.TIME_OVER)
        {
            // The first ClosePopup is unconditional; the two following ones run only when a
            // matching ticket popup is found in the scene.
            CommonPopupManager.ClosePopup();
            //ちけっと開く詳細ポップアップがあるとき削除
            if (FindObjectOfType<UnlimitedTicketPopup>() != null)
            {
                CommonPopupManager.ClosePopup();
            }
            if (FindObjectOfType<UnlimitedTicketTitlePopup>() != null)
            {
                CommonPopupManager.ClosePopup();
            }
            // ストーリー詳細ポップアップの表示　※座標もcommonPopupManegerでリセットされてる
            GameObject storyDetailPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null);
            // The new instance runs its own ShowStoryPopupTask from the start.
            storyDetailPopup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(storyId);


            // LimitTimeInterval is formatted as hours, for example 3 gives "03:00:00".
            string minutes = string.Format("{0:D2}:00:00", UserDao.UnlimitedTicketInfo.LimitTimeInterval);
            string message = string.Format(Message.UnlimitedTicketTimeOverNotScriptMessage,
                                            minutes,
                                            UserDao.UnlimitedTicketInfo.TicketName);
            MessagePopup.Format format = new MessagePopup.Format();
            // MoreRead opens the shop on its unlimited ticket tab; Finish closes the message and
            // shows the end notice.
            format.SetButton(Message.MoreRead, () =>
            {
                CommonPopupManager.ClosePopup();
                SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.UNLIMITED_TICKET);
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopPopup"), null);
            },
            Message.Finish, () =>
            {
                CommonPopupManager.ClosePopup();
                // 終了案内ポップアップ
                UnlimitedTicketFinishMessagePopup();
            });
            CommonPopupManager.ShowSmallPopupMessage(message, null, 20, format, false, false, "[0e1438]");
        }

        // An expired beginner ticket shows only an OK button, which leads to the same end notice.
        if (UserDao.UsedBeginnerTicketData != null && UserDao.UsedBeginnerTicketData.TicketUseStatus == (int)UnlimitedTicketInfoDto.TicketUsingStatus.TIME_OVER)
        {
            // Same hour formatting as for the unlimited ticket.
            string minutes = string.Format("{0:D2}:00:00", UserDao.UsedBeginnerTicketData.LimitTimeInterval);
            string message = string.Format(Message.UnlimitedTicketTimeOverNotScriptMessage,
                                            minutes,
                                            UserDao.UsedBeginnerTicketData.TicketName);
            MessagePopup.Format format = new MessagePopup.Format();
            format.SetButton(
                Message.OK, () =>
            {
                CommonPopupManager.ClosePopup();
                // 終了案内ポップアップ
                UnlimitedTicketFinishMessagePopup();
            });

            CommonPopupManager.ShowSmallPopupMessage(message, null, 20, format, false, false, "[0e1438]");
        }
    }

    // 見放題ちけっと終了ポップアップの終了ボタン
    private void UnlimitedTicketFinishMessagePopup()
    {
        // A final notice whose only button closes it.
        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(Message.OK, () =>
        {
            CommonPopupManager.ClosePopup();
        });
        CommonPopupManager.ShowSmallPopupMessage(Message.UnlimitedTicketFinishMessage,
                                                 null, 20, format, false, false, "[0e1438]");
    }
    /// <summary>
    /// Landing Page表示
    /// </summary>
    public void OnTapLandingPage()
    {
        // Opens the same LP URL that may already have auto-opened in ShowStoryPopupTask.
        GameObject webViewPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
        webViewPopup.GetComponent<WebViewPopup>().SetUrl(StoryDetailDao.GStoryinfo.LpUrl);
    }

    /// <summary>
    /// 作品ガイド表示
    /// </summary>
    public void OnTapTitleGuide()
    {
        // The title guide page is a relative path with the title id appended as tid.
        GameObject webViewPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
        webViewPopup.GetComponent<WebViewPopup>().SetUrl(
            string.Format("/webview/common_title.php?tf=52cGl1bGVfZ3VoZGU&tid={0}", StoryDetailDao.GStoryinfo.TitleId.ToString()));
    }

    /// <summary>
    /// 作品するボタン
    /// </summary>
    public void OnTapTitleButton()
    {
        // The title id must be stored in the session before the scene load, because the title
        // scene reads it from there.
        SessionData.Set<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, titleId);
        InitBookshelfFlag();
        // Flags are cleared and the popup closed before the scene change so the bookshelf does not
        // reopen on return.
        CommonPopupManager.ClosePopup();
        // 看板に遷移
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
    }

    /// <summary>
    /// アルバムボタンをセットする処理（えっち）
    /// </summary>
    private void SetAlbumTab()
    {
        // Clears the previous story's album buttons; the grid is rebuilt from AlbumInfoList each
        // pass.
        NGUITools.DestroyChildren(albumGrid);
        // The title-panel handler of the previous display is removed; it is set again below when needed.
        albumTab.GetComponent<UIWidget>().onChange = null;
        // No albums hides the whole tab; SetReivewTab then anchors the review tab to the story tab
        // instead.
        if (StoryDetailDao.AlbumInfoList.Count == 0)
        {
            albumTab.gameObject.SetActive(false);
            return;
        }
        else
        {
            albumTab.gameObject.SetActive(true);
            // CreateAlbumButton runs for every entry, in list order; locked entries still get a
            // placeholder button.
            foreach (AlbumInfoDto albumInfoDto in StoryDetailDao.AlbumInfoList)
            {
                CreateAlbumButton(albumInfoDto);
            }

            // 背景の色違ってたので付与する
            albumTab.Find("AlbumSprite").GetComponent<UISprite>().color = mTitleDto.TextColor4;
            albumTab.Find("AlbumLineSprite").GetComponent<UISprite>().color = mTitleDto.TextColor1;
            // The template is hidden after cloning so it does not take a grid slot.
            albumButtonBase.SetActive(false);
            UIGrid grid = albumGrid.GetComponent<UIGrid>();
            // Reposition must run before reading child positions below, otherwise the last child's
            // y is stale.
            grid.Reposition();
            // 記載やラベル用スプライトの色・背景"
            albumTab.Find("ThumbnailLabel").GetComponent<UILabel>().text = Message.AlbumTabLabel;
            albumTab.Find("ThumbnailLabel").GetComponent<UILabel>().color = mTitleDto.TextColor1;
            // 表示してるアルバム要素の最後のy座標を取得
            int gridChildCnt = grid.GetChildList().Count;
            // The last cell's local y measures how far the grid extends downward.
            float itemSize = grid.GetChild(gridChildCnt - 1).localPosition.y;
            // 背景テクスチャの適正化
            UISprite tabBackGround = albumTab.Find("TabBackground").GetComponent<UISprite>();
            // Multi-ending love-choice stories get a taller base of 190 placed 20 higher; others
            // get 160 at the origin.
            if (StoryDetailDao.ChoiceStoryMultiEndFlag == 1)
            {
                // 恋の選択肢の場合にデフォルトSeeMore下げる
                tabBackGround.height = 190;
                tabBackGround.transform.localPosition = new Vector3(0, 20, 0);
            }
            else
            {
                tabBackGround.height = 160;
                tabBackGround.transform.localPosition = new Vector3(0, 0, 0);
            }
            // y座標の幅取得+背景のサイズ分減算
            tabBackGround.height += (int)(itemSize * -1);

            // The title panel follows the album grid only when there are no reviews or the review
            // feature is off; otherwise SetReivewTab places it.
            if (StoryDetailDao.ReviewTotalNumber == 0 || !MasterDao.FunctionDao.isEnableReview())
            {
               // Runs whenever the album tab widget changes, so the title panel follows the grid
               // after layout settles rather than only once.
               albumTab.GetComponent<UIWidget>().onChange = delegate
                {//アルバム表示位置の最終部分（レビュー表示がない時）
                    // タイトルボタン表示位置
                    Transform titlePanel = scrollPanel.Find("TitlePanel");
                    // The title panel sits 0.25 world units below the last album cell, after which
                    // the scroll view is reset to fit.
                    SetPosition(titlePanel, titlePanel.position.x, grid.GetChild(gridChildCnt - 1).position.y - 0.25f);// レビューパネル下に合わせる

                    // 位置調整
                    scrollPanel.GetComponent<UIScrollView>().ResetPosition();
                };
            }
            // 背景
            tabBackGround.color = mTitleDto.BgColor1;
        }
    }

    /// <summary>
    /// アルバムボタン作成処理（えっち）
    /// </summary>
    /// <param name="albumInfoDto">DTOのリストから個々に渡すDTO</param>
    private void CreateAlbumButton(AlbumInfoDto albumInfoDto)
    {
        // Instantiated under albumTab and then moved into albumGrid, with its scale reset to 1.
        var createAlbumButton = Instantiate(albumButtonBase, albumTab);
        Transform createAlbumButtonTransform = createAlbumButton.transform;
        createAlbumButtonTransform.parent = albumGrid;
        // SortNo is a numeric string; a non-numeric value makes int.Parse throw.
        int sortNo = int.Parse(albumInfoDto.SortNo);
        // Named as a two-digit sort number, for example "03".
        createAlbumButton.name = "" + sortNo.ToString("00");
        createAlbumButtonTransform.localScale = new Vector3(1, 1, 1);
        createAlbumButton.SetActive(true);


        UITexture thumbnailTexture = createAlbumButtonTransform.GetComponent<UITexture>();
        // サムネイル表示
        if (albumInfoDto.ReleaseFlag == 0)
        {
            // Locked items get the placeholder texture and return before any tap handler is added,
            // so they do nothing when tapped.
            thumbnailTexture.mainTexture = Resources.Load<Texture>("Common/storypop_btn_album");
            return;
        }
        else
        {
            // Unlocked thumbnails are downloaded asynchronously from ThumbnailFileName.
            StartCoroutine(CommonWebRequest.Texture(albumInfoDto.ThumbnailFileName, (texture) => {
                thumbnailTexture.mainTexture = texture;
                }, 0));
        }

        // Movie albums play through OnTapThumbnailMovie; other types open the still-image popup
        // through OnTapThumbnail.
        if (albumInfoDto.AlbumType == ALBUM_TYPE_MOVIE)
        {
            // アルバム項目が静止画＝画像フルスクリーン表示
            // アルバム項目が動画＝ムービー再生
            EventDelegate thumbnailMovieEvent = new EventDelegate(this, "OnTapThumbnailMovie");
            thumbnailMovieEvent.parameters[0].value = albumInfoDto.DownloadFileName;  //Dto設定
            createAlbumButton.GetComponent<UIEventTrigger>().onClick.Add(thumbnailMovieEvent);
        }
        else if (isTouchVoiceAlbum(albumInfoDto))
        {
            EventDelegate thumbnailTouchVoiceEvent = new EventDelegate(this, "OnTapThumbnailTouchVoice");
            thumbnailTouchVoiceEvent.parameters[0].value = albumInfoDto.DownloadFileName;
            thumbnailTouchVoiceEvent.parameters[1].value = albumInfoDto.TouchVoiceInfoList;
            createAlbumButton.GetComponent<UIEventTrigger>().onClick.Add(thumbnailTouchVoiceEvent);
        }
        else
        {
            // Stills, voice and other album types share the thumbnail popup handler.
            EventDelegate thumbnailEvent = new EventDelegate(this, "OnTapThumbnail");
            thumbnailEvent.parameters[0].value = albumInfoDto.DownloadFileName;  //Dto設定
            createAlbumButton.GetComponent<UIEventTrigger>().onClick.Add(thumbnailEvent);
        }
    }

    /// <summary>
    /// エピソードボタンをセットする処理（あらすじ）
    /// </summary>
    private void SetStoryTab()
    {
        // プロローグ抜けてるので
        Transform nextPanel = scrollPanel.Find("NextPanel");
        // The previous and next panels' active states were set in ShowStoryPopupTask, and
        // FirstProloguePanel in SetInformationPanel; this method only positions them.
        Transform previousPanel = scrollPanel.Find("PreviousPanel");
        // Clears all episode, filler and end-set objects from the previous pass.
        NGUITools.DestroyChildren(storyGrid);
        // あらすじエリアの最初の位置の調整
        SetLocalPosition(storyTab, 0, -550.4f);
        // The defaults apply when the prologue panel is shown; the checks below raise the tab when
        // there is no prologue.
        SetLocalPosition(nextPanel, 180, -504f);
        SetLocalPosition(previousPanel, -180, -504f);

        
        SetLocalPosition(nextPanel.Find("NextStoryButton"), 0, 0);
        SetLocalPosition(previousPanel.Find("PreviousStoryButton"), 0, 0);

        TweenPosition nextTween = nextPanel.Find("NextStoryButton").GetComponent<TweenPosition>();
        TweenPosition previousTween = previousPanel.Find("PreviousStoryButton").GetComponent<TweenPosition>();

        // The arrow bounce tweens restart only for visible arrows and are disabled for hidden
        // ones.
        if (nextPanel.gameObject.activeSelf)
        {
            nextTween.enabled = true;
            nextTween.Play(true);
            nextTween.ResetToBeginning();
        }       
        else {
            nextTween.enabled = false;
        }
        if (previousPanel.gameObject.activeSelf)
        {
            previousTween.enabled = true;
            previousTween.Play(true);
            previousTween.ResetToBeginning();
        }
        else
        {
            previousTween.enabled = false;
        }
            
        // No prologue and no arrows moves the tab up to -472.
        if (!scrollPanel.Find("FirstProloguePanel").gameObject.activeSelf
            && !nextPanel.gameObject.activeSelf && !previousPanel.gameObject.activeSelf)
        {
            SetLocalPosition(storyTab, 0, -472f);
        }

        // No prologue but at least one arrow gives -503 for the tab and -474 for the arrows.
        if (!scrollPanel.Find("FirstProloguePanel").gameObject.activeSelf)
        {
            if (nextPanel.gameObject.activeSelf || previousPanel.gameObject.activeSelf)
            {
                SetLocalPosition(storyTab, 0, -503f);
                SetLocalPosition(nextPanel, nextPanel.localPosition.x, -474f);
                SetLocalPosition(previousPanel, previousPanel.localPosition.x, -474f);
           }
        }
        // 背景
        storyTab.Find("TabBackground").GetComponent<UISprite>().color = mTitleDto.BgColor1;

        // 無料章のエピソードボタンを押したときのイベントを無料判定で決める
        hasSetFreeChapter = false;
        // エピソードリストとプロローグ作成
        foreach (ChapterInfoDto chapterInfo in StoryDetailDao.ChapterInfoList)
        {
            // Episodes with DisplayFlag 0 make no button, so the grid count can be smaller than
            // the chapter list.
            CreateEpisodeButton(chapterInfo);
        }
        UIGrid grid = storyGrid.GetComponent<UIGrid>();
        int gridChildCount = grid.GetChildList().Count;

        // A trial story not yet bought skips the end-set panel entirely.
        if (StoryDetailDao.GStoryinfo.StoryExchangeFlag == 1 && StoryDetailDao.GStoryinfo.TrialStoryFlag == 1 && StoryDetailDao.GStoryinfo.StoryExCompFlag == 0)
        {
            // 未購入の場合は何もしない
        }else
        {
            // プレイ制限ストーリには全ストーリ読むエピソードボタンは実装しない
            if (StoryDetailDao.PlayLimitInfo == null) 
            {
                // The end-set cell is added only when there is no play limit and a special item
                // exists; filler cells come first.
                if (StoryDetailDao.SpecialItemInfo != null)
                {
                    //全話読む実装によりえっち収納見た目が貧相になるので加工する
                    int lameCount = (gridChildCount % 2 != 0) ? (gridChildCount + 4) % 4 : (gridChildCount + 2) % 4;
                    // Odd n gives n % 4 fillers and even n gives (n + 2) % 4, so that episodes
                    // plus fillers plus the end-set cell always total 3 more than a multiple of 4:
                    // 5 episodes get 1 filler (7 cells), 4 get 2 (7), and 6 get 0 (7).
                    if (lameCount != 0)
                    {
                        for (int i = 0; i <lameCount; i++)
                        {
                            CreateBalanceObject();
                        }
                    }
                    
                    // The end-set panel is cloned with its button styled in SetInformationPanel,
                    // then wired to the special item's exchange.
                    GameObject storySetPanel = Instantiate(endSetPanelBase, storyTab);
                    Transform storySetPaneTransform = storySetPanel.transform;
                    Transform stroySetButton = storySetPaneTransform.Find("EndSetButton");
                    // "999" sorts after the filler cells ("998") and all two-digit episode names.
                    storySetPanel.name = "999";
                    storySetPaneTransform.parent = storyGrid;
                    storySetPaneTransform.gameObject.SetActive(true);
                    SetExchangeEvent(stroySetButton.gameObject, StoryDetailDao.SpecialItemInfo.ExchangeItemId);
                }
            }
        }

        // ベースの表示不可
        balanceObjectBase.SetActive(false);
        // The templates are hidden after cloning so they take no grid slot.
        endSetPanelBase.SetActive(false);
        episodeButtonBase.SetActive(false);

        // あらすじ背景サイズの調整
        grid = storyGrid.GetComponent<UIGrid>();
        // The grid is repositioned and recounted after the filler and end-set cells have been
        // added.
        grid.Reposition();
        gridChildCount = grid.GetChildList().Count;
        // グリッドの1列表示数で割った切り上げ整数=縦幅
        var columnCount = System.Math.Ceiling((float)gridChildCount / (float)grid.maxPerLine);

        UISprite background = storyTab.Find("TabBackground").GetComponent<UISprite>();
        // Base height of 71 is used when the description button is visible; otherwise the base is
        // 10 and the grid moves up from -81 to -33.
        background.height = 71;

        int backGroundHight = 0;
        // ネタバレしない説明ボタンがアクティブの時
        if (storyTab.Find("DescriptionButton").gameObject.activeSelf) {
            // Reads the 71 just assigned.
            backGroundHight = background.height;
            SetLocalPosition(storyGrid,-150f, -81f);
        }
        else
        {
            backGroundHight = 10;
            SetLocalPosition(storyGrid, -150f, -33f);
        }
        // Rows = ceil(cells / maxPerLine); for example, 7 cells with 2 per line give 4 rows, and
        // the background grows by 4 × cellHeight.
        var spaceHight = (int)(grid.cellHeight * columnCount);
        background.height = backGroundHight + spaceHight;

        // With no albums and no reviews, nothing else positions the title panel, so it goes 0.2
        // below the last episode, or below the tab itself when the grid is empty.
        if (StoryDetailDao.AlbumInfoList.Count == 0 && StoryDetailDao.ReviewTotalNumber == 0)
        {
            // タイトルボタン表示位置
            Transform titlePanel = scrollPanel.Find("TitlePanel");
            // An empty grid would make GetChild(-1) invalid, hence the fallback to the tab's
            // position.
            if (gridChildCount > 0)
            {
                SetPosition(titlePanel, titlePanel.position.x,
                    grid.GetChild(gridChildCount - 1).position.y - 0.2f);// エピソードリスト下に合わせる
                
            }
            else
            {
                SetPosition(titlePanel, titlePanel.position.x,
                    storyTab.position.y - 0.2f);// エピソードリスト下に合わせる

            }
            // 位置調整
            scrollPanel.GetComponent<UIScrollView>().ResetPosition();
        }
    }

    /// <summary>
    /// エピソードボタン作成処理（あらすじ）
    /// </summary>
    /// <param name="chapterInfo">DTOのリストから個々に渡すDTO</param>
    private void CreateEpisodeButton(ChapterInfoDto chapterInfo)
    {
        // An empty message leaves the label as the chapter name alone; any message is appended on
        // a second line in parentheses.
        string message = "";
        // Hidden chapters return before anything is instantiated.
        if (chapterInfo.DisplayFlag == 0){
            return;
        }
            
        // Instantiated under storyTab and then reparented into storyGrid, like the other grid
        // cells.
        GameObject createEpisodeButton = Instantiate(episodeButtonBase, storyTab);
        Transform createEpisodeButtonTransform = createEpisodeButton.transform;
        createEpisodeButtonTransform.parent = storyGrid;
        UISprite buttonSprite = createEpisodeButtonTransform.GetComponent<UISprite>();
        UISprite buttonBgSprite = createEpisodeButtonTransform.Find("Background").GetComponent<UISprite>();
        UILabel buttonLabel = createEpisodeButtonTransform.Find("Label").GetComponent<UILabel>();
        UISprite clearSprite = createEpisodeButtonTransform.Find("IconTexture").GetComponent<UISprite>();
        UISprite playingSprite = createEpisodeButtonTransform.Find("ContinueTexture").GetComponent<UISprite>();
        UISprite playingSpriteBg = createEpisodeButtonTransform.Find("ContinueTexture/Backgrounf").GetComponent<UISprite>();
        // The name is the two-digit sort number, for example "07".
        int sortNo = int.Parse(chapterInfo.SortNo);
        createEpisodeButton.name = "" + sortNo.ToString("00");
        createEpisodeButtonTransform.localScale = new Vector3(1, 1, 1);
        createEpisodeButton.SetActive(true);
        DateTime nextDate;
        DateTime nowDate;
        int intResult;

        // プレイ制限時

        if (StoryDetailDao.PlayLimitInfo != null)
        { 
            buttonSprite.color = mTitleDto.TextColor1;
            buttonBgSprite.color = mTitleDto.BgColor3;
            buttonLabel.color = mTitleDto.TextColor1;
            message = Message.FreeChapter;
            // Under a play limit, only chapter 1 and the current chapter can become readable;
            // every other chapter is grayed out and left without a tap handler.
            if (chapterInfo.ChapterNo == StoryDetailDao.PlayLimitInfo.NowChapterNo || chapterInfo.ChapterNo==1)
            {
                // nextに次がない場合と無料章1章目の場合は読むことが可能
                nextDate = StoryDetailDao.PlayLimitInfo.NextReleaseTime == DEFAULT_DATE
                    ? DateTime.MinValue
                    : DateTime.Parse(StoryDetailDao.PlayLimitInfo.NextReleaseTime, CultureInfo.InvariantCulture);
                // A DEFAULT_DATE release time becomes DateTime.MinValue, so the current chapter
                // counts as already released.
                nowDate = DateTime.Parse(StoryDetailDao.PlayLimitInfo.NowTime, CultureInfo.InvariantCulture);
                // 無料章1章目。もしくは
                // エピソードナンバーがChapterNoの方で「1」周回以上表示章NoかつReleaseTimeが現在時刻以下の場合読むことが可能
                if (chapterInfo.ChapterNo == 1 ||
                    (chapterInfo.ChapterNo == StoryDetailDao.PlayLimitInfo.NowChapterNo && nextDate <= nowDate))
                {
                    // Chapter 1 uses the same direct or confirmed start as Button1; the current
                    // released chapter starts the next scenario directly.
                    if (chapterInfo.ChapterNo == 1)
                    {
                        if (StoryDetailDao.PlayLimitInfo.NextReleaseTime == DEFAULT_DATE || StoryDetailDao.PlayLimitInfo.NextChapterId == 0)
                        {
                            // プレイ制限制限なし
                            SetStoryEvent(createEpisodeButton,
                                          StoryDetailDao.PlayLimitInfo.FirstScenarioId,
                                          StoryDetailDao.PlayLimitInfo.NextChapterStoryType);
                        }
                        else
                        {
                            // プレイ制限制限あり
                            SetPlayLimitFirstStoryEvent(createEpisodeButton, StoryDetailDao.PlayLimitInfo.FirstScenarioId);
                        }
                    }
                    else
                    {
                        SetStoryEvent(createEpisodeButton,
                                      StoryDetailDao.PlayLimitInfo.NextScenarioId,
                                      StoryDetailDao.PlayLimitInfo.NextChapterStoryType);
                    }
                   
                }
                else
                {
                    // The current chapter before its release time shows its point price in the
                    // paid style, and the tap goes to the release confirmation.
                    message = string.Format(Message.PointChapter,chapterInfo.Point.ToString());
                    buttonSprite.color = mTitleDto.TextColor2;
                    buttonBgSprite.color = mTitleDto.BgColor4;
                    buttonLabel.color = mTitleDto.TextColor2;

                    // プレイ制限時に解放ボタンを押した場合開発言語で時間の文字を置き換えて表示する
                    TimeLimitReleaseConfirm confirm = TimeLimitReleaseConfirm.Singleton();
                    // The same confirmation trigger is bound to Button2 in the timed case.
                    confirm.SetCallTrigger(createEpisodeButton.GetComponent<UIEventTrigger>(), 0);
                }

                // プレイ制限中に次の章が見れる場合
                // 前の章が遊んでいる途中の章かどうか判定
                if (chapterInfo.ChapterId == StoryDetailDao.ContinueInfo.ContinueChapterId)
                {
                    // The continue marker appears on the chapter the user is partway through.
                    createEpisodeButtonTransform.Find("ContinueTexture").gameObject.SetActive(true);
                    playingSprite.color = mTitleDto.BgColor4;
                    playingSpriteBg.color = mTitleDto.TextColor2;
                }
                else
                {
                    createEpisodeButtonTransform.Find("ContinueTexture").gameObject.SetActive(false);
                }
            }
            else
            {
                // Locked play-limit chapters lose both markers; the clear-icon check below can
                // turn the clear icon back on.
                createEpisodeButtonTransform.Find("ContinueTexture").gameObject.SetActive(false);
                createEpisodeButtonTransform.Find("IconTexture").gameObject.SetActive(false);
                buttonSprite.color = Color.white;
                buttonBgSprite.color = Color.gray;
                buttonLabel.color = Color.white;
            }
            
            // Clear type 1 colours the icon with TextColor1 and type 2 (album clear) with
            // BgColor4; any other non-zero value shows the icon with its previous colour.
            if (chapterInfo.ChapterClearType == CHAPTER_CLEAR_TYPE_NOT_CLEARED)
            {
                createEpisodeButtonTransform.Find("IconTexture").gameObject.SetActive(false);
            }
            else
            {
                createEpisodeButtonTransform.Find("IconTexture").gameObject.SetActive(true);
                if (chapterInfo.ChapterClearType == CHAPTER_CLEAR_TYPE_CLEAR)
                {
                    clearSprite.color = mTitleDto.TextColor1;
                }
                else if (chapterInfo.ChapterClearType == CHAPTER_CLEAR_TYPE_ALBUM_CLEAR)
                {
                    clearSprite.color = mTitleDto.BgColor4;
                }
            }
        }
        else if (UserDao.UnlimitedTicketInfo != null && UserDao.UnlimitedTicketInfo.TicketUseStatus == (int)UnlimitedTicketInfoDto.TicketUsingStatus.USING
               && UnlimitedTicketStoryListDao.GstoryIdList.Contains(StoryDetailDao.GStoryinfo.GstoryId)
               || UserDao.UsedBeginnerTicketData != null && UserDao.UsedBeginnerTicketData.TicketUseStatus == (int)UnlimitedTicketInfoDto.TicketUsingStatus.USING)
        {
            //見放題ちけっと利用中
            #region 見放題説明文・ボタンUI変更
            buttonSprite.color = mTitleDto.TextColor1;
            // Under a covering ticket, every displayed chapter is styled as free and starts
            // directly, whatever its release type.
            buttonBgSprite.color = mTitleDto.BgColor3;
            buttonLabel.color = mTitleDto.TextColor1;

            message = Message.FreeChapter;
            if (chapterInfo.ChapterClearType == CHAPTER_CLEAR_TYPE_NOT_CLEARED)
            {
                createEpisodeButtonTransform.Find("IconTexture").gameObject.SetActive(false);
            }
            else
            {
                createEpisodeButtonTransform.Find("IconTexture").gameObject.SetActive(true);
                if (chapterInfo.ChapterClearType == CHAPTER_CLEAR_TYPE_CLEAR)
                {
                    clearSprite.color = mTitleDto.TextColor1;
                }
                else if (chapterInfo.ChapterClearType == CHAPTER_CLEAR_TYPE_ALBUM_CLEAR)
                {
                    clearSprite.color = mTitleDto.BgColor4;
                }
            }

            if (chapterInfo.ChapterId == StoryDetailDao.ContinueInfo.ContinueChapterId)
            {
                createEpisodeButtonTransform.Find("ContinueTexture").gameObject.SetActive(true);
                playingSprite.color = mTitleDto.BgColor4;
                playingSpriteBg.color = mTitleDto.TextColor2;
            }
            else
            {
                createEpisodeButtonTransform.Find("ContinueTexture").gameObject.SetActive(false);
            }

            // The handler takes the chapter's scenario id and story type, in StartStory's order.
            EventDelegate storyEvent = new EventDelegate(this, "StartStory");
            storyEvent.parameters[0].value = chapterInfo.ScenarioId;
            storyEvent.parameters[1].value = chapterInfo.ChapterStoryType;
            createEpisodeButton.GetComponent<UIEventTrigger>().onClick.Add(storyEvent);
            // The first displayed chapter's scenario also becomes button1's action. In this branch
            // every chapter starts directly, so that is the first chapter shown. A bundle leaves
            // button1 with the bundle handler from SetInformationPanel.
            if (!hasSetFreeChapter && (StoryDetailDao.StoryBundleInfoDto == null || StoryDetailDao.StoryBundleInfoDto.BundleId == 0))
            {
                // Marked even though the handler is added only when there is no bundle, so later
                // chapters never overwrite Button1's action.
                hasSetFreeChapter = true;
                Transform button1 = informationPanel.Find("Button1");
                SetStoryEvent(button1.gameObject, chapterInfo.ScenarioId, chapterInfo.ChapterStoryType);
            }
            #endregion
        }
        else
        {
            // Release type 0 (not releasable) gets the gray style and no handler, and does not
            // affect Button1.
            if (chapterInfo.ReleaseType == CHAPTER_RELEASE_TYPE_NO)
            {

                createEpisodeButtonTransform.Find("ContinueTexture").gameObject.SetActive(false);
                createEpisodeButtonTransform.Find("IconTexture").gameObject.SetActive(false);
                buttonSprite.color = Color.white;
                buttonBgSprite.color = Color.gray;
                buttonLabel.color = Color.white;
            }
            else
            {
                // The type sets both the colours and the suffix message; types outside 1 to 5 keep
                // the template colours and no message.
                if (chapterInfo.ReleaseType == CHAPTER_RELEASE_TYPE_FREE)
                {
                    // バックグラウンド無料
                    buttonSprite.color = mTitleDto.TextColor1;
                    buttonBgSprite.color = mTitleDto.BgColor3;
                    buttonLabel.color = mTitleDto.TextColor1;
                    message = Message.FreeChapter;
                }
                else if (chapterInfo.ReleaseType == CHAPTER_RELEASE_TYPE_EXCHANGE)
                {
                    // バックグラウンド有料
                    message = string.Format(Message.PointChapter,chapterInfo.Point.ToString());
                    buttonSprite.color = mTitleDto.TextColor2;
                    buttonBgSprite.color = mTitleDto.BgColor4;
                    buttonLabel.color = mTitleDto.TextColor2;
                }
                else if (chapterInfo.ReleaseType == CHAPTER_RELEASE_TYPE_ALREADY_EXCHANGE)
                {
                    buttonSprite.color = mTitleDto.TextColor1;
                    buttonBgSprite.color = mTitleDto.BgColor3;
                    buttonLabel.color = mTitleDto.TextColor1;
                    message = Message.PurchaseChapter;
                }
                else if (chapterInfo.ReleaseType == CHAPTER_RELEASE_TYPE_REWARD ||
                         chapterInfo.ReleaseType == CHAPTER_RELEASE_TYPE_REWARD_CHAPTER)
                {
                    buttonSprite.color = mTitleDto.TextColor1;
                    buttonBgSprite.color = mTitleDto.BgColor3;
                    buttonLabel.color = mTitleDto.TextColor1;
                    message = Message.RewardChapter;
                }

                // クリアマーク
                if (chapterInfo.ChapterClearType == CHAPTER_CLEAR_TYPE_NOT_CLEARED)
                {
                    createEpisodeButtonTransform.Find("IconTexture").gameObject.SetActive(false);
                }
                else
                {
                    createEpisodeButtonTransform.Find("IconTexture").gameObject.SetActive(true);
                    if (chapterInfo.ChapterClearType == CHAPTER_CLEAR_TYPE_CLEAR)
                    {
                        clearSprite.color = mTitleDto.TextColor1;
                    }
                    else if (chapterInfo.ChapterClearType == CHAPTER_CLEAR_TYPE_ALBUM_CLEAR)
                    {
                        clearSprite.color = mTitleDto.BgColor4;
                    }
                }
                // 引き継ぐ章の判定
                if (chapterInfo.ChapterId == StoryDetailDao.ContinueInfo.ContinueChapterId)
                {
                    createEpisodeButtonTransform.Find("ContinueTexture").gameObject.SetActive(true);
                    playingSprite.color = mTitleDto.BgColor4;
                    playingSpriteBg.color = mTitleDto.TextColor2;
                }
                else
                {
                    createEpisodeButtonTransform.Find("ContinueTexture").gameObject.SetActive(false);
                }

                // スタートラインイベント
                intResult = chapterInfo.ReleaseType;
                // Free and already-exchanged chapters start the story, exchange chapters open the
                // exchange popup, and the two reward types go through the reward confirmation.
                switch (intResult)
                {
                    case CHAPTER_RELEASE_TYPE_FREE:
                        // 無料章に対してのEvent
                        EventDelegate storyEvent = new EventDelegate(this, "StartStory");
                        storyEvent.parameters[0].value = chapterInfo.ScenarioId;
                        storyEvent.parameters[1].value = chapterInfo.ChapterStoryType;
                        createEpisodeButton.GetComponent<UIEventTrigger>().onClick.Add(storyEvent);
                        break;
                    case CHAPTER_RELEASE_TYPE_EXCHANGE:
                        // 購入対象となる章繰りボタン
                        SetExchangeEvent(createEpisodeButton, chapterInfo.ExchangeItemId);
                        break;
                    case CHAPTER_RELEASE_TYPE_ALREADY_EXCHANGE:
                        // 交換済みの章繰りボタン
                        EventDelegate exchangeEvent = new EventDelegate(this, "StartStory");
                        exchangeEvent.parameters[0].value = chapterInfo.ScenarioId;
                        exchangeEvent.parameters[1].value = chapterInfo.ChapterStoryType;
                        createEpisodeButton.GetComponent<UIEventTrigger>().onClick.Add(exchangeEvent);
                        break;
                    case CHAPTER_RELEASE_TYPE_REWARD:
                    case CHAPTER_RELEASE_TYPE_REWARD_CHAPTER:
                        // 看板で購入後、リワードで獲得済みエピソード
                        int rewardEnablePlayFlag = 0;
                        // Playback is allowed when the story-level flag is 1 or when the chapter
                        // is of the reward-chapter type (5).
                        if (StoryDetailDao.GStoryinfo.RewardEnablePlayFlag == 1 || chapterInfo.ReleaseType == CHAPTER_RELEASE_TYPE_REWARD_CHAPTER)
                        {
                            rewardEnablePlayFlag = 1;
                        }
                        // Type 5 passes 1, which RewardPlayConfirmPopup turns into release type 3;
                        // type 4 passes 0, giving 2.
                        int chapterRewardType = chapterInfo.ReleaseType == CHAPTER_RELEASE_TYPE_REWARD_CHAPTER ? 1 : 0;
                        SetRewardPlayEvent(createEpisodeButton, rewardEnablePlayFlag, chapterInfo.ExchangeItemId, chapterInfo.ScenarioId, chapterRewardType);
                        break;
                }
                // The first releasable chapter claims Button1 even when it does not bind it, so
                // Button1 is bound at most once and only from that first chapter.
                if (!hasSetFreeChapter)
                {
                    hasSetFreeChapter = true;
                    Transform button1 = informationPanel.Find("Button1");
                    // Button1 gets this chapter's start handler only for a trial story not yet
                    // bought with no bundle, which is the case where SetInformationPanel labels it
                    // ReadTrial or all-free without a handler.
                    if (StoryDetailDao.StoryBundleInfoDto == null || StoryDetailDao.StoryBundleInfoDto.BundleId == 0)
                    {
                        // 交換必要章のうち、ストーリーメインの活動を消すようにする
                        if (StoryDetailDao.GStoryinfo.StoryExchangeFlag == 1
                            && StoryDetailDao.GStoryinfo.TrialStoryFlag == 1
                            && StoryDetailDao.GStoryinfo.StoryExCompFlag == 0)
                        {
                            SetStoryEvent(button1.gameObject, chapterInfo.ScenarioId, chapterInfo.ChapterStoryType);
                        }
                      
                    }
                }
            }
        }

        // For example, "Chapter 3" with a point message shows as the name, a line break, then the
        // message in parentheses.
        if (message == "")
        {
            buttonLabel.text = chapterInfo.ChapterName;
        }
        else
        {
            // The message text is appended in parentheses on a second line under the chapter name.
            buttonLabel.text = chapterInfo.ChapterName + "\n(" + message + ")";
        }
    }

    /// <summary>
    /// 長さを補正するための見た目の調整オブジェクトの作成処理
    /// </summary>
    private void CreateBalanceObject()
    {
        // Filler cell used only to pad the episode grid before the end-set panel.
        GameObject createBalanceObject = Instantiate(balanceObjectBase, storyTab);
        Transform createBalanceObjectTransform = createBalanceObject.transform;
        UISprite buttonSprite = createBalanceObjectTransform.GetComponent<UISprite>();
        createBalanceObjectTransform.parent = storyGrid;
        // "998" sorts after every two-digit episode name and before the end-set cell "999".
        createBalanceObject.name = "" + 998;
        createBalanceObjectTransform.localScale = new Vector3(1f, 1f, 1f);
        buttonSprite.color = mTitleDto.BgColor1;
        createBalanceObject.SetActive(true);
    }

    public void OnTapDescriptionButton()
    {
        // The special item page URL is a relative path with the story id as the g parameter.
        GameObject webView =
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
        webView.GetComponent<WebViewPopup>().SetUrl(
            string.Format("/webview/special_item.php?g={0}", StoryDetailDao.GStoryinfo.GstoryId.ToString()));
    }

    /// <summary>
    /// レビューリストタブをセットする処理（レビュー）
    /// </summary>
    IEnumerator SetReivewTab() {
        // The "see more" row is a permanent child of the table; every other child is a review from
        // an earlier pass and is removed.
        Transform readMoreAppear = reviewTable.Find("ReviewSeeMore");
        // GetChildList returns a list taken before the loop, so reparenting inside the loop does
        // not disturb the iteration.
        foreach (Transform child in reviewTable.GetComponent<UITable>().GetChildList())
        {
            if (child.gameObject != readMoreAppear.gameObject)
            {
                // Unity's Destroy completes only at the end of the frame, so detaching first
                // removes the child from the table at once.
                child.transform.parent = null;
                Destroy(child.gameObject);
            }
        }
        // reviewTabSize is rebuilt from zero on each pass by the CreateReview calls and the
        // additions below.
        reviewTabSize = 0;
        // The review tab's top anchor is retargeted each pass: below the album background when
        // albums exist, otherwise below the story background.
        UIWidget topSpace = reviewTab.transform.GetComponent<UIWidget>();

        IList<StoryReviewListDto> displayReview = new List<StoryReviewListDto>();
        displayReview =  StoryDetailDao.ReviewList;


        // No reviews in the response hides the whole tab; SetAlbumTab or SetStoryTab then position
        // the title panel.
        if (displayReview.Count == 0)
        {
            reviewTab.gameObject.SetActive(false);
        }
        else
        {
            reviewTab.gameObject.SetActive(true);
            if (StoryDetailDao.AlbumInfoList.Count == 0)
            {
                topSpace.topAnchor.target = storyTab.Find("TabBackground");
            }
            else
            {
                topSpace.topAnchor.target = albumTab.Find("TabBackground");
            }
            // Relative 0 attaches to the target's bottom edge; absolute -18 leaves an 18-unit gap.
            topSpace.topAnchor.relative = 0;
            topSpace.topAnchor.absolute = -18;
            // Reset and update apply the new target immediately instead of waiting for the next
            // anchor update.
            topSpace.ResetAnchors();
            topSpace.UpdateAnchors();

            UISprite background = reviewTab.Find("TabBackground").GetComponent<UISprite>();
            //色設定
            background.color = mTitleDto.BgColor1;

            //ラベル設定
            UILabel reviewNumberLabel = reviewTab.Find("ReviewLabel").GetComponent<UILabel>();
            reviewNumberLabel.text = string.Format(Message.ReviewNumber, StoryDetailDao.ReviewTotalNumber);
            reviewNumberLabel.color = mTitleDto.TextColor1;
            //アイコン設定
            reviewTab.Find("ReviewSprite").GetComponent<UISprite>().color = mTitleDto.TextColor4;
            reviewTab.Find("ReviewLineSprite").GetComponent<UISprite>().color = mTitleDto.TextColor1;

            // The index gives each review a zero-padded name: "000", "001" and so on.
            int currentIndex = 0;
            foreach (StoryReviewListDto dto in displayReview)
            {
                CreateReview(currentIndex, dto);
                currentIndex++;
            }
            // "See more" appears only when the total count is above REVIEW_DISPLAY_NUMBER (2), and
            // its height joins the tab size.
            if (StoryDetailDao.ReviewTotalNumber > REVIEW_DISPLAY_NUMBER)
            {
                UILabel labelR = readMoreAppear.Find("Label").GetComponent<UILabel>();
                labelR.text = Message.ReviewSeeMoreLabel;
                readMoreAppear.gameObject.SetActive(true);
                labelR.color = mTitleDto.TextColor1;
                readMoreAppear.Find("Line").GetComponent<UISprite>().color = mTitleDto.TextColor1;
                reviewTabSize += readMoreAppear.GetComponent<UIWidget>().localSize.y;
            }

            // The short wait lets the new rows settle before the table is repositioned and
            // measured.
            yield return new WaitForSeconds(0.1f);//タブ出したの時のdefaultClocationから本来の表示位置に

            // After the reposition the table is put back at REVIEW_LIST_POSITION (0, -44, 0).
            reviewTable.GetComponent<UITable>().Reposition();
            reviewTable.transform.localPosition = REVIEW_LIST_POSITION;//元の位置に戻す
            // The 50 units of top padding are added after the per-review sums, and the total
            // becomes the background height.
            reviewTabSize += 50f;//初期余白分
            background.height = (int)reviewTabSize;

            // タイトルボタン表示位置
            Transform titlePanel = scrollPanel.Find("TitlePanel");
            // The tab height is converted through this popup's transform to world units, and the
            // title panel is placed that far below the review tab, with a further 0.1 gap.
            Vector3 titleButtonTransform = new Vector3(0, reviewTabSize, 0);
            SetPosition(titlePanel, titlePanel.position.x, reviewTab.position.y - transform.TransformPoint(titleButtonTransform).y - 0.1f);
            // 位置調整
            scrollPanel.GetComponent<UIScrollView>().ResetPosition();
        }
    }

    /// <summary>
    /// レビュー作成処理（レビュー）
    /// </summary>
    private void CreateReview(int index, StoryReviewListDto dto)
    {
        // A null entry is skipped and adds nothing to reviewTabSize.
        if (dto == null)
        {
            return;
        }
        GameObject createReviewButton = Instantiate(reviewBase, reviewTable);
        // Three-digit names, for example index 4 gives "004".
        createReviewButton.name = index.ToString("D3");
        Transform createReviewTransform = createReviewButton.transform;
        Transform infoPanel = createReviewTransform.Find("Info");
        Transform reviewPanel = createReviewTransform.Find("Review");
        Transform buttonPanel = createReviewTransform.Find("Buttons");
        Transform attention = createReviewTransform.Find("Attention");
        GameObject reviewComment = reviewPanel.Find("ReviewComment").gameObject;

        //公表しないフラグが１の時と自動運営報告状態が２の時にレビュー部分の表示を変える処理
        attention.gameObject.SetActive(false);
        //初期値と比べて表示内容追加しているので表示領域増やす
        reviewTabSize += infoPanel.GetComponent<UIWidget>().localSize.y;

        //名前・いいね・日付ラベル処理
        UILabel nameLabel = infoPanel.Find("Name").GetComponent<UILabel>();
        UILabel LikeCountLabel = infoPanel.Find("LikeCount").GetComponent<UILabel>();
        UILabel LifeHourLabel = infoPanel.Find("Date").GetComponent<UILabel>();
        nameLabel.text = dto.Nickname;
        LikeCountLabel.text = string.Format(Message.Like + " {0}", Convert.ToString(dto.LikeCount));
        LifeHourLabel.text = dto.EditDate;
        nameLabel.color = mTitleDto.TextColor1;
        LikeCountLabel.color = mTitleDto.TextColor1;
        LifeHourLabel.color = mTitleDto.TextColor1;
        // プロフィール画像
        string profileImage = "";
        if(MasterDao.MProfileImageDao != null){
            profileImage = MasterDao.MProfileImageDao.GetProfileImage(dto.ImageId);
        }
        if (profileImage != "")
        {
            StartCoroutine(CommonWebRequest.Texture(profileImage, (texture) => {
                infoPanel.Find("Icon").gameObject.SetActive(true);
                infoPanel.Find("Icon").GetComponent<UITexture>().mainTexture = texture;
                }, 0));
            infoPanel.Find("NoImage").gameObject.SetActive(false);
        }
        else
        {
            infoPanel.Find("NoImage").gameObject.SetActive(true);
        }

        //星マーク処理
        SetReviewPanel(infoPanel, dto.RatingNumber);

        //各ラベル処理
        UILabel titleLabel = infoPanel.Find("ReviewTitle").GetComponent<UILabel>();
        UILabel commentLabel = reviewComment.GetComponent<UILabel>();
        titleLabel.text = dto.ReviewTitle;
        commentLabel.text = dto.Comment;
        titleLabel.color = mTitleDto.TextColor1;
        commentLabel.color = mTitleDto.TextColor1;

        // The comment's height is read before maxLineCount is set here, and it decides which size
        // rule below applies.
        float commentLabelSizeY = reviewComment.GetComponent<UIWidget>().localSize.y;
        // Comments are limited to 5 lines on screen; longer ones get the "read more" row.
        reviewComment.GetComponent<UILabel>().maxLineCount = 5;

        //5行以上は「続きを読む」ボタンが表示されるため分を加算する
        if (commentLabelSizeY > 156)
        {
            buttonPanel.gameObject.SetActive(true);
            buttonPanel.Find("Next").GetComponent<UILabel>().color = mTitleDto.TextColor1;
            buttonPanel.Find("Next").GetComponent<UILabel>().text = Message.StoryReviewReadNext;
        }
        //ネタバレ防止文言表示が３（SpoilFlag=１）か管理会社判定2(ReportStatus=２)が管理会社判定の場合の処理
        if (dto.SpoilFlag == FLAG_ON || dto.ReportStatus == (int)StoryReview.StoryReview.REPORTSTATUS.CONDITIONAL_ADOPTION)
        {
            // A spoiler flag or a conditional-adoption report status replaces the title, comment
            // and buttons with a notice; the judge notice takes priority over the spoiler notice.
            attention.gameObject.SetActive(true);
            //管理会社判定用に文字を表示させる
            if (dto.ReportStatus == (int)StoryReview.StoryReview.REPORTSTATUS.CONDITIONAL_ADOPTION)
            {
                GameObject judge = attention.Find("Judge").gameObject;
                judge.SetActive(true);
                UILabel judgeLabel = judge.transform.Find("Label").GetComponent<UILabel>();
                judgeLabel.text = Message.StoryReviewJudgeMessage;
                judgeLabel.color = mTitleDto.TextColor1;
                judge.GetComponent<UISprite>().color = mTitleDto.TextColor1;
                judge.transform.Find("Icon").GetComponent<UISprite>().color = mTitleDto.TextColor1;
            }
            else
            {
                GameObject spoil = attention.Find("Spoil").gameObject;
                spoil.SetActive(true);
                UILabel spoilLabel = spoil.transform.Find("Label").GetComponent<UILabel>();
                spoilLabel.text = Message.StoryReviewSpoilMessage;
                spoilLabel.color = mTitleDto.TextColor1;
                spoil.GetComponent<UISprite>().color = mTitleDto.TextColor1;
                spoil.transform.Find("Icon").GetComponent<UISprite>().color = mTitleDto.TextColor1;
            }

            // The hidden parts add no height; only the notice's height is added below.
            infoPanel.Find("ReviewTitle").gameObject.SetActive(false);
            reviewPanel.gameObject.SetActive(false);
            buttonPanel.gameObject.SetActive(false);

            //加算が大きいのでattentionの情報を使う
            reviewTabSize += attention.GetComponent<UIWidget>().localSize.y;
        }
        else if (commentLabelSizeY > 156)
        {
            // Tall comments (over 156, the REVIEW_DEFAULT_SIZE value) add 78 plus the button row.
            reviewTabSize += 78f + buttonPanel.GetComponent<UIWidget>().localSize.y;
        }
        else if (commentLabelSizeY <=40)
        {
            // Short comments (40 or less, the REVIEW_MIN_SIZE value) add a flat 20; anything
            // between adds half its height, so 100 adds 50.
            reviewTabSize += 20f;
        }
        else
        {
            reviewTabSize += commentLabelSizeY / 2f;
        }
        // Each review has its own UITable, which is laid out before it is activated.
        createReviewButton.GetComponent<UITable>().Reposition();
        createReviewButton.SetActive(true);
    }

    // タブ表示が艦砲射撃するような感じ ろーる
    public void PopupPanelFinish()
    {
        // The fade-in at the end of a reload also finishes here, but isErase is false by then, so
        // the reload is not repeated.
        if (isErase)
        {
            isErase = false;
            Redisplay(moveGstoryId);
        }
    }

    /// <summary>
    /// リスタート時の定義処理
    /// </summary>
    /// <param name="erase">リスタートのフラグ</param>
    /// <param name="gstoryId">ストーリーのID</param>
    private void RedisplayAnimation(bool erase, int gstoryId = 0)
    {
        // リスタートのフラグを入力
        isErase = erase;

        // フラグをアニメーションで使用するので変数に保存
        moveGstoryId = gstoryId;

        //引っ張る先のオブジェクトのコンポーネント
        popupPanel.gameObject.GetComponent<TweenAlpha>().enabled = true;
        // ifの中身TrueならFrom１のTo０の値をいれる
        popupPanel.gameObject.GetComponent<TweenAlpha>().from = isErase ? 1 : 0;
        popupPanel.gameObject.GetComponent<TweenAlpha>().to = isErase ? 0 : 1;
        popupPanel.gameObject.GetComponent<TweenAlpha>().duration = 0.35f;
        popupPanel.gameObject.GetComponent<TweenAlpha>().delay = 0.05f;

        // Both tweens get matching from, to, duration (0.35 s) and delay (0.05 s); erase fades 1
        // to 0, and show fades 0 to 1.
        popupPanel.gameObject.GetComponent<TweenAlpha>().ResetToBeginning();
        popupBackGround.gameObject.GetComponent<TweenAlpha>().enabled = true;
        popupBackGround.gameObject.GetComponent<TweenAlpha>().from = isErase ? 1 : 0;
        popupBackGround.gameObject.GetComponent<TweenAlpha>().to = isErase ? 0 : 1;
        popupBackGround.gameObject.GetComponent<TweenAlpha>().duration = 0.35f;
        popupBackGround.gameObject.GetComponent<TweenAlpha>().delay = 0.05f;
        popupBackGround.gameObject.GetComponent<TweenAlpha>().ResetToBeginning();
    }

    /// <summary>
    /// 前話ボタンを押したときの演出
    /// </summary>
    public void OnTapPreviousStory()
    {
        // 演出のスパム防止
        if (isRoll)
        {
            // falseはありえん
            return;
        }
        // Locks further taps until Redisplay runs after the fade-out.
        isRoll = true;
        // 艦砲射撃付きリスタート
        RedisplayAnimation(true,StoryDetailDao.GStoryinfo.BackGstoryId);
        // Records the previous-story route for event logging; the next-story handler records its
        // own route.
        EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_STORY_DETAIL_PREVIOUS);//ストーリー詳細導線
    }

    /// <summary>
    /// 次話ボタンを押したときの演出
    /// </summary>
    public void OnTapNextStory()
    {
        // 演出のスパム防止
        if (isRoll)
        {
            // falseはありえん
            return;
        }
        isRoll = true;
        // 艦砲射撃付きリスタート
        RedisplayAnimation(true,StoryDetailDao.GStoryinfo.NextGstoryId);
        EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_STORY_DETAIL_NEXT);//ストーリー詳細導線
    }

    /// <summary>
    /// ストーリーに関連する看板で個別ストーリーポップアップのリンクを押した時の 看板情報ポップアップ表示
    /// </summary>
    private void OnTapBundleInfo(int bundleId)
    {
        // The detail popup is closed, with its close-time session flags applied, before the bundle
        // popup opens.
        OnCloseButton();
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/BundleDetailPopup"), () => { })
                          .GetComponent<BundleDetailPopup>().ShowBundleDetailPopup(bundleId);
    }

    /// <summary>
    /// ストーリー開始
    /// </summary>
    /// <param name="scenarioId"></param>
    private void StartStory(int scenarioId, int chapterStoryType)
    {
        // 看板ルート情報送信
        sendTapLogOfTapBuyRouteStartStory(scenarioId);
        // 本棚を開くタスクを実行しない状態で通る
        InitBookshelfFlag();
        // Logs first, then clears flags and closes the popup, then stores the launch parameters
        // and loads the story scene.
        CommonPopupManager.ClosePopup();

        // ストーリー起動（ストーリー起動準備は別クラスで行いシーン起動のみ行う)
        SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, scenarioId);
        // The scenario id and this flag tell the story scene what to play and that it came from
        // this popup.
        SessionData.Set<int>(SessionDataKey.STORY_DETAIL_POPUP_FLAG, FLAG_ON);

        //レコメンドからストーリー 起動時始
        if (SessionData.Get<int>(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_POPUP_OPEN_FLAG, 0) == FLAG_ON) {
            // A pending "open" flag from the home popups is turned into a "story started" flag for
            // the scene that returns here.
            SessionData.Set<int>(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_POPUP_OPEN_FLAG, 0);
            SessionData.Set<int>(SessionDataKey.HOME_FEATURE_STORY_SEEMORE_POPUP_STORY_START_FLAG, FLAG_ON);
        }
        if (SessionData.Get<int>(SessionDataKey.HOME_RECOMMEND_POPUP_OPEN_FLAG, 0) == FLAG_ON)
        {
            SessionData.Set<int>(SessionDataKey.HOME_RECOMMEND_POPUP_OPEN_FLAG, 0);
            SessionData.Set<int>(SessionDataKey.HOME_RECOMMEND_POPUP_STORY_START_FLAG, FLAG_ON);
        }

        // A story missing from the master passes story type 0.
        MGstoryDto Dto = MasterDao.MGstoryDao.GetDto(StoryDetailDao.GStoryinfo.GstoryId);
        StoryHelper.SetSpecialStorySession(Dto != null ? Dto.StoryType : 0, chapterStoryType);

        // 再生モードを適用
        SessionData.Set<ScriptEngine.PlaySetting.E_PlayMode>(SessionDataKey.PLAY_MODE, StoryDetailDao.GStoryinfo.PlayMode);
        
        // The story's play mode is stored in the session before the scene load so the story scene
        // can apply it.
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }

    /// <summary>
    /// プレイ制限時の無料章ストーリー開始
    /// </summary>
    /// <param name="scenarioId"></param>
    private void StartPlayLimitFirstStory(int scenarioId)
    {
        // Shows a confirmation first; Yes resets the timed release and starts the scenario, and No
        // only closes the message.
        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(Message.Yes, () =>
        {
            // 本棚を開くタスクを実行しない状態で通る
            InitBookshelfFlag();

            CommonPopupManager.ClosePopup();
            var param = new Dictionary<string, object>
            {
                {"gstory_id", gstory}
            };
            // The reset request is started as a coroutine; the scene load below is started right
            // after, without waiting for it.
            StartCoroutine(TimeReleaseResetDao.Using(param));
            SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, scenarioId);
            SessionData.Set<int>(SessionDataKey.STORY_DETAIL_POPUP_FLAG, FLAG_ON);
            // 再生モードを適用
            SessionData.Set<ScriptEngine.PlaySetting.E_PlayMode>(SessionDataKey.PLAY_MODE, StoryDetailDao.GStoryinfo.PlayMode);
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
        }, Message.No, () =>
        {
            CommonPopupManager.ClosePopup();
        });
        // Same small-message style as the other confirmations in this class.
        CommonPopupManager.ShowSmallPopupMessage(Message.FirstRemind, null, 20, format, false, false, "[0e1438]");
    }
    /// <summary>
    /// いいカゴちゃんをクリックしたとき（ローカルで保持している情報実行）
    /// </summary>
    private void OnTapBulkEvent()
    {
        // When the download panel closes, this popup reloads so Button3 can switch to the
        // re-download label.
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Panel/BulkStoryDownloadPanel"),
            () => { Redisplay(StoryDetailDao.GStoryinfo.GstoryId); })
                          .GetComponent<BulkStoryDownloadPanel>()
                          .StartStoryDownload(StoryDetailDao.GStoryinfo.GstoryId, StoryDetailDao.GStoryinfo.TitleId);
    }

    /// <summary>
    /// クローズボタンイベント
    /// </summary>
    public void OnCloseButton()
    {
        // Bookshelf origin asks for the bookshelf popup to reopen; campaign origin only clears the
        // detail-open flag; any other origin clears both flags.
        if (isBookshelf)
        {
           // 閉じたら開いているので再度書棚ポップアップを開く処理入れる
            SessionData.Set<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, false);
            SessionData.Set<bool>(SessionDataKey.BOOKSHELFPOPUP_OPEN_FLAG, true);

        }else if (isCampaign)
        {
            // 閉じたら開いているので再度レコメンドのおすみさんが フルスクリーンになるときの処理は検知できてる
            SessionData.Set<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, false);
        }
        else
        {
            // 本棚経由じゃない場合ポップアップを抜けるだけ
            InitBookshelfFlag();
        }
        // The purchase-route tap log is cleared on every close; OnDestroy clears it again.
        clearTapLogOfBuyRoute();        /*看板購入導線タップログ情報削除*/

        // とにかくお気に入り情報をホームとポップアップに渡してポップアップを閉じます
        SessionData.Set<Dictionary<int, int>>(SessionDataKey.HOME_RECOMMEND_POPUP_FAVORITE_DIC, changeFavoriteDic);
        // The favorite changes are handed over through the session just before closing, so the
        // receiving screen can refresh its favorite markers.
        CommonPopupManager.ClosePopup();
    }


    /// <summary>
    /// お気に入りトグルイベント
    /// </summary>
    public void OnFavoriteEvent()
    {
        // Runs as a coroutine because the toggle waits for the server's reply.
        StartCoroutine(FavoriteTask());
    }

    /// <summary>
    /// お気に入り表示切り替え＆通信処理
    /// </summary>
    IEnumerator FavoriteTask()
    {
        // Sends the current flag; the server returns the new state, which replaces favorite.
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("favorite_flag", favorite.ToString());
        sendDic.Add("gstory_id", gstory.ToString());

        yield return StartCoroutine(FavoriteUpdateDao.Using("/api/story_favorite_api.php", sendDic));
        // The UI follows the server's flag, not a local toggle.
        favorite = FavoriteUpdateDao.FavoriteFlag;

        if (favorite == FAVORITE_ON)
        {
            informationPanel.Find("Button3/Label").GetComponent<UILabel>().text = Message.RemoveFromCart;
            informationPanel.Find("Button3/MarkSprite").GetComponent<UISprite>().spriteName = "story_detail_icon_pin_2";
        }
        else
        {
            informationPanel.Find("Button3/Label").GetComponent<UILabel>().text = Message.AddToCart;
            informationPanel.Find("Button3/MarkSprite").GetComponent<UISprite>().spriteName = "story_detail_icon_pin_1";
        }

        // Only the latest flag per story is kept, so toggling twice records the final state.
        if (changeFavoriteDic.ContainsKey(gstory))
        {
            changeFavoriteDic[gstory] = favorite;
        }
        else
        {
            changeFavoriteDic.Add(gstory, favorite);
        }
    }

    /// <summary>
    /// 静止画クリック処理(ムービー再生クリック）
    /// </summary>
    public void OnTapThumbnailMovie(string downloadFileName)
    {
        // An empty file name does nothing; otherwise the session is set up so the movie returns to
        // the current scene and the detail popup is suppressed then reopened for this story.
        string movieFilename = downloadFileName;
        // The current scene name falls back to HomeScene when none is stored.
        if (movieFilename != "")
        {
            // ムービー終了後の遷移先＝現在のシーン情報
            SessionData.Set(SessionDataKey.MOVIE_RETURN_SCENE, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene));
            InitBookshelfFlag();
            // ムービー再生によるストーリー詳細ポップアップ表示の抑止フラグON
            SessionData.Set(SessionDataKey.STORY_DETAIL_POPUP_FROM_MOVIE_FLAG, FLAG_ON);
            // ムービー再生によるストーリー詳細ポップアップ表示のGstoryId保持
            SessionData.Set(SessionDataKey.MOVIE_GSTORY_ID, gstory);
            // The movie plays through DownloadMoviePanel, with the title id passed as a string.
            var DownLoadMoviePanel = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Panel/DownloadMoviePanel"), null);
            DownLoadMoviePanel.GetComponent<DownloadMoviePanel>().LocalMoviePlay(movieFilename, titleId.ToString());
        }
    }

    /// <summary>
    /// 静止画クリック処理（サムネイルポップアップ表示）
    /// </summary>
    public void OnTapThumbnail(string downloadFileName)
    {
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/AlbumDownloadPopup"), null).GetComponent<AlbumDownloadPopup>()
                          .SetThumnailTexture(downloadFileName, true);
    }

    /// <summary>
    /// サムネイルタッチボイスクリック処理（タッチボイスサムネイルポップアップ表示）
    /// </summary>
    public void OnTapThumbnailTouchVoice(string downloadFileName, IList<TouchVoiceInfoDto> touchVoiceInfoList)
    {
        // The touch-voice data is passed only when the list is non-null.
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/TouchVoicePopup"), null);
        popup.GetComponent<TouchVoicePopup>().SetThumnailTexture(downloadFileName);

        if(touchVoiceInfoList != null)
        {
            popup.GetComponent<TouchVoicePopup>().SetTouchVoiceInfoDto(touchVoiceInfoList);
        }
    }
    
    /// <summary>
    /// Tutorial背景のタッチイベント
    /// </summary>
    public void OntapTutorialBackground()
    {
        // The first tap replaces message 1 with message 2 and moves the chapter mask onto the
        // first episode cell; any later tap hides the tutorial.
        var tutorialObj = transform.Find("TutorialPanel").gameObject;
        // The counter is never reset, so after the first tap every later tap takes the closing
        // branch.
        if (tutorialCnt == 0)
        {
            tutorialObj.transform.Find("MessageLabel1").gameObject.SetActive(false);
            var label2 = tutorialObj.transform.Find("MessageLabel2");
            label2.gameObject.SetActive(true);
            label2.Find("Label").GetComponent<UILabel>().text = Message.TutorialMessage2;
            transform.Find("TutorialMask").gameObject.SetActive(false);
            transform.Find("TutorialChapterMask").gameObject.SetActive(true);
            // With no episode cells, message 2 appears without being moved or animated.
            var grid = storyGrid.GetComponent<UIGrid>();
            if (grid.GetChildList().Count > 0)
            {
                 // The mask is placed on the first episode cell, and the message sits 0.2 above
                 // it.
                 SetPosition(transform.Find("TutorialChapterMask"), grid.GetChild(0).position.x, grid.GetChild(0).position.y);
                SetPosition(label2, label2.position.x, grid.GetChild(0).position.y + 0.2f);
                // チュートリアルのポジションアニメーション実行
                var tutorialTween = label2.GetComponent<TutorialTween>();
                tutorialTween.Reposition();
                tutorialTween.enabled = true;
            }
        }
        else
        {
            tutorialObj.SetActive(false);
            transform.Find("TutorialChapterMask").gameObject.SetActive(false);
        }
        // Incremented on every tap, including the closing one.
        tutorialCnt++;
    }

    /// <summary>
    /// プレイ制限Tutorial背景のタッチイベント
    /// </summary>
    public void OntapPlayLimitTutorialBackground()
    {
        var tutorialObj = transform.Find("PlayLimitTutorialPanel").gameObject;
        // The first tap switches to mask 2 and message 2; the second tap hides the panel and saves
        // the tutorial as seen.
        if (playLimitTutorialCnt == 0)
        {
            transform.Find("PlayLimitTutorialMask1").gameObject.SetActive(false);
            transform.Find("PlayLimitTutorialMask2").gameObject.SetActive(true);
            tutorialObj.transform.Find("MessageLabel1").gameObject.SetActive(false);
            tutorialObj.transform.Find("MessageLabel2").gameObject.SetActive(true);
            tutorialObj.transform.Find("MessageLabel2").Find("Label").GetComponent<UILabel>().text = Message.PlayLimitTutorialMessage2;
            var tutorialTween = tutorialObj.transform.Find("MessageLabel2").GetComponent<TutorialTween>();
            tutorialTween.Reposition();
            tutorialTween.enabled = true;
        }
        else
        {
            tutorialObj.SetActive(false);
            transform.Find("PlayLimitTutorialMask2").gameObject.SetActive(false);
            // The play-limit tutorial is marked seen only here, so a user who leaves before the
            // second tap sees it again.
            StartCoroutine(TutorialUpdateDao.Using(TutorialType.StoryDetailPopupPlayLimitFirstTime, true, 0));
        }
        playLimitTutorialCnt++;
    }

    /// <summary>
    /// プレイ制限後Tutorial背景のタッチイベント
    /// </summary>
    public void OntapPlayLimitAfterTutorialBackground()
    {
        // Closes the post-limit tutorial in one tap; it was already marked seen when shown.
        transform.Find("PlayLimitAfterTutorialPanel").gameObject.SetActive(false);
        transform.Find("PlayLimitTutorialMask3").gameObject.SetActive(false);
    }

    /// <summary>
    /// お気に入り画像のセット処理
    /// </summary>
    /// <param name="favoriteFlag">お気に入りフラグ</param>
    /// <param name="playAnimationFlag">アニメーションを再生するかどうか</param>
    private void SetFavoriteImage(int favoriteFlag, bool playAnimationFlag)
    {
        FavoriteButtonController favoritecontroller = GetComponentInChildren<FavoriteButtonController>();
        switch (favoriteFlag)
        {
            case (FAVORITE_OFF) :
                // trueアニメーションの再生を行う falseは行わない
                favoritecontroller.SetFavoriteOff(playAnimationFlag);
                break;
            case (FAVORITE_ON) :
                // trueアニメーションの再生を行う falseは行わない
                favoritecontroller.SetFavoriteOn(playAnimationFlag);
                break;
        }
    }

    /// <summary>
    /// 漫画再び表示ストーリ、お気に入りを取られた場合の処理
    /// </summary>
    /// <param name="gstoryId">ストーリーのgstoryId</param>
    public void Redisplay(int gstoryId)
    {   
        // Reopening any story clears the spam lock set by the previous and next taps.
        isRoll = false;
        // Each origin writes its session keys before reloading, so the popup reopens from the same
        // origin after a scene change.
        if (isBookshelf)
        {
            SessionData.Set(SessionDataKey.BOOKSHELF_SELECT_STORY_ID, gstoryId);
            SessionData.Set(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, true);
            StartCoroutine(ShowStoryPopupTask(gstoryId));
        }
        else if (isCampaign)
        {
            SessionData.Set(SessionDataKey.BOOKSHELFPOPUP_OPEN_FLAG, false);
            SessionData.Set(SessionDataKey.CAMPAIGN_SELECT_STORY_ID, gstoryId);
            SessionData.Set(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, true);
            StartCoroutine(ShowStoryPopupTask(gstoryId));
        }
        else
        {
            // The default path clears both bookshelf flags and reloads.
            InitBookshelfFlag();
            StartCoroutine(ShowStoryPopupTask(gstoryId));
        }
    }
    /// <summary>
    /// Sets local x and y and keeps local z.
    /// </summary>
    private void SetLocalPosition (Transform t,float x,float y)
    {
        Vector3 localTransform = t.localPosition;
        localTransform.x = x;
        localTransform.y = y;
        t.localPosition = localTransform;
    }

    /// <summary>
    /// World-space counterpart of SetLocalPosition; keeps world z.
    /// </summary>
    private void SetPosition(Transform t, float x, float y)
	{
		Vector3 localTransform = t.position;
		localTransform.x = x;
		localTransform.y = y;
		t.position = localTransform;
	}

    /// <summary>
    /// レビューの星と評価数を表示する
    /// </summary>
    /// <param name="target">親オブジェクト</param>
    private void SetReviewPanel(Transform target, float score)
    {
        // Panels with a Label child (the information panel's rating) use TextColor1 for both stars
        // and label; others (review rows) use TextColor4.
        Transform panel = target.Find("ReviewPanel");
        Color color = mTitleDto.TextColor4;

        //ラベルがある場合は色を変える
        if (panel.Find("Label") != null)
        {
            color = mTitleDto.TextColor1;
            panel.Find("Label").GetComponent<UILabel>().color = color;
        }

        // Each of the five star outlines and fills gets the same colour.
        SetReviewColor(panel.Find("Review1"),color);
        SetReviewColor(panel.Find("Review2"),color);
        SetReviewColor(panel.Find("Review3"),color);
        SetReviewColor(panel.Find("Review4"),color);
        SetReviewColor(panel.Find("Review5"),color);

        // デフォルトで０ 平均値以下：０＜平均値＜前の整数：1整数 小数点あり
        //平均値以上でかつ次の整数よりも小さい場合：前の整数

        SetFillAmount(panel.Find("Review1/Filled").GetComponent<UISprite>(),score,1);
        SetFillAmount(panel.Find("Review2/Filled").GetComponent<UISprite>(), score, 2);
        SetFillAmount(panel.Find("Review3/Filled").GetComponent<UISprite>(), score, 3);
        SetFillAmount(panel.Find("Review4/Filled").GetComponent<UISprite>(), score, 4);
        SetFillAmount(panel.Find("Review5/Filled").GetComponent<UISprite>(), score, 5);
    }

    /// <summary>
    /// レビューのスター設定
    /// </summary>
    /// <param name="review">星オブジェクト</param>
    /// <param name="setColor">変更色</param>
    private void SetReviewColor(Transform review, Color setColor)
    {
        review.GetComponent<UISprite>().color = setColor;
        review.Find("Filled").GetComponent<UISprite>().color = setColor;
    }

    /// <summary>
    /// Fill for star n: full when score &gt;= n, the fraction part when n-1 &lt;= score &lt; n, and
    /// empty below; for 3.5, stars 1 to 3 are full, star 4 is half and star 5 is empty.
    /// </summary>
    private void SetFillAmount(UISprite sprite,float score,int review)
    {
        float resultFill = 0;
        // An exact whole score fills the matching star here, before the fractional case can give
        // score % 1 = 0.
        if (score >= review)
        {
            resultFill = 1;
        }else if (score >= review-1 & score <= review)
        {
            // score % 1 keeps the part after the point, for example 3.5 % 1 = 0.5.
            resultFill = score % 1;
        }else if (score <= review)
        {
            resultFill = 0;
        }
        sprite.fillAmount = resultFill;
    }

    /// <summary>
    /// Sets the base colour, a shadow at alpha 0.75, and the label colour; the button must have
    /// Shadow and Label children.
    /// </summary>
    private void SetShadowButtonColor(Transform button, Color bgColor,Color shColor, Color cpColor)
    {
        button.GetComponent<UISprite>().color = bgColor;
        button.Find("Shadow").GetComponent<UISprite>().color = shColor;
        button.Find("Shadow").GetComponent<UISprite>().alpha = 0.75f;
        button.Find("Label").GetComponent<UILabel>().color = cpColor;
    }

    /// <summary>
    /// Clears both flags so that neither the bookshelf nor the detail popup reopens on return.
    /// </summary>
    private void InitBookshelfFlag()
    {
        // 本棚を開くタスクを実行しない状態で通る
        SessionData.Set<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, false);
        SessionData.Set<bool>(SessionDataKey.BOOKSHELFPOPUP_OPEN_FLAG, false);
    }

    private void rollControl()
    {
    }

    //--------------------------------
    // ベストストーリー
    //--------------------------------
    /// <summary>
    /// ベストストーリーボタン押下
    /// </summary>
    public void OnTapBestStory()
    {
        // Opens the rank list and highlights the current rank's entry in translucent pink.
        bestStoryPanel.gameObject.SetActive(true);
        // 状態リセット
        Transform rankPanel = ChangeBestStoryPanelRank();
        // Both the background colour and the button's default colour are set, so the highlight
        // survives hover and press states.
        rankPanel.Find("Bg").GetComponent<UISprite>().color = new Color(0.80784315f, 0.32156864f, 0.5882353f, 0.47843137f);
        rankPanel.GetComponent<UIButton>().defaultColor = new Color(0.80784315f, 0.32156864f, 0.5882353f, 0.47843137f);
    }

    /// <summary>
    /// ベスト未設定ボタン押下
    /// </summary>
    public void SelectBestUnselected()
    {
        // The four public methods are tap handlers that map to ranks 0 to 3.
        SelectBest(0);
    }

    public void SelectBest1()
    {
        SelectBest(1);
    }

    public void SelectBest2()
    {
        SelectBest(2);
    }

    public void SelectBest3()
    {
        SelectBest(3);
    }

    /// <summary>
    /// ベスト選択
    /// </summary>
    /// <param name="bestType"></param>
    private void SelectBest(int bestType)
    {
        // 状態リセット
        Transform rankPanel = ChangeBestStoryPanelRank();
        // rankPanel was looked up with the old rank, so the previous highlight is cleared before
        // bestStoryRank changes.
        rankPanel.Find("Bg").GetComponent<UISprite>().color = PortalConfig.COLOR_WHITE;
        rankPanel.GetComponent<UIButton>().defaultColor =  PortalConfig.COLOR_WHITE;

        // The icon and the server update both read the new rank.
        bestStoryRank = bestType;
        ChangeBestStoryIcon();
        // The server update is started and the list closes at once, without waiting for the reply.
        StartCoroutine(SetBestStoryTask());
        OnTapBestStoryCancel();
    }

    /// <summary>
    /// 現在のランクに対応する選択パネル取得
    /// </summary>
    private Transform ChangeBestStoryPanelRank()
    {
        // Rank 0, or any value outside 1 to 3, maps to the "Unselected" entry.
        Transform rankPanel = bestStoryPanel.Find("BestListPopup/Unselected");
        switch (bestStoryRank)
        {
            case BEST_RANK_1:
                rankPanel = bestStoryPanel.Find("BestListPopup/Best1");
                break;
            case BEST_RANK_2:
                rankPanel = bestStoryPanel.Find("BestListPopup/Best2");
                break;
            case BEST_RANK_3:
                rankPanel = bestStoryPanel.Find("BestListPopup/Best3");
                break;
        }
        return rankPanel;
    }

    /// <summary>
    /// ベストストーリーアイコン切り替え
    /// </summary>
    private void ChangeBestStoryIcon()
    {
        UISprite markSprite = buttonBestStory.Find("MarkSprite").GetComponent<UISprite>();
        UISprite defaultSprite = buttonBestStory.Find("DefaultSprite").GetComponent<UISprite>();

        // A set rank shows the rank icon; unset shows the default sprite in TextColor1.
        if (bestStoryRank != BEST_RANK_UNSELECTED)
        {
            // The sprite name is the prefix plus the rank, for example rank 2 gives
            // "rank_icon_02".
            string iconName = BEST_RANK_ICON_NAME + bestStoryRank.ToString();
            markSprite.spriteName = iconName;
            markSprite.gameObject.SetActive(true);
            defaultSprite.gameObject.SetActive(false);
        }
        else
        {
            defaultSprite.color = mTitleDto.TextColor1;
            defaultSprite.gameObject.SetActive(true);
            markSprite.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// ベストストーリーランキング選択パネルキャンセル
    /// </summary>
    public void OnTapBestStoryCancel()
    {
        // The list is hidden and its fade tween is rewound and played forward, ready for the next
        // opening.
        bestStoryPanel.gameObject.SetActive(false);
        TweenAlpha tweenAlpha = bestStoryPanel.Find("BestListPopup").GetComponent<TweenAlpha>();
        tweenAlpha.from = 0;
        tweenAlpha.to = 1;
        tweenAlpha.duration = 0.2f;
        tweenAlpha.ResetToBeginning();
        // Fades from 0 to 1 over 0.2 s.
        tweenAlpha.PlayForward();
    }


    /// <summary>
    /// ベストストーリー設定タスク
    /// </summary>
    IEnumerator SetBestStoryTask()
    {
        // API
        Dictionary<string, object> sendDicBundleBuy = new Dictionary<string, object>();
        // Sends the story id and the new rank, where 0 clears the best story.
        sendDicBundleBuy.Add("gstory_id", StoryDetailDao.GStoryinfo.GstoryId);
        sendDicBundleBuy.Add("rank", bestStoryRank);
        string responseData = "";

        // 通信
        IEnumerator process = CommonWebRequest.Api("/api/best_story_regist_api.php", sendDicBundleBuy,
                                                   (response) => { responseData = response; });
        // Steps the API enumerator one frame at a time until it ends.
        while (process.MoveNext())
        {
            yield return null;
        }
    }
    // 吹き出し表示後一定時間後の表示用のコールチン
    IEnumerator DelayBalloonAnimation(float wailtTime, Action action)
    {
        // Waits the given number of seconds, then runs the action once.
        yield return new WaitForSeconds(wailtTime);
        action();
    }
    /// <summary>
    /// シェアボタンアクション
    /// </summary>
    public void OnTapShereButton()
    {
       // Shares the story name through the SNSShare component on the share button.
       scrollPanel.Find("SNSPanel/ShareButton").GetComponent<SNSShare>().ShareSNS(StoryDetailDao.GStoryinfo.GstoryName);
    }

    public void OnTapGiftButton()
    {
       
        // Asks for confirmation first; Yes clears the bookshelf flags, closes this popup and opens
        // the gift popup, while No only closes the message.
        string message = string.Format(Message.GiftRemind, StoryDetailDao.GStoryinfo.GstoryName);

        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(Message.Yes, () =>
        {
            InitBookshelfFlag();
            CommonPopupManager.ClosePopup();
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GiftPopup"), null).GetComponent<GiftPopup>().ShowPopup();
        }, Message.No, () =>
        {
            CommonPopupManager.ClosePopup();
        });
        CommonPopupManager.ShowSmallPopupMessage(message, null, 20, format, false, false, "[0e1438]");
    }

    void OnDestroy()
    {
        // Clears the purchase-route tap log even when the popup is destroyed without
        // OnCloseButton.
        clearTapLogOfBuyRoute();        //看板購入導線タップログ情報削除の保険
    }

    /// <summary>
    /// タッチボイスアルバム表示
    /// </summary>
    private bool isTouchVoiceAlbum(AlbumInfoDto dto)
    {
        return false;
    }

    // タップログその１（ストーリー詳細ポップアップから看板購入導線起動）
    void sendTapLogOfTapStoryDetailFromHome(int storyId)
    {
        // ホームタブが取得済みである場合（ホームからの導線）
        if (SessionData.Get<int>(SessionDataKey.TAPLOG_HOME_TAB_ID, 0) != 0)
        {
            //例「101#タイトルポップアップから006番のタイトル01号をタップした時」
            string postStr = string.Format(Message.TapStoryDetailFromHome, SessionData.Get<int>(SessionDataKey.TAPLOG_HOME_TAB_ID, 0), storyId);
            // Sent only when a home tab id is stored; the message is formatted with the tab id and
            // the story id.
            StartCoroutine(LogCallDao.DoLogCallPostAPI(postStr, LogCallDao.LOG_TYPE.TAPLOG, 0f));
        }
    }

    // タップログその２（看板購入導線）
    void sendTapLogOfTapBuyRouteStartStory(int scenarioId)
    {
        // Sent only for unpurchased stories and only when a purchase-route id is stored; the
        // message includes the route, the story and the scenario.
        if (StoryDetailDao.GStoryinfo.StoryExCompFlag == 0)
        {
            // 購入導線が発火している場合（ホーム・ストーリー詳細からの導線）
            if (SessionData.Get<int>(SessionDataKey.TAPLOG_BUY_ROUTE, 0) != 0)
            {
                //例「101#タイトルポップアップから002-1-1←ストーリー選択をした時に005番のリワード画面に遷移」
                string postStr = string.Format(Message.TapBuyRouteStartStory,   SessionData.Get<int>(SessionDataKey.TAPLOG_BUY_ROUTE, 0),
                                                                                gstory,
                                                                                scenarioId);
                // The last argument here is 1f; the home-tab log passes 0f.
                StartCoroutine(LogCallDao.DoLogCallPostAPI(postStr, LogCallDao.LOG_TYPE.TAPLOG, 1f));
            }
        }
    }

    // タップログその３（看板購入導線クリア情報）
    void clearTapLogOfBuyRoute()
    {
        // 購入導線が発火している場合（ホーム・ストーリー詳細からの導線）
        SessionData.Set<int>(SessionDataKey.TAPLOG_BUY_ROUTE, 0);
    }

    //-------------------------------------------------------------------
    // レビュー機能

    /// <summary>
    /// 表示レビュー数
    /// </summary>
    private const int REVIEW_DISPLAY_NUMBER = 2;
    /// <summary>
    /// レビュー初期値
    /// </summary>
    private const int REVIEW_DEFAULT_LINE = 5;
    /// <summary>
    /// レビュー初期サイズ
    /// </summary>
    private const int REVIEW_DEFAULT_SIZE = 156;

    /// <summary>
    /// レビューコメント最低サイズ
    /// </summary>
    private const int REVIEW_MIN_SIZE = 40;
    /// <summary>
    /// ポイントアイコンの名前
    /// </summary>
    private const string ICON_POINT_NAME = "story_detail_icon_point";
    /// <summary>
    /// レビュー一覧を表示するストーリーのID
    /// </summary>
    private int displayReviewId;

    /// <summary>
    /// レビュータブサイズ
    /// </summary>
    private float reviewTabSize = 0;




    /// <summary>
    /// レビュー機能が無効な場合のレビュー関連オブジェクト非表示処理
    /// </summary>
    private void SetReview()
    {
        // Hides the review button, the best-story button and the review tab when reviews are
        // disabled; SetReivewTab is also skipped by its caller in that case.
        if(! MasterDao.FunctionDao.isEnableReview())
        {
            Transform review = informationPanel.Find("ReviewButton");
            if(review != null)
            {
                review.gameObject.SetActive(false);
            }
            // buttonBestStory must already be assigned, which SetInformationPanel does.
            buttonBestStory.gameObject.SetActive(false);
            reviewTab.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// オリジナルのボタン化
    /// </summary>
    private void SetOriginalShereButton()
    {
        Transform transform = SNSBase.transform.Find("ShareButton");
        Vector3 local = transform.transform.localPosition;
        local.x = -55.0f;
        transform.transform.localPosition = local;

        transform.GetComponent<UISprite>().width = 82;
        transform.Find("Label").GetComponent<UILabel>().fontSize = 22;
        transform.Find("Label").GetComponent<UILabel>().width = 110;

        Vector3 localM = transform.Find("MarkSprite").transform.localPosition;
        localM.x = -22.0f;
        transform.Find("MarkSprite").transform.localPosition = localM;

        transform.Find("Shadow").GetComponent<UISprite>().width = 82;
    }

    /// <summary>
    /// シェアボタン化
    /// </summary>
    private void SetShereButton()
    {
        Transform transform = SNSBase.transform.Find("ShareButton");
        Vector3 local = transform.transform.localPosition;
        local.x = -5.0f;
        transform.transform.localPosition = local;

        transform.GetComponent<UISprite>().width = 175;
        transform.Find("Label").GetComponent<UILabel>().fontSize = 32;
        transform.Find("Label").GetComponent<UILabel>().width = 256;

        Vector3 localM = transform.Find("MarkSprite").transform.localPosition;
        localM.x = -61.0f;
        transform.Find("MarkSprite").transform.localPosition = localM;

        transform.Find("Shadow").GetComponent<UISprite>().width = 175;
    }
}
