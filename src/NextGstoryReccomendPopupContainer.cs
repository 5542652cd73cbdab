/*
 * Shows the popup seen after an ending: one panel for the story that follows the ending and a row
 * of up to three related-story thumbnails. Show reads and then removes the next-story id from
 * session data. StartTask calls the recommendation API only when the stored recommend story id
 * resolves to a master entry. Using stores the response in gstoryDetail, recommendGstoryList and
 * recommendGstoryDic, which SetPanel and the thumbnail tap handler read afterwards. Tapping a
 * thumbnail opens a detail popup with that story's caption, and the read button loads the story
 * scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/**
 * エンディングを見た後の関連ストーリー紹介ポップアップ
 */

public class NextGstoryReccomendPopupContainer : MonoBehaviour {
	/**
	 * 関連ストーリー
	 */
	[SerializeField]
	Transform ReccomendPanel;

	/**
	 * エンディング後ストーリー
	 */
	[SerializeField]
	Transform NextGstoryPanel;

	// gstoryId
	private int gstoryId;

	// nextGstoryId
	private int nextGstoryId;

	// gstoryDetail
	private string gstoryDetail;

	// recommendGstoryList
	private IList<int> recommendGstoryList;

	// recommendGstoryDic
	private IDictionary<int, string> recommendGstoryDic = new Dictionary<int, string>();

	private const int FREE_STORY_ID = 2;

	private const int NEW_STORY_ID = 3;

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
		// The master row is fetched before the session key is deleted below, so the rest of the
		// popup works from NextGstorydto and nextGstoryId rather than session data.
		NextGstorydto = MasterDao.MGstoryDao.GetDto(nextGstoryId);
		// next_gstory_idを削除
		SessionData.Delete(SessionDataKey.NEXT_GSTORY_ID);

