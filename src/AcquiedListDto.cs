/*
 * Holds one acquired profile-image entry taken from a server response dictionary. The constructor
 * copies each value once, and the getters expose the values read-only; ImageUrl passes the stored
 * path through MasterDao.SetPathUrl on every read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プロフィール画像変更-取得済みデータ
/// </summary>
public class AcquiedListDto
{
    private int mProfileImageId;
    public int MProfileImageId { get { return mProfileImageId; } } //プロフィールimageマスターid

    private int mGetItemId;
    public int MGetItemId { get { return mGetItemId; } } //プロフィールマスターID

    private int titleId;
    public int TitleId { get { return titleId; } } //称号id

    private string name;
    public string Name { get { return name; } } //名前

    private string caption;
    public string Caption { get { return caption; } } //キャプション

    private string imageUrl;
    /// <summary>
    /// The raw image_url string is stored, and the full path is built again at each access rather
    /// than cached.
    /// </summary>
    public string ImageUrl { get { return MasterDao.SetPathUrl(imageUrl,  MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0); } } //プロフィールURL

    private int newFlag;
    public int NewFlag { get { return newFlag; } } // NEW表示

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="data"></param>
    public AcquiedListDto (IDictionary<string, System.Object> data) 
    {
        // A null dictionary leaves every field at its default (0 or null). A non-null one must
        // hold all seven keys, because the indexer throws KeyNotFoundException on a missing key.
        if(data != null)
        {
            // Convert.ToInt32 accepts whatever numeric type the JSON parser produced, such as
            // long. A null value becomes 0, and a value beyond the int range throws
            // OverflowException.
            mProfileImageId = Convert.ToInt32(data["m_profile_image_id"]);
            mGetItemId = Convert.ToInt32(data["m_get_item_id"]);
            titleId = Convert.ToInt32(data["title_id"]);
            // The cast throws InvalidCastException for a non-string value and stores null for a
            // null one.
            name = (string)data["name"];
            caption = (string)data["caption"];
            imageUrl = (string)data["image_url"];
            newFlag = Convert.ToInt32(data["new_flag"]);
        }
    }
}
