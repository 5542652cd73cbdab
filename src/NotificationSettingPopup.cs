/*
 * Runs a push-notification settings popup on NGUI. Each time it is shown, it reloads the title
 * master list and the user's notice flags, then rebuilds the category toggles and a grid of title
 * logos from them. A tap on a toggle or logo reads the current on/off state from which child
 * object is active. If the OS-level push setting is enabled, the new flag goes to the server and
 * the whole popup is redrawn through ShowPopuptask. Otherwise an ON request switches to the guide
 * panel and is kept in the regist fields, which GetRegistParamDic hands to callers. Most toggle
 * handlers save the scroll position before a change, and SetLayout restores it after the rebuild.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// プッシュ通知の設定ポップアップ
/// </summary>
public class NotificationSettingPopup : MonoBehaviour
{
    /// <summary>
    /// Inspector-assigned roots. Awake looks up named children under them, so each must contain the
    /// child paths searched there: ScrollPanel, TitleGrid, ButtonGroup and Explanation.
    /// </summary>
    [SerializeField] private Transform settingPanel;
    [SerializeField] private Transform guidePanel;
    [SerializeField] private Transform titlePanel;
    [SerializeField] private Transform allNotification;
    [SerializeField] private Transform wholeNotification;
    [SerializeField] private Transform titleNotification;
    [SerializeField] private Transform subscriptionNotification;
    [SerializeField] private Transform dailyFreeNotification;
    [SerializeField] private Transform endofBreakNotification;
    [SerializeField] private Transform loveChoiceNotification;

    /// <summary>
    /// settingパネルのスクロール
    /// </summary>
    private Transform scrollPanel;

    /// <summary>
    /// titleパネルのグリッド
    /// </summary>
    private Transform grid;

    /// <summary>
    /// parentパネルのテーブル
    /// </summary>
    private Transform table;

    /// <summary>
    /// titlePanelのサイズを変更するために使用
    /// </summary>
    private UIWidget titlePanelWidget;

    /// <summary>
    /// 全通知グループのボタン
    /// </summary>
    private Transform buttonGroupAll;

    /// <summary>
    /// 全体通知グループのボタン
    /// </summary>
    private Transform buttonGroupWhole;

    /// <summary>
    /// タイトル通知グループのボタン
    /// </summary>
    private Transform buttonGroupTitle;

    /// <summary>
    /// サービス終了通知グループのボタン
    /// </summary>
    private Transform buttonGroupSubscription;

    /// <summary>
    /// 無料恋発見グループのボタン
    /// </summary>
    private Transform buttonGroupDailyFree;

    /// <summary>
    /// 休憩終了グループのボタン
    /// </summary>
    private Transform buttonGroupEndofBreak;

    /// <summary>
    /// 失敗しない恋探しグループのボタン
    /// </summary>
    private Transform buttonGroupLoveChoice;

    /// <summary>
    /// 赤枠用説明文
    /// </summary>
    private Transform explanation;

    /// <summary>
    /// titleList drives the logo grid. notificationList is read in SetLayout, where an
    /// IgnorePushFlag of 0 shows a toggle as on. ShowPopuptask reloads both on every run.
    /// </summary>
    private IList<MTitleDto> titleList;
    private IList<UPushNoticeDto> notificationList;

    /// <summary>
    /// Holds a change requested while the OS push setting was off, for GetRegistParamDic to return.
    /// registType 0 means no request is pending, and ShowPopuptask clears all three fields on each
    /// run.
    /// </summary>
    private int registTitleId = 0;
    private int registPushFlag = 0;
    private int registType = 0;

    /// <summary>
    /// Codes sent to the server as push_type and matched against PushNoticeType in SetLayout. The
    /// last two are public.
    /// </summary>
    private const int ALL_NOTIFICATION_TYPE = 1;
    private const int WHOLE_NOTIFICATION_TYPE = 2;
    private const int TITLE_NOTIFICATION_TYPE = 3;
    private const int SUBSCRIPTION_NOTIFICATION_TYPE = 4;
    private const int DAILYFREE_NOTIFICATION_TYPE = 5;
    public const int ENDOFBREAK_NOTIFICATION_TYPE = 6;
    public const int LOVECHOICE_NOTIFICATION_TYPE = 7;

    /// <summary>
    /// Values sent as ignore_push_flag. 0 (BUTTON_ON) means the notice is not ignored and 1 means
    /// it is, so ON is the smaller number.
    /// </summary>
    private const int BUTTON_ON = 0;
    private const int BUTTON_OFF = 1;

    /// <summary>
    /// While false, SetPositionOfTitle keeps only the first four logos visible. SwitchTitleDisplay
    /// flips this flag.
    /// </summary>
    private bool displayTitle = false;

    /// <summary>
    /// Copied from titleList.Count in SetLayout and used to size the expanded grid.
    /// </summary>
    private int titleCount;

    /// <summary>
    /// Scroll position that SetLayout restores after a rebuild. Tap handlers overwrite it with the
    /// current position before sending a change.
    /// </summary>
    private Vector3 panelPosition = new Vector3(0f, -20f, 0f);

    // Use this for initialization
    void Awake()
    {
        // Child lookups by name. If a child is renamed in the prefab, the matching field is left
        // null and the first use of it fails.
        scrollPanel = settingPanel.Find("ScrollPanel");
        table = scrollPanel.transform.Find("SettingTable");
        grid = titlePanel.Find("TitleGrid");
        buttonGroupAll = allNotification.Find("ButtonGroup");
        buttonGroupWhole = wholeNotification.Find("ButtonGroup");
        buttonGroupTitle = titleNotification.Find("ButtonGroup");
        buttonGroupSubscription = subscriptionNotification.Find("ButtonGroup");
        buttonGroupDailyFree = dailyFreeNotification.Find("ButtonGroup");
        buttonGroupEndofBreak = endofBreakNotification.Find("ButtonGroup");
        buttonGroupLoveChoice = loveChoiceNotification.Find("ButtonGroup");
        explanation = allNotification.Find("Explanation");
    }

    /// <summary>
    /// Update is called once per frame.
    /// </summary>
    public void Update()
    {
    }

    /// <summary>
    /// 通知設定ポップアップの表示
    /// </summary>
    public void ShowNotificationSettingPopup()
    {
        // Runs as a coroutine on this MonoBehaviour, so it stops if the object is disabled or
        // destroyed.
        StartCoroutine(ShowPopuptask());
    }

    /// <summary>
    /// Reloads data and rebuilds the popup. Every server update ends by running this again, so the
    /// toggles are redrawn from UserDao.PushNoticeList after each change.
    /// </summary>
    public IEnumerator ShowPopuptask()
    {

        // Clearing the pending change here means a value stored by a guide-panel path lasts only
        // until the next redraw.
        registTitleId = 0;
        registPushFlag = 0;
        registType = 0;

        // すべてのタイトルを取得
        titleList = MasterDao.MTitleDao.GetDtoList();

        // titlePanelのサイズを変更するために使用
        titlePanelWidget = titlePanel.GetComponent<UIWidget>();

        notificationList = new List<UPushNoticeDto>();
        // プッシュ通知がオフの場合
        if (!DeviceInfo.PushNotificationSettings)
        {
            // With the OS push setting off, registers ALL_NOTIFICATION_TYPE as ignored
            // (BUTTON_OFF, title 0). It waits for that request to finish before the list below is
            // read.
            yield return StartCoroutine(SetPushNoticeData(0, ALL_NOTIFICATION_TYPE, BUTTON_OFF));
        }

        // Read from UserDao after the possible request above. SetLayout treats an empty list by
        // greying out the whole table.
        notificationList = UserDao.PushNoticeList;

        // レイアウトをセットする
        yield return StartCoroutine(SetLayout());


    }

    /// <summary>
    /// Clears the logo grid and fills every label from Message. It then sets each toggle from its
    /// notice and recreates the logos. After one frame it lays out the grid and table and restores
    /// the saved scroll position.
    /// </summary>
    private IEnumerator SetLayout()
    {
        // Old logos are cleared first because CreateTitleLogo appends new instances, so each
        // redraw would otherwise add duplicates.
        NGUITools.DestroyChildren(this.grid);
        titleCount = titleList.Count;
        // Both version strings go through the same StringUtility conversion, so the comparison
        // below is between integers of one format. Below the threshold, the all-notification
        // explanation text is replaced.
        var Systemversion = StringUtility.ToIntSeparateVersion(SolteDor.VCPlugin.GetOSVersion(false));
        var iOSversion = StringUtility.ToIntSeparateVersion("8.0");

        // 環境文言
        if (Systemversion < iOSversion)
        {
            this.explanation.GetComponent<UILabel>().text = Message.AndroidNotificationexplanation;
        }

        this.settingPanel.Find("ContentHeader/Label").GetComponent<UILabel>().text = Message.NotificationContentHeader;
        this.settingPanel.Find("Note/Note").GetComponent<UILabel>().text = Message.NotificationNote;
        this.allNotification.Find("Label").GetComponent<UILabel>().text = Message.NotificationAll;
        this.wholeNotification.Find("Label").GetComponent<UILabel>().text = Message.NotificationWhole;
        this.wholeNotification.Find("Explanation").GetComponent<UILabel>().text = Message.NotificationWholeExplanation;
        this.titleNotification.Find("Label").GetComponent<UILabel>().text = Message.NotificationTitle;
        this.titleNotification.Find("Explanation").GetComponent<UILabel>().text = Message.NotificationTitleExplanation;
        this.subscriptionNotification.Find("Label").GetComponent<UILabel>().text = Message.NotificationSubscription;
        this.subscriptionNotification.Find("Explanation").GetComponent<UILabel>().text = Message.NotificationSubscriptionExplanation;
        this.dailyFreeNotification.Find("Label").GetComponent<UILabel>().text = Message.NotificationDailryFree;
        this.dailyFreeNotification.Find("Explanation").GetComponent<UILabel>().text = Message.NotificationDailryFreeExplanation;
        this.endofBreakNotification.Find("Label").GetComponent<UILabel>().text = Message.NotificationEndofBreak;
        this.endofBreakNotification.Find("Explanation").GetComponent<UILabel>().text = Message.NotificationEndofBreakExplanation;
        this.loveChoiceNotification.Find("Label").GetComponent<UILabel>().text = Message.NotificationLoveChoice;
        this.loveChoiceNotification.Find("Explanation").GetComponent<UILabel>().text = Message.NotificationLoveChoiceExplanation;
        // 取得してきた情報からプッシュ通知設定パネルを作成
        if (notificationList.Count == 0)
        {
            // With no notices at all, the table's Mask is shown to grey out the settings, and no
            // toggle is touched.
            this.table.Find("Mask").gameObject.SetActive(true);
        }
        else
        {
            bool titleNotificationFlag = false;

            foreach (UPushNoticeDto notice in notificationList)
            {
                // Defaults to the all-notification group. Type 1 and any type outside 1 to 7
                // therefore update that group's buttons.
                Transform buttonGroup = buttonGroupAll;

                // ボタンの状態の初期値はオフ
                bool buttonStatus = false;
                // An IgnorePushFlag of 0 means not ignored, so the button shows as on. Any other
                // value leaves it off.
                if (notice.IgnorePushFlag == 0)
                {
                    buttonStatus = true;
                }

                // 全通知
                if (notice.PushNoticeType == ALL_NOTIFICATION_TYPE)
                {
                    // 全通知プッシュ通知フラグがOFFの時グレーアウト
                    if (notice.IgnorePushFlag == 1)
                    {
                        // When all notifications are ignored, the Mask over the table greys out
                        // every other setting. If several type 1 notices arrive, the last one
                        // processed decides this.
                        this.table.Find("Mask").gameObject.SetActive(true);
                    }
                    else
                    {
                        this.table.Find("Mask").gameObject.SetActive(false);
                    }
                }
                // 全体通知
                else if (notice.PushNoticeType == WHOLE_NOTIFICATION_TYPE)
                {
                    buttonGroup = buttonGroupWhole;
                }
                // タイトル通知
                else if (notice.PushNoticeType == TITLE_NOTIFICATION_TYPE)
                {
                    // Title notices can arrive once per title. titleNotificationFlag becomes true
                    // as soon as any title notice so far has IgnorePushFlag 0, and it is never
                    // reset during the loop.
                    buttonGroup = buttonGroupTitle;
                    // どこかのタイトルでIgnorePushFlagが0の時フラグOn
                    if (notice.IgnorePushFlag == 0 | titleNotificationFlag)
                    {
                        titleNotificationFlag = true;
                    }
                }
                // サービス終了通知
                else if (notice.PushNoticeType == SUBSCRIPTION_NOTIFICATION_TYPE)
                {
                    buttonGroup = buttonGroupSubscription;
                }
                // 無料恋発見通知
                else if (notice.PushNoticeType == DAILYFREE_NOTIFICATION_TYPE)
                {
                    buttonGroup = buttonGroupDailyFree;
                }
                // 休憩終了通知
                else if (notice.PushNoticeType == ENDOFBREAK_NOTIFICATION_TYPE)
                {
                    buttonGroup = buttonGroupEndofBreak;
                }
                // 失敗しない恋探し通知
                else if (notice.PushNoticeType == LOVECHOICE_NOTIFICATION_TYPE)
                {
                    buttonGroup = buttonGroupLoveChoice;
                }

                // Called once per notice, so with several title notices each call redraws the same
                // title toggle. Once any title is on, the toggle stays on. For example, title
                // flags 1, 0, 1 give off, then on, then on.
                DisplayButton(buttonGroup, notice.PushNoticeType, buttonStatus, titleNotificationFlag);
            }
        }

        // タイトルロゴを作る
        foreach (MTitleDto titleDto in titleList)
        {
            // A logo is created for every master title, whether or not the user has a notice for
            // it.
            CreateTitleLogo(titleDto);
        }

        yield return null;

        // タイトルロゴの表示位置を調整
        SetPositionOfTitle();
        table.GetComponent<UITable>().Reposition();
        scrollPanel.transform.localPosition = panelPosition;
        // The clip offset's y is -(position.y + 20), so the default position y of -20 gives an
        // offset of 0. Moving the panel down by d moves the clip up by d, as NGUI scrolling does,
        // so the same content stays in view.
        scrollPanel.GetComponent<UIPanel>().clipOffset = new Vector2(0f, -(panelPosition.y + 20f));

        yield break;
    }

    /// <summary>
    /// タイトルロゴの表示位置を調整
    /// </summary>
    private void SetPositionOfTitle()
    {
        // Collapsed: logos after the first four (colNum) are hidden and rowNum stays 1. Expanded:
        // every logo is shown and rowNum is ceil(titleCount / 4).
        int count = 0;
        int rowNum = 1;
        int colNum = 4;

        foreach (Transform tran in this.grid)
        {
            if (!displayTitle)
            {
                if (count >= colNum)
                {
                    tran.gameObject.SetActive(false);
                    // The button gets the see-more text only when some logo is hidden. With four
                    // or fewer titles it keeps whatever text it had.
                    titlePanel.Find("Button/Label").GetComponent<UILabel>().text = Message.SeeMoreLabel;
                }
                count++;
                // Collapsing also resets the scroll to its top: clip offset 0 and y of -20, the
                // same pair SetLayout derives from the default position.
                this.scrollPanel.GetComponent<UIPanel>().clipOffset = new Vector2(0f, 0f);
                this.scrollPanel.transform.localPosition = new Vector3(0f, -20f, 0f);
            }
            else
            {
                tran.gameObject.SetActive(true);
                rowNum = (int)System.Math.Ceiling((double)titleCount / colNum);
                titlePanel.Find("Button/Label").GetComponent<UILabel>().text = Message.CloseLabel;
            }
        }
        // Height is 60 per row plus 30. For example, 10 titles give 3 rows and 210 when expanded,
        // or 90 when collapsed.
        titlePanelWidget.height = (60 * rowNum) + 30;
        // The grid is repositioned after visibility changes so that hidden logos leave no gaps.
        GridSort();
    }

    /// <summary>
    /// タイトルロゴを作る
    /// </summary>
    private void CreateTitleLogo(MTitleDto titleDto)
    {
        // Clones the TitleButtonBase template into the grid. The clone is named after TitleId,
        // which is how grid.Find locates its TitleMask here and in OnTabTitleButton.
        var titleButtonBase = titlePanel.Find("TitleButtonBase");
        GameObject titleObjectBase = titleButtonBase.gameObject;
        var titleObject = Instantiate(titleObjectBase, grid);   // 情報を基にButtonをGridに含ませる
        var titleButton = titleObject.transform.Find("Button");

        titleObject.name = titleDto.TitleId.ToString();
        titleObject.transform.localScale = new Vector3(1f, 1f, 1f);
        titleObject.SetActive(true);

        // The texture loads lazily. The callback hides the Loading child, assigns the texture and
        // enables its fade-in tween.
        titleObject.AddComponent<LazyLoadTexture>().SetUrl(titleDto.ImgUrl, (Texture2D texture) =>
        {
            titleObject.transform.Find("Texture/Loading").gameObject.SetActive(false);
            titleObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
            titleObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        });

        // NGUI's EventDelegate binds to OnTabTitleButton by name, with its two parameters filled
        // in here. Renaming that method or changing its parameter list breaks the click.
        EventDelegate eventDelegate = new EventDelegate(this, "OnTabTitleButton");
        eventDelegate.parameters[0].value = titleDto.TitleId;
        eventDelegate.parameters[1].value = titleObject;
        titleButton.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);

        // ステータスに応じたオブジェクトを表示
        grid.Find(titleDto.TitleId + "/TitleMask").gameObject.SetActive(true);

        // TitleMask starts active, which means the title is off. It is hidden only when this title
        // has a notice with IgnorePushFlag 0, so a title with no notice shows as off.
        UPushNoticeDto notificationDto = UserDao.GetDtoTitleNotification(titleDto.TitleId);
        if (notificationDto != null)
        {
            if (notificationDto.IgnorePushFlag == 0)
            {
                grid.Find(titleDto.TitleId + "/TitleMask").gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// ボタンの表示
    /// </summary>
    private void DisplayButton(Transform buttonGroup, int type, bool flag, bool titleFlag = false)
    {
        // Afterwards exactly one of ButtonOn and ButtonOff is active. The tap handlers read that
        // active state to decide the next flag to send.
        var buttonOn = buttonGroup.Find("ButtonOn").gameObject;
        var buttonOff = buttonGroup.Find("ButtonOff").gameObject;

        if (flag)
        {
            buttonOn.SetActive(true);
            buttonOff.SetActive(false);
        }
        else
        {
            buttonOn.SetActive(false);
            buttonOff.SetActive(true);
        }

        // プッシュ通知種別が3（タイトル通知）
        if (type == TITLE_NOTIFICATION_TYPE && titleFlag == true)
        {
            buttonOn.SetActive(true);
            buttonOff.SetActive(false);
        }
    }

    /// <summary>
    /// タイトル一覧の表示状況を切り替える
    /// </summary>
    public void SwitchTitleDisplay()
    {
        if (displayTitle == true)
        {
            displayTitle = false;
        }
        else
        {
            displayTitle = true;
        }

        // Logos are laid out at once. The table is repositioned one frame later, after the title
        // panel height set by SetPositionOfTitle.
        SetPositionOfTitle();
        StartCoroutine(RepositionTable());
    }

    private IEnumerator RepositionTable()
    {
        yield return null;
        table.GetComponent<UITable>().Reposition();
    }

    private void GridSort()
    {
        this.grid.gameObject.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// ボタンの状態を切り替える
    /// </summary>
    /// <param name="buttonGroup"></param>
    private void SwitchButton(Transform buttonGroup, int type, int titleId = 0)
    {
        // The new flag is the opposite of the shown state. ButtonOn inactive means the button is
        // off, so the tap requests ON (0); otherwise it requests OFF (1). This local variable
        // shadows the field of the same name.
        int registPushFlag = BUTTON_OFF;

        // ボタングループの表示切替
        var buttonOn = buttonGroup.Find("ButtonOn").gameObject;
        var buttonOff = buttonGroup.Find("ButtonOff").gameObject;

        if (!buttonOn.activeSelf)
        {
            registPushFlag = BUTTON_ON;
        }

        // 現在のパネル位置取得
        this.panelPosition = this.scrollPanel.transform.localPosition;

        // プッシュ通知がオフの場合
        if (!DeviceInfo.PushNotificationSettings && registPushFlag == BUTTON_ON)
        {
            // DB登録パラメータ
            this.registTitleId = 0;
            // Turning on while the OS setting is off sends nothing. The request is stored with
            // title 0 for GetRegistParamDic, and the guide panel is shown.
            this.registPushFlag = registPushFlag;
            this.registType = type;

            // ナビゲーションポップアップを表示
            ShowNotificationGuidePopup(true);
            return;
        }
        else if (!DeviceInfo.PushNotificationSettings && registPushFlag == BUTTON_OFF)
        {
            // Turning off while the OS setting is off sends nothing from here and just redraws. In
            // that state ShowPopuptask itself registers all notifications as off.
            StartCoroutine(ShowPopuptask());
            return;
        }

        // DB登録処理
        StartCoroutine(SetPushNoticeDataandLayout(titleId, type, registPushFlag));
    }

    #region プッシュ通知設定ボタン、閉じるボタン
    /// <summary>
    /// 全通知ボタンを押すとき
    /// </summary>
    public void OnTapAllNotificationButton()
    {
        // ボタングループの表示切替
        var buttonOn = buttonGroupAll.Find("ButtonOn").gameObject;
        var buttonOff = buttonGroupAll.Find("ButtonOff").gameObject;
        // The all-notification toggle never sends OFF from this handler. Tapping it while it is on
        // only shows the attention dialog, and the off request is sent by OnTapAllOffButton. The
        // final call sends title 0, type 1 and flag 0 as literals.
        int registPushFlag = BUTTON_ON;

        this.panelPosition = this.scrollPanel.transform.localPosition;

        // ボタンOnで押すとき
        if (buttonOn.activeSelf)
        {
            // OSのプッシュ通知設定のリンク先ナビゲーションポップアップを表示
            ShowNotificationGuidePopup(false);
            return;
        }

        // プッシュ通知がオフの場合
        if (!DeviceInfo.PushNotificationSettings)
        {
            // DB登録パラメータ
            this.registTitleId = 0;
            this.registPushFlag = registPushFlag;
            this.registType = ALL_NOTIFICATION_TYPE;

            // ナビゲーションポップアップを表示
            ShowNotificationGuidePopup(true);
            return;
        }

        // DB登録処理
        StartCoroutine(SetPushNoticeDataandLayout(0, 1, 0));
    }

    /// <summary>
    /// 全体通知ボタンを押すとき
    /// </summary>
    public void OnTapWholeNotifecationButton()
    {
        // Each category handler only picks its button group and type code, and SwitchButton does
        // the rest.
        SwitchButton(buttonGroupWhole, WHOLE_NOTIFICATION_TYPE);
    }

    /// <summary>
    /// タイトル通知ボタンを押すとき
    /// </summary>
    public void OnTapTitleNotificationButton()
    {
        SwitchButton(buttonGroupTitle, TITLE_NOTIFICATION_TYPE);
    }

    /// <summary>
    /// サービス終了通知ボタンを押すとき
    /// </summary>
    public void OnTapSubscriptionNotificationButton()
    {
        SwitchButton(buttonGroupSubscription, SUBSCRIPTION_NOTIFICATION_TYPE);
    }

    /// <summary>
    /// 無料恋発見通知ボタンを押すとき
    /// </summary>
    public void OnTapDailyFreeNotificationButton()
    {
        SwitchButton(buttonGroupDailyFree, DAILYFREE_NOTIFICATION_TYPE);
    }

    /// <summary>
    /// 休憩終了通知ボタンを押すとき
    /// </summary>
    public void OnTapEndofBreakNotificationButton()
    {
        SwitchButton(buttonGroupEndofBreak, ENDOFBREAK_NOTIFICATION_TYPE);
    }

    /// <summary>
    /// 休失敗しない恋探し通知ボタンを押すとき
    /// </summary>
    public void OnTapLoveChoiceNotificationButton()
    {
        SwitchButton(buttonGroupLoveChoice, LOVECHOICE_NOTIFICATION_TYPE);
    }

    /// <summary>
    /// タイトル通知のボタンを押すとき
    /// </summary>
    private void OnTabTitleButton(int titleId, GameObject titleObject)
    {
        // A title's state lives in its TitleMask. An active mask means the title is off, so the
        // tap requests ON.
        var titleMask = grid.Find(titleId + "/TitleMask").gameObject;

        // ボタンの状態の初期値はオフ
        int registPushFlag = BUTTON_OFF;
        if (titleMask.activeSelf)
        {
            registPushFlag = BUTTON_ON;
        }

        // プッシュ通知がオフの場合
        if (!DeviceInfo.PushNotificationSettings && registPushFlag == BUTTON_ON)
        {
            // DB登録パラメータ
            this.registTitleId = titleId;
            // Stored with this title's id so GetRegistParamDic can return the per-title request.
            this.registPushFlag = registPushFlag;
            this.registType = TITLE_NOTIFICATION_TYPE;

            // ナビゲーションポップアップを表示
            ShowNotificationGuidePopup(true);
            return;
        }
        else if (!DeviceInfo.PushNotificationSettings && registPushFlag == BUTTON_OFF)
        {
            StartCoroutine(ShowPopuptask());
            return;
        }

        // Sends the per-title flag, then redraws through ShowPopuptask.
        StartCoroutine(SetPushNoticeDataandLayout(titleId, TITLE_NOTIFICATION_TYPE, registPushFlag));
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }
    #endregion

    /// <summary>
    /// DB登録処理
    /// </summary>
    /// <param name="titleId"></param>
    /// <param name="type"></param>
    /// <param name="pushFlag"></param>
    /// <returns></returns>
    public IEnumerator SetPushNoticeDataandLayout(int titleId, int type, int pushFlag)
    {
        // プッシュ通知設定変更
        yield return StartCoroutine(SetPushNoticeData(titleId, type, pushFlag));

        // レイアウトをセットする
        StartCoroutine(ShowPopuptask());
    }

    /// <summary>
    /// プッシュ通知設定をDBに登録する
    /// </summary>
    private IEnumerator SetPushNoticeData(int titleId, int type, int pushFlag)
    {
        // Every value is sent as a string. Callers pass a title_id of 0 for every type except
        // title notices.
        var param = new Dictionary<string, object>();
        param.Add("push_type", type.ToString());
        param.Add("title_id", titleId.ToString());
        param.Add("ignore_push_flag", pushFlag.ToString());

        string responseData = "";
        var process = CommonWebRequest.Api("/api/push_regist_api.php", param, delegate (string response)
        {
            responseData = response;
        }, false);

        // Steps the request's enumerator by hand, one frame per step, and discards the values it
        // yields. SetPushNoticeData finishes only when that enumerator is exhausted, which is what
        // the callers' yield return waits on.
        while (process.MoveNext())
        {
            yield return null;
        }
    }

    /// <summary>
    /// OSのプッシュ通知設定のガイドパネルを表示する
    /// </summary>
    public void ShowNotificationGuidePopup(bool flag)
    {
        // Swaps the settings panel for the guide panel. flag false shows the attention message,
        // used when the all-notification toggle is tapped while on. flag true shows the
        // OS-settings guidance, used when an ON request meets a disabled OS setting.
        this.guidePanel.gameObject.SetActive(true);
        this.settingPanel.gameObject.SetActive(false);

        // 二重でアタッチしているのでコンポーネントを一つ削除
        Destroy(settingPanel.gameObject.GetComponent<TweenAlpha>());

        // The tween added here is destroyed again in OnCloseGuidePanel when the panels swap back.
        PanelTweenAlpha(guidePanel);

        guidePanel.transform.Find("HeaderLabel").GetComponent<UILabel>().text = Message.NotificationSetting;

        var attention = guidePanel.transform.Find("AttentionMessage");
        var message = guidePanel.Find("Message");

        if (!flag)
        {
            attention.gameObject.SetActive(true);
            message.gameObject.SetActive(false);

            attention.GetComponent<UILabel>().text = Message.NotificationAttensionMessage;
            attention.Find("Buttons/LeftButton/Label").GetComponent<UILabel>().text = Message.Yes;
            attention.Find("Buttons/RightButton/Label").GetComponent<UILabel>().text = Message.No;
        }
        else
        {
            var iExplanation = message.Find("I_Explanation").gameObject;
            var aExplanation = message.Find("A_Explanation").gameObject;

            message.Find("Message").GetComponent<UILabel>().text = Message.NotificationGuideMessage;
            iExplanation.transform.Find("GuideMessage").GetComponent<UILabel>().text = Message.IosNotificationGuideMessage;
            aExplanation.transform.Find("GuideMessage").GetComponent<UILabel>().text = Message.AndroidNotificationGuideMessage;

            message.gameObject.SetActive(true);
            attention.gameObject.SetActive(false);

            message.transform.Find("Buttons/LeftButton/Label").GetComponent<UILabel>().text = Message.SettingLabel;
            message.transform.Find("Buttons/RightButton/Label").GetComponent<UILabel>().text = Message.LaterLabel;
            // Only the Android explanation is shown. The iOS one is hidden in this branch.
            iExplanation.SetActive(false);
            aExplanation.SetActive(true);
            aExplanation.transform.Find("Note").GetComponent<UILabel>().text = Message.AndroidNotificationNote;

        }

    }

    /// <summary>
    /// OSのプッシュ通知設定ページのリンク先ガイドパネルを閉じて、設定パネルに戻る
    /// </summary>
    public void OnCloseGuidePanel()
    {
        // マイルームの場合はポップアップを戻す
        if (SceneManager.GetActiveScene().name == SceneName.MyRoomScene.ToString())
        {
            // In MyRoomScene, closing the guide closes the whole popup instead of returning to the
            // settings panel.
            OnCloseButton();
            return;
        }

        // 一つにまとめる
        this.settingPanel.gameObject.SetActive(true);
        this.guidePanel.gameObject.SetActive(false);

        // 二重でアタッチしているのでコンポーネントを一つ削除
        Destroy(guidePanel.gameObject.GetComponent<TweenAlpha>());

        // Mirrors ShowNotificationGuidePopup: the guide panel's tween was destroyed above, and a
        // new one fades in the settings panel.
        PanelTweenAlpha(settingPanel);
    }

    /// <summary>
    /// OSのプッシュ通知設定ページのリンク先ポップアップで設定を変更しないでポップアップを閉じる
    /// </summary>
    public void OnTapAllOffButton()
    {
        // Returns to the settings panel first, then registers all notifications as OFF (type 1,
        // flag 1) and redraws.
        OnCloseGuidePanel();
        StartCoroutine(SetPushNoticeDataandLayout(0, 1, BUTTON_OFF));
    }

    /// <summary>
    /// OSのプッシュ通知設定ページのリンク先に進む
    /// </summary>
    public void OnTapApplicationSetting()
    {
        // Nothing is sent to the server here. Any stored regist fields still carry the requested
        // change for GetRegistParamDic.
        ApplicationSettinsPlugin.OpenApplicationSetting();
        OnCloseGuidePanel();
    }

    /// <summary>
    /// Returns the stored change as type, flag and titleId ints, or null when none is pending.
    /// Because the return type is the non-generic IDictionary, callers get each value back as an
    /// object.
    /// </summary>
    public IDictionary GetRegistParamDic()
    {
        // 全通知のボタンを切り替えずパネルを閉じた場合
        if (this.registType == 0)
        {
            return null;
        }

        IDictionary registParam = new Dictionary<string, int>();
        registParam.Add("type", this.registType);
        registParam.Add("flag", this.registPushFlag);
        registParam.Add("titleId", this.registTitleId);
        return registParam;
    }

    /// <summary>
    /// パネルのフェードイン演出
    /// </summary>
    private void PanelTweenAlpha(Transform panel)
    {
        // Adds a fresh TweenAlpha on every call, which is why callers destroy the other panel's
        // tween when swapping. The settings make it fade from 0 to 1 over 0.3 seconds, played
        // once.
        TweenAlpha tween = panel.gameObject.AddComponent<TweenAlpha>();
        panel.gameObject.GetComponent<TweenAlpha>().Play();
        panel.gameObject.GetComponent<TweenAlpha>().from = 0f;
        panel.gameObject.GetComponent<TweenAlpha>().to = 1f;
        panel.gameObject.GetComponent<TweenAlpha>().style = UITweener.Style.Once;
        panel.gameObject.GetComponent<TweenAlpha>().duration = 0.3f;
    }

}
