/*
 * Holds one point-history row copied from a response dictionary. All six keys are required and are
 * read in the constructor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ポイント獲得履歴情報
/// </summary>
public class PointHistoryDto
{
  private int type;
  public int Type { get { return type; } }

  private int data;
  public int Data { get { return data; } }

  private int freePoint;
  public int FreePoint { get { return freePoint; } }

  private int chargePoint;
  public int ChargePoint { get { return chargePoint; } }

  private string date;
  public string Date { get { return date; } }

  private string name;
  public string Name { get { return name; } }

  /// <summary>
  /// コンストラクタ
  /// </summary>
  /// <param name="data"></param>
  public PointHistoryDto(IDictionary<string, System.Object> data)
  {
    // data must be non-null and hold every key; a missing key throws from the indexer.
    type = Convert.ToInt32(data["type"]);
    // The this qualifier is needed because the parameter is also named data.
    this.data = Convert.ToInt32(data["data"]);
    freePoint = Convert.ToInt32(data["free_point"]);
    chargePoint = Convert.ToInt32(data["charge_point"]);
    date = (string)data["date"];
    name = (string)data["name"];
  }
}
