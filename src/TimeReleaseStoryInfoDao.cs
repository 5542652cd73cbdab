/*
 * Fetches time-limited information for one chapter and keeps it in one shared
 * TimeReleaseStoryInfoDto, reached through _Dto. Using sets the chapter id in the Send part and
 * drives the request once per frame. It hands the reply to the Response part and only then sets
 * isDone, so a failed call leaves isDone false.
 */
using System.Collections;
using System.Collections.Generic;
using SolteDor;

/*
 * ストーリー・期間限定情報取得
 * GET /api/get_play_limit_release_api.php
 */
public class TimeReleaseStoryInfoDao {

	//--------------------
	//データプロパティ
	//--------------------
	/** データ取得完了フラグ */
	private static bool isDone = false;
    /** タイム・リリース 情報Dto*/
    private static TimeReleaseStoryInfoDto m_Dto = null;

	//--------------------
	//    アクセサ
	//--------------------
	public static TimeReleaseStoryInfoDto _Dto {
		get {
			init();
			return m_Dto;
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
			Debug.LogError("TimeRelaseStoryInfoDaoへのアクセスはUsing後!!");
		}
		if(m_Dto == null) {
			m_Dto = new TimeReleaseStoryInfoDto();
		}
	}
	/*
		 * 使用開始
		 * ストーリー情報取得 
		 */
	public static IEnumerator Using(int chapter_id) {
		isDone = false;
		if(isDone) {
			yield break;
		}
		init();
        
        //パラメータの設定
        m_Dto.m_Send.chapter_id = chapter_id;
		//送信データ生成
		Dictionary<string, object> sendDic = m_Dto.m_Send.ToDic();
		string responseData = "";
		//APIアクセス
		IEnumerator process = CommonWebRequest.Api("/api/get_play_limit_release_api.php", sendDic, (string response) => {
			responseData = response;
		});
		while(process.MoveNext()) {
			yield return null;
		}
		// An empty body returns early. The Dto keeps this chapter's Send data, but the Response
		// still holds values from an earlier reply.
		if(string.IsNullOrEmpty(responseData)) {
			//通信エラーだからコンフィグだすしかない。
			yield break;
		}
		//最初に"{"で始まるのでDictionary、"["で始まるとList
		Dictionary<string, object> data = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
		//結果生成
		m_Dto.m_Response.ToObj(data);
		isDone = true;
	}
}
