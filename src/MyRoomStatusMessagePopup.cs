/*
 * Fills the labels of a trial-status notice according to the active scene. In MyRoomScene the text
 * comes from MyRoomDao's entrance popup status, trial name and end date, and any non-zero status
 * is then saved on the device under a key that includes the trial id. In HomeScene it always shows
 * the in-trial text from HomeDao and saves the trial id. Start runs SetLayout once, after Awake
 * has found the Panel child. The subscription button opens the shop on its subscribe tab.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using SolteDor;


/// <summary>
/// マイルームの通知
/// </summary>
public class MyRoomStatusMessagePopup : MonoBehaviour {
    /// <summary>
    /// These are the status values of MyRoomDao.EntrancePopupStatus. Value 2 is compared as a
    /// literal in SetLayout and selects the reset text.
    /// </summary>
    private const int ENTRANCE_POPUP_FLAG_OFF = 0;
    private const int ENTRANCE_POPUP_FLAG_TRIAL = 1;
    private const int ENTRANCE_POPUP_FLAG_END = 3;
    private const int ENTRANCE_POPUP_FLAG_FIRST = 4;

    private Transform panel;

    private void Awake() {
        panel = transform.Find("Panel");
    }

    private void Start() {
        SetLayout();
    }

    public void SetLayout() {
        UILabel titleLabel = panel.Find("TitleLabel").GetComponent<UILabel>();
        UILabel dateLabel = panel.Find("DateLabel").GetComponent<UILabel>();
        UILabel label = panel.Find("Label").GetComponent<UILabel>();
        // Set in every scene, before the scene checks, so it also applies where neither scene
        // matches.
        panel.Find("ShopButton/Label").GetComponent<UILabel>().text = Message.MyRoomTopSubscriptionButton;
        panel.Find("ShopButton/Label").GetComponent<UILabel>().fontSize = 16;
        // Both stay 0 when no date is given, so the formatted dates then show month 0 and day 0.
        int trialEndMonth = 0;                        // 無料体験が終了する月
        int trialEndDay = 0;                          // 無料体験が終了する日
        if (SceneManager.GetActiveScene().name == SceneName.MyRoomScene.ToString()) {
            int flag = MyRoomDao.EntrancePopupStatus;   // ポップアップのステータス
            if(MyRoomDao.EntrancePopupDate != "") {
                // Parsed with the invariant culture so the device locale does not change how the
                // date string is read. An unparsable string throws FormatException, and the labels
                // below are then not set.
                DateTime temp = DateTime.Parse(MyRoomDao.EntrancePopupDate, System.Globalization.CultureInfo.InvariantCulture);
                trialEndMonth = temp.Month;
                trialEndDay = temp.Day;
            }
            if (flag == ENTRANCE_POPUP_FLAG_FIRST) {   // 初回
                Debug.LogError("MYROOM_POPUP_TRIAL_FIRST");
                if (MyRoomDao.EntrancePopupTrialName != "") {
                    titleLabel.text = string.Format(Message.MyRoomStatusMessageTrialCpNameLabel, MyRoomDao.EntrancePopupTrialName);
                } else {
                    titleLabel.text = Message.MyRoomStatusMessageTrialTitleLabel;
                }
                // The first-time text uses smaller fonts and left alignment, unlike the centred
                // in-trial case.
                dateLabel.fontSize = 19;
                dateLabel.text = string.Format(Message.MyRoomStatusMessageTrialFirstDateLabel, trialEndMonth, trialEndDay);
                label.fontSize = 14;
                label.alignment = NGUIText.Alignment.Left;
                label.text = Message.MyRoomStatusMessageTrialFirstLabel;
            } else if(flag == ENTRANCE_POPUP_FLAG_TRIAL) {          // 無料体験中
                // With a trial name, the title and date use the name-specific formats; otherwise
                // the generic trial ones are used.
                if (MyRoomDao.EntrancePopupTrialName != "") {
                    titleLabel.text = string.Format(Message.MyRoomStatusMessageTrialCpNameLabel, MyRoomDao.EntrancePopupTrialName);
                    dateLabel.text = string.Format(Message.MyRoomStatusMessageTrialCpDateLabel, trialEndMonth, trialEndDay);
                } else {
                    titleLabel.text = Message.MyRoomStatusMessageTrialTitleLabel;
                    dateLabel.text = string.Format(Message.MyRoomStatusMessageTrialDateLabel, trialEndMonth, trialEndDay);
                }
                dateLabel.fontSize = 22;
                label.fontSize = 18;
                label.alignment = NGUIText.Alignment.Center;
                label.text = Message.MyRoomStatusMessageTrialLabel;
            } else if (flag == 2) { // reset
                titleLabel.text = Message.MyRoomStatusMessageResetTitleLabel;
                dateLabel.fontSize = 22;
                // The reset text uses the parsed month and day only in its date label.
                dateLabel.text = string.Format(Message.MyRoomStatusMessageResetDateLabel, trialEndMonth, trialEndDay);
                label.fontSize = 18;
                label.alignment = NGUIText.Alignment.Center;
                label.text = Message.MyRoomStatusMessageResetLabel;
            } else if (flag == ENTRANCE_POPUP_FLAG_END) {   // 無料体験終了時(ReEnrollment)
                titleLabel.text = Message.MyRoomStatusMessageReEnrollmentTitleLabel;
                // The re-enrollment case shows no date numbers.
                dateLabel.text = Message.MyRoomStatusMessageReEnrollmentDateLabel;
                label.fontSize = 16;
                label.alignment = NGUIText.Alignment.Center;
                label.text = Message.MyRoomStatusMessageReEnrollmentLabel;
                // Moves the OK button to world x 0 and z 0 while keeping its world y, and the shop
                // button is hidden so only OK remains.
                var okButton = panel.transform.Find("OkButton");
                float height = okButton.position.y;
                okButton.position = new Vector3(0f, height, 0f);
                panel.transform.Find("ShopButton").gameObject.SetActive(false);
            }
            // Any status other than 0 is stored, including values not matched above. Status 0
            // stores nothing and leaves every label except the shop button label as the prefab has
            // it.
            if (flag != ENTRANCE_POPUP_FLAG_OFF) { // ポップを表示する度に、表示したステータスを端末に保存
                // Example: trial id 12 with status 1 stores "1" under
                // MYROOM_ENTRANCE_POPUP_FLAG_12.
                var key = string.Format("MYROOM_ENTRANCE_POPUP_FLAG_{0}", MyRoomDao.MyRoomTrialId);   // 無料体験のidがキーに紐づく形に
                VCPermanentData.SetData(key, flag.ToString());
                return;
            }
        } else if (SceneManager.GetActiveScene().name == SceneName.HomeScene.ToString()) { // マイルームのお知らせはhomeシーンでも表示
            if (HomeDao.TrialEndDate != "") {
                // An empty date skips parsing, and the date then shows zeros as in the MyRoom
                // branch.
                DateTime? temp = DateTime.Parse(HomeDao.TrialEndDate, System.Globalization.CultureInfo.InvariantCulture);
                trialEndMonth = temp.Value.Month;
                trialEndDay = temp.Value.Day;
            }
            if (HomeDao.TrialName != "") {
                titleLabel.text = string.Format(Message.MyRoomStatusMessageTrialCpNameLabel, HomeDao.TrialName);
                dateLabel.text = string.Format(Message.MyRoomStatusMessageTrialCpDateLabel, trialEndMonth, trialEndDay);
            } else {
                titleLabel.text = Message.MyRoomStatusMessageTrialTitleLabel;
                dateLabel.text = string.Format(Message.MyRoomStatusMessageTrialDateLabel, trialEndMonth, trialEndDay);
            }
            dateLabel.fontSize = 22;
            label.fontSize = 18;
            label.alignment = NGUIText.Alignment.Center;
            label.text = Message.MyRoomStatusMessageTrialLabel;
            // Stores the trial id as a string, so id 7 stores "7". It is saved on every call made
            // in HomeScene.
            VCPermanentData.SetData("MYROOM_TRIAL_END_HOME_POPUP_FLAG", HomeDao.TrialId.ToString());   // 自宅画面右上を何回も表示させない
        }        
    }

    // サブスクへボタン
    public void OnTapSubscription() {
        // Set before the shop is shown so that it opens on the subscribe tab.
        SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.SUBSCRIBE);
        GameObject ob = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopPopup"), () => {
            // Runs when the shop popup invokes its callback. This popup closes only if the user
            // has become a subscription member; otherwise it stays open.
            if (UserDao.IsSubscriptionMember()) {
                OnCloseButton();
            }
        });
    }

    // 閉じた
    public void OnCloseButton() {
        CommonPopupManager.ClosePopup();
    }
}
