/*
 * Keeps the story id and sale value of one time sale, loaded by Set from a decoded map and
 * compared against a given id by CheckGstoryId.
 */
using System;
using System.Collections.Generic;

public class UTimeSaleDto
{
    private int gstoryId;
    private int salePoint;

    public int GStoryId
    {
        get { return this.gstoryId; }
        set { this.gstoryId = value; }
    }
    public int SalePoint
    {
        get { return this.salePoint; }
        set { this.salePoint = value; }
    }

    /// <summary>
    /// Returns true only when the stored id equals Id: with 12 stored, Id 12 gives true and Id 13
    /// gives false.
    /// </summary>
    public bool CheckGstoryId(int Id)
    {
        if (this.gstoryId != Id)
        {
            return false;
        }
        return true;
    }

    public void Set(IDictionary<string, object> data)
    {
        this.gstoryId = Convert.ToInt32(data["gstory_id"]);
        // The sale value is read from the sale_epn key.
        this.salePoint = Convert.ToInt32(data["sale_epn"]);
    }
}
