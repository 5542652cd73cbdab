/*
 * Show activates the popup and starts a coroutine. It looks up the gstory ID stored under
 * RECOMMEND_GSTORY_ID in the master data and posts its title and chara IDs to the recommend API.
 * The response fills recommendGstoryList and recommendGstoryDic. CreateThumbnail then clones the
 * template button for the listed gstories, and tapping one opens ReccomendDetailPopup with that
 * gstory's caption.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/**
 * ストーリークリア後の関連ストーリー紹介ポップアップ
 */
public class RecommendPopupContainer : MonoBehaviour
{
	/**
	 * 関連ストーリー
	 */
	[SerializeField]
	Transform ReccomendPanel;

	// At most this many thumbnails are shown.
	private const int THUMBNAIL_MAX = 3;

	// recommendGstoryList
	private IList<int> recommendGstoryList = new List<int>();

	// recommendGstoryDic
	private IDictionary<int, string> recommendGstoryDic = new Dictionary<int, string>();

	/**
	 * ポップアップの表示制御
	 */
	public void Show()
	{
		transform.gameObject.SetActive(true);
		StartCoroutine(this.StartTask());
	}

	/**
	 * 読み終えたストーリーの作品・キャラの関連ストーリーを取得して表示
	 */
	private IEnumerator StartTask()
	{
		// A missing session key gives ID 0. If the master data has no such gstory, no request is
		// sent and only the label is set.
		MGstoryDto dto = MasterDao.MGstoryDao.GetDto(SessionData.Get<int>(SessionDataKey.RECOMMEND_GSTORY_ID, 0));
		if (dto != null)
		{
			var param = new Dictionary<string, object>();
			param.Add("title_id", dto.TitleId);
			param.Add("chara_id", dto.CharaId);
			// Waiting on the nested coroutine makes sure both lists are filled before any
			// thumbnail is built.
			yield return StartCoroutine(Using("/api/get_recommend_api.php", param));
		}
		CreateThumbnail();
	}

	/*
	 * サムネイル作成
	 */
	private void CreateThumbnail()
	{
		ReccomendPanel.Find("ReccomendLabel").GetComponent<UILabel>().text = Message.RecommendTitleMessage;

		Transform thumbnailButton = ReccomendPanel.Find("Table/ThumbnailButtonBase");
		int count = 0;
		foreach (int recommendGstory in recommendGstoryList)
		{
			// count grows only for shown entries, so IDs missing from the master data take no
			// slot. For example, [5, 9, 7, 8] with 9 unknown shows 5, 7 and 8.
			if (count >= THUMBNAIL_MAX)
			{
				break;
			}
			MGstoryDto dto = MasterDao.MGstoryDao.GetDto(recommendGstory);
			if (dto == null)
			{
				continue;
			}
			// Each clone goes under the template's parent (the Table), so the UIGrid.Reposition
			// call below lays it out. The template itself is hidden after the loop.
			GameObject obj = NGUITools.AddChild(thumbnailButton.parent.gameObject, thumbnailButton.gameObject);
			obj.name = recommendGstory.ToString();
			Transform button = obj.transform;
			button.Find("StoryLabel").GetComponent<UILabel>().text = dto.Name;
			// The texture arrives later. The lambda holds this clone's own button, so each image
			// lands on its own thumbnail.
			StartCoroutine(CommonWebRequest.Texture(dto.ImgUrl, (Texture2D texture) =>
			{
				button.Find("ThumbnailTexture").GetComponent<UITexture>().mainTexture = texture;
			}));
			EventDelegate eventDelegate = new EventDelegate(this, "OnTapThumbnail");
			// The first parameter becomes the int argument of OnTapThumbnail for this thumbnail.
			eventDelegate.parameters[0].value = recommendGstory;
			button.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
			count++;
		}
		thumbnailButton.gameObject.SetActive(false);
		ReccomendPanel.Find("Table").GetComponent<UIGrid>().Reposition();
	}

	/**
	 * サムネイルタップ
	 */
	public void OnTapThumbnail(int gstory)
	{
		string caption = "";
		// A gstory with no caption in the response opens the detail popup with "".
		if (recommendGstoryDic.ContainsKey(gstory))
		{
			caption = recommendGstoryDic[gstory];
		}
		GameObject popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ReccomendDetailPopup"), null);
		popup.GetComponent<ReccomendDetailPopup>().Show(gstory, caption);
	}

	/*
	 * 通信 (gstory_list, reccomend_gstory_caption_list)
	 */
	private IEnumerator Using(string url, Dictionary<string, object> sendDic)
	{
		string responseData = "";
		var process = CommonWebRequest.Api(url, sendDic, (string response) => {
			responseData = response;
		});
		// Steps the request one frame at a time. The callback stores the body in responseData.
		while (process.MoveNext())
		{
			yield return null;
		}
		// An empty response leaves the list empty.
		if (string.IsNullOrEmpty(responseData))
		{
			yield break;
		}

		var dic = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
		foreach (var item in (IList)dic["gstory_list"])
		{
			recommendGstoryList.Add(Convert.ToInt32(item));
		}
		// This key may be missing or not an object. In that case every caption stays empty.
		IDictionary<string, object> captionList = dic["reccomend_gstory_caption_list"] as IDictionary<string, object>;
		if (captionList != null)
		{
			foreach (var item in captionList)
			{
				// JSON object keys are strings, so they are converted to the int gstory IDs used
				// for lookup. A repeated ID keeps its last caption.
				recommendGstoryDic[Convert.ToInt32(item.Key)] = (string)item.Value;
			}
		}
	}
}
