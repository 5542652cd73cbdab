/*
 * Runs the result screen of the event gacha. Awake registers the scene, logs a view event, reads
 * the series id from session data and wires the skip and item-list buttons; Start adds a
 * GachaEventHelper and runs StartTask. StartTask hands the obtained items to the effect controller
 * with three callbacks: AddItemCount redraws the collection meter during the effect, OnFinish
 * unlocks navigation afterwards and OnClickItemIcon opens item details. The event-top and play
 * buttons defer to the helper's bonus-chance popup when a series id is set. BGM plays from a local
 * cache file or is downloaded first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/// <summary>
/// 英雄交響曲ガチャイベントのガチャ結果
/// </summary>
public class GachaEventResultSceneController : MonoBehaviour
{
    // ON、OFFフラグ
    private const int FLAG_ON = 1;
    private const int FLAG_OFF = 0;

    /// <summary>
    /// クッキープレイステータス
    /// 0: プレイ可能
    /// 1: クッキー不足
    /// 2: 休止中
    /// 3: 全回収完了
    /// 4: プレイ不可能(期間内に休止期間がはいってしまう)
    /// </summary>
    public enum PlayStatus
    {
        Possible,
        Shortage,
        TermOut,
        Completed,
        Impossible,
    }

    [SerializeField]
    private GachaResultEffectController effectController;

    [SerializeField]
    private GameObject meterObject;

    [SerializeField]
    private GameObject gachaPlayButtonObject;

    [SerializeField]
    private GameObject eventTopButtonObject;

    [SerializeField]
    private GameObject itemListButtonMask;

    [SerializeField]
    private UIButton itemListButton;

    [SerializeField]
    private UIButton skipButton;

    [SerializeField]
    private GameObject effectObject;

    [SerializeField]
    private GameObject tapBlockObject;

    [SerializeField]
    private GameObject gachaTopButton;

    // 回数を追加する前の結果数
    private int beforeItemCount;

    // ガチャシリーズ ID
    private int gachaSeriesId;

    private bool squareFlag;

    readonly Vector3 ItemListButtonCenterPosition = new Vector3(0, -312, 0);

    // ガチャTOPボタン画像
    private string gachaTopBtnSprite = "vip_event_result_return_btn";

    // スキップボタン画像
    private string skipButtonSprite = "vip_event_result_skip_btn";

    // ヘルパークラス
    GachaEventHelper helper = null;

    // DL失敗フラグ
    private bool isDlError = false;

    // BGMオプション
    private VCSoundUtility.BGMOption option = new VCSoundUtility.BGMOption();

    /// <summary>
    /// 初期処理
    /// </summary>
    void Awake()
    {
        // 共通シーン管理を初期化
        CommonSceneManager.AwakeScene(Message.GachaEventResultSceneName, SelectedFooterButtonType.MYROOM, true);

        // The view log runs as its own coroutine and is not awaited, so scene setup continues at
        // once.
        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_SCREEN_VIEW, "GachaEventResultScene", "", "", ""));

        // ガチャシリーズ ID 取得
        gachaSeriesId = SessionData.Get<int>(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID);

        // スキップボタン
        EventDelegate.Set(this.skipButton.onClick, delegate ()
        {
            // The skip button jumps the effect controller straight to its end state.
            this.effectController.SkipToFinish();
        });

        // アイテム一覧
        EventDelegate.Set(this.itemListButton.onClick, () => OnItemListButton());
        // The item list stays disabled while the effect plays; OnFinish enables it again.
        this.itemListButton.isEnabled = false;
    }

    /// <summary>
    /// 開始処理
    /// </summary>
    void Start()
    {
        // ヘルパー生成
        helper = this.gameObject.AddComponent<GachaEventHelper>();

        // The helper must be added before StartTask, because StartTask's last step and both
        // bonus-chance checks call it.
        StartCoroutine(StartTask());
    }

    /// <summary>
    /// 更新処理
    /// </summary>
    void Update()
    {
    }

    /// <summary>
    /// 開始タスク
    /// </summary>
    private IEnumerator StartTask()
    {
        // 獲得アイテム情報リストがセットされてるかどうか
        if (GachaPlayDao.GetItemInfoList != null && GachaPlayDao.GetItemInfoList.Count > 0)
        {
            // 回数を追加する前の結果数
            beforeItemCount = Mathf.Max(
                0,
                GachaPlayDao.GetCount - GachaPlayDao.GetItemInfoList.Count);

            // 演出開始
            this.effectController.Init(
                GachaPlayDao.GetItemInfoList,
                OnFinish,
                OnClickItemIcon,
                AddItemCount);
        }
        else
        {
            // Without items the effect controller is not initialised and beforeItemCount keeps its
            // default 0, so the meter below shows 0.
            Debug.LogError("獲得アイテム情報が存在しない");
        }

        // カウント表示
        SetCompleteStatus(beforeItemCount);
        SetBgm();

        // マイルーム遷移後のボーナスポップアップ表示フラグオン
        if (GachaPlayDao.BonusPopupDisplayFlag == FLAG_ON)
        {
            // ボーナスポップアップ表示フラグ
            GachaPlayDao.BonusPopupDisplayFlag = FLAG_OFF;
            // The bonus popup flag moves from GachaPlayDao into session data under the my-room key
            // and is cleared at its source, so it is handed over once per time it is set.
            SessionData.Set(SessionDataKey.MYROOM_BONUS_POPUP_DISPLAY_FLAG, FLAG_ON);
        }

        skipButton.GetComponent<UISprite>().spriteName = this.skipButtonSprite;

        // Waiting one frame lets the setup above apply before the common scene starts and the
        // bonus-chance effect begins.
        yield return null;

        // 共通シーン開始
        StartCoroutine(CommonSceneManager.StartScene());

        // ガチャ演出終了後、ボーナスチャンスポップアップ表示大演出
        StartCoroutine(this.helper.ShowBonusChancePopupSceneStart(gachaSeriesId));
    }

    /// <summary>
    /// 終了時の処理
    /// </summary>
    public void OnFinish()
    {
        // Called back by the effect controller when the effect ends: hides skip, shows the
        // event-top button, removes the tap blocker so the screen takes input, and unmasks the
        // item list.
        this.skipButton.gameObject.SetActive(false);
        this.eventTopButtonObject.SetActive(true);
        this.tapBlockObject.SetActive(false);
        this.itemListButton.isEnabled = true;
        this.itemListButtonMask.SetActive(false);
        // Whether more plays are possible decides how the play and top buttons look.
        this.SetGachaPlayButton();
    }

    /// <summary>
    /// ガチャから出たアイテムを詳しく表示
    /// </summary>
    /// <param name='gachaItemInfoDto'>獲得アイテム情報</param>
    public void OnClickItemIcon(GetItemInfoDto gachaItemInfoDto)
    {
        int itemType = gachaItemInfoDto.ItemType;
        // Items on this screen have just been obtained, so the flag is fixed at true for both the
        // popup and its close callback.
        bool getFlag = true;
        string itemName = gachaItemInfoDto.ItemName;
        string itemDetail = gachaItemInfoDto.ItemDetails;
        string itemImageUrl = gachaItemInfoDto.GetItemImageUrl;
        int mgStoryId = gachaItemInfoDto.MGstoryId;
        string voiceDownloadUrl = gachaItemInfoDto.GetDownloadFileUrl;
        int rate = gachaItemInfoDto.Rate;
        int releasCharaId = gachaItemInfoDto.ReleasCharaId;
        bool myroomReleasFlag = gachaItemInfoDto.MyroomReleasFlag;
        // Trial status comes from GachaPlayDao, not from the clicked item.
        bool myroomTrial = GachaPlayDao.MyroomTrialStatus;

        // Closing the detail popup lets the helper decide whether to show the bonus-chance popup,
        // using the series id, the get flag and the item type.
        var popup = CommonPopupManager.ShowPopup(
            Resources.Load<UnityEngine.GameObject>("Prefabs/Popup/GachaEvent/GachaItemDetailPopup"),
            () => helper.ShowBonusChancePopupItemClose(gachaSeriesId, getFlag, itemType));
        // The event master's BGM file name is passed so the popup can work with the same track
        // played here.
        StartCoroutine(popup.GetComponent<GachaItemDetailPopup>().ShowItemDetailPopup(
            itemType,
            getFlag,
            itemName,
            itemDetail,
            itemImageUrl,
            mgStoryId,
            voiceDownloadUrl,
            rate,
            releasCharaId,
            myroomTrial,
            myroomReleasFlag,
            true,
            GachaEventTopDao.GetMDto.BgmFileName
            ));
    }

    /// <summary>
    /// ゲットした個数表示
    /// </summary>
    private void SetCompleteStatus(int itemCount)
    {
        // 最大ゲット数
        int maxCount = GachaPlayDao.MaxGetCount;

        // ゲージの変更
        meterObject.transform.Find("ProgressBar").gameObject.GetComponent<UISprite>().fillAmount = (float)itemCount / (float)maxCount;

        // With itemCount 7 and MaxGetCount 10 the bar fills to 0.7 and the labels read "7" and
        // "/10".
        string getCnt = itemCount.ToString();
        string maxCnt = "/" + GachaPlayDao.MaxGetCount.ToString();

        // メーター上の表示変更
        meterObject.transform.Find("MeterNumber/GetLabel").GetComponent<UILabel>().text = getCnt;
        meterObject.transform.Find("MeterNumber/MaxLabel").GetComponent<UILabel>().text = maxCnt;
    }

    /// <summary>
    /// 追加した個数を表示
    /// </summary>
    /// <param name="addCount">ゲットした個数</param>
    private void AddItemCount(int addCount)
    {
        // 新しくゲットした結果数を算出
        int itemCount = this.beforeItemCount + addCount;
        // addCount is added to beforeItemCount, not to the value already shown; with
        // beforeItemCount 7 and addCount 2 the meter shows 9.
        this.SetCompleteStatus(itemCount);
    }

    /// <summary>
    /// ガチャを遊ぶボタンの切り替え
    /// </summary>
    private void SetGachaPlayButton()
    {
        // ガチャを遊べない場合表示を切り替え
        if (GachaPlayDao.GetCount == GachaPlayDao.MaxGetCount)
        {
            // Once every result has been collected, play is hidden and the item list button moves
            // to the centre position (0, -312, 0).
            this.gachaPlayButtonObject.SetActive(false);
            this.effectObject.SetActive(false);
            this.itemListButton.transform.localPosition = ItemListButtonCenterPosition;
        }
        else
        {
            // When plays remain, the top button gets its return sprite and is shown.
            gachaTopButton.GetComponent<UISprite>().spriteName = this.gachaTopBtnSprite;
            this.gachaTopButton.SetActive(true);
            int freePlayFlag = GachaPlayDao.FreePlayFlag;
            // The free-play object is hidden first, so it is visible only when the free flag is
            // on.
            gachaPlayButtonObject.transform.Find("FreeGachaObject").gameObject.SetActive(false);
            if (freePlayFlag == FLAG_ON)
            {
                // The discount label is filled with the remaining free play count.
                gachaPlayButtonObject.transform.Find("FreeGachaObject/DiscountLabel").GetComponent <UILabel>().text =
                    string.Format(Message.GachaEventDiscountFreePlay, GachaPlayDao.FreePlayCount.ToString());
                gachaPlayButtonObject.transform.Find("FreeGachaObject").gameObject.SetActive(true);
            }
            // クーポン保有時
            else if (GachaPlayDao.CouponFlag)
            {
                // The coupon balloon appears only when free play is off, so free play takes
                // precedence over a coupon.
                GameObject couponBalloon = gachaTopButton.transform.Find("CouponBalloon").gameObject;
                couponBalloon.transform.Find("Label").GetComponent<UILabel>().text = Message.GachaEventCouponBalloon;
                couponBalloon.SetActive(true);
            }
        }
    }

    /// <summary>
    /// イベントトップへ戻る
    /// </summary>
    public void OnEventTopButton()
    {
        // ボーナスチャンス発生中 かつ ボーナスチャンスを表示するシーンか
        if (gachaSeriesId != 0 && helper.CheckShowBonusChancePopup())
        {
            // ボーナスチャンスポップアップ表示
            helper.ShowBonusChancePopup(gachaSeriesId);
            // Returning here keeps the scene in place while the bonus-chance popup is up.
            return;
        }

        // イベントトップに戻る
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventTopScene));
    }

    /// <summary>
    /// ガチャを遊ぶボタン
    /// </summary>
    public void OnGachaPlayButton()
    {
        // ボーナスチャンス発生中 かつ ボーナスチャンスを表示するシーンか
        if (gachaSeriesId != 0 && helper.CheckShowBonusChancePopup())
        {
            // ボーナスチャンスポップアップ表示
            helper.ShowBonusChancePopup(gachaSeriesId);
            // Same rule as the event-top button: a pending bonus chance is shown instead of
            // playing.
            return;
        }

        // ガチャ案内とチケットの数確認
        if (UserDao.IsSubscriptionMember() || GachaPlayDao.MyroomTrialStatus || GachaPlayDao.FreePlayFlag == FLAG_ON)
        {
            // Subscription members, trial users and free-play users may play; free play costs 0
            // hearts, otherwise the exchange price applies. Everyone else gets the members-only
            // message below.
            int exchangeHeartCount = GachaPlayDao.FreePlayFlag == FLAG_ON ? 0 : GachaPlayDao.ExchangeHeartNumber;

            // With enough hearts the exchange popup opens; otherwise the shortage message offers
            // the shop.
            if (UserDao.Heart >= exchangeHeartCount)
            {
                // ガチャ遊ぶポップアップを表示
                var popup = CommonPopupManager.ShowPopup(
                    Resources.Load<GameObject>("Prefabs/Popup/GachaEvent/GachaPlayExchangePopup"), null);
                // Passed in order: the series id, two fixed values of 1, and the heart cost worked
                // out above.
                popup.GetComponent<GachaPlayExchangePopup>().ShowPopup(
                    gachaSeriesId,
                    1,
                    1,
                    exchangeHeartCount);
                return;
            }
            else
            {
                // The message shows the required hearts first and the current balance second.
                string message = string.Format(Message.GachaEventLackHeart, exchangeHeartCount, UserDao.Heart);
                MessagePopup.Format messageFormat = new MessagePopup.Format();
                messageFormat.SetButton(
                    Message.Yes,
                    () => {
                        // Yes closes this message and opens the shop on its heart tab.
                        CommonPopupManager.ClosePopup();

                        // ショップポップアップ表示(ハートの購入タブを表示)
                        SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.HEART);
                        CommonPopupManager.ShowPopup(
                            UnityEngine.Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopPopup"), () => {
                                // When the shop closes, the beginner heart flag is cleared and
                                // OnGachaPlayButton runs again, so the heart check repeats against
                                // the new balance.
                                if (GachaPlayDao.BeginnerSetHeartStatusFlag)
                                {
                                    GachaPlayDao.BeginnerSetHeartStatusFlag = false;
                                }
                                // ガチャ遊ぶポップアップを表示
                                this.OnGachaPlayButton();
                            });
                    },
                    Message.Close,
                    () =>
                    {
                        // Close only dismisses the message without opening the shop.
                        CommonPopupManager.ClosePopup();
                    });

                // The beginner heart flag is passed through to the small popup.
                CommonPopupManager.ShowSmallPopupMessage(message, null, 20, messageFormat, false, GachaPlayDao.BeginnerSetHeartStatusFlag, "[0e1438]");

            }
        }
        else
        {
            // Users outside the three allowed groups only see the members-only notice.
            CommonPopupManager.ShowSmallPopupMessage(Message.GachaEventGachaOnlyMember, null, 20, null, false, false, "[0e1438]");
        }
    }

    /// <summary>
    /// アイテム一覧を表示する
    /// </summary>
    public void OnItemListButton()
    {
        // ガチャアイテム一覧遷移
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventItemListScene));
    }

    /// <summary>
    /// ガチャTOPに戻る
    /// </summary>
    public void OnGachaTopButton()
    {
        // ガチャTOP遷移
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventTopScene));
    }
    
    /// <summary>
    /// 改行
    /// </summary>
    /// <param name="text">対象テキスト</param>
    /// <param name="offset">改行位置</param>
    /// <returns>変換後のテキスト</returns>
    private string AddNewLineText(string text, int offset = 20)
    {
        // i is a 1-based character position, so text[i - 1] is the current character.
        int i = 1;
        int lineLength = offset;

        string addText = text;
        string dispText = "";

        int tailNum = addText.Length % offset;

        // Text no longer than offset is returned unchanged.
        if (addText.Length <= offset)
        {
            return addText;
        }

        // Example with offset 5: "ABCDEFGHIJK" becomes "ABCDE\nFGHIJ\nK"; a 10-character text
        // gives "ABCDE\nFGHIJ" with no trailing break, because no break is added after the last
        // character.
        for (; i <= addText.Length; i++)
        {
            dispText = dispText + addText[i - 1].ToString();
            if (i == lineLength && i != addText.Length)
            {
                dispText = dispText + "\n";
                // The next break point moves a further offset characters on.
                lineLength = lineLength + offset;
            }
        }

        return dispText;
    }

    /// <summary>
    /// BGM設定
    /// </summary>
    private void SetBgm()
    {
        // Both the event master and the my-room BGM setting must exist; the my-room value only
        // gates playback, while the event's own file is the one played.
        if (GachaEventTopDao.GetMDto == null || MyRoomDao.Bgm == null)
        {
            return;
        }

        // Empty strings count like null, so nothing plays if either name is empty.
        if (!string.IsNullOrEmpty(GachaEventTopDao.GetMDto.BgmFileName)
            && !string.IsNullOrEmpty(MyRoomDao.Bgm))
        {
            PlaySetBgm(GachaEventTopDao.GetMDto.BgmFileName);
        }
    }

    /// <summary>
    /// BGMの再生設定
    /// </summary>
    /// <param name="bgmurl"></param>
    private void PlaySetBgm(string bgmurl)
    {
        if (string.IsNullOrEmpty(bgmurl)) return;
        //本体
        this.LocalBgmPlay(bgmurl);
    }

    /// <summary>
    /// ローカルBGM再生
    /// </summary>
    /// <param name="bgmurl"></param>
    public void LocalBgmPlay(string bgmurl)
    {
        // Everything after "?" is dropped, and the part before it names the cached file.
        List<string> strList = StringUtility.StringToList(bgmurl, "?");
        string bgmPath = FileUtility.CACHE_TYPE.MyRoom + "/" + strList[0];
        // The local path joins the persistent data path, "Audio", the BGM sound type and the
        // MyRoom-prefixed file name.
        string fullPath = string.Format("{0}/{1}/{2}/{3}", VCPlugin.GetPersistentDataPath(), "Audio", VCSoundUtility.SoundType.BGM, bgmPath);
        // A cached file is played in a loop through its relative path with no download.
        if (System.IO.File.Exists(fullPath)) //ローカル読み込み
        {
            option.isLoop = true;
            VCSoundUtility.Play(bgmPath, VCSoundUtility.SoundType.BGM, option);
        }
        else
        {
            //ダウンロード
            if (string.IsNullOrEmpty(MasterDao.SetPathUrl(strList[0], MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0))) return;
            // If no download URL can be built for the name, nothing plays.
            StartCoroutine(this.DownloadBgm(strList[0], fullPath));
        }
    }

    /// <summary>
    /// BGMダウンロード処理
    /// </summary>
    /// <param name="bgmurl"></param>
    /// <param name="fullPath"></param>
    /// <returns></returns>
    public IEnumerator DownloadBgm(string bgmurl, string fullPath)
    {
        // The URL is built again from the same name so the coroutine can also be started on its
        // own.
        string url = MasterDao.SetPathUrl(bgmurl, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
        string bgmPath = FileUtility.CACHE_TYPE.MyRoom + "/" + bgmurl;
        // The callback only ever sets isDlError to true when the download reports failure.
        var process = CommonWebRequest.Download(url, fullPath, (result) =>
        {
            if (!result)
            {
                this.isDlError = true;
            }
        }, true);

        // The download enumerator is stepped by hand, one step per frame, until it finishes.
        while (process.MoveNext())
        {
            yield return null;
        }

        //ロード時間分待つ
        yield return new WaitForSeconds(0.5f);

        // After a half-second pause for loading, the track plays looped only if no failure was
        // reported.
        if (!this.isDlError)
        {
            option.isLoop = true;
            VCSoundUtility.Play(bgmPath, VCSoundUtility.SoundType.BGM, option);
        }
    }
}
