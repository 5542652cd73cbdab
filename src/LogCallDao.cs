/*
 * Sends tap, A/B test and story recommendation log messages to the log API, dropping any call that
 * comes within the interval of the last accepted send.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LogCallDao
{
	private const float LOG_CALL_INTERVAL = 1f;
	private static float lastLogCallTime = 0f;

	public enum LOG_TYPE
	{
		TAPLOG = 1,
		ABTEST = 2,
		NEXT_STORY_RECOMMEND = 3,
	}

	/// <summary>
	/// ログのPOST送信
	/// </summary>
	/// <param name="message"></param>
	public static IEnumerator DoLogCallPostAPI(string message, LOG_TYPE type, float interval = LOG_CALL_INTERVAL)
	{
		float now = Time.realtimeSinceStartup;

		// 連続送信対策
		if (lastLogCallTime == 0 || now - lastLogCallTime > interval)
		{
			// The time is stored before the request, so calls made while it is in flight are also
			// dropped. Example with interval 1: after a send at 10.0s, a call at 10.5s is dropped
			// and a call at 11.2s is sent.
			lastLogCallTime = now;
			IDictionary<string, object> reqData = new Dictionary<string, object>();
	
			reqData.Add("content", message);
			reqData.Add("log_type", (int)type);
	
			//--WebAPI送信--//
			IEnumerator process = CommonWebRequest.AsynchronousAPI("/api/log_call_api.php", reqData, null);
			while (process.MoveNext())
			{
				yield return null;
			}
		}
	}
}
