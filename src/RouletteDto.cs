/*
 * Holds one roulette prize entry copied from a response dictionary. A null dictionary leaves every
 * field at its default, while a non-null one must contain all five keys or the indexer throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ルーレットデータ
/// </summary>
public class RouletteDto 
{

  //ルーレットマスター商品ID
  private int rouletteItemId;
  public int RouletteItemId { get { return rouletteItemId; } }

  //商品名
  private string name;
  public string Name { get { return name; } }

  //ソート用番号
  private int sortNumber;
  public int SortNumber { get { return sortNumber; } }

  //景品タイプ
  private int bonusType;
  public int BonusType { get { return bonusType; } }

  //景品ランク
  private int bonusRank;
  public int BonusRank { get { return bonusRank; } }

  /// <summary>
  /// コンストラクタ
  /// </summary>
  /// <param name="data"></param>
  public RouletteDto(IDictionary<string, System.Object> data)
  {

    if(data != null)
        {
            rouletteItemId = Convert.ToInt32(data["m_roulette_item_id"]);
            // The cast throws InvalidCastException for a non-string name and stores null for a
            // null one.
            name = (string)data["name"];
            sortNumber = Convert.ToInt32(data["sort_number"]);
            bonusType = Convert.ToInt32(data["bonus_type"]);
            bonusRank = Convert.ToInt32(data["bonus_rank"]);
            
        }
  }
}
