/*
 * Holds the request and reply of the chapter release API. Send carries only the chapter id.
 * Response reads the next scenario id and an exchange result, which reuses the status enum of
 * TimeReleaseStoryInfoDto.Response.
 */
using System;
using System.Collections.Generic;

/*
 * ストーリー・期間限定リクエストチェックDto
 * GET /api/post_play_limit_release_api.php
 */
public class TimeReleaseRequestDto {
	//--------------------
	//データプロパティ
	//--------------------
	/** @brief 送信データ */
	public Send m_Send;
	/** @brief 受信データ */
	public Response m_Response;

	//--------------------
	//      処理
	//--------------------
	public TimeReleaseRequestDto() {
		m_Send = new Send();
		m_Response = new Response();
	}

	/*
	 * 送信データ
	 */
	public class Send {
		public int chapter_id;

		/*
		 * 送信用Dictionary生成
		 */
		public Dictionary<string, object> ToDic() {
			Dictionary<string, object> sendDic = new Dictionary<string, object>();
			sendDic.Add("chapter_id", chapter_id);
			return sendDic;
		}
	}

	/*
	 * 受信データ
	 */
	public class Response {
		private const string key_scenario_id = "next_scenario_id";
		private const string key_exchange_result = "exchange_result";

		/** @brief 次のシナリオID */
		public int scenario_id;
		/** @brief 交換結果 */
		public TimeReleaseStoryInfoDto.Response.Status exchange_result;

		/*
		 * 受信データ反映
		 */
		public void ToObj(Dictionary<string, object> responseDic) {
			// Absent keys leave the fields unchanged, so a reply without next_scenario_id keeps
			// the earlier scenario id.
			if(responseDic.ContainsKey(key_scenario_id)) {
				scenario_id = Convert.ToInt32(responseDic[key_scenario_id]);
			}
			if(responseDic.ContainsKey(key_exchange_result)) {
				int result = Convert.ToInt32(responseDic[key_exchange_result]);
				// A defined code is stored and the method returns; any other code, such as one
				// outside the enum, falls through to the error member.
				if(Enum.IsDefined(typeof(TimeReleaseStoryInfoDto.Response.Status), result)) {
					exchange_result = (TimeReleaseStoryInfoDto.Response.Status)Enum.ToObject(typeof(TimeReleaseStoryInfoDto.Response.Status), result);
					return;
				}
				exchange_result = TimeReleaseStoryInfoDto.Response.Status.error;
			}
		}
	}
}
