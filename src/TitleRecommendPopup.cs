/*
 * Runs a question-driven title recommendation inside a popup. Awake calls TitleRecommendPop, which
 * resets the view and starts StartTask. StartTask loads a question set through TitleRecommendDao
 * and clones ImageBase once per answer into ContentGrid, giving each clone's
 * TitleRecommendQuestion a next question id, title id and caption. A tapped answer calls back into
 * TitleRecommendPop for the next question, or into PopupResult, which switches to ResultDisplay
 * and fills tutorialPanelBase. From the result, OnTapPrologue loads the story scene,
 * OnTapTitleGuide opens a web view, and ShowTutorialInfo returns to the tutorial selection popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TitleRecommendPopup : MonoBehaviour {

    [SerializeField]
	private GameObject titleRecommendPopup;

	[SerializeField]
	private GameObject CntentBody;

	[SerializeField]
	private GameObject ResultDisplay;

	/// <summary>
	/// Parent of the answer clones. Initialize destroys its children before each question.
	/// </summary>
	[SerializeField]
	private GameObject ContentGrid;

	/// <summary>
	/// Template for the answer buttons. It is hidden after the first question is built, so later
	/// clones start inactive.
	/// </summary>
	[SerializeField]
	private GameObject ImageBase;

   	[SerializeField]
	private GameObject DispryLabel;

    // おすすめ作品指定用リンクの表示設定
    private MTitleDto mTitle;

    /// <summary>
    /// Filled in place rather than cloned, so each SetLayout call adds its components and onClick
    /// entries to this same object.
    /// </summary>
    [SerializeField]
    private GameObject tutorialPanelBase;

    // Use this for initialization
    void Awake()
    {
        this.TitleRecommendPop();
    }

    /// <summary>
    /// 表示状態を初期化する
    /// </summary>
    public void Initialize()
    {
        // 作品推薦ガイドパネルを表示する
        if (!CntentBody.activeInHierarchy)
        {
            CntentBody.SetActive(true);
        }
        // 結果用パネルを非表示にする
        if (ResultDisplay.activeInHierarchy)
        {
            ResultDisplay.SetActive(false);
        }
        //作品推薦ガイドパネルの中のImageが表示されていたら消しておく
        if (ContentGrid.activeInHierarchy) {
            // Children are cleared only while ContentGrid is active in the hierarchy. Destroy
            // takes effect at the end of the frame.
            foreach (Transform child in ContentGrid.transform) {
                if (child != null) {
                    Destroy(child.gameObject);
                }
            }
        }
        ResultDisplay.SetActive(false);
    }

    /// <summary>
    /// 作品推薦画面の表示
    /// </summary>
	public void TitleRecommendPop(int nextQuestionId = 0)
    {
		// The view is reset before the next question set is requested.
		this.Initialize();
		StartCoroutine(ShowPopup(nextQuestionId));
    }

    /// <summary>
    /// ポップアップを表示する
    /// </summary>
    private IEnumerator ShowPopup(int nextQuestionId = 0)
    {
        yield return StartCoroutine(StartTask(nextQuestionId));
    }

    private IEnumerator StartTask(int nextQuestionId = 0)
    {

		// Cleared before the request so that data from the previous question is not read.
		TitleRecommendDao.Reset();

		yield return StartCoroutine(TitleRecommendDao.Using(nextQuestionId));

		TitleRecommendInfoDao recommendInfo = TitleRecommendDao.titleRecommendInfoDao;

		// With no questions the grid stays empty and the label is not changed.
		if (recommendInfo != null && recommendInfo.QuestionList != null && recommendInfo.QuestionList.Count > 0)
		{
			// おすすめタイトルの説明文を表示
			this.DispryLabel.GetComponent<UILabel> ().text = recommendInfo.DisplayMessage;
			// Label position and row height are tuned for two or three answers; any other count
			// keeps the previous values.
			if (recommendInfo.QuestionList.Count == 2)
			{
				this.DispryLabel.transform.localPosition = new Vector3 (0,140,0);
				this.ContentGrid.GetComponent<UIGrid>().cellHeight = 120;
			}
			else if (recommendInfo.QuestionList.Count == 3)
			{
				this.DispryLabel.transform.localPosition = new Vector3 (0,150,0);
				this.ContentGrid.GetComponent<UIGrid>().cellHeight = 100;
			}
			int count = 0;
			foreach (var questionList in recommendInfo.QuestionList)
			{
				GameObject setPanel = Instantiate(this.ImageBase);
				// Clones are named "0", "1" and so on, in answer order.
				setPanel.gameObject.name = Convert.ToString(count);
				// Setting the parent keeps the world transform, so the scale is reset to 1 on the
				// next line.
				setPanel.transform.parent = this.ContentGrid.transform;
				setPanel.transform.localScale = new Vector3(1, 1, 1);

				// The image loads asynchronously, and the clone is activated only when its texture
				// arrives.
				this._setImage(setPanel, questionList.AnswerImageName);
				setPanel.GetComponent<TitleRecommendQuestion>().NextQuestionId = questionList.NextQuestionId;
				setPanel.GetComponent<TitleRecommendQuestion>().TitleId = questionList.TitleId;
				setPanel.GetComponent<TitleRecommendQuestion>().TitleCaption = questionList.TitleCaption;
				count++;
			}
			this.ImageBase.SetActive(false);
			// Lays out the new clones at once, including inactive ones whose images are still
			// loading.
			this.ContentGrid.GetComponent<UIGrid>().Reposition();
		}
		yield break;
	}

	private void _setImage(GameObject targetObj, string ImageName)
	{
		// The image URL is SRC_DOMAIN followed by the answer's image name.
		StartCoroutine(
			// 回答画像を取得して適用する
			CommonWebRequest.Texture(
				MasterDao.SRC_DOMAIN + ImageName,
				(Texture2D texture) =>
				{
					targetObj.GetComponent<UITexture>().mainTexture = texture;
					targetObj.SetActive(true);
				}
			)
		);
	}

	/// <summary>
	/// おすすみタイトルの回答結果表示画面
	/// </summary>
	/// <param name="titleId">作品ID</param>
	public void PopupResult(int titleId, string titleCaption = "")
	{
		// The question area is swapped for the result area before the result is filled.
		this.CntentBody.SetActive(false);
		this.ResultDisplay.SetActive(true);

		// 作品イントロダクションをセット
		this.SetLayout(titleId, titleCaption);
	}

	/// <summary>
	/// Fills the shared result panel for dicId, using the same banner rules as the tutorial panel
	/// but with a caption passed in from the answer.
	/// </summary>
	public void SetLayout(int dicId, string caption) {

		GameObject tutorialPanel = this.tutorialPanelBase;
		mTitle = MasterDao.MTitleDao.GetDto(dicId);
		tutorialPanel.SetActive(true);
		tutorialPanel.transform.localScale = new Vector3(1, 1, 1);

		IList<MTitleAnnounceBannerDto> mAdBannerLists = MasterDao.MTitleAnnounceBannerDao.GetDtoListTitle(dicId);

		// A null list logs an error and returns before the banner, caption or buttons are set.
		if (mAdBannerLists == null)
		{
			Debug.LogError("MAdBannerList is null");
			return;
		}
		// 広告バナーのURL取得
		string bannerUrl = "";
		// The last entry with TutorialId 1 supplies the banner URL.
		foreach(MTitleAnnounceBannerDto dto in mAdBannerLists)
		{
			if (dto.TutorialId == 1) {
				bannerUrl = dto.ImgUrl;
			}
		}
		// 広告バナーをセット
		tutorialPanel.AddComponent<LazyLoadTexture>().SetUrl(
			bannerUrl,
			(Texture2D texture) =>
			{
				tutorialPanel.transform.Find("TitleTexture1").GetComponent<UITexture>().mainTexture = texture;
			}
		);

		// 広告リリース前
		if (mAdBannerLists.Count == 0)
		{
			// With no banners, the caption and buttons are left as they were.
			return;
		}

		// The caption comes from the answer, not from a title list.
		this.SetCaptionLabel(dicId, tutorialPanel.transform.Find("CaptionLabel"), caption);
		this.SetLPTransitionPanel(dicId, tutorialPanel.transform.Find("LPTransitionPanel"));
		this.SetPrologue(dicId, tutorialPanel.transform.Find("ProloguePanel"));
	}

	/// <summary>
	/// イントロページを作成します
	/// </summary>
	/// <param name="titleId">作品ID</param>
	/// <param name="intro">差し込む先</param>
	private void SetCaptionLabel(int titleId, Transform intro, string caption)
	{
		intro.GetComponent<UILabel>().text = this.mTitle.TextColor1Str +  caption;

	}

	private void SetPrologue(int titleId, Transform intro)
	{
		intro.Find("Button/Label").GetComponent<UILabel>().text = Message.TutorialMessage13;
		EventDelegate e = new EventDelegate (this, "OnTapPrologue");
		// Binds to mTitle.TitleId, so SetLayout must have loaded mTitle first.
		e.parameters[0].value = mTitle.TitleId;
		intro.Find("Button").GetComponent<UIEventTrigger> ().onClick.Add (e);
        intro.Find("Button").gameObject.AddComponent<ButtonActionManager>();
    }

	/// <summary>
	/// Same wiring as the tutorial panel, but no ButtonActionManager is added here.
	/// </summary>
	private void SetLPTransitionPanel(int titleId, Transform intro)
	{
		intro.Find("Button/Label").GetComponent<UILabel>().text = Message.TutorialMessage27;
		EventDelegate e = new EventDelegate (this, "OnTapTitleGuide");
		e.parameters[0].value = mTitle.TitleId;
		intro.Find("Button").GetComponent<UIEventTrigger> ().onClick.Add (e);
	}

	/// <summary>
	/// 作品ガイドをタップした際の処理
	/// </summary>
	/// <param name="titleId">Title identifier.</param>
	private void OnTapTitleGuide(int titleId)
	{
		// 作品トークンIDをセッションから削除
		SessionData.Delete(SessionDataKey.TUTORIAL_TITLE_TOKEN_ID);
        // 作品推薦ページを表示した場合は確認フラグをオン(ガイドから戻ってきたときにまだこだまに出会っていない作品を選択しているか判断するため）
        SessionData.Delete(SessionDataKey.TUTORIAL_TITLE_RECOMMEND);
        // The recommendation flag is deleted and then set to true before the web view opens.
        SessionData.Set(SessionDataKey.TUTORIAL_TITLE_RECOMMEND, true);
        // 作品トークンページへ遷移（webview）
        SessionData.Set(SessionDataKey.TUTORIAL_TITLE_TOKEN_ID, titleId);
		WebViewPopup webViewPopup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup")).GetComponent<WebViewPopup>();
		webViewPopup.SetUrl(string.Format("/webview/common_title.php?tf=52cGl1bGVfZ3VoZGU&tid={0}", titleId.ToString()));
	}

	/// <summary>
	/// プロローグへ進む
	/// </summary>
	public void OnTapPrologue(int titleId)
	{
        // Only a nonzero id is tracked, clears the recommendation flag and sends the tap log; the
        // prologue starts either way.
        if (titleId != 0)
        {
            // Adjustチュートリアルイベントトラッキング
            AdjustSettings.TrackEventTutorialPrologue(titleId);

            // 作品推薦フラグをセッションから削除し、作品推薦タップ情報を送信
            SessionData.Delete(SessionDataKey.TUTORIAL_TITLE_RECOMMEND);
            StartCoroutine(LogCallDao.DoLogCallPostAPI(string.Format(Message.TapTitleRecommend, titleId), LogCallDao.LOG_TYPE.TAPLOG, 1.0f));
        }
		// プロローグ画面の表示
		this.StartPrologue(titleId);
	}

	/// <summary>
	/// Runs synchronously and, unlike the tutorial panel's version, sends no tutorial update before
	/// loading the story scene.
	/// </summary>
	private void StartPrologue(int titleId)
	{
		// IDに一致する作品の情報取得
		var dtoList = MasterDao.MTitlePageDao.GetDtoListTitle(titleId);
		foreach(MTitleLayoutDto dto in dtoList)
		{

			if (dto.Type == MTitleLayoutDto.TYPE.PROLOGUE)
			{
				// The prologue's File field must parse as an integer story id.
				SessionData.Set(SessionDataKey.STORY_GSTORY_ID, Convert.ToInt32(dto.File));

				// プロローグ画面表示
				StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));

				break;
			}
		}
	}

    /// <summary>
    /// おすすめ作品推薦ボタンタップ時の処理
    /// </summary>
    public void ShowTutorialInfo()
    {
        // チュートリアルページを表示した場合は確認フラグをオン(ガイドから戻ってきたときにまだこだまに出会っていない作品を選択しているか判断するため）
        SessionData.Delete(SessionDataKey.TUTORIAL_TITLE_RECOMMEND);
        // Closes this popup and reopens the tutorial selection popup, whose Awake fetches its
        // title list again.
        CommonPopupManager.ClosePopup();
		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Panel/Tutorial/SelectStoryTutorialPanel"), () => { });
    }
}
