/*
 * Sends the player's choice at a paid story choice to the server and stores the reply in one
 * shared StorySelectPayDto, reached through _StorySelectPay. Using fills the Send part from the
 * running story and drives the request once per frame. It then writes the reply into the Response
 * part before setting isDone.
 */
using System.Collections.Generic;
using System.Collections;
using SolteDor;
using ScriptEngine;

/*
 * ストーリー・選択式課金確認
 * GET /api/story_choice_answer_api.php
 */
public class StorySelectPayDao {

	//--------------------
	//データプロパティ
	//--------------------
	/** データ取得完了フラグ */
	private static bool isDone = false;
	/** @brief 課金選択情報*/
	private static StorySelectPayDto m_storySelectPay = null;

	//--------------------
	//    アクセサ
	//--------------------
	public static StorySelectPayDto _StorySelectPay {
		get {
			init();
			return m_storySelectPay;
		}
	}
	//--------------------
	//       処理
	//--------------------
	private static void init() {
		if(!isDone) {
			Debug.LogError("StorySelectPayDaoへのアクセスはUsing後!!");
		}
		if(m_storySelectPay == null) {
			m_storySelectPay = new StorySelectPayDto();
		}
	}
	/*
		 * 使用開始
		 */
	public static IEnumerator Using(int choiced_select_index, int coupon_id) {
		isDone = false;
		if(isDone) {
			yield break;
		}
		init();
		/*StoryHandlerシングルトン*/
		StoryHandler storyHandler = StoryHandler.Singleton();
		// The story config must be a PersonalConfig; otherwise the as cast gives null and the next
		// line throws NullReferenceException.
		PersonalConfig personalConfig = storyHandler.GetConfig() as PersonalConfig;
		// 送信データ作成
		m_storySelectPay.m_Send.scenario_id = personalConfig.MScenarioId.ToString();
		m_storySelectPay.m_Send.gstory_id = personalConfig.GstoryId;
		m_storySelectPay.m_Send.sheet_id = storyHandler.Player.CurrentSheetNumber;
		// The caller's zero-based index is sent one-based, so choice 0 goes out as 1.
		m_storySelectPay.m_Send.choiced = choiced_select_index + 1;
		m_storySelectPay.m_Send.coupon_id = coupon_id;
		Dictionary<string, object> sendDic = m_storySelectPay.m_Send.ToDic();
		string responseData = "";
		IEnumerator process = CommonWebRequest.Api("/api/story_choice_answer_api.php", sendDic, (string response) => {
			responseData = response;
		});
		while(process.MoveNext()) {
			yield return null;
		}
		// An empty body leaves isDone false, and the Response fields keep whatever an earlier call
		// stored.
		if(string.IsNullOrEmpty(responseData)) {
			yield break;
		}
		
		// 取得データ反映
		Dictionary<string,object> data = MiniJson.Deserialize(responseData) as Dictionary<string,object>;
		m_storySelectPay.m_Response.ToObj(data);
		isDone = true;
	}
}
