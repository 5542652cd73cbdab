/*
 * Wraps one banner record from the link API. The constructor keeps the raw dictionary and copies
 * its image path and target URL out of it. GetTexture downloads that image as a coroutine, GetData
 * reads any raw field, and Click opens the target URL together with the stored UID.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;

namespace SolteDor
{
public class TALSARIXLinkBanner
{
	// バナーデータ
	private Dictionary<string, object>		bannerData;
	private string							imgPath = "";
	private string							loadUrl = "";

	// テクスチャURL
	public string textureUrl
	{
		get
		{
			return this.imgPath;
		}
	}

	public TALSARIXLinkBanner(Dictionary<string, object>apiResponseData)
	{
		this.bannerData = apiResponseData;
		// Both keys must be present and non-empty. On the first failure the constructor returns
		// early, so imgPath and loadUrl both stay "" while bannerData still holds the raw record.
		if (!this.bannerData.ContainsKey("lead_img_path") || String.IsNullOrEmpty((string)this.bannerData["lead_img_path"]))
		{
			Debug.LogError("【SOLTEDOR】lead_img_path Not Found");
			return;
		}
		if (!this.bannerData.ContainsKey("lead_url") || String.IsNullOrEmpty((string)this.bannerData["lead_url"]))
		{
			Debug.LogError("【SOLTEDOR】lead_url Not Found");
			return;
		}
		this.imgPath		= (string)this.bannerData["lead_img_path"];
		this.loadUrl		= (string)this.bannerData["lead_url"];
	}

	public IEnumerator GetTexture(Action<Texture2D> callback)
	{
		if (callback == null)
		{
			Debug.LogError("【SOLTEDOR】Action is null");
			yield break;
		}

		Texture2D ret = null;

		// The download callback stores a texture only on Success; any other result leaves ret
		// null, so the caller receives null.
		var process = VCDownloadUtility.StartDownloadTexture2D(imgPath , null , (progress , texture) =>
		{
			if (VCDownloadResult.Success == progress.GetResult())
			{
				ret = texture;
			}
		});

		// Steps the download enumerator once per frame until it ends; ret is read only after that.
		while (process.MoveNext())
		{
			yield return null;
        }

		if ( null == ret )
		{
			callback(null);
			yield break;
		}

		callback(ret);
	}

	public object GetData(string key)
	{
		if (bannerData == null)
		{
			Debug.LogError("【SOLTEDOR】bannerData is null");
			return null;
		}
		if (!bannerData.ContainsKey(key))
		{
			return null;
		}
		return bannerData[key];
	}

	public void Click()
	{
		if (String.IsNullOrEmpty(this.loadUrl))
		{
			Debug.LogError("【SOLTEDOR】URL Not Found");
		}

		string uid = VCPermanentData.GetData(VCPermanentData.KEY.UID);
		// Without a stored UID no link is opened, and the method just returns.
		if (String.IsNullOrEmpty(uid))
		{
			Debug.LogError("【SOLTEDOR】UID Not Found");
			return;
		}

		// Same two numeric values as TALSARIXLinkUtility.Start uses, sent as strings.
		VLinkPlugin.OpenStoreLink(this.loadUrl, 9.ToString(), 182.ToString(), uid);
	}
}
}
