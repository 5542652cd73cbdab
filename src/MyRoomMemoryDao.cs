/*
 * Loads the memory screen's story, album and message data from /api/myroom_memory_api.php and
 * keeps it in static fields. Using is a coroutine that steps the request, parses the JSON with
 * MiniJson, copies the counts and rebuilds the lists, then sets isDone so later calls return at
 * once; Reset clears isDone to force a fresh fetch. The list getters call init first, so they
 * return an empty list rather than null before any data arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

public class MyRoomMemoryDao
{
	/// <summary>
	/// Set once a non-empty response has been handled, including when a KeyNotFoundException was
	/// caught, so Using fetches at most once until Reset.
	/// </summary>
	public static bool isDone = false;

	// プレイ中キャラ名前
	private static string charaName;

	// 報酬CGストーリー解放数
	private static int rewardStoryReleaseCount;

	// 報酬CGストーリー全数
	private static int rewardStoryAllCount;

	// イベントストーリー解放数
	private static int eventStoryReleaseCount;

	// イベントストーリー全数
	private static int eventStoryAllCount;

	// アルバム解放数
	private static int albumReleaseCount;

	// アルバム全数
	private static int albumAllCount;
		
	// ストーリーリスト①
	private static IList<MemoryStoryDto> rewardStoryList;

	// ストーリーリスト②
	private static IList<MemoryStoryDto> eventStoryList;

	// アルバムリスト
	private static IList<MemoryAlbumDto> albumList;

	// 強制メッセージ未読状態フラグ
	private static int unplayedMessageFlag;
	
	// 選択可能メッセージリスト
	private static IList<MemoryMessageDto> messageList;
	/// <summary>
	/// プレイ中キャラ名前
	/// </summary>
	public static string CharaName { get { return charaName; } }

	/// <summary>
	/// 報酬CGストーリー解放数
	/// </summary>
	public static int RewardStoryReleaseCount { get { return rewardStoryReleaseCount; } }

	/// <summary>
	/// 報酬CGストーリー全数
	/// </summary>
	public static int RewardStoryAllCount { get { return rewardStoryAllCount; } }

	/// <summary>
	/// イベントストーリー解放数
	/// </summary>
	public static int EventStoryReleaseCount { get { return eventStoryReleaseCount; } }

	/// <summary>
	/// イベントストーリー全数
	/// </summary>
	public static int EventStoryAllCount { get { return eventStoryAllCount; } }

	/// <summary>
	/// アルバム解放数
	/// </summary>
	public static int AlbumReleaseCount { get { return albumReleaseCount; } }

	/// <summary>
	/// アルバム全数
	/// </summary>
	public static int AlbumAllCount { get { return albumAllCount; } }

	/// <summary>
	/// ストーリーリスト①
	/// </summary>
	public static IList<MemoryStoryDto> RewardStoryList { get { init(); return rewardStoryList; } }

	/// <summary>
	/// ストーリーリスト②
	/// </summary>
	public static IList<MemoryStoryDto> EventStoryList { get { init(); return eventStoryList; } }

	/// <summary>
	/// アルバムリスト
	/// </summary>
	public static IList<MemoryAlbumDto> AlbumList { get { init(); return albumList; } }

	/// <summary>
	/// 強制メッセージ未読状態フラグ
	/// </summary>
	public static int UnplayedMessageFlag { get { return unplayedMessageFlag; } }

	/// <summary>
	/// 選択可能メッセージリスト
	/// </summary>
	public static IList<MemoryMessageDto> MessageList { get { init(); return messageList; } }

	/// <summary>
	/// 初期化
	/// </summary>
	private static void init()
	{
		// Swaps null lists for empty ones; lists already filled by Using are left as they are.
		if (rewardStoryList == null)
		{
			rewardStoryList = new List<MemoryStoryDto>();
		}

		if (eventStoryList == null)
		{
			eventStoryList = new List<MemoryStoryDto>();
		}

		if (albumList == null)
		{
			albumList = new List<MemoryAlbumDto>();
		}

		if (messageList == null)
		{
			messageList = new List<MemoryMessageDto>();
		}
	}

	public static IEnumerator Using()
	{
		// A completed load is reused; call Reset first to fetch again.
		if (isDone == true)
		{
			yield break;
		}

		string responseData = "";

		IEnumerator process = CommonWebRequest.Api(
			"/api/myroom_memory_api.php",
			null,
			(response) =>
			{
				responseData = response;
			},
			// データが取れない状況は通信エラー発生時なので、必ずtrueを渡す。
			true
		);
		// Drives the request one step per frame; responseData is set inside the callback.
		while (process.MoveNext())
		{
			yield return null;
		}

		// An empty response returns without setting isDone, so the next Using call tries again.
		if (string.IsNullOrEmpty(responseData))
		{
			yield break;
		}
		
		IDictionary<string, object> resultDic = MiniJson.Deserialize(responseData) as IDictionary<string, object>;

		try
		{
			// A response that is not a JSON object skips all updates but still marks the load
			// done.
			if (resultDic != null)
			{

				if (resultDic.ContainsKey("chara_name") && resultDic["chara_name"] != null)
				{
					charaName = (string)resultDic["chara_name"];
				}

				if (resultDic.ContainsKey("reward_story_release_count") && resultDic["reward_story_release_count"] != null)
				{
					rewardStoryReleaseCount = Convert.ToInt32(resultDic["reward_story_release_count"]);
				}

				if (resultDic.ContainsKey("reward_story_all_count") && resultDic["reward_story_all_count"] != null)
				{
					rewardStoryAllCount = Convert.ToInt32(resultDic["reward_story_all_count"]);
				}

				if (resultDic.ContainsKey("event_story_release_count") && resultDic["event_story_release_count"] != null)
				{
					eventStoryReleaseCount = Convert.ToInt32(resultDic["event_story_release_count"]);
				}

				if (resultDic.ContainsKey("event_story_all_count") && resultDic["event_story_all_count"] != null)
				{
					eventStoryAllCount = Convert.ToInt32(resultDic["event_story_all_count"]);
				}

				if (resultDic.ContainsKey("album_release_count") && resultDic["album_release_count"] != null)
				{
					albumReleaseCount = Convert.ToInt32(resultDic["album_release_count"]);
				}

				if (resultDic.ContainsKey("album_all_count") && resultDic["album_all_count"] != null)
				{
					albumAllCount = Convert.ToInt32(resultDic["album_all_count"]);
				}

				// ストーリーリスト①を格納
				if (resultDic.ContainsKey("reward_story_list") && resultDic["reward_story_list"] != null)
				{
					IList dataList = resultDic["reward_story_list"] as IList;
					if (dataList != null)
					{
						// Each list is replaced by a new one sized to the incoming count; the
						// foreach casts every entry to a dictionary, and a failed cast throws
						// InvalidCastException, which the catch below does not catch.
						rewardStoryList = new List<MemoryStoryDto>(dataList.Count);
						foreach (IDictionary<string, object> val in dataList)
						{
							rewardStoryList.Add(new MemoryStoryDto(val));
						}
					}
				}

				// ストーリーリスト②を格納
				if (resultDic.ContainsKey("event_story_list") && resultDic["event_story_list"] != null)
				{
					IList dataList = resultDic["event_story_list"] as IList;
					if (dataList != null)
					{
						eventStoryList = new List<MemoryStoryDto>(dataList.Count);
						foreach (IDictionary<string, object> val in dataList)
						{
							eventStoryList.Add(new MemoryStoryDto(val));
						}
					}
				}

				// アルバムリストを格納
				if (resultDic.ContainsKey("album_list") && resultDic["album_list"] != null)
				{
					IList dataList = resultDic["album_list"] as IList;
					if (dataList != null)
					{
						albumList = new List<MemoryAlbumDto>(dataList.Count);
						foreach (IDictionary<string, object> val in dataList)
						{
							albumList.Add(new MemoryAlbumDto(val));
						}
					}
				}

				// 強制メッセージ未読状態フラグ
				if (resultDic.ContainsKey("unplayed_message_flag") && resultDic["unplayed_message_flag"] != null)
				{
					unplayedMessageFlag = Convert.ToInt32(resultDic["unplayed_message_flag"]);
				}

				// 選択可能メッセージリストを格納
				if (resultDic.ContainsKey("compel_message_list") && resultDic["compel_message_list"] != null)
				{
					IList dataList = resultDic["compel_message_list"] as IList;
					if (dataList != null)
					{
						messageList = new List<MemoryMessageDto>(dataList.Count);
						foreach (IDictionary<string, object> val in dataList)
						{
							messageList.Add(new MemoryMessageDto(val));
						}
					}
				}
			}
			isDone = true;
		}
		catch (KeyNotFoundException e)
		{
			// Only KeyNotFoundException is caught; fields assigned before the failing key keep
			// their new values.
			UnityEngine.Debug.LogError("データ取得失敗（インターフェースが異なる）");
			UnityEngine.Debug.LogError(e.StackTrace);
		}
		// Reached after either branch, so a caught error still counts as done.
		isDone = true;
	}

	/// <summary>
	/// データリセット
	/// </summary>
	public static void Reset()
	{
		// Only the flag is cleared; cached lists and counts stay readable until the next Using
		// replaces them.
		isDone = false;
	}
}
