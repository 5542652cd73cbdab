/*
 * Fetches translation records from a web API in a coroutine and caches them in static fields: a
 * list for titles, a list for my-room character comments, and one world-story caption. Using sends
 * the caller's dictionary and waits for the request by stepping its enumerator each frame. It then
 * parses the JSON with MiniJson and rebuilds each list whose key is present. The lookup methods
 * scan their list in order and return the first record whose LinkPrimaryId matches, or null if
 * nothing matches or the list was never loaded. If an exception is thrown while building records,
 * isDone stays false and the coroutine switches to the error scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MTranslateDao : MonoBehaviour
{
	private static bool isDone = false;

	/// <summary>
	/// These type codes match the translationType values in MTranslateDto: 1 title, 2 world story,
	/// 3 my-room character comment.
	/// </summary>
	public const int TYPE_TITLE_CAPTION = 1;
	public const int TYPE_GSTORY_CAPTION = 2;
	public const int TYPE_MYROOM_CHARA_COMMENT = 3;
	public enum TRANSLATION_TYPE { TOP_SCENE = TYPE_TITLE_CAPTION };
	public enum TYPES { CHAT = TYPE_MYROOM_CHARA_COMMENT };

	/// <summary>
	/// タイトルのキャプション翻訳情報
	/// </summary>
	private static IList<MTranslateDto> titleCaptionList;

	/// <summary>
	/// 世界観ストーリーのキャプション翻訳情報
	/// </summary>
	private static MTranslateDto gstoryCaptionList;

	/// <summary>
	/// マイルーム上のキャラクターのコメントの翻訳情報
	/// </summary>
	private static IList<MTranslateDto> charaCommentList;


	/// <summary>
	/// タイトルのキャプション翻訳情報の抜粋
	/// </summary>
	/// <param name="titleId">title identifier.</param>
	public static MTranslateDto GetDtoByTitleId(int titleId)
	{
		if (titleCaptionList != null)
		{
			foreach (MTranslateDto dto in titleCaptionList)
			{
				if (dto.LinkPrimaryId == titleId)
				{
					return dto;
				}
			}
		}

		return null;
	}

	public static MTranslateDto GstoryCaptionList
	{
		get { return gstoryCaptionList; }
	}


	/// <summary>
	/// マイルーム上のキャラクターのコメントの翻訳情報の抜粋
	/// </summary>
	/// <param name="commentId">chara comment identifier.</param>
	public static MTranslateDto GetDtoByCommentId(int commentId)
	{
		if (charaCommentList != null)
		{
			foreach (MTranslateDto dto in charaCommentList)
			{
				if (dto.LinkPrimaryId == commentId)
				{
					return dto;
				}
			}
		}

		return null;
	}


	public static IEnumerator Using(Dictionary<string, object> sendDic)
	{
		isDone = false;

		if (isDone)
		{
			yield break;
		}

		// Only the story caption is cleared before each fetch, so a reply without gstory_caption
		// leaves it null. The two lists are not cleared and keep earlier contents when their keys
		// are absent.
		gstoryCaptionList = null;

		string responseData = "";
		IEnumerator process = CommonWebRequest.Api("/api/get_translation_api.php", sendDic, (string response) => {
			responseData = response;
		});
		while (process.MoveNext())
		{
			yield return null;
		}

		// An empty response ends the coroutine quietly, without the error scene and with isDone
		// still false.
		if (string.IsNullOrEmpty(responseData))
		{
			yield break;
		}

		IDictionary<string, object> dataDic = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

		try
		{
			if (dataDic != null)
			{
				if (dataDic.ContainsKey("title_caption") && dataDic["title_caption"] != null)
				{
					IList dataList = dataDic["title_caption"] as IList;
					titleCaptionList = new List<MTranslateDto>(dataList.Count);
					foreach (IDictionary<string, object> data in dataList)
					{
						titleCaptionList.Add(new MTranslateDto(data));
					}
				}


				if (dataDic.ContainsKey("gstory_caption") && dataDic["gstory_caption"] != null)
				{
					gstoryCaptionList = new MTranslateDto(dataDic["gstory_caption"] as IDictionary<string, object>);
				}


				if (dataDic.ContainsKey("myroom_chara_comment") && dataDic["myroom_chara_comment"] != null)
				{
					IList dataList = dataDic["myroom_chara_comment"] as IList;
					charaCommentList = new List<MTranslateDto>(dataList.Count);
					foreach (IDictionary<string, object> data in dataList)
					{
						charaCommentList.Add(new MTranslateDto(data));
					}
				}
			}

			// Reached also when the reply did not parse to a dictionary, so that case counts as
			// success.
			isDone = true;
		}
		catch (Exception e)
		{
			Debug.LogError("何かしらエラーしてます。");
			Debug.LogError(e.StackTrace);
		}

		// isDone is false here only when the try block threw. The error scene coroutine is then
		// stepped to completion, followed by a one-second wait.
		if (!isDone)
		{
			IEnumerator loader = CommonSceneManager.ErrorScene();
			while (loader.MoveNext())
			{
				yield return null;
			}

			yield return new WaitForSeconds(1.0f);
		}
	}

}
