/*
 * Shows a full-size album image that can be browsed forward and back with wrap-around, and saves
 * the current image to local storage. For images listed in the touch-voice data, it switches to a
 * second view whose buttons download, cache and play voice clips with a caption. The caller sets
 * the image and URL list with SetThumnailTexture, then calls SetTouchVoiceBaseData, which runs
 * CheckThumnailType to choose the view for downloadUrl. The isRoll flag set by a save is cleared
 * in MessagePopup, and until then saving and browsing are refused. One static voice object and
 * AudioSource are shared by all instances and survive scene loads.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

using SolteDor;
using SolteDor.Core;

public class AlbumPreviewPopup : MonoBehaviour
{
	private const string VoltageFolder = "voltage";
	private const string PortalFolder = "100恋＋";
	private const string RESOURCE_DIR = "TouchVoice";
	private const float DEFAULT_VOLUME = 0.5f;
	private const string voiceVolumeKey = "voice_volume";

	private string downloadUrl = "";
	/// <summary>
	/// Created on first playback by PlayAudio; while it is non-null, a voice may be playing and a
	/// caption hide may be pending.
	/// </summary>
	public static GameObject voiceObj = null;
	public static AudioSource audioSource = null;

	private Transform voiceGrid;
	private bool isRoll = false;

	private StillSaveController controller = null;
	private TweenAlpha textureAnimation = null;
	private TweenAlpha voiceTextureAnimation = null;
	private List<string> textureUrlList = null;
    /// <summary>
    /// Index of downloadUrl in textureUrlList, or -1 when the starting URL is not in the list.
    /// </summary>
    private int currentId = 0;

	private Transform thumnail;
	private UITexture storyTexture;

	private Transform touchVoicethumnail;
	private UITexture touchVoicestoryTexture;
	private List<TouchVoiceListData> touchVoiceList = null;

	public void OnSaveButton()
	{
		if (isRoll)
		{
			return;
		}
		// MessagePopup clears this once the download result arrives, so further taps do nothing
		// until then.
		isRoll = true;

        DownloadResource();
	}

	void Start()
	{
		controller = gameObject.AddComponent<StillSaveController>();
		transform.Find("PopupBackGround/SaveButton/Label").GetComponent<UILabel>().text = Message.SaveAlbumImage;
		SetTextureAnimation();
	}

	void SetTextureAnimation()
	{
		//ThumbnailTexture
		textureAnimation = null;
		var texture = transform.Find("PopupBackGround/ThumbnailTexture");
		texture.gameObject.AddComponent<TweenAlpha>();

		textureAnimation = texture.GetComponent<TweenAlpha>();
		textureAnimation.enabled = false;
		textureAnimation.from = 0f;
		textureAnimation.to = 1f;
		textureAnimation.style = UITweener.Style.Once;
		textureAnimation.duration = 0.3f;
		textureAnimation.delay = 0.3f;

		//TouchVoiceThumbnailTexture
		voiceTextureAnimation = null;
		var voicetexture = transform.Find("PopupBackGround/TouchVoiceThumbnailTexture");
		voicetexture.gameObject.AddComponent<TweenAlpha>();

		voiceTextureAnimation = voicetexture.GetComponent<TweenAlpha>();
		voiceTextureAnimation.enabled = false;
		voiceTextureAnimation.from = 0f;
		voiceTextureAnimation.to = 1f;
		voiceTextureAnimation.style = UITweener.Style.Once;
		voiceTextureAnimation.duration = 0.3f;
		voiceTextureAnimation.delay = 0.3f;
	}

	public void OnCloseButton()
	{
		//ボイスオブジェクトがある場合は削除してから閉じる
		if (voiceObj != null)
		{
			// A wait time of zero stops the voice and hides the caption without delay.
			VoiceEnd(voiceObj, 0.0f);
		}
		CommonPopupManager.ClosePopup();
	}

	public void PlayThumnailAnimation()
	{
		if(textureAnimation != null)
		{
			textureAnimation.ResetToBeginning();
			textureAnimation.enabled = true;
		}
	}

	public void PlayTouchVoiceAnimation()
	{
		if(voiceTextureAnimation != null)
		{
			voiceTextureAnimation.ResetToBeginning();
			voiceTextureAnimation.enabled = true;
		}
	}

	/// <summary>
	/// previewList needs at least one URL, because next and previous index into it. The list is
	/// copied, so later changes to the caller's list do not affect browsing.
	/// </summary>
	public void SetThumnailTexture(string textureUrl, List<string> previewList)
	{
		isRoll = false;
		downloadUrl = textureUrl;
		currentId = previewList.IndexOf(downloadUrl);
		textureUrlList= new List<string>(previewList);
        // thumnail is first assigned here and CheckThumnailType dereferences it, so this method
        // has to run before SetTouchVoiceBaseData.
        thumnail = transform.Find("PopupBackGround/ThumbnailTexture");
		storyTexture = thumnail.GetComponent<UITexture>();
		// Both views get the same texture. The request is asynchronous, so the old image stays on
		// screen until the new one arrives.
		StartCoroutine(CommonWebRequest.Texture(textureUrl,
			(texture) =>
			{
				storyTexture.mainTexture = texture;
				if(touchVoicestoryTexture != null)
				{
					touchVoicestoryTexture.mainTexture = texture;
				}
			}));
	}

	private void DownloadResource()
	{
		DateTime datetime = DateTime.Now;
		string timeString = datetime.ToString("yyyyMMddHHmmss");
		string fileName = Path.GetFileName(downloadUrl);

		// The file is named from a 14-digit local timestamp, an underscore and the URL's last
		// segment; a URL ending in still_01.png gives timestamp_still_01.png, so repeated saves
		// only collide within the same second.
		string path = new ResourceStill().LocalDir + "/" + timeString + "_" + fileName;

		StartCoroutine(CommonWebRequest.Download(downloadUrl, path, (info) =>
		{
			if (info)
			{
				new ResourceStill().MediaScan(path);
				MessagePopup(true);
			}
			else
			{
				MessagePopup(false);
			}
		}, true));
	}

	public void OnTapNextAlbum()
	{
		if (isRoll)
		{
			return;
		}
		isRoll = true;
		// With three URLs, index 2 steps to 0; a starting index of -1 steps to 0.
		currentId++;
		if (currentId > textureUrlList.Count - 1)
        {
			currentId = 0;
        }
		downloadUrl = textureUrlList[currentId];
		
		StartCoroutine(CommonWebRequest.Texture(downloadUrl,
			(texture) =>
			{
				storyTexture.mainTexture = texture;
				if(touchVoicestoryTexture != null)
				{
					touchVoicestoryTexture.mainTexture = texture;
				}
			}));
		// Picks the view and rebinds the voice buttons for the new URL at once, without waiting
		// for the texture.
		CheckThumnailType();
        isRoll = false;
    }

	public void OnTapPrevAlbum()
	{
		if (isRoll)
		{
			return;
		}
		isRoll = true;
		// Index 0 wraps to Count - 1; a starting -1 becomes -2 and also wraps to Count - 1.
		currentId--;
		if (currentId < 0)
        {
            currentId = textureUrlList.Count - 1;
		}	

		downloadUrl = textureUrlList[currentId];
        StartCoroutine(CommonWebRequest.Texture(downloadUrl,
            (texture) =>
            {
                storyTexture.mainTexture = texture;
				if(touchVoicestoryTexture != null)
				{
					touchVoicestoryTexture.mainTexture = texture;
				}
            }));
		CheckThumnailType();
		isRoll = false;
	}

	private void StillSave()
	{
		controller.StillUrl = downloadUrl;
		controller.Callback = (bool result) =>
		{
			if (result)
			{
				MessagePopup(true);
			}
			else
			{
				MessagePopup(false);
			}
		};
		controller.OnSaveButton();
	}

	private void MessagePopup(bool isSuccess)
	{

		if (isSuccess)
		{
			CommonPopupManager.ShowSmallPopupMessage(Message.SavedMessage,null,20,null, false, false, "[0e1438]");
		}
		else
		{
			CommonPopupManager.ShowSmallPopupMessage(Message.SaveFailedMessage,null,20,null, false, false, "[0e1438]");
		}

		// A save ends here, which makes saving and browsing possible again.
		isRoll = false;
    }

	public void SetTouchVoiceBaseData(List<TouchVoiceListData> list)
	{
        touchVoicethumnail = transform.Find("PopupBackGround/TouchVoiceThumbnailTexture");
		touchVoicestoryTexture = touchVoicethumnail.GetComponent<UITexture>();

		touchVoiceList = new List<TouchVoiceListData>(list);
        voiceGrid = transform.Find("PopupBackGround/TouchVoiceGrid");
		CheckThumnailType();
	}

	/// <summary>
	/// Does nothing until a touch-voice list is stored. Any playing voice is stopped first. An
	/// entry whose DownloadUrl equals the current URL shows the touch-voice image, hides the save
	/// button and binds that entry's voices. Otherwise the plain image and the save button come
	/// back.
	/// </summary>
	public void CheckThumnailType()
	{
		if (touchVoiceList == null)
		{
			return;
		}
		if (voiceObj != null)
		{
			VoiceEnd(voiceObj, 0.0f);
		}
		var saveButtonObj = transform.Find("PopupBackGround/SaveButton").gameObject;
		var findIndex = touchVoiceList.FindIndex(x => x.DownloadUrl == downloadUrl);
		if (findIndex != -1)
		{
			PlayTouchVoiceAnimation();
			thumnail.gameObject.SetActive(false);
			touchVoicethumnail.gameObject.SetActive(true);

			saveButtonObj.SetActive(false);

			voiceGrid.gameObject.SetActive(true);
			SetTouchVoiceInfoDto(touchVoiceList[findIndex].VoiceList);
		}
		else
		{
			PlayThumnailAnimation();
			thumnail.gameObject.SetActive(true);
			touchVoicethumnail.gameObject.SetActive(false);

			saveButtonObj.SetActive(true);

			voiceGrid.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The parameter hides the static field, which is not cleared here; Unity's overloaded null
	/// check makes it compare equal to null once destroyed, so PlayAudio then builds a new object.
	/// </summary>
	public void VoiceEnd(GameObject voiceObj, float waitTime)
	{
		Invoke("CommentBgDisable", waitTime);
		Destroy(voiceObj,waitTime);
	}

	public void SetTouchVoiceInfoDto(IList<TouchVoiceInfoDto> touchVoiceInfoList)
	{
		// Removes this popup's earlier bindings from every trigger, inactive ones included, so
		// switching images does not stack handlers or leave old voices on buttons.
		foreach (var trigger in voiceGrid.GetComponentsInChildren<UIEventTrigger>(true))
		{
			trigger.onClick.RemoveAll(d => d.target == this && d.methodName == "OnTouchVoiceButton");
		}
		foreach(var touchVoice in touchVoiceInfoList)
		{
			var eventDelegate = new EventDelegate(this, "OnTouchVoiceButton");
			eventDelegate.parameters[0].value = touchVoice.VoiceFileName;
			eventDelegate.parameters[1].value = touchVoice.DisplayComment;
			// TouchPosition selects the button by name; for example, 3 binds TouchVoiceButton3.
			transform.Find(string.Format("PopupBackGround/TouchVoiceGrid/TouchVoiceButton{0}", touchVoice.TouchPosition)).gameObject.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
		}
	}

	public void OnTouchVoiceButton(string voiceFileName,string displayComment)
	{
		StartCoroutine(DownloadVoice(voiceFileName, (AudioClip) =>
		{
			PlayAudio(AudioClip,displayComment);
		}));
	}

	public void PlayAudio(AudioClip audioClip,string displayComment)
	{
        if(audioClip != null&&audioClip.LoadAudioData()){
			transform.Find("PopupBackGround/TouchVoiceCommentBg").gameObject.SetActive(true);
			transform.Find("PopupBackGround/TouchVoiceCommentBg/Label").gameObject.GetComponent<UILabel>().text = displayComment;
			if(voiceObj != null)
			{
				// Cancels the previous clip's caption hide so it cannot hide this caption early.
				CancelInvoke("CommentBgDisable");
			}
			else
			{
				voiceObj = new GameObject(RESOURCE_DIR);
				audioSource = voiceObj.AddComponent<AudioSource>();
            	GameObject.DontDestroyOnLoad(voiceObj);
			}
			audioSource.volume = PlayerPrefs.GetFloat(voiceVolumeKey,DEFAULT_VOLUME);
			audioSource.clip = audioClip;
			audioSource.Play();
			// The caption hides when the clip ends; for a 2.4 s clip, that is 2.4 s after it
			// starts.
			Invoke("CommentBgDisable", audioClip.length);
        }
	}

	void CommentBgDisable()
	{
		transform.Find("PopupBackGround/TouchVoiceCommentBg").gameObject.SetActive(false);
	}

    // ボイスのダウンロード
    public IEnumerator DownloadVoice(string voiceFileName,Action<AudioClip> callback)
    {
        var path = string.Format("{0}/{1}/{2}/{3}", VCPlugin.GetPersistentDataPath(), "Audio", RESOURCE_DIR, voiceFileName);
        //mp3ボイスがあるかを確認
        if (!File.Exists(path))
        {
            // This local variable hides the field, so the album URL stays unchanged. The remote
            // URL is the master domain followed by the file name.
            var downloadUrl = MasterDao.SRC_DOMAIN + voiceFileName;
            // ダウンロード
            var process = Download(downloadUrl, path, (result) =>
            {
            });
            // Stepping the download by hand runs it inside this coroutine, one step per frame, so
            // loading starts only after it ends.
            while (process.MoveNext())
            {
                yield return null;
            }
        }

        //ロード
        StartCoroutine(LoadClip(voiceFileName, AudioClip =>
                                               {
                                                   callback(AudioClip);
                                               }));
    }

    public IEnumerator LoadClip(string voiceFileName,Action<AudioClip> callback)
    {
        var path = string.Format("{0}/{1}/{2}/{3}", VCPlugin.GetPersistentDataPath(), "Audio", RESOURCE_DIR, voiceFileName);
        // If the file is absent, the method yields once and ends without calling back, so nothing
        // plays.
        if (!File.Exists(path))
        {
            yield return null;
        }
        else
        {
            path = "file://" + path;

            using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(path, AudioType.MPEG))
            {
                yield return www.SendWebRequest();

                callback(DownloadHandlerAudioClip.GetContent(www));
            }
        }
    }

	/// <summary>
	/// Steps the download each frame until its enumerator ends. The callback, if one is given, gets
	/// true for a success result and false for any other finished result.
	/// </summary>
	public static IEnumerator Download(string url, string savePath, Action<bool> callback)
	{
		bool isDone = false;

		// DLが終わったか？
		isDone = false;
		var process = SolteDor.VCDownloadUtility.StartDownload(url, savePath, (VCDownloadRequest.ProgressInfo progress) =>
															{
																// ダウンロード処理が終了している
																if (progress.IsEndDownload())
																{
																	if (VCDownloadResult.Success == progress.GetResult())
																	{
																		if (callback != null) callback(true);
																		isDone = true;
																		return;
																	}
																	else
																	{
																		if (callback != null) callback(false);
																		isDone = false;
																		return;
																	}
																}
															});
		while (process.MoveNext())
		{
			yield return null;
		}
	}
}
