/*
 * Lets the player enter two name parts, or fill both from random samples, and posts them to
 * post_profile_api.php. OK is guarded by isRoll, so repeat taps are ignored until the error popup
 * closes or the request gives an empty response. Validation reads the two label texts and requires
 * 1 to 5 characters and none of the listed special characters before UserDao is updated and the
 * request runs. A successful response closes the popup and moves to the play scene, while the
 * close button reloads the scene saved in session data.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Text.RegularExpressions;
using System.Text;

public class NameInputPopup : MonoBehaviour {
    [SerializeField]
    private UILabel firstName;
    [SerializeField]
    private UILabel lastName;
    [SerializeField]
    private UIInput firstNameInput;
    [SerializeField]
    private UIInput lastNameInput;
    [SerializeField]
    private GameObject ButtonOk;
    [SerializeField]
    private GameObject ButtonSample;

    //ハードコードされていた文言用
    [SerializeField]
    private UILabel NameTitleLabel;
    [SerializeField]
    private UILabel NameWarnLabel;
    [SerializeField]
    private UILabel NoticeLabel;
    [SerializeField]
    private UILabel NameFirstLabel; //せい
    [SerializeField]
    private UILabel NameLastLabel;  //めい


    private List<string> sampleLastNameList = null;
    private List<string> sampleFirstNameList = null;

    private bool isNameRegistSuccess = true;
    /// <summary>
    /// Any one of these characters rejects a name: backslash, ASCII space (U+0020), full-width
    /// space (U+3000), ^ . $ * ? | ( ) [ ] { } + - , : ; _ &amp; # ' and the double quote.
    /// </summary>
    private const string PATTERN_SPECIAL = @"[\\\u0020\u3000\^\.\$\*\?\|\(\)\[\]\{\}\+\-,:;_\&\#\'\""]";
    /// <summary>
    /// This is zero until OnPressOkButton sets it to 5. Any checkName call made before that rejects
    /// every non-empty name.
    /// </summary>
    private uint MAX_CHAR_CAPITAL;

    private Color NameTextColor = new Color(255f, 255f, 255f, 1f);

    private void Awake() {

        NameTitleLabel.text = Message.NameTitle;
        NameFirstLabel.text = Message.FirstName;
        NameLastLabel.text = Message.LastName;
        NameWarnLabel.text = Message.NameWarn;

        // When the feature is disabled, the notice label keeps the prefab's text.
        if (MasterDao.FunctionDao.isEnableBeginnerReading()) {

            NoticeLabel.text = Message.NameNotice;
        }

        ButtonOk.transform.Find("Label").GetComponent<UILabel>().text = Message.OK;
        ButtonSample.transform.Find("Label").GetComponent<UILabel>().text = Message.Randum;
    }

    // Use this for initialization
    void Start () {
        firstName.text = "";
        firstName.color = NameTextColor;
        lastName.text = "";
        lastName.color = NameTextColor;
        // Matches the 5-character limit that checkName enforces.
        firstNameInput.characterLimit = 5;
        lastNameInput.characterLimit = 5;
        firstNameInput.keyboardType = UIInput.KeyboardType.Default;
        lastNameInput.keyboardType = UIInput.KeyboardType.Default;
    }

    // Update is called once per frame
    void Update () {
		rollControl();
	}

    /// <summary>
    /// Set on the first OK tap. It is cleared when the error popup closes or the response is empty.
    /// </summary>
    bool isRoll = false;    // 連打対策フラグ
    int timeRoll = 0;       // ロール制御
    
	void rollControl(){
	}

    public void OnPressOkButton() {

        // 連打対策
        if (isRoll) {
            return;
        }
        isRoll = true;

        isNameRegistSuccess = true;
        MAX_CHAR_CAPITAL = 5;
        // The non-short-circuit & runs both checks, so each invalid name gets logged. Example:
        // "田中" and "結衣" pass, while an empty field or "a b" fails.
        if (!(checkName(lastName.text) & checkName(firstName.text))) {
            // isRoll is released only when the error popup's callback runs.
            CommonPopupManager.ShowSmallPopupMessage(Message.NameInputError, () => { 
                isRoll = false; 
            });
            return;
        }

        UserDao.lastName = firstName.text;
        UserDao.firstName = lastName.text;

        Dictionary<string, object> sendDic = new Dictionary<string, object> {
            { "first_name", UserDao.FirstName },
            { "last_name", UserDao.LastName }
        };
        StartCoroutine(Using(sendDic));
    }

    public bool checkName(string name) {
        // Length counts UTF-16 chars, so a 5-kanji name passes while 6 ASCII letters fail.
        if(name.Length == 0 || name.Length > MAX_CHAR_CAPITAL) {
            Debug.Log("文字の長さが不正です : " + name);

            return false;
        }
        if (Regex.IsMatch(name, PATTERN_SPECIAL)) {
            Debug.Log("不正です : " + name);

            return false;
        }
        return true;
    }

    //入力された文字列が適正かどうかチェックする。半角のみOKで全角はNGとする
    public bool checkNameWidth(string name)
    {

        // ASCII text uses one UTF-8 byte per char, so the lengths match: "abc" gives 3 and 3. A
        // full-width char such as "あ" takes 3 bytes, so 1 differs from 3 and the name is rejected.
        if (name.Length != Encoding.GetEncoding("utf-8").GetByteCount(name))
        {

            Debug.Log("不適正な名前「全角の名前」です(翻訳版) : " + name);

            return false;
        }
        else
        {
            Debug.Log("適正な名前です「半角かどうかチェック」(翻訳版) : " + name);

            return true;
        }

    }

    public IEnumerator Using(Dictionary<string, object> sendDic) {
        string responseData = "";
        IEnumerator process = CommonWebRequest.Api("/api/post_profile_api.php", sendDic, (string response) => {
            responseData = response;
        });
        // Steps the request once per frame, and the response callback fills responseData.
        while (process.MoveNext()) {
            yield return null;
        }
        // A null or empty response re-enables OK so the player can retry. On success, isRoll stays
        // set while the popup closes and the scene changes.
        if (string.IsNullOrEmpty(responseData)) {
            isRoll = false;
            yield break;
        }
        CommonPopupManager.ClosePopup();
		CommonSceneManager.GotoPlayScene(this);
    }
    
    public void OnPressSampleButton() {
        // The lists are built on the first tap only and reused afterwards.
        if (sampleLastNameList == null || sampleFirstNameList == null) {
            sampleLastNameList = new List<string>();
            sampleFirstNameList = new List<string>();
            // せい
            sampleFirstNameList.Add("立花");
            sampleFirstNameList.Add("水野");
            sampleFirstNameList.Add("工藤");
            sampleFirstNameList.Add("田中");
            sampleFirstNameList.Add("青山");
            sampleFirstNameList.Add("森川");
            sampleFirstNameList.Add("原田");
            sampleFirstNameList.Add("菊川");
            sampleFirstNameList.Add("守山");
            sampleFirstNameList.Add("嶋田");

            // めい
            sampleLastNameList.Add("香澄");
            sampleLastNameList.Add("結衣");
            sampleLastNameList.Add("沙良");
            sampleLastNameList.Add("あおい");
            sampleLastNameList.Add("綾子");
            sampleLastNameList.Add("千尋");
            sampleLastNameList.Add("萌");
            sampleLastNameList.Add("ゆみ");
            sampleLastNameList.Add("麻美");
            sampleLastNameList.Add("なつみ");
        }

        // The int overload excludes the upper bound, so indices run from 0 to 9 for the 10
        // entries.
        int randomFirst = UnityEngine.Random.Range(0,sampleFirstNameList.Count);
        int randomLast = UnityEngine.Random.Range(0, sampleLastNameList.Count);

        // The two parts are picked independently of each other.
        firstNameInput.text = sampleFirstNameList[randomFirst];
        lastNameInput.text = sampleLastNameList[randomLast];
    }

    //名前変更ポップアップからプレイへ戻る用
    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
        // Loads the scene stored in session data, or HomeScene when none is stored.
        StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get <SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));
    }
    
}
