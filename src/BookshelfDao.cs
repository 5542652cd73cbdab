/*
 * Loads the user's bookshelf from one API call into eight static dictionaries keyed by integer ID,
 * plus two strings: the favorites placeholder image name and the help page address. Using discards
 * all previous data before it sends the request, then fills each dictionary from its matching JSON
 * object. A failed or empty reply therefore leaves empty collections and empty strings, not stale
 * ones. The dictionary properties call init, which only creates empty dictionaries for fields
 * still null. Using has no completion flag, so every call fetches again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/// <summary>
/// 本のスリーブDao
/// </summary>
public class BookshelfDao
{
    #region メンバ変数

    /// <summary>購入データDictionary</summary>
    private static IDictionary<int, string> purchaseTitleDic;
    /// <summary>お気に入りデータDictionary</summary>
    private static IDictionary<int, string> favoriteStoryReleaseDateDic;
    /// <summary>お気に入りデータDictionary</summary>
    private static IDictionary<int, string> favoriteStoryGetDateDic;
    /// <summary>おすすめデータDictionary</summary>
    private static IDictionary<int, string> campaignTitleDic;
    /// <summary>読んでいる本Dictionary</summary>
    private static IDictionary<int, string> readingStoryDic;
    /// <summary>しおりを挟んでいる本Dictionary</summary>
    private static IDictionary<int, string> bookmarkTitleDic;
    /// <summary>新着本Dictionary</summary>
    private static IDictionary<int, string> newStoryDic;

    /// <summary>お気に入りNoImage名</summary>
    private static String favoriteNoImageFileName;

    /// <summary>お気に入りヘルプ画面URL</summary>
    private static String favoriteHelpUrl;

    /// <summary>キャプションリストDictionary</summary>
    private static IDictionary<int, string> captionList;
    #endregion

    #region プロパティ
    /// <summary>
    /// 購入DictionaryAccessor
    /// </summary>
    public static IDictionary<int, string> PurchaseTitleDic
    {
        get
        {
            init();
            return purchaseTitleDic;
        }
    }

    /// <summary>
    /// お気に入りDictionaryAccessor
    /// </summary>
    public static IDictionary<int, string> FavoriteStoryReleaseDateDic
    {
        get
        {
            init();
            return favoriteStoryReleaseDateDic;
        }
    }

    /// <summary>
    /// お気に入りDictionaryAccessor
    /// </summary>
    public static IDictionary<int, string> FavoriteStoryGetDateDic
    {
        get
        {
            init();
            return favoriteStoryGetDateDic;
        }
    }

    /// <summary>
    /// おすすめDictionaryAccessor
    /// </summary>
    public static IDictionary<int, string> CampaignTitleDic
    {
        get
        {
            init();
            return campaignTitleDic;
        }
    }

    /// <summary>
    /// NowReadingStory
    /// </summary>
    public static IDictionary<int, string> ReadingStoryDic
    {
        get
        {
            init();
            return readingStoryDic;
        }
    }

    /// <summary>
    /// しおりついてるやつ
    /// </summary>
    public static IDictionary<int, string> BookmarkTitleDic
    {
        get
        {
            init();
            return bookmarkTitleDic;
        }
    }

    /// <summary>
    /// 新着
    /// </summary>
    public static IDictionary<int, string> NewStoryDic
    {
        get
        {
            init();
            return newStoryDic;
        }
    }

    /// <summary>
    /// CaptionList
    /// </summary>
    public static IDictionary<int, string> CaptionList
    {
        get
        {
            init();
            return captionList;
        }
    }

    /// <summary>
    /// storyIdを元にStoryCaptionを返す
    /// </summary>
    /// <param name="storyId"></param>
    /// <returns></returns>
    public static string GetStoryCaption(int storyId)
    {
        // Reads captionList without calling init, so ContainsKey throws while the field is still
        // null before the first Using. After that, an unknown storyId returns null instead of
        // throwing.
        if (captionList.ContainsKey(storyId))
        {
            return captionList[storyId];
        }

        return null;
    }

    /// <summary>
    /// お気に入りNoImage名
    /// </summary>
    public static String FavoriteNoImageFileName
    {
        get
        {
            // Does not go through init. It returns null before the first Using, then "" until a
            // reply supplies favorite_no_image_file_name.
            return favoriteNoImageFileName;
        }
    }

    /// <summary>
    /// お気に入りヘルプ画面URL
    /// </summary>
    public static String FavoriteHelpUrl
    {
        get
        {
            // Has the same lifecycle as FavoriteNoImageFileName: null before Using, and "" when
            // the reply omits favorite_help_url.
            return favoriteHelpUrl;
        }
    }
    #endregion

    #region メソッド
    /// <summary>
    /// Creates only the dictionaries that are still null, so property reads never return null. It
    /// never clears existing data; only Using replaces it.
    /// </summary>
    private static void init()
    {
        if (purchaseTitleDic == null)
        {
            purchaseTitleDic = new Dictionary<int, string>();
        }

        if (favoriteStoryReleaseDateDic == null)
        {
            favoriteStoryReleaseDateDic = new Dictionary<int, string>();
        }

        if (favoriteStoryGetDateDic == null)
        {
            favoriteStoryGetDateDic = new Dictionary<int, string>();
        }

        if (campaignTitleDic == null)
        {
            campaignTitleDic = new Dictionary<int, string>();
        }

        if (readingStoryDic == null)
        {
            readingStoryDic = new Dictionary<int, string>();
        }

        if (bookmarkTitleDic == null)
        {
            bookmarkTitleDic = new Dictionary<int, string>();
        }

        if (newStoryDic == null)
        {
            newStoryDic = new Dictionary<int, string>();
        }

        if (captionList == null)
        {
            captionList = new Dictionary<int, string>();
        }
    }

    public static IEnumerator Using(Dictionary<string, object> sendDic)
    {
        // All collections are replaced before the request, not after it. Callers that read the
        // properties while the request is pending, or after it fails, see empty data instead of
        // the previous bookshelf.
        purchaseTitleDic = new Dictionary<int, string>();
        favoriteStoryReleaseDateDic = new Dictionary<int, string>();
        favoriteStoryGetDateDic = new Dictionary<int, string>();
        campaignTitleDic = new Dictionary<int, string>();
        readingStoryDic = new Dictionary<int, string>();
        bookmarkTitleDic = new Dictionary<int, string>();
        newStoryDic = new Dictionary<int, string>();
        favoriteNoImageFileName = "";
        favoriteHelpUrl = "";
        captionList = new Dictionary<int, string>();

        //データ受信用文字列初期化
        string responseData = "";
        //通信関数設定(会員ステータス:true,login:false)
        IEnumerator process = CommonWebRequest.Api("/api/bookshelf_api.php", sendDic, result => responseData = result, true);
        // Advances the request coroutine one step per frame. responseData changes only when the
        // request's callback runs; otherwise it stays "".
        while (process.MoveNext())
        {
            yield return null;
        }
        if (string.IsNullOrEmpty(responseData))
        {
            yield break;
        }
        var json = responseData;
        // The reply must be a JSON object. Any other shape makes the cast return null, the whole
        // block below is skipped, and every collection stays empty.
        IDictionary<string, object> dicObj = MiniJson.Deserialize(json) as Dictionary<string, object>;

        if (dicObj != null)
        {
            // 購入データ
            if (dicObj.ContainsKey("bookshelf_purchase") && (dicObj["bookshelf_purchase"] != null))
            {
                foreach (KeyValuePair<string, object> dd in dicObj["bookshelf_purchase"] as Dictionary<string, object>)
                {
                    // JSON object keys are strings, so each one is converted to int; for example,
                    // "1024" becomes 1024. Add throws if two keys convert to the same number, such
                    // as "7" and "07". A value that is not a string or null fails the cast.
                    purchaseTitleDic.Add(Convert.ToInt32(dd.Key), (string)dd.Value);
                }
            }

            // お気に入り
            if (dicObj.ContainsKey("bookshelf_favorite_release_date") && (dicObj["bookshelf_favorite_release_date"] != null))
            {
                foreach (KeyValuePair<string, object> dd in dicObj["bookshelf_favorite_release_date"] as Dictionary<string, object>)
                {
                    favoriteStoryReleaseDateDic.Add(Convert.ToInt32(dd.Key), (string)dd.Value);
                }
            }

            // お気に入り
            if (dicObj.ContainsKey("bookshelf_favorite_get_date") && (dicObj["bookshelf_favorite_get_date"] != null))
            {
                foreach (KeyValuePair<string, object> dd in dicObj["bookshelf_favorite_get_date"] as Dictionary<string, object>)
                {
                    favoriteStoryGetDateDic.Add(Convert.ToInt32(dd.Key), (string)dd.Value);
                }
            }

            // おすすめ
            if (dicObj.ContainsKey("bookshelf_campaign") && (dicObj["bookshelf_campaign"] != null))
            {
                foreach (KeyValuePair<string, object> dd in dicObj["bookshelf_campaign"] as Dictionary<string, object>)
                {
                    campaignTitleDic.Add(Convert.ToInt32(dd.Key), (string)dd.Value);
                }
            }

            // よんでいる本
            if (dicObj.ContainsKey("bookshelf_reading") && (dicObj["bookshelf_reading"] != null))
            {
                foreach (KeyValuePair<string, object> dd in dicObj["bookshelf_reading"] as Dictionary<string, object>)
                {
                    // The reading, bookmark and new-story sections follow the same pattern as
                    // purchases: int keys from the JSON key strings, and string values stored
                    // without parsing.
                    readingStoryDic.Add(Convert.ToInt32(dd.Key), (string)dd.Value);
                }
            }

            // しおり
            if (dicObj.ContainsKey("bookshelf_bookmark") && (dicObj["bookshelf_bookmark"] != null))
            {
                foreach (KeyValuePair<string, object> dd in dicObj["bookshelf_bookmark"] as Dictionary<string, object>)
                {
                    bookmarkTitleDic.Add(Convert.ToInt32(dd.Key), (string)dd.Value);
                }
            }

            // 新着
            if (dicObj.ContainsKey("bookshelf_new_story") && (dicObj["bookshelf_new_story"] != null))
            {
                foreach (KeyValuePair<string, object> dd in dicObj["bookshelf_new_story"] as Dictionary<string, object>)
                {
                    newStoryDic.Add(Convert.ToInt32(dd.Key), (string)dd.Value);
                }
            }

            // favoriteNoImageファイル名
            // MEMO:基本的に入っているはずだが、予期せぬタイミングでのメンテになった場合はなし。
            if (dicObj.ContainsKey("favorite_no_image_file_name") && (dicObj["favorite_no_image_file_name"] != null))
            {
                // Convert.ToString turns a non-string value, such as a number, into its text
                // instead of failing a cast.
                favoriteNoImageFileName = Convert.ToString(dicObj["favorite_no_image_file_name"]);
            }

            // お気に入りヘルプ画面URL
            // MEMO:基本的に入っているはずだが、予期せぬタイミングでのメンテになった場合はなし。
            if (dicObj.ContainsKey("favorite_help_url") && (dicObj["favorite_help_url"] != null))
            {
                favoriteHelpUrl = Convert.ToString(dicObj["favorite_help_url"]);
            }

            // キャプションリスト
            // MEMO:基本的に入っているはずだが、予期せぬタイミングでのメンテになった場合はなし。
            if (dicObj.ContainsKey("bookshelf_caption_list") && (dicObj["bookshelf_caption_list"] != null))
            {
                foreach ( KeyValuePair<string, object> dd in dicObj["bookshelf_caption_list"] as Dictionary<string, object>)
                {
                    // These captions are what GetStoryCaption returns; a story that is absent from
                    // this object gets null there.
                    captionList.Add(Convert.ToInt32(dd.Key), (string)dd.Value);
                }
            }
        }
    }
    #endregion
}
