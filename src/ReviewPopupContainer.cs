using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * ストーリークリア後の評価ポップアップ
 * Asks for a 1-5 star rating of the story just read and sends it.
 */
public class ReviewPopupContainer : MonoBehaviour
{
	[SerializeField]
	Transform ReviewPanel;

	// 星の数
	private const int STAR_MAX = 5;

	// 評価するストーリー
	private int gstoryId;

	// Set once a rating is sent, so repeated taps send nothing more.
	private bool isSent = false;

	/**
	 * ポップアップの表示制御
	 */
	public void Show()
	{
		transform.gameObject.SetActive(true);
		gstoryId = SessionData.Get<int>(SessionDataKey.REVIEW_GSTORY_ID, 0);
		MGstoryDto dto = MasterDao.MGstoryDao.GetDto(gstoryId);
		ReviewPanel.Find("TitleLabel").GetComponent<UILabel>().text = dto.Name;
		ReviewPanel.Find("StarLabel").GetComponent<UILabel>().text = Message.StoryReviewCheckStarLabel;
		for (int i = 1; i <= STAR_MAX; i++)
		{
			EventDelegate eventDelegate = new EventDelegate(this, "OnTapStar");
			eventDelegate.parameters[0].value = i;
			ReviewPanel.Find("Star" + i).GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
		}
	}

	/**
	 * 星タップ：評価を送信して閉じる
	 */
	public void OnTapStar(int rating)
	{
		if (isSent)
		{
			return;
		}
		isSent = true;
		// The tapped star and those before it light up.
		for (int i = 1; i <= STAR_MAX; i++)
		{
			ReviewPanel.Find("Star" + i + "/On").gameObject.SetActive(i <= rating);
		}
		StartCoroutine(SendRating(rating));
	}

	private IEnumerator SendRating(int rating)
	{
		var param = new Dictionary<string, object>();
		param.Add("m_gstory_id", gstoryId);
		param.Add("rating_number", rating);
		yield return StartCoroutine(StoryRatingRegistDao.Using(param));
		CommonPopupManager.ClosePopup();
	}
}
