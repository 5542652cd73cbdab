/*
 * Runs a two-panel profile editor. profilePopup edits nickname, self-introduction, two name
 * fields, birthday and a private flag, and selectImagePopup lets the user browse acquired and
 * unacquired profile icons. Awake caches the UI references, and ShowPopup seeds the introduction,
 * private flag and image id before filling the panel through SetInfo. OnPressOkButton checks the
 * label texts and writes the names and birthday to UserDao; once a confirmation popup answers
 * true, it passes the introduction, flag and image id to the caller's callback. The icon panel
 * loads its lists through ProfileImageDao and rebuilds a cloned grid for the current tab
 * (selectTab 1 or 2), optionally filtered by title ids. OnTapSetImage applies the picked id to the
 * profile image, while OnCloseIconList restores the id already shown.
 */
#region using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using SolteDor;

#endregion

/// <summary>
/// Both panels are children assigned in the inspector. The component keeps its own state between
/// ShowPopup calls, so selectTitleList and selectUnacquiredName carry over from one opening of the
/// icon selector to the next.
/// </summary>
public class ProfileEditPopup : MonoBehaviour
{
    #region Serialize

    /// <summary>
    /// Root of the editing panel. Awake resolves every profile path under it, so it must be
    /// assigned before the component awakes.
    /// </summary>
    [SerializeField]
    // ReSharper disable once InconsistentNaming
    public Transform profilePopup;

    #endregion

    #region Private

    private UILabel nickNameTitle;
    private UILabel firstNameTitle;
    private UILabel lastNameTitle;
    private UILabel birthdayTitle;
    /// <summary>
    /// Same object as nickNameInput; OnPressOkButton validates and saves this label's text, not the
    /// input value.
    /// </summary>
    private UILabel nickName;
    /// <summary>
    /// Label of FirstNameInput, which SetInfo fills with UserDao.LastName.
    /// </summary>
    private UILabel firstName;
    private UILabel lastName;
    private UILabel birthdayYear;
    private UILabel birthdayMonth;
    private UILabel birthdayDay;
    /// <summary>
    /// Read-only birthday parts, shown instead of the inputs when birthday editing is locked.
    /// </summary>
    private UILabel birthdayInfoYear;
    private UILabel birthdayInfoMonth;
    private UILabel birthdayInfoDay;
    /// <summary>
    /// Disabled once validation passes and re-enabled only by the confirmation popup's close
    /// callback.
    /// </summary>
    private UIButton buttonOk;
    private UIInput nickNameInput;
    private UIInput introductionInuput;
    private UIInput firstNameInput;
    private UIInput lastNameInput;
    private UIInput birthdayYearInput;
    private UIInput birthdayMonthInput;
    private UIInput birthdayDayInput;
    private GameObject noNickNameLabel;
    private GameObject noIntroductionLabel;
    private GameObject birthday;
    private GameObject birthdayInfo;
    /// <summary>
    /// Shown whenever the current image id has no entry in imageFileDic.
    /// </summary>
    private GameObject defaltProfileImage;
    private UITexture profileImageTexture;
    private UISprite checkBox;
    // 獲得済みのプロフィール画像リスト
    private IList<AcquiedListDto> acquiredList = new List<AcquiedListDto>();
    // 未獲得のプロフィール画像リスト
    private IList<UnAcquiedListDto> unacquiredList = new List<UnAcquiedListDto>();
    // アイコン売場獲得済みボタン
    private GameObject mAcquiredButton;
    // アイコン売場未獲得ボタン
    private GameObject mUnacquiredButton;
    private UILabel mAcquiredButtonLabel;
    private UILabel mUnacquiredButtonLabel;
    // アイコン売場プルダウンメニュー
    private GameObject IconPullDown;
    private UILabel IconPullDownLabel;
    // スクロールパネル
    private Transform mScrollPanel;
    /// <summary>
    /// Same UIPanel that other code reaches through mScrollPanel.GetComponent; this cached
    /// reference is used for clipOffset resets.
    /// </summary>
    private UIPanel mScrollPanel_;
    private UIScrollView mScrollPanelView;
    // 獲得済みリスト
    private Transform mAcquired;
    // 未獲得リスト
    private Transform mUnacquired;
    /// <summary>
    /// No-match message shared by both tabs and hidden at the start of each SetIcon.
    /// </summary>
    private GameObject notIconList;
    // 獲得済みアイコンのグリッド
    private Transform acquiredImageGrid;
    // 獲得済みアイコンの親
    private Transform gridImageParent;
    // 獲得済みアイコンのベース
    private GameObject acquiredImageBase;
    // 未獲得アイコンのグリッド
    private Transform unacquiredImageGrid;
    // 未獲得アイコンの親
    private Transform gridImageUnParent;
    // 未獲得アイコンのベース
    private GameObject unacquiredImageBase;
    // 獲得済みアイコン選択状況
    private string selectAcquiredName = "";
    // 未獲得アイコン選択状況
    private string selectUnacquiredName = "";
    // 選択タブ
    private int selectTab;
    // 選択した色
    private string selectColor;
    // 選択した称号
    private List<int> selectTitleList;
    // 自己紹介
    private string introductionComment = "";
    // プライベートフラグ
    private int privateFlag;
    // 選択した獲得アイコンID
    private int selectImageFileId;
    // プロフィール画面に表示中のアイコンID
    private int shownImageFileId;
    // 選択した未獲得アイコンID
    private int selectUnImageFileId;
    // 誕生日
    private string joinBirthDay = "";
    // 登録済みの誕生日
    private string nowBirthday = "";
    // 処理中フラグ
    private bool isChanging;
    // 二重タップ防止フラグ
    private bool isRoll;
    // 入力された誕生日
    private DateTime mBirthDayDate;
    // 保存時のコールバック
    private Action<string, int, int> _callback;
    // プロフィール画像のファイル名
    private string imageFileName;
    /// <summary>
    /// Maps profile image id to file name; SetProfileImage uses it to choose the texture or fall
    /// back to the default image.
    /// </summary>
    private IDictionary<int, string> imageFileDic = new Dictionary<int, string>();

    #endregion

    #region Serialize

    /// <summary>
    /// Root of the icon selector. Awake reads ScrollPanel under it, and the icon methods find their
    /// tabs, buttons and overlays by path below it.
    /// </summary>
    [SerializeField]
    // ReSharper disable once InconsistentNaming
    public Transform selectImagePopup;

    #endregion

    #region Constants

    /// <summary>
    /// 使用禁止文字
    /// </summary>
    private const string PATTERN_SPECIAL = "[\\\\ \\\u3000\\^\\.\\$\\*\\?\\|\\(\\)\\[\\]\\{\\}\\+\\-,:;_\\&\\#\\'\\\"]";

    /// <summary>
    /// Paths below profilePopup; each object carries both the UILabel and the UIInput that Awake
    /// reads.
    /// </summary>
    private const string LABEL_NICK_NAME = "NickNameInput/LabelNickName";

    private const string LABEL_INTRODUCTION = "IntroductionInput/LabelIntroduction";

    private const string LABEL_FIRST_NAME = "FirstNameInput/LabelFirstName";

    private const string LABEL_LAST_NAME = "LastNameInput/LabelLastName";

    private const string LABEL_BIRTHDAY = "BirthdayInput";

    /// <summary>
    /// Relative to the BirthdayInput object, not to profilePopup.
    /// </summary>
    private const string LABEL_BIRTHDAY_YEAR = "YearInput/LabelYear";

