/*
 * Loads one bundle's contents from the bundle detail API into static fields: a BundleItemInfoDto
 * summary, the list of bundle items, a map of story IDs to values, and four ClosetItemDto
 * dictionaries keyed by item ID. Using resets the five dictionaries and runs the request frame by
 * frame. It then fills each collection from its optional JSON section inside a try block that logs
 * a KeyNotFoundException and stops parsing. Collection properties go through init, so they are
 * never null. BundleItemInfo is returned directly and stays null until a reply contains
 * bundle_info.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/// <summary>
/// バンドル詳細Dao
/// </summary>
public class BundleDetailDao
{
    /// <summary>情報取得完了</summary>
    public static bool isDone = false;

    //取得するItemの種類

    /// <summary>Gストーリー番号</summary>
    public const int GET_ITEM_TYPE_GSTORY = 1;
    /// <summary>BGM</summary>
    public const int GET_ITEM_TYPE_BGM = 8;
    /// <summary>ルームキャラクター番号</summary>
    public const int GET_ITEM_TYPE_ROOM_CHARA = 15;
    /// <summary>ルームキャラクター着せ替え番号</summary>
    public const int GET_ITEM_TYPE_ROOM_DRESS = 16;
    /// <summary>ルームコメント</summary>
    public const int GET_ITEM_TYPE_ROOM_COMMENT = 17;
    /// <summary>ルーム背景</summary>
    public const int GET_ITEM_TYPE_ROOM_BG_IMAGE = 18;

    //マスタデータ随時変更に備えてstatic
    /// <summary>バンドル情報</summary>
    private static BundleItemInfoDto bundleItemInfo;
    /// <summary>取得予定Gストーリー</summary>
    private static IDictionary<int, int> getItemGstoryDic;
    /// <summary>バンドル内アイテムリスト</summary>
    private static IList<BundleItemDto> bundleItemList;
    /// <summary>ドレスリスト</summary>
    private static IDictionary<int, ClosetItemDto> dressDic;
    /// <summary>コメントパックリスト</summary>
    private static IDictionary<int, ClosetItemDto> commentPackDic;
    /// <summary>背景リスト</summary>
    private static IDictionary<int, ClosetItemDto> bgImageDic;
    /// <summary>BGMリスト</summary>
    private static IDictionary<int, ClosetItemDto> bgmDic;

    /// <summary>
    /// 共通Dtoの取得AccessorGet.
    /// 処理詳細は共通データDtoの解説見て
    /// </summary>
    /// <value>コモンdto</value>
    public static BundleItemInfoDto BundleItemInfo
    {
        get { return bundleItemInfo; }
    }

    /// <summary>
    /// 取得Gストーリー
    /// </summary>
    public static IDictionary<int, int> GetItemGstoryDic
    {
        get
        {
            init();
            return getItemGstoryDic;
        }
    }

    /// <summary>
    /// バンドル内アイテムリスト
    /// </summary>
    public static IList<BundleItemDto> BundleItemList
    {
        get
        {
            init();
            return bundleItemList;
        }
    }

    /// <summary>
    /// バンドル内ドレスリスト
    /// </summary>
    public static IDictionary<int, ClosetItemDto> DressDic
    {
        get
        {
            init();
            return dressDic;
        }
    }

    /// <summary>
    /// バンドル内コメントパックリスト
    /// </summary>
    public static IDictionary<int, ClosetItemDto> CommentPackDic
    {
        get
        {
            init();
            return commentPackDic;
        }
    }

    /// <summary>
    /// バンドル内背景リスト
    /// </summary>
    public static IDictionary<int, ClosetItemDto> BgImageDic
    {
        get
        {
            init();
            return bgImageDic;
        }
    }

    /// <summary>
    /// バンドル内BGMリスト
    /// </summary>
    public static IDictionary<int, ClosetItemDto> BgmDic
    {
        get
        {
            init();
            return bgmDic;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private static void init()
    {
        // Creates any collection that is still null and leaves filled ones alone, so reads before
        // the first Using return empty collections.
        if (getItemGstoryDic == null)
        {
            getItemGstoryDic = new Dictionary<int, int>();
        }
        if (bundleItemList == null)
        {
            bundleItemList = new List<BundleItemDto>();
        }
        if (dressDic == null)
        {
            dressDic = new Dictionary<int, ClosetItemDto>();
        }
        if (commentPackDic == null)
        {
            commentPackDic = new Dictionary<int, ClosetItemDto>();
        }
        if (bgImageDic == null)
        {
            bgImageDic = new Dictionary<int, ClosetItemDto>();
        }
        if (bgmDic == null)
        {
            bgmDic = new Dictionary<int, ClosetItemDto>();
        }
    }

    /// <summary>
    /// 通信内容入ってきたものをパースしてDictにぶち込む
    /// </summary>
    /// <returns>The using.</returns>
    public static IEnumerator Using(Dictionary<string, object> sendDic = null)
    {
        // Only these five dictionaries are reset. bundleItemInfo and bundleItemList keep the
        // previous bundle's values when the new reply omits bundle_info or bundle_item_list.
        getItemGstoryDic = new Dictionary<int, int>();
        dressDic = new Dictionary<int, ClosetItemDto>();
        commentPackDic = new Dictionary<int, ClosetItemDto>();
        bgImageDic = new Dictionary<int, ClosetItemDto>();
        bgmDic = new Dictionary<int, ClosetItemDto>();

        //データ受信用文字列初期化
        string responseData = "";
        //通信関数設定(会員ステータス:true,login:false)
        IEnumerator process = CommonWebRequest.Api("/api/bundle_detail_api.php", sendDic, result => responseData = result, true);
        while (process.MoveNext())
        {
            yield return null;
        }
        // An empty reply ends here, with the dictionaries already emptied but the summary and item
        // list unchanged.
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }
        IDictionary<string, object> row = MiniJson.Deserialize(responseData) as IDictionary<string, object>;
        // Only yield break may appear in this try block, because C# rejects yield return inside a
        // try that has a catch clause. Any waiting must happen before the try.
        try
        {
            // A reply that is not a JSON object skips all parsing, and the reset dictionaries stay
            // empty.
            if (row != null)
            {
                if (row.ContainsKey("bundle_info") && row["bundle_info"] != null)
                {
                    // The summary constructor reads eight keys without checking them. A
                    // bundle_info missing one of them throws KeyNotFoundException, which is caught
                    // below, and every later section is skipped.
                    bundleItemInfo = new BundleItemInfoDto(row["bundle_info"] as IDictionary<string, object>);
                }

                if (row.ContainsKey("bundle_item_list") && row["bundle_item_list"] != null)
                {
                    var tempList = row["bundle_item_list"] as IList;
                    // A new list replaces the old one instead of being appended to, so items from
                    // an earlier bundle do not remain.
                    bundleItemList = new List<BundleItemDto>(tempList.Count);
                    foreach (IDictionary<string, object> dicData in tempList)
                    {
                        bundleItemList.Add(new BundleItemDto(dicData));
                    }
                }

                if (row.ContainsKey("gstory_list") && row["gstory_list"] != null)
                {
                    foreach (KeyValuePair<string, object> row_data in row["gstory_list"] as Dictionary<string, object>)
                    {
                        // Both key and value are converted to int; for example, "15" with value
                        // "3" maps 15 to 3. Add throws ArgumentException on a repeated key, and
                        // the KeyNotFoundException handler does not catch that.
                        getItemGstoryDic.Add(System.Convert.ToInt32(row_data.Key), System.Convert.ToInt32(row_data.Value));
                    }
                }

                if (row.ContainsKey("dress_list") && row["dress_list"] != null)
                {
                    // Each element of these lists must be a JSON object, because the typed foreach
                    // casts every element and throws on any other shape.
                    foreach (IDictionary<string, object> row_data in (row["dress_list"] as IList))
                    {
                        var dto = new ClosetItemDto(row_data);
                        // The indexer overwrites when an item ID repeats, so the last entry for
                        // that ID wins instead of throwing.
                        dressDic[dto.GetItemId] = dto;
                    }
                }

                if (row.ContainsKey("comment_pack_list") && row["comment_pack_list"] != null)
                {
                    foreach (IDictionary<string, object> row_data in (row["comment_pack_list"] as IList))
                    {
                        var dto = new ClosetItemDto(row_data);
                        commentPackDic[dto.GetItemId] = dto;
                    }
                }

                if (row.ContainsKey("bg_image_list") && row["bg_image_list"] != null)
                {
                    foreach (IDictionary<string, object> row_data in (row["bg_image_list"] as IList))
                    {
                        var dto = new ClosetItemDto(row_data);
                        bgImageDic[dto.GetItemId] = dto;
                    }
                }

                if (row.ContainsKey("bgm_list") && row["bgm_list"] != null)
                {
                    foreach (IDictionary<string, object> row_data in (row["bgm_list"] as IList))
                    {
                        var dto = new ClosetItemDto(row_data);
                        bgmDic[dto.GetItemId] = dto;
                    }

                    yield break;
                }
            }
        }
        catch (KeyNotFoundException e)
        {
            //　対象選択なしの時など
            Debug.LogError("データ取得失敗（インターフェースが異なる）");
            // After a logged failure, sections parsed before the failing row stay filled. Later
            // ones keep their reset or previous values.
            Debug.LogError(e.StackTrace);
        }

    }
    public static void Reset()
    {

    }
}
