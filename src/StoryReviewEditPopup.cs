/*
 * Drives a popup for editing the user's own review of a story: a star rating, a title, a comment
 * and spoiler, share and private flags. Awake caches child objects by path, so it must run before
 * ShowPopup. ShowPopup stores the story id, and SetLayout fills the view from the user's own
 * review data and the master data, loading images through coroutines. The tap and input handlers
 * then update the fields and call ChangeEditButton, which enables the edit button only while the
 * title, the comment and the rating are all set. The edit button opens a check popup, and that
 * popup's result decides whether this popup closes too.
 */
using System;
using UnityEngine;

public class StoryReviewEditPopup : MonoBehaviour
{
    //VIEW PARTS
    private Transform storyBlock;
    private Transform reviewPanel;
    private Transform reviewBlock;
    private Transform profile;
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
    private Vector3 scrollPanelInitalPosition;
    private Transform iconButtons;
    private UISprite spoilSprite;
    private UISprite shareSprite;
    private UISprite privateSprite;

    // DATE FOR DISPLAY
    private int gstoryId;
    private int imageId;
    private string profileEditSprite = "icon_profile";
    private string nickname = "";
    private int ratingNumber = 5;
    private string reviewTitle = "";
    private string reviewComment = "";
    private string introduction = "";
    /// <summary>
    /// The flags hold FLAG_OFF or FLAG_ON. shareFlag is never read from the review data, so it
    /// starts at FLAG_OFF each time the popup opens.
    /// </summary>
    private int spoilFlag;
    private int privateFlag;
    private int shareFlag;
    private int profilePrivateFlag;
    private Color colorPink;
    private Color colorGray;
    private Color colorRed;

    //CONSTANTS
    private const int FLAG_OFF = 0;
    private const int FLAG_ON = 1;
    private const int TITLE_LIMIT = 30;
    private const int COMMENT_LIMIT = 1000;
    /// <summary>
    /// This is the comment label height, in units, that fits without scrolling. At or above this
    /// height, OnChangeComment grows the collider and moves the scroll panel.
    /// </summary>
    private const float DEFAULT_COMMENT_SIZE = 158f;

    //SCROLLPANEL FOR MAIN
    private float scrollPanelBottomY;
    private float scrollPanelSizeY;

    // STATE OF EDIT & INQUIRY
    private bool isEdited;
    private bool isCompleted;

    /// <summary>
    /// Read-only accessors that return the live field values, so they include taps and typing made
    /// after SetLayout ran.
    /// </summary>
    public int GstoryId
    {
        get
        {
            return gstoryId;
        }
    }

    public string Nickname
    {
        get
        {
            return nickname;
        }
    }

    public int RatingNumber
    {
        get
        {
            return ratingNumber;
        }
    }

    public string ReviewTitle
    {
        get
        {
            return reviewTitle;
        }
    }

    public string ReviewComment
    {
        get
        {
            return reviewComment;
        }
    }

    public int SpoilFlag
    {
        get
        {
            return spoilFlag;
        }
    }

    public int PrivateFlag
    {
        get
        {
            return privateFlag;
        }
    }

    private void Awake() { // CACHE
        storyBlock = transform.Find("StoryBlock");
        reviewPanel = transform.Find("RatingNumberBlock/ReviewPanel");
        reviewBlock = transform.Find("ReviewBlock");
        headerLabel = transform.Find("ContentHeader/Label").GetComponent<UILabel>();
        editButton = transform.Find("ContentHeader/EditButton");
        ratingNumLabel = transform.Find("RatingNumberBlock/Label").GetComponent<UILabel>();

        profile = reviewBlock.Find("Profile");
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
        shareSprite = iconButtons.Find("ShareButton").GetComponent<UISprite>();
        privateSprite = iconButtons.Find("PrivateButton").GetComponent<UISprite>();

        colorPink = PortalConfig.COLOR_PINK;
        colorGray = PortalConfig.COLOR_BLUE_GRAY;
        colorRed = PortalConfig.COLOR_PINK_RED;

        scrollPanelInitalPosition = commentScrollPanel.localPosition;
    }

