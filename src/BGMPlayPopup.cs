/*
 * Plays a looping BGM track from the device's persistent Audio/BGM folder and downloads it from
 * the master source domain first when the file is not there yet. LocalBgmPlay builds the relative
 * path and either plays the file at once or starts DownloadBgm. DownloadBgm plays the track only
 * if the failure callback never set isDlError. Closing stops the BGM and closes the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

public class BgmPlayPopup : MonoBehaviour
{
	private void Awake()
	{
		transform.Find("BgmPanel").GetComponent<UISprite>().spriteName = "loto_bgm";
	}

	/// <summary>
	/// Set only by the download failure callback and never cleared, so it holds for the rest of
	/// this instance's life.
	/// </summary>
	private bool isDlError = false;
	VCSoundUtility.BGMOption option;

	// 閉じるボタン押下
	public void OnCloseButton()
	{
		VCSoundUtility.Stop(VCSoundUtility.SoundType.BGM, 0.2f);
		CommonPopupManager.ClosePopup();
	}
	
	/// <summary>
	/// 端末に保存しているBGMを再生
	/// </summary>
	public void LocalBgmPlay(string bgmurl, DIRECTORY_TYPE directoryType = DIRECTORY_TYPE.DEFAULT)
	{
		string bgmPath = MakeDirectoryPath(bgmurl, directoryType);
		// Example: bgmurl "a.mp3" with MYROOM gives "{persistent}/Audio/BGM/MyRoom/a.mp3", because
		// the enum values are concatenated by name.
		string fullPath = string.Format("{0}/{1}/{2}/{3}", VCPlugin.GetPersistentDataPath(), "Audio", VCSoundUtility.SoundType.BGM, bgmPath);

		//端末に保存されているのであれば再生

		if(System.IO.File.Exists(fullPath)){
			option.isLoop = true;
			// Playback takes the relative bgmPath, not fullPath, and looping is set on the shared
			// option field.
			VCSoundUtility.Play(bgmPath, VCSoundUtility.SoundType.BGM, option);
			return;
		}else{
			//保存がなければダウンロードする。
			StartCoroutine(DownloadBgm(bgmurl, fullPath, directoryType));
		}
	}

	/// <summary>
	/// BGMをダウンロードして再生
	/// </summary>
	public IEnumerator DownloadBgm(string bgmurl, string fullPath, DIRECTORY_TYPE directoryType = DIRECTORY_TYPE.DEFAULT)
	{
		string url = MasterDao.SRC_DOMAIN + bgmurl;
		string bgmPath = MakeDirectoryPath(bgmurl, directoryType);

		// The final true and the result callback belong to CommonWebRequest. A false result closes
		// the popup and marks the error so playback below is skipped.
		IEnumerator process = CommonWebRequest.Download(url, fullPath,
				             (result) => {
					             if (result == false) {
						             isDlError = true;
						             CommonPopupManager.ClosePopup();
					             }
				             }, true);
		// The enumerator is stepped by hand, one MoveNext per frame, and is not yielded to Unity.
		while (process.MoveNext()) {
			yield return null;
		}
		// The half-second wait runs before the error check, even after a failure.
		yield return new WaitForSeconds(0.5f);

		if(!isDlError){
			option.isLoop = true;
			VCSoundUtility.Play(bgmPath, VCSoundUtility.SoundType.BGM, option);
		}
	}

	/// <summary>
	/// ディレクトリ構図
	/// </summary>
	private string MakeDirectoryPath(string path, DIRECTORY_TYPE directoryType)
	{
		string bgmUrl = path;
		if(directoryType == DIRECTORY_TYPE.MYROOM)
		{
			bgmUrl = FileUtility.CACHE_TYPE.MyRoom + "/" + path;
		}

		return bgmUrl;
	}

	public enum DIRECTORY_TYPE
	{
		DEFAULT,
		MYROOM,
	}
}
