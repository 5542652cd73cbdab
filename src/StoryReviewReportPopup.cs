/*
 * Lets the user report another user's review. Awake sets the localized texts, binds each of the
 * four checkbox triggers to OnTapCheckBox with its REPORT_TYPE, and caches the widgets, and
 * ShowPopup then shows the reviewer's name and comment. OnTapCheckBox records the chosen reason as
 * reportType and marks only that box as checked. OnPressOkButton copies the detail text into
 * reportComment and opens a check popup in report mode; isRoll blocks repeated presses until that
 * popup closes, and a true result from it also closes this popup. The getters give out the
 * collected values.
 */
using UnityEngine;

public class StoryReviewReportPopup : MonoBehaviour
{
    private UILabel reviewUserNameLabel;
    private UILabel reviewCommentLabel;
    private UIInput reportCommentInput;
    private UISprite checkBox1;
    private UISprite checkBox2;
    private UISprite checkBox3;
    private UISprite checkBox4;

    private int reviewId = 0;
    /// <summary>
    /// Stays 0 until a checkbox is tapped; after that it is 1 to 4.
    /// </summary>
    private int reportType = 0;
    private string reportComment;
    private string reviewUserName;
    private string reviewComment;

    // 禁止用語正規表現
    private const string PATTERN_SPECIAL = @"[\\ \　\^\.\$\*\?\|\(\)\[\]\{\}\+\-,:;_\&\#\'\""]";

    /// <summary>
    /// Sprite names swapped onto a checkbox to show it checked or unchecked; they must exist in the
    /// sprite atlas.
    /// </summary>
    private const string CHECK_ON_SPRITE_NAME  = "btn_check_on";
    private const string CHECK_OFF_SPRITE_NAME = "btn_check_off";

    /// <summary>
    /// Busy flag read by OnPressOkButton and OnTapCheckBox; it stays true while the check popup is
    /// open and is cleared in that popup's close handler.
    /// </summary>
    private bool isRoll = false;
    private bool isCompleted = false;

    public int ReviewId { get { return reviewId; } }
    public int ReportType { get { return reportType; } }
    public string ReportComment { get { return reportComment; } }
    public string ReviewUserName { get { return reviewUserName; } }
    public string ReviewComment { get { return reviewComment; } }

    /// <summary>
    /// The values 1 to 4 match the numbers OnTapCheckBox stores in reportType.
    /// </summary>
    public enum REPORT_TYPE { SLANDER = 1, OBSCENE, PARSONAL, OTHER } 

    private void Awake()
    {
        transform.Find("Header/Label").GetComponent<UILabel>().text = Message.StoryReviewReportHeaderTitle;
        transform.Find("Message").GetComponent<UILabel>().text = Message.StoryReviewReportUpperLabel;
        transform.Find("MessageUnder").GetComponent<UILabel>().text = Message.StoryReviewReportUnderLabel;

        transform.Find("ReviewBlock/ReviewUserName/Title").GetComponent<UILabel>().text = Message.StoryReviewReportReviewUserTitle;
        transform.Find("ReviewBlock/ReviewComment/Title").GetComponent<UILabel>().text = Message.StoryReviewReportReviewCommentTitle;
        transform.Find("ReportBlock/ReasonLabel").GetComponent<UILabel>().text = Message.StoryReviewReportReasonTitle;
        transform.Find("ReportBlock/ReasonNoteLabel").GetComponent<UILabel>().text = Message.StoryReviewReportReasonNote;
        transform.Find("ReportBlock/ReportType/Type1/Message").GetComponent<UILabel>().text = Message.StoryReviewReportReasonTypeLabel1;
        transform.Find("ReportBlock/ReportType/Type2/Message").GetComponent<UILabel>().text = Message.StoryReviewReportReasonTypeLabel2;
        transform.Find("ReportBlock/ReportType/Type3/Message").GetComponent<UILabel>().text = Message.StoryReviewReportReasonTypeLabel3;
        transform.Find("ReportBlock/ReportType/Type4/Message").GetComponent<UILabel>().text = Message.StoryReviewReportReasonTypeLabel4;

        transform.Find("ReportBlock/DetailLabel").GetComponent<UILabel>().text = Message.StoryReviewReportReasonDetailTitle;


        // The checkbox objects carry both the UIEventTrigger used by SetTapEvent and the UISprite
        // cached below.
        GameObject checkBoxObject1 = transform.Find("ReportBlock/ReportType/Type1/CheckBox").gameObject;
        GameObject checkBoxObject2 = transform.Find("ReportBlock/ReportType/Type2/CheckBox").gameObject;
        GameObject checkBoxObject3 = transform.Find("ReportBlock/ReportType/Type3/CheckBox").gameObject;
        GameObject checkBoxObject4 = transform.Find("ReportBlock/ReportType/Type4/CheckBox").gameObject;

        this.SetTapEvent(checkBoxObject1, REPORT_TYPE.SLANDER);
        this.SetTapEvent(checkBoxObject2, REPORT_TYPE.OBSCENE);
        this.SetTapEvent(checkBoxObject3, REPORT_TYPE.PARSONAL);
        this.SetTapEvent(checkBoxObject4, REPORT_TYPE.OTHER);

        checkBox1 = checkBoxObject1.GetComponent<UISprite>();
        checkBox2 = checkBoxObject2.GetComponent<UISprite>();
        checkBox3 = checkBoxObject3.GetComponent<UISprite>();
        checkBox4 = checkBoxObject4.GetComponent<UISprite>();

        reviewUserNameLabel = transform.Find("ReviewBlock/ReviewUserName/Label").GetComponent<UILabel>();
        reviewCommentLabel  = transform.Find("ReviewBlock/ReviewComment/Label").GetComponent<UILabel>();
        reportCommentInput  = transform.Find("ReportBlock/DetailInput/LabelDetail").GetComponent<UIInput>();

        transform.Find("ButtonRegist").Find("Label").GetComponent<UILabel>().text = Message.StoryReviewReportButtonLabel;
    }

    /// <summary>
    /// Calls rollControl every frame.
    /// </summary>
    private void Update()
    {
        rollControl();
    }

    /// <summary>
    /// Each argument has a default, so calling with none shows empty labels and a review id of 0.
    /// </summary>
    public void ShowPopup(int id = 0, string name = "", string comment = "")
    {
        reviewId = id;
        reviewUserName = name;
        reviewComment = comment;
        SetInfo();
    }

    private void SetInfo()
    {
        reviewUserNameLabel.text = reviewUserName;
        reviewCommentLabel.text = reviewComment;
        // The report detail input accepts at most 1000 characters.
        reportCommentInput.characterLimit = 1000;
        reportCommentInput.keyboardType = UIInput.KeyboardType.Default;
    }

    /// <summary>
    /// The delegate finds OnTapCheckBox by its name string, so renaming that method breaks the
    /// binding, and parameters[0] is its single REPORT_TYPE argument.
    /// </summary>
    private void SetTapEvent(GameObject obj, REPORT_TYPE type)
    {
        UIEventTrigger trigger = obj.GetComponent<UIEventTrigger>();

        // メソッド設定の初期化に使うらしい(参考サイト通り)
        EventDelegate eventD = new EventDelegate(this, "OnTapCheckBox");
        // 型と値を指定
        eventD.parameters[0].value = type;
        // メソッドを追加して、メソッドを実行できるように設定する
        trigger.onClick.Add(eventD);
    }

    private void rollControl()
    {
        if (!isRoll)
        {
            return;
        }
    }

    /// <summary>
    /// isRoll makes a repeated press do nothing until the check popup below has closed.
    /// </summary>
    public void OnPressOkButton()
    {
        if(isRoll == true)
        {
            return;
        }

        isRoll = true;

        // The detail text is copied here, when OK is pressed, not as the user types.
        reportComment = reportCommentInput.value;

        // The close handler frees isRoll again and closes this popup as well only when the check
        // popup's result handler has set isCompleted to true.
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryReview/StoryReviewCheckPopup"), () =>
        {
            this.isRoll = false;
            if (this.isCompleted)
            {
                CommonPopupManager.ClosePopup();
            }        
        });

        popup.GetComponent<StoryReviewCheckPopup>().ShowPopup(StoryReviewCheckPopup.CHECK_TYPE.REPORT_CHECK, (bool flag) =>
        {
            this.isCompleted = flag;
        });
    }

    /// <summary>
    /// Ignored while isRoll is set; otherwise it stores the reason and shows exactly one box as
    /// checked.
    /// </summary>
    public void OnTapCheckBox(REPORT_TYPE type)
    {
        if(isRoll == true)
        {
            return;
        }

        isRoll = true;

        switch (type)
        {
            case REPORT_TYPE.SLANDER:
                // Each case sets reportType to its enum's numeric value, checks its own box and
                // clears the other three.
                reportType = 1;
                checkBox1.GetComponent<UISprite>().spriteName = CHECK_ON_SPRITE_NAME;
                checkBox2.GetComponent<UISprite>().spriteName = CHECK_OFF_SPRITE_NAME;
                checkBox3.GetComponent<UISprite>().spriteName = CHECK_OFF_SPRITE_NAME;
                checkBox4.GetComponent<UISprite>().spriteName = CHECK_OFF_SPRITE_NAME;
                break;

            case REPORT_TYPE.OBSCENE:
                reportType = 2;
                checkBox2.GetComponent<UISprite>().spriteName = CHECK_ON_SPRITE_NAME;
                checkBox1.GetComponent<UISprite>().spriteName = CHECK_OFF_SPRITE_NAME;
                checkBox3.GetComponent<UISprite>().spriteName = CHECK_OFF_SPRITE_NAME;
                checkBox4.GetComponent<UISprite>().spriteName = CHECK_OFF_SPRITE_NAME;
                break;

            case REPORT_TYPE.PARSONAL:
                reportType = 3;
                checkBox3.GetComponent<UISprite>().spriteName = CHECK_ON_SPRITE_NAME;
                checkBox1.GetComponent<UISprite>().spriteName = CHECK_OFF_SPRITE_NAME;
                checkBox2.GetComponent<UISprite>().spriteName = CHECK_OFF_SPRITE_NAME;
                checkBox4.GetComponent<UISprite>().spriteName = CHECK_OFF_SPRITE_NAME;
                break;

            case REPORT_TYPE.OTHER:
                reportType = 4;
                checkBox4.GetComponent<UISprite>().spriteName = CHECK_ON_SPRITE_NAME;
                checkBox1.GetComponent<UISprite>().spriteName = CHECK_OFF_SPRITE_NAME;
                checkBox2.GetComponent<UISprite>().spriteName = CHECK_OFF_SPRITE_NAME;
                checkBox3.GetComponent<UISprite>().spriteName = CHECK_OFF_SPRITE_NAME;
                break;
        }

        isRoll = false;
    }

    /// <summary>
    /// Opens the check prefab in policy mode with no handlers; it is not blocked by isRoll.
    /// </summary>
    public void OnTapHelpButton()
    {
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryReview/StoryReviewCheckPopup"), null).GetComponent<StoryReviewCheckPopup>().ShowPopup(StoryReviewCheckPopup.CHECK_TYPE.REVIEW_POLICY, null);
    }

    /// <summary>
    /// Closes this popup without opening the check step.
    /// </summary>
    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }
}
