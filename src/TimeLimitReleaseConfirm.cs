/*
 * Runs the flow for unlocking a time-limited chapter. ShowPopup picks a chapter ID from its
 * argument or from StoryDetailDao and calls the check API. Based on the returned status, it shows
 * a message popup, a points-shortage popup or an exchange confirmation whose button calls
 * RequestRelease by name. RequestRelease calls the release API and, on success, loads the story
 * scene. The check response held in TimeReleaseStoryInfoDao is state shared by the later steps, so
 * the check must finish before the confirm and release. isStoryListButtonFlag records the entry
 * path and decides whether closing just closes or reopens the story detail popup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class TimeLimitReleaseConfirm : MonoBehaviour
{
    //どこからか呼び出された場所を保存しておくフラグ
    private bool isStoryListButtonFlag = false;

    /* シングルトン
        * ***************************************************************************
        */
    //シングルトンのインスタンス
    private static TimeLimitReleaseConfirm _Instance;
    //シングルトンの取得メソッド
    public static TimeLimitReleaseConfirm Singleton()
    {
        // A component already in the scene is reused; a new GameObject is created only when none
        // exists, and the result is cached in _Instance.
        if (_Instance == null)
            _Instance = FindObjectOfType<TimeLimitReleaseConfirm>();
        if (_Instance == null)
            _Instance = Make();
        return _Instance;
    }
    //オブジェクトを生成するメソッド
    private static TimeLimitReleaseConfirm Make()
    {
        GameObject obj = new GameObject("TimeLimitReleaseConfirm");
        return obj.AddComponent<TimeLimitReleaseConfirm>();
    }

    public void SetCallTrigger(UIEventTrigger eTrigger, int nextChapterId = 0)
    {
        // ShowPopup is bound by method name, so renaming it breaks this trigger.
        EventDelegate dele = new EventDelegate(this, "ShowPopup");
        //nextChapterIdが指定されている場合
        if (nextChapterId != 0)
        {
            // A zero ID leaves the parameter as the delegate built it, so only a nonzero ID is
            // passed as an explicit chapter.
            dele.parameters[0].value = nextChapterId;
        }
        eTrigger.onClick.Add(dele);
    }
    /// <summary>
    /// 該当チャプターの解放済みかどうかチェックを行う
    /// </summary>
    public void ShowPopup(int nextChapterId = 0)
    {
        // A nonzero argument means the list or profile path. Zero means the chapter comes from the
        // story detail popup's play-limit info.
        int chapter_id = 0;
        //nextChapterIdが指定されている場合
        if (nextChapterId != 0)
        {
            chapter_id = nextChapterId;
            //プロフィールor次回予約ボタン経由
            isStoryListButtonFlag = true;
        }
        else
        {
            //ストーリー詳細ポップアップで次回予約が付与したいチャプターを取得
            chapter_id = StoryDetailDao.PlayLimitInfo.NextChapterId;
            //ストーリー詳細ポップアップ経由
            isStoryListButtonFlag = false;
        }

        //ポップアップ閉じる
        CommonPopupManager.ClosePopup();

        // The current popup is closed first, so the check result always appears in a fresh popup.
        StartCoroutine(RequestTimeReleaseInfo(chapter_id));
    }

    /// <summary>
    /// 時限解放チェックAPI呼び出し
    /// </summary>
    /// <param name="chapter_id">チャプターID</param>
    /// <returns></returns>
    private IEnumerator RequestTimeReleaseInfo(int chapter_id)
    {
        //時限解放チェックAPI呼び出し
        yield return StartCoroutine(TimeReleaseStoryInfoDao.Using(chapter_id));

        // The status from the check API chooses the next popup. can_release is the only branch
        // that can lead on to the release request.
        switch (TimeReleaseStoryInfoDao._Dto.m_Response.check_result)
        {
            case TimeReleaseStoryInfoDto.Response.Status.relased:
                //既に解放済みです。別のチャプターを読み進めましょう。みたいなポップアップ表示 OKで戻る
                ShowPlanePopup(Message.TimeRelease_AlreadyReleased);
                break;
            case TimeReleaseStoryInfoDto.Response.Status.error:
                //不明エラー
                ShowPlanePopup(Message.ApiErrorUnknown);
                break;
            case TimeReleaseStoryInfoDto.Response.Status.can_release:
                //等価交換チケット消費しますか？みたいなポップアップ
                if (isStoryListButtonFlag)
                {
                    ShowExPTConfirmConsent(
                        //消費ptより少なかった場合
                        new System.Action(() =>
                        {
                            //ポップアップを閉じる
                            CommonPopupManager.ClosePopup();
                        }),
                        "RequestRelease", this);
                }
                else
                {
                    ShowExPTConfirmConsent(
                        //消費ptより少なかった場合
                        new System.Action(() =>
                        {
                        //金額更新の為詳細ポップアップ再表示
                        RefreshDetalPopup();
                        }),
                        "RequestRelease", this);
                }
                break;
            // The user has fewer points than the release costs, so a shortage popup with a shop
            // link is shown.
            case TimeReleaseStoryInfoDto.Response.Status.lack_of_pt:
                ShowLackOpPt();
                break;
            // Any other status just returns to the story detail popup.
            default:
                //詳細ポップアップ開く
                RefreshDetalPopup();
                break;
        }
    }
    /// <summary>
    /// Shows a one-button message. Closing it resets the home tab when the active scene is
    /// HomeScene. It then either clears the flag (list path) or reopens the detail popup.
    /// </summary>
    private void ShowPlanePopup(string msg)
    {
        //ポップアップ全部を閉じる。
        CommonPopupManager.ClosePopup();

        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(Message.Close,
            () =>
            {
                //ポップアップ閉じる
                CommonPopupManager.ClosePopup();
                //×ボタン押下時、遷移前の状態を復元　
                if (SceneManager.GetActiveScene().name == SceneName.HomeScene.ToString())
                {
                    HomeSceneController.Singleton().ResetHomeTab();
                }

                if (isStoryListButtonFlag)
                {
                    // The flag is cleared here so the next ShowPopup call starts from its own
                    // entry path.
                    isStoryListButtonFlag = false;
                    return;
                }
                //ストーリー詳細ポップアップ再表示
                RefreshDetalPopup();
            });
        CommonPopupManager.ShowSmallPopupMessage(msg, null, 20, format, false, false, "[0e1438]");
    }

    private void ShowLackOpPt()
    {
        // 解放に使用するポイントの取得
        TimeReleaseStoryInfoDto.Response response = TimeReleaseStoryInfoDao._Dto.m_Response;
        // The message takes the required points and the user's current total, both read from the
        // last check response and UserDao.
        string message = string.Format(Message.TimeRelease_LackPt, response.exchange_point, UserDao.TotalPoint);

        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(
            Message.Shop,
            () =>
            {
                //ポップアップ閉じる
                CommonPopupManager.ClosePopup();

                // ショップボタン押下時
                SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.POINT);
                CommonPopupManager.ShowPopup(
                    Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopPopup"),
                    () =>
                    {
                        // When the shop closes, the same entry-path rule applies: the list path
                        // only clears the flag, and the detail path reopens the detail popup.
                        if (isStoryListButtonFlag)
                        {
                            isStoryListButtonFlag = false;
                            return;
                        }
                        //ストーリー詳細ポップアップ再表示
                        RefreshDetalPopup();
                    });
            },
            Message.Close,
            () =>
            {
                //×ボタン押下で開く
                if (isStoryListButtonFlag)
                {
                    //ポップアップ閉じる
                    CommonPopupManager.ClosePopup();
                    isStoryListButtonFlag = false;
                    return;
                }
                //ストーリー詳細ポップアップ再表示
                RefreshDetalPopup();
            }
        );
        CommonPopupManager.ShowSmallPopupMessage(message, null, 20, format, false, false, "[0e1438]");
    }

    /// <summary>
    /// Static, so it reads only the shared check response and user points. It wires the exchange
    /// button to the method named onExchanged on target instead of this instance.
    /// </summary>
    public static void ShowExPTConfirmConsent(System.Action onClosed, string onExchanged, MonoBehaviour target) {
        TimeReleaseStoryInfoDto.Response response = TimeReleaseStoryInfoDao._Dto.m_Response;

        // 等価交換コンセントの所持可能
        CommonPopupManager.ClosePopup();
        GameObject popupObject = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/ExchangePopup"),
            () => { onClosed(); });
        // Child paths such as this are looked up by name in the ExchangePopup prefab, so renaming
        // prefab children breaks the setup.
        popupObject.transform.Find("ExchangeContainer/LoveChoiceMessageLabel").gameObject.SetActive(true);

        // 各コンポネント設定
        foreach (var label in popupObject.GetComponentsInChildren<UILabel>())
        {

            switch (label.name)
            {
                case "MessageLabel":
                    label.color = Color.white;
                    label.text = string.Format(Message.TimeRelease_Confirm
                        , response.exchange_point.ToString(), response.chapter_name);
                    break;
                case "ItemPoint":
                    label.gameObject.SetActive(false);
                    break;
                case "OwnPoint":
                    label.text = string.Format(Message.ExchangePointText, UserDao.TotalPoint);
                    // Fixed local positions realign the own-point value and its label once the
                    // item-point widgets are hidden.
                    label.transform.localPosition = new Vector3(45.0f, 5.0f, 0.0f);
                    break;
                case "DiffPoint":                           //減算差分
                    // The remaining balance is clamped so it never shows a negative value. For
                    // example, a total of 30 and a cost of 50 give −20, which is shown as 0.
                    int differencePoint = UserDao.TotalPoint - response.exchange_point;
                    if (differencePoint < 0)
                    {
                        differencePoint = 0;
                    }
                    label.text = string.Format(Message.ExchangePointText, differencePoint);
                    break;
                case "OwnPointLabel":
                    label.transform.localPosition = new Vector3(40.0f, 5.0f, 0.0f);
                    break;
                case "ItemPointLabel":
                    label.gameObject.SetActive(false);
                    break;
                case "LoveChoiceMessageLabel":
                    //再読を含める
                    label.color = Color.white;
                    label.text = Message.TimeRelease_NotReread;
                    label.gameObject.SetActive(true);
                    break;
            }
        }

        // ButtonAction置き換え
        Transform button = popupObject.transform.Find("ExchangeContainer/ExchangeButton");

        // The button's existing handlers are cleared so only the supplied method runs. If the
        // button isn't found, the prefab's default action stays.
        if (button != null)
        {
            UIButton exchangeButton = button.gameObject.GetComponent<UIButton>();
            exchangeButton.onClick.Clear();
            EventDelegate ed = new EventDelegate();
            ed.target = target;
            ed.methodName = onExchanged;
            exchangeButton.onClick.Add(ed);
        }
    }
    //ストーリーシーン移行
    private void StartStory(int scenarioId)
    {
        // ストーリーシーンで使用する情報を保持
        SessionData.Set(SessionDataKey.STORY_SCENARIO_ID, scenarioId);
        //プロフィールor次回予約ボタン経由か
        if (!isStoryListButtonFlag)
        {
            //詳細ポップアップフラグ
            SessionData.Set(SessionDataKey.STORY_DETAIL_POPUP_FLAG, 1);
        }

        // STORY_DETAIL_POPUP_FLAG is written only on the detail path; the scenario ID is stored
        // for the story scene to read.
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }
    /// <summary>
    /// Reached only through the exchange button's name-based delegate.
    /// </summary>
    private void RequestRelease()
    {
        //ポップアップを閉じる
        CommonPopupManager.ClosePopup();

        StartCoroutine(RequestTimeReleaseStory());
    }
    /// <summary>
    /// 時限解放API呼び出し
    /// </summary>
    /// <returns></returns>
    private IEnumerator RequestTimeReleaseStory()
    {
        // The chapter released is next_chapter_id from the earlier check response, not the
        // argument given to ShowPopup, so the check must have run first.
        yield return StartCoroutine(TimeReleaseRequestDao.Using(TimeReleaseStoryInfoDao._Dto.m_Response.next_chapter_id));

        TimeReleaseRequestDto.Response response = TimeReleaseRequestDao._Dto.m_Response;
        // Both can_release and relased count as success and open the chapter. Every other result
        // shows the unknown-error message.
        switch (response.exchange_result)
        {
            case TimeReleaseStoryInfoDto.Response.Status.can_release:
            case TimeReleaseStoryInfoDto.Response.Status.relased:
                //チャプター遷移
                StartStory(response.scenario_id);
                break;
            default:
                //不明エラー
                ShowPlanePopup(Message.ApiErrorUnknown);
                break;
        }
    }

    /// <summary>
    /// ストーリー詳細ポップアップ再表示
    /// </summary>
    private void RefreshDetalPopup()
    {
        //ポップアップ閉じる
        CommonPopupManager.ClosePopup();

        //導線追加
        EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_TIME_LIMIT_RELEASE_CONFIRM);

        // The route is recorded before the detail popup opens, and the popup is rebuilt for the
        // story ID held in StoryDetailDao.
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), null);
        StoryDetailPopup storyDetailPopup = popup.GetComponent<StoryDetailPopup>();
        storyDetailPopup.ShowStoryDetailPopup(StoryDetailDao.GStoryinfo.GstoryId);
    }
}
