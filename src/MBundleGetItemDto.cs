/*
 * Copies one bundle-item row into four read-only integers. The keys bgiid, bid, gsid and sort must
 * all be present. Convert.ToInt32 turns a null value into 0 and parses numeric strings.
 */
using System;
using System.Collections.Generic;

public class MBundleGetItemDto
{
    private int bundleGetItemId;
    private int bundleId;
    private int gstoryId;
    private int sortNumber;

    public int BundleGetItemId
    {
        get { return bundleGetItemId; }
    }

    public int BundleId
    {
        get { return bundleId; }
    }

    public int GstoryId
    {
        get { return gstoryId; }
    }

    public int SortNumber
    {
        get { return sortNumber; }
    }

    // コンストラクタ
    public MBundleGetItemDto(IDictionary<string, object> data)
    {

        bundleGetItemId = Convert.ToInt32(data["bgiid"]);
        bundleId = Convert.ToInt32(data["bid"]);
        gstoryId = Convert.ToInt32(data["gsid"]);
        sortNumber = Convert.ToInt32(data["sort"]);
    }
}
