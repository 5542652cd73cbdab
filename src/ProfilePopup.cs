/*
 * Shows and edits the user's profile: a nickname, two name fields and a birthday, which are then
 * posted to the server. Start fills the fixed captions from Message, caches the labels and inputs,
 * loads stored values from UserDao, and sets per-field length limits and keyboards.
 * OnPressOkButton validates the fields in a fixed order and stops at the first failure with a
 * popup. Otherwise it writes the values back to UserDao and starts the Using coroutine to post
 * them. isRoll blocks repeat presses from the start of validation until an error popup closes, the
 * post fails, or the completion popup closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using System.Text.RegularExpressions;

public class ProfilePopup : MonoBehaviour
{

    /**
 * タイトル部(title) :
 * 代表名前(nickNameTitle / firstNameTitle / lastName)
 * 誕生日(birthdayTitle) :
 * 誕生日年(birthdayYear) :
 * 誕生日月(birthdayMonth) :
 * 誕生日日(birthdayDay) :
 **/
    private UILabel nickNameTitle;
    private UILabel firstNameTitle;
    private UILabel lastNameTitle;
    private UILabel birthdayTitle;
    private UILabel nickName;
    private UILabel firstName;
    private UILabel lastName;
    private UILabel birthdayYear;
    private UILabel birthdayMonth;
    private UILabel birthdayDay;
    private UIButton buttonOk;
    private UIInput nickNameInput;
    private UIInput firstNameInput;
    private UIInput lastNameInput;
    private UIInput birthdayYearInput;
    private UIInput birthdayMonthInput;
    private UIInput birthdayDayInput;
    private GameObject birthday;
    /// <summary>
    /// This character class matches any one of: backslash, ASCII space, the full-width space
    /// U+3000, and the listed punctuation. A single occurrence anywhere fails checkName; for
    /// example, "Ann-Li" is rejected for its hyphen.
    /// </summary>
    private const string PATTERN_SPECIAL = "[\\\\ \\\u3000\\^\\.\\$\\*\\?\\|\\(\\)\\[\\]\\{\\}\\+\\-,:;_\\&\\#\\'\\\"]"; //日本語入力（全角のスペース含む）禁止文字、半角英数記号受かり
    private const string LABEL_NICK_NAME = "NickNameInput/LabelNickName";
    private const string LABEL_FIRST_NAME = "FirstNameInput/LabelFirstName";
    private const string LABEL_LAST_NAME = "LastNameInput/LabelLastName";
    private const string LABEL_BIRTHDAY = "BirthdayInput";
    private const string LABEL_BIRTHDAY_YEAR = "YearInput/LabelYear";
    private const string LABEL_BIRTHDAY_MONTH = "MonthInput/LabelMonth";
    private const string LABEL_BIRTHDAY_DAY = "DayInput/LabelDay";
    private const string BUTTON_OK = "buttonOk";
    private const string RETURN_METHOD = "NativeCallBack";

    //	名前の桁数制限
    private uint MAX_CHAR_CAPITAL;
    private const int MIN_BIRTHDAY_YEAR = 1900;
    /// <summary>
    /// True while a registration is in progress; OnPressOkButton returns at once while it is set.
    /// </summary>
    private bool isRoll = false;
    private int timeRoll = 0;
    private bool isNameRegistSuccess = true;
    /// <summary>
    /// First holds the "year/month/day" text for checkBirthDay, then is overwritten with the
    /// eight-digit yyyyMMdd form before posting.
    /// </summary>
    private string joinBirthDay = "";

    /// <summary>
    /// Filled only as the out value of DateTime.TryParse in checkBirthDay.
    /// </summary>
    private DateTime mBirthDayDate;

    private void Start()
    {

        // ラベルを変数に格納
        this.transform.Find("Label").GetComponent<UILabel>().text = Message.ProfileLabel;
        this.transform.Find("AttentionLabel").GetComponent<UILabel>().text = Message.AttentionMessage;
        this.transform.Find("NickNameInput/TitleNickName").GetComponent<UILabel>().text = Message.NickName;
        this.transform.Find("FirstNameInput/TitleFirstName").GetComponent<UILabel>().text = Message.FirstName;
        this.transform.Find("LastNameInput/TitleLastName").GetComponent<UILabel>().text = Message.LastName;
        this.transform.Find("BirthdayInput/TitleBirthday").GetComponent<UILabel>().text = Message.BirthDay;
        this.transform.Find("BirthdayInput/YearInput/Label").GetComponent<UILabel>().text = Message.BirthDayYear;
        this.transform.Find("BirthdayInput/MonthInput/Label").GetComponent<UILabel>().text = Message.BirthDayMonth;
        this.transform.Find("BirthdayInput/DayInput/Label").GetComponent<UILabel>().text = Message.BirthDayDay;
        this.transform.Find("buttonOk/LabelOk").GetComponent<UILabel>().text = Message.Registration;

        this.nickName = transform.Find(LABEL_NICK_NAME).GetComponent<UILabel>();
        this.firstName = transform.Find(LABEL_FIRST_NAME).GetComponent<UILabel>();
        this.lastName = transform.Find(LABEL_LAST_NAME).GetComponent<UILabel>();
        this.birthday = transform.Find(LABEL_BIRTHDAY).gameObject;
        this.birthdayYear = birthday.transform.Find(LABEL_BIRTHDAY_YEAR).GetComponent<UILabel>();
        this.birthdayMonth = birthday.transform.Find(LABEL_BIRTHDAY_MONTH).GetComponent<UILabel>();
        this.birthdayDay = birthday.transform.Find(LABEL_BIRTHDAY_DAY).GetComponent<UILabel>();
        // GameObject.Find searches the whole scene by name rather than this popup's children. It
        // returns an active object named buttonOk from anywhere in the scene.
        this.buttonOk = GameObject.Find(BUTTON_OK).GetComponent<UIButton>();
        this.nickNameInput = transform.Find(LABEL_NICK_NAME).GetComponent<UIInput>();
        this.firstNameInput = transform.Find(LABEL_FIRST_NAME).GetComponent<UIInput>();
        this.lastNameInput = transform.Find(LABEL_LAST_NAME).GetComponent<UIInput>();
        this.birthdayYearInput = birthday.transform.Find(LABEL_BIRTHDAY_YEAR).GetComponent<UIInput>();
        this.birthdayMonthInput = birthday.transform.Find(LABEL_BIRTHDAY_MONTH).GetComponent<UIInput>();
        this.birthdayDayInput = birthday.transform.Find(LABEL_BIRTHDAY_DAY).GetComponent<UIInput>();

        //	表示のセット
        this.nickNameInput.value = UserDao.NickName;
        this.firstNameInput.value = UserDao.LastName;
        this.lastNameInput.value = UserDao.FirstName;

        // The stored birthday is an int in yyyyMMdd form, and only an eight-digit value is split.
        // For example, 19900102 shows year "1990", month "01" and day "02". Zero, or any other
        // length, leaves the labels as they are.
        if (UserDao.BirthDay != 0 & UserDao.BirthDay.ToString().Length == 8)
        {
            string year = UserDao.BirthDay.ToString().Substring(0, 4);
            string month = UserDao.BirthDay.ToString().Substring(4, 2);
            string day = UserDao.BirthDay.ToString().Substring(6, 2);
            this.birthdayYear.text = year;
            this.birthdayMonth.text = month;
            this.birthdayDay.text = day;
        }

        // The nickname input allows 6 characters, matching the limit checkName applies on OK; the
        // two name inputs allow 5.
        this.nickNameInput.characterLimit = 6;
        this.firstNameInput.characterLimit = 5;
        this.lastNameInput.characterLimit = 5;
        this.birthdayYearInput.characterLimit = 4;
        this.birthdayMonthInput.characterLimit = 2;
        this.birthdayDayInput.characterLimit = 2;

        this.nickNameInput.keyboardType = UIInput.KeyboardType.Default;
        this.firstNameInput.keyboardType = UIInput.KeyboardType.Default;
        this.lastNameInput.keyboardType = UIInput.KeyboardType.Default;
        // NumberPad only changes the on-screen keyboard; checkBirthDay still validates whatever
        // text ends up in the labels.
        this.birthdayYearInput.keyboardType = UIInput.KeyboardType.NumberPad;
        this.birthdayMonthInput.keyboardType = UIInput.KeyboardType.NumberPad;
        this.birthdayDayInput.keyboardType = UIInput.KeyboardType.NumberPad;

    }

    private void Update()
    {
        this.rollControl();
    }

    private void rollControl()
    {
        if (this.isRoll)
        {
            return;
        }
    }

    /*
	 * ボタン押下
	 */
    public void OnPressOkButton()
    {
        // Built from the label texts before the isRoll check, e.g. "1990/1/2".
        joinBirthDay = birthdayYear.text + "/" + birthdayMonth.text + "/" + birthdayDay.text;

        if (this.isRoll)
        {
            return;
        }
        // Set before validation so taps during an error popup are ignored. Each failure branch
        // clears it only in that popup's close callback.
        this.isRoll = true;
        this.isNameRegistSuccess = true;
        // 名前のための文字数（最高 = [MAX_CHAR_CAPITAL]文字、最低 = 1文字）
        this.MAX_CHAR_CAPITAL = 6;

        // Checks run in this order: the nickname label, the lastName label, the firstName label,
        // then the birthday. Only the first failing field's message is shown.
        if (!this.checkName(this.nickName.text))
        {
            CommonPopupManager.ShowSmallPopupMessage(Message.NickNameInputError, () =>
            {
                this.isRoll = false;
            });
            return;
        }
        if (!this.checkName(this.lastName.text))
        {
            CommonPopupManager.ShowSmallPopupMessage(Message.NameInputError, () =>
            {
                this.isRoll = false;
            });
            return;
        }
        if (!this.checkName(this.firstName.text))
        {
            CommonPopupManager.ShowSmallPopupMessage(Message.FirstNameInputError, () =>
            {
                this.isRoll = false;
            });
            return;
        }
        if (!this.checkBirthDay(this.joinBirthDay))
        {
            CommonPopupManager.ShowSmallPopupMessage(Message.BirthDayInputError, () =>
            {
                this.isRoll = false;
            });
            return;
        }
        // Stays disabled until the completion popup closes or the post fails.
        this.buttonOk.isEnabled = false;

        //	ユーザーデータの持ち回し用のプロパティへテキストをセット
        UserDao.nickName = this.nickName.text;
        UserDao.lastName = this.firstName.text;
        UserDao.firstName = this.lastName.text;
        // Each part is zero-padded and joined, so Start can split the result back into 4+2+2
        // digits. For example, "1990", "1" and "2" become "19900102" and the int 19900102. This
        // relies on the three labels holding integer text.
        this.joinBirthDay = String.Format("{0:D4}", int.Parse(this.birthdayYear.text)) + String.Format("{0:D2}", int.Parse(birthdayMonth.text)) + String.Format("{0:D2}", int.Parse(birthdayDay.text));
        UserDao.birthDay = int.Parse(this.joinBirthDay);

        //POST送信データを作成
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("nickname", UserDao.NickName);
        sendDic.Add("first_name", UserDao.FirstName);
        sendDic.Add("last_name", UserDao.LastName);
        sendDic.Add("birthday", UserDao.BirthDay);

        //データの通信
        StartCoroutine(Using(sendDic));
    }

    /*
     * 全角名前のチェック用
     */
    public bool checkName(string name)
    {
        // Length counts UTF-16 code units. An empty name fails, and with MAX_CHAR_CAPITAL at 6 a
        // seven-character name fails.
        if ((name.Length) == 0 || name.Length > MAX_CHAR_CAPITAL)
        {
            Debug.Log("文字の長さが不正です : " + name);
            return false;
        }

        // Regex.IsMatch searches the whole string, so one forbidden character anywhere fails the
        // name.
        if (Regex.IsMatch(name, PATTERN_SPECIAL))
        {
            Debug.Log("不正です : " + name);
            return false;
        }

        return true;
    }
    
    public bool checkNameWidth(string name)
    {
        // Compares the character count with the UTF-8 byte count. They are equal only when every
        // character is ASCII, so "abc" passes and any kana or full-width letter fails.
        if (name.Length != Encoding.GetEncoding("utf-8").GetByteCount(name))
        {
            Debug.Log("不適正な名前「全角の名前」です(翻訳版) : " + name);
            return false;
        }
        Debug.Log("適正な名前です「半角かどうかチェック」(翻訳版)　: " + name);
        return true;
    }

    /*
     * 誕生日チェック用
     */
    bool checkBirthDay(string text)
    {
        // The text is split here because the year check below reads the first part.
        string[] yymmdd = text.Split('/');
        // DateTime.TryParse uses the current culture. An impossible date such as "2001/2/30", or a
        // blank field, fails here.
        if (DateTime.TryParse(text, out this.mBirthDayDate) == true)
        {
            // Rejects years that parse as dates but fall before 1900, e.g. "1899/12/31".
            if (int.Parse(yymmdd[0]) >= MIN_BIRTHDAY_YEAR)
            {
                Debug.Log("日付に変換できます : " + text);
                return true;
            }
            Debug.Log("ありえない年です : " + yymmdd[0]);
        }
        else{
            Debug.Log("日付に変換できません : " + text);
        }
        return false;
    }

    /*
	 * 名前のデータ通信機能
	 */
    public IEnumerator Using(Dictionary<string, object> sendDic)
    {
        string responseData = "";

        //	POSTデータを送信
        IEnumerator process = CommonWebRequest.Api("/api/post_profile_api.php", sendDic, (string response) =>
        {
            // The callback only stores the response text, so an empty string afterwards means the
            // post returned nothing.
            responseData = response;

        }, true);

        //	実行が終了するまで待機
        while (process.MoveNext())
        {
            // The request enumerator is stepped by hand, one MoveNext per frame; anything it
            // yields is discarded rather than waited on by Unity.
            yield return null;
        }

        // A failed post (empty response) shows no completion and lets OK be tapped again.
        if (string.IsNullOrEmpty(responseData))
        {
            this.isRoll = false;
            this.buttonOk.isEnabled = true;
            yield break;
        }
        // Re-enabling waits until the player closes this popup, so OK stays disabled while it is
        // shown.
        CommonPopupManager.ShowSmallPopupMessage(Message.NamePostComp, () =>
        {
            this.isRoll = false;
            this.buttonOk.isEnabled = true;
        });
    }

    /*
	 * 閉じるボタン処理
	 */
    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }
}
