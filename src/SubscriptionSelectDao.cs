/*
 * Posts a subscription selection id to the server and stores the returned selection type in one
 * static integer. There is no completion flag: the value starts at 0 and keeps its old content
 * when a request fails or the reply lacks the key. Callers therefore cannot tell a fresh result
 * from an old one by reading it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;
/*
 * DB_SubscriptionSelect.DBI
 * POST /api/post_subscription_select_api.php
 * ブレイン課金プラン変更状態取得Dao
 */
public class SubscriptionSelectDao : MonoBehaviour {
	//--------------------
	//データプロパティ
	//--------------------
	/*@ブレイン課金プラン変更状態タイプ*/
	private static int subscriptionSelectType;
	//--------------------
	//    アクセサ
	//--------------------
	public static int SubscriptionSelectType {
		get {
			return subscriptionSelectType;
		}
	}
	//--------------------
	//       処理
	//--------------------
	/*
	 * 使用開始
	 * blackplan選択情報取得 
	 */
	public static IEnumerator Using(int subscription_select_id) {
		//送信データの登録
		Dictionary<string, object> sendDic = new Dictionary<string, object>();
		sendDic.Add("m_subscription_select_id", subscription_select_id);
		string responseData = "";
		//ここにAPIのパスが来ている。
		IEnumerator process = CommonWebRequest.Api("/api/post_subscription_select_api.php", sendDic, (string response) => {
			responseData = response;
		});
		//送信したら、yield returnでAPI通信を返す。
		while(process.MoveNext()) {
			// The inner request is polled once per frame; the values it yields are not passed on.
			yield return null;
		}
		//帰ってきたデータが空なら、ここで止める。
		if(string.IsNullOrEmpty(responseData)) {
			//通信エラーだからコンフィグだすしかない。
			yield break;
		}
		//最初に"{"で始まるのでDictionary、"["で始まるとList
		IDictionary<string, object> data = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
		//送られてくる値の生成
		if(data != null && data.ContainsKey("subscription_select_type") && data["subscription_select_type"] != null) {
			subscriptionSelectType = Convert.ToInt32(data["subscription_select_type"]);
		}
	}
}
