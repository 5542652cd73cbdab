/*
 * Shows the end-of-scene popup that invites the player into the next chapter. Start leaves only
 * the close button and background visible. ShowPopup stores the story id and runs StartTask, which
 * sends the story and chapter ids, waits for StoryEndNextDetailDao to fill its shared result, then
 * looks up the title colours. SetLayout then fills the panel, and only after that are the panel
 * and PLAY button shown. PlayStory reads the same shared result to pick the scenario to load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * 場面最後の次章PLAY誘導ポップアップ
 */

public class NextChapterPlayPopupContainer : MonoBehaviour {
	/**
	 * 閉じるボタン
	 */
	[SerializeField]
	Transform CloseButton;

	/**
	 * 背景パネル
	 */
	[SerializeField]
	Transform Background;

	/**
	 * ストーリーパネル
	 */
	[SerializeField]
	Transform StoryObject;

	/**
	 * PLAYボタン
	 */
	[SerializeField]
	Transform PlayButton;

	// gstoryId
	private int gstoryId;

	// titleDto
	private MTitleDto mTitleDto;

	/// <summary>
	/// The story panel and PLAY button stay hidden until StartTask has filled them, so the player
	/// cannot see empty labels or tap PLAY before the scenario id is known.
	/// </summary>
	void Start() {
		this.CloseButton.gameObject.SetActive(true);
		this.Background.gameObject.SetActive(true);
		this.StoryObject.gameObject.SetActive(false);
		this.PlayButton.gameObject.SetActive(false);
	}

	/**
	 * ポップアップの表示制御
	 */
	public void ShowPopup(int storyId){
		// gstory取得
		gstoryId = storyId;

		// 通信を開始
		StartCoroutine(this.StartTask());
	}

	/**
	 * 通信を行い、データを表示する。
	 */
	private IEnumerator StartTask() {
		// 送信データ
		var sendDic = new Dictionary<string, object>();
		// The story id comes from the ShowPopup argument, while both chapter ids are read from
		// session data at request time.
		sendDic.Add("gstory_id", gstoryId);
		sendDic.Add("chapter_id", SessionData.Get<int>(SessionDataKey.CHAPTER_ID));
		sendDic.Add("next_chapter_id", SessionData.Get<int>(SessionDataKey.NEXT_CHAPTER_ID));

		// Nothing below may run until this request ends, because the title id, caption and
		// scenario id are all read from StoryEndNextDetailDao.StoryEndNextDetailData, which the
		// request fills.
		yield return StartCoroutine(StoryEndNextDetailDao.Using(sendDic));

		// titleId取得
		this.mTitleDto = MasterDao.MTitleDao.GetDto(StoryEndNextDetailDao.StoryEndNextDetailData.TitleId);
		yield return StartCoroutine(SetLayout());

		// ポップアップがアクティブ
		SetActive();
	}

	// ポップアップに関する情報をセットする
	private IEnumerator SetLayout(){
		// ストーリー画像
		StartCoroutine(CommonWebRequest.Texture(MasterDao.MGstoryDao.GetDto(gstoryId).ImgUrl, (Texture2D texture) => {
			// Runs whenever the download finishes, possibly after the panel is already shown; it
			// hides the loading indicator and puts the image in place.
			StoryObject.Find("StoryImageBase/Loading").gameObject.SetActive(false);
			StoryObject.Find("StoryImageBase/StoryImage").GetComponent<UITexture>().mainTexture = texture;
		}));

		// 背景色
		StoryObject.Find("TitleBackground").GetComponent<UISprite>().color = this.mTitleDto.BgColor1;

		// タイトル名と文字色
		UILabel titleLabel = StoryObject.Find("TitleLabel").GetComponent<UILabel>();
		titleLabel.color = this.mTitleDto.TextColor1;
		titleLabel.text = SessionData.Get<string>(SessionDataKey.STORY_NAME);

		// メッセージと文字色
		UILabel messageLabel = StoryObject.Find("MessageLabel").GetComponent<UILabel>();
		messageLabel.color = this.mTitleDto.TextColor1;
		messageLabel.text = string.Format(Message.NextChapterPlayPopupMessage, StoryEndNextDetailDao.StoryEndNextDetailData.Caption);

		// ボタン文言
		PlayButton.Find("Label").GetComponent<UILabel>().text = Message.NextChapterPlayPopupButton;

		yield break;
	}

	// ポップアップをアクティブにする
	private void SetActive(){
		StoryObject.gameObject.SetActive(true);
		PlayButton.gameObject.SetActive(true);
	}

	/**
	 * ストーリーを再生する
	 */
	public void PlayStory(){
		// The scenario id comes from the shared detail data, so this only plays the right chapter
		// after StartTask has completed.
		SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, StoryEndNextDetailDao.StoryEndNextDetailData.ScenarioId);
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
	}
}
