/*
 * Copies one bundle exchange summary from a parsed JSON object into read-only integer fields.
 * These are the exchange ID and type, a result status, default and user-specific before and after
 * point amounts, and a point difference. The constructor converts every value, and the getters
 * only return them.
 */
using System.Collections.Generic;

/// <summary>
/// バンドル情報Dto
/// {"bundle_exchange_item_id":5,
/// "bundle_exchange_type":3,
/// "result_status":true/false,"
/// default_before_point":5000,
/// "default_after_point":3000,
/// "need_user_before_point":3400,
/// "need_user_after_point":1400,diff_point":2000}
/// </summary>
public class BundleItemInfoDto {

    /// <summary>交換ID(テーブルID)</summary>
    private int bundleExchangeItemId;
    /// <summary>交換アイテムタイプ</summary>
    private int bundleExchangeType;
    /// <summary>交換状態状況。</summary>
    private int resultStatus;
    /// <summary>デフォルト交換前ポイント数</summary>
    private int defaultBeforePoint;
    /// <summary>デフォルト交換後ポイント数</summary>
    private int defaultAfterPoint;
    /// <summary>バンドル適用後ポイント数</summary>
    private int bundleBeforePoint;
    /// <summary>バンドル適用後ポイント数</summary>
    private int bundleAfterPoint;
    /// <summary>取得された差分</summary>
    private int bundleDiffPoint;

    /// <summary>
    /// 交換ID(BundleExchangeItemId)Accessor.
    /// テーブルID
    /// </summary>
    /// <value>交換ID</value>
    public int BundleExchangeItemId {
        get { return bundleExchangeItemId; }
    }

    /// <summary>
    /// 交換アイテムタイプ(BundleExchangetype)Accessor.
    /// </summary>
    /// <value>交換アイテムタイプ</value>
    public int BundleExchangetype {
        get { return bundleExchangeType; }
    }

    /// <summary>
    /// 交換状態状況.(ResultStatus)Accessor.
    /// </summary>
    /// <value>交換状態状況</value>
    public int ResultStatus {
        // Holds 1 or 0 when the server sends a JSON true or false, because Convert.ToInt32 maps
        // booleans that way.
        get { return resultStatus; }
    }

    /// <summary>
    /// デフォルト交換前ポイント数.(ResultStatus)Accessor.
    /// </summary>
    /// <value>デフォルト交換前ポイント数</value>
    public int DefaultBeforePoint {
        get { return defaultBeforePoint; }
    }

    /// <summary>
    /// デフォルト交換後ポイント数(defaultAfterPoint)Accessor.
    /// </summary>
    /// <value>デフォルト交換後ポイント数</value>
    public int DefaultAfterPoint {
        get { return defaultAfterPoint; }
    }

    /// <summary>
    /// バンドル適用後ポイント数(bundleBeforePoint)Accessor.
    /// </summary>
    /// <value>バンドル適用後ポイント数</value>
    public int BundleBeforePoint {
        // Filled from need_user_before_point; likewise, BundleAfterPoint comes from
        // need_user_after_point.
        get { return bundleBeforePoint; }
    }

    /// <summary>
    /// バンドル適用後ポイント数(bundleAfterPoint)Accessor.
    /// </summary>
    /// <value>バンドル適用後ポイント数</value>
    public int BundleAfterPoint {
        get { return bundleAfterPoint; }
    }

    /// <summary>
    /// 取得された差分(bundleDiffPoint)Accessor.
    /// </summary>
    /// <value>取得された差分</value>
    public int BundleDiffPoint {
        // Read from diff_point as sent and not computed from the before and after values. In the
        // sample above, 5000 − 3000 and 3400 − 1400 both equal 2000.
        get { return bundleDiffPoint; }
    }

    /// <summary> コンストラクタ
    /// </summary>
    public BundleItemInfoDto(IDictionary<string, object> data)
    {

        // There is no null check. Null data throws, and any missing key throws
        // KeyNotFoundException. A key present with a JSON null yields 0, since Convert.ToInt32
        // returns 0 for null. A fractional number is rounded to the nearest integer.
        bundleExchangeItemId = System.Convert.ToInt32(data["bundle_exchange_item_id"]);
        bundleExchangeType = System.Convert.ToInt32(data["bundle_exchange_type"]);
        resultStatus = System.Convert.ToInt32(data["result_status"]);
        defaultBeforePoint = System.Convert.ToInt32(data["default_before_point"]);
        defaultAfterPoint = System.Convert.ToInt32(data["default_after_point"]);
        bundleBeforePoint = System.Convert.ToInt32(data["need_user_before_point"]);
        bundleAfterPoint = System.Convert.ToInt32(data["need_user_after_point"]);
        bundleDiffPoint = System.Convert.ToInt32(data["diff_point"]);

    }
}
