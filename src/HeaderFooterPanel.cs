/*
 * Runs the shared header and footer bar of every scene except the top scene. Awake attaches helper
 * components, and Start caches child widgets by path and fills in the scene name, points, hearts
 * and the unlimited-ticket label. Each frame, Update copies point and heart totals from UserDao
 * into the labels, ticks the ticket countdown, and recomputes the footer badges from HomeDao,
 * SessionData and VCPermanentData. The footer handlers either load a scene or open a popup; the
 * home, bookshelf and mypage handlers first give way to a gacha bonus-chance popup. The tutorial
 * coroutines show one balloon message at a time and then poll until that label is hidden; closing
 * the general balloon can start the chain of startup web-view popups, which the num field steps
 * through.
 */
using TorneRia.Util;
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using SolteDor;

/// <summary>
/// The serialized Transforms below must be assigned in the inspector, because Start, SetColor and
/// the tutorial methods dereference them and call Find on them directly.
/// </summary>
public class HeaderFooterPanel : MonoBehaviour
{
    /// <summary>
    /// Root of the header bar. Start resolves the scene name, point, heart and unlimited-ticket
    /// widgets under it by child path, and SetColor retints it.
    /// </summary>
    [SerializeField]
    private Transform header;
    /// <summary>
    /// Root of the footer bar. It holds the five navigation buttons whose badges, enabled state and
    /// colors this class changes.
    /// </summary>
    [SerializeField]
    private Transform footer;

    /// <summary>
    /// Shared balloon panel used by ShowTutorial. Each branch activates exactly one of its message
    /// labels, and its wait loop polls that label's own active flag.
    /// </summary>
    [SerializeField]
    private Transform tutorialPanel; //汎用チュートリアル
    [SerializeField]
    private Transform unlimitedTicketTutorialPanel; //読み放題チュートリアル
    [SerializeField]
    private Transform campaignPanel;
    [SerializeField]
    private Transform storyReviewPanel;

    /// <summary>
    /// Highlight masks that the tutorial steps place with SetLocalPosition. OntapTutorialBackground
    /// hides every one of them except mask3, which only the unlimited-ticket tutorial methods
    /// toggle.
    /// </summary>
    [Header("Mask")]
    [SerializeField]
    private Transform mask; // 吹出しマスク
    [SerializeField]
    private Transform mask2; //吹出しマスク
    [SerializeField]
    private Transform mask3; //読み放題のマスク
    [SerializeField]
    private Transform mask5; //吹出しマスク - 撥予約 -
    [SerializeField]
    private Transform mask6; //吹出しマスク
    [SerializeField]
    private Transform mask7; //吹出しマスク
    [SerializeField]
    private Transform maskBeginnerItem; //吹き出しマスク

    /// <summary>
    /// These widget references are cached in Start and stay null until then, so the label writes in
    /// Update depend on Start having run first.
    /// </summary>
    private UILabel mSceneNameLabel;    // シーン名ラベル
    private UILabel mPointLabel;        // ポイントラベル
    private UILabel mHeartLabel;        // ハートラベル
    private Transform mUnlimitedTicket;    // 読み放題ラベル
    private Transform mInfoBadge;       // インフォボタンバッジ
    private Transform mChallengeBadge;  // チャレンジボタンバッジ
    private Transform mChallengeClearBadge;  // チャレンジボタンクリアバッジ
    private Transform mVipBadge;        // マイルームボタンバッジ
    private Transform mComepelMessageBadge; // 通常メッセージバッジ
    private Transform mTrialBadge;      // 回転ずし無料バッジ
    private Transform mYourBirthdayMessageBallon;      //（自分の）誕生日メッセージバッジ
    private Transform mHisBirthdayMessageBallon;       //（彼の）誕生日メッセージバッジ

    /// <summary>
    /// The name is kept apart from the label so that a name passed to SetSceneName before Start is
    /// still shown, because Start copies it into mSceneNameLabel.
    /// </summary>
    private String mSceneName; // シーン名
    /// <summary>
    /// These hold the last values written to the labels; Update compares them with UserDao each
    /// frame and rewrites the text only when a value changed.
    /// </summary>
    private int mPoint; // ポイント
    private int mHeart; // ハート

    /// <summary>
    /// Index into the startup popup list. OpenPopup advances it each time an entry is closed or
    /// skipped, and it is never reset in this class, so the chain resumes from where it stopped.
    /// </summary>
    private int num;

    // チャレンジ開始日時
    private DateTime challengeStartDate = DateTime.MinValue;

    // 読み放題期間
    static DateTime limitTime;
    /// <summary>
    /// Local running clock for the countdown. SetUnlimitedTicket sets it from server time and
    /// CountDown advances it each frame; limitTime above is static and outlives this instance.
    /// </summary>
    DateTime nowTime;
    /// <summary>
    /// Remaining ticket time, limitTime minus nowTime, recomputed on every CountDown call.
    /// </summary>
    TimeSpan diffTime;

    //カウントダウンフラグ
    bool isCountDownFlag;

    /// <summary>
    /// Static copy of the last ticked clock. Start seeds a new panel's nowTime from it, so a panel
    /// created in a later scene continues from that time instead of re-reading the server value.
    /// </summary>
    public static DateTime nowTimeDelta;

    // ホーム画面コントローラー
    private HomeSceneController homeSceneController;

    /// <summary>
    /// Instance accessor for the static nowTimeDelta.
    /// </summary>
    public DateTime _nowTimeDelta
    {
        get { return nowTimeDelta; }
    }


    enum ImageType : int
    {
        DEFAULT = 1,
        VOLUSER = 2,
    }

    // 初期化処理前にコールされる
    void Awake()
    {

        // マイページ表示時に表示する背景
        if (SceneManager.GetActiveScene().name != SceneName.TopScene.ToString())
        {

            // The campaign and story-review components are added here only in portrait
            // orientation.
            if (SetResolution.IsScreenPortrait())
            {
                //キャンペーン
                this.gameObject.AddComponent<CampaignPanel>();

                //回転ずし
                this.gameObject.AddComponent<StoryReviewPanel>();
            }

            // Looked up only outside the top scene. OntapTutorialBackground calls ShowScrollBar on
            // it, so that path needs a HomeSceneController in the scene.
            homeSceneController = FindObjectOfType<HomeSceneController>();
            // gachaHelper is assigned only here, so OnHomeButton, OnBookshelfButton and
            // OnMypageButton depend on Awake having run outside the top scene.
            gachaHelper = gameObject.AddComponent<GachaEventHelper>();
        }
    }

