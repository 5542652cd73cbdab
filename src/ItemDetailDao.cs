/*
 * Fetches one item's detail record from the item detail API by item id and keeps its fields in
 * static state behind read-only properties. Using is a coroutine that clears isDone, drives the
 * web request a frame at a time, copies each recognised key of the JSON object into its field and
 * then sets isDone. Callers wait for isDone and then read the properties. The two URL properties
 * turn the stored image and download values into full URLs according to the item type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemDetailDao : MonoBehaviour
{
	/// <summary>
	/// Cleared at the start of every Using call and set once the response has been parsed; it stays
	/// false when the response is empty.
	/// </summary>
	public static bool isDone = false;	// 処理終了のフラグ

	/// <summary>
	/// アイテムタイプ_コンテンツ配布
	/// </summary>
	private const int ITEM_TYPE_CONTENTS = 1;

	/// <summary>
	/// アイテムタイプ_ダウンロード
	/// </summary>
	private const int ITEM_TYPE_DOWNLOAD = 8;

	/// <summary>
	/// アイテム詳細情報_アイテム名
	/// </summary>
	private static string itemName;

	/// <summary>
	/// アイテム詳細情報_アイテム名画像
	/// </summary>
	private static string itemImage;

	/// <summary>
	/// アイテム詳細情報_画像取得用URLの生成
	/// チェックシートには（「src_url」 + 画像のパス）が格納されているので、
	/// [m_get_item.item_image] のデータ中に任意のパスが存在するため、[m_get_item.item_type] を判別して、
	/// 参照するテーブルが定義されていないケースはURLの生成せずAPIから取得した値をそのまま返す
	/// </summary>
	public static string GetItemImageUrl
	{
		// Content items take their image from the story master row for mGstoryId. Any other type
		// gets the stored path with the source domain prefixed, but no path template or cache
		// parameter, because no key is passed.
		get
		{
			// コンテンツ配布
			if (ITEM_TYPE_CONTENTS == itemType)
			{
				// m_gstory
				return MasterDao.MGstoryDao.GetDto(mGstoryId).ImgUrl;
			}
			// PMのみ
			return MasterDao.SetPathUrl(itemImage);
		}
	}

	/// <summary>
	/// アイテム詳細情報_詳細
	/// </summary>
	private static string itemDetails;

	/// <summary>
	/// アイテム詳細情報_アイテムタイプ
	/// </summary>
	private static int itemType;

	/// <summary>
	/// アイテム詳細情報_ノベルグループID
	/// </summary>
	private static int mGstoryId;

	/// <summary>
	/// アイテム詳細情報_ダウンロードファイル名
	/// </summary>
	private static string downloadFileName;

	// プロパティ
	public static string ItemName
	{
		get { return itemName; }
	}

	// プロパティ
	public static string ItemImage
	{
		get { return itemImage; }
	}

	// プロパティ
	public static string ItemDetails
	{
		get { return itemDetails; }
	}

	// プロパティ
	public static int ItemType
	{
		get { return itemType; }
	}

	// プロパティ
	public static int MGstoryId
	{
		get { return mGstoryId; }
	}

	// プロパティ
	public static string DownloadFileName
	{
		get { return downloadFileName; }
	}

	/// <summary>
	/// ダウンロードURL
	/// </summary>
	public static string GetDownloadFileUrl
    {
        get
        {
            // Download items return the stored value exactly as received; other types get the
            // source domain prefixed.
            if (ITEM_TYPE_DOWNLOAD == itemType)
            {
                return downloadFileName;
            }
            return MasterDao.SetPathUrl(downloadFileName);
        }
	}

	public static IEnumerator Using(int mGetItemId)
	{
		isDone = false;

		if (isDone)
		{
			yield break;
		}

		Dictionary<string, object> reqData = new Dictionary<string, object>();
		reqData.Add("m_get_item_id", mGetItemId);

		string responseData = "";
		IEnumerator process = CommonWebRequest.Api("/api/get_item_detail_api.php", reqData, (string response) => responseData = response);
		while (process.MoveNext())
		{
			yield return null;
		}
		// An empty response ends the coroutine with isDone still false and every field keeping its
		// previous value.
		if (string.IsNullOrEmpty(responseData))
		{
			yield break;
		}
		// JSONデータを変換
		IDictionary<string, object> data = SolteDor.MiniJson.Deserialize(responseData) as Dictionary<string, object>;

		try
		{
			foreach(var item in data)
			{
				// A key absent from the response leaves the value from an earlier item in place.
				// Numeric fields go through Convert.ToInt32, so numbers and digit strings are both
				// accepted.
				if(item.Key == "item_name")			{ itemName					= (string)item.Value;   }
				if(item.Key == "item_image")		{ itemImage					= (string)item.Value;   }
				if(item.Key == "item_details")		{ itemDetails				= (string)item.Value;   }
				if(item.Key == "item_type")			{ itemType					= System.Convert.ToInt32(item.Value);   }
				if(item.Key == "m_gstory_id")		{ mGstoryId					= System.Convert.ToInt32(item.Value);   }
				if(item.Key == "download_file_name"){ downloadFileName			= (string)item.Value;   }
			}
        
			isDone = true;
		}
		catch (System.Collections.Generic.KeyNotFoundException e)
		{
			// インターフェースが異なる場合、参照できない
			Debug.LogError("データ取得失敗（インターフェースが異なる）");
			Debug.LogError(e.StackTrace);
		}

		// Reached after success and after a caught KeyNotFoundException, so waiting callers are
		// released either way.
		isDone = true;
	}
}
