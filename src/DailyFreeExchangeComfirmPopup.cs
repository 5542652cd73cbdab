/*
 * Asks the server whether the current daily free entry can be skipped by spending hearts, shows a
 * confirmation screen chosen by the returned status, and on the exchange button calls a second
 * endpoint and shows its outcome. ShowPopupDailyFreeExchange stores the id and remaining time,
 * then a coroutine fills the check fields before SetComfirmDisplay reads them. OnExchangeButton
 * follows the same pattern: the use request fills exchangeResultStatus, then SetResultDisplay
 * reads it. Closing opens the daily free popup again with the same id, and a tutorial overlay
 * appears on confirm screens until it is tapped and recorded as seen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class DailyFreeExchangeComfirmPopup : MonoBehaviour {
    [SerializeField] private Transform Background;
    [SerializeField] private Transform mExchangeContainer;
    [SerializeField] private Transform mMessageContainer;
    [SerializeField] private Transform succesMessageContainer;

    /// <summary>
    /// Remaining time passed in by the caller; only its Hours and Minutes components reach the
    /// labels.
    /// </summary>
    TimeSpan diffTime;

    DISPLAY_MODE mDisplayMode = DISPLAY_MODE.ERROR;
    private int mdailyFreeId;
    /// <summary>
    /// Heart cost from the check response, reused later in the success message.
    /// </summary>
    private int needHeart;
    /// <summary>
    /// Check outcome: 3, 2 and 1 pick their own screens, -1 is set when the response does not
    /// parse, and every other value shows the error message.
    /// </summary>
    private int checkResultStatus;
    /// <summary>
    /// Value from "heart_time", formatted into the ComfirmLabel text.
    /// </summary>
    private int heartTime;
    private int exchangeHeart;
    private int exchangeResultStatus;
    int mTotalHeart;
    /// <summary>
    /// Value from "check_hour", shown only in the tutorial message.
    /// </summary>
    int checkHour;

    string mItemName = "";

    /// <summary>
    /// 初期化処理
    /// </summary>
    void Awake() {
        // Every container starts hidden, so nothing is visible until a server response has chosen
        // a screen.
        Background.gameObject.SetActive(false);
        mExchangeContainer.gameObject.SetActive(false);
        mMessageContainer.gameObject.SetActive(false);
        succesMessageContainer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Use this for initialization
    /// </summary>
    void Start() {
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    void Update() {
    }

    /// <summary>
    /// ポップアップ表示
    /// </summary>
    /// <param name="dailyFreeId">デイリーフリーID</param>
    /// <param name="diff">次回までの残り時間</param>
    public void ShowPopupDailyFreeExchange(int dailyFreeId, TimeSpan diff) {
       
       // Stored before the coroutine starts because the request and the display both read these
       // fields later.
       diffTime= diff;

       mdailyFreeId= dailyFreeId;

       StartCoroutine(ShowTask());
    }

    IEnumerator ShowTask() {
        // Waiting on the nested coroutine guarantees SetComfirmDisplay sees the fields from this
        // response, not stale ones.
        yield return StartCoroutine(GetExchangeHeartInfo());

        SetComfirmDisplay();
    }

    private IEnumerator GetExchangeHeartInfo(){
        String responseData = "";
        IDictionary<string, object> param = new Dictionary<string, object>();
        param.Add("daily_free_id", mdailyFreeId);
        IEnumerator process = CommonWebRequest.Api("/api/get_daily_free_heart_exchange_api.php", param,
                r => {
                    // The callback is the only writer of responseData, so it keeps its initial
                    // value if the callback never runs.
                    responseData = r;
                },true);

        // Each MoveNext advances the request by one step, and yielding null spreads those steps
        // over frames.
        while (process.MoveNext()) {
            yield return null;
        }

        var root = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        // A body that does not parse to a JSON object sets status -1, which falls to the default
        // error branch.
        if (root == null) {
            checkResultStatus = -1;
            yield break;
        }

        // The dictionary indexer throws KeyNotFoundException on a missing key, and because
        // needHeart is read first, such a failure leaves checkResultStatus at its previous value.
        needHeart = Convert.ToInt32(root["check_heart_count"]);

        checkResultStatus = Convert.ToInt32(root["check_result"]);
        
        checkHour = Convert.ToInt32(root["check_hour"]);

        heartTime = Convert.ToInt32(root["heart_time"]);
    }

    private IEnumerator UseExchangeHeartInfo(){
        String responseData = "";
        IDictionary<string, object> param = new Dictionary<string, object>();
        param.Add("daily_free_id", mdailyFreeId);
        IEnumerator process = CommonWebRequest.Api("/api/use_daily_free_heart_exchange_api.php", param,
                r => {
                    responseData = r;
                },true);

        while (process.MoveNext()) {
            yield return null;
        }

        var root = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
        // Same fallback as the check request: -1 routes SetResultDisplay to its default error
        // message.
        if (root == null) {
            exchangeResultStatus = -1;
            yield break;
        }

        exchangeHeart = Convert.ToInt32(root["exchange_heart_count"]);
        exchangeResultStatus = Convert.ToInt32(root["exchange_result"]);
    }

    /// <summary>
    /// 確認表示の設定
    /// </summary>
    private void SetComfirmDisplay() {

        // Read fresh on each display so the owned-heart label reflects the current count.
        mTotalHeart = UserDao.Heart;

        Background.gameObject.SetActive(true);
        succesMessageContainer.gameObject.SetActive(false);

        switch (checkResultStatus)
        {
            case 3:
                int hour = 0;
                int minutes = 0;
                // A negative remaining time shows 0 hours 0 minutes; a positive one shows only the
                // Hours component, so 1 day 2 h 30 m displays as 2 and 30.
                if (diffTime.TotalSeconds >= 0)
                {
                    hour = Mathf.Abs(diffTime.Hours);
                    minutes= Mathf.Abs(diffTime.Minutes);
                }
                mExchangeContainer.gameObject.SetActive(true);
                mMessageContainer.gameObject.SetActive(false);

                mExchangeContainer.Find("MessageLabel").GetComponent<UILabel>().text = Message.NextCharaCheckMessage;
                mExchangeContainer.Find("DetailLabel").GetComponent<UILabel>().text = string.Format(Message.ChoiceUseHaert, hour, minutes);
                mExchangeContainer.Find("ComfirmLabel").GetComponent<UILabel>().text = string.Format(Message.HeartReductionTime,heartTime);
                mExchangeContainer.Find("OwnLabel").GetComponent<UILabel>().text = string.Format(Message.NowHeart, mTotalHeart);

                mExchangeContainer.Find("CloseButton/Label").GetComponent<UILabel>().text = Message.Back;
                // A cost of zero shows the release button instead of the exchange button; only one
                // of the two is active at a time.
                if(needHeart == 0)
                {
                    mExchangeContainer.Find("ReleaseButton").gameObject.SetActive(true);
                    mExchangeContainer.Find("ExchangeButton").gameObject.SetActive(false);
                    // The release label is formatted with needHeart, which is 0 on this branch.
                    mExchangeContainer.Find("ReleaseButton/Label").GetComponent<UILabel>().text = string.Format(Message.NextChara, needHeart);
                }
                else
                {
                    mExchangeContainer.Find("ReleaseButton").gameObject.SetActive(false);
                    mExchangeContainer.Find("ExchangeButton").gameObject.SetActive(true);
                    mExchangeContainer.Find("ExchangeButton/Label").GetComponent<UILabel>().text = string.Format(Message.SkipNextChara, needHeart);
                }
                // The tutorial is offered only on the two confirm screens, case 3 and case 2.
                ShowTutorial();
                break;
            case 1:
                // The exchange container is left as it was, which is hidden on a first display
                // because of Awake.
                mMessageContainer.gameObject.SetActive(true);
                mMessageContainer.Find("MessageLabel").GetComponent<UILabel>().text = Message.NextCharaWaiting;
                break;
            case 2:
                mExchangeContainer.gameObject.SetActive(true);
                mMessageContainer.gameObject.SetActive(false);
                mExchangeContainer.Find("MessageLabel").GetComponent<UILabel>().text = Message.NextCharaCheckMessage;
                // Unlike case 3 there is no sign check here, so a remaining time of -1:15 displays
                // as 1 and 15.
                mExchangeContainer.Find("DetailLabel").GetComponent<UILabel>().text = string.Format(Message.ChoiceUseHaert, Mathf.Abs(diffTime.Hours), Mathf.Abs(diffTime.Minutes));
                mExchangeContainer.Find("ComfirmLabel").GetComponent<UILabel>().text = string.Format(Message.HeartReductionTime, heartTime);

                mExchangeContainer.Find("OwnLabel").GetComponent<UILabel>().text = string.Format(Message.NowHeart, mTotalHeart);
                mExchangeContainer.Find("CloseButton/Label").GetComponent<UILabel>().text = Message.Back;
                // The button stays visible with its cost label but cannot be tapped; ReleaseButton
                // visibility is not touched on this branch.
                mExchangeContainer.Find("ExchangeButton").GetComponent<UIButton>().isEnabled = false;
                mExchangeContainer.Find("ExchangeButton").GetComponent<UISprite>().color = Color.gray;

                mExchangeContainer.Find("ExchangeButton/Label").GetComponent<UILabel>().text = string.Format(Message.SkipNextChara, needHeart);
                ShowTutorial();
                break;
            default:
                mMessageContainer.gameObject.SetActive(true);
                mMessageContainer.Find("MessageLabel").GetComponent<UILabel>().text = Message.DailyFreeErrorMessage;
                break;
        }
    }


    private void SetResultDisplay()
    {

        mTotalHeart = UserDao.Heart;

        // The confirm screen is hidden before any outcome is shown, so exactly one outcome
        // container is visible afterwards.
        mExchangeContainer.gameObject.SetActive(false);

        switch (exchangeResultStatus)
        {
            case 3:
                mMessageContainer.gameObject.SetActive(false);
                succesMessageContainer.gameObject.SetActive(true);
                // The count shown is needHeart from the earlier check response.
                succesMessageContainer.Find("MessageLabel").GetComponent<UILabel>().text = string.Format(Message.ExchangeHeart,needHeart);

                break;
            case 1:
                mMessageContainer.gameObject.SetActive(true);
                succesMessageContainer.gameObject.SetActive(false);
                mMessageContainer.Find("MessageLabel").GetComponent<UILabel>().text = Message.NextCharaWaiting;
                break;
            case 2:
                mMessageContainer.gameObject.SetActive(true);
                succesMessageContainer.gameObject.SetActive(false);
                // Status 2 from the use request selects the heart shortage message.
                mMessageContainer.Find("MessageLabel").GetComponent<UILabel>().text = Message.HeartLack;
                break;
            default:
                mMessageContainer.gameObject.SetActive(true);
                succesMessageContainer.gameObject.SetActive(false);
                mMessageContainer.Find("MessageLabel").GetComponent<UILabel>().text = Message.DailyFreeErrorMessage;
                break;
        }
    }

    public void ShowTutorial()
    {
        // True means the heart exchange tutorial with index 0 should still be shown.
        bool displayFlag = UserDao.GetDtoTutorialDisplay(TutorialType.DailyFreePopupFirstHeartChange, 0);

        // Searched by name under this popup on each call; the child must exist or gameObject
        // access throws.
        GameObject tutorialPanel = transform.Find("TutorialPanel").gameObject;

        //バックボタンが効かない様にタップイベントを設定しない
        tutorialPanel.transform.Find("Background").GetComponent<UIButton>().tweenTarget = null;

        if (displayFlag)
        {
            // The panel and each of its parts are activated explicitly, so parts that were turned
            // off before appear again.
            tutorialPanel.SetActive(true);
            tutorialPanel.transform.Find("Background").gameObject.SetActive(true);
            tutorialPanel.transform.Find("TutorialMask1").gameObject.SetActive(true);
            tutorialPanel.transform.Find("MessageLabel1").gameObject.SetActive(true);
            tutorialPanel.transform.Find("MessageLabel1/Label").GetComponent<UILabel>().text = string.Format(Message.DailyFreeTutorialMessage5,checkHour);
        }
        else
        {
            // Hidden outright when the flag is false, so a panel left on from an earlier call does
            // not remain.
            tutorialPanel.SetActive(false);
        }
    }

    //フリーガチャポップアップ閉じるボタンタップ
    public void OnCloseButton()
    {
        //ハートポップアップ閉じる
        CommonPopupManager.ClosePopup();
        //フリーガチャポップアップ開く
        showDailyFreePopUpPanel();
    }

    //スキップボタン（即時開始できます）タップ
    public void OnEffectButton()
    {
        //リロールのアニメーション無くす
        SessionData.Set(SessionDataKey.DAILY_FREE_EFFECT_START_FLAG, true);
        //ポップアップ閉じる
        OnCloseButton();
    }

    //ハート交換ボタンタップ
    public void OnExchangeButton()
    {
        // Each tap starts a new request and result display.
        StartCoroutine(ShowExchangeTask());
    }

    IEnumerator ShowExchangeTask()
    {
        // Waiting ensures SetResultDisplay reads the status produced by this request.
        yield return StartCoroutine(UseExchangeHeartInfo());

        SetResultDisplay();
    }

    public void OntapTutorialBackground()
    {
        // The overlay is hidden at once, and the DAO coroutine then records the tutorial with true
        // so that later checks skip it.
        transform.Find("TutorialPanel").gameObject.SetActive(false);
        StartCoroutine(TutorialUpdateDao.Using(TutorialType.DailyFreePopupFirstHeartChange, true, 0));
    }

    private void SetTweenVisible(GameObject gameObject)
    {
        TweenAlpha tweenAlpha = gameObject.AddComponent<TweenAlpha>();
        tweenAlpha.style = UITweener.Style.Once;
        tweenAlpha.from = 0f;
        tweenAlpha.to = 1f;
        tweenAlpha.duration = 0.3f;
        tweenAlpha.ResetToBeginning();
        tweenAlpha.PlayForward();
    }

    //フリーガチャポップアップ開く
    private void showDailyFreePopUpPanel()
    {
        // The prefab is loaded from Resources on every close and shown through CommonPopupManager.
        GameObject prefab = Resources.Load<GameObject>("Prefabs/Popup/DailyFreePopup");
        GameObject popup = CommonPopupManager.ShowPopup(prefab);
        DailyFreePopup comp = popup.GetComponent<DailyFreePopup>();
        // The stored id is passed on so the reopened popup shows the same daily free entry.
        comp.ShowDailyFreePopup(mdailyFreeId);
    }
    
    public enum DISPLAY_MODE {
        ERROR,          //通信エラー
        OUTSERVICE,     //利用期間終わり
        NOHEART,        //ハートだけ不足
        SUCCES,
    }
}
