/*
 * Fetches the home ranking data through a coroutine and keeps it in a static RankingDao for other
 * code to read. Using skips the request while isDone is set, and Reset clears that flag so the
 * next call fetches again.
 */
using System.Collections;
using System.Collections.Generic;

public class RankingTabDao
{
	private static RankingDao rankingDao;
	private static bool isDone = false;

	public static RankingDao RankingDao
	{
		get { return rankingDao; }
	}

	public static IEnumerator Using()
	{
		if(isDone)
		{
			yield break;
		}

		Dictionary<string, object> reqData = new Dictionary<string, object>();
		string responseData = "";
		IEnumerator process = CommonWebRequest.Api("/api/home_ranking_api.php", reqData, (string response) => responseData = response);
		while (process.MoveNext())
		{
			yield return null;
		}
		// An empty response leaves isDone false and the previous RankingDao in place.
		if (string.IsNullOrEmpty(responseData))
		{
			yield break;
		}

		IDictionary<string, object> dataAll = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

		// The old RankingDao is replaced before parsing, so after a failure only the lists set
		// before it remain.
		rankingDao = new RankingDao();
		try
		{
			// A missing ranking key or a response that is not a JSON object throws here and is
			// logged by the catch below.
			IDictionary<string, object> data = dataAll["ranking"] as Dictionary<string, object>;
			if (data != null)
			{
				if (data.ContainsKey("ranking_list") && data["ranking_list"] != null)
				{
					rankingDao.SetRankingList(data["ranking_list"] as IList);
				}
				if (data.ContainsKey("ranking_chara_story") && data["ranking_chara_story"] != null)
				{
					rankingDao.SetCahraStory(data["ranking_chara_story"] as IList);
				}
				if (data.ContainsKey("ranking_story_caption") && data["ranking_story_caption"] != null)
				{
					rankingDao.SetStoryCaption(data["ranking_story_caption"] as IList);
				}
			}
		}
		catch (System.Exception e)
		{
			UnityEngine.Debug.LogError("ランキングデータ取得失敗");
			UnityEngine.Debug.LogError(e.StackTrace);
		}

		// Set even after a caught failure, so no retry happens until Reset.
		isDone = true;
	}

	/// <summary>
	/// 取得済みだと次回の取得に影響を及ぼすので、このメソッドを呼ぶ
	/// </summary>
	public static void Reset()
	{
		isDone = false;
	}
}
