/*
 * Runs the title screen from launch until the player can tap to start. Awake clears session data,
 * locks portrait orientation, creates persistent helper objects and hides the title visuals, then
 * starts Checkjson and StartTask side by side. StartTask calls the wake-up, comeback-bonus, user
 * and master-data APIs in order, refreshes store products, finishes pending point purchases, shows
 * the title image and runs the keychain UID check before StartNext shows popups and enables the
 * start button, or resumes a story when THREED_TOUCH_START_FLAG is set. Popups wait on
 * isFinishTransferPopup and isFinishPolicyCheck, and Update follows a pending deep link once
 * isFinishTask, isFinishPolicyCheck and isDeepLinkCheckStart are all true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using SolteDor;

public class TopSceneController : MonoBehaviour {
    /// <summary>
    /// フラグ有効
    /// </summary>
    const string FLAG_ON = "1";

    /// <summary>
    /// フラグ無効
    /// </summary>
    const string FLAG_OFF = "0";

    /// <summary>
    /// プラグイン呼び出し成功
    /// </summary>
    const int PLUGIN_RESULT_OK = -1;

    /// <summary>
    /// Shows the UID and app version; StartNext sets its text, and ImageDisp makes its object
    /// visible.
    /// </summary>
    [SerializeField]
    UILabel UinfoLabel;  //uid,アプリのバージョンの場所
    /// <summary>
    /// Holds the child objects Loading, Texture, UinfoLabel and ButtonStart, found by name, so
    /// renaming them in the scene breaks the Find calls below.
    /// </summary>
    [SerializeField]
    Transform BackgroundPanel;
    /// <summary>
    /// Kept inactive until ImageDisp reveals it together with the title image.
    /// </summary>
    [SerializeField]
    Transform ControlPanel;
    /// <summary>
    /// Shown only when MasterDao.MShowVaplTransferButton is 1.
    /// </summary>
    [SerializeField]
    GameObject VaplTransferPopup;
    [SerializeField]
    GameObject TransferPopup;

    /// <summary>
    /// Added at runtime in SetupObject and replayed by ImageDisp to fade the background in.
    /// </summary>
    TweenAlpha mTweenAlpha;
    /// <summary>
    /// Set only in TransferPopupRemind, so the same instant is used both for the interval
    /// comparison and for the newly saved reference date.
    /// </summary>
    DateTime nowDateTime;

    /// <summary>
    /// Values are IDs passed to MTopImageDao.GetDto to choose which title image to download.
    /// </summary>
    private enum ImageType {
        DEFAULT = 1,
        VOLUSER = 2
    }

    /// <summary>
    /// Days between transfer reminders; TransferPopupRemind also uses it to move the reference date
    /// back so a purchasing user is reminded at once.
    /// </summary>
    const int REMIND_INTERVAL = 14;

    /// <summary>
    /// The loading panel is shown first so the screen stays covered while SetupObject hides the
    /// title parts and the startup coroutines run.
    /// </summary>
    void Awake() {
        CommonWebRequest.GetLoadingPanel().Visible(700);

        // Clears session values from any earlier visit to this scene before the startup flow reads
        // flags such as DEEP_LINK_START_FLAG.
        SessionData.DeleteAll();

        //画面の向きを縦に固定
        SetResolution.Set(SetResolution.Resolution.Portrait);

        //CommonSceneManagerのAwakeSceneの呼び出し
        CommonSceneManager.AwakeScene();

        //PushNotificationAchievementObject作成
        CreatePushNotificationAchievementObject();

        // Must follow AwakeScene and the push object creation because it ends by starting the
        // network coroutines.
        SetupObject();
    }

    /// <summary>
    /// Order matters: the tween component must exist before ImageDisp can run, and the title parts
    /// are hidden before StartCheckJson begins work that later reveals them.
    /// </summary>
    void SetupObject() {
        CreateDontDestroyObject();

        this.mTweenAlpha = BackgroundPanel.gameObject.AddComponent<TweenAlpha>();
        this.mTweenAlpha.style = TweenAlpha.Style.Once;

        //画像を表示しないように設定
        BackgroundPanel.Find("Loading").gameObject.SetActive(false);
        BackgroundPanel.Find("Texture").gameObject.SetActive(false);
        BackgroundPanel.Find("UinfoLabel").gameObject.SetActive(false);
        BackgroundPanel.Find("ButtonStart").gameObject.SetActive(false);

        ControlPanel.gameObject.SetActive(false);

        //背景BGM停止
        VCSoundUtility.Stop(VCSoundUtility.SoundType.BGM, 0.2f);

        StartCheckJson();
    }

    /// <summary>
    /// Set by StartNext after the policy popup and cache cleanup; until then OnTapBackground
    /// ignores taps.
    /// </summary>
    bool isFinishTask = false;
    /// <summary>
    /// Set when the transfer reminder is skipped or the TransferPopup closes; WaitPopupCheck blocks
    /// the notification and birthday popups until it is true.
    /// </summary>
    bool isFinishTransferPopup = false;
    /// <summary>
    /// Set when the policy popup closes or when the stored policy version already matches
    /// MasterDao.MPolicyVersion.
    /// </summary>
    bool isFinishPolicyCheck = false;  //タイトル画面でポリシー画面の呼び出しが終わっているか
    /// <summary>
    /// Set by PlsitFraudcheck when the keychain UID differs from the stored UID; while true,
    /// tapping the background shows AttentionPopup instead of loading HomeScene.
    /// </summary>
    private bool CheckkeyChain;
    /// <summary>
    /// Armed by StartNext and cleared by Update once the deep link is handled, so the deep link is
    /// followed at most once per arming.
    /// </summary>
    private bool isDeepLinkCheckStart = false;
    /// <summary>
    /// Assigned by CreateDeepLinkObject whether the object is found or newly made, so Update always
    /// has it to read.
    /// </summary>
    GameObject DeepLink;

    /// <summary>
    /// Polls each frame until startup, the policy check and deep link arming are all complete, then
    /// moves to the deep link scene; with an empty URI the arming is cleared and the player stays
    /// on the title screen.
    /// </summary>
    void Update() {
        if (isFinishTask && isFinishPolicyCheck && isDeepLinkCheckStart) {
            if (SessionData.Get<bool>(SessionDataKey.DEEP_LINK_START_FLAG)) {
                isDeepLinkCheckStart = false;
                string deepLink = SessionData.Get<string>(SessionDataKey.DEEP_LINK_URI);
                if (!string.IsNullOrEmpty(deepLink)) {
                    DeepLink.GetComponent<DeepLinkController>().MoveScene(deepLink);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Each Create call first looks for an object by name, so re-entering this scene reuses the
    /// persistent objects instead of making duplicates.
    /// </summary>
    void CreateDontDestroyObject() {
        //LoadStoryObject作成
        CreateLoadStoryObject();

        //DeepLinkObject作成
        CreateDeepLinkObject();

        //AdjustObject作成
        CreateAdjustObject();

        //FabricObject作成
        CreateFabricObject();

        //IronSourceObject作成
        CreateIronSourceObject();

        //デバッグ用のオブジェクト作成
        CreateDebugObject();
    }

    /// <summary>
    /// Checkjson and StartTask run as independent coroutines; neither waits for the other.
    /// </summary>
    void StartCheckJson() {
        StartCoroutine(Checkjson());

        //タスク処理＆起動ログ送信＆紹介コード確認
        StartCoroutine(this.StartTask());
    }

    /// <summary>
    /// Reconciles the JSON backup stored under "rsp" with the permanent data UID, and rebuilds that
    /// file once per install, guarded by PREFS_SAVE_JSON_FILE_REMAKE_FLAG.
    /// </summary>
    public IEnumerator Checkjson() {
        Dictionary<string, System.Object> JsonData = PrefsSaveJsonData.Load("rsp");

        // With no saved JSON there is nothing to reconcile: the remake flag is set directly, and a
        // first save is written only when a UID already exists.
        if (JsonData == null) {
            if (!SolteDor.VCPermanentData.HasKeyAndNullOrEmptyCheck(SolteDor.VCPermanentData.KEY.UID)) {
                SolteDor.VCPermanentData.SetData("PREFS_SAVE_JSON_FILE_REMAKE_FLAG", FLAG_ON);
                yield break;
            } else {
                PrefsSaveJsonData.SaveFirst("rsp");
                SolteDor.VCPermanentData.SetData("PREFS_SAVE_JSON_FILE_REMAKE_FLAG", FLAG_ON);
                yield break;
            }
        }

        // When the JSON holds a non-empty UID but permanent data has none, the backup UID is
        // removed and the mismatch is reported to the server with the currently stored UID.
        if (JsonData.ContainsKey(SolteDor.VCPermanentData.KEY.UID.ToString())) {
            if (!SolteDor.VCPermanentData.HasKeyAndNullOrEmptyCheck(SolteDor.VCPermanentData.KEY.UID)) {
                if ((JsonData[SolteDor.VCPermanentData.KEY.UID.ToString()] as string) != "") {
                    PrefsSaveJsonData.DeleteUidSave(JsonData);

                    StartCoroutine(ErrorCallDao.DoErrorCallPostAPI(string.Format(Message.ErrorDeletePreference, SolteDor.VCPermanentData.GetData(SolteDor.VCPermanentData.KEY.UID)), ErrorCallDao.ERROR_TYPE.ERROR, 5f));
                }
            }
        }

        // Runs once: after the flag is set to FLAG_ON, later launches skip the rebuild.
        if (!SolteDor.VCPermanentData.HasKeyAndNullOrEmptyCheck("PREFS_SAVE_JSON_FILE_REMAKE_FLAG")) {
            PrefsSaveJsonData.RemakeJsonFIle("rsp", JsonData);
            SolteDor.VCPermanentData.SetData("PREFS_SAVE_JSON_FILE_REMAKE_FLAG", FLAG_ON);
        }
        yield break;
    }

    /// <summary>
    /// Main startup sequence; every yield return waits for its API before the next step, so user
    /// data and master data are loaded before anything reads MasterDao or UserDao.
    /// </summary>
    IEnumerator StartTask() {
        // Shared with the error callback so CheckErrorInfoAction knows how many retries have
        // already been made.
        int retryCount = 0;  //リトライの回数

        // On failure the error handler decides whether to retry; a retry calls OnRetry on the
        // error info and increments retryCount. On success the UID is saved to the keychain and
        // the ID event is tracked.
        yield return StartCoroutine(SolteDor.VCWakeUp.StartTask((backResult, backData, backApiErrorInfo) => {
            if (!backResult) {
                CommonWebRequest.CheckErrorInfoAction(backApiErrorInfo, (retry) => {
                    backApiErrorInfo.OnRetry();
                    retryCount++;
                }, retryCount);
            } else {
                //KeyChain保存処理
                KeyChainHelper.SaveDlapUid();

                //タスク処理イベントの呼び出し(アプリ起動のタイミング)
                AdjustSettings.TrackEventVID();
            }
        }));

        Debug.Log("<color=red>UID:" + SolteDor.VCPermanentData.GetData(SolteDor.VCPermanentData.KEY.UID) + "</color>");

        //起動ログ送信
        AdjustSettings.TrackEventWakeUp();

        //スクリーンビュートラッキング
        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_SCREEN_VIEW, SceneName.TopScene.ToString(), "", "", ""));

        //==============================================
        // 復帰ボーナスの確認
        //==============================================
        yield return StartCoroutine(CommonWebRequest.Api("/api/comeback_bonus_regist_api.php"));

        //==============================================
        // ユーザー情報取得
        //==============================================
        IDictionary<string, object> data = new Dictionary<string, object>();
        // Device details sent with the user API call; the push setting is sent as the string "1"
        // or "0".
        data.Add("country_code", DeviceInfo.Country);
        data.Add("language_code", DeviceInfo.Language);
        data.Add("device_time", DeviceInfo.DeviceTime);
        data.Add("connection_type", DeviceInfo.ConnectType);
        data.Add("push_notification_setting_flag", (DeviceInfo.PushNotificationSettings ? 1 : 0).ToString());
        yield return StartCoroutine(CommonWebRequest.Api("/api/user_api.php", data));

        // Both DAOs are reset before MasterDao.Using reloads master data, so later reads such as
        // MShowVaplTransferButton and MPolicyVersion see values from this launch.
        MasterDao.Reset();
        RankingTabDao.Reset();

        yield return StartCoroutine(MasterDao.Using());

        //端末言語設定がサポートされている言語だった場合に、翻訳APIを呼ぶ処理
        if (!LanguageManager.isDefault()) {
            // Only non-default languages need a translation call; the language and translation
            // type are sent as their integer enum values.
            Dictionary<string, object> sendDic = new Dictionary<string, object>();
            sendDic.Add("language_code", (int)LanguageManager.currentLanguage);
            sendDic.Add("translation_type", (int)MTranslateDao.TRANSLATION_TYPE.TOP_SCENE);
            yield return StartCoroutine(MTranslateDao.Using(sendDic));
        }

        //PlayPointsInfoを更新取得
        yield return StartCoroutine(GetPlayPointsInfo());

        //PlayPointsの未完了の購入があるか、確認する
        yield return StartCoroutine(CheckPlayPointsPurchased());

        // Only runs after MasterDao.Using, since the function switch comes from master data.
        if (MasterDao.FunctionDao.isEnableAppleSignIn() == true) {
            CreateAppleSignInObject();
        }

        // The startup event log and title image are skipped when the app was opened from a 3D
        // Touch shortcut or a deep link, because those paths leave the title screen without
        // showing it.
        if (!SessionData.Get<bool>(SessionDataKey.THREED_TOUCH_START_FLAG) && !SessionData.Get<bool>(SessionDataKey.DEEP_LINK_START_FLAG)) {
            //起動オプションが設定されていたら、起動演出再生
            playStartupMovie();

            //タイトル画像設定
            SetTopImage();
        }

        //プラグイン不正判定
        yield return StartCoroutine(PlsitFraudcheck());

        // StartNext runs only after the fraud check, so CheckkeyChain is already decided before
        // the start button appears.
        yield return StartCoroutine(StartNext());
    }

    /// <summary>
    /// Finishes the title screen after data is loaded: sets up the label and transfer button, waits
    /// for the storage check, then either prepares the popups and start button or resumes a story.
    /// </summary>
    IEnumerator StartNext() {
        //秘密のコードメニュー変更ユーザー判別
        if (MasterDao.MShowVaplTransferButton == 1) {
            VaplTransferPopup.transform.Find("Label").GetComponent<UILabel>().text = Message.TopBuyDataTransferLable;
            VaplTransferPopup.SetActive(true);
        } else {
            VaplTransferPopup.SetActive(false);
        }

        UinfoLabel.color = new Color(255f, 255f, 255f, 1f);

        // Message.TopVersion is filled with the UID as the first argument and the app version as
        // the second.
        UinfoLabel.text = string.Format(Message.TopVersion, VCPermanentData.GetData(VCPermanentData.KEY.UID), VCPlugin.GetAppliVersion(false));

        //Message.LogされたらMessage.Toast表示開始
        StartCoroutine(CommonSceneManager.StartScene());

        //フリー容量チェック
        yield return StartCoroutine(CheckDeviceShortage());

        // The normal path: popups, birthday push, policy agreement, cache cleanup, then the start
        // button. The notification and birthday popups run as separate coroutines that wait in
        // WaitPopupCheck until the transfer and policy steps are done.
        if (!SessionData.Get<bool>(SessionDataKey.THREED_TOUCH_START_FLAG)) {
            if (!SessionData.Get<bool>(SessionDataKey.DEEP_LINK_START_FLAG)) {
                StartCoroutine(ShowNotificationPermitPopup());
                TransferPopupRemind();

                StartCoroutine(ShowBirthdayCautionPopup());
            }

            //誕生日のプッシュ通知設定
            SetBirthdayPush();

            // Waited on so the cache cleanup and start button come only after the policy result is
            // known when no popup was needed; when a popup is shown this returns at once and
            // isFinishPolicyCheck is set later on close.
            yield return StartCoroutine(ShowPolicyPopup());

            //保存ディレクトリのチェックと削除
            FileUtility.CheckWeeklyDirectory(MasterDao.MCacheKeepDays);
            FileUtility.CheckDailyDirectory();
            FileUtility.CheckSizeDirectory(MasterDao.MCacheSizeLimit);

            BackgroundPanel.Find("ButtonStart").gameObject.SetActive(true);

            // Setting both flags lets Update follow a deep link that arrived while the title
            // screen was open.
            isFinishTask = true;
            isDeepLinkCheckStart = true;
        } else {
            //読み込むストーリーのタイプIDとチャプタータイプIDを取得
            int storyType = 0;
            int chapterType = 0;
            storyType = int.Parse(VCPermanentData.GetData("RESUME_TYPE_ID"));
            chapterType = int.Parse(VCPermanentData.GetData("RESUME_CHAPTER_TYPE_ID"));

            //読み込むストーリーのタイプIDを登録
            StoryHelper.SetSpecialStorySession(storyType, chapterType);

            // The story scene is loaded directly, so isFinishTask stays false on this path.
            yield return CommonSceneManager.LoadScene(SceneName.StoryScene);
        }
    }

    /// <summary>
    /// ポリシー同意ポップアップの表示処理
    /// </summary>
    /// <param name="isFirst">同意後に起動タスクを実行するか</param>
    /// <returns></returns>
    IEnumerator ShowPolicyPopup(bool isFirst = false) {
        // No stored version means a first agreement, which also starts TALSARIXLinkUtility when closed.
        // A stored version different from the master version shows the popup again.
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("POLICY_VERSION")) {
            // The popup is shown only when the agreed version differs from the master version;
            // when it matches, the flag is set immediately and StartTask is run inline when
            // isFirst is true.
            if (MasterDao.MPolicyVersion != VCPermanentData.GetData("POLICY_VERSION")) {
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/PolicyAgreePopup"),
                    () => {
                        // The close callback starts StartTask without waiting for it, unlike the
                        // matching-version branch, which waits for StartTask before setting the
                        // flag.
                        if (isFirst) {
                            StartCoroutine(StartTask());
                        }
                        isFinishPolicyCheck = true;
                    }
                );
            } else {
                if (isFirst) {
                    yield return StartCoroutine(StartTask());
                }
                isFinishPolicyCheck = true;
            }
        } else {
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/PolicyAgreePopup"),
                () => {
                    if (isFirst) {
                        StartCoroutine(StartTask());
                    }
                    TALSARIXLinkUtility.Start();
                    isFinishPolicyCheck = true;
                }
            );
        }
    }

    /// <summary>
    /// 誕生日注意ポップアップの表示処理
    /// </summary>
    /// <returns></returns>
    IEnumerator ShowBirthdayCautionPopup() {
        // Waits for the transfer reminder and policy check so this popup does not appear on top of
        // them.
        yield return StartCoroutine(WaitPopupCheck());

        CheckBirthdayCautionPopup();
    }

    /// <summary>
    /// 引き継ぎポップアップとポリシー確認の終了待ち
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitPopupCheck() {
        // Polls once per frame; if either flag is never set, the coroutine waits indefinitely.
        while (!isFinishTransferPopup || !isFinishPolicyCheck) {
            yield return new WaitForEndOfFrame();
        }
        yield return null;
    }

    /// <summary>
    /// The caution page is not shown on the first qualifying launch: the flag is first created as
    /// FLAG_OFF and the method returns. On a later launch it shows while the flag is FLAG_OFF and
    /// is set to FLAG_ON when closed, so it appears once.
    /// </summary>
    void CheckBirthdayCautionPopup() {
        if (!VCPermanentData.HasKeyAndNullOrEmptyCheck("BIRTHDAY_CAUTION_POPUP_FLAG")) {
            VCPermanentData.SetData("BIRTHDAY_CAUTION_POPUP_FLAG", FLAG_OFF);
            return;
        }

        if (VCPermanentData.GetData("BIRTHDAY_CAUTION_POPUP_FLAG") == FLAG_OFF) {
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"),
                () => {
                    VCPermanentData.SetData("BIRTHDAY_CAUTION_POPUP_FLAG", FLAG_ON);
                }
            ).GetComponent<WebViewPopup>().SetUrl("/webview/birthday_caution.php");
        }
    }

    /// <summary>
    /// 誕生日のローカルプッシュ通知を設定する
    /// </summary>
    public void SetBirthdayPush() {
        // Schedules or cancels the birthday and one-week-before local pushes for subscription
        // members, storing the birthday date string in USER_BIRTHDAY_DATE_ so a push is
        // rescheduled only when that date changes or has passed.
        string birthDay = UserDao.BirthDay.ToString();
        // The push IDs are 100000002 for the birthday and 200000003 for the week-before notice;
        // they must stay fixed so CancelLocalPush can find pushes reserved on earlier launches.
        int birthdayPushId = 100000001 + 1;
        int beforeBirthdayPushId = 200000001 + 2;
        int secondsPerDay = 86400;
        int secondsPerWeek = 604800;
        TimeSpan untilBirthday;
        int pushSeconds;

        if (UserDao.IsSubscriptionMember()) {
            // A BirthDay of "0" means no birthday is set, so only the birthday push is cancelled.
            if (birthDay == "0") {
                LocalPushHelper.CancelLocalPush(birthdayPushId);
                return;
            }

            //現在日時から年と時刻を、誕生日から月日を取り出す
            string nowStr = UserDao.NowDateTime;
            string nowNoSpace = nowStr.Replace(" ", "");
            string year = nowStr.Substring(0, 4);
            string month = birthDay.Substring(4, 2);
            string day = birthDay.Substring(6, 2);
            int hour = int.Parse(nowNoSpace.Substring(10, 2));
            int minute = int.Parse(nowNoSpace.Substring(13, 2));
            int second = int.Parse(nowNoSpace.Substring(16, 2));
            int secondsOfDay = hour * 3600 + minute * 60 + second;

            // Only the date part is parsed, so today is midnight, and birthdayStr combines the
            // current year with the birth month and day.
            DateTime today = DateTime.Parse(nowStr.Substring(0, 10), CultureInfo.InvariantCulture);
            string monthDay = month + "-" + day;
            string birthdayStr = year + "-" + monthDay;

            //うるう年でなければ2/29生まれは2/28扱い
            DateTime leapDay;
            // TryParse fails for February 29 in a non-leap year, so the birthday is moved to
            // February 28 of that year.
            if (monthDay == "02-29" && !DateTime.TryParse(year + "-02-29", out leapDay)) {
                birthdayStr = year + "-02-28";
            }
            DateTime birthday = DateTime.Parse(birthdayStr, CultureInfo.InvariantCulture);

            // First registration. Example: a birthday 10 days away gives 10 × 86400 = 864000
            // seconds; that is not above 604800, so there is no week-before push, and subtracting
            // 52215 seconds of the current day makes the birthday push fire at midnight of the
            // birthday.
            if (!VCPermanentData.HasKeyAndNullOrEmptyCheck("USER_BIRTHDAY_DATE_")) {
                //初回登録
                if (birthday > today) {
                    untilBirthday = birthday - today;
                } else {
                    // When the birthday is today or already passed, next year's date is used, so a
                    // birthday today schedules a push a year away.
                    untilBirthday = birthday.AddYears(1) - today;
                }
                pushSeconds = untilBirthday.Days * secondsPerDay;
                if (pushSeconds > secondsPerWeek) {
                    // The week-before push is reserved before secondsOfDay is subtracted, so it
                    // fires at the current time of day seven days before the birthday.
                    LocalPushHelper.ReserveLocalPush(Message.LocalPushBeforeBirthday, pushSeconds - secondsPerWeek, beforeBirthdayPushId);
                }
                pushSeconds -= secondsOfDay;
                LocalPushHelper.ReserveLocalPush(Message.LocalPushBirthday, pushSeconds, birthdayPushId);
                VCPermanentData.SetData("USER_BIRTHDAY_DATE_", birthdayStr);
                return;
            }

            // A different stored string means the birthday or the current year changed; the old
            // pushes are cancelled before the new ones are reserved so the fixed IDs are not
            // scheduled twice.
            if (VCPermanentData.GetData("USER_BIRTHDAY_DATE_") != birthdayStr) {
                //誕生日または年が変わった場合は再登録
                if (birthday > today) {
                    untilBirthday = birthday - today;
                } else {
                    untilBirthday = birthday.AddYears(1) - today;
                }
                pushSeconds = untilBirthday.Days * secondsPerDay;
                if (pushSeconds > secondsPerWeek) {
                    LocalPushHelper.CancelLocalPush(beforeBirthdayPushId);
                    LocalPushHelper.ReserveLocalPush(Message.LocalPushBeforeBirthday, pushSeconds - secondsPerWeek, beforeBirthdayPushId);
                }
                pushSeconds -= secondsOfDay;
                LocalPushHelper.CancelLocalPush(birthdayPushId);
                LocalPushHelper.ReserveLocalPush(Message.LocalPushBirthday, pushSeconds, birthdayPushId);
                VCPermanentData.Delete("USER_BIRTHDAY_DATE_");
                VCPermanentData.SetData("USER_BIRTHDAY_DATE_", birthdayStr);
                return;
            }

            // Same stored date and this year's birthday has passed: pushes are rescheduled for
            // next year, while birthdayStr, which still holds this year's date, is stored again.
            if (today > birthday) {
                //今年の誕生日を過ぎていたら来年分を登録
                untilBirthday = birthday.AddYears(1) - today;
                pushSeconds = untilBirthday.Days * secondsPerDay;
                if (pushSeconds > secondsPerWeek) {
                    LocalPushHelper.CancelLocalPush(beforeBirthdayPushId);
                    LocalPushHelper.ReserveLocalPush(Message.LocalPushBeforeBirthday, pushSeconds - secondsPerWeek, beforeBirthdayPushId);
                }
                pushSeconds -= secondsOfDay;
                LocalPushHelper.CancelLocalPush(birthdayPushId);
                LocalPushHelper.ReserveLocalPush(Message.LocalPushBirthday, pushSeconds, birthdayPushId);
                VCPermanentData.Delete("USER_BIRTHDAY_DATE_");
                VCPermanentData.SetData("USER_BIRTHDAY_DATE_", birthdayStr);
                return;
            }
        } else if (VCPermanentData.HasKeyAndNullOrEmptyCheck("USER_BIRTHDAY_DATE_")) {
            //会員でなくなった場合は通知を取り消す
            LocalPushHelper.CancelLocalPush(beforeBirthdayPushId);
            LocalPushHelper.CancelLocalPush(birthdayPushId);
            VCPermanentData.Delete("USER_BIRTHDAY_DATE_");
        }
    }

    /// <summary>
    /// 通知の許可リクエストのポップアップを表示処理
    /// </summary>
    /// <returns></returns>
    public IEnumerator ShowNotificationPermitPopup() {
        // Shown at most once: only when both beginner-improvement switches are on and
        // NOTIFICATION_TOP_POPUP_FLAG is not set; the flag is set and an event is logged when the
        // popup closes.
        yield return StartCoroutine(WaitPopupCheck());

        if (MasterDao.FunctionDao.isEnableBeginnerImprovement() && MasterDao.FunctionDao.isEnableBeginnerImprovementNotificationPermit() && !SolteDor.VCPermanentData.HasKeyAndNullOrEmptyCheck("NOTIFICATION_TOP_POPUP_FLAG")) {
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"),
                () => {
                    VCPermanentData.SetData("NOTIFICATION_TOP_POPUP_FLAG", FLAG_ON);
                    StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_TUTORIAL, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "TutorialIntroPanel", "", "|status=通知許可訴求ポップアップ閉じた|"));
                }
            ).GetComponent<WebViewPopup>().SetUrl("/webview/common.php?tf=71cGVzaF9vb2RpY3VeaX5nb19zaHlva3ledWNlcg");
        }
    }

    /// <summary>
    /// A keychain mismatch blocks entry even after startup finishes; before isFinishTask is set,
    /// taps do nothing.
    /// </summary>
    public void OnTapBackground() {
		if (CheckkeyChain) {
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/AttentionPopup"), null);
        }
        else if (isFinishTask) {
		    StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
        }
    }

    /// <summary>
    /// 引き継ぎボタン
    /// </summary>
    public void OnTransferButton() {
        // Closing the popup sets isFinishTransferPopup, which releases the popups waiting in
        // WaitPopupCheck.
        CommonPopupManager.ShowPopup
            (Resources.Load<GameObject>("Prefabs/Popup/TransferPopup"),
             () => isFinishTransferPopup = true);
    }

    /// <summary>
    /// Compares free space with 400 × 1048576 = 419430400 bytes, that is 400 MiB. When space is
    /// short it waits for the player to close the warning, then pauses half a second in either
    /// case.
    /// </summary>
    IEnumerator CheckDeviceShortage() {
        long freeSpace = 400;
        int m = 1048576;
        bool tap = false;
        if (SolteDor.VCPlugin.GetFreeSpace(SolteDor.VCPlugin.GetPersistentDataPath()) < freeSpace * m) {
            CommonPopupManager.ShowSmallPopupMessage(Message.LackSpace,
                () => tap = true);
        } else {
            tap = true;
        }
        while(!tap) {
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Runs only when UserDao.IdfvDifferenceFlag is 1. A keychain UID equal to the stored UID
    /// updates the server with the current device ID; a different one sets CheckkeyChain, reports
    /// the keychain UID and shows AttentionPopup.
    /// </summary>
    private IEnumerator PlsitFraudcheck() {
        string kcuid = null;
        if (UserDao.IdfvDifferenceFlag == 1) {
            kcuid = KeyChainHelper.GetKeyChainUid();

            if (kcuid == SolteDor.VCPermanentData.GetData(SolteDor.VCPermanentData.KEY.UID)) {
                Dictionary<string, object> sendDic = new Dictionary<string, object>();
                sendDic.Add("device_uid", DeviceInfo.Idfv);
                yield return StartCoroutine(Using("/api/idfv_update_api.php", sendDic));
            } else {
                // CheckkeyChain is only set here, so the report is sent once per scene instance
                // and later mismatches only show the popup again.
                if (!CheckkeyChain) {
                    CheckkeyChain = true;
                    Dictionary<string, object> sendDic = new Dictionary<string, object>();
                    sendDic.Add("keychain_uid", kcuid);
                    yield return StartCoroutine(Using("/api/illegal_update_api.php", sendDic));
                    CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/AttentionPopup"), null);
                } else {
                    CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/AttentionPopup"), null);
                }
            }
        } else {
            yield break;
        }
    }

    /// <summary>
    /// Advances the request enumerator by hand, one step per frame; values it yields are not passed
    /// to Unity, and the captured response string is not returned.
    /// </summary>
    public IEnumerator Using(string url, Dictionary<string, object> sendDic) {
        string responseData = "";
        IEnumerator process = CommonWebRequest.Api(url, sendDic, (response) => responseData = response);
        while (process.MoveNext()) { yield return null; }
    }

    /// <summary>
    /// For install type 0, the title image is chosen only after InstallCheckController's callback
    /// classifies the install; otherwise it is chosen at once.
    /// </summary>
    public void SetTopImage() {
        if (UserDao.UserInstallType == 0) {
            InstallCheckController installCheckController = this.gameObject.AddComponent<InstallCheckController>();
            installCheckController.SendTitleList = MasterDao.TitleSchemeList;
            // The install starts as EXISTING; if the result count differs from the number of
            // schemes sent, the user is marked DELETED and VOLUNTARY_REINSTALL, which ImageCheck
            // turns into the VOLUSER image. A null result keeps EXISTING.
            installCheckController.Callback += delegate (Dictionary<string, object> result) {
                UserDao.userInstallType = (int)UserDao.INSTALL_TYPE.EXISTING;

                if (result != null) {
                    int sendDicCount = MasterDao.TitleSchemeList.Count;
                    int jsonCount = result.Count;
                    if (sendDicCount != jsonCount) {
                        UserDao.userInstallType = (int)UserDao.INSTALL_TYPE.DELETED;
                        UserDao.playerType = (int)UserDao.PLAYER_TYPE.VOLUNTARY_REINSTALL;
                    }
                }
                ImageCheck();
            };
        } else {
            ImageCheck();
        }
    }

    /// <summary>
    /// Starts as DEFAULT (1) and is changed only by ImageCheck.
    /// </summary>
    private int imageType = (int)ImageType.DEFAULT;
    public void ImageCheck() {
        if (UserDao.PlayerType == (int)UserDao.PLAYER_TYPE.VOLUNTARY_REINSTALL) {
            imageType = (int)ImageType.VOLUSER;
        }
        ImageGet();
    }

    /// <summary>
    /// The texture is downloaded only when an entry exists for imageType and the list is not empty;
    /// otherwise the title appears with whatever texture is already set. ImageDisp runs in both
    /// cases.
    /// </summary>
    public void ImageGet() {
        if (MasterDao.MTopImageDao != null && MasterDao.MTopImageDao.GetDto(imageType) != null && MasterDao.MTopImageDao.GetDtoList().Count != 0) {
            StartCoroutine(CommonWebRequest.Texture(MasterDao.MTopImageDao.GetDto(imageType).Img, delegate (Texture2D texture) {
                BackgroundPanel.Find("Texture").GetComponent<UITexture>().mainTexture = texture;

                ImageDisp();
            }));
        } else {
            ImageDisp();
        }
    }

    /// <summary>
    /// Reveals the title parts, then restarts the tween from 0 to 1 over 0.5 seconds so the
    /// background fades in.
    /// </summary>
    public void ImageDisp() {
        BackgroundPanel.Find("Texture").gameObject.SetActive(true);
        BackgroundPanel.Find("UinfoLabel").gameObject.SetActive(true);
        ControlPanel.gameObject.SetActive(true);

        this.mTweenAlpha.from = 0.0f;
        this.mTweenAlpha.to = 1.0f;
        this.mTweenAlpha.delay = 0.0f;
        this.mTweenAlpha.duration = 0.5f;
        this.mTweenAlpha.ResetToBeginning();
        this.mTweenAlpha.PlayForward();
    }

    /// <summary>
    ///  ONE STORE版VAPLよりデータを引き継ぐボタン
    /// </summary>
    public void OnVaplTransferButton() {
        var webViewPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null)
                                             .GetComponent<WebViewPopup>();

        webViewPopup.SetUrl("/webview/vapl_transfer/input.php");
    }

    /// <summary>
    /// Decides whether the transfer popup should appear, setting isFinishTransferPopup right away
    /// in every case except when the popup is shown, where closing it sets the flag.
    /// </summary>
    private void TransferPopupRemind() {
        if (UserDao.PasswordRegistFlag) {
            isFinishTransferPopup = true;
            return;
        }
        nowDateTime = DateTime.Now;
        // First launch only stores the reference date, so the first reminder comes at least
        // REMIND_INTERVAL days later.
        if (!VCPermanentData.HasKeyAndNullOrEmptyCheck("TRANSFER_REMIND_REFERENCE_DATE")) {
            VCPermanentData.SetData("TRANSFER_REMIND_REFERENCE_DATE", nowDateTime.ToString(CultureInfo.InvariantCulture));
            isFinishTransferPopup = true;
            return;
        }
        DateTime referenceDateTime;
        // An unparsable stored date skips the reminder without replacing the stored value.
        try {
            referenceDateTime = DateTime.Parse(VCPermanentData.GetData("TRANSFER_REMIND_REFERENCE_DATE"), CultureInfo.InvariantCulture);
        } catch {
            isFinishTransferPopup = true;
            return;
        }
        // A purchasing user's first check moves the reference back 14 days so the reminder shows
        // now; the GSTORY flag makes this happen only once.
        if (UserDao.isPurchase() && !VCPermanentData.HasKeyAndNullOrEmptyCheck("TRANSFER_REMIND_GSTORY_FLAG")) {
            TimeSpan timeSpan = new TimeSpan(REMIND_INTERVAL, 0, 0, 0);
            referenceDateTime -= timeSpan;
            VCPermanentData.SetData("TRANSFER_REMIND_GSTORY_FLAG", "isRemind");
        }

        TimeSpan diff = nowDateTime - referenceDateTime;
        // Example: a reference 15 days old gives diff.Days 15, which is at least 14, so the popup
        // opens and the reference is reset to now.
        if (diff.Days >= REMIND_INTERVAL) {
            OnTransferButton();
            VCPermanentData.SetData("TRANSFER_REMIND_REFERENCE_DATE", nowDateTime.ToString(CultureInfo.InvariantCulture));
            return;
        }

        isFinishTransferPopup = true;
    }

    /// <summary>
    /// These helpers share one pattern: look up a named object, and only if it is missing create
    /// it, keep it across scene loads and add its component, so repeated visits keep a single
    /// instance.
    /// </summary>
    public void CreateLoadStoryObject() {
        GameObject obj = GameObject.Find("LoadStory");
        if (obj == null) {
            obj = new GameObject("LoadStory");
            DontDestroyOnLoad(obj);
            obj.AddComponent<LoadStory>();
        }
    }

    public void CreateDeepLinkObject() {
        DeepLink = GameObject.Find("DeepLink");
        if (DeepLink == null) {
            DeepLink = new GameObject("DeepLink");
            DontDestroyOnLoad(DeepLink);
            DeepLink.AddComponent<DeepLinkController>();
        }
    }

    public void CreatePushNotificationAchievementObject() {
        GameObject obj = GameObject.Find("PushNotificationAchievement");
        if (obj == null) {
            obj = new GameObject("PushNotificationAchievement");
            DontDestroyOnLoad(obj);
            obj.AddComponent<PushNotificationAchievementController>();
        }
    }

    public void CreateAdjustObject() {
        GameObject obj = GameObject.Find("Adjust");
        if (obj == null) {
            obj = new GameObject("Adjust");
            DontDestroyOnLoad(obj);
            obj.AddComponent<com.adjust.sdk.Adjust>();
        }
    }

    public void CreateFabricObject() {
        GameObject obj = GameObject.Find("FabricInit");
        if (obj == null) {
            obj = new GameObject("FabricInit");
            DontDestroyOnLoad(obj);
            obj.AddComponent<Fabric.Internal.FabricInit>();
        }

        obj = GameObject.Find("CrashlyticsInit");
        if (obj == null) {
            obj = new GameObject("CrashlyticsInit");
            DontDestroyOnLoad(obj);
            obj.AddComponent<Fabric.Internal.Crashlytics.CrashlyticsInit>();
        }
    }

    public void CreateIronSourceObject() {
        GameObject obj = GameObject.Find("IronSourceManager");
        if (obj == null) {
            obj = new GameObject("IronSourceManager");
            DontDestroyOnLoad(obj);
            obj.AddComponent<IronSourceManager>();
        }
    }

    public void CreateAppleSignInObject(){
    }

    /// <summary>
    /// デバッグ用のオブジェクト作成
    /// </summary>
    public void CreateDebugObject() {
    }

    void playStartupMovie() {
        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_TUTORIAL, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "", "", "|status=ムービー再生|"));
    }

    /// <summary>
    /// Collects the product IDs from GooglePlayPointsDao.ItemList and fetches store details in
    /// batches of at most 19. Example: 45 IDs are requested as 19, 19 and 7.
    /// </summary>
    public IEnumerator GetPlayPointsInfo() {
        //----------------------------
        //表示ポイントリストを作成
        //----------------------------
        List<string> productIdList = new List<string>();
        if (null != GooglePlayPointsDao.ItemList) {
            foreach (Dictionary<string, object> item in GooglePlayPointsDao.ItemList) {
                productIdList.Add((string)item["product_id"]);
            }
        }

        //----------------------------
        //商品情報を取得する
        //----------------------------
        while (productIdList.Count > 0) {
            IList partList = new List<string>(productIdList.GetRange(0, Math.Min(19, productIdList.Count)));
            productIdList.RemoveRange(0, partList.Count);
            // Each batch is awaited before the next; results are merged into MProductMap, keeping
            // the first entry for a product ID, and a failed batch adds nothing.
            yield return StartCoroutine(VCPurchase.Instance.GetProducts(partList, true,
                (pluginResult, products) => {
                    if (PLUGIN_RESULT_OK == pluginResult) {
                        //連結
                        foreach (KeyValuePair<string, object> item in products) {
                            if (!GooglePlayPointsDao.MProductMap.ContainsKey(item.Key)) {
                                GooglePlayPointsDao.MProductMap.Add(item.Key, item.Value);
                            }
                        }
                    }
                }
            ));
        }
    }

    /// <summary>
    /// Clears GOOGLE_PLAY_POINTS_POPUP, asks the store which listed products are already purchased,
    /// and then delivers each one in turn; a successful delivery sets the flag again.
    /// </summary>
    public IEnumerator CheckPlayPointsPurchased() {
        //----------------------------
        //購入済みポイントリストを作成
        //----------------------------
        SessionData.Set(SessionDataKey.GOOGLE_PLAY_POINTS_POPUP, false);
        if (null != GooglePlayPointsDao.ItemList) {
            //購入済みか確認したい商品のリストを作る
            List<string> checkList = new List<string>();
            foreach (Dictionary<string, object> item in GooglePlayPointsDao.ItemList) {
                checkList.Add((string)item["product_id"]);
            }

            //処理を開始する
            List<string> purchasedList = new List<string>();
            yield return StartCoroutine(VCPurchase.Instance.CheckPurchased(checkList, false,
                (pluginResult, purchased) => {
                    if (PLUGIN_RESULT_OK == pluginResult) {
                        foreach (string key in checkList) {
                            if ((bool)purchased[key]) {
                                purchasedList.Add(key);
                            }
                        }
                    }
                }
            ));

            if (0 < purchasedList.Count) {
                //----------------------
                //ポイントアイテム受け取り
                //----------------------
                //消費型課金の場合
                //受け取れなかったものは次回購入手続き開始時に残り続けているので、自動的に受け取られる

                //未消化アイテムは一つしかないかもしれないので、ループ処理で回す
                foreach (string productId in purchasedList) {
                    getPlayPointsItem(productId);
                    // Waits until the purchase in progress has finished before the next product.
                    while (isBuyProcess) {
                        yield return null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// True while a delivery started by getPlayPointsItem is in progress; CheckPlayPointsPurchased
    /// waits on it between products.
    /// </summary>
    bool isBuyProcess = false;

    /// <summary>
    /// Clears isBuyProcess right away for a product not in ItemList; otherwise the flag stays set
    /// until CheckPurchaseResult reports no retry, and a retry calls this method again with the
    /// flag still set.
    /// </summary>
    public void getPlayPointsItem(string productId) {
        isBuyProcess = true;

        //----------------------
        //該当ポイントアイテムを検索
        //----------------------
        bool sendFlag = false;
        foreach (Dictionary<string, object> item in GooglePlayPointsDao.ItemList) {
            if (productId.Equals(item["product_id"])) {
                Convert.ToInt32(item["price"]);
                sendFlag = true;
                break;
            }
        }

        if (!sendFlag) {
            isBuyProcess = false;
            return;
        }

        //----------------------
        //購入リクエスト発行
        //----------------------
        string storePrice = GetPrice(productId);

        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        // The store price string from GetPrice is sent as pf_price with the purchase.
        sendDic.Add("pf_price", storePrice);

        StartCoroutine(VCPurchase.Instance.StartPurchase(productId, true, sendDic,
            (pluginResult, apiResult, apiResponse) => {
                CheckPurchaseResult(productId, pluginResult, apiResult, apiResponse, true, false, false, (retry) => {
                    if (retry) {
                        getPlayPointsItem(productId);
                    } else {
                        isBuyProcess = false;
                    }
                });
            }
        ));
    }

    /// <summary>
    /// 購入価格を取得
    /// </summary>
    /// <param name="productId"></param>
    /// <returns>価格を表す文字列</returns>
    private string GetPrice(string productId) {
        // Falls back to Message.ShopPriceExc when the stored product data cannot be read as a
        // price string, and to Message.ShopPriceNo when the product was never fetched.
        string priceStr;

        if (null != GooglePlayPointsDao.MProductMap && GooglePlayPointsDao.MProductMap.ContainsKey(productId)) {
            try {
                priceStr = ((string)((Dictionary<string, object>)GooglePlayPointsDao.MProductMap[productId])["price"]);
            } catch (Exception) {
                priceStr = Message.ShopPriceExc;
            }
        } else {
            priceStr = Message.ShopPriceNo;
        }

        return priceStr;
    }

    /// <summary>
    /// 商品購入結果確認
    /// </summary>
    /// <param name="productId">プロダクトID</param>
    /// <param name="pluginResult">プラグイン呼び出しの結果</param> 
    /// <param name="apiResult">API返却結果</param>
    /// <param name="apiResponse">API返却データ</param>
    /// <param name="isPoint">ポイントセール購入の可否</param> 
    /// <param name="isHeart">ハートセール購入の可否</param>
    /// <param name="isUnlimitedTicket">無限周回券購入の可否</param>
    /// <param name="callback">コールバック関数 引数はリトライの有無</param>
    void CheckPurchaseResult(string productId, int pluginResult, VCPurchase.PURCHASE_API_RESULT apiResult, ApiResponseInfo apiResponse, bool isPoint, bool isHeart, bool isUnlimitedTicket, Action<bool> callback) {
        // Every path ends in exactly one callback call or in CheckErrorInfoAction, which calls it;
        // the callback's bool tells getPlayPointsItem whether to retry.
        if (PLUGIN_RESULT_OK != pluginResult) {
            //プラグイン呼び出しが異常終了した時点で、何もせずに返す
            callback(false);
            return;
        }

        // NORMAL and SUB_NORMAL both apply the returned user data; only NORMAL sets the flag that
        // asks for the point popup.
        if (VCPurchase.PURCHASE_API_RESULT.NORMAL == apiResult) {
            //正常終了
            // 以下の処理に関しては、正常登録時に送られて来るデータによって
            // 挙動の修正が必要（一時保存前提の挙動はあまり好ましくないため）
            UserDao.CheckCommonUserData(apiResponse.data);
            SessionData.Set(SessionDataKey.GOOGLE_PLAY_POINTS_POPUP, true);
        }

        if (VCPurchase.PURCHASE_API_RESULT.SUB_NORMAL == apiResult) {
            // 正常終了ではないが、何らかのデータによって成立している場合
            // 何かシステム上の不具合（リストア系統のエラー）や、サーバー側の登録に問題があったが
            // 応急処置的に何らかのデータが登録されてる

            //処理として、エラーでない限りこの呼び出しは実行できるように修正する
            UserDao.CheckCommonUserData(apiResponse.data);
        }

        // API errors are handed to the common error handler, whose retry choice is passed straight
        // to the callback.
        if (VCPurchase.PURCHASE_API_RESULT.ERROR_CORE == apiResult) {
            //API処理異常
            CommonWebRequest.CheckErrorInfoAction(apiResponse.errorInfo, (retry) => {
                callback(retry);
            }, 0);
            return;
        }

        // A receipt error shows a message and reloads TopScene when the player closes it; the
        // callback(false) below runs at once, not after the popup closes.
        if (VCPurchase.PURCHASE_API_RESULT.ERROR_RECEIPT == apiResult) {
            //レシートフォーマットエラー
            CommonPopupManager.ShowSmallPopupMessage(Message.ApiErrorUnknown, () => {
                StartCoroutine(CommonSceneManager.LoadScene(SceneName.TopScene));
            });
        }

        callback(false);
    }
}