    // 描画前とアップデート処理前に呼ばれる
    private void Update()
    {

        // All per-frame work is skipped in the top scene, which matches Awake leaving the helpers
        // unset there.
        if (SceneManager.GetActiveScene().name != SceneName.TopScene.ToString())
        {

            // ポイントに変化が合った場合は新しいポイントを表示する
            if (mPoint != UserDao.TotalPoint)
            {

                // ポイントの更新
                mPoint = UserDao.TotalPoint;
                mPointLabel.text = mPoint.ToString();
            }

            // ハートに変化が合った場合は新しいハート数を表示する
            if (mHeart != UserDao.Heart)
            {

                // ハートの更新
                mHeart = UserDao.Heart;
                mHeartLabel.text = mHeart.ToString();
            }

            // Start or SetUnlimitedTicket sets this flag, and CountDown clears it once the limit
            // has passed.
            if (isCountDownFlag)
            {
                //カウントダウンSS
                CountDown();
            }

            // The badges are recomputed every frame rather than on events, so changes to HomeDao,
            // SessionData or stored values show on the next frame.
            SetInfoBadge();
            SetChallengeBadge();
            SetVipBadge();
        }
    }

    // 初回処理
    void Start()
    {

        // The child paths must match the prefab. Find returns null for a missing child, and
        // calling GetComponent on that null throws here.
        mSceneNameLabel = header.transform.Find("SceneNameLabel").GetComponent<UILabel>();
        mPointLabel = header.transform.Find("PointLabel").GetComponent<UILabel>();
        mHeartLabel = header.transform.Find("HeartLabel").GetComponent<UILabel>();
        mUnlimitedTicket = header.transform.Find("UnlimitedTicketLabel");

        // Badge objects under the footer buttons. The Set*Badge methods toggle them from Update
        // every frame.
        mInfoBadge = footer.transform.Find("MypageButton/Badge");
        mChallengeBadge = footer.transform.Find("ChallengeButton/Badge");
        mChallengeClearBadge = footer.transform.Find("ChallengeButton/ClearBadge");
        mVipBadge = footer.transform.Find("VipButton/Badge");
        mComepelMessageBadge = footer.transform.Find("VipButton/CompelMessageBadge");
        mTrialBadge = footer.transform.Find("VipButton/TrialBadge");
        mYourBirthdayMessageBallon = footer.transform.Find("VipButton/YourBirthdayBallon");
        mHisBirthdayMessageBallon = footer.transform.Find("VipButton/HisBirthdayBallon");

        // シーン名の設定
        mSceneNameLabel.text = mSceneName;

        // ポイントの設定
        mPoint = UserDao.TotalPoint;
        mPointLabel.text = mPoint.ToString();


        // ハートの設定
        mHeart = UserDao.Heart;
        mHeartLabel.text = mHeart.ToString();

        // Skin colors are applied only outside the top scene and only when the skin function is
        // enabled in master data; otherwise the prefab's own colors stay.
        if (SceneManager.GetActiveScene().name != SceneName.TopScene.ToString() && MasterDao.FunctionDao.isEnableSkin())
        {
            SetColor();
        }

        // The ticket label is hidden first, so it stays hidden unless a regular or beginner ticket
        // has TicketUseStatus 1.
        mUnlimitedTicket.gameObject.SetActive(false);
        //読み放題チケットの初期化
        if ((UserDao.UnlimitedTicketInfo != null && UserDao.UnlimitedTicketInfo.TicketUseStatus == 1)
            || (UserDao.UsedBeginnerTicketData != null && UserDao.UsedBeginnerTicketData.TicketUseStatus == 1))
        {

            // With a beginner ticket in use, the collider on the label's back is disabled, so that
            // area no longer receives taps.
            if (UserDao.UsedBeginnerTicketData != null && UserDao.UsedBeginnerTicketData.TicketUseStatus == 1)
            {
                mUnlimitedTicket.Find("UnlimitedTicketBack").GetComponent<BoxCollider>().enabled = false;
            }

            // Start parses no server times. It resumes from the static nowTimeDelta and counts
            // toward the static limitTime set by an earlier SetUnlimitedTicket call.
            nowTime = nowTimeDelta;
            //ラベル表示
            mUnlimitedTicket.gameObject.SetActive(true);
            // The coupon-new balloon is hidden whenever the ticket label is shown.
            header.transform.Find("CampaignButton/CouponNewBalloon").gameObject.SetActive(false);

            //カウントダウンSS
            isCountDownFlag = true;
        }
    }

    /// <summary>
    /// カウントダウン
    /// </summary>
    public void CountDown()
    {
        // The clock advances by Time.deltaTime, so a changed Time.timeScale also changes how fast
        // the countdown runs.
        nowTime = nowTime.AddSeconds(Time.deltaTime);
        nowTimeDelta = nowTime;
        // Example: if 2 days, 3 h, 4 min and 5 s remain, then Days is 2 and Hours is 3, so the
        // hour field shows 3 + 2 * 24 = 51, followed by 4 and 5.
        diffTime = limitTime - nowTime;

        // Once the difference turns negative, the flag clears and the label keeps its last text;
        // the label is not hidden here.
        if (diffTime.TotalSeconds >= 0)
        {
            mUnlimitedTicket.GetComponent<UILabel>()
                .text = string.Format(Message.UnlimitedTicketCountDown, Mathf.Abs(diffTime.Hours + (diffTime.Days * 24))
                , Mathf.Abs(diffTime.Minutes)
                , Mathf.Abs(diffTime.Seconds));
        }
        else
        {
            isCountDownFlag = false;
        }
    }