    private const string LABEL_BIRTHDAY_MONTH = "MonthInput/LabelMonth";

    private const string LABEL_BIRTHDAY_DAY = "DayInput/LabelDay";

    private const string LABEL_BIRTHDAY_INFO = "BirthdayInfo";

    /// <summary>
    /// Relative to the BirthdayInfo object.
    /// </summary>
    private const string LABEL_BIRTHDAY_INFO_YEAR = "YearInfo/Label";

    private const string LABEL_BIRTHDAY_INFO_MONTH = "MonthInfo/Label";

    private const string LABEL_BIRTHDAY_INFO_DAY = "DayInfo/Label";

    private const string BUTTON_OK = "buttonOk";

    private const string RETURN_METHOD = "NativeCallBack";

    /// <summary>
    /// Inclusive lower bound on the year, checked by checkBirthDay.
    /// </summary>
    private const int MIN_BIRTHDAY_YEAR = 1900;

    /// <summary>
    /// Checkbox sprites for privateFlag 1 and for any other value.
    /// </summary>
    private const string CHECK_ON_SPRITE_NAME = "btn_check_on";
    private const string CHECK_OFF_SPRITE_NAME = "btn_check_off";

    // 名前の最大文字数
    private uint MAX_CHAR_CAPITAL;
    // ニックネームの最大文字数
    private uint MAX_NICKNAME_CHAR_CAPITAL;

    // プロフィールアイコンの徽章アイコン
    private const string ICON_POINT_NAME = "story_detail_icon_point";

    #endregion

    /// <summary>
    /// Read-only views of the values the callback also receives; SelectImageFileId reflects the
    /// latest acquired pick even before OnTapSetImage applies it.
    /// </summary>
    public string IntroductionComment { get { return introductionComment; } }
    public int PrivateFlag { get { return privateFlag; } }
    public int SelectImageFileId { get { return selectImageFileId; } }

    // Message
    private void Awake()
    {
        // Runs once per component. Every Find path must exist: a missing child makes Find return
        // null, and the chained GetComponent then throws.
        profilePopup.transform.Find("Header/Label").GetComponent<UILabel>().text = Message.ProfileLabel;
        profilePopup.transform.Find("Message").GetComponent<UILabel>().text = Message.DisplayReview;
        profilePopup.transform.Find("MessageNote").GetComponent<UILabel>().text = Message.DisplayReviewAttention;
        profilePopup.transform.Find("AttentionLabel").GetComponent<UILabel>().text = Message.AttentionMessage;
        profilePopup.transform.Find("Image/ImageLabel").GetComponent<UILabel>().text = Message.ProfileImage;
        profilePopup.transform.Find("Image/SelectMessage").GetComponent<UILabel>().text = Message.SelectProfileImage;
        profilePopup.transform.Find("NickNameInput/TitleNickName").GetComponent<UILabel>().text = Message.NickName;
        profilePopup.transform.Find("IntroductionInput/TitleIntroduction").GetComponent<UILabel>().text = Message.Introduction;
        profilePopup.transform.Find("PrivateCheck/PriveteMessage").GetComponent<UILabel>().text = Message.PrivateProfile;
        profilePopup.transform.Find("PrivateCheck/PrivateAttention").GetComponent<UILabel>().text = Message.PrivateProfileAttention;
        profilePopup.transform.Find("FirstNameInput/TitleFirstName").GetComponent<UILabel>().text = Message.FirstName + Message.InTheStoryMessage;
        profilePopup.transform.Find("LastNameInput/TitleLastName").GetComponent<UILabel>().text = Message.LastName + Message.InTheStoryMessage;
        profilePopup.transform.Find("BirthdayInput/TitleBirthday").GetComponent<UILabel>().text = Message.BirthDay;
        profilePopup.transform.Find("BirthdayInput/YearInput/Label").GetComponent<UILabel>().text = Message.BirthDayYear;
        profilePopup.transform.Find("BirthdayInput/MonthInput/Label").GetComponent<UILabel>().text = Message.BirthDayMonth;
        profilePopup.transform.Find("BirthdayInput/DayInput/Label").GetComponent<UILabel>().text = Message.BirthDayDay;
        profilePopup.transform.Find("buttonOk/LabelOk").GetComponent<UILabel>().text = Message.Save;
        profilePopup.transform.Find("AttentionBDLabel").GetComponent<UILabel>().text = Message.BirthDayAttention;
        // Hint objects toggled by OnChangeNickname and OnChangeIntroduction while the matching
        // input is empty.
        noNickNameLabel = profilePopup.transform.Find("NickNameInput/NoLabel").gameObject;
        noIntroductionLabel = profilePopup.transform.Find("IntroductionInput/NoLabel").gameObject;
        noNickNameLabel.GetComponent<UILabel>().text = Message.CharactersWitin30;
        noIntroductionLabel.GetComponent<UILabel>().text = Message.CharactersWitin95;

        // プロフィールイメージ
        defaltProfileImage = profilePopup.transform.Find("Image/DefaultImageTexture").gameObject;
        profileImageTexture = profilePopup.transform.Find("Image/ImageTexture").GetComponent<UITexture>();

        // プライベートチェック
        checkBox = profilePopup.transform.Find("PrivateCheck/CheckBox").GetComponent<UISprite>();

        // ニックネーム
        nickName = profilePopup.transform.Find(LABEL_NICK_NAME).GetComponent<UILabel>();
        // 本名姓
        firstName = profilePopup.transform.Find(LABEL_FIRST_NAME).GetComponent<UILabel>();
        // 本名名
        lastName = profilePopup.transform.Find(LABEL_LAST_NAME).GetComponent<UILabel>();
        // 誕生日
        birthday = profilePopup.transform.Find(LABEL_BIRTHDAY).gameObject;
        // Found under the BirthdayInput object, so these paths do not start at profilePopup.
        birthdayYear = birthday.transform.Find(LABEL_BIRTHDAY_YEAR).GetComponent<UILabel>();
        birthdayMonth = birthday.transform.Find(LABEL_BIRTHDAY_MONTH).GetComponent<UILabel>();
        birthdayDay = birthday.transform.Find(LABEL_BIRTHDAY_DAY).GetComponent<UILabel>();
        // OKボタン
        buttonOk = profilePopup.Find(BUTTON_OK).GetComponent<UIButton>();

        // 誕生日登録時のTips
        birthdayInfo = profilePopup.transform.Find(LABEL_BIRTHDAY_INFO).gameObject;
        birthdayInfoYear = birthdayInfo.transform.Find(LABEL_BIRTHDAY_INFO_YEAR).GetComponent<UILabel>();
        birthdayInfoMonth = birthdayInfo.transform.Find(LABEL_BIRTHDAY_INFO_MONTH).GetComponent<UILabel>();
        birthdayInfoDay = birthdayInfo.transform.Find(LABEL_BIRTHDAY_INFO_DAY).GetComponent<UILabel>();

        // Same paths as the labels above, taking the UIInput component instead.
        nickNameInput = profilePopup.transform.Find(LABEL_NICK_NAME).GetComponent<UIInput>();
        introductionInuput = profilePopup.transform.Find(LABEL_INTRODUCTION).GetComponent<UIInput>();
        firstNameInput = profilePopup.transform.Find(LABEL_FIRST_NAME).GetComponent<UIInput>();
        lastNameInput = profilePopup.transform.Find(LABEL_LAST_NAME).GetComponent<UIInput>();
        birthdayYearInput = birthday.transform.Find(LABEL_BIRTHDAY_YEAR).GetComponent<UIInput>();
        birthdayMonthInput = birthday.transform.Find(LABEL_BIRTHDAY_MONTH).GetComponent<UIInput>();
        birthdayDayInput = birthday.transform.Find(LABEL_BIRTHDAY_DAY).GetComponent<UIInput>();

        // アイコン売場のスクロールパネル
        mScrollPanel = selectImagePopup.Find("ScrollPanel");
        // mScrollPanel carries both UIPanel and UIScrollView; tab switches and sorting reset its
        // position and clip offset.
        mScrollPanel_ = mScrollPanel.GetComponent<UIPanel>();
        mScrollPanelView = mScrollPanel.GetComponent<UIScrollView>();
        mAcquired = mScrollPanel.Find("Acquired");
        mUnacquired = mScrollPanel.Find("UnAcquired");
        // アイコン売場のアイコンオブジェクト設定
        acquiredImageGrid = mAcquired.Find("ImageGrid");
        // Templates cloned once per icon, while each container's ImageGrid child is cloned once
        // per rebuild.
        acquiredImageBase = mAcquired.Find("ImageBase").gameObject;
        unacquiredImageGrid = mUnacquired.Find("ImageGrid");
        unacquiredImageBase = mUnacquired.Find("ImageBase").gameObject;
        notIconList = mScrollPanel.Find("NotIconList").gameObject;
    }


