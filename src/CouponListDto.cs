/*
 * Holds one coupon the user has obtained, copied from a parsed JSON object: item id, acquisition
 * count and latest date, name, validity period, type, caption and image path. The constructor also
 * decides whether the coupon has expired by comparing its end date with the time the object was
 * created. CampaignTitleListDao builds these from the coupon_list array, and its GetDto finds one
 * by item id.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
public class CouponListDto {

    /// <summary>付与アイテムID</summary>
    private int couponGetItemId;
    /// <summary>獲得回数</summary>
    private int count;
    /// <summary>獲得日</summary>
    private string getDate;
    /// <summary>名称</summary>
    private string name;
    /// <summary>開始日</summary>
    private string startDate;
    /// <summary>終了日</summary>
    private string endDate;
    /// <summary>有効期限切れフラグ(true : 有効期限切れ)</summary>  
    private bool expiredFlag;
    /// <summary>獲得済みメニューの表示ボタンタイプ</summary>
    private int couponType;
    /// <summary>コメント</summary>
    private string caption;
    /// <summary>画像URL</summary>
    private string imageUrl;

    /// <summary>付与アイテムID</summary>
    public int CouponGetItemId {
        get { return couponGetItemId; }
    }
    /// <summary>獲得回数</summary>
    public int Count {
        get { return count; }
    }
    /// <summary>獲得日</summary>
    public string GetDate {
        get { return getDate; }
    }
    /// <summary>名称</summary>
    public string Name {
        get { return name; }
    }
    /// <summary>開始日</summary>
    public string StartDate {
        get { return startDate; }
    }
    /// <summary>終了日</summary>
    public string EndDate {
        get { return endDate; }
    }
    /// <summary>キャンペーンの有効期限切れかどうか</summary>
    public bool ExpiredFlag {
        get { return expiredFlag; }
    }
    /// <summary>このクーポンが使用できるストーリー動画の種類</summary>
    public int CouponType {
        get { return couponType; }
    }
    /// <summary>コメント</summary>
    public string Caption {
        get { return caption; }
    }
    /// <summary>画像URL</summary>
    public string ImageUrl {
        get {
            // Built on every read from the stored path by MasterDao.SetPathUrl, using the m_coupon
            // key and the image_file_name sub key.
            return MasterDao.SetPathUrl(imageUrl, MasterDao.KEY.m_coupon, MasterDao.SUB_KEY.image_file_name);
        }
    }

    /// <summary>調整日時</summary>
    DateTime nowDate = DateTime.Now;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="data">取得データ</param>
    public CouponListDto(IDictionary<string, object> data) {
        // nowDate is set by its field initializer, which runs before this body. Both the
        // start-date fallback and the expiry test therefore use the local creation time.
        if (data != null) {
            couponGetItemId = System.Convert.ToInt32(data["m_get_item_id"]);
            count = System.Convert.ToInt32(data["count"]);
            getDate = (string)data["get_latest_date"];
            name = (string)data["name"];
            // An all-zero start date is replaced by the creation time formatted with
            // DateTime.ToString, whose layout follows the current culture rather than the server's
            // string form.
            startDate = ((string)data["start_date"] == ("0000-00-00 00:00:00")) ? nowDate.ToString() : (string)data["start_date"];
            endDate = (string)data["end_date"];
            // end_date is parsed with the invariant culture. The flag is true only when the
            // creation time is strictly later, and a null or unparseable value throws.
            expiredFlag = (nowDate > System.DateTime.Parse((string)data["end_date"], CultureInfo.InvariantCulture)) ? true : false;
            couponType = System.Convert.ToInt32(data["coupon_type"]);
            caption = (string)data["caption"];
            imageUrl = (string)data["image_url"];
        }
    }
}
