/*
 * Shows the player's remaining room key count after a successful release. Awake caches the label
 * components, Start writes the fixed texts, and ShowPopup writes only the key number. ShowPopup
 * relies on keyNumber already having been cached by Awake.
 */
using UnityEngine;

public class MyRoomCharaReleaseSuccessPopup : MonoBehaviour {

	// ウィンドウLabel
	private UILabel header;
	// キー動作説明ラベル
	private UILabel keyLabel;
	// キータイトル
	private UILabel keyTitle;
	// 解放後のマイルームキー数
	private UILabel keyNumber;
	// 閉じるボタンラベル
	private UILabel closeButton;
	
	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		header = transform.Find ("Label").GetComponent<UILabel> ();
		keyLabel = transform.Find ("MyRoomKeyLabel").GetComponent<UILabel> ();
		keyTitle = transform.Find ("MyRoomKeyNumber/Title/Label").GetComponent<UILabel> ();
		// Only AfterLabel is filled here; no before value is shown in this popup.
		keyNumber = transform.Find ("MyRoomKeyNumber/AfterLabel").GetComponent<UILabel> ();
		closeButton = transform.Find ("CloseButton/Label").GetComponent<UILabel> ();
	}

	/// <summary>
	/// メッセージを作成
	/// </summary>
	private void Start()
	{
		// メッセージセット
		header.text = Message.MyRoomCharaReleaseSuccessHeaderLabel;
		keyLabel.text = Message.MyRoomCharaReleaseSuccessKeyLabel;
		keyTitle.text = Message.MyRoomCharaReleaseSuccessKeyTitleLabel;
		closeButton.text = Message.Close;
	}

	// Popup表示
	public void ShowPopup ( int myroomKeyCount ) {
		// キー番号の数値表示
		keyNumber.text = myroomKeyCount.ToString();
	}

	/// <summary>
	/// キャラ一覧表示閉じるボタン押下イベント処理
	/// </summary>
	public void OnCloseButton()
	{
		// Popup終了
		CommonPopupManager.ClosePopup ();
	}
}