    /// <summary>
    /// Stores the arguments before SetInfo, which reads them. With selectFlag true the icon
    /// selector opens at once and the profile panel is hidden.
    /// </summary>
    public void ShowPopup(string introductionStr = "", int flag = 0, int imageId = 0, bool selectFlag = false, Action<string, int, int> callback = null)
    {
        introductionComment = introductionStr;
        privateFlag = flag;
        selectImageFileId = imageId;
        _callback = callback;

        SetInfo();

        if (selectFlag)
        {
            ShowSelectImagePopup();
        }
    }

    // プロフィール情報をセット
    public void SetInfo()
    {
        if (MasterDao.MProfileImageDao != null)
        {
            // Without the master DAO the previous dictionary is kept (empty at first), and
            // SetProfileImage then shows the default image for any id missing from it.
            imageFileDic = MasterDao.MProfileImageDao.GetDtoDic();
        }
        // Inputs are filled from UserDao and the caller's introduction. FirstNameInput gets
        // UserDao.LastName and LastNameInput gets UserDao.FirstName.
        nickNameInput.value = UserDao.NickName;
        introductionInuput.value = introductionComment;
        firstNameInput.value = UserDao.LastName;
        lastNameInput.value = UserDao.FirstName;
        // Only an 8-digit value is split, e.g. 19900102 gives "1990", "01" and "02". Zero or any
        // other length leaves the birthday labels as they are.
        if (UserDao.BirthDay != 0 & UserDao.BirthDay.ToString().Length == 8)
        {
            var yearStr = UserDao.BirthDay.ToString().Substring(0,4);
            var monthStr = UserDao.BirthDay.ToString().Substring(4, 2);
            var dayStr = UserDao.BirthDay.ToString().Substring(6, 2);
            birthdayYear.text = yearStr;
            birthdayMonth.text = monthStr;
            birthdayDay.text = dayStr;

            // Keeps the stored date as yyyyMMdd, e.g. "19900102", for comparison after saving.
            nowBirthday = birthdayYear.text + birthdayMonth.text + birthdayDay.text;
            // 生年月日のチュートリアルが表示済みの場合は編集不可
            if (!UserDao.GetDtoTutorialDisplay(TutorialType.BirthdayRegistration))
            {
                birthday.gameObject.SetActive(false);
                birthdayInfo.transform.Find("TitleBirthday").GetComponent<UILabel>().text = Message.BirthdayInfoTitle;
                birthdayInfo.gameObject.SetActive(true);
                birthdayInfoYear.text = string.Format(Message.BirthdayInfoYear, yearStr.ToString());
                birthdayInfoMonth.text = string.Format(Message.BirthdayInfoMonth, monthStr.ToString());
                birthdayInfoDay.text = string.Format(Message.BirthdayInfoDay, dayStr.ToString());
            }
            else
            {
                // Leaves the inputs editable with the stored date in their labels.
                birthdayYear.text = yearStr;
                birthdayMonth.text = monthStr;
                birthdayDay.text = dayStr;
            }
        }

        // The name inputs accept 5 characters, while checkName allows up to MAX_CHAR_CAPITAL,
        // which OnPressOkButton sets to 6.
        nickNameInput.characterLimit = 30; //NickNameInputの文字数は30
        introductionInuput.characterLimit = 95; //自己紹介の文字数は95
        firstNameInput.characterLimit = 5;
        lastNameInput.characterLimit = 5;

        birthdayYearInput.characterLimit = 4;
        birthdayMonthInput.characterLimit = 2;
        birthdayDayInput.characterLimit = 2;

        nickNameInput.keyboardType = UIInput.KeyboardType.Default;
        introductionInuput.keyboardType = UIInput.KeyboardType.Default;
        firstNameInput.keyboardType = UIInput.KeyboardType.Default;
        lastNameInput.keyboardType = UIInput.KeyboardType.Default;
        birthdayYearInput.keyboardType = UIInput.KeyboardType.NumberPad;
        birthdayMonthInput.keyboardType = UIInput.KeyboardType.NumberPad;
        birthdayDayInput.keyboardType = UIInput.KeyboardType.NumberPad;

        // 非公開チェック
        if (privateFlag == 1)
        {
            checkBox.spriteName = CHECK_ON_SPRITE_NAME;
        }
        else
        {
            checkBox.spriteName = CHECK_OFF_SPRITE_NAME;
        }

        SetProfileImage();
        // The policy popup opens when VCPermanentData.HasKeyAndNullOrEmptyCheck returns false for
        // PROFILE_FIRST_FLAG; the key is then stored as "1".
        if (!VCPermanentData.HasKeyAndNullOrEmptyCheck("PROFILE_FIRST_FLAG"))
        {
            //初回表示　新規プロフィール登録
            OnTapPolicyButton();
            VCPermanentData.SetData("PROFILE_FIRST_FLAG", "1"); ;
        }

        // The badge on the profile image follows HomeDao.ProfileImageBadgeFlag each time the panel
        // is filled.
        if (HomeDao.ProfileImageBadgeFlag == 1)
        {
            profilePopup.transform.Find("Image/NewBadge").gameObject.SetActive(true);
        }
        else
        {
            profilePopup.transform.Find("Image/NewBadge").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// プロフィール画像をセット
    /// </summary>
    private void SetProfileImage()
    {
        // Records the id put on screen; OnCloseIconList restores selectImageFileId from it.
        shownImageFileId = selectImageFileId;
        if (imageFileDic != null && imageFileDic.ContainsKey(selectImageFileId))
        {
            imageFileName = imageFileDic[selectImageFileId];
            // The texture loads asynchronously, and the default image is hidden right away, before
            // the request calls back.
            StartCoroutine(CommonWebRequest.Texture(imageFileName,
               (texture =>
                {
                    profileImageTexture.mainTexture = texture;
                })));

            defaltProfileImage.gameObject.SetActive(false);
        }
        else
        {
            imageFileName = "";
            defaltProfileImage.gameObject.SetActive(true);
        }
    }

    void Update()
    {
       
        rollControl();

    }

    private void rollControl()
    {
    }

    /// <summary>
    /// OKボタンタップ時処理
    /// </summary>
    public void OnPressOkButton()
    {
        // Built from the label texts before the double-tap guard. Inputs reading 1990, 1 and 2
        // give "1990/1/2", and checkBirthDay parses this slash form.
        joinBirthDay = birthdayYear.text + "/" + birthdayMonth.text + "/" + birthdayDay.text;

        // 二重タップを防止
        if (isRoll) return;
        // isRoll stays true until an error popup's callback or the confirmation popup's close
        // callback clears it, so taps in between return at the guard.
        isRoll = true;

        introductionComment = introductionInuput.value;

        // The limits are assigned here, not at declaration. Until this method has run once,
        // checkName and checkNickName compare against 0 and reject every non-empty name.
        MAX_CHAR_CAPITAL = 6;
        MAX_NICKNAME_CHAR_CAPITAL = 30;

        // Checks run in this order and stop at the first failure: nickname, the LastNameInput
        // label with NameInputError, the FirstNameInput label with FirstNameInputError, then the
        // birthday.
        if (!checkNickName(nickName.text))
        {
            CommonPopupManager.ShowSmallPopupMessage(Message.NickNameInputError,
                 () => isRoll = false);
            return;
        }

        if (!checkName(lastName.text))
        {
            CommonPopupManager.ShowSmallPopupMessage(Message.NameInputError,
                 () => isRoll = false);
            return;
        }

        if (!checkName(firstName.text))
        {
            CommonPopupManager.ShowSmallPopupMessage(Message.FirstNameInputError,
                 () => isRoll = false);
            return;
        }

        if (!checkBirthDay(joinBirthDay))
        {
            CommonPopupManager.ShowSmallPopupMessage(Message.BirthDayInputError,
                 () => isRoll = false);
            return;
        }

        buttonOk.isEnabled = false;

        // UserDao.lastName takes the FirstNameInput label and UserDao.firstName the LastNameInput
        // label. SetInfo crosses them the same way, so each value returns to the field it came
        // from.
        UserDao.nickName = nickName.text;
        UserDao.lastName = firstName.text;
        UserDao.firstName = lastName.text;

        // 誕生日
        if (birthday.activeInHierarchy)
        {
            // Only when the inputs are visible: each part is zero-padded, so "1990/1/2" becomes
            // "19900102" and UserDao.birthDay becomes 19900102, the same form as nowBirthday.
            // While birthdayInfo is shown, joinBirthDay keeps the slash form and the birthday is
            // not written.
            joinBirthDay = string.Format("{0:D4}", int.Parse(birthdayYear.text)) +
                           string.Format("{0:D2}", int.Parse(birthdayMonth.text)) +
                           string.Format("{0:D2}", int.Parse(birthdayDay.text));
            UserDao.birthDay = int.Parse(joinBirthDay);
        }

        // 確認画面の表示

        var popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryReview/StoryReviewCheckPopup"),
            () =>
            {
                // Callback handed to CommonPopupManager.ShowPopup. It clears isRoll, re-enables OK
                // and closes the popup, and it is the only shown path that re-enables buttonOk
                // after validation passes.
                isRoll = false;
                buttonOk.isEnabled = true;
                CommonPopupManager.ClosePopup();
            }).GetComponent<StoryReviewCheckPopup>();

        // Only the true branch acts. The null-conditional invoke lets a ShowPopup without a
        // callback still reach the birthday step.
        popup.ShowPopup(StoryReviewCheckPopup.CHECK_TYPE.PROFILE_CHECK, flag =>
        {
            // trueなら送信 falseならキャンセル
            if (flag)
            {
                // プロフィール情報を送信
                _callback?.Invoke(introductionComment, privateFlag, selectImageFileId);

                // The tutorial update starts when the PROFILE_BIRTHDAY_FLAG check returns false
                // and joinBirthDay differs from nowBirthday, e.g. "19900102" against a stored
                // "19891231". The flag is written first, and $"{true}" formats to "True".
                if (!VCPermanentData.HasKeyAndNullOrEmptyCheck("PROFILE_BIRTHDAY_FLAG") && joinBirthDay != nowBirthday)
                {
                    VCPermanentData.SetData($"PROFILE_BIRTHDAY_FLAG", $"{true}");
                    //チュートリアル完了
                    StartCoroutine(
                        TutorialUpdateDao.Using(TutorialType.BirthdayRegistration,
                            true));
                }
            }
        });
    }

    #region Private Method

    /// <summary>
    /// 入力文字チェック
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public bool checkName(string name)
    {
        // Rejects an empty name, a name longer than MAX_CHAR_CAPITAL, or one containing a
        // character from PATTERN_SPECIAL. With the limit 6, "Alexander" (9) fails on length,
        // "Ann-Li" (6) passes length but fails on '-', and "Anna" passes.
        if (name.Length == 0 || name.Length > MAX_CHAR_CAPITAL)
        {
            Debug.Log("文字の長さが不正です : " + name);
            return false;
        }

        // PATTERN_SPECIAL is a single character class, so one listed character anywhere in the
        // string, such as a space, comma or underscore, is enough to fail.
        if (Regex.IsMatch(name, PATTERN_SPECIAL))
        {
            Debug.Log("不正です : " + name);
            return false;
        }

        return true;
    }

    public bool checkNickName(string name)
    {
        // Same two checks as checkName, with MAX_NICKNAME_CHAR_CAPITAL (30) matching
        // nickNameInput's characterLimit: 30 characters pass and 31 fail.
        if (name.Length == 0 || name.Length > MAX_NICKNAME_CHAR_CAPITAL)
        {
            Debug.Log("文字の長さが不正です ニックネーム : " + name);
            return false;
        }

        if (Regex.IsMatch(name, PATTERN_SPECIAL))
        {
            Debug.Log("不正です ニックネーム : " + name);
            return false;
        }

        return true;
    }

    // 文字列が全角かチェック
    public bool checkNameWidth(string name)
    {
        // Compares the UTF-16 char count with the UTF-8 byte count, which are equal only when
        // every char takes one byte (U+0000 to U+007F). "Taro" gives 4 and 4 and passes, "たろう"
        // gives 3 and 9 and fails, and an empty string gives 0 and 0 and passes.
        int lengtH = name.Length;
        int byteLength = System.Text.Encoding.GetEncoding("utf-8").GetByteCount(name);
        if (lengtH != byteLength)
        {
            Debug.Log("不適正な名前「全角の名前」です(翻訳版) : " + name);
            return false;
        }

        Debug.Log("適正な名前です「半角かどうかチェック」(翻訳版)　: " + name);

        return true;
    }

    /// <summary>
    /// 入力日付の形式チェック
    /// </summary>
    /// <param name="text">入力文字列（Input.text）</param>
    /// <returns>true=正しい日付</returns>
    private bool checkBirthDay(string text)
    {
        // split serves only the year check. DateTime.TryParse decides validity with the current
        // culture and also fills mBirthDayDate; for example "1990/2/30" fails because February has
        // no 30th day.
        var split = text.Split('/');

        if (DateTime.TryParse(text, out mBirthDayDate))
        {
            // MIN_BIRTHDAY_YEAR is inclusive: "1900/1/1" passes and "1899/12/31" is rejected.
            if (int.Parse(split[0]) >= MIN_BIRTHDAY_YEAR)
            {
                Debug.Log("日付に変換できます : " + text);
                return true;
            }
            else
            {
                Debug.Log("ありえない年です : " + split[0]);
                return false;
            }
        }
        else if (birthdayInfo.activeInHierarchy)
        {
            // A string that does not parse still counts as valid while the read-only birthdayInfo
            // is active, because OnPressOkButton then neither reparses nor stores the birthday.
            Debug.Log("誕生日はすでに入力済みです");
            return true;
        }

        Debug.Log("日付に変換できません : " + text);
        return false;
    }

    #endregion

    public void OnTapPolicyButton()
    {
        // Opens the policy popup with no close callback; this is the same popup prefab that
        // OnPressOkButton uses for the save check.
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryReview/StoryReviewCheckPopup"), null).GetComponent<StoryReviewCheckPopup>().ShowPopup(
            StoryReviewCheckPopup.CHECK_TYPE.PROFILE_POLICY);
    }

