using System.Collections.Generic;

/// <summary>
/// バンドルДtoの基本python側では
/// bundle_get_item_id,bundle_item_id,get_item_id
/// bundle_id,get_item_category_type,sort
/// 各データをまとめたもの
///    SELECT
///      bgi.id as bgiid,
///      bi.id as bid,
///      gi.id as giid,
///      gi.item_id,
///      gi.category_type as gict,
///      bgi.sort
///    FROM
///      t_bundle_get_item_list bgi
///      ,t_bundle_item_list bi
///      ,m_get_item_list gi
///    WHERE
///      bgi.bundle_item_id = bi.id AND gi.id = bgi.get_item_id AND
///      del_flag = 0 AND bundle_id = 2;
///  
/// </summary>
public class BundleItemDto
{
    /// <summary>バンドル取得アイテムID(テーブルID)</summary>
    private int bundleGetItemId;
    /// <summary>バンドルID(テーブルID)</summary>
    private int bundleId;
    /// <summary>取得アイテムID(テーブルID)</summary>
    private int getItemId;
    /// <summary>取得アイテムタイプ</summary>
    private int getItemCategoryType;
    /// <summary>並び順</summary>
    private int sort;

    /// <summary>
    /// バンドル取得アイテムID(BundleGetItemId)Accessor.
    /// テーブルID
    /// </summary>
    /// <value>
    /// バンドル取得アイテムID</value>
    public int BundleGetItemId {
        get { return bundleGetItemId; }
    }

    /// <summary>
    /// バンドルID(bundle_item_id)Accessor.
    /// テーブルID
    /// </summary>
    /// <value>バンドルID</value>
    public int BundleId {
        get { return bundleId; }
    }

    /// <summary>
    /// 取得アイテムID(GetItemId)Accessor.
    /// テーブルID
    /// </summary>
    /// <value>取得アイテムレコードID</value>
    public int GetItemId {
        get { return getItemId; }
    }

    /// <summary>
    /// 取得アイテムタイプ.(GetItemCategoryType)Accessor.
    /// テーブルID
    /// </summary>
    /// <value>取得アイテムタイプ</value>
    public int GetItemCategoryType {
        get { return getItemCategoryType; }
    }

    /// <summary>
    /// 並び順（Sort）Accessor.
    /// テーブルID
    /// </summary>
    /// <value>並び順.</value>
    public int Sort {
        get { return sort; }
    }

    /// <summary> コンストラクタ
    /// </summary>
    public BundleItemDto(IDictionary<string, object> data)
    {
        if (data != null)
        {
            // Keys are the column aliases in the query above. A missing key throws
            // KeyNotFoundException, which BundleDetailDao catches. Null data leaves every field 0.
            bundleGetItemId = System.Convert.ToInt32(data["bgiid"]);
            bundleId = System.Convert.ToInt32(data["bid"]);
            getItemId = System.Convert.ToInt32(data["giid"]);
            getItemCategoryType = System.Convert.ToInt32(data["gict"]);
            // Convert.ToInt32 accepts long, double or numeric strings. A double rounds to even, so
            // 2.5 gives 2, and values beyond int range throw OverflowException.
            sort = System.Convert.ToInt32(data["sort"]);
        }
    }
}