    /// <summary>
    /// 読み放題ステータスの更新
    /// </summary>
    public void SetUnlimitedTicket()
    {
        Debug.Log("よみほヘッダー再描画します");
        // The label is shown when either ticket has TicketUseStatus 1; otherwise it is hidden and
        // the countdown stops.
        if ((UserDao.UnlimitedTicketInfo != null && UserDao.UnlimitedTicketInfo.TicketUseStatus == 1)
            || (UserDao.UsedBeginnerTicketData != null && UserDao.UsedBeginnerTicketData.TicketUseStatus == 1))
        {
            // The regular ticket's times are parsed whenever its info exists, even when only the
            // beginner ticket is active.
            if (UserDao.UnlimitedTicketInfo != null)
            {
                // Both strings are parsed with the invariant culture, so they read the same on any
                // device locale. The new NowTime replaces the locally ticked clock.
                limitTime = DateTime.Parse(UserDao.UnlimitedTicketInfo.LimitTime, CultureInfo.InvariantCulture);
                nowTime = DateTime.Parse(UserDao.UnlimitedTicketInfo.NowTime, CultureInfo.InvariantCulture);
            }

            // When both tickets are in use, the beginner ticket is parsed second, so its times
            // win. DateTime.Parse throws on a null or unparsable string.
            if (UserDao.UsedBeginnerTicketData != null && UserDao.UsedBeginnerTicketData.TicketUseStatus == 1)
            {
                limitTime = DateTime.Parse(UserDao.UsedBeginnerTicketData.LimitTime, CultureInfo.InvariantCulture);
                nowTime = DateTime.Parse(UserDao.UsedBeginnerTicketData.NowTime, CultureInfo.InvariantCulture);

                mUnlimitedTicket.Find("UnlimitedTicketBack").GetComponent<BoxCollider>().enabled = false;
            }

            //ラベル表示
            mUnlimitedTicket.gameObject.SetActive(true);
            header.transform.Find("CampaignButton/CouponNewBalloon").gameObject.SetActive(false);
            //カウントダウンSS
            isCountDownFlag = true;
        }
        else
        {
            mUnlimitedTicket.gameObject.SetActive(false);
            //カウントダウンSS
            isCountDownFlag = false;
        }
    }