    public void OnTapCheckPrivate()
    {
        // Any privateFlag other than 1 counts as off, so a value such as 2 becomes 1 on the first
        // tap.
        if (privateFlag == 1)
        {
            checkBox.spriteName = CHECK_OFF_SPRITE_NAME;
            privateFlag = 0;
        }
        else
        {
            checkBox.spriteName = CHECK_ON_SPRITE_NAME;
            privateFlag = 1;
        }
    }

    public void OnTapImage()
    {
        ShowSelectImagePopup();
    }

    public void OnChangeNickname()
    {
        // The hint stays visible only while the input is empty; OnChangeIntroduction applies the
        // same rule to the introduction.
        if (nickNameInput.value.Length > 0)
        {
            noNickNameLabel.gameObject.SetActive(false);
        }
        else
        {
            noNickNameLabel.gameObject.SetActive(true);
        }
    }

    public void OnChangeIntroduction()
    {
        if (introductionInuput.value.Length > 0)
        {
            noIntroductionLabel.gameObject.SetActive(false);
        }
        else
        {
            noIntroductionLabel.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 閉じるボタン処理
    /// </summary>
    public void OnCloseButton()
    {
        // ポップアップを閉じる
        CommonPopupManager.ClosePopup();
    }

    #region IconSale

    /// <summary>
    /// プロフィールアイコンセレクト画面
    /// </summary>
    public void ShowSelectImagePopup()
    {
        // Swaps panels at once, then fades the selector in over 0.3 s; ResetToBeginning lets the
        // same TweenAlpha replay on each open.
        profilePopup.gameObject.SetActive(false);
        selectImagePopup.gameObject.SetActive(true);

        // フェードイン
        var alpha = selectImagePopup.gameObject.GetComponent<TweenAlpha>();

        alpha.style = UITweener.Style.Once;
        alpha.from = 0.0f;
        alpha.to = 1.0f;
        alpha.duration = 0.3f;
        alpha.ResetToBeginning();
        alpha.PlayForward();

        // Rebinds labels and tab handlers before the list loads. This method sets only selectTab
        // to 1, not the tab sprites or ButtonSelect, so the first SetIcon from IconSaleInfo builds
        // the acquired tab.
        IconSales();

        selectTab = 1;
        //獲得済みリストを選択状態にしておく
        StartCoroutine(IconSaleInfo());
    }

    /// <summary>
    /// アイコン売場
    /// </summary>
    private void IconSales()
    {
        // Called on every open; the labels are reassigned and the tab and pull-down objects are
        // looked up again.
        selectImagePopup.Find("Header/Label").GetComponent<UILabel>().text = Message.IconSetHeader;
        // 獲得済みタブボタン
        mAcquiredButton = selectImagePopup.transform.Find("SelectTab/AcquiredButton").gameObject;
        mUnacquiredButton = selectImagePopup.transform.Find("SelectTab/UnAcquiredButton").gameObject;
        mAcquiredButtonLabel = mAcquiredButton.transform.Find("Label").GetComponent<UILabel>();
        mUnacquiredButtonLabel = mUnacquiredButton.transform.Find("Label").GetComponent<UILabel>();
        mAcquiredButtonLabel.text = Message.IconGetButton;
        mUnacquiredButtonLabel.text = Message.IconNotGetButton;

        // 獲得済みタブボタンイベント
        var onClickAcquiredButton = new EventDelegate(this, "OnAcquiredButton");
        //  OnClickされたオブジェクトを引数に渡すため、parametersに自身のGameObject追加
        onClickAcquiredButton.parameters[0].value = mAcquiredButton;
        // EventDelegate fills parameters by position from the target method's signature, so
        // indexes 0 and 1 become acquiredButton and unacquiredButton.
        onClickAcquiredButton.parameters[1].value = mUnacquiredButton;
        // EventDelegate.Set replaces the onClick list rather than adding to it, so reopening the
        // selector does not stack handlers.
        EventDelegate.Set(mAcquiredButton.GetComponent<UIEventTrigger>().onClick, onClickAcquiredButton);
        // 未獲得タブボタンイベント
        var onClickUnAcquiredButton = new EventDelegate(this, "OnUnAcquiredButton");
        //  OnClickされたオブジェクトを引数に渡すため、parametersに自身のGameObject追加
        onClickUnAcquiredButton.parameters[0].value = mAcquiredButton;
        onClickUnAcquiredButton.parameters[1].value = mUnacquiredButton;
        EventDelegate.Set(mUnacquiredButton.GetComponent<UIEventTrigger>().onClick, onClickUnAcquiredButton);

        // プルダウンメニューボタン
        IconPullDown = selectImagePopup.transform.Find("SortPullDown").gameObject;
        IconPullDownLabel = IconPullDown.transform.Find("Label").GetComponent<UILabel>();
        IconPullDownLabel.text = Message.IconTitleSort;
        // プルダウンメニューボタンイベント
        var onClickIconPullDown = new EventDelegate(this, "OnTapPullDown");
        EventDelegate.Set(IconPullDown.GetComponent<UIEventTrigger>().onClick, onClickIconPullDown);

        // アイコン売場の新規バッジ表示
        if (HomeDao.ProfileImageBallonFlag == 1)
        {
            // The badge is only switched on here; nothing in this class switches it off.
            mUnacquiredButton.transform.Find("Badge").gameObject.SetActive(true);
        }

        // 登録済みボタン
        selectImagePopup.transform.Find("ButtonSelect/Label").GetComponent<UILabel>().text = Message.IconSetButton;
    }

    // 獲得済み選択ボタン
    public void OnAcquiredButton(GameObject acquiredButton, GameObject unacquiredButton)
    {
        // Runs as a coroutine so the rebuild can wait before the panel is shown again.
        StartCoroutine(OnAcquiredDelay(acquiredButton, unacquiredButton));

    }

    public IEnumerator OnAcquiredDelay(GameObject acquiredButton, GameObject unacquiredButton)
    {
        // Alpha 0 hides the rebuild; after SetIcon the coroutine waits 0.2 s before alpha returns
        // to 1 and the tab sprites switch.
        mScrollPanel.GetComponent<UIPanel>().alpha = 0;
        selectTab = 1;
        mAcquired.gameObject.SetActive(true);
        mUnacquired.gameObject.SetActive(false);
        // Shown on this tab and hidden on the unacquired one, matching SelectImage: only tab 1
        // updates selectImageFileId, which OnTapSetImage applies.
        selectImagePopup.transform.Find("ButtonSelect").gameObject.SetActive(true);
        // DisableSpring stops any scroll motion, then the panel returns to y 60 with a zero clip
        // offset, so each rebuilt list starts from the same position; SortTitleIcon does the same
        // reset.
        mScrollPanelView.DisableSpring();
        mScrollPanel.localPosition = new Vector3(mScrollPanel.localPosition.x, 60, mScrollPanel.localPosition.z);
        mScrollPanel_.clipOffset = Vector2.zero;
        SetIcon();
        yield return new WaitForSeconds(0.2f);
        mScrollPanel.GetComponent<UIPanel>().alpha = 1;
        //オブジェクト色    
        selectColor = "#CE5296FF";
        //スプライト
        var acquiredSprite = acquiredButton.GetComponent<UISprite>();
        var unacquiredSprite = unacquiredButton.GetComponent<UISprite>();
        //ラベル
        var acquiredLabel = acquiredButton.transform.Find("Label").GetComponent<UILabel>();
        var unacquiredLabel = unacquiredButton.transform.Find("Label").GetComponent<UILabel>();
        //スプライト編集
        acquiredSprite.spriteName = "tab_rank_on1";
        acquiredSprite.color = PortalConfig.COLOR_PINK;
        acquiredLabel.color = Color.white;
        unacquiredSprite.spriteName = "tab_rank_off2";
        unacquiredSprite.color = PortalConfig.COLOR_PINK;
        unacquiredLabel.color = PortalConfig.COLOR_PINK;
    }

    // 未獲得選択ボタン
    public void OnUnAcquiredButton(GameObject acquiredButton, GameObject unacquiredButton)
    {
        StartCoroutine(OnUnAcquiredDelay(acquiredButton, unacquiredButton));
    }

    public IEnumerator OnUnAcquiredDelay(GameObject acquiredButton, GameObject unacquiredButton)
    {
        // Mirror of OnAcquiredDelay for selectTab 2, except that ButtonSelect is hidden.
        mScrollPanel.GetComponent<UIPanel>().alpha = 0;
        selectTab = 2;
        mAcquired.gameObject.SetActive(false);
        mUnacquired.gameObject.SetActive(true);
        selectImagePopup.transform.Find("ButtonSelect").gameObject.SetActive(false);
        mScrollPanelView.DisableSpring();
        mScrollPanel.localPosition = new Vector3(mScrollPanel.localPosition.x, 60, mScrollPanel.localPosition.z);
        mScrollPanel_.clipOffset = Vector2.zero;
        SetIcon();
        yield return new WaitForSeconds(0.2f);
        mScrollPanel.GetComponent<UIPanel>().alpha = 1;
        //オブジェクト色    
        selectColor = "#CE5296FF";
        //スプライト
        var acquiredSprite = acquiredButton.GetComponent<UISprite>();
        var unacquiredSprite = unacquiredButton.GetComponent<UISprite>();
        //ラベル
        var acquiredLabel = acquiredButton.transform.Find("Label").GetComponent<UILabel>();
        var unacquiredLabel = unacquiredButton.transform.Find("Label").GetComponent<UILabel>();
        //スプライト編集
        acquiredSprite.spriteName = "tab_rank_off1";
        acquiredSprite.color = PortalConfig.COLOR_PINK;
        acquiredLabel.color = PortalConfig.COLOR_PINK;
        unacquiredSprite.spriteName = "tab_rank_on2";
        unacquiredSprite.color = PortalConfig.COLOR_PINK;
        unacquiredLabel.color = Color.white;
    }

    // プルダウンメニュー選択
    public void OnTapPullDown()
    {
        // Opens the title filter overlay and hides the list and exit controls. SortTitleIcon and
        // onCloseTitleList reverse these four object states and restore the panel alpha.
        mScrollPanel.GetComponent<UIPanel>().alpha = 0;
        selectImagePopup.transform.Find("TitleFilter").gameObject.SetActive(true);
        selectImagePopup.transform.Find("Mask").gameObject.SetActive(true);
        selectImagePopup.transform.Find("ExitButton").gameObject.SetActive(false);
        selectImagePopup.transform.Find("CloseZoneButton").gameObject.SetActive(false);
    }

    /// <summary>
    /// アイコン売場読み込み
    /// </summary>
    /// <returns></returns>
    private IEnumerator IconSaleInfo()
    {
        // Reset then Using reloads ProfileImageDao before SetIcon reads AcquiredList or
        // UnacquiredList; the 0.3 s wait matches the fade-in duration.
        ProfileImageDao.Reset();

        yield return StartCoroutine(ProfileImageDao.Using(null, null));

        yield return new WaitForSeconds(0.3f);
        SetIcon();
    }

    // アイコンをセット
    public void SetIcon()
    {
        // Hides the no-match message first, and the builders show it again when a filter finds
        // nothing. A selectTab other than 1 or 2 builds nothing.
        notIconList.SetActive(false);
        // 獲得済みのリストを取得
        if (selectTab == 1)
        {
            acquiredList = ProfileImageDao.AcquiredList;
            SetAcquiredList();
        }
        // 未獲得のリストを取得
        if (selectTab == 2)
        {
            unacquiredList = ProfileImageDao.UnacquiredList;
            SetUnacquiredList();
        }
    }

    /// <summary>
    /// 獲得済みプロフィールアイコン表示
    /// </summary>
    private void SetAcquiredList()
    {
        // Each build destroys the previous clone named Grid and instantiates a fresh copy of the
        // ImageGrid template, so icons do not accumulate across tab switches or filters.
        if (!mAcquired.gameObject.activeSelf)
        {
            mAcquired.gameObject.SetActive(true);
        }

        if (mAcquired.transform.Find("Grid") != null)
        {
            // Destroy takes effect at the end of the frame, so for the rest of this call the old
            // and new clones both exist.
            Destroy(mAcquired.transform.Find("Grid").gameObject);
        }

        // The template is active only while copies are made, and each copy is activated by
        // CreateAcquiredImage; the template is hidden again after the loop.
        acquiredImageBase.gameObject.SetActive(true);
        //UIGridを取得
        var acquiredImageGrid = Instantiate(this.acquiredImageGrid, mAcquired);
        acquiredImageGrid.name = "Grid";
        var bolean = false;

        // With a filter, each dto is compared with every selected title id. For titles [3, 5] and
        // dto TitleIds 3, 4 and 5, the first and third icons are created; a title id listed twice
        // creates the same icon twice.
        if (selectTitleList != null && selectTitleList.Count > 0)
        {
            for (var i = 0; i < acquiredList.Count; i++)
            {
                var listAcquired = acquiredList[i];
                foreach (var item in selectTitleList)
                {
                    if (item == listAcquired.TitleId)
                    {
                        CreateAcquiredImage(i, listAcquired, acquiredImageGrid);
                        bolean = true;
                    };
                }
            }

            // 該当のリストがなければメッセージを表示
            if (!bolean)
            {
                // When nothing matches, the acquired container is hidden and notIconList shows
                // NotFoundIcon.
                mAcquired.gameObject.SetActive(false);
                notIconList.GetComponent<UILabel>().text = Message.NotFoundIcon;
                notIconList.SetActive(true);
            }

        }
        else
        {
            // With no filter (null or empty selectTitleList) every dto is shown; an empty list
            // leaves an empty grid with no message.
            for (var i = 0; i < acquiredList.Count; i++)
            {
                var listAcquired = acquiredList[i];
                {
                    CreateAcquiredImage(i, listAcquired, acquiredImageGrid);
                }
            }
        }

        acquiredImageBase.gameObject.SetActive(false);

        mAcquired.transform.Find("ImageGrid").GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// 未獲得プロフィールアイコン表示
    /// </summary>
    public void SetUnacquiredList()
    {
        // Same build steps as SetAcquiredList, using the unacquired container, list and template.
        if (!mUnacquired.gameObject.activeSelf)
        {
            mUnacquired.gameObject.SetActive(true);
        }

        if (mUnacquired.transform.Find("Grid") != null)
        {
            Destroy(mUnacquired.transform.Find("Grid").gameObject);
        }

        unacquiredImageBase.gameObject.SetActive(true);
        //UIGridを取得
        var unacquiredImageGrid = Instantiate(this.unacquiredImageGrid, mUnacquired);
        unacquiredImageGrid.name = "Grid";
        var bolean = false;

        if (selectTitleList != null && selectTitleList.Count > 0)
        {
            for (var i = 0; i < unacquiredList.Count; i++)
            {
                var listUnacquired = unacquiredList[i];
                foreach (var item in selectTitleList)
                {
                    if (item == listUnacquired.TitleId)
                    {
                        CreateUnacquiredImage(i, listUnacquired, unacquiredImageGrid);
                        bolean = true;
                    };
                }
            }

            // 該当のリストがなければメッセージを表示
            if (!bolean)
            {
                mUnacquired.gameObject.SetActive(false);
                notIconList.GetComponent<UILabel>().text = Message.NotFoundIcon;
                notIconList.SetActive(true);
            }
        }
        else
        {
            for (var i = 0; i < unacquiredList.Count; i++)
            {
                var listUnacquired = unacquiredList[i];
                {
                    CreateUnacquiredImage(i, listUnacquired, unacquiredImageGrid);
                }
            }
        }

        unacquiredImageBase.gameObject.SetActive(false);

        mUnacquired.transform.Find("ImageGrid").GetComponent<UIGrid>().Reposition();
    }


    //獲得済みプロフィールアイコン表示
    private void CreateAcquiredImage(int index, AcquiedListDto dto, Transform gridParent)
    {
        // Each copy is named from MGetItemId with six digits, so 42 becomes "000042". SelectImage
        // later finds the previously focused icon by that name inside gridImageParent.
        gridParent.GetComponent<UIGrid>().enabled = true;

        //プロフィールアイコンのタグにitemIdをセット
        var createObject = Instantiate(acquiredImageBase, gridParent);
        createObject.name = dto.MGetItemId.ToString("D6");
        // 画像を取得して表示させる
        var url = dto.ImageUrl; //プロフィールアイコン画像
        // The texture arrives asynchronously and is set on this copy's ImageTexture when the
        // request calls back.
        StartCoroutine(CommonWebRequest.Texture(url,
                (Texture2D texture) =>
                {
                   createObject.transform.Find("ImageTexture").GetComponent<UITexture>().mainTexture = texture;
                }));

        // Points at the newest grid clone, which SelectImage searches for the previous focus.
        gridImageParent = gridParent;
        var onTapSelectImage = new EventDelegate(this, "SelectImage");
        // Parameters map by position to SelectImage(obj, imageId, itemId): the copy, its
        // MProfileImageId and its MGetItemId.
        onTapSelectImage.parameters[0].value = createObject;
        onTapSelectImage.parameters[1].value = dto.MProfileImageId;
        onTapSelectImage.parameters[2].value = dto.MGetItemId;
        createObject.transform.Find("ImageTexture").GetComponent<UIButton>().onClick.Add(onTapSelectImage);

        /***** アイコン情報ボタン *****/
        var onClickImageInfo = new EventDelegate(this, "OnTapInfoButton");
        onClickImageInfo.parameters[0].value = dto.Name;
        onClickImageInfo.parameters[1].value = dto.Caption;
        onClickImageInfo.parameters[2].value = dto.ImageUrl;
        createObject.transform.Find("InfoIcon").GetComponent<UIEventTrigger>().onClick.Add(onClickImageInfo);

        // 利用中のアイコンはフォーカスを表示
        if (dto.MProfileImageId == selectImageFileId)
        {
            // Focus follows the id in use (selectImageFileId), and selectAcquiredName is recorded
            // so the next SelectImage can clear this frame.
            createObject.transform.Find("Flame").gameObject.SetActive(true);
            selectAcquiredName = createObject.name;
        }
        else
            createObject.transform.Find("Flame").gameObject.SetActive(false);

        // 新規フラグが立っていたら新規バッジを表示
        if (dto.NewFlag == 1)
        {
            // NewFlag 1 shows the badge; any other value hides it.
            createObject.transform.Find("Badge").gameObject.SetActive(true);
        }
        else
        {
            createObject.transform.Find("Badge").gameObject.SetActive(false);
        }

        createObject.SetActive(true);


    }

    /// <summary>
    /// 未獲得プロフィールアイコン表示
    /// </summary>
    private void CreateUnacquiredImage(int index, UnAcquiedListDto dto, Transform gridParent)
    {
        gridParent.GetComponent<UIGrid>().enabled = true;

        //プロフィールアイコンのタグにitemIdをセット
        var createObject = Instantiate(unacquiredImageBase, gridParent);
        createObject.name = dto.MGetItemId.ToString("D6");
        // 画像を取得して表示させる
        var url = dto.ImageUrl; //プロフィールアイコン画像
        StartCoroutine(CommonWebRequest.Texture(url,
            (Texture2D texture) =>
            {
                createObject.transform.Find("ImageTexture").GetComponent<UITexture>().mainTexture = texture;
            }));


        gridImageUnParent = gridParent;
        var onTapSelectImage = new EventDelegate(this, "SelectImage");
        onTapSelectImage.parameters[0].value = createObject;
        // Unacquired icons pass 0 as imageId; SelectImage's tab 2 branch stores only the item id
        // and leaves selectImageFileId unchanged.
        onTapSelectImage.parameters[1].value = 0;
        onTapSelectImage.parameters[2].value = dto.MGetItemId;
        createObject.transform.Find("ImageTexture").GetComponent<UIButton>().onClick.Add(onTapSelectImage);

        /***** アイコン情報ボタン *****/
        var onClickImageInfo = new EventDelegate(this, "OnTapInfoButton");
        onClickImageInfo.parameters[0].value = dto.Name;
        onClickImageInfo.parameters[1].value = dto.Caption;
        onClickImageInfo.parameters[2].value = dto.ImageUrl;
        createObject.transform.Find("InfoIcon").GetComponent<UIEventTrigger>().onClick.Add(onClickImageInfo);

        // 値段
        if (dto.Point != 0)
        {
            // Any non-zero Point, negative included, shows the price and binds OnTapExchangeIcon
            // with the name, point, exchange item id and image URL. Point 0 shows the NotPrice
            // label and binds no exchange handler.
            createObject.transform.Find("Price").gameObject.SetActive(true);
            createObject.transform.Find("NotPrice").gameObject.SetActive(false);
            createObject.transform.Find("Price/Label").GetComponent<UILabel>().text = dto.Point.ToString();
            createObject.transform.Find("Price/Icon").GetComponent<UISprite>().spriteName = ICON_POINT_NAME;
            // 交換ボタンイベント
            var onClickUnacquired = new EventDelegate(this, "OnTapExchangeIcon");
            onClickUnacquired.parameters[0].value = dto.Name;
            onClickUnacquired.parameters[1].value = dto.Point;
            onClickUnacquired.parameters[2].value = dto.MExchangeGetItemId;
            onClickUnacquired.parameters[3].value = dto.ImageUrl;
            createObject.transform.Find("Price").GetComponent<UIEventTrigger>().onClick.Add(onClickUnacquired);
        }
        if (dto.Point == 0)
        {
            createObject.transform.Find("Price").gameObject.SetActive(false);
            createObject.transform.Find("NotPrice").gameObject.SetActive(true);
            createObject.transform.Find("NotPrice/Label").GetComponent<UILabel>().text = Message.IconNotPricelabel;
            createObject.transform.Find("NotPrice/Icon").GetComponent<UISprite>().spriteName = ICON_POINT_NAME;
        }

        // 使用中のアイコンはフォーカスを表示
        if (createObject.name == selectUnacquiredName)
        {
            // Focus is matched by name against the last tapped unacquired icon, so a selection
            // survives rebuilds from tab switches or filters while the same item id is listed.
            createObject.transform.Find("Flame").gameObject.SetActive(true);
            selectUnacquiredName = createObject.name;
        }
        else
            createObject.transform.Find("Flame").gameObject.SetActive(false);

        // 新規フラグが立っていたら新規バッジを表示
        if (dto.NewFlag == 1)
        {
            createObject.transform.Find("Badge").gameObject.SetActive(true);
        }
        else
        {
            createObject.transform.Find("Badge").gameObject.SetActive(false);
        }

        createObject.SetActive(true);

    }

    // アイコン選択ボタン
    private void SelectImage(GameObject obj, int imageId, int itemId)
    {
        // A selectTab other than 1 or 2 falls through the switch with no change.
        switch (selectTab)
        {
            case 1:
                //前選択したものにフォーカスが立っていたら解除する
                var check = gridImageParent.transform.Find(selectAcquiredName);
                // The old focus is cleared only when its name is non-empty and the object exists
                // in the current grid clone; the tapped copy then gets the focus.
                if (selectAcquiredName != "" && check != null)
                {
                    gridImageParent.transform.Find(selectAcquiredName + "/Flame").gameObject.SetActive(false);
                }
                obj.transform.Find("Flame").gameObject.SetActive(true);
                selectAcquiredName = obj.name;
                // Only the chosen id is stored; the profile image changes when OnTapSetImage calls
                // SetProfileImage.
                selectImageFileId = imageId;
                break;
            case 2:
                // 前選択したものにフォーカスが立っていたら解除する
                var check2 = gridImageUnParent.transform.Find(selectUnacquiredName);
                if (selectUnacquiredName != "" && check2 != null)
                {
                    gridImageUnParent.transform.Find(selectUnacquiredName + "/Flame").gameObject.SetActive(false);
                }
                obj.transform.Find("Flame").gameObject.SetActive(true);
                selectUnacquiredName = obj.name;
                selectUnImageFileId = itemId;
                break;
        }
    }

    // プロフィールアイコン情報
    public void OnTapInfoButton(string name, string caption, string imageUrl)
    {
        // Shows the name, caption and image URL bound when the icon copy was created.
        var popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/IconItemDetailPopup"), null).GetComponent<IconItemDetailPopup>();

        popup.ShowDetailPopup(name, caption, imageUrl);
    }

    // 未獲得アイコン交換ポップアップ
    public void OnTapExchangeIcon(string name, int point, int itemId, string imageUrl)
    {
        // itemId is the dto's MExchangeGetItemId, bound in CreateUnacquiredImage.
        var popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/IconItemExchangePopup"), null).GetComponent<IconItemExchangePopup>();
        popup.ShowProfileIconExchangePopup(name, point, itemId, imageUrl);
    }

    // 称号で絞り込み
    public void SortTitleIcon(List<int> titleList)
    {
        // Closes the filter overlay, resets the scroll as a tab switch does, rebuilds the current
        // tab and lifts the alpha 0 set by OnTapPullDown.
        selectImagePopup.transform.Find("TitleFilter").gameObject.SetActive(false);
        selectImagePopup.transform.Find("Mask").gameObject.SetActive(false);
        selectImagePopup.transform.Find("ExitButton").gameObject.SetActive(true);
        selectImagePopup.transform.Find("CloseZoneButton").gameObject.SetActive(true);
        mScrollPanelView.DisableSpring();
        mScrollPanel.localPosition = new Vector3(mScrollPanel.localPosition.x, 60, mScrollPanel.localPosition.z);
        mScrollPanel_.clipOffset = Vector2.zero;
        SetTitleSortIcon(titleList);
        mScrollPanel.GetComponent<UIPanel>().alpha = 1;
    }


    // 称号で絞り込まれたアイコンをセット
    public void SetTitleSortIcon(List<int> titleList)
    {

        // The filter stays in selectTitleList, so later tab switches rebuild with it until another
        // list replaces it; null or an empty list removes it.
        selectTitleList = titleList;
        SetIcon();
    }

    // 称号リスト解除
    public void onCloseTitleList()
    {
        // Closes the overlay without touching selectTitleList, so the current filter remains.
        selectImagePopup.transform.Find("TitleFilter").gameObject.SetActive(false);
        selectImagePopup.transform.Find("Mask").gameObject.SetActive(false);
        selectImagePopup.transform.Find("ExitButton").gameObject.SetActive(true);
        selectImagePopup.transform.Find("CloseZoneButton").gameObject.SetActive(true);
        mScrollPanel.GetComponent<UIPanel>().alpha = 1;
    }

    /// <summary>
    /// プロフィール画面のプロフィールアイコンに選択アイコンをセット
    /// </summary>
    public void OnTapSetImage()
    {
        // SetProfileImage also copies selectImageFileId into shownImageFileId, so a later
        // OnCloseIconList keeps this choice.
        SetProfileImage();
        StartCoroutine(CloseSelectImagePopup());
    }


    // 登録ボタン選択
    private IEnumerator CloseSelectImagePopup()
    {

        // ポップアップを閉じる
        TweenAlpha alpha = selectImagePopup.gameObject.GetComponent<TweenAlpha>();
        // Reverse of the fade-in; the 0.3 s wait equals the tween duration, so the panels swap
        // once the selector has faded out.
        alpha.style = UITweener.Style.Once;
        alpha.from = 1.0f;
        alpha.to = 0.0f;
        alpha.duration = 0.3f;
        alpha.ResetToBeginning();
        alpha.PlayForward();

        yield return new WaitForSeconds(0.3f);

        selectImagePopup.gameObject.SetActive(false);
        profilePopup.gameObject.SetActive(true);
    }

    /// <summary>
    /// カラーオブジェクトを生成
    /// </summary>
    /// <param name="colorCode">カラーコード</param>
    /// <returns></returns>
    private Color GetColor(string colorCode)
    {
        // The bool result of TryParseHtmlString is discarded, so the caller receives whatever the
        // out value holds.
        Color color;
        ColorUtility.TryParseHtmlString(colorCode, out color);
        return color;
    }

    /// <summary>
    /// プロフィールアイコンポップアップを閉じる
    /// </summary>
    public void OnCloseIconList()
    {
        // Closes at once without the fade. selectImageFileId returns to the image shown on the profile.
        selectImageFileId = shownImageFileId;
        // A later OK therefore sends shownImageFileId through _callback rather than the discarded
        // pick.
        selectImagePopup.gameObject.SetActive(false);
        profilePopup.gameObject.SetActive(true);
    }

    #endregion
}
