/*
 * Two read-only holders built from server dictionaries. TimeSaleDto is filled through Set, where a
 * missing key keeps the field's prior value. CouponSaleCheckDto is filled once in its constructor,
 * which needs every key present. A coupon's image path is resolved through MasterDao on each read
 * of ImageUrl.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TimeSaleDto
{
    private int gstoryId;
    private int titleId;
    private string timeSaleLimit;
    private string nowTime;
    private string chapterName;
    private string gstoryName;
    private bool isAutoViewFlag;
    public int GstoryId { get { return gstoryId; } }
    public int TitleId { get { return titleId; } }
    public string TimeSaleLimit { get { return timeSaleLimit; } }
    public string NowTime { get { return nowTime; } }
    public string ChapterName { get { return chapterName; } }
    public string GstoryName { get { return gstoryName; } }
    public bool IsAutoViewFlag { get { return isAutoViewFlag; } }



    public void Set(IDictionary<string, object> data)
    {
        // Numbers go through Convert, so any numeric type from the parser works. Strings are cast
        // directly, so a non-string value throws InvalidCastException.
        gstoryId = data.ContainsKey("gstory_id") ? System.Convert.ToInt32(data["gstory_id"]) : gstoryId;
        timeSaleLimit = data.ContainsKey("time_sale_limit") ? (string)data["time_sale_limit"] : timeSaleLimit;
        nowTime = data.ContainsKey("now_time") ? (string)data["now_time"] : nowTime;
        titleId = data.ContainsKey("title_id") ? System.Convert.ToInt32(data["title_id"]) : titleId;
        chapterName = data.ContainsKey("chapter_name") ? (string)data["chapter_name"] : chapterName;
        gstoryName = data.ContainsKey("gstory_name") ? (string)data["gstory_name"] : gstoryName;
        // Convert.ToBoolean accepts a bool or a number: 0 gives false, and 1 or any other nonzero
        // number gives true.
        isAutoViewFlag = data.ContainsKey("auto_popup_flag") ? System.Convert.ToBoolean(data["auto_popup_flag"]) : isAutoViewFlag;

    }
}

public class CouponSaleCheckDto
{
    private int mGetItemId;
    private int couponType;
    private string name;
    private int count;
    private string startDate;

    private string endDate;
    public int MGetItemId { get { return mGetItemId; } }
    public int CouponType { get { return couponType; } }
    public string Name { get { return name; } }
    public int Count { get { return count; } }
    public string StartDate { get { return startDate; } }
    public string EndDate { get { return endDate; } }
    private string imageUrl;
    public string ImageUrl
    {
        get
        {
            // Built on every read from the stored raw name, so the raw file name itself is never
            // exposed.
            return MasterDao.SetPathUrl(imageUrl, MasterDao.KEY.m_coupon, MasterDao.SUB_KEY.image_file_name);
        }
    }
    /// <summary>
    /// Field initializers run before the constructor body, so this holds the local time at which
    /// the coupon was built.
    /// </summary>
    System.DateTime nowDate = System.DateTime.Now;

    public CouponSaleCheckDto(IDictionary<string, object> data)
    {
        // The indexer throws KeyNotFoundException for any missing key, which aborts the whole
        // coupon entry.
        mGetItemId = System.Convert.ToInt32(data["m_get_item_id"]);
        couponType = System.Convert.ToInt32(data["coupon_type"]);
        name = (string)data["name"];
        count = System.Convert.ToInt32(data["count"]);
        // The all-zero date is replaced by the build time. DateTime.ToString follows the current
        // culture's format, so the result may differ in layout from the server's dates.
        startDate = (string)data["start_date"] == "0000-00-00 00:00:00" ? nowDate.ToString() : (string)data["start_date"];
        endDate = (string)data["end_date"];
        imageUrl = (string)data["image_url"];
    }
}
