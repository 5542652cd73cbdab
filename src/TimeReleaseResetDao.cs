/*
 * Sends a reset request for the time-limited story state and stores the returned reset_flag as an
 * integer. Using drives the request once per frame, then sets isDone. Reading ResetResult before
 * that logs an error but still returns the stored value, which is 0 before any reply.
 */
using System.Collections;
using System.Collections.Generic;
using SolteDor;
/*
 * ストーリー・期間限定リクエスト完了
 * GET /api/post_play_limit_reset_api.php
 */
public class TimeReleaseResetDao {

	//--------------------
	//データプロパティ
	//--------------------
	/** データ取得完了フラグ */
	private static bool isDone = false;
    /** ストーリー・期間限定情報ポップアップリセット完了フラグ */
    private static int resetResult;

	//--------------------
	//    アクセサ
	//--------------------
	public static int ResetResult {
		get {
			init();
			return resetResult;
		}
	}
	//--------------------
	//      処理
	//--------------------
	/*
	 * 初期化 
	 */
	private static void init() {
		if(!isDone) {
			Debug.LogError("TimeReleaseClearDaoへのアクセスはUsing後!!");
		}
	}
	/*
	 * 使用開始
	 * ストーリー情報取得 
	 * @brief リセットフラグ
	 */
	public static IEnumerator Using(Dictionary<string, object> sendDic) {
		isDone = false;
		if(isDone) {
			yield break;
		}
		//返り値の文字列変わります。
		string responseData = "";
		//イテレータのiEnumだす前にActionを渡す。
		IEnumerator process = CommonWebRequest.Api("/api/post_play_limit_reset_api.php", sendDic, (string response) => {
			responseData = response;
		});
		while(process.MoveNext()) {
			yield return null;
		}
		if(string.IsNullOrEmpty(responseData)) {
			//通信エラーだからコンフィグだすしかない。
			yield break;
		}
		IDictionary<string, object> data = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
		// reset_flag is indexed directly, so a reply without it throws KeyNotFoundException and
		// leaves isDone false.
		resetResult = System.Convert.ToInt32(data["reset_flag"]);
		isDone = true;
	}
}
