/*
 * Holds the special item exchange values read from one JSON object: the exchange flag, the
 * required points and the exchange item id. The display flag is fixed at 1 whenever data is given.
 */
using System;
using System.Collections.Generic;
public class SpecialItemInfoDto
{
    // アイテム入手フラグ
    private int specialItemExchangeFlag;

    // 必要ポイント
    private int point;

    // ボタン表示判定フラグ
    private int displayFlag;

    // 交換アイテムID
    private int exchangeItemId;



    /// <summary>
    /// アイテム入手フラグ
    /// </summary>
    public int SpecialItemExchangeFlag
    {
        get
        {
            return specialItemExchangeFlag;
        }
    }

    /// <summary>
    /// ポイント
    /// </summary>
    public int Point
    {
        get
        {
            return point;
        }
    }

    /// <summary>
    /// ボタン表示判定フラグ
    /// </summary>
    public int DisplayFlag
    {
        get
        {
            return displayFlag;
        }
    }

    /// <summary>
    /// 交換アイテムID
    /// </summary>
    public int ExchangeItemId
    {
        get
        {
            return exchangeItemId;
        }
    }



    public SpecialItemInfoDto(IDictionary<string, object> data)
    {
        // With null data every field, displayFlag included, stays at 0.
        if (data != null)
        {
            // A missing key throws KeyNotFoundException, while a key whose value is null converts
            // to 0.
            specialItemExchangeFlag = Convert.ToInt32(data["special_item_exchange_flag"]);
            point = Convert.ToInt32(data["point"]);
            // アイテム交換通信完了時にdisplay_flagの処理は内部で行う
            // レスポンスにdisplay_flagが含まれなくなったためデータ定義だけは残しておく
            displayFlag = 1;
            exchangeItemId = Convert.ToInt32(data["exchange_item_id"]);
        }
    }
}