		StartCoroutine(this.StartTask());
	}

	/**
	 * 通信を行い、データを表示する。
	 */
	private IEnumerator StartTask() {
		// gstory_idを取得
		int recommendGstoryId = SessionData.Get<int>(SessionDataKey.RECOMMEND_GSTORY_ID, 0);
		// Falls back to 0 when no recommend id is stored. If the id has no master entry, the
		// request is skipped and SetPanel gets whatever recommendGstoryList already holds, which
		// is null unless Using has filled it; gstoryDetail may then be null too.
		MGstoryDto dto = MasterDao.MGstoryDao.GetDto(recommendGstoryId);

		if(dto != null){
			int titleId = dto.TitleId;

			int charaId = dto.CharaId;

			// 送信データ
			var param = new Dictionary<string, object>();
			param.Add("title_id", titleId);
			param.Add("chara_id", charaId);
			param.Add("next_gstory_id", nextGstoryId);

			// Waits for the response so the fields Using writes are set before SetPanel reads
			// them.
			yield return StartCoroutine(Using("/api/get_recommend_api.php", param));
		}

		// ポップアップがアクティブ
		SetPanel(recommendGstoryList);
	}

	// ポップアップに関する情報をセットする
	private void SetPanel(IList<int> list){
		// The next-story panel is filled first; the thumbnail row is built from the list argument,
		// not from the field.
		NextGstoryInfoSet();
		ReccomendCreateThumbnail(list);
	}

	/*
	 * エンディング後ストーリー情報をセット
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
			NextGstoryPanel.Find("StoryImageBase/Loading").gameObject.SetActive(false);
			NextGstoryPanel.Find("StoryImageBase/StoryImage").GetComponent<UITexture>().mainTexture = texture;
		}));
	}

	/*
	 * サムネイル作成
	 */
	private void ReccomendCreateThumbnail(IList<int> list){
		// 見出し
		ReccomendPanel.Find("ReccomendLabel").GetComponent<UILabel>().text = Message.RecommendTitleMessage;

		// サムネイルボタン
		Transform thumbnailButton = ReccomendPanel.Find("Table/ThumbnailButtonBase");

		// At most three thumbnails are made. Ids whose story or title master row is missing are
		// skipped and do not count, so a list of five ids with one missing still yields three
		// buttons.
		int thumbcount = 3;

		UIGrid grid = ReccomendPanel.Find("Table").GetComponent<UIGrid>();

		int count = 0;
		if (list != null) {
			foreach (int recommendGstory in list) {
				if(count >= thumbcount){
					break;
				}

				MGstoryDto dto = MasterDao.MGstoryDao.GetDto(recommendGstory);
				if(dto != null){
					MTitleDto titledto = MasterDao.MTitleDao.GetDto(dto.TitleId);
					if(titledto != null){
						// Each thumbnail is a clone of the template button placed under the same
						// parent so the grid lays it out; the scale is reset to 1 after
						// reparenting.
						GameObject obj = Instantiate<GameObject>(thumbnailButton.gameObject);
						Transform button = obj.transform;
						button.parent = thumbnailButton.parent;
						button.localScale = new Vector3(1,1,1);

						// ストーリー名
						button.Find("StoryLabel").GetComponent<UILabel>().text = dto.Name;
						// The story name colour is fixed rather than taken from the title; the hex
						// string is read as RRGGBBAA by GetColor.
						button.Find("StoryLabel").GetComponent<UILabel>().color = GetColor("#0E143AFF");

						// サムネイル
						button.Find("ThumbnailTexture").gameObject.AddComponent<LazyLoadTexture>().SetUrl(dto.ImgUrl, (Texture2D texture) => {
							button.Find("ThumbnailTexture/Loading").gameObject.SetActive(false);
							button.Find("ThumbnailTexture").GetComponent<UITexture>().mainTexture = texture;
						});

						// タイトル画像
						button.Find("TitleTexture").gameObject.AddComponent<LazyLoadTexture>().SetUrl(titledto.ImgUrl, (Texture2D texture) => {
							button.Find("TitleTexture").GetComponent<UITexture>().mainTexture = texture;
						});

						// ストーリーIDをゲームオブジェクト名として保存
						obj.name = recommendGstory.ToString();
						// NGUI binds this handler by method name, so renaming OnTapThumbnail
						// breaks the tap. The first parameter carries the story id, so a thumbnail
						// built for id 42 calls OnTapThumbnail(42).
						EventDelegate eventDelegate = new EventDelegate(this, "OnTapThumbnail");
						eventDelegate.parameters[0].value = recommendGstory;
						button.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);

						// Incremented only after a button is actually built, so skipped ids leave
						// room for later ones in the list.
						count++;
					}
				}
			}
		}

		// テンプレートは非表示に
		thumbnailButton.gameObject.SetActive(false);

		// 再配置
		grid.Reposition();
	}

	/**
	 * ストーリー再生
	 */
	public void OnStoryButton(){
		// Plays the scenario id already held in session data, not one taken from this popup's
		// response.
		SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, SessionData.Get<int>(SessionDataKey.SCENARIO_ID));
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
	}

	/**
	 * サムネイルタップ
	 */
	private void OnTapThumbnail(int gstory) {
		// Stories with no caption in the response open the detail popup with an empty note.
		string otherNote = "";
		if(recommendGstoryDic.ContainsKey(gstory)){
			otherNote = recommendGstoryDic[gstory];
		}

		// 次章ストーリーPOP起動
		GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ReccomendDetailPopup"), null);

		// ポップアップの初期化
		popup.GetComponent<ReccomendDetailPopup>().Show(gstory, otherNote);
	}

	/*
	 * 通信
	 */
	public IEnumerator Using(string url, Dictionary<string, object> sendDic) {
		string responseData = "";

		var process = CommonWebRequest.Api(url, sendDic, (string response) => {
			responseData = response;
		});

		// Steps the request enumerator by hand, one frame per step, until it ends; responseData
		// then holds whatever the callback stored.
		while (process.MoveNext()) {
			yield return null;
		}

		// レスポンスチェック
		if (string.IsNullOrEmpty(responseData)) {
			yield break;
		}

		var dic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;

		// リスト取得
		IList ilist = dic["gstory_list"] as IList;

		IDictionary<string, object> captionlList = dic["reccomend_gstory_caption_list"] as IDictionary<string, object>;

		// Cast directly, so the response must carry next_gstory_caption as a string or null.
		gstoryDetail = (string)dic["next_gstory_caption"];

		//ストーリーリストに格納
		recommendGstoryList = new List<int>();
		// Convert.ToInt32 turns each numeric JSON value or numeric string into an int id; the list
		// is rebuilt on every non-empty response.
		foreach (var item in ilist) {
			//storylistに格納
			recommendGstoryList.Add(Convert.ToInt32(item));
		}

		// The caption map is optional; when it is absent, thumbnails open the detail popup with an
		// empty note.
		if(captionlList != null){
			foreach(var item in captionlList){
				// Caption keys arrive as strings and become the int story ids that OnTapThumbnail
				// looks up.
				recommendGstoryDic.Add(Convert.ToInt32(item.Key), (string)item.Value);
			}
		}
	}

	/// <summary>
	/// Parses an HTML colour string such as #0E143AFF; the bool returned by TryParseHtmlString is
	/// ignored.
	/// </summary>
	private Color GetColor(string colorCode) {
		Color color;
		ColorUtility.TryParseHtmlString(colorCode, out color);
		return color;
	}
}
