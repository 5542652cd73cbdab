/*
 * Runs the account takeover scene for either a terminal restore or a transfer by code and
 * password, choosing between them by a restore type that Awake reads once from session data. The
 * flow moves through three panels. The announce panel's restore button fetches the account's
 * nickname and names and shows them on the confirm panel. The confirm panel's yes button calls the
 * restore API and then, on success, shows the result panel directly (terminal) or only after a
 * transfer step (transfer). The API coroutines fill fields that the button tasks read after
 * yielding on them, and every panel swap goes through ChangePanel, which the shared isChanging
 * flag limits to one at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;
using static SolteDor.VCHttpWebRequest;

/// <summary>
/// 複数端末引継ぎ管理クラス
/// </summary>
public class UserRestoreSceneController : MonoBehaviour
{
  /// <summary> ターミナル </summary>
  public const int RESTORE_TYPE_TERMINAL = 1;
  /// <summary> 機種変更 </summary>
  public const int RESTORE_TYPE_TRANSFER = 2;

  /// <summary> 引き継ぎ案内パネル </summary>
  public GameObject AnnouncePanel;
  /// <summary> 確認パネル </summary>
  public GameObject ConfirmPanel;
  /// <summary> 結果パネル </summary>
  public GameObject ResultPanel;

  /// <summary> パネル変更フラグ </summary>
  bool isChanging = false;

  /// <summary> 引継ぎユーザ情報取得APIの呼び出し完了フラグ </summary>
  bool isGetUserRestoreApiDone = false;

  /// <summary> ニックネーム </summary>
  string nickName;
  /// <summary> 姓 </summary>
  string lastName;
  /// <summary> 名 </summary>
  string firstName;
  /// <summary> 引継ぎ結果 </summary>
  int restoreResult;
  /// <summary> 引継ぎ種別 </summary>
  private int restoreType;

  // Transfer
  /// <summary> 引き継ぎコード </summary>
  private string privateCode;
  /// <summary> 引き継ぎパスワード </summary>
  private string password;

  // 0: オフ 1: オン
  const int FLAG_ON = 1;
  const int FLAG_OFF = 0;

  /// <summary>
  /// 初期化処理
  /// </summary>
  void Awake()
  {
    // The type is deleted right after it is read, so the session value is consumed by this scene
    // visit.
    restoreType = SessionData.Get<int>(SessionDataKey.RESTORE_TYPE);
    SessionData.Delete(SessionDataKey.RESTORE_TYPE);

    // The code and password are read only for the transfer type; for the terminal type they stay
    // null and are never added to a request.
    if (restoreType == RESTORE_TYPE_TRANSFER)
    {
      privateCode = SessionData.Get<string>(SessionDataKey.PRIVATE_CODE);
      password = SessionData.Get<string>(SessionDataKey.PASSWORD);
      SessionData.Delete(SessionDataKey.PRIVATE_CODE);
      SessionData.Delete(SessionDataKey.PASSWORD);
    }

    CommonSceneManager.AwakeScene();

    StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_SCREEN_VIEW, "UserRestoreScene"));
  }

  /// <summary>
  /// ラベルの設定、イベント登録
  /// </summary>
  void Start()
  {
    SetLabel();
    StartCoroutine(CommonSceneManager.StartScene());
  }

  /// <summary>
  /// 引継ぎボタンをクリックしたときのイベント
  /// </summary>
  public void OnRestoreButton()
  {
    StartCoroutine(this.StartRestoreButtonTask());
  }

  /// <summary>
  /// 新規登録ボタンをクリックしたときのイベント
  /// </summary>
  public void OnResetButton()
  {
    // 1 is RESTORE_TYPE_TERMINAL. For that type the local account is wiped (user record, every
    // PlayerPrefs key, stored story shortcuts and the Data folder under the persistent path) and
    // TopScene is then loaded synchronously. Any other type only loads TopScene.
    if (restoreType == 1)
    {
      // ターミナルの場合、端末削除
      VCUserRegisterUtility.UserDelete();
      PlayerPrefs.DeleteAll();
      ShortCutStoryHelper.RemoveStory();
      FileUtility.DeleteDirectory(VCPlugin.GetPersistentDataPath() + "/Data");
      CommonSceneManager.LoadSceneSync(SceneName.TopScene);

      return;
    }

    StartCoroutine(CommonSceneManager.LoadScene(SceneName.TopScene));
  }

  /// <summary>
  /// 確認パネルのはいボタンをクリックしたときのイベント
  /// </summary>
  public void OnYesButton()
  {
    StartCoroutine(this.StartYesButtonTask());
  }

  /// <summary>
  /// 確認パネルのいいえボタンをクリックしたときのイベント
  /// </summary>
  public void OnNoButton()
  {
    StartCoroutine(this.ChangePanel(ConfirmPanel, AnnouncePanel));
  }

  /// <summary>
  /// 結果パネルのトップボタンをクリックしたときのイベント
  /// </summary>
  public void OnTopButton()
  {
    StartCoroutine(CommonSceneManager.LoadScene(SceneName.TopScene));
  }

  /// <summary>
  /// ラベルにテキストを設定
  /// </summary>
  void SetLabel()
  {
    AnnouncePanel.transform.Find("Header").GetComponent<UILabel>().text = Message.UserRestoreAnnounceHeader;
    AnnouncePanel.transform.Find("Message1").GetComponent<UILabel>().text = Message.UserRestoreAnnounceMessage1;
    AnnouncePanel.transform.Find("Message2").GetComponent<UILabel>().text = Message.UserRestoreAnnounceMessage2;
    AnnouncePanel.transform.Find("RestoreButton/Label").GetComponent<UILabel>().text = Message.UserRestoreAnnounceRestoreButton;
    AnnouncePanel.transform.Find("ResetButton/Label").GetComponent<UILabel>().text = Message.UserRestoreAnnounceResetButton;

    ConfirmPanel.transform.Find("Message").GetComponent<UILabel>().text = Message.UserRestoreConfirmMessage;
    ConfirmPanel.transform.Find("AttentionLabel").GetComponent<UILabel>().text = Message.UserRestoreConfirmAttention;
    // These three labels get header text here, but StartRestoreButtonTask later overwrites the
    // same labels with the fetched values.
    ConfirmPanel.transform.Find("NickName/Label").GetComponent<UILabel>().text = Message.UserRestoreHeaderNickName;
    ConfirmPanel.transform.Find("LastName/Label").GetComponent<UILabel>().text = Message.UserRestoreHeaderLastName;
    ConfirmPanel.transform.Find("FirstName/Label").GetComponent<UILabel>().text = Message.UserRestoreHeaderFirstName;
    ConfirmPanel.transform.Find("NoButton/Label").GetComponent<UILabel>().text = Message.UserRestoreConfirmNoButton;
    ConfirmPanel.transform.Find("YesButton/Label").GetComponent<UILabel>().text = Message.UserRestoreConfirmYesButton;

    ResultPanel.transform.Find("Message1").GetComponent<UILabel>().text = Message.UserRestoreResultMessage1;
    ResultPanel.transform.Find("NickName/Label").GetComponent<UILabel>().text = Message.UserRestoreHeaderNickName;
    ResultPanel.transform.Find("LastName/Label").GetComponent<UILabel>().text = Message.UserRestoreHeaderLastName;
    ResultPanel.transform.Find("FirstName/Label").GetComponent<UILabel>().text = Message.UserRestoreHeaderFirstName;
    ResultPanel.transform.Find("Message2").GetComponent<UILabel>().text = Message.UserRestoreResultMessage2;
    ResultPanel.transform.Find("TopButton/Label").GetComponent<UILabel>().text = Message.UserRestoreResultTopButton;
  }

  /// <summary>
  /// 引き継ぎボタンをクリックしたときのタスク
  /// </summary>
  /// <returns></returns>
  IEnumerator StartRestoreButtonTask()
  {
    // The request body is rebuilt from the fields read in Awake; StartYesButtonTask builds the
    // identical body, so both APIs see the same restore target.
    var sendDic = new Dictionary<string, object>();
    sendDic.Add("restore_type", restoreType);

    if (restoreType == RESTORE_TYPE_TRANSFER)
    {
      sendDic.Add("private_code", privateCode);
      sendDic.Add("password", password);
    }

    // 引継ぎユーザ情報取得API呼び出し
    yield return StartCoroutine(CallGetUserRestoreInfoApi(sendDic));

    // パネルの設定
    ConfirmPanel.transform.Find("NickName/Label").GetComponent<UILabel>().text = nickName;
    ConfirmPanel.transform.Find("LastName/Label").GetComponent<UILabel>().text = lastName;
    ConfirmPanel.transform.Find("FirstName/Label").GetComponent<UILabel>().text = firstName;
    ResultPanel.transform.Find("NickName/Label").GetComponent<UILabel>().text = nickName;
    ResultPanel.transform.Find("LastName/Label").GetComponent<UILabel>().text = lastName;
    ResultPanel.transform.Find("FirstName/Label").GetComponent<UILabel>().text = firstName;

    // Started without waiting on it; if a panel change is already running, ChangePanel returns at
    // once and the confirm panel is not shown.
    StartCoroutine(this.ChangePanel(AnnouncePanel, ConfirmPanel));
  }

  /// <summary>
  /// はいボタンをクリックしたときのタスク
  /// </summary>
  /// <returns></returns>
  IEnumerator StartYesButtonTask()
  {
    var sendDic = new Dictionary<string, object>();
    sendDic.Add("restore_type", restoreType);

    if (restoreType == RESTORE_TYPE_TRANSFER)
    {
      sendDic.Add("private_code", privateCode);
      sendDic.Add("password", password);
    }

    // 引継ぎAPI呼び出し
    yield return StartCoroutine(CallUserRestoreApi(sendDic));

    // 完了
    if (restoreResult == FLAG_ON)
    {
      // A terminal restore is finished once the API succeeds. A transfer restore still runs
      // callTransferAPI with an empty mail, which shows the result panel only after its own popup
      // closes.
      if (restoreType == RESTORE_TYPE_TERMINAL)
      {
        StartCoroutine(this.ChangePanel(ConfirmPanel, ResultPanel));
      }
      else if (restoreType == RESTORE_TYPE_TRANSFER)
      {
        callTransferAPI(privateCode, password, "");
      }
    }
    // 失敗
    else
    {
      // Any result other than FLAG_ON lands here, including the 0 left in restoreResult when the
      // API response was empty. Closing the popup opens the support inquiry page with the stored
      // UID as its query value and then quits the app.
      CommonPopupManager.ShowSmallPopupMessage(
        Message.AccountRestoreFailed,
        () =>
        {
          CommonPopupManager.ClosePopup();

          // 強制的にサポートページを開く
          Application.OpenURL(string.Format("https://support.example/ggl/view_inquire.php?d={0}", VCPermanentData.GetData(VCPermanentData.KEY.UID)));

          // アプリ終了
          Application.Quit();
        },
        color: "[0e1438]");
    }
  }

  /// <summary>
  /// 別パネルに切り替える
  /// </summary>
  /// <param name="nowPanel">現在のパネル</param>
  /// <param name="nextPanel">これから表示するパネル</param>
  /// <returns></returns>
  IEnumerator ChangePanel(GameObject nowPanel, GameObject nextPanel)
  {
    // A call made while a change is running is dropped, not queued, so rapid taps cannot start two
    // fades at once.
    if (isChanging)
    {
      yield break;
    }

    isChanging = true;

    // The fade-out lasts 0.25 s, and the wait below matches it, so the panel is deactivated only
    // once it is fully transparent.
    var nowTweenAlpha = nowPanel.GetComponent<TweenAlpha>();
    nowTweenAlpha.from = 1;
    nowTweenAlpha.to = 0;
    nowTweenAlpha.duration = 0.25f;
    nowTweenAlpha.ResetToBeginning();
    nowTweenAlpha.PlayForward();

    yield return new WaitForSeconds(0.25f);

    // 現在のパネルを非表示
    nowPanel.SetActive(false);

    // Alpha is set to zero before activation so that the next panel does not appear at full
    // opacity before its tween starts.
    nextPanel.GetComponent<UIWidget>().alpha = 0;

    // これから表示するパネルを表示
    nextPanel.SetActive(true);

    var nextTweenAlpha = nextPanel.GetComponent<TweenAlpha>();
    nextTweenAlpha.from = 0;
    nextTweenAlpha.to = 1;
    nextTweenAlpha.duration = 0.25f;
    nextTweenAlpha.ResetToBeginning();
    nextTweenAlpha.PlayForward();

    yield return new WaitForSeconds(0.25f);
    // The flag is cleared only after the fade-in wait, so the whole 0.5 s swap blocks any other
    // change.
    isChanging = false;
  }

  /// <summary>
  /// 引継ぎユーザ情報取得API呼出
  /// </summary>
  /// <param name="sendDic"></param>
  /// <returns></returns>
  public IEnumerator CallGetUserRestoreInfoApi(Dictionary<string, object> sendDic = null)
  {
    // Once the names have been fetched, later restore clicks reuse them without calling the API
    // again.
    if (isGetUserRestoreApiDone)
    {
      yield break;
    }
    string responseData = "";
    IEnumerator process = CommonWebRequest.Api("/api/get_user_restore_info_api.php", sendDic, (response) =>
    {
      //レスポンス値を代入しときます
      responseData = response;
    });
    // The request coroutine is stepped by hand, one step per frame; its callback fills
    // responseData during this stepping.
    while (process.MoveNext())
    {
      yield return null;
    }

    // An empty response leaves the names and the done flag unchanged, so the next click tries the
    // API again.
    if (string.IsNullOrEmpty(responseData))
    {
      yield break;
    }

    var dic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
    try
    {
      // Only the three name keys are read and other keys are ignored; a key missing from the
      // response leaves the field's earlier value in place.
      foreach (var result in dic)
      {
        // ニックネーム
        if (result.Key == "nickname")
        {
          nickName = (string)result.Value;
        }
        // 姓
        else if (result.Key == "last_name")
        {
          lastName = (string)result.Value;
        }
        // 名
        else if (result.Key == "first_name")
        {
          firstName = (string)result.Value;
        }
      }
      // Set only when the loop finishes without an exception, so a failed parse allows a retry.
      isGetUserRestoreApiDone = true;
    }
    catch (KeyNotFoundException e)
    {
      Debug.LogError("データ取得失敗（インターフェースが異なる）");
      Debug.LogError(e.StackTrace);
    }
    yield break;
  }

  /// <summary>
  /// 引継ぎAPI呼出
  /// </summary>
  /// <param name="sendDic"></param>
  /// <returns></returns>
  public IEnumerator CallUserRestoreApi(Dictionary<string, object> sendDic = null)
  {
    string responseData = "";
    IEnumerator process = CommonWebRequest.Api("/api/user_restore_api.php", sendDic, (response) =>
    {
      //レスポンス値を代入しときます
      responseData = response;
    });
    while (process.MoveNext())
    {
      yield return null;
    }

    // An empty response leaves restoreResult at its previous value, which is 0 on the first call,
    // and StartYesButtonTask treats that as failure.
    if (string.IsNullOrEmpty(responseData))
    {
      yield break;
    }

    var dic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
    try
    {
      foreach (var result in dic)
      {
        // 引継ぎ結果
        if (result.Key == "restore_result")
        {
          // Convert.ToInt32 accepts whatever numeric type the JSON parser produced; for example a
          // parsed 1 becomes FLAG_ON.
          restoreResult = Convert.ToInt32(result.Value);
        }
      }
      yield break;
    }
    catch (KeyNotFoundException e)
    {
      Debug.LogError("データ取得失敗（インターフェースが異なる）");
      Debug.LogError(e.StackTrace);
    }
    yield break;
  }

  /// <summary>
  /// transfer API呼び出し
  /// </summary>
  /// <param name="privateCode"></param>
  /// <param name="password"></param>
  /// <param name="mail"></param>
  void callTransferAPI(string privateCode, string password, string mail)
  {
    StartCoroutine(VCTransferUtility.StartTransfer(privateCode, password, mail,
      (status, responseData, errorStatus) =>
      {
        // On success, closing the popup saves the UID to the key chain, clears cached stories and
        // the Data folder, and then shows the result panel. On failure, closing the popup returns
        // to TopScene.
        if (status)
        {
          CommonPopupManager.ShowSmallPopupMessage(
          Message.TransferCompleteMessage,
          () =>
          {
            KeyChainHelper.SaveDlapUid();

            ShortCutStoryHelper.RemoveStory();
            FileUtility.DeleteDirectory(VCPlugin.GetPersistentDataPath() + "/Data");

            StartCoroutine(this.ChangePanel(ConfirmPanel, ResultPanel));
          },
          color: "[0e1438]");
        }
        else
        {
          CommonPopupManager.ShowSmallPopupMessage(
          Message.TransferFailedMessage,
          () =>
          {
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.TopScene));
          },
          color: "[0e1438]");
        }
      },
      null,
      null
      ));
  }
}