    public void ShowPopup(int id)  // pass target data
    {
        this.gstoryId = id;

        SetLayout();
    }    
    
    public void OnClose()
    {
        CommonPopupManager.ClosePopup();
    }
    /// <summary>
    /// Fills every label and input from the current state. If there is no own-review data, the
    /// field defaults are used: rating 5 and empty strings.
    /// </summary>
    private void SetLayout()
    {
        headerLabel.text = Message.StoryReviewEditHeaderLabel;
        ratingNumLabel.text = Message.StoryReviewCheckStarLabel;
        editButton.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewEditCommentButton;

        // SET DATA
        var data = StoryReviewListDao.OwnReviewDic;
        if (data != null)
        {
            nickname = Convert.ToString(data["nickname"]);
            imageId = Convert.ToInt16(data["image_id"]);
            ratingNumber = Convert.ToInt32(data["rating_number"]);
            // A stored rating of 0 shows as five stars. The tap handlers below only ever set
            // values from 1 to 5.
            if (ratingNumber == 0)
            {
                ratingNumber = 5;
            }
            reviewTitle = Convert.ToString(data["review_title"]);
            reviewComment = Convert.ToString(data["comment"]);
            introduction = Convert.ToString(data["introduction"]);
            spoilFlag = Convert.ToInt32(data["spoil_flag"]);
            privateFlag = Convert.ToInt32(data["private_flag"]);
            profilePrivateFlag = Convert.ToInt32(data["profile_private_flag"]);
        }

        var gstory = MasterDao.MGstoryDao.GetDto(gstoryId);
        // If the story has no master entry, an error message is shown, and both its OK button and
        // its close callback close the popup. The story block is then left unfilled, but the rest
        // of the layout still runs.
        if (gstory == null)
        {
            MessagePopup.Format f = new MessagePopup.Format();
            f.SetButton(Message.OK, () =>
            {
                CommonPopupManager.ClosePopup();
            });
            CommonPopupManager.ShowSmallPopupMessage(Message.DataFileFailed, () =>
            {
                CommonPopupManager.ClosePopup();
            }, 20, f, false, false, "[0e1438]");
        }
        else
        {
            storyBlock.Find("StoryLabel").GetComponent<UILabel>().text = gstory.Name;
            storyBlock.Find("TitleLabel").GetComponent<UILabel>().text = MasterDao.MTitleDao.GetDto(gstory.TitleId).Name;
            // The texture arrives asynchronously. The callback assigns it whenever the download
            // finishes, even after the rest of the layout is done.
            StartCoroutine(
                CommonWebRequest.Texture(
                    gstory.ImgUrl,
                    (texture) =>
                    {
                        storyBlock.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
                    }
                )
            );
        }

        SetReviewPanel();
        var imageUrl = "";
        // An image id of 0 means no profile image. In that case, and when there is no URL, the
        // NoImage object keeps whatever state the prefab gave it.
        if (MasterDao.MProfileImageDao != null && imageId != 0)
        {
            imageUrl = MasterDao.MProfileImageDao.GetProfileImage(imageId);
        }
        if (imageUrl != "")
        {
            profile.Find("Texture/NoImage").gameObject.SetActive(false);
            StartCoroutine(
                CommonWebRequest.Texture(
                   imageUrl,
                   (texture) =>
                   {
                       profile.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
                   }
                )
            );
        }
        // An empty nickname is replaced with a default message. That text then stays in the field
        // and is what the Nickname property returns.
        if (nickname == "")
        {
            nickname = Message.StoryReviewNickname;
        }
        profile.Find("Name").GetComponent<UILabel>().text = nickname;

        titleInput.value = reviewTitle;
        commentInput.value = reviewComment;
        titleInput.characterLimit = TITLE_LIMIT;
        commentInput.characterLimit = COMMENT_LIMIT;

        noTitleLabel.text = Message.StoryReviewEditInitialTitle;
        noCommentLabel.text = Message.StoryReviewEditInitialComment;
        // These placeholders are only switched on here. OnChangeTitle and OnChangeComment hide
        // them once text is typed.
        if (reviewTitle == "")
        {
            noTitleLabel.gameObject.SetActive(true);
        }
        if (reviewComment == "")
        {
            noCommentLabel.gameObject.SetActive(true);
        }

        // The private button uses the red "on" color through the third argument. The share sprite
        // is not recolored here, only when it is tapped.
        ChangeEditButton();
        ChangeButtonColor(spoilSprite, spoilFlag);
        ChangeButtonColor(privateSprite, privateFlag, true);


        spoilSprite.transform.Find("Label").GetComponent<UILabel>().text = Message.Spoil;
        shareSprite.transform.Find("Label").GetComponent<UILabel>().text = Message.Share;
        privateSprite.transform.Find("Label").GetComponent<UILabel>().text = Message.StoryReviewPrivate;

        profile.transform.Find("ProfileEdit").GetComponent<UISprite>().spriteName = profileEditSprite;
    }

