/*
 * Asks to unlock a back-number gacha series with points and reports the outcome. ShowPopup stores
 * the series id and title and shows the point balance. For a non-positive id it shows the
 * cannot-release message at once instead. OnGachaPlayExecute posts the release API request and
 * reads use_status from the JSON reply. Status 0 shows a success message with a button to the
 * event top; other statuses show a failure message whose dismissal loads a scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class GachaReleaseExchangePopup : MonoBehaviour
{
	private bool isClose;

	private int sendGachaSeriesId;
	private string gachaEventTitle;

	/// <summary>
	/// These values are compared against the use_status field of the release API reply.
	/// </summary>
	private enum ReleaseExchangeStatus{
		Release = 0,
		Failed = 1,
		Impossible = 2
	}
	private bool isDone = false;
	/// <summary>
	/// Defaults to Impossible, so a reply that is empty or lacks use_status is treated as
	/// impossible.
	/// </summary>
	private int useStatus = (int)ReleaseExchangeStatus.Impossible;


	void Awake () {
	}
	
	void Start () {
	}
	
	void Update () {
	}

	/// <summary>
	/// 特別ガチャ情報表示
	/// </summary>
	public void ShowPopup(int gachaSeriesId, int backNumberReleasePoint, string title)
	{
		if(gachaSeriesId > 0){
			sendGachaSeriesId = gachaSeriesId;
			gachaEventTitle = title;
			transform.Find("MessageLabel").GetComponent<UILabel>().text = string.Format(Message.GachaReleaseTitleCaption, gachaEventTitle);
			// Shows total points and the balance after the release cost; for example, 500 points
			// and a cost of 200 show 500 and 300.
			transform.Find("UseHeartLabel").GetComponent<UILabel>().text = string.Format(Message.GachaReleasePoint, UserDao.TotalPoint, (UserDao.TotalPoint - backNumberReleasePoint));
			transform.Find("HeaderLabel").GetComponent<UILabel>().text = string.Format(Message.GachaReleaseHeader);
		}else{
			gachaPlayFailure((int)ReleaseExchangeStatus.Impossible);
		}
	}

	public void OnGachaPlayExecute()
	{
		// Resetting both fields lets Using send a new request and makes a missing reply end as
		// Impossible.
		useStatus = (int)ReleaseExchangeStatus.Impossible;
		isDone = false;
		StartCoroutine(StartPostGachaRelease());                                       // 実行
	}

	/// <summary>
	/// ガチャ解放API通信
	/// </summary>
	/// <returns>The using.</returns>
	/// <param name="gachaSeriesId">Gacha series identifier.</param>
	private IEnumerator Using(int gachaSeriesId)
	{
		// Once isDone is set, a second call returns without a request until OnGachaPlayExecute
		// clears it.
		if(isDone){yield break;}

		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("m_gacha_series_id", gachaSeriesId);
		string responseData = "";
		IEnumerator process = CommonWebRequest.Api("/api/gacha_back_number_release.php", parameters, delegate(string response)
		{
			responseData = response;
		}, true, null);
		while( process.MoveNext() ) yield return null;
		// With an empty reply, useStatus keeps its reset value, Impossible.
		if( string.IsNullOrEmpty( responseData ) )             // レスポンスが空ならリターン
		{
			yield break;
		}
		IDictionary<string, object> data = MiniJson.Deserialize(responseData) as Dictionary<string, object>;
		try
		{
			// Only use_status is read and other keys are ignored; a reply without it leaves
			// useStatus unchanged.
			foreach( KeyValuePair<string, object> pair in data )
			{
				if(pair.Key == "use_status")
				{
					useStatus = System.Convert.ToInt32(pair.Value);
				}
			}
			isDone = true;
		}
		catch( KeyNotFoundException e )                                   // キーが違う場合はキー名に誤りがある可能性
		{
			Debug.LogError( "データ取得失敗（インターフェースが異なる）" );
			Debug.LogError( e.StackTrace );
		}
		isDone = true;
	}

	/// <summary>
	/// ガチャ解放実行後の処理
	/// </summary>
	private IEnumerator StartPostGachaRelease()
	{
		yield return StartCoroutine(Using(sendGachaSeriesId));
		if(useStatus == (int)ReleaseExchangeStatus.Release)
		{
			gachaReleaseSuccess();
		}
		else
		{
			// Any status other than Release (0) is handled by gachaPlayFailure.
			gachaPlayFailure(useStatus);
		}
	}

	/// <summary>
	/// ガチャ解放成功
	/// </summary>
	private void gachaReleaseSuccess()
	{
		MessagePopup.Format format = new MessagePopup.Format();
		string message = string.Format(Message.GachaReleaseSuccess, gachaEventTitle);
		format.SetButton( Message.GachaReleaseGoEventTop, delegate()
		{
			// イベントTOPに遷移
			StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventTopScene));
		});
		// No close callback is passed here, unlike the failure popup, so only the button loads the
		// event top.
		CommonPopupManager.ShowSmallPopupMessage(message,null,20,format,false,false,"[0e1438]");
	}

	/// <summary>
	/// ガチャプレイ失敗
	/// </summary>
	private void gachaPlayFailure(int releaseStatus)
	{
		string eventMessage = "";
		SceneName nextScene = SceneName.GachaEventTopScene;
		// Failed returns to the event top and Impossible to the item list. Any other code shows an
		// empty message and goes to the event top.
		switch(releaseStatus)
		{
			case (int)ReleaseExchangeStatus.Failed:
				eventMessage = Message.GachaReleaseFailed;
				nextScene = SceneName.GachaEventTopScene;
				break;
			case (int)ReleaseExchangeStatus.Impossible:
				eventMessage = Message.GachaReleaseImpossible;
				nextScene = SceneName.GachaEventItemListScene;
				break;
		}
		MessagePopup.Format format = new MessagePopup.Format();
		format.SetButton( Message.OK, delegate()
			{
				// 次の画面に遷移
				StartCoroutine(CommonSceneManager.LoadScene(nextScene));
			});
		CommonPopupManager.ShowSmallPopupMessage(eventMessage,delegate(){
			// 次の画面に遷移
			StartCoroutine(CommonSceneManager.LoadScene(nextScene));
		},20,format,false,false,"[0e1438]");
	}


	/// <summary>
	/// 閉じる処理
	/// </summary>
	public void OnCloseButton()
	{
		if(isClose)
		{
			// 既に閉じる処理が呼ばれている場合は処理を行わない
			return;
		}
		CommonPopupManager.ClosePopup();
		isClose = true;
	}

	/// <summary>
	/// カラーコード
	/// </summary>
	private Color GetColor (string colorCode)
	{
		// Returns the color that ColorUtility.TryParseHtmlString writes for the given HTML color
		// code.
		Color color;
		ColorUtility.TryParseHtmlString(colorCode, out color);
		return color;
	}
}
