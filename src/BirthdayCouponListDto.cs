/*
 * Reads one birthday coupon entry from a response dictionary into read-only fields.
 */
using System;
using System.Collections.Generic;

public class BirthdayCouponListDto
{
	private int mGetItemId;

	private int couponType;

	private string conditionType;

	private string couponName;

	private int count;

	public int MGetItemId => mGetItemId;

	public int CouponType => couponType;

	public string ConditionType => conditionType;

	public string CouponName => couponName;

	public int Count => count;

	public BirthdayCouponListDto(IDictionary<string, object> data)
	{
		// A null dictionary leaves every field at its default; otherwise all five keys are
		// required, since the indexer throws on a missing one.
		if (data != null)
		{
			mGetItemId = Convert.ToInt32(data["m_get_item_id"]);
			couponType = Convert.ToInt32(data["coupon_type"]);
			conditionType = (string)data["condition_type"];
			couponName = (string)data["coupon_name"];
			count = Convert.ToInt32(data["count"]);
		}
	}
}
