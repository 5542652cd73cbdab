/*
 * Shows a confirmation popup whose message and OK label are filled from fixed text; OK starts the
 * story scene for the scenario id held in session data.
 */
using UnityEngine;

public class NextPopupContainer : MonoBehaviour {

	/**
	 * ポップアップの表示制御
	 */
	public void Show(){
		transform.gameObject.SetActive(true);

		// 確認文言
		transform.Find("Message").GetComponent<UILabel>().text = Message.NextpPopupMessage;

		transform.Find("OkButton/Label").GetComponent<UILabel>().text = Message.Yes;
	}

	/*
	 * Yesボタンが押されたとき
	 */
	public void OnOkButton() {
		SessionData.Set<int>(SessionDataKey.STORY_SCENARIO_ID, SessionData.Get<int>(SessionDataKey.SCENARIO_ID));
		StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
	}
}
