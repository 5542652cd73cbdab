/*
 * Shows the popup that leads from a free story to the next one. Show reads and clears the
 * next-story id from session data and clears the free-story panel flag. It also saves the next
 * story's id, the current scenario id, the story name and the image URL in permanent data under
 * NEXT_FREE_STORY_DATA. StartTask then asks the recommendation API for the next story's caption
 * and fills the panel. The read button logs the tap, starts the story scene and removes the saved
 * entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/**
 * フリーストーリー後の次章(次作)誘導ポップアップ
 */

public class NextStoryFreePopupContainer : MonoBehaviour {
	/**
	 * 次章誘導
	 */
	[SerializeField]
	Transform NextGstoryPanel;

	// nextGstoryId
	private int nextGstoryId;

	// gstoryDetail
	private string gstoryDetail;

	private MTitleDto mTitleDto;

	private MGstoryDto NextGstorydto;

	/**
	 * ポップアップの表示制御
	 */
	public void Show(){
		// アクティブ
		transform.gameObject.SetActive(true);

		// next_gstory_idを取得
		nextGstoryId = SessionData.Get<int>(SessionDataKey.NEXT_GSTORY_ID);
		// Looked up before the session key is deleted, so the rest of the popup works from this
		// copy.
		NextGstorydto = MasterDao.MGstoryDao.GetDto(nextGstoryId);
		// next_gstory_idを削除
		SessionData.Delete(SessionDataKey.NEXT_GSTORY_ID);

		SessionData.Set<bool>(SessionDataKey.NEXT_FREE_STORY_PANEL_FLAG, false);

		// Values are saved as strings in this order: next story id, current scenario id, next
		// story name, next story image URL.
		string[] gstoryInfo = new string[] { nextGstoryId.ToString(),SessionData.Get<int>(SessionDataKey.SCENARIO_ID).ToString(), MasterDao.MGstoryDao.GetDto(nextGstoryId).Name, MasterDao.MGstoryDao.GetDto(nextGstoryId).ImgUrl }; 
		VCPermanentData.SetDataArray("NEXT_FREE_STORY_DATA",gstoryInfo);

		StartCoroutine(this.StartTask());
	}

	/**
	 * 通信を行い、データを表示する。
	 */
	private IEnumerator StartTask() {

		// 送信データ
		var param = new Dictionary<string, object>();
		param.Add("next_gstory_id", nextGstoryId);

		// The panel is filled only after this returns. On an empty response gstoryDetail keeps its
		// previous value, which is null if it was never set.
		yield return StartCoroutine(Using("/api/get_recommend_api.php", param));

		// ポップアップがアクティブ
		SetPanel();
	}

	// ポップアップに関する情報をセットする
	private void SetPanel(){
		NextGstoryInfoSet();
	}

	/*
	 * 次章ストーリー情報をセット
	 */
	public void NextGstoryInfoSet(){
		
		// Title colours are taken from the next story's title.
		mTitleDto = MasterDao.MTitleDao.GetDto(NextGstorydto.TitleId);

		// 黄色見出し文言
		NextGstoryPanel.Find("NextStoryLabel").GetComponent<UILabel>().text = Message.NextGstoryTitleMessage;

		// ストーリー名
		NextGstoryPanel.Find("TitleLabel").GetComponent<UILabel>().text = NextGstorydto.Name;
		// ストーリー概要
		NextGstoryPanel.Find("MessageLabel").GetComponent<UILabel>().text = gstoryDetail;
		// 読むボタン文言
		NextGstoryPanel.Find("ReadButton/Label").GetComponent<UILabel>().text = Message.ReadButtonMessage;

		// 背景色
		NextGstoryPanel.Find("NextStoryBackground").GetComponent<UISprite>().color = this.mTitleDto.BgColor1;
		// 見出しの文字色
		NextGstoryPanel.Find("NextStoryLabel").GetComponent<UILabel>().color = this.mTitleDto.TextColor1;
		// メッセージの文字色
		NextGstoryPanel.Find("MessageLabel").GetComponent<UILabel>().color = this.mTitleDto.TextColor1;
		// タイトルの文字色
		NextGstoryPanel.Find("TitleLabel").GetComponent<UILabel>().color = this.mTitleDto.TextColor1;
		// メッセージの文字色
		NextGstoryPanel.Find("MessageLabel").GetComponent<UILabel>().color = this.mTitleDto.TextColor1;
		// ボタンの文字色
		NextGstoryPanel.Find("ReadButton/Label").GetComponent<UILabel>().color = this.mTitleDto.TextColor2;
		// ボタンの背景色
		NextGstoryPanel.Find("ReadButton").GetComponent<UISprite>().color = this.mTitleDto.BgColor4;

		// ストーリー画像
		StartCoroutine(CommonWebRequest.Texture(NextGstorydto.ImgUrl, (Texture2D texture) => {
			// Runs when the download finishes, possibly after the rest of the panel is shown; it
			// hides the loading indicator and shows the image.
			NextGstoryPanel.Find("StoryImageBase/Loading").gameObject.SetActive(false);
			NextGstoryPanel.Find("StoryImageBase/StoryImage").GetComponent<UITexture>().mainTexture = texture;
		}));
	}

	/**
	 * ストーリー再生
	 */
	public void OnStoryButton(){
		// ログ取得
		StartCoroutine(
			LogCallDao.DoLogCallPostAPI(string.Format(Message.TapReadNextStory, nextGstoryId), LogCallDao.LOG_TYPE.NEXT_STORY_RECOMMEND, 1f));

		// The scenario comes from session data; nextGstoryId is used only in the log message
		// above.
		SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, SessionData.Get<int>(SessionDataKey.SCENARIO_ID));
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));

		// Removes the entry that Show saved, once the player has chosen to read.
		VCPermanentData.Delete("NEXT_FREE_STORY_DATA");
	}

	/*
	 * 通信
	 */
	public IEnumerator Using(string url, Dictionary<string, object> sendDic) {
		string responseData = "";

		var process = CommonWebRequest.Api(url, sendDic, (string response) => {
			responseData = response;
		});

		// Steps the request enumerator by hand, one frame per step, then reads what the callback
		// stored.
		while (process.MoveNext()) {
			yield return null;
		}

		// レスポンスチェック
		if (string.IsNullOrEmpty(responseData)) {
			yield break;
		}

		var dic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;

		// Only the caption is read from the response, and it must be a string or null for the cast
		// to succeed.
		gstoryDetail = (string)dic["next_gstory_caption"];
	}
}
