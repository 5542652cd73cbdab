/*
 * Holds one coupon record read from a response dictionary and exposes its fields through read-only
 * getters. The constructor copies each key that is present and leaves missing ones at their
 * defaults (0 or null). The image URL is built through MasterDao on every read rather than stored.
 */
using System;
using System.Collections.Generic;

public class GachaCouponDto
{

    private int mGetItemId;

    private int couponType;

    private String name;

    private int count;

    private String startDate;

    private String endDate;

    private String getLatestDate;

    private String caption;

    private String imageUrl;

    /// <summary>
    /// Captured when the object is created; it becomes the start date when the server sends the
    /// all-zero date string.
    /// </summary>
    private DateTime nowDate = DateTime.Now;

    public int MGetItemId
    {
        get
        {
            return this.mGetItemId;
        }
    }

    public int CouponType
    {
        get
        {
            return this.couponType;
        }
    }


    public String Name
    {
        get
        {
            return this.name;
        }
    }

    public int Count
    {
        get
        {
            return this.count;
        }
    }

    public String StartDate
    {
        get
        {
            return this.startDate;
        }
    }

    public String EndDate
    {
        get
        {
            return this.endDate;
        }
    }

    public String GetLatestDate
    {
        get 
        {
            return this.getLatestDate;
        }
    }

    public String Caption
    {
        get 
        {
            return this.caption;
        }
    }

    public String ImageUrl
    {
        get
        {
            // Resolves the stored file name under the coupon image category each time the property
            // is read.
            return MasterDao.SetPathUrl(this.imageUrl, MasterDao.KEY.m_coupon, MasterDao.SUB_KEY.image_file_name);
        }
    }

    /// <summary>
    /// A null dictionary leaves every field at its default.
    /// </summary>
    public GachaCouponDto(IDictionary<String, Object> data)
    {
        if (data != null)
        {
            this.mGetItemId = data.ContainsKey("m_get_item_id") ? Convert.ToInt32(data["m_get_item_id"]) : this.mGetItemId;
            this.couponType = data.ContainsKey("coupon_type") ? Convert.ToInt32(data["coupon_type"]) : this.couponType;
            this.name = data.ContainsKey("name") ? (String)data["name"] : this.name;
            this.count = data.ContainsKey("count") ? Convert.ToInt32(data["count"]) : this.count;
            //商品としてクーポンを取得　内部的には配布だが、管理上は購入履歴の表示が欲しいため、対応
            if (data.ContainsKey("start_date") && (String)data["start_date"] == "0000-00-00 00:00:00")
            {
                // DateTime.ToString uses the current culture's format, so this string can differ
                // in layout from the date strings the server sends.
                this.startDate = nowDate.ToString();
            }
            else {
                this.startDate = data.ContainsKey("start_date") ? (String)data["start_date"] : this.startDate;
            }
            this.endDate = data.ContainsKey("end_date") ? (String)data["end_date"] : this.endDate;
			if (data.ContainsKey("get_latest_date"))
			{
				// With no fallback branch, a missing key leaves the field null, which is the same
				// result the fallback would give.
				this.getLatestDate = (String)data["get_latest_date"];
			}
            this.caption = data.ContainsKey("caption") ? (String)data["caption"] : this.caption;
            this.imageUrl = data.ContainsKey("image_url") ? (String)data["image_url"] : this.imageUrl;
        }
    }

}
