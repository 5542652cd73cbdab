/*
 * Runs the paid time-release flow for a locked next chapter. ShowPopup asks the server about
 * NEXT_CHAPTER_ID, and the answer leads to one of three places: straight into the story if it is
 * already released, an error popup, or a confirm-or-shortage popup. A confirmed release goes
 * through an external consent dialog and RequestRelease. The exchange result then either opens the
 * story or shows the skip popup, whose buttons call onSkipExPopupButton, which loads the next
 * script and moves to PlayScene. The cached DAO responses are shared state: later steps reread
 * TimeReleaseStoryInfoDao._Dto instead of fetching again. The session flag
 * SELECT_PAY_EXCHANGE_POPUP_SKIP_FLAG changes which popups appear and where Close leads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using UnityEngine;

//課金時間解放svのコントローラー
//時間解放チェック&＆STORYシーンに遷移するときの時間解放チェックで使用
[SuppressMessage("ReSharper", "CheckNamespace")]
public class TimeReleasePopupController : MonoBehaviour
{
    //課金renai_choice_skip
    public enum SkipPopupStatus
    {
        /// <summary>
        /// Saved in session under SELECT_PAY_EXCHANGE_POPUP_SKIP_FLAG; NONE is the default when
        /// nothing is stored.
        /// </summary>
        NONE,
        SKIP,
        LATER,
    }

    public delegate void TimeReleasePopupAction();

    public TimeReleasePopupAction OnExchangeButton;
    public const int FLAG_ON = 1;
    public const int FLAG_OFF = 0;
    private int scoreDiplayId;

    private static TimeReleasePopupController _Instance = null;
    private bool _Inited = false;

    private bool _isReFreshWhenResume = false;

    /// <summary>
    /// True while a release request is under way. ShowPopup does nothing while it is set, and the
    /// popup paths reset it before restarting the flow.
    /// </summary>
    private bool isRequestRelease;

    private TimeReleaseCountDown _CountDownController;

    /// <summary>シングルトン</summary>
    public static TimeReleasePopupController Singleton()
    {
        // Uses a scene instance if one exists, otherwise creates a new GameObject for it, so this
        // never returns null.
        if (_Instance == null)
        {
            _Instance = FindObjectOfType<TimeReleasePopupController>();
        }
        if (_Instance == null)
        {
            _Instance = Make();
        }
        return _Instance;
    }
    /// <summary>GameObjectを追加してこのクラスをAdd</summary>
    private static TimeReleasePopupController Make()
    {
        GameObject obj = new GameObject(nameof(TimeReleasePopupController));
        return obj.AddComponent<TimeReleasePopupController>();
    }

    public bool IsRequestRelease
    {
        get => isRequestRelease;
        set => isRequestRelease = value;
    }

    /// <summary>
    /// AppStatusControllerから呼び出す。戻る以外でリフレッシュするか設定する
    /// </summary>
    /// <param name="reFreshWhenResume">戻る以外ならtrue</param>
    public void SetOption(bool reFreshWhenResume)
    {
        _isReFreshWhenResume = reFreshWhenResume;
    }

    /// <summary>初期化</summary>
    private void Start()
    {
        isRequestRelease = false;
        _Inited = true;
    }

    private void OnApplicationPause(bool pause)
    {
    }

    public void ShowPopup()
    {
        // Guards against restarting the flow while a release request is in flight.
        if (isRequestRelease)
        {
            return;
        }

        //次のゲームデータがあるかを取得する
        int nextChapterId = SessionData.Get<int>(SessionDataKey.NEXT_CHAPTER_ID, 0);

        CommonPopupManager.ClosePopup();
        StartCoroutine(RequestTimeReleaseInfo(nextChapterId));
    }

    /// <summary>
    /// 時間解放情報を取得
    /// </summary>
    private IEnumerator RequestTimeReleaseInfo(int chapter_id)
    {
        yield return StartCoroutine(TimeReleaseStoryInfoDao.Using(chapter_id));

        TimeReleaseStoryInfoDto.Response dto = TimeReleaseStoryInfoDao._Dto.m_Response;

        // Both lack_of_pt and can_release end up in ShowLackOfPt once the user has chosen SKIP,
        // without showing the countdown confirm.
        switch (dto.check_result)
        {
            case TimeReleaseStoryInfoDto.Response.Status.lack_of_pt:
            case TimeReleaseStoryInfoDto.Response.Status.can_release:
                if (SessionData.Get<SkipPopupStatus>(SessionDataKey.SELECT_PAY_EXCHANGE_POPUP_SKIP_FLAG, SkipPopupStatus.NONE)
                    == SkipPopupStatus.SKIP)
                {
                    ShowLackOfPt();
                }
                else
                {
                    ShowTimeRelase();
                }
                break;
            case TimeReleaseStoryInfoDto.Response.Status.relased:
                GotoStoryPlay(dto.next_scenario_id);
                break;
            case TimeReleaseStoryInfoDto.Response.Status.error:
            default:
                ShowError();
                break;
        }
    }

    /// <summary>
    /// 時間解放ポップアップ
    /// </summary>
    private void ShowTimeRelase()
    {
        //停止中のお話情報が帰ってくる
        TimeReleaseStoryInfoDto.Response dto = TimeReleaseStoryInfoDao._Dto.m_Response;

        //愛佳&&ローカルプッシュ
        SetLoveChoiceNotification(dto.release_time,dto.m_gstory_id);
        
        string message = string.Format(Message.TimeRelease_Confirm_Popup, dto.release_time, dto.chapter_name);

        string[] buttonMessages = { Message.ReadNext, Message.Back };

        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(buttonMessages[0], () =>
        {
            CheckTimeRelease();
        }, buttonMessages[1], () =>
        {
            CommonPopupManager.ClosePopup();
            GotoBackScene();
        });

        var popup = CommonPopupManager.ShowSmallPopupMessage(message, null, 20, format);
        var labelObj = popup.transform.Find("Label");
        // The countdown runs only if the popup has a child named "Label". It reuses one
        // TimeReleaseCountDown component, reset before each start.
        if (labelObj != null)
        {
            UILabel label = labelObj.GetComponent<UILabel>();
            //カウントダウン開始
            if (_CountDownController == null)
            {
                _CountDownController = gameObject.AddComponent<TimeReleaseCountDown>();
            }
            _CountDownController.Reset();
            _CountDownController.StartCountDown(label,
                Message.TimeRelease_Confirm_Popup,
                new[]
                {
                    dto.release_time,
                    dto.chapter_name
                },
                0);
        }
    }

    /// <summary>
    /// Rereads the cached info response instead of asking the server again, so the result is the
    /// one from the last RequestTimeReleaseInfo.
    /// </summary>
    private void CheckTimeRelease()
    {
        //停止中のお話情報が帰ってくる
        TimeReleaseStoryInfoDto.Response dto = TimeReleaseStoryInfoDao._Dto.m_Response;
        switch (dto.check_result)
        {
            case TimeReleaseStoryInfoDto.Response.Status.relased:
                GotoStoryPlay(dto.next_scenario_id);
                break;
            case TimeReleaseStoryInfoDto.Response.Status.can_release:
                ShowLastConfirmPtExchange();
                break;
            case TimeReleaseStoryInfoDto.Response.Status.lack_of_pt:
                ShowLackOfPt();
                break;
            default:
                ShowError();
                break;
        }
    }

    private void ShowLastConfirmPtExchange()
    {
        isRequestRelease = false;
        // Passes ShowPopup as the callback, plus this component and the name of the private
        // RequestRelease method, to the consent dialog.
        TimeLimitReleaseConfirm.ShowExPTConfirmConsent(new Action(ShowPopup), "RequestRelease", this);
    }

    /// <summary>
    /// The notification id is 100000 plus the story id, so each story has one slot that is
    /// cancelled before being reserved again.
    /// </summary>
    private void SetLoveChoiceNotification(string releaseTime,int  gstoryId)
    {
        // いったんキャンセル
        LocalPushHelper.CancelLocalPush(100000 + gstoryId);

        // Returns after cancelling, so turning this push type off also removes any pending
        // reminder.
        if (!UserDao.pushFlag(7))
        {
            return;
        }

        string description = MasterDao.MGstoryDao.GetDto(gstoryId).Name;
        string message = string.Format(Message.LocalPushLoveChoice, description);
        CultureInfo ci = CultureInfo.InvariantCulture;
        DateTime dt = DateTime.Parse(releaseTime, ci);
        // Only the hour and minute of the parsed time are kept, with seconds forced to 59 and the
        // date dropped. Example: a time reading 13:45 gives 13*3600 + 45*60 + 59 = 49559 seconds.
        TimeSpan timer = new TimeSpan(dt.Hour, dt.Minute, 59);
        double expirationTime = timer.TotalSeconds;// らぶちょ時間

        LocalPushHelper.ReserveLocalPush(message, (int)expirationTime, 100000 + gstoryId);
    }

    private void ShowError()
    {
        CommonPopupManager.ClosePopup();

        string message = Message.ApiErrorUnknown;

        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(Message.Back, () =>
        {
            CommonPopupManager.ClosePopup();
            GotoBackScene();
        });

        CommonPopupManager.ShowSmallPopupMessage(message, null, 20, format);
    }

    /// <summary>ショップ表示</summary>
    private void ShowShopDialog()
    {
        CommonPopupManager.ClosePopup();
        // Opens the shop on its point tab; closing it runs OnCloseShopDialog, which restarts the
        // flow.
        SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.POINT);
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopSmallPopup"), OnCloseShopDialog);
    }
    public void OnCloseShopDialog()
    {
        isRequestRelease = false;
        ShowPopup();
    }

    private void ShowLackOfPt()
    {
        // In the SKIP path the open popup is left in place, and the shortage popup is shown over
        // it.
        if (SessionData.Get<SkipPopupStatus>(SessionDataKey.SELECT_PAY_EXCHANGE_POPUP_SKIP_FLAG, SkipPopupStatus.NONE)
            != SkipPopupStatus.SKIP)
        {
            CommonPopupManager.ClosePopup();
        }
        TimeReleaseStoryInfoDto.Response dto = TimeReleaseStoryInfoDao._Dto.m_Response;
        // Shows the points the release costs next to the user's current total.
        string message = string.Format(Message.TimeRelease_LackPt, dto.exchange_point, UserDao.TotalPoint);

        string[] buttonMessages = { Message.Shop, Message.Close };

        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(buttonMessages[0], () =>
        {
            // Going to the shop clears the skip choice, so the next pass shows the normal confirm
            // popup.
            SessionData.Delete(SessionDataKey.SELECT_PAY_EXCHANGE_POPUP_SKIP_FLAG);
            ShowShopDialog();
        }, buttonMessages[1], () =>
        {
            CommonPopupManager.ClosePopup();
            // Close leaves the screen when the user had chosen SKIP; otherwise it clears the guard
            // and starts the flow over.
            if (SessionData.Get<SkipPopupStatus>(SessionDataKey.SELECT_PAY_EXCHANGE_POPUP_SKIP_FLAG, SkipPopupStatus.NONE)
                == SkipPopupStatus.SKIP)
            {
                GotoBackScene();
            }
            else
            {
                isRequestRelease = false;
                ShowPopup();
            }
        });

        CommonPopupManager.ShowSmallPopupMessage(message, null, 20, format);
    }

    public void ShowExchanged()
    {
        // Read when the popup is built, so the button opens the scenario from the latest release
        // response.
        TimeReleaseRequestDto.Response dto = TimeReleaseRequestDao._Dto.m_Response;
        string message = string.Format(Message.TimeReleased_ByExPt, UserDao.TotalPoint);
        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(Message.ReadNext, () =>
        {
            CommonPopupManager.ClosePopup();
            GotoStoryPlay(dto.scenario_id);
        });
        CommonPopupManager.ShowSmallPopupMessage(message, null, 20, format);
    }

    /// <summary>
    /// Binds both buttons of the skip popup to the method named by onSkipExchanged on target. Yes
    /// passes SKIP and Close passes LATER, each with the released scenario id. The prefab's
    /// existing click handlers are cleared first, and a button missing from the prefab is skipped.
    /// </summary>
    public void ShowSkipExchanged(string onSkipExchanged, MonoBehaviour target)
    {
        TimeReleaseRequestDto.Response timeReleaseReqDto = TimeReleaseRequestDao._Dto.m_Response;
        TimeReleaseStoryInfoDto.Response timeReleaseStoryInfoDto = TimeReleaseStoryInfoDao._Dto.m_Response;

        var popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/SkipExchangePopup"), () => { });
        var labels = popup.GetComponentsInChildren<UILabel>();

        // ラベル周り
        foreach (var label in labels)
        {
            switch (label.name)
            {
                case "PopupTitleLabel":
                    label.color = Color.white;
                    label.text = string.Format(Message.SelectPay_Skip_Popup);
                    break;
                case "MessageLabel":
                    label.color = Color.white;
                    label.text = string.Format(Message.SelectPay_Skip_Message, timeReleaseStoryInfoDto.exchange_point);
                    break;
                case "CoutioinLabel":
                    label.color = Color.white;
                    label.text = string.Format(Message.SelectPay_Skip_Coution);
                    break;
            }
        }

        // OKボタン周り
        var birthButtonObj =  popup.transform.Find("SkipExchangeContainer/SkipExchangeButton");
        if (birthButtonObj != null)
        {
            birthButtonObj.Find("Label").GetComponent<UILabel>().text = Message.Yes;
            var buttonComponent = birthButtonObj.gameObject.GetComponent<UIButton>();
            buttonComponent.onClick.Clear();
            EventDelegate birthButtonEventDelegate = new EventDelegate();
            birthButtonEventDelegate.target = target;
            birthButtonEventDelegate.methodName = onSkipExchanged;
            // Parameters are filled by position, so the named method must take the scenario id
            // first and the status second, as onSkipExPopupButton does.
            birthButtonEventDelegate.parameters[0].value = timeReleaseReqDto.scenario_id;
            birthButtonEventDelegate.parameters[1].value = SkipPopupStatus.SKIP;
            buttonComponent.onClick.Add(birthButtonEventDelegate);
        }

        // 閉じるボタン周り
        var closeButtonObj = popup.transform.Find("SkipExchangeContainer/CloseButton");
        if (closeButtonObj != null)
        {
            closeButtonObj.Find("Label").GetComponent<UILabel>().text = Message.SelectPay_Skip_Later;
            var buttonComponent = closeButtonObj.gameObject.GetComponent<UIButton>();
            buttonComponent.onClick.Clear();
            EventDelegate birthButtonEventDelegate = new EventDelegate();
            birthButtonEventDelegate.target = target;
            birthButtonEventDelegate.methodName = onSkipExchanged;
            birthButtonEventDelegate.parameters[0].value = timeReleaseReqDto.scenario_id;
            birthButtonEventDelegate.parameters[1].value = SkipPopupStatus.LATER;
            buttonComponent.onClick.Add(birthButtonEventDelegate);
        }
    }

    public void onSkipExPopupButton(int scenario_id, SkipPopupStatus status)
    {
        // The chosen status is saved before loading, so later passes through
        // RequestTimeReleaseInfo and RequestTimeReleaseStory follow it.
        SessionData.Set(SessionDataKey.SELECT_PAY_EXCHANGE_POPUP_SKIP_FLAG, status);
        CommonPopupManager.ClosePopup();
        Dictionary<string, object> sendDic = new Dictionary<string, object> { { "scenario_id", scenario_id } };
        StartCoroutine(GetScriptTask(sendDic));
    }

    public IEnumerator GetScriptTask(Dictionary<string, object> sendDic)
    {
        List<int> score_list = new List<int>();
        string responseData = "";
        IEnumerator process = CommonWebRequest.Api("/api/get_script_api.php", sendDic, (string response) =>
        {
            responseData = response;
        });
        // Advances the request enumerator by hand, one step per frame, until the callback has
        // stored the response.
        while (process.MoveNext())
        {
            yield return null;
        }
        // An empty response ends the task before any session data is cleared.
        if (string.IsNullOrEmpty(responseData)) yield break;

        // 新しいストーリー
        SessionData.ScenarioSessionDataClear();
        IDictionary<string, object> dictionaryData = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        SessionData.Set(SessionDataKey.GSTORY_ID, Convert.ToInt32(dictionaryData["gstory_id"]));
        SessionData.Set(SessionDataKey.TITLE_ID, Convert.ToInt32(dictionaryData["title_id"]));
        SessionData.Set(SessionDataKey.SCRIPT_ID, Convert.ToInt32(dictionaryData["script_id"]));
        SessionData.Set(SessionDataKey.SCENARIO_ID, Convert.ToInt32(dictionaryData["scenario_id"]));
        // A null score is stored as int.MinValue. Any key missing from the response makes the
        // dictionary indexer throw.
        SessionData.Set(SessionDataKey.SCORE, dictionaryData["score"] == null ? int.MinValue : Convert.ToInt32(dictionaryData["score"]));
        SessionData.Set(SessionDataKey.BRANCH_SCORE, Convert.ToInt32(dictionaryData["branch_score"]));
        // Keeps the first copy of each value, in order. Example: [3, 5, 3] becomes [3, 5]. A null
        // list is stored as null, not as an empty list.
        foreach (object obj in dictionaryData["score_base_list"] as IList ?? new object[0])
        {
            int num = Convert.ToInt32(obj);
            if (!score_list.Contains(num))
            {
                score_list.Add(num);
            }
        }
        SessionData.Set(SessionDataKey.SCORE_BASE_LIST, dictionaryData["score_base_list"] == null ? null : score_list);

        scoreDiplayId = Convert.ToInt32(dictionaryData["score_display_type"]);
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.PlayScene)); // 画面遷移
    }

    private void RequestRelease()
    {
        isRequestRelease = true;
        CommonPopupManager.ClosePopup();
        StartCoroutine(RequestTimeReleaseStory());
    }

    private IEnumerator RequestTimeReleaseStory()
    {
        // Asks to release the chapter named in the cached info response, not the session's
        // NEXT_CHAPTER_ID.
        yield return StartCoroutine(TimeReleaseRequestDao.Using(TimeReleaseStoryInfoDao._Dto.m_Response.next_chapter_id));

        TimeReleaseRequestDto.Response dto = TimeReleaseRequestDao._Dto.m_Response;
        switch (dto.exchange_result)
        {
            case TimeReleaseStoryInfoDto.Response.Status.lack_of_pt:
                ShowLackOfPt();
                break;
            case TimeReleaseStoryInfoDto.Response.Status.can_release:
            case TimeReleaseStoryInfoDto.Response.Status.relased:
                // Once the user chose LATER, a successful exchange goes straight into the story
                // without showing the skip popup again.
                if (SessionData.Get<SkipPopupStatus>(SessionDataKey.SELECT_PAY_EXCHANGE_POPUP_SKIP_FLAG, SkipPopupStatus.NONE)
                    == SkipPopupStatus.LATER)
                {
                    GotoStoryPlay(dto.scenario_id);
                }
                else
                {
                    ShowSkipExchanged("onSkipExPopupButton", this);
                }
                break;
            default:
                ShowError();
                break;
        }
    }

    private void GotoStoryPlay(int scenario_id)
    {
        // Copies the pending next story and chapter ids into the keys the story scene reads.
        SessionData.Set(SessionDataKey.STORY_SCENARIO_ID, scenario_id);
        SessionData.Set(SessionDataKey.STORY_GSTORY_ID, SessionData.Get<int>(SessionDataKey.NEXT_GSTORY_ID));
        SessionData.Set(SessionDataKey.STORY_CHAPTER_ID, SessionData.Get<int>(SessionDataKey.NEXT_CHAPTER_ID));
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }

    private void GotoBackScene()
    {
        // Returns to the scene saved in session, or to HomeScene if none was saved.
        StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));
    }
}
