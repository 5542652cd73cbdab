/*
 * Lets the user write a review for one story: a star rating, a title, a comment, and spoiler and
 * private toggles. ShowPopup stores the story id, the starting rating and an optional callback,
 * then SetLayout fills the story block from master data, loads its image, clears the title and
 * comment and draws the stars. Star taps, input change events and toggle taps each update a field
 * and then call ChangeEditButton, which enables the edit button only while the title, comment and
 * rating are all non-empty or nonzero. Tapping edit opens a check popup; its result goes into
 * isCompleted, and when that popup closes with true, the callback gets true and this popup closes.
 * Awake caches every widget, so it must run before ShowPopup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StoryReviewEditWidePopup : MonoBehaviour
{
    private Transform storyBlock;
    private Transform reviewPanel;
    private Transform reviewBlock;
    private UILabel headerLabel;
    private Transform editButton;
    private UILabel ratingNumLabel;
    private Transform commentScrollPanel;

    private UILabel titleLabel;
    private UILabel noTitleLabel;
    private UIInput titleInput;
    private UILabel commentLabel;
    private UILabel noCommentLabel;
    private UIInput commentInput;
    private UILabel wordCount;
    private BoxCollider commentCollider;
    /// <summary>
    /// Captured once in Awake; the comment panel goes back to this position whenever the text fits
    /// the default height, and every shifted position is measured from it.
    /// </summary>
    private Vector3 scrollPanelInitalPosition;

    private Transform iconButtons;
    private UISprite spoilSprite;
    private UISprite privateSprite;

    private int gstoryId;
    private string nickname = "";
    private int ratingNumber = 0;
    private string reviewTitle = "";
    private string reviewComment = "";
    /// <summary>
    /// spoilFlag and privateFlag hold FLAG_OFF or FLAG_ON; SetLayout does not reset them, so a
    /// second ShowPopup on the same instance keeps the previous toggles.
    /// </summary>
    private int spoilFlag = 0;
    private int privateFlag = 0;
    private Color colorPink;
    private Color colorGray;
    private Color colorRed;

    private const int FLAG_OFF = 0;
    private const int FLAG_ON  = 1;
    private const int TITLE_LIMIT = 30;
    private const int COMMENT_LIMIT = 1000;
    /// <summary>
    /// Visible height of the comment area; a label shorter than this is not scrolled, and the
    /// collider keeps this height.
    /// </summary>
    private const float DEFAULT_COMMENT_SIZE = 158f;

    /// <summary>
    /// Panel y set by the last automatic scroll adjustment; a lower current y means the panel was
    /// moved since then.
    /// </summary>
    private float scrollPanelBottomY;
    /// <summary>
    /// Label height at the last finished layout pass, so OnChangeComment can skip the work when the
    /// height has not changed.
    /// </summary>
    private float scrollPanelSizeY;

    /// <summary>
    /// True while the edit button shows its enabled look, so that look is applied only on the
    /// change from disabled to enabled.
    /// </summary>
    private bool isEdited = false;
    /// <summary>
    /// Written by the check popup's result handler and read in its close handler in OnTapEdit.
    /// </summary>
    private bool isCompleted = false;
    private System.Action<bool> callback;

    public int GstoryId { get { return gstoryId; } }
    public string Nickname { get { return nickname; } }
    public int RatingNumber { get { return ratingNumber; } }
    public string ReviewTitle { get { return reviewTitle; } }
    public string ReviewComment { get { return reviewComment; } }
    public int SpoilFlag { get { return spoilFlag; } }
    public int PrivateFlag { get { return privateFlag; } }

    /// <summary>
    /// Every path must match the prefab hierarchy; Transform.Find returns null for a missing child,
    /// and the chained GetComponent then throws.
    /// </summary>
    private void Awake()
    {
        storyBlock = transform.Find("StoryBlock");
        reviewPanel = transform.Find("RatingNumberBlock/ReviewPanel");

        reviewBlock = transform.Find("ReviewBlock");
        headerLabel = transform.Find("ContentHeader/Label").GetComponent<UILabel>();
        editButton = transform.Find("ContentHeader/EditButton");
        ratingNumLabel = transform.Find("RatingNumberBlock/Label").GetComponent<UILabel>();
        titleLabel = reviewBlock.Find("ReviewTitle/Label").GetComponent<UILabel>();
        noTitleLabel = reviewBlock.Find("ReviewTitle/NoLabel").GetComponent<UILabel>();
        titleInput = titleLabel.GetComponent<UIInput>();
        commentScrollPanel = reviewBlock.Find("ReviewComment/ScrollPanel");
        commentLabel = commentScrollPanel.Find("Comment").GetComponent<UILabel>();
        noCommentLabel = commentScrollPanel.Find("NoComment").GetComponent<UILabel>();
        commentCollider = commentLabel.GetComponent<BoxCollider>();
        commentInput = commentLabel.GetComponent<UIInput>();
        wordCount = reviewBlock.Find("ReviewComment/WordCount").GetComponent<UILabel>();
        iconButtons = reviewBlock.Find("IconButtons");
        spoilSprite = iconButtons.Find("SpoilButton").GetComponent<UISprite>();
        privateSprite = iconButtons.Find("PrivateButton").GetComponent<UISprite>();

        colorPink = PortalConfig.COLOR_PINK;
        colorGray = PortalConfig.COLOR_BLUE_GRAY;
        colorRed = PortalConfig.COLOR_PINK_RED;

        scrollPanelInitalPosition = commentScrollPanel.localPosition;
    }

    /// <summary>
    /// The callback is optional, and it is only ever invoked with true, from the close handler set
    /// up in OnTapEdit.
    /// </summary>
    public void ShowPopup(int id, int rating, System.Action<bool> pCallback = null)
    {
        gstoryId = id;
        ratingNumber = rating;
        callback = pCallback;

        SetLayout();
    }

    public void OnClose()
    {
        CommonPopupManager.ClosePopup();
    }

    /// <summary>
    /// If the story is missing from master data, an error popup is shown, but the steps after the
    /// if/else still run and set up the inputs and buttons.
    /// </summary>
    private void SetLayout()
    {
        headerLabel.text = Message.StoryReviewEditHeaderLabel;
        ratingNumLabel.text = Message.StoryReviewCheckStarLabel;
        editButton.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewEditCommentButton;
        reviewComment = "";
        reviewTitle   = "";

        MGstoryDto gStoryDto = MasterDao.MGstoryDao.GetDto(gstoryId);
        if (gStoryDto == null)
        {
            MessagePopup.Format format = new MessagePopup.Format();
            format.SetButton(Message.OK, () =>
            {
                CommonPopupManager.ClosePopup();
            });
            CommonPopupManager.ShowSmallPopupMessage(Message.DataFileFailed, () =>
            {
                CommonPopupManager.ClosePopup();
            }, format: format);
        }
        else
        {
            storyBlock.Find("StoryLabel").GetComponent<UILabel>().text = gStoryDto.Name;
            storyBlock.Find("TitleLabel").GetComponent<UILabel>().text = MasterDao.MTitleDao.GetDto(gStoryDto.TitleId).Name;

            // The texture is assigned later, when the web request coroutine calls back.
            StartCoroutine(CommonWebRequest.Texture(gStoryDto.ImgUrl, (Texture2D texture) =>
            {
                storyBlock.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
            }));
        }

        // Draws the stars for the rating given to ShowPopup and refreshes the edit button state.
        SetReviewPanel();
        titleInput.characterLimit = TITLE_LIMIT;
        commentInput.characterLimit = COMMENT_LIMIT;
        noTitleLabel.text = Message.StoryReviewEditInitialTitle;
        noCommentLabel.text = Message.StoryReviewEditInitialComment;

        // Both texts were cleared at the top of this method, so at this point both placeholder
        // labels are shown.
        if (reviewTitle == "")
        {
            noTitleLabel.gameObject.SetActive(true);
        }
        if (reviewComment == "")
        {
            noCommentLabel.gameObject.SetActive(true);
        }

        ChangeEditButton();

        ChangeButtonColor(spoilSprite, spoilFlag);
        ChangeButtonColor(privateSprite, privateFlag, true);
        spoilSprite.transform.Find("Label").GetComponent<UILabel>().text = Message.Spoil;
        privateSprite.transform.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewPrivate;
    }

    /// <summary>
    /// The close handler of the check popup reads isCompleted, which the result handler below sets;
    /// only a true result passes true to the callback and closes this popup as well.
    /// </summary>
    public void OnTapEdit()
    {
        GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryReview/StoryReviewCheckWidePopup"), () =>
        {
            if(isCompleted)
            {
                if(callback != null) callback(true);
                OnClose();
            }
        });

        popup.GetComponent<StoryReviewCheckPopup>().ShowPopup(StoryReviewCheckPopup.CHECK_TYPE.REVIEW_CHECK, (bool flag) =>
        {
            this.isCompleted = flag;
        });
    }

    /// <summary>
    /// Toggles between FLAG_OFF and FLAG_ON and recolours the button to match.
    /// </summary>
    public void OnTapSpoilButton()
    {
        spoilFlag = (spoilFlag == FLAG_ON)? FLAG_OFF : FLAG_ON;
        ChangeButtonColor(spoilSprite, spoilFlag);
    }

    public void OnTapPrivateButton()
    {
        privateFlag = (privateFlag == FLAG_ON) ? FLAG_OFF : FLAG_ON;
        ChangeButtonColor(privateSprite, privateFlag, true);
    }

    /// <summary>
    /// When on, the spoiler button turns pink and the private button turns red; both turn gray when
    /// off.
    /// </summary>
    private void ChangeButtonColor(UISprite sprite, int flag, bool privateButtonFlag = false)
    {
        Color onColor = colorPink;
        Color offColor = colorGray;

        if (privateButtonFlag == true)
        {
            onColor = colorRed;
        }

        sprite.color = (flag == FLAG_ON) ? onColor : offColor;
    }

    public void OnTapHelpButton()
    {
        // Opens the same check prefab in policy mode with no close or result handler.
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryReview/StoryReviewCheckWidePopup"), null).GetComponent<StoryReviewCheckPopup>().ShowPopup(StoryReviewCheckPopup.CHECK_TYPE.REVIEW_POLICY, null);
    }
    
    /// <summary>
    /// Shows the placeholder while the input is empty, keeps reviewTitle in step with it and
    /// re-evaluates the edit button.
    /// </summary>
    public void OnChangeTitle()
    {
        if(titleInput.value.Length <= 0)
        {
            noTitleLabel.gameObject.SetActive(true);
        }
        else
        {
            noTitleLabel.gameObject.SetActive(false);
        }

        reviewTitle = titleInput.value;
        ChangeEditButton();
    }

    /// <summary>
    /// Runs on each comment change: it updates the placeholder, the stored text and the counter,
    /// then fits the collider and scroll panel to the new label height so the newest line stays in
    /// view.
    /// </summary>
    public void OnChangeComment()
    {
        if (commentInput.value.Length <= 0)
        {
            noCommentLabel.gameObject.SetActive(true);
        }
        else
        {
            noCommentLabel.gameObject.SetActive(false);
        }

        reviewComment = commentInput.value;
        // Counts raw characters of the input; characterLimit caps it at COMMENT_LIMIT.
        wordCount.text = string.Format(Message.StoryReviewEditCommentChar, commentInput.value.Length);

        ChangeEditButton();

        float nowLabelSizeY = commentLabel.GetComponent<UIWidget>().localSize.y;

        // No height change means no new line was added or removed, so the layout from the last
        // pass still fits.
        if (nowLabelSizeY == scrollPanelSizeY)
        {
            return;
        }

        UIPanel scrollPanel = commentScrollPanel.GetComponent<UIPanel>();

        // The text fits: the collider keeps the default 158 height centred at -79, so it spans 0
        // to -158 below the label's top, and the panel and clip offset go back to their initial
        // state.
        if (nowLabelSizeY < DEFAULT_COMMENT_SIZE)
        {
            commentCollider.center = new Vector3(0f, -79f, 0f);
            commentCollider.size = new Vector3(commentCollider.size.x, DEFAULT_COMMENT_SIZE, commentCollider.size.z);
            commentScrollPanel.localPosition = scrollPanelInitalPosition;
            scrollPanel.clipOffset = Vector2.zero;
            scrollPanelBottomY = scrollPanelInitalPosition.y;
        }
        else
        {
            // The collider grows to the full label height, centred at half of it below the top, so
            // taps anywhere on the text reach the input.
            commentCollider.center = new Vector3(0f, -nowLabelSizeY / 2, 0f);
            commentCollider.size = new Vector3(commentCollider.size.x, nowLabelSizeY, commentCollider.size.z);
            // スクロールの移動直後に呼び出された場合ここで終了
            if (commentScrollPanel.localPosition.y < scrollPanelBottomY)
            {
                return;
            }

            // The panel is raised by the overflow and the clip offset lowered by the same amount,
            // so the clip stays in place and shows the bottom; e.g. height 200 gives 42, panel y =
            // initial + 42, clipOffset y = -42.
            float outsideSize = nowLabelSizeY - DEFAULT_COMMENT_SIZE;
            commentScrollPanel.localPosition = new Vector3(scrollPanelInitalPosition.x, scrollPanelInitalPosition.y + outsideSize, 0f);
            scrollPanel.clipOffset = new Vector2(0f, -outsideSize);
            scrollPanelBottomY = scrollPanelInitalPosition.y + outsideSize;
        }

        // Only stored after a full pass; the early return above leaves it unchanged, so the next
        // change recomputes.
        scrollPanelSizeY = nowLabelSizeY;
    }

    /// <summary>
    /// The edit button is disabled (gray, white label, collider off, note shown) if the comment,
    /// the title or the rating is empty or zero; otherwise it becomes white with a pink label and
    /// its collider on.
    /// </summary>
    private void ChangeEditButton()
    {
        GameObject note = reviewBlock.Find("Note").gameObject;
        note.GetComponent<UILabel>().text = Message.StoryReviewEditNote;

        if (commentInput.value.Length == 0 || titleInput.value.Length == 0 || ratingNumber == 0)
        {
            editButton.GetComponent<UISprite>().color = colorGray;
            editButton.Find("Label").GetComponent<UILabel>().color = PortalConfig.COLOR_WHITE;
            (editButton.GetComponent<BoxCollider>() as Collider).enabled = false;
            note.SetActive(true);

            isEdited = false;
        }
        else
        {
            // Enabling is done only on the change from disabled, which isEdited tracks.
            if (isEdited == false)
            {
                editButton.GetComponent<UISprite>().color = PortalConfig.COLOR_WHITE;
                editButton.Find("Label").GetComponent<UILabel>().color = colorPink;
                (editButton.GetComponent<BoxCollider>() as Collider).enabled = true;

                note.SetActive(false);
                isEdited = true;
            }
        }
    }

    /// <summary>
    /// Each value equals the number of filled stars it stands for.
    /// </summary>
    public enum rating  { RATING0 = 0, RATING1, RATING2, RATING3, RATING4, RATING5 };

    /// <summary>
    /// Star 1 always sets the rating to 1, so taps never bring the rating back to 0.
    /// </summary>
    public void OnTapReviewButton1()
    {
        ratingNumber = (int)rating.RATING1;
        SetReviewPanel();
    }

    public void OnTapReviewButton2()
    {
        // Tapping the star equal to the current rating lowers it by one; e.g. at 2, tapping star 2
        // gives 1, and at 4, tapping star 2 gives 2.
        ratingNumber = (ratingNumber == (int)rating.RATING2) ? (int)rating.RATING1 : (int)rating.RATING2;
        SetReviewPanel();
    }

    public void OnTapReviewButton3()
    {
        ratingNumber = (ratingNumber == (int)rating.RATING3) ? (int)rating.RATING2 : (int)rating.RATING3;
        SetReviewPanel();
    }

    public void OnTapReviewButton4()
    {
        ratingNumber = (ratingNumber == (int)rating.RATING4) ? (int)rating.RATING3 : (int)rating.RATING4;
        SetReviewPanel();
    }

    public void OnTapReviewButton5()
    {
        ratingNumber = (ratingNumber == (int)rating.RATING5) ? (int)rating.RATING4 : (int)rating.RATING5;
        SetReviewPanel();
    }

    /// <summary>
    /// Star n is passed threshold n-1, so it is filled when the rating is at least n.
    /// </summary>
    private void SetReviewPanel()
    {
        SetFillAmount(reviewPanel.Find("Review1/Filled").GetComponent<UISprite>(), rating.RATING0);
        SetFillAmount(reviewPanel.Find("Review2/Filled").GetComponent<UISprite>(), rating.RATING1);
        SetFillAmount(reviewPanel.Find("Review3/Filled").GetComponent<UISprite>(), rating.RATING2);
        SetFillAmount(reviewPanel.Find("Review4/Filled").GetComponent<UISprite>(), rating.RATING3);
        SetFillAmount(reviewPanel.Find("Review5/Filled").GetComponent<UISprite>(), rating.RATING4);

        ChangeEditButton();
    }

    private void SetFillAmount(UISprite sprite, rating review)
    {
        float amount = 0;
        // Fully filled or empty, never partial; e.g. at rating 3, thresholds 0, 1 and 2 fill stars
        // 1 to 3, and thresholds 3 and 4 leave stars 4 and 5 empty.
        amount = (ratingNumber > (int)review) ? 1f : 0f;
        sprite.fillAmount = amount;
    }

    /// <summary>
    /// Asks for confirmation first; Yes closes the message and opens the inquiry page in the
    /// external browser with the stored UID as a query parameter, and No only closes the message.
    /// </summary>
    public void OnInquiryButton()
    {
        MessagePopup.Format format = new MessagePopup.Format();
        format.SetButton(Message.Yes, () =>
        {
            CommonPopupManager.ClosePopup();
            Application.OpenURL(string.Format("https://support.example/ggl/view_inquire.php?d={0}", SolteDor.VCPermanentData.GetData(SolteDor.VCPermanentData.KEY.UID)));
        },
        Message.No, () =>
        {
            CommonPopupManager.ClosePopup();
        });
        CommonPopupManager.ShowSmallPopupMessage(Message.ExternalBrowserMessage, null, format: format);
    }
}
