/*
 * Holds one answer's routing data on each cloned answer image. TitleRecommendPopup fills the three
 * properties, and a tap on the answer sends the next question id or the title result to the popup
 * on parentPopup.
 */
using UnityEngine;

public class TitleRecommendQuestion : MonoBehaviour
{
    [SerializeField]
	private GameObject parentPopup;

	[SerializeField]
	private int nextQuestionId;

	[SerializeField]
	private int titleId;

	[SerializeField]
	private string titleCaption;

	public int NextQuestionId
	{
		get { return nextQuestionId; }
		set { nextQuestionId = value; }
	}

	public int TitleId
	{
		get { return titleId; }
		set { titleId = value; }
	}

	public string TitleCaption
	{
		get { return titleCaption; }
		set { titleCaption = value; }
	}

	/// <summary>
	/// 回答ボタンをタップしてポップアップ表示
	/// </summary>
	public void OnTitleRecommendQuestionButton()
	{
		// The next question takes priority over the result. For example, nextQuestionId 5 with
		// TitleId 12 loads question 5, and an answer where both are 0 does nothing.
		if (this.nextQuestionId != 0)
		{
			// 次の設問へ
			this.parentPopup.GetComponent<TitleRecommendPopup>().TitleRecommendPop(this.nextQuestionId);
		}
		else if (this.TitleId != 0)
		{
			// 回答結果
			this.parentPopup.GetComponent<TitleRecommendPopup>().PopupResult(this.titleId, this.titleCaption);
		}
	}

}
