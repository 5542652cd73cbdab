/*
 * Fills the attention popup's labels and handles its buttons. The inquiry button first asks for
 * confirmation in a small popup.
 */
using UnityEngine;
using SolteDor;

/// <summary>アテンション表示ポップアップクラス</summary>
public class AttentionPopup : MonoBehaviour
{
	private void Start()
	{
		transform.Find("TitleLabel").GetComponent<UILabel>().text = Message.AttentionTitle;
		transform.Find("MessageLabel").GetComponent<UILabel>().text = Message.AttentionPlistMessage;
		transform.Find("Button/Label").GetComponent<UILabel>().text = Message.AttentionButton;
	}

	/// <summary>問い合わせボタンタップ時の処理</summary>
	public void OnInquiryButton()
	{
		var messageData = new MessagePopup.Format();
		messageData.SetButton(Message.Yes, () =>
		{
			CommonPopupManager.ClosePopup();
			// Opens the inquiry page in the external browser with the user's UID as a query
			// parameter, then quits the app.
			Application.OpenURL(string.Format("https://support.example/ggl/view_inquire.php?d={0}" ,VCPermanentData.GetData(VCPermanentData.KEY.UID)));
			Application.Quit();
		},
		Message.No, () =>
		{
			CommonPopupManager.ClosePopup();
		});
		CommonPopupManager.ShowSmallPopupMessage(Message.ExternalBrowserMessage, null,20, messageData,false,false,"[0e1438]");
	}

	/// <summary>閉じるボタンタップ時の処理</summary>
	public void OnCloseButton()
	{
		CommonPopupManager.ClosePopup();
	}
}
