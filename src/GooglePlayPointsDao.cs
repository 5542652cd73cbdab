/*
 * Holds two static containers that other code fills through the setters: an untyped item list and
 * a product map. The list is created empty on first read, and the map is created when the type is
 * initialized.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class GooglePlayPointsDao
{
    private static System.Collections.IList itemList;

    public static System.Collections.IList ItemList
    {
        get {
            init();
            return itemList;
        }
        // Assigning null here makes the next read create an empty list.
        set
        {
            itemList = value;
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private static void init()
    {
        if (itemList == null)
        {
            itemList = new List<object>();
        }
    }

    /// <summary>
    /// プロダクトデータ
    /// </summary>
    static Dictionary<String, Object> mProductMap = new Dictionary<String, Object>();

    public static Dictionary<String, Object> MProductMap
    {
        get
        {
            return mProductMap;
        }

        set
        {
            mProductMap = value;
        }
    }
}
