using System;
using System.Collections.Generic;

/// <summary>
/// One entry of u_heart_history. All six keys are required, and data must not be null.
/// </summary>
public class HeartHistoryDto
{
    /// <summary>
    /// タイプ
    /// </summary>
    private int type;

    /// <summary>
    /// データ
    /// </summary>
    private int data;

    /// <summary>
    /// 無料プレイ用ハート数
    /// </summary>
    private int freeHeart;

    /// <summary>
    /// ゲーム用無料ハート数
    /// </summary>
    private int chargeHeart;

    /// <summary>
    /// 日付
    /// </summary>
    private String date;

    /// <summary>
    /// 名前
    /// </summary>
    private String name;

    /// <summary>
    /// タイプ
    /// </summary>
    public int Type
    {
        get
        {
            return this.type;
        }
    }

    /// <summary>
    /// データ
    /// </summary>
    public int Data
    {
        get
        {
            return this.data;
        }
    }

    /// <summary>
    /// 無料プレイ用ハート数
    /// </summary>
    public int FreeHeart
    {
        get
        {
            return this.freeHeart;
        }
    }

    /// <summary>
    /// ゲーム用無料ハート数
    /// </summary>
    public int ChargeHeart
    {
        get
        {
            return this.chargeHeart;
        }
    }

    /// <summary>
    /// 日付
    /// </summary>
    public String Date
    {
        get
        {
            return this.date;
        }
    }

    /// <summary>
    /// 名前
    /// </summary>
    public String Name
    {
        get
        {
            return this.name;
        }
    }


    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="data"></param>
    public HeartHistoryDto(IDictionary<String, Object> data)
    {
        // A missing key throws KeyNotFoundException. A value outside the int range throws
        // OverflowException.
        type = Convert.ToInt32(data["type"]);
        this.data = Convert.ToInt32(data["data"]);
        // freeHeart comes from heart_number; chargeHeart comes from charge_heart.
        freeHeart = Convert.ToInt32(data["heart_number"]);
        chargeHeart = Convert.ToInt32(data["charge_heart"]);
        date = (String)data["date"];
        name = (String)data["name"];
    }
}
