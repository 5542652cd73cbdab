/*
 * Registers a user once. StartRegister skips the call if IsRegistered finds all three stored
 * credentials and refuses to overlap with a running registration, using a static flag. It posts
 * device info to the registration API and stores the returned UID, install token and key.
 * UserDelete clears all stored data through VCPermanentData.DeleteAll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SolteDor
{
///<summary>
///ユーザ登録UTIL
/// SOLTEDOR COMMANDSで定義されていない独自の実装はここに置く
///</summary>
public class VCUserRegisterUtility
{
	static VCUserRegisterUtility(){}

	/// <summary>
	/// ユーザ登録用API処理
	/// </summary>
	/// <param name="callback">API終了時の「処理結果」通知用　デリゲートを登録(Action&lt;(成功:true/失敗:false), (APIレスポンスデータ), (エラー情報)&gt;)</param>
	/// <param name="postData">任意：POSTで送信したい値のリスト</param>
	/// <param name="getData">任意：GETで送信したい値のリスト</param>
	/// <returns>コルーチン</returns>
	private static bool isProcessing = false;
    public static IEnumerator StartRegister(Action<bool, string, ApiErrorInfo> callback,
											Dictionary<string, object> postData=null, Dictionary<string, object> getData=null)
	{
        // A null callback aborts before anything else, and an already registered user also returns
        // without the callback being invoked.
        if (callback == null)
        {
            Debug.LogError("【SOLTEDOR】USER REGISTRATION ERROR!!!");
            yield break;
        }

		// 登録済みの場合は登録をスキップ
		if (IsRegistered()) yield break;

		// 通信処理中の場合はスキップ
		if (isProcessing)
		{
			Debug.LogError("【SOLTEDOR】USER REGISTRATION PROCESSING!!!");
			yield break;
		}
		// Set before the request starts; a second StartRegister while it runs logs and returns
		// without calling back.
		isProcessing = true;

		if (postData == null) postData = new Dictionary<string, object>();
		postData = VCDeviceCheck.AddDeviceInfo( postData );						/// 端末情報の送信
		VCHttpWebRequest webRequest = new VCHttpWebRequest();

		webRequest.SetURL("/user_registration_api.php");
		webRequest.SetRequestParam(postData, getData);

		var process = webRequest.ConnectStartAsync((response) =>
		{
			// Cleared before any parsing, so the flag is reset for both successful and failed
			// replies.
			isProcessing = false;
			bool resultFlg = false;
			if (response.result)
			{
				Dictionary<string, object>	responseData	= MiniJson.Deserialize( response.data ) as Dictionary<string, object>;

				string uid			= responseData["calrafen_uid"].ToString();
				string install_token= responseData["install_token"].ToString();
				string aes_key		= responseData["secret_key"].ToString();

				// All three values must be non-empty to be saved; otherwise nothing is stored and
				// callback receives false.
				if (String.IsNullOrEmpty(uid) || String.IsNullOrEmpty(install_token) || String.IsNullOrEmpty(aes_key))
				{
					Debug.LogError("【SOLTEDOR】USER REGISTRATION RESPONSE ERROR!!!");
				}
				else
				{
					SolteDor.Core.VCPermanentDataCore.SetData( VCPermanentData.KEY.UID, 			uid );
					SolteDor.Core.VCPermanentDataCore.SetData( VCPermanentData.KEY.INSTALL_TOKEN, 	install_token );
					SolteDor.Core.VCPermanentDataCore.SetData( VCPermanentData.KEY.AES_KEY, 		aes_key );

					resultFlg = true;
				}
			}

			// Every reply reaches callback with the raw response text and error info; resultFlg is
			// true only when the credentials were saved.
			callback(resultFlg, response.data, response.errorInfo);
		});

		while (process.MoveNext())
		{
			// Forwards the request's own yielded values, so the caller waits exactly as long as
			// the connection does.
			yield return process.Current;
		}
	}

	/// <summary>
	/// ユーザ登録確認
	/// </summary>
	/// <returns>true:登録済み; false:未登録;</returns>
	public static bool IsRegistered()
	{
		string uid				= VCPermanentData.GetData(VCPermanentData.KEY.UID);
		string install_token	= VCPermanentData.GetData(VCPermanentData.KEY.INSTALL_TOKEN);
		string aes_key			= VCPermanentData.GetData(VCPermanentData.KEY.AES_KEY);

		// Any one missing value counts as unregistered; these are the same three values that
		// StartRegister and EndTransfer write.
		if (String.IsNullOrEmpty(uid) || String.IsNullOrEmpty(install_token) || String.IsNullOrEmpty(aes_key))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// ユーザ情報の削除
	/// </summary>
	public static void UserDelete()
	{
		VCPermanentData.DeleteAll();
	}
}
}
