/*
 * Drives a native purchase plugin through a lazily created singleton. Each public coroutine calls
 * PluginStart to create a fresh GameObject carrying a PurchasePlugin, polls flags that the
 * plugin's callback sets, then calls PluginEnd before invoking its own callback. While an
 * operation is running, a second call logs "double request" and returns without calling back, so
 * only one runs at a time. StartPurchase and StartRestore also post each purchase record to the
 * server purchase API and, when give_status reports a grant, tell the plugin to finish the
 * transaction. Product details stay in cacheProducts across calls.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor;

namespace SolteDor
{
public class VCPurchase
{
	#region 定数
	/// <summary>
	/// Placed in the int callback argument on success; plugin failures put the plugin's errorCode
	/// there instead. Server failures in StartPurchase and StartRestore also pass this value, and
	/// the outcome is carried in PURCHASE_API_RESULT.
	/// </summary>
	public const int PLUGIN_STATE_SUCCESS			= -1;
	public enum PURCHASE_API_RESULT
	{
		NONE		= 0,
		NORMAL,						////< 正常終了
		SUB_NORMAL,					////< サブ正常終了　(すでに付与されている場合)
		ERROR_RECEIPT,				////< エラー(レシート検証処理に失敗した場合)
		ERROR_CORE,					////< エラー(通信に失敗した場合 etc..)
	}
	#endregion

	#region メンバー変数
	/// <summary>
	/// Created on first access to Instance; the getter has no locking.
	/// </summary>
	private static VCPurchase mInstance = null;

	// アイテム付与APIの戻り値
	private const int				PURCHASE_GIVE_STATUS_ERROR = 0;
	/// <summary>
	/// Compared against the server's give_status: 1 is reported as NORMAL, 2 and 3 as SUB_NORMAL,
	/// and anything else, including 0, as ERROR_RECEIPT in StartPurchase.
	/// </summary>
	private const int				PURCHASE_GIVE_STATUS_SUCCESS = 1;
	private const int				PURCHASE_GIVE_STATUS_USED = 2;
	private const int				PURCHASE_GIVE_STATUS_OTHERS = 3;

	private PurchasePlugin				purchasePlugin			= null;			// プラグイン本体
	private GameObject					purchasePluginObject;					// プラグイン機能をアタッチするGameObject

	/// <summary>
	/// Maps a product id to its detail dictionary from the plugin and survives between calls. An id
	/// the plugin did not return is cached as an empty dictionary.
	/// </summary>
	private Dictionary<string, object>	cacheProducts			= new Dictionary<string, object>();

    // インスタンス取得
    public static VCPurchase Instance
    {
        get
        {
            if( mInstance == null )
            {
                mInstance = new VCPurchase();
            }
            return mInstance;
        }
    }
    #endregion

    #region プラグイン起動・終了
    /// <summary>
    /// プラグイン開始
    /// ※アプリ起動中、同時には一つのインスタンスしか生成させない
    /// </summary>
    private bool PluginStart()
	{
		// null判定
		if ( purchasePluginObject == null )
		{
			// ユニークな名前
			purchasePluginObject = new GameObject("PurchasePluginObject_" + System.Guid.NewGuid().ToString("N").Substring(0, 10));

			// コンポーネントの追加
			purchasePlugin = purchasePluginObject.AddComponent<PurchasePlugin>();

			// true means this call created the plugin and owns it until PluginEnd; false means
			// another operation still holds it.
			return true;
		}

		// 起動してる場合
		return false;
	}

    /// <summary>
    /// プラグイン終了
    ///  ※インスタンス破棄
    /// </summary>
    private void PluginEnd()
	{
		// null判定
		if ( purchasePluginObject != null )
		{
			// オブジェクト破棄
			GameObject.Destroy( purchasePluginObject );
			// Clearing both fields is what lets the next PluginStart succeed, even though Unity
			// performs Destroy later in the frame.
			purchasePluginObject = null;
			purchasePlugin = null;
		}
	}
	#endregion

	#region 機能
	/// <summary>
	/// With consume (use the cache) set, the plugin is asked only if at least one id is missing from the cache, and
	/// then every requested id is refreshed. On success the callback gets one entry per requested
	/// id.
	/// </summary>
	public IEnumerator GetProducts(IList productIds, bool consume, Action<int, Dictionary<string, object>> callback)
	{
        if (callback == null)
        {
            Debug.LogError("【SOLTEDOR】callback is null");
            yield break;
        }

		// プラグイン確認
		if( !PluginStart() )
		{
			Debug.LogError( "【SOLTEDOR】double request" );
			yield break;
		}

		bool isGetProduct = false;
		if (consume)
		{
			// With consume true, one uncached id is enough to refetch the whole list; for example,
			// ids A and B with only A cached fetch both.
			foreach (string productId in productIds)
			{
				if (!cacheProducts.ContainsKey(productId))
				{
					isGetProduct = true;
					break;
				}
			}
		}
		else
		{
			isGetProduct = true;
		}

		if (isGetProduct)
		{
			bool isFinish		= false;
			bool isSuccess		= false;
			string responseJson = "";

			// The plugin may answer on a later frame; the loop below polls isFinish once per
			// frame.
			purchasePlugin.CallPluginGetProducts(productIds, (callbackString, callbackBool) =>
			{
				if (callbackBool)
				{
					isSuccess = true;
				}
				responseJson = callbackString;
				isFinish = true;
			});

			while (!isFinish)
			{
				// ウェイト処理
				yield return null;
			}

			Dictionary<string, object> responseData = null;
			// The reply is parsed before the success check because the failure path also reads
			// errorCode from it.
			responseData	= MiniJson.Deserialize( responseJson ) as Dictionary<string, object>;

			// On failure the callback gets the plugin's errorCode and null, and the cache is left
			// as it was.
			if (!isSuccess)
			{
				PluginEnd();
				callback(Convert.ToInt32(responseData["errorCode"]), null);
				yield break;
			}

			Dictionary<string, object>	products	= responseData["products"] as Dictionary<string, object>;
			// Each requested id is removed and added again, so a refresh overwrites older details.
			// Ids absent from products become empty dictionaries, so every requested id is present
			// for the lookup below.
			foreach (string key in productIds)
			{
				// キャッシュの削除
				if (cacheProducts.ContainsKey(key))
				{
					cacheProducts.Remove(key);
				}

				if (products.ContainsKey(key))
				{
					cacheProducts.Add(key, products[key] as Dictionary<string, object>);
				}
				else
				{
					cacheProducts.Add(key, new Dictionary<string, object>());
				}
			}
		}

		Dictionary<string, object> resultProducts = new Dictionary<string, object>();
		foreach (string productId in productIds)
		{
			// On the cached path the plugin is never queried, yet PluginStart and PluginEnd still
			// wrap the call.
			resultProducts.Add(productId, cacheProducts[productId] as Dictionary<string, object>);
		}
		PluginEnd();
		callback(PLUGIN_STATE_SUCCESS, resultProducts);
	}

	/// <summary>
	/// consume is passed through unchanged. On success the callback gets the "results" object of
	/// the plugin reply.
	/// </summary>
	public IEnumerator CheckPurchased(IList productIds, bool consume, Action<int, Dictionary<string, object>> callback)
	{
        if (callback == null)
        {
            Debug.LogError("【SOLTEDOR】callback is null");
            yield break;
        }

		// プラグイン確認
		if( !PluginStart() )
		{
			Debug.LogError( "【SOLTEDOR】double request" );
			yield break;
		}

		bool isFinish		= false;
		bool isSuccess		= false;
		string responseJson = "";

		purchasePlugin.CallPluginCheckPurchased(productIds, consume, (callbackString, callbackBool) =>
		{
			if (callbackBool)
			{
				isSuccess = true;
			}
			responseJson = callbackString;
			isFinish = true;
		});

		while (!isFinish)
		{
			// ウェイト処理
			yield return null;
		}

		Dictionary<string, object> responseData = null;
		responseData	= MiniJson.Deserialize( responseJson ) as Dictionary<string, object>;

		if (!isSuccess)
		{
			PluginEnd();
			callback(Convert.ToInt32(responseData["errorCode"]), null);
			yield break;
		}

		Dictionary<string, object>	results	= responseData["results"] as Dictionary<string, object>;
		PluginEnd();
		callback(PLUGIN_STATE_SUCCESS, results);
	}

	public IEnumerator StartPurchase(string productId, bool consume, Dictionary<string, object> pluginCustomParams, Action<int, PURCHASE_API_RESULT, ApiResponseInfo> callback)
	{
        if (callback == null)
        {
            Debug.LogError("【SOLTEDOR】callback is null");
            yield break;
        }

		// プラグイン確認
		if( !PluginStart() )
		{
			Debug.LogError( "【SOLTEDOR】double request" );
			yield break;
		}

		// The UID is read after the plugin has started, so this exit releases the plugin but does
		// not invoke callback.
		string uid = VCPermanentData.GetData(VCPermanentData.KEY.UID);
		if (string.IsNullOrEmpty(uid))
		{
			Debug.LogError("【SOLTEDOR】UID Not Found");
			PluginEnd();
			yield break;
		}

		bool isFinish		= false;
		bool isSuccess		= false;
		string responseJson = "";

		purchasePlugin.CallPluginStartPurchase(productId, uid, (callbackString, callbackBool) =>
		{
			if (callbackBool)
			{
				isSuccess = true;
			}
			responseJson = callbackString;
			isFinish = true;
		});

		while (!isFinish)
		{
			// ウェイト処理
			yield return null;
		}

		Dictionary<string, object> responseData = null;
		responseData	= MiniJson.Deserialize( responseJson ) as Dictionary<string, object>;

		if (!isSuccess)
		{
			PluginEnd();
			callback(Convert.ToInt32(responseData["errorCode"]), PURCHASE_API_RESULT.NONE, null);
			yield break;
		}

		if(pluginCustomParams == null)
		{
			pluginCustomParams = new Dictionary<string, object>();
		}
		// The raw plugin reply string is sent as purchase_data. Callers must not put that key in
		// pluginCustomParams, because Dictionary.Add rejects a duplicate key; the caller's
		// dictionary is modified.
		pluginCustomParams.Add("purchase_data", responseJson);

		VCHttpWebRequest			webRequest		= new VCHttpWebRequest();

		webRequest.SetURL("/purchase_aos_api.php");
		webRequest.SetRequestParam(pluginCustomParams);

		ApiResponseInfo				responseInfo	= null;
		// The response callback stores the reply and closes the request; the loop steps the
		// connection enumerator once per frame until it ends.
		var process = webRequest.ConnectStartAsync((response) =>
		{
			responseInfo = response;
			webRequest.Close();
		});

		while (process.MoveNext())
		{
			yield return null;
		}

		// A missing or failed response is reported as ERROR_CORE, with PLUGIN_STATE_SUCCESS as the
		// code because the plugin step itself succeeded.
		if (responseInfo == null || !responseInfo.result)
		{
			Debug.LogError("【SOLTEDOR】API request error");
			PluginEnd();
			callback(PLUGIN_STATE_SUCCESS, PURCHASE_API_RESULT.ERROR_CORE, responseInfo);
			yield break;
		}

		Dictionary<string, object> apiResponseData = MiniJson.Deserialize( responseInfo.data ) as Dictionary<string, object>;
		int									giveResult		= Convert.ToInt32(apiResponseData["give_status"]);
		string								productIdFromApi	= (string)apiResponseData["product_id"];

		// Only a grant status finishes the store transaction, passing the caller's consume flag;
		// any other status leaves it unfinished.
		if (PURCHASE_GIVE_STATUS_SUCCESS == giveResult)
		{
			// アイテム付与成功
			purchasePlugin.CallPluginFinishPurchase(productIdFromApi, consume);
			PluginEnd();
			callback(PLUGIN_STATE_SUCCESS, PURCHASE_API_RESULT.NORMAL, responseInfo);
		}
		else
		if (PURCHASE_GIVE_STATUS_USED == giveResult || PURCHASE_GIVE_STATUS_OTHERS == giveResult)
		{
			// アイテム付与成功(作成したユーザーとは違うユーザーのトランザクションだった場合)
			purchasePlugin.CallPluginFinishPurchase(productIdFromApi, consume);
			PluginEnd();
			callback(PLUGIN_STATE_SUCCESS, PURCHASE_API_RESULT.SUB_NORMAL, responseInfo);
		}
		else
		{
			// アイテム付与失敗
			PluginEnd();
			callback(PLUGIN_STATE_SUCCESS, PURCHASE_API_RESULT.ERROR_RECEIPT, responseInfo);
		}
	}

	public IEnumerator StartRestore(Dictionary<string, object> addApiParam, Action<int, VCPurchase.PURCHASE_API_RESULT, ApiResponseInfo> callback)
	{
        if (callback == null)
        {
            Debug.LogError("【SOLTEDOR】callback is null");
            yield break;
        }

		// プラグイン確認
		if( !PluginStart() )
		{
			Debug.LogError( "【SOLTEDOR】double request" );
			yield break;
		}

		bool isFinish		= false;
		bool isSuccess		= false;
		string responseJson = "";

		List<String>		cut_list	= new List<String>();		
		List<String>		cut_buy		= new List<String>();		

		// isSuccess starts true because the restore callback can only clear it. The callback may
		// fire several times: each non-empty string is one purchase record, an empty string ends
		// the stream, and a false flag aborts with an error reply.
		isSuccess = true;
		purchasePlugin.CallPluginStartRestore((callbackString, callbackBool) =>
		{
			if (!callbackBool)
			{
				isSuccess = false;
				isFinish = true;
				responseJson = callbackString;
				return;
			}
			if (String.IsNullOrEmpty(callbackString))
			{
				isFinish = true;
				return;
			}

			Dictionary<string, object> restoreData = MiniJson.Deserialize( callbackString ) as Dictionary<string, object>;
			string productId = (string)restoreData["productId"];

			// Only the first record per productId is kept; for example, records for A, A, B lead
			// to two server calls, for A and B.
			if (!cut_buy.Contains(productId))
			{
				cut_buy.Add(productId);
				cut_list.Add(callbackString);
			}
		});

		while (!isFinish)
		{
			// ウェイト処理
			yield return null;
		}

		Dictionary<string, object> responseData = null;
		if (!isSuccess)
		{
			responseData = MiniJson.Deserialize( responseJson ) as Dictionary<string, object>;
			PluginEnd();
			callback(Convert.ToInt32(responseData["errorCode"]), PURCHASE_API_RESULT.NONE, null);
			yield break;
		}

		if(addApiParam == null)
		{
			addApiParam = new Dictionary<string, object>();
		}

		bool isRestore = false;
		// Records are posted one by one, reusing addApiParam with purchase_data replaced each
		// time. The first failed request ends the whole restore with ERROR_CORE and skips the
		// remaining records.
		foreach(string param in cut_list)
		{
			if (addApiParam.ContainsKey("purchase_data"))
			{
				addApiParam.Remove("purchase_data");
			}
			addApiParam.Add("purchase_data", param);

			VCHttpWebRequest			webRequest		= new VCHttpWebRequest();

			webRequest.SetURL("/purchase_aos_api.php");
			webRequest.SetRequestParam(addApiParam);

			ApiResponseInfo				responseInfo	= null;
			var process = webRequest.ConnectStartAsync((response) =>
			{
				responseInfo = response;
				webRequest.Close();
			});

			while (process.MoveNext())
			{
				yield return null;
			}

			if (responseInfo == null || !responseInfo.result)
			{
				Debug.LogError("【SOLTEDOR】API request error");
				PluginEnd();
				callback(PLUGIN_STATE_SUCCESS, PURCHASE_API_RESULT.ERROR_CORE, responseInfo);
				yield break;
			}

			Dictionary<string, object> apiResponseData = MiniJson.Deserialize( responseInfo.data ) as Dictionary<string, object>;
			int				giveResult			= Convert.ToInt32(apiResponseData["give_status"]);
			string			productIdFromApi	= (string)apiResponseData["product_id"];

			if (PURCHASE_GIVE_STATUS_SUCCESS == giveResult)
			{
				// アイテム付与成功
				purchasePlugin.CallPluginFinishPurchase(productIdFromApi, false);
				isRestore = true;
			}
			else
			if (PURCHASE_GIVE_STATUS_USED == giveResult || PURCHASE_GIVE_STATUS_OTHERS == giveResult)
			{
				// アイテム付与成功(作成したユーザーとは違うユーザーのトランザクションだった場合)
				purchasePlugin.CallPluginFinishPurchase(productIdFromApi, false);
				isRestore = true;
			}
		}

		PluginEnd();

		// NORMAL means at least one record was granted; NONE covers both no records and every
		// record refused.
		if (isRestore)
		{
			callback(PLUGIN_STATE_SUCCESS, PURCHASE_API_RESULT.NORMAL, null);
		}
		else
		{
			callback(PLUGIN_STATE_SUCCESS, PURCHASE_API_RESULT.NONE, null);
		}
	}
	#endregion
}
}
