/*
 * Builds and drives the top screen of one gacha event. Awake reads the event id from session data,
 * caches scene objects and wires the header buttons, then Start runs StartTask, which loads the
 * event record through GachaEventTopDao and lays out the screen from it. CreateEventLayout fills
 * the banner, end date, help and item-breakdown links and the collection meter, and
 * sendCreateGachaType picks the button layout from the record's ActiveStatus and binds the click
 * handlers. A play tap goes through OnGachaPlayButton, which checks coupons and the heart balance
 * before opening the exchange confirmation or the shop. The isRedraw flag lets StartTask run again
 * after the member-only shop closes, skipping one-time setup and the scene opening.
 */
using SolteDor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class GachaEventTopSceneController : MonoBehaviour
{

    [Header("Header")]
    [SerializeField] GameObject backSceneButton = null;
    [SerializeField] GameObject returnRoomButton = null;

    [Header("Infomation")]
    [SerializeField] Transform helpIcon = null;
    /// <summary>
    /// Receives the event's top image as its UITexture and holds the EventEndDate child that is
    /// shown or hidden by the end date.
    /// </summary>
    [SerializeField] GameObject lpTextureObject = null;
    /// <summary>
    /// Opens the item-breakdown webview through OnItemInfoButton, with a URL built in
    /// CreateEventLayout.
    /// </summary>
    [SerializeField] Transform infoItemButton = null;
    /// <summary>
    /// Holds the collection meter (labels and progress bar) and the GetItemList button that leads
    /// to the acquired-item list scene.
    /// </summary>
    [SerializeField] Transform infoItemComplete = null;

    [Header("GachaTexture")]
    [SerializeField] GameObject gachaTexture = null;

    /// <summary>
    /// Compared as ints against dto.ActiveStatus. DEFAULT has the same value 3 as END, so a record
    /// with status 3 always takes the END branch.
    /// </summary>
    public enum GACHA_STATUS
    {
        ACTIVE = 0,
        COMPLETE = 1,
        NO_OPEN = 2,
        END = 3,
        NO_MEMBER = 4,
        DEFAULT = 3
    };

    /// <summary>
    /// Passed as the first argument of OnGachaPlayButton: SINGLE goes to singleGachaPlay, both
    /// MULTI values go to multiGachaPlay.
    /// </summary>
    public enum GACHA_TYPE
    {
        SINGLE = 1,
        MULTI_RARE = 2,
        MULTI_NORARE = 3
    };

    /// <summary>
    /// Matched against dto.MultiPlayStatus in sendCreateGachaType; NO_DISPLAY (0) never opens the
    /// two-button layout because that branch requires a nonzero status.
    /// </summary>
    public enum MULTI_GACHA_STATUS
    {
        NO_DISPLAY = 0,
        FIX_RARE = 1,
        NO_FIX_RARE = 2,
        SHORTAGE_ITEM = 3,
    };

    /// <summary>
    /// FLAG_ON is stored as the string "1" in permanent data and also compared with the free-play
    /// flag converted to an int.
    /// </summary>
    const int FLAG_ON = 1;
    const int FLAG_OFF = 0;

    /// <summary>
    /// Set only by OnMemberOnlyGacha before rerunning StartTask; while true, layout setup done once
    /// is skipped, old click handlers are cleared and the opening transition is not replayed.
    /// </summary>
    bool isRedraw = false;
    /// <summary>
    /// Event id read in Awake; 0 means the session key was missing.
    /// </summary>
    int mGachaId = 0;
    /// <summary>
    /// Found by absolute hierarchy path in Awake; the sub and multi buttons are looked up under it,
    /// so it must be set first.
    /// </summary>
    Transform scrollPanel = null;
    GameObject subGachaTexture = null;
    GameObject multiGachaTexture = null;
    /// <summary>
    /// Star effect objects under gachaTexture, positioned and shown by PlayStarAnimation.
    /// </summary>
    Transform starPlay = null;
    Transform starPlay1 = null;
    /// <summary>
    /// Set by the DownloadBgm callback when the download reports failure, and checked afterwards to
    /// skip playback.
    /// </summary>
    bool isDlError = false;

    /// <summary>
    /// Each start/end pair is passed to PlayStarAnimation for one status: play, complete or
    /// release.
    /// </summary>
    private Vector3 starPlayPosition = new Vector3(-85, 61, 0);
    private Vector3 starPlayPosition1 = new Vector3(65, -8, 0);

    private Vector3 starCompletePosition = new Vector3(-85, 61, 0);
    private Vector3 starCompletePosition1 = new Vector3(69, -8, 0);

    private Vector3 starReleasePosition = new Vector3(-87, 64, 0);
    private Vector3 starRelsasePosition1 = new Vector3(71f, 1, 0);


    /// <summary>
    /// Shared by both BGM play paths; isLoop is set to true right before each play.
    /// </summary>
    VCSoundUtility.BGMOption option;

    void Awake()
    {
        // Registers this scene with the common manager before anything else runs in Awake.
        CommonSceneManager.AwakeScene(Message.GachaEventTopSceneName, SelectedFooterButtonType.MYROOM);

        // Logs the screen view; the coroutine runs alongside the rest of Awake.
        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_SCREEN_VIEW, "GachaEventTopScene", "", "", ""));

        // Falls back to 0 when no id was stored, which StartTask treats as an error.
        mGachaId = SessionData.Get(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID, 0);

        // GameObject.Find returns null when the path is missing, and reading .transform on it then
        // throws, so the hierarchy must match this path.
        scrollPanel = GameObject.Find("UIRoot/MainCamera/ScrollPanel").transform;

        // Transform.Find returns null if the child is missing, and PlayStarAnimation would then
        // fail on first use.
        starPlay = gachaTexture.transform.Find("StarPlay");
        starPlay1 = gachaTexture.transform.Find("StarPlay1");

        subGachaTexture = scrollPanel.Find("SubGachaTexture").gameObject;
        multiGachaTexture = scrollPanel.Find("MultiGachaTexture").gameObject;

        // Header buttons are wired here in Awake, once, so a redraw through StartTask does not add
        // duplicate handlers to them.
        SetBasicObject();
    }

    /**
	 *   初期化の動的テキスト表示、オブジェクト設定
	 */
    private void SetBasicObject()
    {
        //戻る
        backSceneButton.transform.Find("Label").GetComponent<UILabel>().text = Message.GachaEventBackButton;
        // EventDelegate binds the handler by method name, so OnBackButton must keep this exact
        // name.
        EventDelegate backEventDelegate = new EventDelegate(this, "OnBackButton");
        backSceneButton.transform.GetComponent<UIEventTrigger>().onClick.Add(backEventDelegate);

        //ルームへ戻る
        returnRoomButton.transform.Find("Label").GetComponent<UILabel>().text = Message.GachaEventGoRoomButton;
        EventDelegate returnRoomEventDelegate = new EventDelegate(this, "OnReturnRoomButton");
        returnRoomButton.transform.GetComponent<UIEventTrigger>().onClick.Add(returnRoomEventDelegate);

    }

    /**
	 *   開始処理
	 */
    void Start()
    {
        // All loading is asynchronous, so Start only launches the coroutine.
        StartCoroutine(StartTask());
    }

    /// <summary>
    /// Runs once from Start and again from OnMemberOnlyGacha with isRedraw set, so every step here
    /// must tolerate a second run.
    /// </summary>
    private IEnumerator StartTask()
    {
        // 共通エラー判定
        if (mGachaId == 0)
        {
            // An id of 0 starts the common error scene.
            StartCoroutine(CommonSceneManager.ErrorScene());
        }

        // DB読込
        yield return StartCoroutine(GachaEventTopDao.Using(mGachaId));

        // 念のため生成前チェック
        GachaEventTopDto eventDto = GachaEventTopDao.GetMDto;
        // Stops the setup if the DAO produced no record, after starting the error scene.
        if (eventDto == null)
        {
            StartCoroutine(CommonSceneManager.ErrorScene());
            yield break;
        }

        // Saves the event's free-play start date before the layout is built.
        SetFreeGachaStartDate(eventDto);

        // Waits for the layout, including its trailing 0.4 s delay, before the flags and opening
        // run.
        yield return StartCoroutine(CreateEventLayout(eventDto));

        // Only active or completed events mark themselves as seen; the key includes the event id,
        // so each event has its own flag.
        if (eventDto.ActiveStatus == (int)GACHA_STATUS.ACTIVE || eventDto.ActiveStatus == (int)GACHA_STATUS.COMPLETE)
        {
            //開催中のガチャイベントの表示済みフラグが未設定なら設定する
            if (!VCPermanentData.HasKeyAndNullOrEmptyCheck(string.Format("GACHA_EVENT_LIST_ACTIVE_NEW_{0}", mGachaId)))
            {
                // Written only when the key is absent or empty, so later visits leave the stored
                // value alone.
                VCPermanentData.SetData(string.Format("GACHA_EVENT_LIST_ACTIVE_NEW_{0}", mGachaId), FLAG_ON.ToString());
            }
        }

        //フリーガチャNEW表示
        HideFreeBadge();

        // 準備が済んでいるはずなので背景幕を引いて表示する
        if (isRedraw)
        {
            // Resets the flag after a redraw so that only this rerun skips the opening; the screen
            // is already visible at that point.
            isRedraw = false;
        }
        else
        {
            // On a first run the scene is revealed only after all layout work above has finished.
            StartCoroutine(CommonSceneManager.StartScene());
        }

    }

    /**
	 *   ガチャイベントトップ レイアウトの設定
	 *   <param name="dto">ガチャイベントDTO</param>
	 * <summary>
	 *	@note すべての動的テキスト表示・オブジェクト設定
	 * </summary>
	 */
    private IEnumerator CreateEventLayout(GachaEventTopDto dto)
    {

        // 再描画の場合は省略
        if (!isRedraw)
        {
            // BGM is started only when the event names a file and MyRoomDao.Bgm is not empty.
            if (dto.BgmFileName != "" && !string.IsNullOrEmpty(MyRoomDao.Bgm))
            {
                PlaySetBgm(dto.BgmFileName);
            }

            // XLパネル背景設定
            lpTextureObject.AddComponent<LazyLoadTexture>().SetUrl(dto.GachaTopImagePath, (texture) =>
            {
                // The texture is assigned when the lazy loader's callback fires, which may be
                // after this coroutine has already finished.
                lpTextureObject.transform.GetComponent<UITexture>().mainTexture = texture;
            });

            //イベント期間終了日のセットと表示／非表示

            DateTime gachaEndDate = DateTime.Parse(dto.EndDate, CultureInfo.InvariantCulture);
            // EndDate is parsed with the invariant culture, and DateTime.Parse throws
            // FormatException on a string it cannot read; month, day, hour and minute fill the
            // message format.
            lpTextureObject.transform.Find("EventEndDate/Label").GetComponent<UILabel>().text = string.Format(Message.GachaEventEndDate,
                                                                            gachaEndDate.Month,
                                                                            gachaEndDate.Day,
                                                                            gachaEndDate.Hour,
                                                                            gachaEndDate.Minute);
            // Hidden first, then shown again only while the local clock is on or before the end
            // date.
            lpTextureObject.transform.Find("EventEndDate").gameObject.SetActive(false);
            if (DateTime.Now <= gachaEndDate)
            {
                lpTextureObject.transform.Find("EventEndDate").gameObject.SetActive(true);
            }


            // help/infoアイコンタップ処理
            EventDelegate helpIconEventDelegate = new EventDelegate(this, "OnHelpIcon");
            // The help page takes one encoded query value; the URL is stored as the delegate's
            // first parameter and passed to OnHelpIcon on tap.
            helpIconEventDelegate.parameters[0].value = string.Format("/webview/help_info.php?tf={0}", EncryptUtility.Encode("gacha_info"));
            helpIcon.GetComponent<UIEventTrigger>().onClick.Add(helpIconEventDelegate);

            // アイテム内訳ボタン表示テキスト設定
            infoItemButton.Find("Label").GetComponent<UILabel>().text = Message.GachaEventItemInfoButton;

            // アイテム内訳ボタン遷移設定
            EventDelegate infoItemButtonEventDelegate = new EventDelegate(this, "OnItemInfoButton");
            // The breakdown URL carries the encoded event id, a page tag, the banner path and the
            // normal, rare and SR odds from GachaEventTopDao, in that parameter order.
            infoItemButtonEventDelegate.parameters[0].value = string.Format("/webview/gacha_event/gacha_event_common.php?gacha={0}&tf={1}&gacha_image={2}&n={3}&r={4}&sr={5}",
                    EncryptUtility.Encode(mGachaId.ToString()),
                    EncryptUtility.Encode("gacha_item_info"),
                    EncryptUtility.Encode(dto.BannerImagePath.ToString()),
                    EncryptUtility.Encode(GachaEventTopDao.OddsNormal.ToString()),
                    EncryptUtility.Encode(GachaEventTopDao.OddsRare.ToString()),
                    EncryptUtility.Encode(GachaEventTopDao.OddsSr.ToString()));
            infoItemButton.GetComponent<UIEventTrigger>().onClick.Add(infoItemButtonEventDelegate);

            // 全アイテム収集状況の表示
            infoItemComplete.Find("Meter/Name/Label").GetComponent<UILabel>().text = Message.GachaEventItemCompleteInfo;
            // Collected and maximum counts come straight from the record and feed both labels and
            // the bar.
            int currentNumber = dto.GetCount;
            int maxNumber = dto.MaxGetCount;
            infoItemComplete.Find("Meter/MeterNumber/GetLabel").GetComponent<UILabel>().text = currentNumber.ToString();
            infoItemComplete.Find("Meter/MeterNumber/MaxLabel").GetComponent<UILabel>().text = string.Format(Message.GachaEventItemCompleteNumber, maxNumber.ToString());
            // Fill is the collected share as a float; for example 12 of 40 items gives 0.3.
            infoItemComplete.Find("Meter/ProgressBar").GetComponent<UISprite>().fillAmount = (float)currentNumber / (float)maxNumber;

            // 取得アイテム一覧へ移動するための処理
            infoItemComplete.Find("GetItemList/Label").GetComponent<UILabel>().text = Message.GachaEventGetItemList;
            // Tapping GetItemList goes to the item list scene through OnInfoItemComplete.
            EventDelegate infoItemCompleteEventDelegate = new EventDelegate(this, "OnInfoItemComplete");
            infoItemComplete.Find("GetItemList").GetComponent<UIEventTrigger>().onClick.Add(infoItemCompleteEventDelegate);

            // 少し遅らせて表示する
            StartCoroutine(PlayDelayStarAnimation(0.5f, () =>
            {
                // Enables the left cover star's alpha tween 0.5 s after layout starts.
                scrollPanel.Find("Background/CoverStarSpriteLeft").GetComponent<TweenAlpha>().enabled = true;
            }));
        }

        // ガチャ画像
        sendCreateGachaType(dto);

        // Holds StartTask for 0.4 s after the buttons are set.
        yield return new WaitForSeconds(0.4f);

    }

    // 取得アイテム一覧シーン呼び出し
    public void OnInfoItemComplete()
    {
        // Both this and onEventBanner load the same item list scene.
        showItemListScene();
    }

    // アイテム一覧シーンへ遷移する処理
    private void showItemListScene()
    {
        // The scene load runs as a coroutine on this controller.
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventItemListScene));
    }

    /**
	 *   ガチャのゲームステータス表示制御
	 *   <param name="dto">ガチャイベントDTO</param>
	 * <summary>
	 *	@note ガチャのゲームステータス表示制御（デフォルト、最初のプレイ・最後のプレイ、コンプリート、終了、開催前）
	 * </summary>
	 */
    private void sendCreateGachaType(GachaEventTopDto dto)
    {
        // Each status branch sets url for the main and sub buttons; secondUrl is used only for the
        // multi button image.
        string url = "";
        string secondUrl = "";
        // Stays 1 for single plays and is replaced by MultiPlayNumber when a multi button is
        // bound.
        int gachaPlayNumber = 1;
        // 前のボタン
        UILabel gachaLabel = gachaTexture.transform.Find("Label").GetComponent<UILabel>();
        UILabel subGachaLabel = subGachaTexture.transform.Find("Label").GetComponent<UILabel>();
        UILabel multiLabel = multiGachaTexture.transform.Find("Label").GetComponent<UILabel>();
        UILabel multiRareLabel = multiGachaTexture.transform.Find("RareLabel").GetComponent<UILabel>();
        UILabel multiDiscountLabel = multiGachaTexture.transform.Find("DiscountLabel").GetComponent<UILabel>();

        // 後のボタン
        GameObject useCaption = gachaTexture.transform.Find("GachaCaption/GachaBackGround").gameObject;
        UILabel useCaptionLabel = useCaption.transform.Find("Label").GetComponent<UILabel>();
        GameObject useSubCaption = subGachaTexture.transform.Find("GachaCaption/GachaBackGround").gameObject;
        UILabel useSubCaptionLabel = useSubCaption.transform.Find("Label").GetComponent<UILabel>();
        GameObject useMultiCaption = multiGachaTexture.transform.Find("GachaCaption/GachaBackGround").gameObject;
        UILabel useMultiCaptionLabel = useMultiCaption.transform.Find("Label").GetComponent<UILabel>();
        GameObject releaseCaption = gachaTexture.transform.Find("GachaCaption/ReleaseBackGround").gameObject;
        UILabel releaseCaptionLabel = releaseCaption.transform.Find("Label").GetComponent<UILabel>();

        // Every caption and both stars are hidden first, so each status branch starts from the
        // same state and re-enables only what it needs.
        useCaption.SetActive(false);
        useSubCaption.SetActive(false);
        useMultiCaption.SetActive(false);
        releaseCaption.SetActive(false);

        starPlay.gameObject.SetActive(false);
        starPlay1.gameObject.SetActive(false);

        //再描画時は一度onClickをクリア
        if (isRedraw)
        {
            // UIEventTrigger.onClick.Add appends, so without this clear a redraw would leave the
            // previous handlers bound and one tap would fire both.
            gachaTexture.transform.GetComponent<UIEventTrigger>().onClick.Clear();
            subGachaTexture.transform.GetComponent<UIEventTrigger>().onClick.Clear();
            multiGachaTexture.transform.GetComponent<UIEventTrigger>().onClick.Clear();
        }

        if (dto.ActiveStatus == (int)GACHA_STATUS.ACTIVE)
        { //開催中(ディフォルト)
            // Stays 0 on the free-play path, so the caption then shows a cost of 0 hearts.
            int exchangeHeartNumber = 0;

            // Image for the playable main and sub buttons.
            url = MasterDao.SetPathUrl("common/gacha/common/gacha_event_btn_play.png", MasterDao.KEY.common, MasterDao.SUB_KEY.weekly);
            gachaLabel.gameObject.SetActive(false);
            // Stars use the play positions.
            PlayStarAnimation(starPlayPosition, starPlayPosition1);
            if (dto.FreePlayFlag)
            { // 初回あり
                // Shows the free-play badge with the free play count from the record.
                gachaTexture.transform.Find("FreeGachaObject/DiscountLabel").GetComponent<UILabel>().text = string.Format(Message.GachaEventDiscountFreePlay, dto.FreePlayCount.ToString());
                gachaTexture.transform.Find("FreeGachaObject").gameObject.SetActive(true);
                //1ガチャ回数
                useCaptionLabel.text = string.Format(Message.GachaEventGachaUseHeart, exchangeHeartNumber.ToString());
                //1ガチャボタン実行スクリプト指定
                EventDelegate gachaEventDelegate = new EventDelegate(this, "OnGachaPlayButton");
                // Parameter order matches OnGachaPlayButton(gachaType, gachaPlayNumber).
                gachaEventDelegate.parameters[0].value = (int)GACHA_TYPE.SINGLE;
                gachaEventDelegate.parameters[1].value = gachaPlayNumber;
                gachaTexture.transform.GetComponent<UIEventTrigger>().onClick.Add(gachaEventDelegate);
                gachaTexture.GetComponent<TweenPosition>().enabled = true;
                useCaption.SetActive(true);

            }
            else
            {
                // Cost of one play, used for the single caption and as the base of the multi cost.
                exchangeHeartNumber = dto.ExchangeHeartNumber;
                // 複数回実施ボタンの表示状態
                if (dto.MultiPlayStatus != 0 && dto.MultiPlayNumber != 0)
                { // ガチャ複数回活性
                    int exchangeMultiHeartNumber = 0;
                    int multiPlayCount = dto.MultiPlayNumber;
                    // Multi cost is the single cost times the play count; for example 30 hearts
                    // times 10 plays gives 300.
                    exchangeMultiHeartNumber = exchangeHeartNumber * multiPlayCount;

                    // In the two-button layout the main button is hidden and the sub button takes
                    // the single-play role.
                    gachaTexture.gameObject.SetActive(false);
                    subGachaTexture.gameObject.SetActive(true);
                    useSubCaption.SetActive(true);
                    useSubCaptionLabel.text = string.Format(Message.GachaEventGachaUseHeart, exchangeHeartNumber.ToString());
                    //1ガチャボタン実行スクリプト指定
                    EventDelegate singleGachaEventDelegate = new EventDelegate(this, "OnGachaPlayButton");
                    singleGachaEventDelegate.parameters[0].value = (int)GACHA_TYPE.SINGLE;
                    singleGachaEventDelegate.parameters[1].value = gachaPlayNumber;
                    subGachaTexture.transform.GetComponent<UIEventTrigger>().onClick.Add(singleGachaEventDelegate);
                    // The sub button's tween is off here; only the SHORTAGE_ITEM case turns it on.
                    subGachaTexture.GetComponent<TweenPosition>().enabled = false;
                    // クーポンを保持していれば、ボタンにクーポンの吹き出しを表示する
                    if (GachaEventTopDao.GachaCouponList.Count > 0)
                    {
                        // The balloon appears whenever the DAO holds at least one coupon.
                        subGachaTexture.transform.Find("CouponBalloon").gameObject.SetActive(true);
                        subGachaTexture.transform.Find("CouponBalloon/Label").GetComponent<UILabel>().text = Message.GachaEventCouponBalloon;
                    }

                    multiGachaTexture.gameObject.SetActive(true);
                    // A status matching none of the cases below leaves the multi button shown with
                    // no label text set and no handler bound.
                    int gachaStatus = dto.MultiPlayStatus;
                    int definiteRareNumber = 0;
                    switch (gachaStatus)
                    {
                        case (int)MULTI_GACHA_STATUS.FIX_RARE:
                            //確定レア数
                            definiteRareNumber = dto.DefiniteRareNumber;
                            multiRareLabel.gameObject.SetActive(true);
                            multiRareLabel.text = string.Format(Message.GachaEventMultiGachaRare, definiteRareNumber.ToString());
                            multiLabel.gameObject.SetActive(true);
                            multiLabel.text = string.Format(Message.GachaEventMultiGachaNumber, multiPlayCount.ToString());
                            useMultiCaption.SetActive(true);
                            useMultiCaptionLabel.text = string.Format(Message.GachaEventGachaUseHeart, exchangeMultiHeartNumber.ToString());
                            // Switches the bound play count to the multi count so the delegate
                            // below carries it.
                            gachaPlayNumber = multiPlayCount;
                            EventDelegate multiRareGachaEventDelegate = new EventDelegate(this, "OnGachaPlayButton");
                            multiRareGachaEventDelegate.parameters[0].value = (int)GACHA_TYPE.MULTI_RARE;
                            multiRareGachaEventDelegate.parameters[1].value = gachaPlayNumber;
                            multiGachaTexture.transform.GetComponent<UIEventTrigger>().onClick.Add(multiRareGachaEventDelegate);
                            secondUrl = MasterDao.SetPathUrl("common/gacha/common/gacha_event_btn_multi_play_fix.png", MasterDao.KEY.common, MasterDao.SUB_KEY.weekly);
                            // Each call adds another LazyLoadTexture component; the image is
                            // applied in its callback once loaded.
                            multiGachaTexture.AddComponent<LazyLoadTexture>().SetUrl(secondUrl, (texture) =>
                            {
                                multiGachaTexture.transform.GetComponent<UITexture>().mainTexture = texture;
                            });
                            multiGachaTexture.GetComponent<TweenPosition>().enabled = true;
                            // The two-button layout swaps Background for MultiBackground.
                            scrollPanel.Find("Background").gameObject.SetActive(false);
                            scrollPanel.Find("MultiBackground").gameObject.SetActive(true);
                            break;
                        // Same as FIX_RARE but without the rare label, and bound as MULTI_NORARE.
                        case (int)MULTI_GACHA_STATUS.NO_FIX_RARE:
                            multiLabel.gameObject.SetActive(true);
                            multiLabel.text = string.Format(Message.GachaEventMultiGachaNumber, multiPlayCount.ToString());
                            useMultiCaption.SetActive(true);
                            useMultiCaptionLabel.text = string.Format(Message.GachaEventGachaUseHeart, exchangeMultiHeartNumber.ToString());
                            gachaPlayNumber = multiPlayCount;
                            EventDelegate multi = new EventDelegate(this, "OnGachaPlayButton");
                            multi.parameters[0].value = (int)GACHA_TYPE.MULTI_NORARE;
                            multi.parameters[1].value = gachaPlayNumber;
                            multiGachaTexture.transform.GetComponent<UIEventTrigger>().onClick.Add(multi);
                            secondUrl = MasterDao.SetPathUrl("common/gacha/common/gacha_event_btn_multi_play.png", MasterDao.KEY.common, MasterDao.SUB_KEY.weekly);
                            multiGachaTexture.AddComponent<LazyLoadTexture>().SetUrl(secondUrl, (texture) =>
                            {
                                multiGachaTexture.transform.GetComponent<UITexture>().mainTexture = texture;
                            });
                            multiGachaTexture.GetComponent<TweenPosition>().enabled = true;
                            scrollPanel.Find("Background").gameObject.SetActive(false);
                            scrollPanel.Find("MultiBackground").gameObject.SetActive(true);
                            break;
                        // Not enough items: the multi button shows the disabled image and a
                        // message, gets no click handler, and the tween moves to the sub button.
                        case (int)MULTI_GACHA_STATUS.SHORTAGE_ITEM:
                            multiDiscountLabel.gameObject.SetActive(true);
                            multiDiscountLabel.text = string.Format(Message.GachaEventNoMultiGacha);
                            secondUrl = MasterDao.SetPathUrl("common/gacha/common/gacha_event_btn_unable.png", MasterDao.KEY.common, MasterDao.SUB_KEY.weekly);
                            multiGachaTexture.AddComponent<LazyLoadTexture>().SetUrl(secondUrl, (texture) =>
                            {
                                multiGachaTexture.transform.GetComponent<UITexture>().mainTexture = texture;
                            });
                            multiGachaTexture.GetComponent<TweenPosition>().enabled = false;
                            subGachaTexture.GetComponent<TweenPosition>().enabled = true;
                            scrollPanel.Find("Background").gameObject.SetActive(false);
                            scrollPanel.Find("MultiBackground").gameObject.SetActive(true);
                            break;
                    }
                }
                else
                {
                    //1ガチャ回数
                    useCaptionLabel.text = string.Format(Message.GachaEventGachaUseHeart, exchangeHeartNumber.ToString());
                    // Single-button layout when multi play is not offered.
                    EventDelegate gachaEventDelegate = new EventDelegate(this, "OnGachaPlayButton");
                    gachaEventDelegate.parameters[0].value = (int)GACHA_TYPE.SINGLE;
                    gachaEventDelegate.parameters[1].value = gachaPlayNumber;
                    gachaTexture.transform.GetComponent<UIEventTrigger>().onClick.Add(gachaEventDelegate);
                    // クーポンを保持していれば、ボタンにクーポンの吹き出しを表示する
                    if (GachaEventTopDao.GachaCouponList.Count > 0)
                    {
                        gachaTexture.transform.Find("CouponBalloon").gameObject.SetActive(true);
                        gachaTexture.transform.Find("CouponBalloon/Label").GetComponent<UILabel>().text = Message.GachaEventCouponBalloon;
                    }
                    gachaTexture.GetComponent<TweenPosition>().enabled = true;
                    useCaption.SetActive(true);
                }
            }
        }
        else if (dto.ActiveStatus == (int)GACHA_STATUS.COMPLETE)
        { //ガチャ完了
            // Complete events get the complete image and stars but no click handler.
            gachaLabel.gameObject.SetActive(false);
            url = MasterDao.SetPathUrl("common/gacha/common/gacha_event_btn_complete.png", MasterDao.KEY.common, MasterDao.SUB_KEY.weekly);
            PlayStarAnimation(starCompletePosition, starCompletePosition1);
            gachaTexture.GetComponent<TweenPosition>().enabled = true;
        }
        else if (dto.ActiveStatus == (int)GACHA_STATUS.NO_OPEN)
        { //公開期間前
            // Before the release period, an ExchangeFlag of 1 offers unlocking with points; any
            // other value shows the end label.
            if (dto.ExchangeFlag == 1)
            { //交換所を過ぎていない場合、交換ガチャを表示
                gachaLabel.gameObject.SetActive(false);
                url = MasterDao.SetPathUrl("common/gacha/common/gacha_event_btn_release.png", MasterDao.KEY.common, MasterDao.SUB_KEY.weekly);
                PlayStarAnimation(starReleasePosition, starRelsasePosition1);
                gachaTexture.GetComponent<TweenPosition>().enabled = true;
                // Caption shows the number of points still needed to unlock.
                releaseCaptionLabel.text = string.Format(Message.GachaEventReleaseGachaPoint, dto.BackNumberReleasePoint);
                //ボタン挙動
                EventDelegate releaseEventDelegate = new EventDelegate(this, "OnReleaseGacha");
                // Parameter order matches OnReleaseGacha(points, banner path, title).
                releaseEventDelegate.parameters[0].value = dto.BackNumberReleasePoint;
                releaseEventDelegate.parameters[1].value = dto.BannerImagePath;
                releaseEventDelegate.parameters[2].value = dto.Title;
                gachaTexture.transform.GetComponent<UIEventTrigger>().onClick.Add(releaseEventDelegate);
                releaseCaption.SetActive(true);
            }
            else
            {
                // Same presentation as the END branch below.
                gachaLabel.text = Message.GachaEventGachaEnd;
                gachaLabel.gameObject.SetActive(true);
                url = MasterDao.SetPathUrl("common/gacha/common/gacha_event_btn_unable.png", MasterDao.KEY.common, MasterDao.SUB_KEY.weekly);
                gachaTexture.GetComponent<TweenPosition>().enabled = false;
            }
        }
        else if (dto.ActiveStatus == (int)GACHA_STATUS.END)
        { //終了
            gachaLabel.text = Message.GachaEventGachaEnd;
            gachaLabel.gameObject.SetActive(true);
            url = MasterDao.SetPathUrl("common/gacha/common/gacha_event_btn_unable.png", MasterDao.KEY.common, MasterDao.SUB_KEY.weekly);
            gachaTexture.GetComponent<TweenPosition>().enabled = false;
        }
        else if (dto.ActiveStatus == (int)GACHA_STATUS.NO_MEMBER)
        { //会員限定
            // Member-only events show the member message, and a tap opens the shop on the
            // subscription tab.
            gachaLabel.text = Message.GachaEventGachaOnlyMember;
            gachaLabel.gameObject.SetActive(true);
            url = MasterDao.SetPathUrl("common/gacha/common/gacha_event_btn_unable.png", MasterDao.KEY.common, MasterDao.SUB_KEY.weekly);
            gachaTexture.GetComponent<TweenPosition>().enabled = false;
            EventDelegate returnRoomEventDelegate = new EventDelegate(this, "OnMemberOnlyGacha");
            // Cleared here even on a first draw, so only the member-only handler stays on the main
            // button.
            gachaTexture.GetComponent<UIEventTrigger>().onClick.Clear();
            gachaTexture.transform.GetComponent<UIEventTrigger>().onClick.Add(returnRoomEventDelegate);
        }
        // ボタン画像をセット LazyLoad処理
        if (url != null)
        {
            // Main and sub buttons get the same image; when ActiveStatus matches no branch, url is
            // still the empty string.
            gachaTexture.AddComponent<LazyLoadTexture>().SetUrl(url, (texture) =>
            {
                gachaTexture.transform.GetComponent<UITexture>().mainTexture = texture;
            });

            subGachaTexture.AddComponent<LazyLoadTexture>().SetUrl(url, (texture) =>
            {
                subGachaTexture.transform.GetComponent<UITexture>().mainTexture = texture;
            });
        }

    }

    /// <summary>
    /// Places both stars, shows them, and 0.5 s later plays only starPlay1's Animation.
    /// </summary>
    private void PlayStarAnimation(Vector3 positionLeft, Vector3 positionRight)
    {
        starPlay.localPosition = positionLeft;
        starPlay1.localPosition = positionRight;

        starPlay.gameObject.SetActive(true);
        starPlay1.gameObject.SetActive(true);
        StartCoroutine(PlayDelayStarAnimation(0.5f, () =>
        {
            starPlay1.GetComponent<Animation>().Play();
        }));
    }

    /// <summary>
    /// Delay helper; it stops without calling the action if this object is destroyed during the
    /// wait.
    /// </summary>
    private IEnumerator PlayDelayStarAnimation(float waitTime, Action action)
    {
        yield return new WaitForSeconds(waitTime);
        action();
    }

    /**
	 *   ガチャを引く処理
	 *   <param name="gachaType">ガチャタイプ</param>
	 *   <param name="gachaPlayNumber">ガチャ数</param>
	 * <summary>
	 *	@note ガチャの引くボタンによる通信後の挙動を制御する関数をpopupに送る
	 * </summary>
	 */
    public void OnGachaPlayButton(int gachaType, int gachaPlayNumber)
    {
        // DTO取得
        GachaEventTopDto dto = GachaEventTopDao.GetMDto;
        // Reads the record again from the DAO at tap time, so a retry after the shop uses current
        // values.
        if (dto != null)
        {
            // A true free-play flag becomes 1 and false becomes 0.
            int isNoCost = Convert.ToInt32(dto.FreePlayFlag);
            int gachaSeriesId = mGachaId;
            // Free play costs nothing; otherwise one play costs ExchangeHeartNumber.
            int exchangeHeartNumber = ((isNoCost == FLAG_ON) ? FLAG_OFF : dto.ExchangeHeartNumber);
            // For example, 30 hearts and 10 plays give 300, or 0 when free play is on.
            int exchangeMultiHeartNumber = ((isNoCost == FLAG_ON) ? FLAG_OFF : (dto.ExchangeHeartNumber * dto.MultiPlayNumber));

            if (gachaType == (int)GACHA_TYPE.SINGLE)
            {
                //「引く」を押してクーポンを保持している場合はクーポン使用の確認を取る
                if (GachaEventTopDao.GachaCouponList.Count > 0 && isNoCost == FLAG_OFF)
                {
                    // Yes opens the coupon list for this event and type; No continues to the
                    // normal single play with the heart cost.
                    MessagePopup.Format popup = new MessagePopup.Format();
                    popup.SetButton(Message.Yes, () =>
                    {
                        CommonPopupManager.ClosePopup();
                        GameObject gachaPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CouponGachaListPopup"), null);
                        CouponGachaListPopup script = gachaPopup.GetComponent<CouponGachaListPopup>();
                        script.SetLayout(gachaSeriesId, gachaType);
                    }, Message.No, () =>
                    {
                        CommonPopupManager.ClosePopup();
                        singleGachaPlay(exchangeHeartNumber, gachaSeriesId, gachaType, gachaPlayNumber, dto);
                    });
                    // Coupons are offered only for paid single plays; free plays skip this prompt.
                    CommonPopupManager.ShowSmallPopupMessage(Message.CouponExchangeMessage, null, 20, popup, color: "[0e1438]");
                }
                else
                {
                    singleGachaPlay(exchangeHeartNumber, gachaSeriesId, gachaType, gachaPlayNumber, dto);
                }
            }
            // Multi plays go straight to the heart check with no coupon prompt.
            if (gachaType == (int)GACHA_TYPE.MULTI_RARE || gachaType == (int)GACHA_TYPE.MULTI_NORARE)
            {
                multiGachaPlay(exchangeMultiHeartNumber, gachaSeriesId, gachaType, gachaPlayNumber, dto);
            }
        }
    }

    /// <summary>
    /// With enough hearts the exchange confirmation opens with the cost; otherwise a shortage
    /// message offers the shop.
    /// </summary>
    private void singleGachaPlay(int exchangeHeartNumber, int gachaSeriesId, int gachaType, int gachaPlayNumber, GachaEventTopDto dto)
    {
        if (UserDao.Heart >= exchangeHeartNumber)
        {
            GameObject playExchangeConfirm = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GachaEvent/GachaPlayExchangePopup"), null);
            GachaPlayExchangePopup script = playExchangeConfirm.GetComponent<GachaPlayExchangePopup>();
            script.ShowPopup(gachaSeriesId, gachaType, gachaPlayNumber, exchangeHeartNumber);
        }
        else
        {
            // The message takes the required amount first and the current balance second.
            string msg = string.Format(Message.GachaEventLackHeart, exchangeHeartNumber, UserDao.Heart);
            MessagePopup.Format popup = new MessagePopup.Format();
            popup.SetButton(Message.Yes, () =>
            {
                CommonPopupManager.ClosePopup();
                // The tab is stored before the shop opens so it starts on the heart tab.
                SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.HEART);
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopPopup"), () =>
                {
                    // 初プレ後、すぐハート低くならないようにガードした場合はここで初プレ状態の変更を行う
                    if (dto.BeginnerSetHeartStatusFlag)
                    {
                        // Clears the beginner flag when the shop closes, before the retry below.
                        dto.BeginnerSetHeartStatusFlag = false;
                    }
                    // Retries the whole tap, so costs are recomputed and the shortage message
                    // returns if hearts are still too few.
                    OnGachaPlayButton(gachaType, gachaPlayNumber);
                });
            }, Message.Close, () =>
            {
                CommonPopupManager.ClosePopup();
            });
            CommonPopupManager.ShowSmallPopupMessage(msg, null, 20,
                                        popup,
                                        color: "[0e1438]");
        }
    }

    /// <summary>
    /// Same flow as singleGachaPlay, using the multi cost and without the coupon path.
    /// </summary>
    private void multiGachaPlay(int exchangeMultiHeartNumber, int gachaSeriesId, int gachaType, int gachaPlayNumber, GachaEventTopDto dto)
    {
        if (UserDao.Heart >= exchangeMultiHeartNumber)
        {
            GameObject playExchangeConfirm = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GachaEvent/GachaPlayExchangePopup"), null);
            GachaPlayExchangePopup script = playExchangeConfirm.GetComponent<GachaPlayExchangePopup>();
            script.ShowPopup(gachaSeriesId, gachaType, gachaPlayNumber, exchangeMultiHeartNumber);
        }
        else
        {
            // Shows the multi cost as the required amount.
            string msg = string.Format(Message.GachaEventLackHeart, exchangeMultiHeartNumber, UserDao.Heart);
            MessagePopup.Format popup = new MessagePopup.Format();
            popup.SetButton(Message.Yes, () =>
            {
                CommonPopupManager.ClosePopup();
                SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.HEART);
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopPopup"), () =>
                {
                    // 初プレ後、すぐハート低くならないようにガードした場合はここで初プレ状態の変更を行う
                    if (dto.BeginnerSetHeartStatusFlag)
                    {
                        dto.BeginnerSetHeartStatusFlag = false;
                    }
                    // Retries through OnGachaPlayButton, which sends the multi type back here.
                    OnGachaPlayButton(gachaType, gachaPlayNumber);
                });
            }, Message.Close, () =>
            {
                CommonPopupManager.ClosePopup();
            });
            CommonPopupManager.ShowSmallPopupMessage(msg, null, 20,
                                        popup,
                                        color: "[0e1438]");
        }
    }

    /**
	 *   ガチャ解放処理
	 *   <param name="backNumberReleasePoint">不足ポイント数</param>
	 *   <param name="bannerImageUrl">バナー画像URL</param>
	 *   <param name="gachaSeriesTitle">ガチャイベント名</param>
	 */
    private void OnReleaseGacha(int backNumberReleasePoint, string bannerImageUrl, string gachaSeriesTitle)
    {
        // The close callback only writes a debug log; the screen is not rebuilt after a release.
        GameObject releaseGachaPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GachaEvent/GachaEventReleasePopup"), () =>
        {
            Debug.Log("POPUP CLOSE");
        });

        GachaEventReleasePopup script = releaseGachaPopup.GetComponent<GachaEventReleasePopup>();
        // Passes the current event id along with the values bound in sendCreateGachaType.
        script.ShowGachaEventReleasePopup(mGachaId, backNumberReleasePoint, bannerImageUrl, gachaSeriesTitle);
    }

    /**
	 *   会員限定ガチャ処理
	 */
    private void OnMemberOnlyGacha()
    {
        // SessionDataにショップのタブ指定を保存
        SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.SUBSCRIBE);
        // When the shop closes, StartTask runs again with isRedraw set, so the buttons are rebuilt
        // from whatever status the reloaded record holds.
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopPopup"), () =>
        {
            isRedraw = true;
            StartCoroutine(StartTask());
        });
    }

    /**
	 *   イベントバナー処理
	 * <summary>
	 *	@note イベントバナー押下時の動作
	 * </summary>
	 */
    public void onEventBanner()
    {
        // Same destination as OnInfoItemComplete.
        ShowGetEventItemScene();
    }

    /**
	 *   イベントアイテム一覧へ画面遷移
	 */
    private void ShowGetEventItemScene()
    {
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventItemListScene));
    }

    /**
	 *   ルームへ戻るボタン
	 */
    public void OnReturnRoomButton()
    {
        // Loads the my room scene through ShowMyRoomScene.
        ShowMyRoomScene();
    }

    /**
	 * ガチャイベント一覧画面へ遷移 
	 */
    public void OnBackButton()
    {
        // Returns to the event list scene.
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventListScene));
    }

    /// <summary>
    /// WebViewボタン処理
    /// </summary>
    /// <param name="url">移動先URL</param>
    public void OnHelpIcon(string url)
    {
        // The URL comes from the delegate parameter set in CreateEventLayout.
        OpenWebviewPopup(url);
    }

    /**
	 * ガチャカタログページへ遷移 
	 */
    public void OnItemInfoButton(string url)
    {
        // The URL comes from the delegate parameter set in CreateEventLayout.
        OpenWebviewPopup(url);
    }

    public void OpenWebviewPopup(string url)
    {
        // Shared by help and item breakdown: loads the webview prefab, shows it as a popup and
        // hands it the URL.
        var webViewPopupPrefab = Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup");
        var webViewPopup = CommonPopupManager.ShowPopup(webViewPopupPrefab, null);
        var scriptWebViewPopup = webViewPopup.GetComponent<WebViewPopup>();
        scriptWebViewPopup.SetUrl(url);
    }

    /**
	 * マイルームへ遷移
	 */
    private void ShowMyRoomScene()
    {
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
    }

    /**
	 *   フリー初回表示処理
	 * <summary>
	 *	@note フリー初回表示処理(二つオブジェクトが表示されるため)
	 * </summary>
	 */
    private void HideFreeBadge()
    {
        // default(DateTime) equals DateTime.MinValue, so when HomeDao has no date the save below
        // is skipped.
        DateTime gachaStartDate = default(DateTime);
        // ガチャ初プレイ日時が存在する場合は、NEWマークを非表示にするための演算を行う
        if (!string.IsNullOrEmpty(HomeDao.FreeGachaStartDate))
        {
            gachaStartDate = DateTime.Parse(HomeDao.FreeGachaStartDate, CultureInfo.InvariantCulture); // 日付
        }
        // セット値が最小ではない
        if (gachaStartDate != DateTime.MinValue)
        {
            // Saved under one global key using DateTime.ToString, which formats with the current
            // culture.
            VCPermanentData.SetData("FREE_GACHA_START_DATE", gachaStartDate.ToString());
        }
        // Footerのフラグをoffにしてあげる
        SessionData.Set(SessionDataKey.FOOTER_GACHA_FREE_FLAG, false);
    }

    /**
	* フリーガチャ初回表示処理
	* @note ガチャイベントのFreeGachaStartDateを保存
	*/
    private void SetFreeGachaStartDate(GachaEventTopDto eventDto)
    {
        // Same pattern as HideFreeBadge, but reads the event record and saves under a key that
        // includes the event id.
        DateTime gachaStartDate = default(DateTime);
        // ガチャイベントにガチャ初プレイ日時が存在する場合、保存を行う
        if (!string.IsNullOrEmpty(eventDto.FreeGachaStartDate))
        {
            gachaStartDate = DateTime.Parse(eventDto.FreeGachaStartDate, CultureInfo.InvariantCulture); // 日付
        }
        // セット値が最小ではない
        if (gachaStartDate != DateTime.MinValue)
        {
            // Skipped when the record has no date, since the value then stays MinValue.
            VCPermanentData.SetData(string.Format("GACHA_EVENT_LIST_FREE_GACHA_START_DATE_{0}", mGachaId), gachaStartDate.ToString());
        }

    }

    // ガチャイベントにBGMが設定されている場合はそれを再生する
    private void PlaySetBgm(string bgmurl)
    {
        // Returns early on an empty path.
        if (string.IsNullOrEmpty(bgmurl)) { return; }
        LocalBgmPlay(bgmurl);
    }

    public void LocalBgmPlay(string bgmurl)
    {
        // URLを配列に分割
        List<string> resourcesPath = StringUtility.StringToList(bgmurl, "?");
        // Drops any query after "?", so for example "bgm/a.mp3?v=2" becomes "bgm/a.mp3", prefixed
        // with the MyRoom cache type to form the cache-relative path.
        string bgmFilePath = FileUtility.CACHE_TYPE.MyRoom + "/" + resourcesPath[0];
        // 保存場所生成
        string localPath = string.Format("{0}/{1}/{2}/{3}", VCPlugin.GetPersistentDataPath(), "Audio", VCSoundUtility.SoundType.BGM, bgmFilePath);
        // 既に保存されているか
        if (File.Exists(localPath))
        {
            // A cached file is played at once, looping at volume 0.3, using the cache-relative
            // path.
            option.isLoop = true;
            VCSoundUtility.Play(bgmFilePath, VCSoundUtility.SoundType.BGM, option);
            VCSoundUtility.SetVolume(VCSoundUtility.SoundType.BGM, 0.3f);

        }
        else
        {
            // Without a resolvable remote URL nothing is downloaded and no BGM plays.
            string bgmpath = MasterDao.SetPathUrl(resourcesPath[0], MasterDao.KEY.none, MasterDao.SUB_KEY.none);
            if (string.IsNullOrEmpty(bgmpath))
            {
                return;
            }
            // 存在しなければダウンロードをしてからbgmを再生させる
            StartCoroutine(DownloadBgm(resourcesPath[0], localPath));
        }
    }

    /// <summary>
    /// Downloads to the same local path LocalBgmPlay checks, so later visits play from the cache;
    /// playback starts only after the download ends.
    /// </summary>
    public IEnumerator DownloadBgm(string bgmurl, string fullPath)
    {
        string url = MasterDao.SetPathUrl(bgmurl, MasterDao.KEY.none, MasterDao.SUB_KEY.none);
        string bgmPath = FileUtility.CACHE_TYPE.MyRoom + "/" + bgmurl;
        // The callback's false result marks the download as failed.
        var process = CommonWebRequest.Download(url, fullPath, (result) =>
        {
            if (!result)
            {
                isDlError = true;
            }
        }, true);

        // Advances the download enumerator by hand, one step per frame, until it finishes.
        while (process.MoveNext())
        {
            yield return null;
        }
        // Waits 0.5 s after the download before playing.
        yield return new WaitForSeconds(0.5f);
        if (!isDlError)
        {
            // Same settings as cached playback: looping, volume 0.3.
            option.isLoop = true;
            VCSoundUtility.Play(bgmPath, VCSoundUtility.SoundType.BGM, option);
            VCSoundUtility.SetVolume(VCSoundUtility.SoundType.BGM, 0.3f);
        }
    }
}
