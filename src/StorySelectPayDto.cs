/*
 * Pairs the request and reply of the paid-choice API. Send turns its fields into the request
 * dictionary, and Response reads the reply into typed fields; one StorySelectPayDto holds both,
 * and StorySelectPayDao reuses it between calls.
 */
using System;
using System.Collections.Generic;

/*
 * ストーリー・選択式課金確認Dto
 * GET /api/story_choice_answer_api.php
 */
public class StorySelectPayDto {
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
	public StorySelectPayDto() {
		m_Send = new Send();
		m_Response = new Response();
	}

	/*
	 * 送信データ
	 */
	public class Send {
		public int gstory_id;
		public string scenario_id;
		public int sheet_id;
		public int choiced;
		public int coupon_id;

		/*
		 * 送信用Dictionary生成
		 */
		public Dictionary<string, object> ToDic() {
			// Field names and request keys differ: choiced goes out as choice_answer and coupon_id
			// as coupon_m_get_item_id. The tutorial_id entry is added only when
			// UserDao.GetDtoTutorialDisplay returns true for the SelectPay tutorial.
			Dictionary<string, object> sendDic = new Dictionary<string, object>();
			sendDic.Add("gstory_id", gstory_id);
			sendDic.Add("scenario_id", scenario_id);
			sendDic.Add("sheet_id", sheet_id);
			sendDic.Add("choice_answer", choiced);
			sendDic.Add("coupon_m_get_item_id", coupon_id);
			if(UserDao.GetDtoTutorialDisplay(TutorialType.SelectPay, 0)) {
				sendDic.Add("tutorial_id", 13);
			}
			return sendDic;
		}
	}

	/*
	 * 受信データ
	 */
	public class Response {
		/** @brief 課金結果 */
		public Status pay_result;
		/** @brief スコア */
		public int score;
		/** @brief 交換ハート */
		public int exchangeHeart;
		/** @brief ビギナーセットハート状態フラグ */
		public bool beginnerSetHeartStatusFlag;

		private const string key_pay_result = "exchange_result";
		private const string key_pay_score = "score";
		private const string key_exchange_heart = "exchange_heart";
		private const string key_limited_item_heart = "beginner_set_heart_status_flag";

		/*
		 * 受信データ反映
		 */
		public void ToObj(Dictionary<string, object> Dic) {
			// Each key is applied only when present, so absent keys keep values from an earlier
			// reply. An undefined result code maps to Error: 1 becomes Success, but 5 becomes
			// Error.
			if(Dic.ContainsKey(key_pay_result)) {
				int result = Convert.ToInt32(Dic[key_pay_result]);
				if(Enum.IsDefined(typeof(Status), result)) {
					pay_result = (Status)Enum.ToObject(typeof(Status), result);
				} else {
					pay_result = Status.Error;
				}
			}
			if(Dic.ContainsKey(key_pay_score)) {
				score = Convert.ToInt32(Dic[key_pay_score]);
			}
			if(Dic.ContainsKey(key_exchange_heart)) {
				exchangeHeart = Convert.ToInt32(Dic[key_exchange_heart]);
			}
			if(Dic.ContainsKey(key_limited_item_heart)) {
				// The value must be a JSON boolean; the direct cast throws InvalidCastException
				// for a number such as 1.
				beginnerSetHeartStatusFlag = (bool)Dic[key_limited_item_heart];
			}
		}

		/*
		 * 課金結果
		 */
		public enum Status {
			LackOfPoint = 0,
			Success = 1,
			Error = 9,
		}
	}
}
