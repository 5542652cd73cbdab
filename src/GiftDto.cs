using System;
using System.Collections.Generic;

/// <summary>
/// Daoで二度手間無くインスタンス化して、引いた値を返すメソッド群
/// </summary>
public class GiftDto
{
    /// <summary>
    /// ストックID
    /// </summary>
    private int uStockId;

    /// <summary>
    /// 受け取り期限
    /// </summary>
    private String receiveEndDate;

    /// <summary>
    /// アイテム種別
    /// </summary>
    private int itemType;

    /// <summary>
    /// アイテム画像パス
    /// </summary>
    private String iconFilePath;

    /// <summary>
    /// アイテム名
    /// </summary>
    private String itemName;

    /// <summary>
    /// 送り主情報1
    /// </summary>
    private String sendInfo;

    /// <summary>
    /// ストックID
    /// </summary>
    public int UStockId
    {
        get
        {
            return this.uStockId;
        }
    }

    /// <summary>
    /// 受け取り期限
    /// </summary>
    public String ReceiveEndDate
    {
        get
        {
            return this.receiveEndDate;
        }
    }

    /// <summary>
    /// アイテム種別
    /// </summary>
    public int ItemType
    {
        get
        {
            return this.itemType;
        }
    }

    /// <summary>
    /// アイテム画像URL
    /// </summary>
    public String IconFilePath
    {
        get
        {
            // Returns the SetPathUrl result. The raw icon_file_path value is not exposed.
            return MasterDao.SetPathUrl(this.iconFilePath, MasterDao.KEY.none, MasterDao.SUB_KEY.none);
        }
    }

    /// <summary>
    /// アイテム名
    /// </summary>
    public String ItemName
    {
        get
        {
            return this.itemName;
        }
    }

    /// <summary>
    /// 送り主情報1
    /// </summary>
    public String SendInfo
    {
        get
        {
            return this.sendInfo;
        }
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="data"></param>
    public GiftDto(IDictionary<String, Object> data)
    {
        // Every key is required, and a missing one throws KeyNotFoundException, which GiftDao
        // catches. A null dictionary leaves all fields at their defaults.
        if (data != null)
        {
            this.uStockId = Convert.ToInt32(data["u_stock_id"]);
            // The string casts take null, but a non-string value throws InvalidCastException.
            this.receiveEndDate = (String)data["receive_end_date"];
            this.itemType = Convert.ToInt32(data["item_type"]);
            this.iconFilePath = (String)data["icon_file_path"];
            this.itemName = (String)data["item_name"];
            this.sendInfo = (String)data["send_info"];
        }
    }
}