    /// <summary>
    /// お知らせバッジの表示状態を更新します
    /// </summary>
    public void SetInfoBadge()
    {

        // チェック用情報
        string infoBadgeCheckDate = DateTime.MinValue.ToString();
        int newsFlag = 0;
        int campaignFlag = 0;

        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("FOOTER_INFO_BADGE_DATE"))
        {
            infoBadgeCheckDate = VCPermanentData.GetData("FOOTER_INFO_BADGE_DATE");
        }
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("FOOTER_INFO_NEWS_POPUP_FLAG"))
        {
            // int.Parse throws if the stored flag is not an integer string.
            newsFlag = int.Parse(VCPermanentData.GetData("FOOTER_INFO_NEWS_POPUP_FLAG"));
        }
        if (HomeDao.CampaignLatestDate != null)
        {
            // This compares the two date strings as text, not as parsed dates, and the result
            // drives the flag checked below.
            campaignFlag = HomeDao.CampaignLatestDate.CompareTo(infoBadgeCheckDate);
        }

        int profileImgFlag = HomeDao.ProfileImageBadgeFlag;

        // The badge shows if any one of the three sources equals 1.
        if (newsFlag == 1 || campaignFlag == 1 || profileImgFlag == 1)
        {
            this.mInfoBadge.gameObject.SetActive(true);
        }
        else
        {
            this.mInfoBadge.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// チャレンジボタンバッジの表示状態を更新します
    /// </summary>
    public void SetChallengeBadge()
    {

        //ダグニット終了
        mChallengeBadge.gameObject.SetActive(SessionData.Get<bool>(SessionDataKey.FOOTER_CHALLENGE_BADGE_FLAG));

        //ダグニット終了

        //集約報酬
        if (SessionData.Get<int>(SessionDataKey.FOOTER_CHALLENGE_CLEAR_COUNT) != 0)
        {

            // The clear badge shows the session clear count as its text, and a count of 0 hides
            // it.
            mChallengeClearBadge.transform.Find("Label").GetComponent<UILabel>().text = SessionData.Get<int>(SessionDataKey.FOOTER_CHALLENGE_CLEAR_COUNT).ToString();

            mChallengeClearBadge.gameObject.SetActive(true);
        }
        else
        {
            mChallengeClearBadge.gameObject.SetActive(false);
        }
        //集約報酬

    }

    /// <summary>
    /// マイルームボタンバッジの表示状態を更新します
    /// </summary>
    public void SetVipBadge()
    {

        //誕生日
        //自分の誕生日メッセージが配信されたら以下優先順位で表示
        //自分の誕生日、彼の誕生日、回転ずし、無料ガチャ
        if (HomeDao.YourBdMessageFlag == 1)
        {
            // The session value defaults to true, so the balloon shows until false is stored for
            // FOOTER_YOUR_BIRTHDAY_MESSAGE_FLAG.
            mYourBirthdayMessageBallon.gameObject.SetActive(SessionData.Get<bool>(SessionDataKey.FOOTER_YOUR_BIRTHDAY_MESSAGE_FLAG, true));//true
            // Only a visible own-birthday balloon hides the lower-priority badges. If the session
            // value hides the balloon, the other badges keep the state they had on the previous
            // frame.
            if (mYourBirthdayMessageBallon.gameObject.activeSelf)
            {
                mHisBirthdayMessageBallon.gameObject.SetActive(false);
                mTrialBadge.gameObject.SetActive(false);
                mVipBadge.gameObject.SetActive(false);
            }

        }
        //彼の誕生日メッセージが配信されたら以下優先順位で表示
        //彼の誕生日、回転ずし、無料ガチャ
        else if (HomeDao.HisBdMessageFlag == 1)
        {
            // This reads the own-birthday balloon's current state, which this branch does not
            // change, so a balloon left active on an earlier frame keeps the other balloon from
            // being updated.
            if (!mYourBirthdayMessageBallon.gameObject.activeSelf)
            {
                mHisBirthdayMessageBallon.gameObject.SetActive(SessionData.Get<bool>(SessionDataKey.FOOTER_HIS_BIRTHDAY_MESSAGE_FLAG, true));//true
            }

            // A visible balloon for him takes priority over the trial and free gacha badges.
            if (mHisBirthdayMessageBallon.gameObject.activeSelf)
            {
                mTrialBadge.gameObject.SetActive(false);
                mVipBadge.gameObject.SetActive(false);
            }

        }
        else
        {

            //回転ずし(キャンペーン)
            if (HomeDao.TrialId != 0)
            {
                // A stored trial id equal to the current TrialId means this campaign's badge was
                // already dismissed; a different TrialId shows the badge again.
                if (VCPermanentData.HasKeyAndNullOrEmptyCheck("MYROOM_TRIAL_BADGE_FLAG")
                && VCPermanentData.GetData("MYROOM_TRIAL_BADGE_FLAG") == HomeDao.TrialId.ToString())
                {
                    // 一度押したらフラグ消す
                    mTrialBadge.gameObject.SetActive(false);
                }
                else
                {
                    // On VoteHomeScene the badge is also hidden when the NO_POPUP_WEBVIW session
                    // value is 1, with 0 assumed when unset; in other scenes it is shown.
                    if (SceneManager.GetActiveScene().name == SceneName.VoteHomeScene.ToString())
                    {
                        if (SessionData.Get<int>(SessionDataKey.NO_POPUP_WEBVIW, 0) != 1)
                        {
                            mTrialBadge.gameObject.SetActive(true);
                        }
                        else
                        {
                            mTrialBadge.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        mTrialBadge.gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                mTrialBadge.gameObject.SetActive(false);
            }

            // The trial badge takes priority, so the free gacha badge is considered only when the
            // trial badge ended up hidden.
            if (!mTrialBadge.gameObject.activeSelf)
            {
                //回転ずしが出てない場合、無料ガチャの表示判定
                //userInstallType = 1(びほより) の場合は非表示
                if (HomeDao.FreeGachaFlag && UserDao.userInstallType != 1)
                {
                    // This defaults to true, so the free gacha badge shows until false is stored
                    // in the session.
                    mVipBadge.gameObject.SetActive(SessionData.Get<bool>(SessionDataKey.FOOTER_GACHA_FREE_FLAG, true));//true
                }
                else
                {
                    mVipBadge.gameObject.SetActive(false);
                }
            }
            else
            {
                //回転ずし優先
                mVipBadge.gameObject.SetActive(false);
            }

            // Neither birthday flag is 1 in this branch, so both balloons are cleared.
            mYourBirthdayMessageBallon.gameObject.SetActive(false);
            mHisBirthdayMessageBallon.gameObject.SetActive(false);
        }

        //報酬
        if (HomeDao.NormalMessageFlag == 1)
        {
            // The message badge is outside the priority chain above and is set on every path.
            mComepelMessageBadge.gameObject.SetActive(true);
        }
        else
        {
            mComepelMessageBadge.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// シーン名を設定します
    /// </summary>
    public void SetSceneName(String sceneName)
    {

        // シーン名を記憶
        // 空文字が渡された際にはヘッダーを表示しないように
        if (String.IsNullOrEmpty(sceneName))
        {
            // A null name is stored as an empty string, so the label never receives null.
            mSceneName = "";
        }
        else
        {
            mSceneName = sceneName;
        }

        // シーン名ラベルを存在する場合のみ
        if (this.mSceneNameLabel != null)
        {

            // Before Start the label is null, so only mSceneName is stored, and Start applies it
            // later.
            this.mSceneNameLabel.text = mSceneName;
        }
    }

    /// <summary>
    /// フッターのボタンのどのボタンを選択中かを指定して無効化する
    /// </summary>
    public void SetSelectedFooterButton(SelectedFooterButtonType buttonType)
    {

        // The button that matches buttonType is disabled and the other four are enabled; a value
        // that matches none of the five leaves all of them enabled.
        footer.transform.Find("HomeButton").GetComponent<UIButton>().isEnabled = (buttonType != SelectedFooterButtonType.HOME); // ホーム
        footer.transform.Find("ChallengeButton").GetComponent<UIButton>().isEnabled = (buttonType != SelectedFooterButtonType.CHALLENGE); // チャレンジ
        footer.transform.Find("BookshelfButton").GetComponent<UIButton>().isEnabled = (buttonType != SelectedFooterButtonType.BOOKSHELF); // 本棚
        footer.transform.Find("VipButton").GetComponent<UIButton>().isEnabled = (buttonType != SelectedFooterButtonType.MYROOM); // マイルーム
        footer.transform.Find("MypageButton").GetComponent<UIButton>().isEnabled = (buttonType != SelectedFooterButtonType.MYPAGE); // マイページ
    }

    // ガチャイベントヘルパー
    private GachaEventHelper gachaHelper;

    // ホーム画面
    public void OnHomeButton()
    {
        // ガチャプレイ状態で画面遷移した場合にガチャボーナスチャンスを表示
        int preSceneGachaId = SessionData.Get<int>(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID, 0);
        // A non-zero stored gacha id, together with the helper's check, shows the bonus-chance
        // popup and cancels the scene change. OnBookshelfButton and OnMypageButton use the same
        // gate, but OnListButton and OnVipButton do not.
        if (preSceneGachaId != 0 && this.gachaHelper.CheckShowBonusChancePopup())
        {
            this.gachaHelper.ShowBonusChancePopup(preSceneGachaId);
            return;
        }

        StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
    }

    // リスト表示
    public void OnListButton()
    {
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.SearchTop));
    }

    // 本棚
    public void OnBookshelfButton()
    {
        // ガチャプレイ状態で画面遷移した場合にガチャボーナスチャンスを表示
        int preSceneGachaId = SessionData.Get<int>(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID, 0);
        if (preSceneGachaId != 0 && this.gachaHelper.CheckShowBonusChancePopup())
        {
            this.gachaHelper.ShowBonusChancePopup(preSceneGachaId);
            return;
        }

        StartCoroutine(CommonSceneManager.LoadScene(SceneName.BookshelfScene));
    }

    // マイページ
    public void OnMypageButton()
    {
        // ガチャプレイ状態で画面遷移した場合にガチャボーナスチャンスを表示
        int preSceneGachaId = SessionData.Get<int>(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID, 0);
        if (preSceneGachaId != 0 && this.gachaHelper.CheckShowBonusChancePopup())
        {
            this.gachaHelper.ShowBonusChancePopup(preSceneGachaId);
            return;
        }

        StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyPageScene));
    }

    // マイルーム
    public void OnVipButton()
    {
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
    }

    // チャレンジポップアップ
    public void OnChallengeButton()
    {
        // The popup always opens. The rest only updates stored state, and only when the session
        // scene is HomeScene.
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ChallengePopup"), null);

        if (SceneName.HomeScene == SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME))
        {
            if (!string.IsNullOrEmpty(HomeDao.ChallengeStartDate))
            {
                // challengeStartDate is a field, so a date parsed on an earlier tap is kept if
                // HomeDao later holds an empty start date.
                challengeStartDate = DateTime.Parse(HomeDao.ChallengeStartDate, CultureInfo.InvariantCulture);
            }

            /////////////////////////////////////////////
            //ダグニット
            if (challengeStartDate != DateTime.MinValue)
            {
                // The date is stored with DateTime.ToString in the current culture, while it was
                // read above with the invariant culture.
                VCPermanentData.SetData("CHALLENGE_START_DATE", challengeStartDate.ToString());
            }

            // rouletteCheck stays false, which clears the challenge badge, unless roulette spins
            // remain and either no popup flag is stored or the flag is "0" and the stored roulette
            // date falls on an earlier calendar day than server time.
            bool rouletteCheck = false;
            if (UserDao.RouletteRemainingCount > 0)
            {
                if (VCPermanentData.HasKeyAndNullOrEmptyCheck("REWARD_ROULETTE_POPUP_FLAG"))
                {
                    if (VCPermanentData.GetData("REWARD_ROULETTE_POPUP_FLAG") == "0")
                    {
                        DateTime nowTime;
                        nowTime = UnitTimeUtil.GetDateTime(HomeDao.NowTimeStamp);

                        DateTime beforeTime = new DateTime();
                        // A missing or unparsable date leaves beforeTime at the default DateTime,
                        // which equals DateTime.MinValue, and the check below treats that as not
                        // eligible.
                        try { beforeTime = DateTime.Parse(VCPermanentData.GetData("REWARD_ROULETTE_DATE"), CultureInfo.InvariantCulture); } catch { }

                        // Example: a stored time of day N at 23:59 and a server time of day N+1 at
                        // 00:01 are compared by Date, so they qualify even though only two minutes
                        // passed.
                        if (beforeTime != DateTime.MinValue && nowTime.Date > beforeTime.Date)
                        {
                            rouletteCheck = true;
                        }
                    }
                }
                else
                {
                    rouletteCheck = true;
                }

            }

            if (!rouletteCheck)
            {
                // This only clears the badge flag; nothing in this class sets it to true.
                SessionData.Set<bool>(SessionDataKey.FOOTER_CHALLENGE_BADGE_FLAG, false);
            }
            //ダグニット
        }
    }

    public void OnPointClick()
    {

        // The tab is passed to the popup through SessionData and set before the popup is shown.
        // OnHeartClick differs only in the tab value.
        SessionData.Set<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.POINT);
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopPopup"), null);
    }

    public void OnHeartClick()
    {

        SessionData.Set<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.HEART);
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopPopup"), null);
    }

    public void OnUnlimitedTicketClick()
    {

        // The title popup is given UnlimitedTicketInfo's id, so this handler needs the regular
        // ticket info to be non-null.
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/UnlimitedTicketTitlePopup"), null)
            .GetComponent<UnlimitedTicketTitlePopup>()
            .ShowUnlimitedTicketTitlePopup(UserDao.UnlimitedTicketInfo.UnlimitedTicketId);

        //チュートリアル
        if (unlimitedTicketTutorialPanel.gameObject.activeSelf)
        {
            // An open first-use tutorial is closed and recorded before the list tutorial is
            // considered.
            ShowUnlimitedTicketTutorialFinish();
        }

        // This must run after ShowPopup, because ShowUnlimitedTIcketListTutorial finds the popup
        // with FindObjectOfType.
        ShowUnlimitedTIcketListTutorial();
    }

    public IEnumerator ShowTutorialInfo()
    {
        // Runs only when the session scene is HomeScene, with HomeScene assumed when none is
        // stored.
        if (SceneName.HomeScene == SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene))
        {
            // On first launch without the prologue flag, the intro panel is shown and awaited and
            // then the title list starts; otherwise the regular balloon sequence runs.
            if (UserDao.GetDtoTutorialDisplay(TutorialType.FirstLaunchApp, 0) && !SessionData.Get<bool>(SessionDataKey.PROLOGUE_TUTORIAL_FLAG))
            {
                yield return StartCoroutine(this.ShowTutorialIntroduction());
                // This is started without yield, so ShowTutorialInfo finishes while the title list
                // panel is still open.
                StartCoroutine(this.ShowTutorialTitleList());
            }
            else
            {
                StartCoroutine(this.ShowTutorial());
            }
        }
    }

    private IEnumerator ShowTutorialIntroduction()
    {
        bool isClose = false;
        // The close callback captures isClose, and the loop below yields each frame until the
        // callback sets it.
        var popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Panel/Tutorial/TutorialIntroPanel"), () =>
        {
            isClose = true;

            // イベントログ送信
            StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_TUTORIAL, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "TutorialIntroPanel", "", "|status=チュートリアル導入パネル閉じた|"));
        });
        popup.GetComponent<TutorialIntroPanel>().ShowPopup(1);//ProtagonistId == 1が主人公　他のタイプを増やす場合はProtagonistTypeクラスで数値定義して引数渡す

        while (!isClose) yield return null;
    }

    public IEnumerator ShowTutorialTitleList()
    {
        bool isClose = false;

        // 序章リニューアル対応で挿げ替え(フラグが有効の場合)
        if (MasterDao.FunctionDao.isEnableBeginnerImprovement() && MasterDao.FunctionDao.isEnableBeginnerImprovementTutorialPanel())
        {
            // Both feature flags must be on for the prologue panel; otherwise the story panel is
            // used. Either way the coroutine waits for the panel to close before it starts the
            // update check.
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Panel/Tutorial/SelectPrologueTutorialPanel"),
                () =>
                {
                    isClose = true;
                });
        }
        else
        {
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Panel/Tutorial/SelectStoryTutorialPanel"),
                () =>
                {
                    isClose = true;
                });
        }

        while (!isClose) yield return null;

        //ダグニットの更新チェックを移行
        StartCoroutine(VCDeviceCheck.StartUpdate(null));
    }

    public IEnumerator ShowTutorial()
    {
        if (SceneName.HomeScene == SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene))
        {
            // Every condition is read up front, and the else-if chain below shows at most one
            // balloon per run, in this order: title list, daily free, beginner item, mission, VIP,
            // reading story.
            bool isDisp = UserDao.GetDtoTutorialDisplay(TutorialType.FooterTitleListButton, 0);
            bool isMissionFirstTime = UserDao.GetDtoTutorialDisplay(TutorialType.MissionFirstTime, 0);
            bool isVip = false;
            bool isReordingStory = false;
            int limitedItemBeginner = 0;
            bool isDailyFreeFirstTime = UserDao.GetDtoTutorialDisplay(TutorialType.DailyFreeIcon, 0);

            //序章限定アイテムの有無
            if (VCPermanentData.HasKeyAndNullOrEmptyCheck("LIMITED_ITEM_BEGINNER"))
            {
                // Convert.ToInt32 throws on a non-numeric stored value. Any non-zero value counts
                // as true in the beginner-item branch below.
                limitedItemBeginner = Convert.ToInt32(VCPermanentData.GetData("LIMITED_ITEM_BEGINNER"));
            }

            // isVip stays false for non-subscribers whatever the tutorial state is.
            if (UserDao.IsSubscriptionMember())
            {
                isVip = UserDao.GetDtoTutorialDisplay(TutorialType.FooterVipButton, 0);
            }
            // Only a stored "1" enables the reading-story step.
            if (VCPermanentData.GetData("READING_STORY_FLAG") == "1")
            {
                isReordingStory = UserDao.GetDtoTutorialDisplay(TutorialType.ReadingStory, 0);
            }

            if (isDisp)
            {
                // For install type 1 the background button is disabled, so only a tap on mask2,
                // which runs OntapTutorialBackground, closes this balloon.
                if (UserDao.userInstallType == 1) //びほより
                {
                    tutorialPanel.gameObject.SetActive(true);
                    tutorialPanel.transform.Find("Background").gameObject.GetComponent<UIButton>().enabled = false;
                    tutorialPanel.transform.Find("MessageLabel1").gameObject.SetActive(false);
                    tutorialPanel.transform.Find("MessageLabel2").gameObject.SetActive(false);
                    tutorialPanel.transform.Find("MessageLabel3").gameObject.SetActive(false);
                    tutorialPanel.transform.Find("MessageLabel4").gameObject.SetActive(true);
                    tutorialPanel.transform.Find("MessageLabel5").gameObject.SetActive(false);
                    tutorialPanel.transform.Find("MessageLabel6").gameObject.SetActive(false);
                    tutorialPanel.transform.Find("MessageLabel7").gameObject.SetActive(false);
                    tutorialPanel.transform.Find("BeginnerItemMessageLabel").gameObject.SetActive(false);
                    tutorialPanel.transform.Find("MessageLabel4/Label").GetComponent<UILabel>().text = Message.TutorialMessage14;
                    mask2.gameObject.SetActive(true);
                    // The positions are local x and y inside the tutorial layer, and
                    // SetLocalPosition keeps z.
                    SetLocalPosition(mask2, -96, 120);
                    EventDelegate eventButtonDelegate2 = new EventDelegate(this, "OntapTutorialBackground");
                    mask2.GetComponent<UIButton>().onClick.Add(eventButtonDelegate2);
                }
                // The step is recorded as used when it starts, not when it is dismissed.
                StartCoroutine(TutorialUpdateDao.Using(TutorialType.FooterTitleListButton, true, 0));

                // Yields once per frame while MessageLabel4's own active flag is set; the other
                // steps below wait the same way on their own label.
                while (tutorialPanel.transform.Find("MessageLabel4").gameObject.activeSelf)
                {
                    yield return null;
                }
                // イベントログ送信
                StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_TUTORIAL, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "", "", "|status=吹き出しチュートリアル|"));
            }
            else if (isDailyFreeFirstTime && MasterDao.FunctionDao.isEnableBeginnerImprovement() && MasterDao.FunctionDao.isEnableBeginnerImprovementDailyFreeIcon())
            {
                tutorialPanel.gameObject.SetActive(true);
                tutorialPanel.transform.Find("MessageLabel1").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel2").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel3").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel4").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel5").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel6").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel7").gameObject.SetActive(true);
                tutorialPanel.transform.Find("BeginnerItemMessageLabel").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel7/Label").GetComponent<UILabel>().text = Message.TutorialMessage29;
                mask7.gameObject.SetActive(true);
                SetLocalPosition(mask7, 188, -290);
                EventDelegate eventButtonDelegate2 = new EventDelegate(this, "OntapTutorialFreeBanner");
                // Existing background handlers are cleared before OntapTutorialFreeBanner is
                // added, so a background tap closes this balloon.
                tutorialPanel.Find("Background").GetComponent<UIButton>().onClick.Clear();
                tutorialPanel.Find("Background").GetComponent<UIButton>().onClick.Add(eventButtonDelegate2);
                StartCoroutine(TutorialUpdateDao.Using(TutorialType.DailyFreeIcon, true, 0));

                while (tutorialPanel.transform.Find("MessageLabel7").gameObject.activeSelf)
                {
                    yield return null;
                }
            }
            else if (Convert.ToBoolean(limitedItemBeginner))
            {
                tutorialPanel.gameObject.SetActive(true);
                tutorialPanel.transform.Find("MessageLabel1").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel2").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel3").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel4").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel5").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel6").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel7").gameObject.SetActive(false);
                tutorialPanel.transform.Find("BeginnerItemMessageLabel").gameObject.SetActive(true);
                tutorialPanel.transform.Find("BeginnerItemMessageLabel/Label").GetComponent<UILabel>().text = Message.TutorialMessage26;
                maskBeginnerItem.gameObject.SetActive(true);
                SetLocalPosition(maskBeginnerItem, 135, 400);

                // The beginner-item flag is reset in storage as soon as the balloon shows, so the
                // balloon appears once. Unlike the other steps, this one makes no
                // TutorialUpdateDao call.
                limitedItemBeginner = 0;
                VCPermanentData.SetData("LIMITED_ITEM_BEGINNER", limitedItemBeginner.ToString());

                while (tutorialPanel.transform.Find("BeginnerItemMessageLabel").gameObject.activeSelf)
                {
                    yield return null;
                }
            }
            else if (isMissionFirstTime)
            {
                tutorialPanel.gameObject.SetActive(true);
                tutorialPanel.transform.Find("MessageLabel1").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel2").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel3").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel4").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel5").gameObject.SetActive(true);
                tutorialPanel.transform.Find("MessageLabel6").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel7").gameObject.SetActive(false);
                tutorialPanel.transform.Find("BeginnerItemMessageLabel").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel5/Label").GetComponent<UILabel>().text = Message.TutorialMessage25;
                mask.gameObject.SetActive(true);
                // The mission and VIP steps share one mask at different x positions, -96 and -192.
                SetLocalPosition(mask, -96, -390);
                StartCoroutine(TutorialUpdateDao.Using(TutorialType.MissionFirstTime, true, 0));

                while (tutorialPanel.transform.Find("MessageLabel5").gameObject.activeSelf)
                {
                    yield return null;
                }
            }
            else if (isVip)
            {
                tutorialPanel.gameObject.SetActive(true);
                tutorialPanel.transform.Find("MessageLabel1").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel2").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel3").gameObject.SetActive(true);
                tutorialPanel.transform.Find("MessageLabel4").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel5").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel6").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel7").gameObject.SetActive(false);
                tutorialPanel.transform.Find("BeginnerItemMessageLabel").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel3/Label").GetComponent<UILabel>().text = Message.TutorialMessage3;
                mask.gameObject.SetActive(true);
                SetLocalPosition(mask, -192, -390);
                StartCoroutine(TutorialUpdateDao.Using(TutorialType.FooterVipButton, true, 0));

                while (tutorialPanel.transform.Find("MessageLabel3").gameObject.activeSelf)
                {
                    yield return null;
                }
            }
            else if (isReordingStory)
            {
                tutorialPanel.gameObject.SetActive(true);
                tutorialPanel.transform.Find("MessageLabel1").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel2").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel3").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel4").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel5").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel6").gameObject.SetActive(true);
                tutorialPanel.transform.Find("MessageLabel7").gameObject.SetActive(false);
                tutorialPanel.transform.Find("BeginnerItemMessageLabel").gameObject.SetActive(false);
                tutorialPanel.transform.Find("MessageLabel6/Label").GetComponent<UILabel>().text = Message.TutorialMessage28;
                mask6.gameObject.SetActive(true);
                SetLocalPosition(mask6, 96, -390);
                StartCoroutine(TutorialUpdateDao.Using(TutorialType.ReadingStory, true, 0));

                while (tutorialPanel.transform.Find("MessageLabel6").gameObject.activeSelf)
                {
                    yield return null;
                }
            }
            else
            {
                // When no step applies, the panel is hidden.
                tutorialPanel.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 吹出しチュートリアル終了
    /// </summary>
    public void OntapTutorialBackground()
    {
        // Re-enables the background button that the install-type-1 branch disabled, and hides
        // every balloon mask except mask3.
        tutorialPanel.transform.Find("Background").gameObject.GetComponent<UIButton>().enabled = true;
        tutorialPanel.gameObject.SetActive(false);
        mask.gameObject.SetActive(false);
        mask2.gameObject.SetActive(false);
        maskBeginnerItem.gameObject.SetActive(false);
        mask5.gameObject.SetActive(false);
        mask6.gameObject.SetActive(false);
        mask7.gameObject.SetActive(false);

        // The startup popup chain runs until STARTUPOPUP_FLAG is set in the session, which
        // OpenPopup does when it reaches the last entry.
        if (!SessionData.Get<bool>(SessionDataKey.STARTUPOPUP_FLAG))
        {
            this.OpenPopup();
        }

        // Restarting ShowTutorial re-reads the tutorial flags, so a later step can appear after
        // this one closes.
        StartCoroutine(ShowTutorial());
        // Needs homeSceneController from Awake, and FindObjectOfType returns null when the scene
        // has no HomeSceneController.
        homeSceneController.ShowScrollBar();
    }

    public void OntapTutorialFreeBanner()
    {
        // Closes the daily-free balloon without starting startup popups or further steps, unlike
        // OntapTutorialBackground.
        tutorialPanel.transform.Find("Background").gameObject.GetComponent<UIButton>().enabled = true;
        tutorialPanel.gameObject.SetActive(false);
        mask2.gameObject.SetActive(false);
        mask7.gameObject.SetActive(false);
    }

    private void SetLocalPosition(Transform t, float x, float y)
    {
        // Only x and y are replaced; z keeps the Transform's existing value.
        Vector3 maskPosision = t.localPosition;
        maskPosision.x = x;
        maskPosision.y = y;
        t.localPosition = maskPosision;
    }

    public void ShowUnlitedTicketTutorial()
    {
        // Only the regular ticket is checked here, and the beginner ticket is not considered.
        bool isUseUnLimitedFirstTime = UserDao.GetDtoTutorialDisplay(TutorialType.UseUnlimitedTicketFirstTime, 0);
        if (UserDao.UnlimitedTicketInfo != null
            && UserDao.UnlimitedTicketInfo.TicketUseStatus == 1)
        {
            if (isUseUnLimitedFirstTime)
            {
                mask3.gameObject.SetActive(true);
                unlimitedTicketTutorialPanel.gameObject.SetActive(true);
                unlimitedTicketTutorialPanel.Find("MessageLabel1").gameObject.SetActive(true);
                unlimitedTicketTutorialPanel.Find("MessageLabel1/Label").GetComponent<UILabel>().text = Message.TutorialMessage19;

            }
            else
            {
                // When the tutorial was already seen, the panel and mask are hidden; if no ticket
                // is in use, nothing is changed.
                mask3.gameObject.SetActive(false);
                unlimitedTicketTutorialPanel.gameObject.SetActive(false);
            }
        }
    }

    public void ShowUnlimitedTicketTutorialFinish()
    {
        unlimitedTicketTutorialPanel.gameObject.SetActive(false);
        mask3.gameObject.SetActive(false);
        StartCoroutine(TutorialUpdateDao.Using(TutorialType.UseUnlimitedTicketFirstTime, true, 0));
    }


    public void ShowUnlimitedTIcketListTutorial()
    {
        bool isUseUnLimitedListFirstTime = UserDao.GetDtoTutorialDisplay(TutorialType.UnlimitedTicketListFirstTime, 0);
        // Uses the first UnlimitedTicketTitlePopup in the scene. Its children are looked up before
        // the ticket check, so the popup must exist even when no tutorial is shown.
        Component popupTransform = FindObjectOfType<UnlimitedTicketTitlePopup>();
        GameObject listTutorialPanel = popupTransform.gameObject.transform.Find("TutorialPanel").gameObject;
        GameObject listTutorialMask = popupTransform.gameObject.transform.Find("TutorialMask").gameObject;
        GameObject listTutorialButton = popupTransform.gameObject.transform.Find("TutorialButtonPanel").gameObject;
        EventDelegate eventButtonDelegate = new EventDelegate(this, "ShowUnlimitedTicketListTutorialFinish");

        if (UserDao.UnlimitedTicketInfo != null
            && UserDao.UnlimitedTicketInfo.TicketUseStatus == 1)
        {

            if (isUseUnLimitedListFirstTime)
            {
                listTutorialMask.SetActive(true);
                listTutorialButton.SetActive(true);
                listTutorialPanel.SetActive(true);
                listTutorialPanel.transform.Find("MessageLabel").gameObject.SetActive(true);
                listTutorialPanel.transform.Find("MessageLabel/Label").GetComponent<UILabel>().text = Message.TutorialMessage20;
                // The finish handler is attached to the popup's tutorial background, so a tap
                // there hides these three objects and records the step.
                listTutorialButton.transform.Find("Background").GetComponent<UIButton>().onClick.Add(eventButtonDelegate);
            }
            else
            {
                listTutorialMask.SetActive(false);
                listTutorialButton.SetActive(false);
                listTutorialPanel.SetActive(false);
            }

        }
    }

    public void ShowUnlimitedTicketListTutorialFinish()
    {
        Component popupTransform = FindObjectOfType<UnlimitedTicketTitlePopup>();
        popupTransform.gameObject.transform.Find("TutorialButtonPanel").gameObject.SetActive(false);
        popupTransform.gameObject.transform.Find("TutorialMask").gameObject.SetActive(false);
        popupTransform.gameObject.transform.Find("TutorialPanel").gameObject.SetActive(false);
        StartCoroutine(TutorialUpdateDao.Using(TutorialType.UnlimitedTicketListFirstTime, true, 0));
    }

    /// <summary>
    /// 順番に起動時ポップアップを表示
    /// </summary>
    private void OpenPopup()
    {
        // Walks the startup popup list recursively using num. An entry is shown when it has no
        // stored timestamp or when at least DisplayInterval hours have passed, and either the
        // popup's close callback or a skip advances num and recurses.
        if (HomeDao.MStartupPopupDao == null)
        {
            return;
        }
        var startupPopupDao = HomeDao.MStartupPopupDao.GetDtoList();

        if (startupPopupDao == null)
        {
            return;
        }

        // The session flag is set on reaching the last index, before that entry is shown, so a
        // later OntapTutorialBackground does not start the chain again.
        if (num == startupPopupDao.Count - 1)
        {
            SessionData.Set<bool>(SessionDataKey.STARTUPOPUP_FLAG, true);
        }

        // num equal to Count ends the recursion. For an empty list, Count - 1 is -1, so the flag
        // is never set in that case.
        if (num != startupPopupDao.Count)
        {
            if (!VCPermanentData.HasKeyAndNullOrEmptyCheck(string.Format(VCPermanentKey.STARTUP_POPUP_DATA, startupPopupDao[num].StartupPopupId)))
            {
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), () =>
                {
                    num++;
                    OpenPopup();
                }).GetComponent<WebViewPopup>().SetUrl(startupPopupDao[num].Url);
                // The server timestamp is stored when the entry is shown, so the interval is
                // measured from its last display.
                VCPermanentData.SetData(string.Format(VCPermanentKey.STARTUP_POPUP_DATA, startupPopupDao[num].StartupPopupId), HomeDao.NowTimeStamp.ToString());
            }
            else
            {
                string tmpTimestamp = VCPermanentData.GetData(string.Format(VCPermanentKey.STARTUP_POPUP_DATA, startupPopupDao[num].StartupPopupId));
                DateTime dateTime = UnitTimeUtil.GetDateTime(Convert.ToInt32(tmpTimestamp));
                TimeSpan span = UnitTimeUtil.GetDateTime(HomeDao.NowTimeStamp) - dateTime;
                // Convert.ToInt32 rounds TotalHours to the nearest whole number, so 23.6 hours
                // counts as 24 and passes a 24-hour interval.
                if (Convert.ToInt32(span.TotalHours) >= startupPopupDao[num].DisplayInterval)
                {
                    CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), () =>
                    {
                        num++;
                        OpenPopup();
                    }).GetComponent<WebViewPopup>().SetUrl(startupPopupDao[num].Url);
                    VCPermanentData.SetData(string.Format(VCPermanentKey.STARTUP_POPUP_DATA, startupPopupDao[num].StartupPopupId), HomeDao.NowTimeStamp.ToString());
                }
                else
                {
                    // A skipped entry recurses at once, so a run of skips adds one stack frame per
                    // entry.
                    num++;
                    OpenPopup();
                }
            }
        }
    }

    /// <summary>
    /// 色の設定
    /// </summary>
    public void SetColor()
    {
        Color color;
        // The skin color and background index come from PlayerPrefs, defaulting to "#bcaf75" and
        // 1.
        ColorUtility.TryParseHtmlString(PlayerPrefs.GetString("skin_color", "#bcaf75"), out color);
        // The texture path is "Common/header_footer_bg_" plus the index, so index 3 loads
        // Common/header_footer_bg_3. The same path is used for the footer and the campaign header.
        header.GetComponent<UITexture>().mainTexture = Resources.Load("Common/header_footer_bg_" + PlayerPrefs.GetInt("skin_bg_name", 1)) as Texture;
        footer.GetComponent<UITexture>().mainTexture = Resources.Load("Common/header_footer_bg_" + PlayerPrefs.GetInt("skin_bg_name", 1)) as Texture;

        /////////////////
        //ヘッダー
        header.transform.Find("CampaignButton").GetComponent<UISprite>().color = color;
        // Every button state color is set to the same value, so hover, press and disabled show no
        // tint change.
        header.transform.Find("CampaignButton").GetComponent<UIButton>().hover = color;
        header.transform.Find("CampaignButton").GetComponent<UIButton>().disabledColor = color;
        header.transform.Find("CampaignButton").GetComponent<UIButton>().pressed = color;
        header.transform.Find("CampaignButton").GetComponent<UIButton>().defaultColor = color;

        header.transform.Find("SceneNameLabel").GetComponent<UILabel>().color = color;

        /////////////////
        //キャンペーン
        campaignPanel.transform.Find("Header").GetComponent<UITexture>().mainTexture = Resources.Load("Common/header_footer_bg_" + PlayerPrefs.GetInt("skin_bg_name", 1)) as Texture;
        campaignPanel.transform.Find("Header/NameLabel").GetComponent<UILabel>().color = color;
        campaignPanel.transform.Find("Header/CampaignButton").GetComponent<UISprite>().color = color;
        campaignPanel.transform.Find("Header/CampaignButton").GetComponent<UIButton>().hover = color;
        campaignPanel.transform.Find("Header/CampaignButton").GetComponent<UIButton>().disabledColor = color;
        campaignPanel.transform.Find("Header/CampaignButton").GetComponent<UIButton>().pressed = color;
        campaignPanel.transform.Find("Header/CampaignButton").GetComponent<UIButton>().defaultColor = color;


        /////////////////
        //フッター
        this.SetFooterColor(color, footer.Find("HomeButton"));
        this.SetFooterColor(color, footer.Find("ChallengeButton"));
        this.SetFooterColor(color, footer.Find("BookshelfButton"));
        this.SetFooterColor(color, footer.Find("VipButton"));
        this.SetFooterColor(color, footer.Find("MypageButton"));

    }

    /// <summary>
    /// name is the button's Transform. Each button needs a Label child, a UISprite, a UIButton and
    /// a TweenColor, or GetComponent returns null and the assignment throws.
    /// </summary>
    public void SetFooterColor(Color color, Transform name)
    {
        name.Find("Label").GetComponent<UILabel>().color = color;
        name.GetComponent<UISprite>().color = color;
        name.GetComponent<UIButton>().hover = color;
        name.GetComponent<UIButton>().pressed = color;
        name.GetComponent<UIButton>().disabledColor = color;
        name.GetComponent<UIButton>().defaultColor = color;
        // Setting both tween ends to the skin color makes any color tween on the button stay at
        // that color.
        name.GetComponent<TweenColor>().from = color;
        name.GetComponent<TweenColor>().to = color;
    }
}