    /// <summary>
    /// The close callback reads isCompleted when the check popup closes. The check popup reports
    /// its result through the second callback, and a true result closes this popup as well.
    /// </summary>
    public void OnTapEdit()
    {
        var obj = CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/StoryReview/StoryReviewCheckPopup"),
            () =>
            {
                if (isCompleted)
                {
                    OnClose();
                }
            }
        );
        obj.GetComponent<StoryReviewCheckPopup>().ShowPopup(
            StoryReviewCheckPopup.CHECK_TYPE.REVIEW_CHECK,
            (flag) =>
            {
                isCompleted = flag;
            }
        );
    }

    /// <summary>
    /// Only introduction, profilePrivateFlag and imageId are passed to the profile editor and taken
    /// back. The name label is refreshed from UserDao.NickName, not from the nickname field.
    /// </summary>
    public void OnTapProfile()
    {
        var obj = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ProfileEditPopup"), null);
        obj.GetComponent<ProfileEditPopup>().ShowPopup(
            introduction,
            profilePrivateFlag,
            imageId,
            false,
            (updateIntroduction, updateProfilePrivateFlag, updateImageId) =>
            {
                introduction = updateIntroduction;
                profilePrivateFlag = updateProfilePrivateFlag;
                imageId = updateImageId;
                profile.Find("Name").GetComponent<UILabel>().text = UserDao.NickName;
                string imageUrl = "";
                // Unlike SetLayout, this branch also shows NoImage again when the new image id is
                // 0 or no URL is found.
                if (imageId != 0)
                {
                    imageUrl = MasterDao.MProfileImageDao.GetProfileImage(imageId);
                }
                if (imageUrl != "")
                {
                    profile.Find("Texture/NoImage").gameObject.SetActive(false);
                    StartCoroutine(
                        CommonWebRequest.Texture(
                           imageUrl,
                           (texture) =>
                           {
                               profile.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
                           }
                        )
                    );
                }
                else
                {
                    profile.Find("Texture/NoImage").gameObject.SetActive(true);
                }
            }
        );
    }

    /// <summary>
    /// Each toggle flips between FLAG_ON and FLAG_OFF and recolors only its own button.
    /// </summary>
    public void OnTapSpoilButton()
    {
        spoilFlag = (spoilFlag == FLAG_ON) ? FLAG_OFF : FLAG_ON;
        ChangeButtonColor(spoilSprite, spoilFlag);
    }
 
    public void OnTapShareButton()
    {
        shareFlag = (shareFlag == FLAG_ON) ? FLAG_OFF : FLAG_ON;
        ChangeButtonColor(shareSprite, shareFlag);
    }    

    public void OnTapPrivateButton()
    {
        privateFlag = (privateFlag == FLAG_ON) ? FLAG_OFF : FLAG_ON;
        ChangeButtonColor(privateSprite, privateFlag, true);
    }

    /// <summary>
    /// An "on" flag is pink, or red when privateButtonFlag is set. An "off" flag is always gray.
    /// Any value other than FLAG_ON counts as off.
    /// </summary>
    private void ChangeButtonColor(UISprite sprite, int flag, bool privateButtonFlag = false)
    {
        var colorOn = colorPink;
        var colorOff = colorGray;
        if (privateButtonFlag) { colorOn = colorRed; }

        if (flag == FLAG_ON)
        {
            sprite.color = colorOn;
        }
        else
        {
            sprite.color = colorOff;
        }
    }

    public void OnTapHelpButton()
    {
        CommonPopupManager.ShowPopup(
            Resources.Load<GameObject>("Prefabs/Popup/StoryReview/StoryReviewCheckPopup"),
            null
        ).GetComponent<StoryReviewCheckPopup>().ShowPopup(
            StoryReviewCheckPopup.CHECK_TYPE.REVIEW_POLICY,
            null
        );
    }

    /// <summary>
    /// Called when the title input changes. It keeps reviewTitle in step with the input and
    /// re-evaluates the edit button.
    /// </summary>
    public void OnChangeTitle()
    {
        if (titleInput.value.Length <= 0)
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
    /// Called when the comment input changes. It updates the character count, then resizes the tap
    /// collider and scrolls the panel to follow the label's new height.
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
        wordCount.text = string.Format(Message.StoryReviewEditCommentChar, commentInput.value.Length);

        ChangeEditButton();

        var commentSizeY = commentLabel.GetComponent<UIWidget>().localSize.y;
        // If the height is unchanged since the last handled change, the layout work is skipped.
        // Typing that does not add or remove a line costs nothing.
        if (commentSizeY == scrollPanelSizeY)
        {
            return;
        }

        UIPanel scrollPanel = commentScrollPanel.GetComponent<UIPanel>();
        // Short comments keep a fixed 158-unit collider centred at -79, which covers 0 to -158.
        // The panel and its clip offset are reset to their start.
        if (commentSizeY < DEFAULT_COMMENT_SIZE)
        {
            commentCollider.center = new Vector3(0, -79f, 0f);
            commentCollider.size = new Vector3(commentCollider.size.x, DEFAULT_COMMENT_SIZE, commentCollider.size.z);
            commentScrollPanel.localPosition = scrollPanelInitalPosition;
            scrollPanel.clipOffset = Vector2.zero;
            scrollPanelBottomY = scrollPanelInitalPosition.y;
        }
        else
        {
            // The collider spans from the label origin down to -commentSizeY, so every wrapped
            // line can be tapped.
            commentCollider.center = new Vector3(0, -commentSizeY / 2f, 0f);
            commentCollider.size = new Vector3(commentCollider.size.x, commentSizeY, commentCollider.size.z);
            //next panel bottom
            if (commentScrollPanel.localPosition.y < scrollPanelBottomY)
            {
                return;
            }
            // The panel is moved up by diff and its clip is offset down by the same amount. The
            // visible window stays in place while the text moves up, which keeps the bottom lines
            // in view. For example, a height of 200 gives a diff of 42, a clipOffset of (0, -42)
            // and a bottom of initial y + 42.
            float diff = commentSizeY - DEFAULT_COMMENT_SIZE;
            commentScrollPanel.localPosition = new Vector3(scrollPanelInitalPosition.x, scrollPanelInitalPosition.y + diff, 0f);
            scrollPanel.clipOffset = new Vector2(0, -diff);
            scrollPanelBottomY = scrollPanelInitalPosition.y + diff;
        }
        scrollPanelSizeY = commentSizeY;

    }

    /// <summary>
    /// The button is disabled whenever the comment, the title or the rating is empty or zero. The
    /// enable branch runs only while isEdited is false, so repeated valid edits don't restyle the
    /// button. A later invalid edit resets isEdited.
    /// </summary>
    private void ChangeEditButton()
    {
        var note = reviewBlock.Find("Note").gameObject;
        note.GetComponent<UILabel>().text = Message.StoryReviewEditNote;

        if ((commentInput.value.Length == 0)
            || (titleInput.value.Length == 0)
            || (ratingNumber == 0)
            )
        {
            editButton.GetComponent<UISprite>().color = colorGray;
            editButton.Find("Label").GetComponent<UILabel>().color = PortalConfig.COLOR_WHITE;
            editButton.GetComponent<BoxCollider>().enabled = false;
            note.SetActive(true);

            isEdited = false;
        }
        else if(!isEdited)
        {
            editButton.GetComponent<UISprite>().color = PortalConfig.COLOR_WHITE;
            editButton.Find("Label").GetComponent<UILabel>().color = colorPink;
            editButton.GetComponent<BoxCollider>().enabled = true;
            note.SetActive(false);

            isEdited = true;
        }
    }

    /// <summary>
    /// The values 0 to 5 match star counts. SetReviewPanel uses each value as the threshold a star
    /// must exceed to be filled.
    /// </summary>
    public enum rating
    {
        RATING0,
        RATING1,
        RATING2,
        RATING3,
        RATING4,
        RATING5
    }

    /// <summary>
    /// Star 1 always sets the rating to 1, so the rating can never drop below 1 through taps.
    /// </summary>
    public void OnTapReviewButton1()
    {
        ratingNumber = (int)rating.RATING1;
        SetReviewPanel();
    }

    public void OnTapReviewButton2()
    {
        // Tapping the star that matches the current rating lowers the rating by one. For example,
        // with a rating of 2, tapping star 2 gives 1, and tapping it again gives 2.
        if (ratingNumber == (int)rating.RATING2)
        {
            ratingNumber = (int)rating.RATING1;
        }
        else
        {
            ratingNumber = (int)rating.RATING2;
        }
        SetReviewPanel();
    }

    public void OnTapReviewButton3()
    {
        if (ratingNumber == (int)rating.RATING3)
        {
            ratingNumber = (int)rating.RATING2;
        }
        else
        {
            ratingNumber = (int)rating.RATING3;
        }
        SetReviewPanel();
    }

    public void OnTapReviewButton4()
    {
        if (ratingNumber == (int)rating.RATING4)
        {
            ratingNumber = (int)rating.RATING3;
        }
        else
        {
            ratingNumber = (int)rating.RATING4;
        }
        SetReviewPanel();
    }

    public void OnTapReviewButton5()
    {
        if (ratingNumber == (int)rating.RATING5)
        {
            ratingNumber = (int)rating.RATING4;
        }
        else
        {
            ratingNumber = (int)rating.RATING5;
        }
        SetReviewPanel();
    }

    /// <summary>
    /// Star n is filled when ratingNumber &gt; n-1. For example, a rating of 3 fills stars 1 to 3
    /// and empties stars 4 and 5. The edit button is then re-checked.
    /// </summary>
    private void SetReviewPanel()
    {
        // SET FILL AMOUNT
        SetFillAmount(reviewPanel.Find("Review1/Filled").GetComponent<UISprite>(), rating.RATING0);
        SetFillAmount(reviewPanel.Find("Review2/Filled").GetComponent<UISprite>(), rating.RATING1);
        SetFillAmount(reviewPanel.Find("Review3/Filled").GetComponent<UISprite>(), rating.RATING2);
        SetFillAmount(reviewPanel.Find("Review4/Filled").GetComponent<UISprite>(), rating.RATING3);
        SetFillAmount(reviewPanel.Find("Review5/Filled").GetComponent<UISprite>(), rating.RATING4);
        
        ChangeEditButton();
    }

    private void SetFillAmount(UISprite sprite, rating review)
    {
        float fillAmount = 0f;
        // The fill is all or nothing: each star is either full or empty, never partly filled.
        fillAmount = (ratingNumber > (int)review) ? 1f : 0f;
        sprite.fillAmount = fillAmount;
    }

    /// <summary>
    /// Asks for confirmation before leaving the app. Yes closes the message and opens the inquiry
    /// page in the external browser, with the stored UID value as the query parameter. No only
    /// closes the message.
    /// </summary>
    public void OnInquiryButton()
    {
        MessagePopup.Format f = new MessagePopup.Format();
        f.SetButton(Message.Yes, () =>
        {
            CommonPopupManager.ClosePopup();
            var inquiryUrl = $"https://support.example/ggl/view_inquire.php?d={SolteDor.VCPermanentData.GetData(SolteDor.VCPermanentData.KEY.UID)}";
            Application.OpenURL(inquiryUrl);
        }, Message.No, () =>
        {
            CommonPopupManager.ClosePopup();
        });

        CommonPopupManager.ShowSmallPopupMessage(Message.ExternalBrowserMessage, null, 20, f, false, false, "[0e1438]");
    }
}
