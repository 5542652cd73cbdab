/*
 * Fetches the subscription purchase history and keeps it as a static list of SubscribeHistoryDto
 * rows, each holding a plan name, a date and a payer name as strings. Using clears the list and
 * drives the request once per frame. It then rebuilds the list from the u_subscription_history
 * array before setting isDone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/*
 * DB_SubscriptionHistory.DBI
 * GET /api/get_subscription_history_api.php
 * 定期購入履歴リスト表示Dao
 */
public class SubscribeHistoryDao {
	//--------------------
	//    データプロパティ
	//--------------------
	/** データ取得完了フラグ */
	private static bool isDone = false;
	/** @brief 定期購入リストのデータ*/
    private static IList<SubscribeHistoryDto> subscribeHistoryList = null;
	//--------------------
	//    アクセサ
	//--------------------
	public static IList<SubscribeHistoryDto> SubscribeHistoryList {
		get {
			// init logs an error when Using has not finished, but the list is still returned, and
			// in that case it is empty rather than null.
			init();
			return subscribeHistoryList;
		}
	}
	//--------------------
	//       処理
	//--------------------
	/*
	 * 初期化 
	 */
	private static void init() {
		if(!isDone) {
			Debug.LogError("MasterDaoへのアクセスはUsing後!!");
		}
		if(subscribeHistoryList == null) {
			subscribeHistoryList = new List<SubscribeHistoryDto>();
		}
	}
	/*
	 * 使用開始 
	 */
	public static IEnumerator Using(Dictionary<string,object> sendDic) {
		// The list is replaced by an empty one before the request is sent, so a failed request
		// leaves an empty list rather than the previous history.
		isDone = false;
		if(isDone) {
			yield break;
		}
		//リストをクリアする為の処理
		subscribeHistoryList = new List<SubscribeHistoryDto>();
		//返り値の文字列変わります。
		string responseData = "";
		//イテレータのiEnumにUseでPublic変数をひきつる
		IEnumerator process = CommonWebRequest.Api("/api/get_subscription_history_api.php", sendDic, (string response) => {
			responseData = response;
		});
		while(process.MoveNext()) {
			yield return null;
		}
		if(string.IsNullOrEmpty(responseData)) {
			//通信エラーだからコンフィグだすしかない。
			yield break;
		}
		// When the body is not a JSON object or lacks a non-null u_subscription_history, isDone is
		// still set and the list stays empty. Each array element must be an object, or the foreach
		// cast throws InvalidCastException.
		IDictionary<string, object> data = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
		//定期購入履歴リスト作成。
		if(data != null && data.ContainsKey("u_subscription_history") && data["u_subscription_history"] != null) {
        	IList subscriptionhistory = data["u_subscription_history"] as IList;
			subscribeHistoryList = new List<SubscribeHistoryDto>(subscriptionhistory.Count);
			foreach(IDictionary<string,object> content in subscriptionhistory) {
                subscribeHistoryList.Add(new SubscribeHistoryDto(content));
			}	
		}
		isDone = true;
	}
}

/*
 * DB_SubscriptionHistory.DBI
 * GET /api/get_subscription_history_api.php
 * 定期購入リスト表示Dto
 */
public class SubscribeHistoryDto {
	
	//--------------------
	//    データプロパティ
	//--------------------
    /*@ブレイン課金プラン名*/
    string planname;
    /*@ブレイン課金購入日*/
    string date;
    /*@支払いした名前*/
    string name;

	//--------------------
	//    アクセサ
	//--------------------
	/*
	 * アクセサ プラン名変数をget
	 */
	public string PlanName {
		get {
			return planname;
		}
	}
	/*
	 * アクセサ 時間変数をget
	 */
	public string Date {
		get {
			return date;
		}
	}
	/*
	 * アクセサ 支払者名変数をget
	 */
	public string Name {
		get {
			return name;
		}
	}

	//--------------------
	//      処理
	//--------------------
	/*
	 * コンストラクタ
	 * dataを読み込む
	 */
	public SubscribeHistoryDto(IDictionary<string,object> data) {
        // All three keys are indexed directly, so a row missing one throws KeyNotFoundException,
        // and a non-string value throws InvalidCastException.
        planname = (string)data["planname"];
        date = (string)data["date"];
        name = (string)data["name"];
	}
}
