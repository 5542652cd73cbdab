/*
 * Built once from one coupon entry of a parsed server response and read-only afterwards. The
 * constructor reads each value by its MasterDao.KEY name and converts numbers with
 * Convert.ToInt32, so any numeric type the JSON parser gives is accepted. The getters return the
 * values unchanged, except ImageUrl.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 選択肢課金（ハート）で使えるクーポン情報
/// </summary>
public class LCCouponInfoDto
{
    private int mGetItemId;

    private int couponType;

    private string name;

    private int count;

    private string startDate;

    private string endDate;

    private string imageUrl;

    private int discountPoint;

    public int MGetItemId
    {
        get { return mGetItemId; }
    }

    public int CouponType
    {
        get { return couponType; }
    }

    public string Name
    {
        get { return name; }
    }

    public int Count
    {
        get { return count; }
    }

    public string StartDate
    {
        get { return startDate; }
    }

    public string EndDate
    {
        get { return endDate; }
    }

    public string ImageUrl
    {
        // SetPathUrl runs on every read. The field keeps the raw server value.
        get { return MasterDao.SetPathUrl(imageUrl, MasterDao.KEY.m_coupon, MasterDao.SUB_KEY.image_file_name); }
    }

    public int DiscountPoint
    {
        get { return discountPoint; }
    }

    /// <summary>
    /// A missing key throws from the dictionary indexer, and a non-string value under a text key
    /// throws on the cast, so the entry must carry every field read here.
    /// </summary>
    public LCCouponInfoDto(IDictionary<string, object> data)
    {
        mGetItemId = Convert.ToInt32(data[MasterDao.KEY.m_get_item_id.ToString()]);

        couponType = Convert.ToInt32(data[MasterDao.KEY.coupon_type.ToString()]);

        name = (string)data[MasterDao.KEY.name.ToString()];

        count = Convert.ToInt32(data[MasterDao.KEY.count.ToString()]);

        // CouponLCListPopup parses both dates, so an unlimited coupon's "0000-00-00 00:00:00"
        // start is replaced by the time of construction, in the server's date layout.
        startDate = (string)data[MasterDao.KEY.start_date.ToString()] == "0000-00-00 00:00:00" ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") : (string)data[MasterDao.KEY.start_date.ToString()];

        endDate = (string)data[MasterDao.KEY.end_date.ToString()];

        imageUrl = (string)data[MasterDao.KEY.image_url.ToString()];

        // Read under a literal key rather than a MasterDao.KEY name.
        discountPoint = Convert.ToInt32(data["discount_point"]);
    }
}
