/*
 * Fills the labels of an update-prompt popup with fixed text in Awake, widens two labels, moves
 * the Ggl label, and activates the Ggl label and message group. The OK button opens an external
 * store page and then shows a new copy of this same popup. This popup is not closed here, so the
 * prompt stays on screen after OK.
 */
using UnityEngine;

public class UpdateMessagePopup : MonoBehaviour
{
	private const string AppLabel = "新しいバージョンがリリースされました。ストアでアップデートを行って下さい。";

	private const string GglLabel = "新しいバージョンがリリースされました。ストアでアップデートを行って下さい。";

	private const string AmzLabel = "新しいバージョンがリリースされました。ストアでアップデートを行って下さい。";

	private const string AppMessage1 = "[u]※アップデートが行えない場合※[/u]";

	private const string AppMessage2 = "ストア側でアップデート情報が正しく取得できていない可能性がございます。下記をお試しいただけますでしょうか。";

	private const string AppMessage3 = "・App Storeの「アップデート」タブを開き、\n画面を下方にスワイプしてください";

	private const string AppMessage4 = "それでも解消しない場合、アプリを削除せず\n再度時間をおいてからのアクセスをお願いします";

	private const string GglMessage1 = "";

	private const string GglMessage2 = "";

	private const string GglMessage3 = "";

	private const string AmzMessage1 = "";

	private const string AmzMessage2 = "";

	private const string AmzMessage3 = "";

	public void Awake()
	{
		// Labels are found by child path, so the prefab must contain every name used here.
		base.transform.Find("AppLabel").GetComponent<UILabel>().text = "新しいバージョンがリリースされました。ストアでアップデートを行って下さい。";
		base.transform.Find("GglLabel").GetComponent<UILabel>().text = "新しいバージョンがリリースされました。ストアでアップデートを行って下さい。";
		base.transform.Find("AmzLabel").GetComponent<UILabel>().text = "新しいバージョンがリリースされました。ストアでアップデートを行って下さい。";
		base.transform.Find("AppMessage/Message_1").GetComponent<UILabel>().text = "[u]※アップデートが行えない場合※[/u]";
		base.transform.Find("AppMessage/Message_2").GetComponent<UILabel>().text = "ストア側でアップデート情報が正しく取得できていない可能性がございます。下記をお試しいただけますでしょうか。";
		base.transform.Find("AppMessage/Message_3").GetComponent<UILabel>().text = "・App Storeの「アップデート」タブを開き、\n画面を下方にスワイプしてください";
		base.transform.Find("AppMessage/Message_4").GetComponent<UILabel>().text = "それでも解消しない場合、アプリを削除せず\n再度時間をおいてからのアクセスをお願いします";
		base.transform.Find("GglMessage/Message_1").GetComponent<UILabel>().text = "";
		base.transform.Find("GglMessage/Message_2").GetComponent<UILabel>().text = "";
		base.transform.Find("GglMessage/Message_3").GetComponent<UILabel>().text = "";
		base.transform.Find("AmzMessage/Message_1").GetComponent<UILabel>().text = "";
		base.transform.Find("AmzMessage/Message_2").GetComponent<UILabel>().text = "";
		base.transform.Find("AmzMessage/Message_3").GetComponent<UILabel>().text = "";
		// Both labels get a width of 600, and GglLabel sits at (0, 60, 0) within this popup.
		base.transform.Find("AppLabel").GetComponent<UILabel>().width = 600;
		base.transform.Find("GglLabel").GetComponent<UILabel>().width = 600;
		base.transform.Find("GglLabel").localPosition = new Vector3(0f, 60f, 0f);
		base.transform.Find("GglLabel").gameObject.SetActive(value: true);
		base.transform.Find("GglMessage").gameObject.SetActive(value: true);
	}

	public void OnOkButton()
	{
		// Opens the store listing through the platform's URL handler, outside the app.
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.storyapp");
		RepeatForceUpdateMessage();
	}

	/// <summary>
	/// Reloads the prefab from Resources on each call and opens it through CommonPopupManager.
	/// </summary>
	private static void RepeatForceUpdateMessage()
	{
		GameObject original = Resources.Load<GameObject>("Prefabs/Popup/UpdateMessagePopup");
		CommonPopupManager.ShowPopup(original, null);
	}
}
