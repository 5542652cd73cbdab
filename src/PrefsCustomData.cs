/*
 * Stores lists of integer ids as comma-separated strings in VCPermanentData, each list under a
 * caller-chosen key. Callers can read a list, add or remove an id, and check for one. Set moves an
 * id that is already present to the end and can cap the list by dropping its oldest entry. Any
 * exception while parsing or saving deletes the key, so the next read starts empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

public class PrefsCustomData
{
  public const int ReccomendDisplayCount = 25;

  /// <summary>
  /// An empty stored value gives an empty list; a non-numeric element throws, deletes the key and
  /// returns only the ids parsed before it.
  /// </summary>
  public static List<int> Get(string prefskey)
  {
    List<int> ll = new List<int>();
    try
    {
      string pp = VCPermanentData.GetData(prefskey);
      if (pp == "") return ll;
      foreach (String xx in pp.Split(','))
      {
        ll.Add(Int32.Parse(xx));
      }
    }
    catch (Exception)
    {
      //復旧
      VCPermanentData.Delete(prefskey);
    }
    return ll;
  }

  public static void Set(string key, int id, int saveMaxcount = 0)
  {
    try
    {
      string pp = VCPermanentData.GetData(key);
      if (pp == "")
      {
        VCPermanentData.SetData(key, "" + id);
        return;
      }
      else
      {
        IList<string> ll = new List<string>(pp.Split(','));

        if (ll.Contains("" + id))
        {
          ll.Remove("" + id);
        }

        // With a cap of 3 and stored "1,2,3", Set(key, 4, 3) drops 1 and saves "2,3,4"; a cap of 0
        // means no limit.
        if (saveMaxcount != 0 &&
            ll.Count >= saveMaxcount)
        {
          ll.RemoveAt(0);   //0番要素から削除
        }
        ll.Add("" + id);
        SavePrefsCsvFormat(key, ll);
      }
    }
    catch (Exception)
    {
      //復旧
      VCPermanentData.Delete(key);
    }
  }

  public static void Remove(string key, int id)
  {
    try
    {
      string pp = VCPermanentData.GetData(key);
      if (pp == "")
      {
        return;
      }
      else
      {
        IList<string> ll = new List<string>(pp.Split(','));
        if (ll.Contains("" + id))
        {
          ll.Remove("" + id);
          SavePrefsCsvFormat(key, ll);
        }
        return;
      }
    }
    catch (Exception)
    {
      //復旧
      VCPermanentData.Delete(key);
    }
  }

  public static bool IsCheckData(string prefskey, int id)
  {
    List<int> ll = new List<int>();
    foreach (int vv in Get(prefskey))
    {
      if (vv == id) return true;
    }
    return false;
  }
  //############################################################

  /// <summary>
  /// CSV形式へ変換して保存
  /// </summary>
  private static void SavePrefsCsvFormat(string key, IList<string> list)
  {
    // The comma goes only between items, so an empty list stores an empty string, which Get reads
    // back as no ids.
    string text = "";
    string tmp = "";
    foreach (string value in list)
    {
      tmp = text == "" ? "" : ",";
      text += tmp + value;
    }

    VCPermanentData.SetData(key, text);
  }
}
