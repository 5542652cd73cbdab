/*
 * Shows two notification toggles in a settings popup: a score notice whose on/off state is kept
 * only in VCPermanentData as "1" or "0", and an end-time push notice whose state is sent to the
 * server through push_regist_api.php. SetLayout must run after Awake has cached the notice
 * transforms. It reads both states and activates exactly one button of each On/Off pair. The tap
 * handlers flip a pair and then store or send the new value, and registPushFlag keeps the last
 * end-time value for GetRegistParamDic.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class MyRoomNoticePopup : MonoBehaviour {

    private Transform scoreClearNotice;                 // 点数の低下通知.
    private Transform endofBreakNotice;                 // 終了通知.

    private Transform scoreClearNoticeButton;           // 点数の低下通知用のボタングループ.
    private Transform endofBreakNoticeButton;           // 終了通知用のボタングループ.

    /// <summary>
    /// These are stored and sent as the strings "1" and "0". For the end-time push they are the
    /// ignore_push_flag value, so FLAG_ON means pushes of that type are ignored.
    /// </summary>
    private const int FLAG_ON = 1;
    private const int FLAG_OFF = 0;
    /// <summary>
    /// Push type sent as push_type in the request and reported under "type" by GetRegistParamDic.
    /// </summary>
    private const int PUSH_TYPE_PLAN_ENDTIME = 6;
    private const string SCORE_CLEAR_NOTICE_FLAG_KEY = "SCORE_CLEAR_NOTICE_FLAG";
    public bool isTap = false;                          //タップ禁止フラグ

    /// <summary>
    /// Last end-time ignore flag chosen by a tap. It starts at FLAG_OFF and is what
    /// GetRegistParamDic reports.
    /// </summary>
    private int registPushFlag = FLAG_OFF;

    private void Awake() {
        scoreClearNotice = transform.Find("ScoreClearNotice");
        endofBreakNotice = transform.Find("EndofBreakNotice");

        // Both lookups depend on the children found just above, so these must stay after those two
        // Find calls.
        scoreClearNoticeButton = scoreClearNotice.Find("ButtonGroup");
        endofBreakNoticeButton = endofBreakNotice.Find("ButtonGroup");

        //集中力の文字
        transform.Find("ContentsHeader/Label").gameObject.GetComponent<UILabel>().text = Message.MyRoomNoticeLabel;
        //点数の文字
        scoreClearNotice.Find("LabelTitle/Label").GetComponent<UILabel>().text = Message.MyRoomNoticeScoreClear;
        //点数の説明
        scoreClearNotice.Find("Explanation").GetComponent<UILabel>().text = Message.MyRoomNoticeScoreClearExplanation;
        //終了の文字
        endofBreakNotice.Find("LabelTitle/Label").GetComponent<UILabel>().text = Message.MyRoomNoticeEndBreak;
        //終了の説明
        endofBreakNotice.Find("Explanation").GetComponent<UILabel>().text = Message.MyRoomNoticeEndBreakExplanation;
    }

    // 表示状態を設定する.
    public void SetLayout(bool buttonNonActionFlag = false) {
        // When the key is missing or empty, FLAG_ON is seeded so the score notice starts switched
        // on.
        if (!VCPermanentData.HasKeyAndNullOrEmptyCheck(SCORE_CLEAR_NOTICE_FLAG_KEY)) {
            VCPermanentData.SetData(SCORE_CLEAR_NOTICE_FLAG_KEY, FLAG_ON.ToString());
        }
        string scoreNoticeFlag = VCPermanentData.GetData(SCORE_CLEAR_NOTICE_FLAG_KEY);

        // スコア低下通知.
        bool scoreNotice = scoreNoticeFlag == FLAG_ON.ToString();
        // Exactly one of the pair is active, and any stored value other than "1" shows the Off
        // button.
        scoreClearNoticeButton.Find("ButtonOn").gameObject.SetActive(scoreNotice);
        scoreClearNoticeButton.Find("ButtonOff").gameObject.SetActive(!scoreNotice);

        // プッシュ通知.
        bool fixdNotice = UserDao.pushFlag(PUSH_TYPE_PLAN_ENDTIME);

        // 締切通知ONなのに、デバイスの通知設定がOFFだった場合は、締切通知のフラグをOFFにしておく
        if (fixdNotice && !DeviceInfo.PushNotificationSettings) {
            // 送信する
            StartCoroutine(StartSetPushNoticeData(PUSH_TYPE_PLAN_ENDTIME, FLAG_ON));

            // ローカルで表示切替
            fixdNotice = false;
        }

        // The On button shows only when the server flag is on and the device allows notifications.
        // In the mismatch case above, the server is told to ignore this push type without waiting
        // for the reply.
        endofBreakNoticeButton.Find("ButtonOn").gameObject.SetActive(fixdNotice);
        endofBreakNoticeButton.Find("ButtonOff").gameObject.SetActive(!fixdNotice);

        // 締切通知プッシュ通知設定が初回フラグの場合は「通知しないボタンを表示しない」
        endofBreakNotice.Find("ButtonNo").gameObject.SetActive(buttonNonActionFlag);
    }

    // 点数の低下通知ボタン.
    public void OnTapScoreClearNoticeChangeButton() {
        // ボタンオブジェクトを取得.
        GameObject buttonOn = scoreClearNoticeButton.Find("ButtonOn").gameObject;
        GameObject buttonOff = scoreClearNoticeButton.Find("ButtonOff").gameObject;

        // ボタンオンオフ.
        bool nowDisplayStatus = buttonOn.activeSelf;
        // Example: with On visible this stores "0" and shows Off; with Off visible it stores "1"
        // and shows On. Nothing is sent to the server.
        int flag = FLAG_ON;
        if (nowDisplayStatus) {
            flag = FLAG_OFF;
        }

        VCPermanentData.SetData(SCORE_CLEAR_NOTICE_FLAG_KEY, flag.ToString());

        // 表示.
        buttonOn.SetActive(!nowDisplayStatus);
        buttonOff.SetActive(nowDisplayStatus);
    }

    // 終了通知ボタン.
    public void OnTapEndofBreakNoticeChangeButton() {
        // ボタンオブジェクトを取得.
        GameObject buttonOn = endofBreakNoticeButton.Find("ButtonOn").gameObject;
        GameObject buttonOff = endofBreakNoticeButton.Find("ButtonOff").gameObject;

        // ボタンオンオフ.
        bool nowDisplayStatus = buttonOn.activeSelf;
        // The sent value is the ignore flag, the reverse of the new display state. With On visible
        // the flag is 1, which turns the notice off; with Off visible it is 0, which turns it on.
        int flag = FLAG_OFF;
        if (nowDisplayStatus) {
            flag = FLAG_ON;
        }
        // This gives the same value as flag. It is set before the early return so that
        // GetRegistParamDic reflects the attempted choice even when the guide popup interrupts.
        registPushFlag = nowDisplayStatus ? FLAG_ON : FLAG_OFF;

        // Turning the notice on while device notifications are disabled only opens the
        // notification guide. The buttons stay as they were and no request is sent.
        if (flag == FLAG_OFF && !DeviceInfo.PushNotificationSettings) {
            GameObject ob = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/NotificationSettingPopup"), null);
            NotificationSettingPopup popup = ob.GetComponent<NotificationSettingPopup>();
            popup.ShowNotificationGuidePopup(true);
            return;
        }

        // 送信する
        StartCoroutine(StartSetPushNoticeData(PUSH_TYPE_PLAN_ENDTIME, flag));
        // Assigned right after the coroutine starts, before the server replies.
        registPushFlag = flag;

        // ローカルで表示切替
        buttonOn.SetActive(!nowDisplayStatus);
        buttonOff.SetActive(nowDisplayStatus);
    }

    /// <summary>
    /// Kept across calls. A call without a callback leaves the previous one stored, and it is
    /// invoked from each later response handler.
    /// </summary>
    System.Action _callbackSetData;
    /// <summary>
    /// Returns a coroutine, so callers must run it with StartCoroutine, as SetLayout and the tap
    /// handler do.
    /// </summary>
    public IEnumerator StartSetPushNoticeData(int type, int pushFlag, System.Action callback = null) {
        if (callback != null) {
            _callbackSetData = callback;
        }
        yield return StartCoroutine(SetPushNoticeData(type, pushFlag));
    }

    // プッシュ通知設定を行う.
    private IEnumerator SetPushNoticeData(int type, int pushFlag) {
        // パラメータを作成.
        Dictionary<string, object> dic = new Dictionary<string, object> {
            { "push_type", type.ToString() },
            { "title_id", 0.ToString() },
            { "ignore_push_flag", pushFlag.ToString() }
        };

        // WebRequestを送信.
        string responseData = "";
        // The request sends push_type, a fixed title_id of "0" and the ignore flag, all as
        // strings. The handler runs the stored callback when a response arrives.
        IEnumerator process = CommonWebRequest.Api("/api/push_regist_api.php", dic, (string response) => {
            responseData = response;
            if (_callbackSetData != null) {
                _callbackSetData();
            }
        });
        // Steps the request enumerator by hand, once per frame. Whatever it yields is replaced by
        // a one-frame wait.
        while (process.MoveNext()) {
            yield return null;
        }
    }

    /// <summary>
    /// Reports the push settings as ints under type, flag and titleId. Flag is registPushFlag, so
    /// it reflects the most recent tap.
    /// </summary>
    public System.Collections.IDictionary GetRegistParamDic() {
        Dictionary<string, int> dic = new Dictionary<string, int>() {
            { "type", PUSH_TYPE_PLAN_ENDTIME },
            { "flag",  registPushFlag },
            { "titleId", 0 },
        };
        return dic;
    }

    // ヘルプボタンを押した.
    public void OnHelpButton() {
        // The prefab is loaded from Resources on each tap, and the shown object must carry a
        // WebViewPopup component.
        GameObject ob = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"), null);
        WebViewPopup popup = ob.GetComponent<WebViewPopup>();
        // This relative path is passed to SetUrl as it stands.
        string url = "/webview/help_info.php?tf=91cnlxX25vcGljZV90cXRvdnlhbA";
        popup.SetUrl(url);
    }

    // 閉じるボタンを押した.
    public void OnCloseButton() {
        CommonPopupManager.ClosePopup();
    }
}
