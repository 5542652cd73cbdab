/*
 * Plays short character voices from a popup. SetTouchVoiceInfoDto binds each grid button to
 * OnTouchVoiceButton with a file name and comment. A click downloads the MP3 into the persistent
 * data folder if it isn't cached, loads it back as an AudioClip through a file URL, and plays it.
 * One static GameObject with an AudioSource, kept across scene loads, is reused by every popup
 * instance, and the comment bubble is hidden by a delayed CommentBgDisable call timed to the clip
 * length.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using SolteDor;
using SolteDor.Core;


/// <summary>
/// タッチボイスポップアップを表示する
/// </summary>
public class TouchVoicePopup : MonoBehaviour {

	/// <summary>
	/// 音声プレハブのチルドレンに配置するファイル名
	/// </summary>
	private const string RESOURCE_DIR = "TouchVoice";

	/// <summary>
	/// 音声のデフォルト音量
	/// </summary>
	private const float DEFAULT_VOLUME = 0.5f;

	/// <summary>
	/// 音声の音量を保存する時のキー
	/// </summary>
	private const string voiceVolumeKey = "voice_volume";

	/// <summary>
	/// ダウンロードURL
	/// </summary>
	private string downloadUrl = "";

	/// <summary>
	/// 音声のゲームオブジェクト
	/// </summary>
	public static GameObject voiceObj = null;

	/// <summary>
	/// 音声のオーディオソース
	/// </summary>
	public static AudioSource audioSource = null;

	/// <summary>
	/// ローディンググループをスクロールする為のフラグ
	/// </summary>
	private bool isRoll = false;


	void Start()
	{
	}

	/// <summary>
	/// 閉じるボタンが押された場合に閉じる
	/// </summary>
	public void OnCloseButton()
	{
		// Ends the voice at once and hides the bubble before the popup closes.
		if (null != voiceObj)
		{
			VoiceEnd(voiceObj, 0f);
		}
		CommonPopupManager.ClosePopup();
	}

	/// <summary>
	/// ジオラマサムネイル画像を貼る
	/// </summary>
	public void SetThumnailTexture(string textureUrl)
	{
		isRoll = false;

        downloadUrl = textureUrl;

		var thumbnail = transform.Find("PopupBackGround/ThumbnailTexture");
		UITexture storyTexture = thumbnail.GetComponent<UITexture>();

		StartCoroutine(
			CommonWebRequest.Texture(textureUrl, (Texture2D texture) => { storyTexture.mainTexture = texture; }
		));
	}

	/// <summary>
	/// タッチボイス一覧データを設定する
	/// </summary>
	public void SetTouchVoiceInfoDto(IList<TouchVoiceInfoDto> touchVoiceInfoList)
	{
		foreach(TouchVoiceInfoDto touchVoiceInfoDto in touchVoiceInfoList)
		{
			EventDelegate eventDelegate = new EventDelegate(this, "OnTouchVoiceButton");
			// The values fill OnTouchVoiceButton's two parameters in order: file name, then
			// comment.
			eventDelegate.parameters[0].value = touchVoiceInfoDto.VoiceFileName;
			eventDelegate.parameters[1].value = touchVoiceInfoDto.DisplayComment;
			// The button is found by position, e.g. TouchPosition 3 targets TouchVoiceButton3.
			transform.Find(string.Format("PopupBackGround/TouchVoiceGrid/TouchVoiceButton{0}", touchVoiceInfoDto.TouchPosition)).gameObject.GetComponent<UIEventTrigger> ().onClick.Add (eventDelegate);
		}
	}

	/// <summary>
	/// タッチボイスボタンが押された場合に音声を再生する
	/// </summary>
	public void OnTouchVoiceButton(string voiceFileName, string displayComment)
	{
		StartCoroutine(
			DownloadVoice(voiceFileName,
				(AudioClip AudioClip) => {
					PlayAudio(AudioClip, displayComment);
				}
			)
		);
	}

	/// <summary>
	/// 音声を再生する
	/// </summary>
	public void PlayAudio(AudioClip audioClip, string displayComment)
	{
		// LoadAudioData must succeed; otherwise nothing is shown or played.
		if (null != audioClip && audioClip.LoadAudioData())
		{
			transform.Find("PopupBackGround/TouchVoiceCommentBg").gameObject.SetActive(true);
			transform.Find("PopupBackGround/TouchVoiceCommentBg/Label").gameObject.GetComponent<UILabel>().text = displayComment;

			if(null != voiceObj)
			{
				// Cancels the previous clip's pending hide so it cannot hide the bubble of the
				// clip starting now.
				CancelInvoke("CommentBgDisable");
			}
			 else
			{
				// Unity treats a destroyed GameObject as null, so after VoiceEnd the next play
				// creates a fresh object here.
				voiceObj = new GameObject(RESOURCE_DIR);
				audioSource = voiceObj.AddComponent<AudioSource>();
				DontDestroyOnLoad(voiceObj);
			}

			// Volume is read on every play, so a changed setting applies to the next clip; 0.5 is
			// used if none was saved.
			audioSource.volume = PlayerPrefs.GetFloat(voiceVolumeKey, DEFAULT_VOLUME);
			audioSource.clip = audioClip;
			audioSource.Play();

			Invoke("CommentBgDisable", audioClip.length);
		}
	}

	/// <summary>
	/// 音声の終了処理を行う
	/// </summary>
	public void VoiceEnd(GameObject voiceObj, float waitTime)
	{
		// The parameter shadows the static field; the passed object is destroyed after waitTime.
		Invoke("CommentBgDisable", waitTime);
		Destroy(voiceObj, waitTime);
	}

	/// <summary>
	/// コメント背景非表示処理を行う
	/// </summary>
	private void CommentBgDisable()
	{
		transform.Find("PopupBackGround/TouchVoiceCommentBg").gameObject.SetActive(false);
	}

	/// <summary>
	/// 音声をダウンロードする
	/// </summary>
	public IEnumerator DownloadVoice(string voiceFileName, System.Action<AudioClip> callback)
	{
		string localPath = string.Format("{0}/{1}/{2}/{3}", VCPlugin.GetPersistentDataPath(), "Audio", RESOURCE_DIR, voiceFileName);

		// Cached files are reused; only missing ones are fetched from MasterDao.SRC_DOMAIN plus
		// the file name.
		if (!System.IO.File.Exists(localPath))
		{
			var url = MasterDao.SRC_DOMAIN + voiceFileName;
			// Download's result is ignored; its enumerator is stepped once per frame until it
			// ends, and then LoadClip checks whether the file exists.
			var process = TouchVoicePopup.Download(url, localPath, (result) =>
				{
				}
			);
			while(process.MoveNext()) yield return null;
		}
		StartCoroutine(
			LoadClip(voiceFileName,
				(AudioClip AudioClip) => {
					callback.Invoke(AudioClip);
				}
			)
		);
		
	}

	/// <summary>
	/// 音声をキャッシュから読み込む
	/// </summary>
	public IEnumerator LoadClip(string voiceFileName, System.Action<AudioClip> callback)
	{
		string url = string.Format("{0}/{1}/{2}/{3}", VCPlugin.GetPersistentDataPath(), "Audio", RESOURCE_DIR, voiceFileName);
		
		// If the file is still missing, the coroutine ends without calling the callback, so no
		// voice plays.
		if (!System.IO.File.Exists(url))
		{
			yield return null;
		}
		else
		{
			url = "file://" + url;
			using( var www = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.MPEG) )
			{
				yield return www.SendWebRequest();
				callback(DownloadHandlerAudioClip.GetContent(www));
			}
		}
	}


	public static IEnumerator Download(string url, string savePath, System.Action<bool> callback)
	{
		bool isDone = false;

		isDone = false;
		// The progress callback reports true only for a finished successful download and false for
		// any other finished result; a null callback is skipped.
		var process = VCDownloadUtility.StartDownload(url, savePath, (VCDownloadRequest.ProgressInfo progress) =>
		{
			if (progress.IsEndDownload())
			{
				if (VCDownloadResult.Success == progress.GetResult())
				{
					if (null != callback)
					{
						callback(true);
					}
					isDone = true;
				}
				else
				{
					if (null != callback)
					{
						callback(false);
					}
					isDone = false;
				}
			}
		});
		while (process.MoveNext()) yield return null;
	}	
}
