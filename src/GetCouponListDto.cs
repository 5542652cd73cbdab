using System;
using System.Collections.Generic;

/// <summary>
/// 所有リストと購入リストを取得する
/// </summary>
public class GetCouponListDto
{
    /// <summary>
    /// ここのIDを使用すればクーポンのマスター情報を引っ張れる
    /// </summary>
    private int mGetItemId;

    /// <summary>
    /// クーポン種別
    /// </summary>
    private int couponType;

    /// <summary>
    /// クーポン名
    /// </summary>
    private string name;

    /// <summary>
    /// クーポン枚数
    /// </summary>
    private int count;

    /// <summary>
    /// 開始日時
    /// </summary>
    private string startDate;

    /// <summary>
    /// 有効期限
    /// </summary>
    private string endDate;

    /// <summary>
    /// クーポン画像URL
    /// </summary>
    private string imageUrl;

    /// <summary>
    /// マスタテーブルID
    /// </summary>
    public int MGetItemId
    {
        get
        {
            return this.mGetItemId;
        }
    }

    /// <summary>
    /// クーポン種別
    /// </summary>
    public int CouponType
    {
        get
        {
            return this.couponType;
        }
    }

    /// <summary>
    /// クーポン名
    /// </summary>
    public string Name
    {
        get
        {
            return this.name;
        }
    }
    /// <summary>
    /// クーポン枚数
    /// </summary>
    public int Count
    {
        get
        {
            return this.count;
        }
    }

    /// <summary>
    /// 開始日時
    /// </summary>
    public string StartDate
    {
        get
        {
            return this.startDate;
        }
    }

    /// <summary>
    /// 有効期限
    /// </summary>
    public string EndDate
    {
        get
        {
            return this.endDate;
        }
    }

    /// <summary>
    /// クーポン画像
    /// </summary>
    public string ImageUrl
    {
        get
        {
            return this.imageUrl;
        }
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="data"></param>
    public GetCouponListDto(IDictionary<String, Object> data, String index)
    {
        // All seven keys are required, and a missing one throws KeyNotFoundException, which
        // GetCouponListDao catches. A coupon value that is not an object arrives here as null. The
        // index argument is not stored.
        this.mGetItemId = Convert.ToInt32(data["m_get_item_id"]);
        this.couponType = Convert.ToInt32(data["coupon_type"]);
        this.name = (String)data["name"];
        this.count = Convert.ToInt32(data["count"]);
        // start_date is kept exactly as sent, including an all-zero date. GachaCouponDto replaces
        // that date with the current time.
        this.startDate = (String)data["start_date"];
        this.endDate = (String)data["end_date"];
        // The raw image_url is returned. GachaCouponDto passes the same key through SetPathUrl
        // instead.
        this.imageUrl = (String)data["image_url"];
    }
}
