/*
 * Shows an image in a popup and, on save, downloads the same URL into the local still directory.
 * It then runs a media scan on the saved file and shows a small success or failure message.
 * SetThumnailTexture must run first, since it sets downloadUrl and clears isRoll.
 */
using System.IO;
using UnityEngine;

public class AlbumDownloadPopup : MonoBehaviour {
	private const string VoltageFolder = "voltage";
	private const string PortalFolder = "100恋＋";
	private bool isRoll;
	private StillSaveController controller;
	private string downloadUrl = "";

	public void OnSaveButton()
	{
		// isRoll blocks a second save while one is running; only MessagePopup clears it, after the
		// download callback or a permission refusal.
		if (isRoll)
		{
			return;
		}
		isRoll = true;
		DownloadResource();
	}

	// Use this for initialization
	void Start () {
		controller = this.gameObject.AddComponent<StillSaveController>();
		transform.Find("PopupBackGround/SaveButton/Label").GetComponent<UILabel>().text = Message.SaveAlbumImage;
	}

	public void OnCloseButton()
	{
		CommonPopupManager.ClosePopup();
	}

	public void SetThumnailTexture(string textureUrl, bool isButton = true)
	{
		if(!isButton) {
			transform.Find("PopupBackGround/SaveButton").gameObject.SetActive(false);
		}
		isRoll = false;
		downloadUrl = textureUrl;
		Transform thumbnailTexture = transform.Find("PopupBackGround/ThumbnailTexture");
		var storyTexture = thumbnailTexture.GetComponent<UITexture>();
		StartCoroutine(CommonWebRequest.Texture(textureUrl, (texture)=>
		{
			storyTexture.mainTexture = texture;
		}));
	}

	private void DownloadResource()
	{
		// Without write-storage permission the failure message appears at once, which also clears
		// isRoll so the user can retry.
		if (!AndroidPermissionPlugin.IsPermitted(AndroidPermission.WRITE_EXTERNAL_STORAGE))
		{
			MessagePopup(false);
			return;
		}

		// "http://xxx.yyy/abc.png" --> "abc.png"
		var filename = Path.GetFileName(downloadUrl);
		var path = new ResourceStill().LocalDir + "/" + filename;
		StartCoroutine(CommonWebRequest.Download(downloadUrl, path,
			(info) =>
			{
				// info is the download result; on success the file is media-scanned before the
				// success message is shown.
				if (info)
				{
					new ResourceStill().MediaScan(path);
					MessagePopup(true);
				}
				else
				{
					MessagePopup(false);
				}
			}
			, true));
        Debug.Log("=====save path:" + path);
        Debug.Log("=====save downloadUrl:" + downloadUrl);
        Debug.Log("=====save filename:" + filename);
	}

	private void StillSave()
	{
		controller.StillUrl = downloadUrl;
		controller.Callback = (result) =>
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
		var message = isSuccess ? Message.SavedMessage : Message.SaveFailedMessage;
		// Every save attempt ends here, so resetting isRoll at this point re-enables the save
		// button.
		CommonPopupManager.ShowSmallPopupMessage(message, null, 20, null, false, false, "[0e1438]");
		isRoll = false;
	}
}
