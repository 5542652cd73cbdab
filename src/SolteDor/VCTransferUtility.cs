/*
 * Runs an account transfer request. StartTransfer builds the POST from device info plus the three
 * credentials, and EndTransfer, as the response callback, replaces the stored UID, install token
 * and key when the server confirms. A single static Core holds the request and the caller's
 * callback; it is non-null while a transfer runs and is cleared by EndTransfer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace SolteDor
{
public class VCTransferUtility
{
	private class Core
	{
		public VCHttpWebRequest httpWebRequest;
		public Action<bool, string, VCHttpWebRequest.ErrorStatus> callback = null;	// API終了時コールバック

		public Core()
		{
			httpWebRequest = new VCHttpWebRequest();
		}
		~Core()
		{
			httpWebRequest = null;
			callback = null;
		}
	}
	private static Core _Core = null;

	public static IEnumerator StartTransfer(string privateCode, string password, string mail_address, Action<bool, string, VCHttpWebRequest.ErrorStatus> callback = null, Dictionary<string, object> postData = null, Dictionary<string, object> getData = null)
	{
		// A running transfer makes this call fail at once through callback(false, null, Exception)
		// rather than waiting.
		if (_Core != null)
		{
			if (callback != null) callback(false, null, VCHttpWebRequest.ErrorStatus.Exception);
			yield break;
		}
		_Core = new Core();

		if (postData == null) postData = new Dictionary<string, object>();
		// Device info is merged first, so private_code, password and mail_address written
		// afterwards override any keys with the same names.
		postData = VCDeviceCheck.AddDeviceInfo( postData );						/// 端末情報の送信
		postData["private_code"] = privateCode;
		postData["password"] = password;
		postData["mail_address"] = mail_address;

		_Core.httpWebRequest.SetURL("/user_transfer_api.php");
		_Core.httpWebRequest.SetRequestParam(postData, getData);
		if (callback != null) _Core.callback = callback;

		var process = _Core.httpWebRequest.ConnectStartAsync(EndTransfer);

		while (process.MoveNext())
		{
			// Once EndTransfer has nulled _Core the loop stops, and until then it forwards
			// whatever the request enumerator yields.
			if (_Core == null) break;
			yield return process.Current;
		}
	}

	private static void EndTransfer(ApiResponseInfo response)
	{
		bool result = false;
		if (response.result)
		{
			Debug.Log("Result:"+response.result.ToString()+" 【url】->"+response.url);
			Dictionary<string, object>	responseData	= MiniJson.Deserialize( response.data ) as Dictionary<string, object>;

			// Local data is wiped only when status is true and both ids and the key are present. Otherwise the
			// old account stays and result is false.
			if (responseData.ContainsKey("status") && Boolean.Parse(responseData["status"].ToString()) && responseData.ContainsKey("calrafen_uid") && responseData.ContainsKey("install_token") && responseData.ContainsKey("secret_key"))
			{
				// データ削除
				VCPermanentData.DeleteAll();

				// セーブデータに登録
				SolteDor.Core.VCPermanentDataCore.SetData( VCPermanentData.KEY.UID, responseData["calrafen_uid"].ToString() );
				Debug.Log("New calrafen_uid is ["+ responseData["calrafen_uid"].ToString() +"]");
				SolteDor.Core.VCPermanentDataCore.SetData( VCPermanentData.KEY.INSTALL_TOKEN, responseData["install_token"].ToString() );
				SolteDor.Core.VCPermanentDataCore.SetData( VCPermanentData.KEY.AES_KEY, responseData["secret_key"].ToString() );

				result = true;
			}
		}
		else
		{
			Debug.Log("Result:"+response.result.ToString()+" : 【data】->"+response.data+" 【url】->"+response.url);
			result = false;
		}

		// The caller's callback runs before _Core is cleared, so a transfer started from inside
		// that callback is still rejected.
		if (_Core.callback != null) _Core.callback(result, response.data, response.errorInfo.errorStatus);
		_Core.httpWebRequest = null;
		_Core = null;
	}
}
}
