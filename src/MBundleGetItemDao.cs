/*
 * Wraps a list of bundle-item rows into MBundleGetItemDto objects once, at construction. Lookups
 * then scan that list linearly: the first row for a story, all rows for a story, or all rows for a
 * bundle. Results keep the input order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class MBundleGetItemDao
{
    private IList<MBundleGetItemDto> mDtoList = new List<MBundleGetItemDto>();

    // データセット
    public MBundleGetItemDao(IList dataList)
    {

        // Each element must be an IDictionary<string, object>, or the foreach cast throws
        // InvalidCastException. A null dataList fails on Count.
        this.mDtoList = new List<MBundleGetItemDto>(dataList.Count);
        foreach (IDictionary<string, object> pData in dataList)
        {
            this.mDtoList.Add(new MBundleGetItemDto(pData));
        }
    }

    // ストーリー単体でのデータ取得
    public MBundleGetItemDto GetStoryItemDto(int gstoryId)
    {

        // Returns the first matching row in input order, or null. Use GetDtoBundleList when a
        // story may have several rows.
        foreach (MBundleGetItemDto bundleDto in mDtoList)
        {

            if (bundleDto.GstoryId == gstoryId)
            {

                return bundleDto;
            }
        }
        return null;
    }

    // データ取得
    public IList<MBundleGetItemDto> GetDtoList()
    {
        // Returns the internal list itself, so changes a caller makes alter later lookups.
        return mDtoList;
    }

    // データ取得（バンドル指定）
    public IList<MBundleGetItemDto> GetDtoList(int bundleId)
    {
        IList<MBundleGetItemDto> reDtoList = new List<MBundleGetItemDto>();
        foreach (MBundleGetItemDto dto in mDtoList)
        {
            if (dto.BundleId == bundleId)
            {
                reDtoList.Add(dto);
            }
        }
        return reDtoList;
    }

    // データ取得（ストーリー指定のバンドルデータをすべて取得）
    public IList<MBundleGetItemDto> GetDtoBundleList(int gstoryId)
    {
        IList<MBundleGetItemDto> reDtoList = new List<MBundleGetItemDto>();
        foreach (MBundleGetItemDto dto in mDtoList)
        {
            if (dto.GstoryId == gstoryId)
            {
                reDtoList.Add(dto);
            }
        }
        return reDtoList;
    }
}
