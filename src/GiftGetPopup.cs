/*
 * Shows a gift popup listing the points and hearts received, and closes it on OK.
 */
using UnityEngine;
using SolteDor;

public class GiftGetPopup : MonoBehaviour
{
	private int getPointCount;												//獲得ポイント数
	private int getHeartCount;												//獲得ハート数
	
	/// <summary>
	/// ポイント獲得表示ポップ
	/// </summary>
	public void ShowGiftGetPopup(int pointCount, int heartCount)
	{
		transform.Find("GetLabel").GetComponent<UILabel>().text	= Message.GiftGetMessage;
		// These counts are stored so SetGiftGetList can build the label from them.
		getPointCount = pointCount;
		getHeartCount = heartCount;
		SetGiftGetList();
	}

	/// <summary>
	/// ギフト獲得表示（ポイント獲得）
	/// </summary>
	public void SetGiftGetList()
	{
		string pointMes = "";
		string heartMes = "";
		// Each part appears only for a positive count, and the two are joined directly. For
		// example, 10 points and 0 hearts show only the point text, and zero for both leaves the
		// label empty.
		if(getPointCount>0){
			pointMes = string.Format(Message.GiftGetPointLabel, getPointCount);
		}
		if(getHeartCount>0){
			heartMes = string.Format(Message.GiftGetHeartLabel, getHeartCount);
		}
		transform.Find("PointLabel").GetComponent<UILabel>().text	= pointMes + heartMes;
		transform.Find("DescriptionBackground/Label").GetComponent<UILabel>().text	= Message.GiftGetLabel;
	}

	/// <summary>
	/// OKボタン
	/// </summary>
	public void OnCloseButton()
	{
		CommonPopupManager.ClosePopup();
	}
}
