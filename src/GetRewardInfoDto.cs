/*
 * Copies one reward entry out of a decoded key/value map into read-only values, reading each key
 * once in the constructor.
 */
using System;
using System.Collections.Generic;

public class GetRewardInfoDto
{
    private int mGetItemId;
    private int couponType;
    private string conditionType;
    private string couponName;
    private int count;
    private int campaignId;

    public int MGetItemId { get { return this.mGetItemId; } }
    public int CouponType { get { return this.couponType; } }
    public string ConditionType { get { return this.conditionType; } }
    public string CouponName { get { return this.couponName; } }
    public int Count { get { return this.count; } }
    public int CampaignId { get { return this.campaignId; } }

    public GetRewardInfoDto(IDictionary<string, object> data)
    {
        // m_get_item_id, condition_type, coupon_name and count are required. A missing one throws
        // KeyNotFoundException, and a non-string condition or name throws InvalidCastException.
        this.mGetItemId = Convert.ToInt32(data["m_get_item_id"]);
        // coupon_type and m_campaign_id are optional and fall back to 0 when absent.
        this.couponType = data.ContainsKey("coupon_type") ? Convert.ToInt32(data["coupon_type"]) : 0;
        this.conditionType = (string)(data["condition_type"]);
        this.couponName = (string)(data["coupon_name"]);
        this.count = Convert.ToInt32(data["count"]);
        this.campaignId = data.ContainsKey("m_campaign_id") ? Convert.ToInt32(data["m_campaign_id"]) : 0;
    }
}
