/*
 * Static helpers for the link service. Start reports access using the stored UID, and the three
 * getters turn a null or empty plugin ID into "". GetBanner is a coroutine that sends a request,
 * parses the JSON reply and hands back a list of TALSARIXLinkBanner wrappers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SolteDor
{
public class TALSARIXLinkUtility
{
	public static void Start()
	{
		string uid = VCPermanentData.GetData(VCPermanentData.KEY.UID);
		if (String.IsNullOrEmpty(uid))
		{
			Debug.LogError("【SOLTEDOR】UID Not Found");
			return;
		}

		VLinkPlugin.AccessVLinkAPI(9.ToString(), 182.ToString(), uid);
	}

	public static string GetVID()
	{
		string vid = VLinkPlugin.GetUniqueID();
		// Null and empty both become "", so callers never get null from these getters.
		if (String.IsNullOrEmpty(vid))
		{
			return "";
		}
		return vid;
	}
	public static string GetVdaqVID()
	{
		string _vid = VLinkPlugin.GetVdaqVID();
		if (String.IsNullOrEmpty(_vid))
		{
			return "";
		}
		return _vid;
	}

	public static string GetAdID()
	{
		string adid = VLinkPlugin.GetVLinkAccd();
		if (String.IsNullOrEmpty(adid))
		{
			return "";
		}
		return adid;
	}

	public static IEnumerator GetBanner(Dictionary<string, object> getParam, Action<List<TALSARIXLinkBanner>> callback)
	{
		if (callback == null)
		{
			Debug.LogError("【SOLTEDOR】Action is null");
			yield break;
		}

		if (getParam == null)
		{
			getParam = new Dictionary<string, object>();
		}
		string uid = VCPermanentData.GetData(VCPermanentData.KEY.UID);
		if (String.IsNullOrEmpty(uid))
		{
			Debug.LogError("【SOLTEDOR】UID Not Found");
			yield break;
		}
		// Values the caller supplied for uid or link_id are kept; defaults are added only for
		// missing keys, and they are written into the caller's dictionary itself.
		if (!getParam.ContainsKey("uid"))
		{
			getParam.Add("uid", uid);
		}
		if (!getParam.ContainsKey("link_id"))
		{
			getParam.Add("link_id", 182);
		}

		VCHttpWebRequest webRequest	= new VCHttpWebRequest();
		webRequest.SetURL("https://ads.example/lead/app/get_so_lead_link.php");
		webRequest.SetRequestParam(null, getParam);
		string responseData = "";

		// The reply callback stores data only on success; a timeout or other error is logged and
		// responseData stays "".
		var process = webRequest.PlainConnectStartAsync((response) =>
		{
			if (response.result)
			{
				responseData = response.data;
				return;
			}

			switch (response.errorInfo.errorStatus)
			{
				case VCHttpWebRequest.ErrorStatus.Timeout:
					Debug.LogError("【SOLTEDOR】AD_BANNER_API Timeout");
					break;
				default:
					Debug.LogError("【SOLTEDOR】AD_BANNER_API Error");
					break;
			}
		});

		while (process.MoveNext())
		{
			yield return null;
		}

		// An empty reply, whether from an error or from the server, ends the coroutine without
		// invoking callback.
		if (String.IsNullOrEmpty(responseData))
		{
			yield break;
		}

		List<TALSARIXLinkBanner> VLks = new List<TALSARIXLinkBanner>();
		try
		{
			object o = MiniJson.Deserialize(responseData);
			// A JSON array gives one banner per element and a single object gives one banner; any
			// other top-level value leaves the list empty, and that empty list is still passed to
			// callback.
			if (o is List<object>)
			{
				List<object> bannerList = o as List<object>;
				// The foreach casts each element to a dictionary. An element of another type
				// throws, the catch logs it, and callback is not called.
				foreach (Dictionary<string, object> VLk in bannerList)
				{
					VLks.Add(new TALSARIXLinkBanner(VLk));
				}
			}
			else if(o is Dictionary<string, object>)
			{
				VLks.Add(new TALSARIXLinkBanner(o as Dictionary<string, object>));
			}
		}
		catch (Exception e)
		{
			Debug.LogError("【SOLTEDOR】API Response can not Deserialize["+e.Message+"]");
			yield break;
		}

		callback(VLks);
	}
}
}
