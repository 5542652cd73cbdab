/*
 * Shows a confirmation popup that checks a review, a profile edit or a review report with the
 * server before it is registered, or shows a review or profile policy text. ShowPopup records the
 * check type, copies the entered values from whichever source popup is open in the scene into
 * fields, and starts checkTask. checkTask posts those values to the check endpoint and stores
 * result_code and review_policy. Show then activates the panel for the type, and the result code
 * decides the note text and whether the register button responds. OnRegistButton posts the same
 * stored fields to the type's own endpoint, then shows a completion message whose handler calls
 * the callback and closes the popup, so the fields must not change between check and register.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class StoryReviewCheckPopup : MonoBehaviour
{
	/// <summary>
	/// The numeric value of each member is sent to the server as check_type in checkTask, so the
	/// numbers must match what the check endpoint expects. The two policy members gather no input
	/// and only show the returned policy text.
	/// </summary>
	public enum CHECK_TYPE
	{
		REVIEW_CHECK = 1,
		REVIEW_POLICY = 2,
		PROFILE_CHECK = 3,
		PROFILE_POLICY = 4,
		REPORT_CHECK = 5
	}

	/// <summary>
	/// Values of result_code in the check response; the Show* methods switch on them to pick the
	/// note text and whether the register button works.
	/// </summary>
	private const int RESULT_CODE_ALL_RIGHT = 1;
	private const int RESULT_CODE_EMPTY = 2;
	private const int RESULT_CODE_NG_WORD = 3;
	private const int RESULT_CODE_PARSONAL_INFO = 4;
	private const int RESULT_CODE_ERROR = 9;

	/// <summary>
	/// Copies of the values entered in the source popup, filled by the Set*Param methods during
	/// ShowPopup; they feed both the check request and the later register request.
	/// </summary>
	private string reviewTitle = "";
	private string reviewComment = "";
	private string introductionComment = "";
	private string nickName = "";
	private string firstName = "";
	private string lastName = "";
	private string birthday = "";
	private string reportComment = "";
	private string reportReviewUserName = "";
	private string reportReviewComment = "";
	private string policyText = "";

	/// <summary>
	/// Set on each ShowPopup and read again by Show and OnRegistButton, so one instance handles one
	/// check type at a time.
	/// </summary>
	private CHECK_TYPE checkType;
	/// <summary>
	/// Optional, and only ever invoked with true, from the completion message's handler after a
	/// register request returns a non-empty response.
	/// </summary>
	private Action<bool> callback;

	private int gstoryId;
	private int ratingNumber;
	private int spoilFlag;
	private int privateFlag;
	private int profilePrivateFlag;
	private int selectImageFileId;
	private int reviewId;
	private int reportType;
	/// <summary>
	/// Filled from the check response before Show runs; it stays 0 until then, and 0 matches no
	/// case in the Show* switches.
	/// </summary>
	private int resultCode;

	private UILabel headerLabel;
	private Transform reviewObject;
	private Transform profileObject;
	private Transform reportObject;
	private Transform policyObject;

	/// <summary>
	/// Cached from PortalConfig in Awake: pink marks an enabled register button, gray a disabled
	/// one, and red the private notes and badge.
	/// </summary>
	private Color colorPink;
	private Color colorGray;
	private Color colorRed;

	/// <summary>
	/// Caches the header label and panel transforms and hides every panel, so that only the one
	/// chosen in Show becomes visible. ReviewCheck and Policy children are required; ProfileCheck
	/// and ReportCheck are optional and their fields stay null when absent, so the profile and
	/// report types need a prefab that contains them.
	/// </summary>
	void Awake()
	{
		headerLabel = this.transform.Find("ContentHeader/Label").GetComponent<UILabel> ();

		reviewObject = this.transform.Find ("ReviewCheck").transform;
		policyObject = this.transform.Find ("Policy").transform;

		reviewObject.gameObject.SetActive (false);
		policyObject.gameObject.SetActive (false);

		if (this.transform.Find ("ProfileCheck") != null) {
			profileObject = this.transform.Find ("ProfileCheck").transform;
			profileObject.gameObject.SetActive (false);
		}

		if (this.transform.Find ("ReportCheck") != null) {
			reportObject = this.transform.Find ("ReportCheck").transform;
			reportObject.gameObject.SetActive (false);
		}

		colorPink = PortalConfig.COLOR_PINK;
		colorGray = PortalConfig.COLOR_BLUE_GRAY;
		colorRed = PortalConfig.COLOR_PINK_RED;
	}

	void Start()
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// Must be called while the source popup is open, because the Set*Param methods look it up in
	/// the scene. Nothing becomes visible until the server check finishes, and if the response is
	/// empty no panel is shown at all.
	/// </summary>
	public void ShowPopup(CHECK_TYPE pCheckType, Action<bool> pCallback = null)
	{
		checkType = pCheckType;
		callback = pCallback;
		
		// Policy types match no case and gather no values, since they only need the policy text
		// from the server.
		switch (checkType) {
		case CHECK_TYPE.REVIEW_CHECK:
			SetReviewParam ();
			break;
		case CHECK_TYPE.PROFILE_CHECK:
			SetProfileParam ();
			break;
		case CHECK_TYPE.REPORT_CHECK:
			SetReportParam ();
			break;
		}

		StartCoroutine (checkTask ());
	}

	/// <summary>
	/// Wired to the register button, whose collider the Show* methods enable only for
	/// RESULT_CODE_ALL_RIGHT. Policy types start no task here.
	/// </summary>
	public void OnRegistButton()
	{
		switch (checkType) {
			case CHECK_TYPE.REVIEW_CHECK: StartCoroutine(registReviewTask ()); break;
			case CHECK_TYPE.PROFILE_CHECK: StartCoroutine(registProfileTask ()); break;
			case CHECK_TYPE.REPORT_CHECK: StartCoroutine(registReportTask ()); break;
		}
	}

	/// <summary>
	/// Closes through CommonPopupManager without invoking the callback.
	/// </summary>
	public void OnCloseButton()
	{
		CommonPopupManager.ClosePopup ();
	}

	/// <summary>
	/// Reads from the standard review edit popup if one exists, otherwise from the wide variant. If
	/// neither is found, the fields keep their previous values, initially empty strings and zeros.
	/// </summary>
	private void SetReviewParam()
	{
		StoryReviewEditPopup popup = GameObject.FindObjectOfType<StoryReviewEditPopup> ();
		if (popup != null) {
			gstoryId = popup.GstoryId;
			ratingNumber = popup.RatingNumber;
			reviewTitle = popup.ReviewTitle;
			reviewComment = popup.ReviewComment;
			spoilFlag = popup.SpoilFlag;
			privateFlag = popup.PrivateFlag;
		} else {
			StoryReviewEditWidePopup widePopup = GameObject.FindObjectOfType<StoryReviewEditWidePopup>();
			if (widePopup != null) {
				gstoryId = widePopup.GstoryId;
				ratingNumber = widePopup.RatingNumber;
				reviewTitle = widePopup.ReviewTitle;
				reviewComment = widePopup.ReviewComment;
				spoilFlag = widePopup.SpoilFlag;
				privateFlag = widePopup.PrivateFlag;
			}
		}
	}

	private void SetProfileParam()
	{
		// Names and birthday come from UserDao, while image, introduction and private flag come
		// from the edit popup. Nothing at all is read when the edit popup is missing.
		var popup = GameObject.FindObjectOfType<ProfileEditPopup> ();
		if (popup != null) {
			nickName = UserDao.NickName;
			lastName = UserDao.LastName;
			firstName = UserDao.FirstName;
			selectImageFileId = popup.SelectImageFileId;
			introductionComment = popup.IntroductionComment;
			profilePrivateFlag = popup.PrivateFlag;
			// BirthDay is split only when its text has exactly eight digits, so a YYYYMMDD value
			// becomes YYYY/MM/DD. Any other length leaves birthday unchanged, and that value is
			// what the profile panel shows.
			var day = UserDao.BirthDay.ToString();
			if (day.Length == 8) {
				birthday = string.Format ("{0}/{1}/{2}", day.Substring(0, 4), day.Substring(4, 2), day.Substring(6, 2));
			}
		}
	}

	private void SetReportParam()
	{
		// Copies the target review id, the chosen report reason and the comment, plus the reported
		// review's author and text, which are only displayed.
		StoryReviewReportPopup popup = GameObject.FindObjectOfType<StoryReviewReportPopup> ();
		if (popup != null) {
			reviewId = popup.ReviewId;
			reportType = popup.ReportType;
			reportComment = popup.ReportComment;
			reportReviewUserName = popup.ReviewUserName;
			reportReviewComment = popup.ReviewComment;
		}
	}

	/// <summary>
	/// Sends only what the server needs to judge the text: rating, title and comment for reviews,
	/// nickname and introduction for profiles, review id and reason for reports. Policy types send
	/// check_type alone.
	/// </summary>
	private IEnumerator checkTask()
	{
		string responseData = "";
		var parameters = new Dictionary<string, object>();
		parameters["check_type"] = (int)checkType;
		if (checkType == CHECK_TYPE.REVIEW_CHECK) {
			parameters["rating_number"] = ratingNumber;
			parameters["review_title"] = reviewTitle;
			parameters["review_comment"] = reviewComment;
		} else if (checkType == CHECK_TYPE.PROFILE_CHECK) {
			parameters["nickname"] = nickName;
			parameters["introduction"] = introductionComment;
		} else if (checkType == CHECK_TYPE.REPORT_CHECK) {
			parameters["u_story_review_id"] = reviewId;
			parameters["report_type"] = reportType;
		}

		// The request enumerator is stepped by hand, one MoveNext per frame, instead of being
		// started as its own coroutine. The code after the loop therefore runs only once it is
		// exhausted and the callback has had its chance to set responseData.
		var process = CommonWebRequest.Api("/api/review_check_api.php", parameters, response =>
			{
				responseData = response;
			}, true, null);
		while (process.MoveNext())
		{
			yield return null;
		}

		// An empty response ends the task silently: no panel is activated, and the popup stays
		// with every panel hidden.
		if (string.IsNullOrEmpty(responseData))
		{
			yield break;
		}

		var responseMap = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;
		// Convert.ToInt32 accepts whichever numeric or string type the JSON parser produced. The
		// policy text is read for every check type, though only ShowPolicy displays it.
		resultCode = Convert.ToInt32(responseMap["result_code"]);
		policyText = (string) responseMap["review_policy"];

		Show();
	}

	/// <summary>
	/// Sends the full review, including the story id and flags that the check request left out. On
	/// a non-empty response it shows the completion message, whose handler calls the callback and
	/// then closes this popup.
	/// </summary>
	private IEnumerator registReviewTask()
	{
		string responseData = "";
		var parameters = new Dictionary<string, object>();
		parameters["m_gstory_id"] = gstoryId;
		parameters["rating_number"] = ratingNumber;
		parameters["review_title"] = reviewTitle;
		parameters["review_comment"] = reviewComment;
		parameters["spoil_flag"] = spoilFlag;
		parameters["private_flag"] = privateFlag;

		var process = CommonWebRequest.Api("/api/review_regist_api.php", parameters, response =>
			{
				responseData = response;
			}, true, null);
		while (process.MoveNext())
		{
			yield return null;
		}

		if (string.IsNullOrEmpty(responseData))
		{
			yield break;
		}

		// 投稿完了ポップアップを表示する。
		CommonPopupManager.ShowSmallPopupMessage (Message.StoryReviewCheckCompleteMessage, () =>
		{
			if (this.callback != null) {
				this.callback(true);
			}
			CommonPopupManager.ClosePopup ();
		}, 20, null ,false, false, "[0e1438]");
	}

	/// <summary>
	/// Sends UserDao.BirthDay in its raw form, not the slash-formatted birthday string built for
	/// display.
	/// </summary>
	private IEnumerator registProfileTask()
	{
		string responseData = "";
		var parameters = new Dictionary<string, object>();
		parameters["profile_image_id"] = selectImageFileId;
		parameters["nickname"] = nickName;
		parameters["introduction"] = introductionComment;
		parameters["first_name"] = firstName;
		parameters["last_name"] = lastName;
		parameters["birthday"] = UserDao.BirthDay;
		parameters["private_flag"] = profilePrivateFlag;

		var process = CommonWebRequest.Api("/api/profile_edit_api.php", parameters, response =>
			{
				responseData = response;
			}, true, null);
		while (process.MoveNext())
		{
			yield return null;
		}

		if (string.IsNullOrEmpty(responseData))
		{
			yield break;
		}

		// 投稿完了ポップアップを表示する。
		CommonPopupManager.ShowSmallPopupMessage (Message.StoryReviewCheckCompleteMessage, () =>
		{
			if (this.callback != null) {
				this.callback(true);
			}
			CommonPopupManager.ClosePopup ();
		}, 20, null ,false, false, "[0e1438]");
	}

	/// <summary>
	/// Includes the free report comment, which the check request did not send.
	/// </summary>
	private IEnumerator registReportTask()
	{
		string responseData = "";
		var parameters = new Dictionary<string, object>();
		parameters["u_story_review_id"] = reviewId;
		parameters["report_type"] = reportType;
		parameters["report_comment"] = reportComment;

		var process = CommonWebRequest.Api("/api/review_report_api.php", parameters, response =>
			{
				responseData = response;
			}, true, null);
		while (process.MoveNext())
		{
			yield return null;
		}

		if (string.IsNullOrEmpty(responseData))
		{
			yield break;
		}

		// 投稿完了ポップアップを表示する。
		CommonPopupManager.ShowSmallPopupMessage (Message.StoryReviewCheckCompleteMessage, () =>
		{
			if (this.callback != null) {
				this.callback(true);
			}
			CommonPopupManager.ClosePopup ();
		}, 20, null ,false, false, "[0e1438]");
	}

	/// <summary>
	/// Picks the panel for checkType; both policy types share ShowPolicy, which changes only the
	/// header text.
	/// </summary>
	private void Show()
	{
		switch (checkType) {
		case CHECK_TYPE.REVIEW_CHECK: ShowReviewCheck(); break;
		case CHECK_TYPE.PROFILE_CHECK: ShowProfileCheck(); break;
		case CHECK_TYPE.REVIEW_POLICY: ShowPolicy ();	break;
		case CHECK_TYPE.PROFILE_POLICY: ShowPolicy ();	break;
		case CHECK_TYPE.REPORT_CHECK: ShowReportCheck();	break;
		}
	}

	private void ShowReviewCheck()
	{
		headerLabel.text = Message.StoryReviewCheckHeadTitleReviewCheck;

		reviewObject.Find ("ConfirmLabel").GetComponent<UILabel> ().text = Message.StoryReviewCheckConfirmMessage;
		string storyName = "";
		string titleName = "";
		
		// Missing master data leaves the story and title names empty instead of stopping the panel
		// from showing.
		var mGstory = MasterDao.MGstoryDao.GetDto (gstoryId);
		if (mGstory != null) {
			storyName = mGstory.Name;
			var mTitle = MasterDao.MTitleDao.GetDto(mGstory.TitleId);
			if (mTitle != null) {
				titleName = mTitle.Name;
			}
		}

		var info = reviewObject.Find("ScrollPanel/StoryInfo");
		info.Find ("StoryLabel").GetComponent<UILabel> ().text = storyName;
		info.Find ("TitleLabel").GetComponent<UILabel> ().text = titleName;

		SetReviewPanel (info, ratingNumber);

		info.Find ("Label").GetComponent<UILabel> ().text = Message.StoryReviewCheckStarLabel;
		reviewObject.Find ("ScrollPanel/ReviewTitle").GetComponent<UILabel> ().text = reviewTitle;
		reviewObject.Find ("ScrollPanel/ReviewText").GetComponent<UILabel> ().text = reviewComment;

		// The spoiler and private badges are recolored and relabeled every time, but stay visible
		// only when their flag equals 1.
		var spoilObject = reviewObject.Find ("ScrollPanel/Spoil").gameObject;
		spoilObject.GetComponent<UISprite> ().color = colorPink;
		spoilObject.transform.Find ("Label").GetComponent<UILabel> ().text = Message.Spoil;
		if (spoilFlag == 1) {
			spoilObject.SetActive (true);
		} else {
			spoilObject.SetActive (false);
		}

		var privateObject = reviewObject.Find ("ScrollPanel/Private").gameObject;
		privateObject.GetComponent<UISprite> ().color = colorRed;
		privateObject.transform.Find ("Label").GetComponent<UILabel> ().text = Message.StoryReviewPrivate;
		if (privateFlag == 1) {
			privateObject.SetActive (true);
		} else {
			privateObject.SetActive (false);
		}

		var noteLabel = reviewObject.Find ("NoteLabel").GetComponent<UILabel> ();
		var buttonRegist = reviewObject.Find ("ButtonRegist").gameObject as GameObject;
		var buttonCancel = reviewObject.Find ("ButtonCancel").gameObject as GameObject;

		noteLabel.color = PortalConfig.COLOR_NAVY;
		buttonRegist.transform.Find ("Label").GetComponent<UILabel> ().text = Message.StoryReviewCheckReviewButtonLabel;
		buttonCancel.transform.Find ("Label").GetComponent<UILabel> ().text = Message.Cancel;

		// Only RESULT_CODE_ALL_RIGHT enables the register button's collider; the other listed
		// codes disable it and turn it gray. A code not listed here leaves the note text and the
		// button as they already were.
		switch (resultCode) {
		case RESULT_CODE_ALL_RIGHT:
			noteLabel.text = "";
			// A private review replaces the empty note with a red notice.
			if (privateFlag == 1) {
				noteLabel.text = Message.StoryReviewCheckPrivateLabel;
				noteLabel.color = colorRed;
			}
			buttonRegist.GetComponent<BoxCollider> ().enabled = true;
			buttonRegist.GetComponent<UISprite> ().color = colorPink;
			break;
		case RESULT_CODE_EMPTY:
			noteLabel.text = Message.StoryReviewCheckEmptyMessage;
			buttonRegist.GetComponent<BoxCollider> ().enabled = false;
			buttonRegist.GetComponent<UISprite> ().color = colorGray;
			break;
		case RESULT_CODE_NG_WORD:
			noteLabel.text = Message.StoryReviewCheckNgWordMessage;
			buttonRegist.GetComponent<BoxCollider> ().enabled = false;
			buttonRegist.GetComponent<UISprite> ().color = colorGray;
			break;
		case RESULT_CODE_PARSONAL_INFO:
			noteLabel.text = Message.StoryReviewCheckPersonalInfoMessage;
			buttonRegist.GetComponent<BoxCollider> ().enabled = false;
			buttonRegist.GetComponent<UISprite> ().color = colorGray;
			break;
		}
		reviewObject.gameObject.SetActive (true);
	}

	private void ShowProfileCheck()
	{
		var scrollPanel = profileObject.Find ("ScrollPanel");
		headerLabel.text = Message.StoryReviewCheckHeadTitleProfileCheck;

		profileObject.Find ("ConfirmLabel").GetComponent<UILabel> ().text = Message.StoryReviewCheckProfileConfirmMessage;

		var info = scrollPanel.Find ("ProfileBlock");
		var iconTexture = info.Find("ImageTexture").GetComponent<UITexture>();
		string imageUrl = "";
		// The profile image loads asynchronously: the panel is shown before the texture arrives,
		// and an empty URL skips the download.
		if (MasterDao.MProfileImageDao != null) {
			imageUrl = MasterDao.MProfileImageDao.GetProfileImage(selectImageFileId);
		}
		if (imageUrl != "") {
			StartCoroutine(CommonWebRequest.Texture (imageUrl, texture => {
				iconTexture.mainTexture = texture;
			},0,0));
		}

		info.Find ("NickNameTitleLabel").GetComponent<UILabel> ().text = Message.NickName;
		info.Find ("NickNameLabel").GetComponent<UILabel> ().text = nickName;
		info.Find ("NameTitleLabel").GetComponent<UILabel> ().text = Message.LastName;
		// Family name first, then given name, separated by a space.
		info.Find ("NameLabel").GetComponent<UILabel> ().text = string.Format ("{0} {1}", lastName, firstName);
		info.Find ("BirthdayTitleLabel").GetComponent<UILabel> ().text = Message.BirthDay;
		info.Find ("BirthdayLabel").GetComponent<UILabel> ().text = birthday;
		scrollPanel.Find ("IntroductionTitleLabel").GetComponent<UILabel> ().text = Message.Introduction;
		scrollPanel.Find ("Introduction").GetComponent<UILabel> ().text = introductionComment;

		var noteLabel = profileObject.Find ("NoteLabel").GetComponent<UILabel> ();
		var buttonRegist = profileObject.Find ("ButtonRegist").gameObject as GameObject;
		var buttonCancel = profileObject.Find ("ButtonCancel").gameObject as GameObject;

		noteLabel.color = PortalConfig.COLOR_NAVY;
		buttonRegist.transform.Find ("Label").GetComponent<UILabel> ().text = Message.StoryReviewCheckProfileSaveButtonLabel;
		buttonCancel.transform.Find ("Label").GetComponent<UILabel> ().text = Message.Cancel;
		
		switch (resultCode) {
		case RESULT_CODE_ALL_RIGHT:
			noteLabel.text = Message.StoryReviewCheckProfileAllRightMessage;
			if (profilePrivateFlag == 1) {
				noteLabel.text = Message.StoryReviewCheckProfilePrivateLabel;
				noteLabel.color = colorRed;
			}
			buttonRegist.GetComponent<BoxCollider> ().enabled = true;
			buttonRegist.GetComponent<UISprite> ().color = colorPink;
			break;
		case RESULT_CODE_EMPTY:
			noteLabel.text = Message.StoryReviewCheckProfileEmptyMessage;
			buttonRegist.GetComponent<BoxCollider> ().enabled = false;
			buttonRegist.GetComponent<UISprite> ().color = colorGray;
			break;
		case RESULT_CODE_NG_WORD:
			noteLabel.text = Message.StoryReviewCheckProfileNgWordMessage;
			buttonRegist.GetComponent<BoxCollider> ().enabled = false;
			buttonRegist.GetComponent<UISprite> ().color = colorGray;
			break;
		case RESULT_CODE_PARSONAL_INFO:
			noteLabel.text = Message.StoryReviewCheckProfilePersonalInfoMessage;
			buttonRegist.GetComponent<BoxCollider> ().enabled = false;
			buttonRegist.GetComponent<UISprite> ().color = colorGray;
			break;
		}
		profileObject.gameObject.SetActive (true);
	}

	private void ShowReportCheck()
	{
		var scrollPanel = reportObject.Find ("ScrollPanel");
		headerLabel.text = Message.StoryReviewCheckHeadTitleReportCheck;

		reportObject.Find ("ConfirmLabel").GetComponent<UILabel> ().text = Message.StoryReviewCheckReportConfirmMessage;

		scrollPanel.Find ("UserNameTitle").GetComponent<UILabel> ().text = Message.StoryReviewCheckReportUserNameLabel;
		scrollPanel.Find ("UserNameLabel").GetComponent<UILabel> ().text = reportReviewUserName;
		scrollPanel.Find ("ReviewCommentTitle").GetComponent<UILabel> ().text = Message.StoryReviewCheckReportUserReviewLabel;
		scrollPanel.Find ("ReviewCommentLabel").GetComponent<UILabel> ().text = reportReviewComment;

		string reportTypeString = "";
		// The stored int is cast to the report popup's enum; a value matching none of the four
		// cases shows an empty reason.
		switch ((StoryReviewReportPopup.REPORT_TYPE)reportType) {
		case StoryReviewReportPopup.REPORT_TYPE.SLANDER:	reportTypeString = Message.StoryReviewReportReasonTypeLabel1; break;
		case StoryReviewReportPopup.REPORT_TYPE.OBSCENE:	reportTypeString = Message.StoryReviewReportReasonTypeLabel2; 	break;
		case StoryReviewReportPopup.REPORT_TYPE.PARSONAL:	reportTypeString = Message.StoryReviewReportReasonTypeLabel3; 	break;
		case StoryReviewReportPopup.REPORT_TYPE.OTHER:		reportTypeString = Message.StoryReviewReportReasonTypeLabel4; 	break;
		}

		scrollPanel.Find ("ReportTypeTitle").GetComponent<UILabel> ().text = Message.StoryReviewCheckReportTypeLabel;
		scrollPanel.Find ("ReportTypeLabel").GetComponent<UILabel> ().text = reportTypeString;
		scrollPanel.Find ("ReportCommentTitle").GetComponent<UILabel> ().text = Message.StoryReviewCheckReportComment;
		scrollPanel.Find ("ReportComment").GetComponent<UILabel> ().text = reportComment;

		var noteLabel = reportObject.Find ("NoteLabel").GetComponent<UILabel> ();
		var buttonRegist = reportObject.Find ("ButtonRegist").gameObject as GameObject;
		var buttonCancel = reportObject.Find ("ButtonCancel").gameObject as GameObject;

		buttonRegist.transform.Find ("Label").GetComponent<UILabel> ().text = Message.StoryReviewCheckReportButtonLabel;
		buttonCancel.transform.Find ("Label").GetComponent<UILabel> ().text = Message.Cancel;

		// Report checks handle only the all-right and empty codes; any other code keeps the note
		// and button state as they were.
		switch (resultCode) {
		case RESULT_CODE_ALL_RIGHT:
			noteLabel.text = Message.StoryReviewCheckReportAllRightMessage;
			buttonRegist.GetComponent<BoxCollider> ().enabled = true;
			buttonRegist.GetComponent<UISprite> ().color = colorPink;
			break;
		case RESULT_CODE_EMPTY:
			noteLabel.text = Message.StoryReviewCheckReportEmptyMessage;
			buttonRegist.GetComponent<BoxCollider> ().enabled = false;
			buttonRegist.GetComponent<UISprite> ().color = colorGray;
			break;
		}
		reportObject.gameObject.SetActive (true);
	}

	/// <summary>
	/// Review policy gets its own header; any other type reaching here gets the profile policy
	/// header.
	/// </summary>
	private void ShowPolicy()
	{
		if (checkType == CHECK_TYPE.REVIEW_POLICY) {
			headerLabel.text = Message.StoryReviewCheckHeadTitleReviewPolicy;
		} else {
			headerLabel.text = Message.StoryReviewCheckHeadTitleProfilePolicy;
		}
		policyObject.Find ("ScrollPanel/TextLabel").GetComponent<UILabel> ().text = policyText;
		policyObject.Find ("ButtonClose/Label").GetComponent<UILabel> ().text = Message.Close;

		policyObject.gameObject.SetActive (true);
	}

	// 評価のFillAmount設定
	private void SetReviewPanel(Transform info, float score)
	{
		// Fills the five star sprites from a single score; star n is handled by SetFillAmount with
		// review n.
		var reviewPanel = info.Find("ReviewPanel");
		SetFillAmount(reviewPanel.Find("Review1/Filled").GetComponent<UISprite>(), score, 1);
		SetFillAmount(reviewPanel.Find("Review2/Filled").GetComponent<UISprite>(), score, 2);
		SetFillAmount(reviewPanel.Find("Review3/Filled").GetComponent<UISprite>(), score, 3);
		SetFillAmount(reviewPanel.Find("Review4/Filled").GetComponent<UISprite>(), score, 4);
		SetFillAmount(reviewPanel.Find("Review5/Filled").GetComponent<UISprite>(), score, 5);
	}
	
	/// <summary>
	/// Gives a full fill once score has reached the star, the fractional part when score lies in
	/// the star's range, and zero otherwise. With ratingNumber 3, stars 1 to 3 get 1; star 4 takes
	/// the middle branch with 3 % 1 = 0; star 5 gets 0. A score of 3.5 would fill star 4 halfway.
	/// </summary>
	private void SetFillAmount(UISprite sprite, float score, int review)
	{
		float fillAmount = 0;
		if (score >= review) {
			fillAmount = 1;
		} else if (((score >= review - 1) & (score <= review))) {
			fillAmount = score % 1;
		} else if (score <= review){
			fillAmount = 0;
		}
		sprite.fillAmount = fillAmount;
	}
}
