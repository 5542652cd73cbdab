/*
 * Builds three views of the character rows at construction: a list in input order, a map by
 * CharaId, and a map from TitleId to that title's characters. The list and the maps hold separate
 * MCharaDto instances made from the same row, so an object from GetDtoList is not the same
 * reference as one from GetDto.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class MCharaDao
{
    private IList<MCharaDto> mDtoList = new List<MCharaDto>();
    private IDictionary<int, MCharaDto> mDtoDic = new Dictionary<int, MCharaDto>();

    // 作品IDを元にした区分データ（キャラ郡）を管理する
    private IDictionary<int, IList<MCharaDto>> mDtoTitleDic = new Dictionary<int, IList<MCharaDto>>();

    public MCharaDao(IList dataList)
    {

        // 初期化
        this.mDtoList = new List<MCharaDto>(dataList.Count);
        this.mDtoDic = new Dictionary<int, MCharaDto>();
        this.mDtoTitleDic = new Dictionary<int, IList<MCharaDto>>();

        foreach (IDictionary<string, object> pData in dataList)
        {
            this.mDtoList.Add(new MCharaDto(pData));

            MCharaDto tempDto = new MCharaDto(pData);
            // Indexer assignment lets a later row with a repeated CharaId replace the earlier one
            // here, while the list keeps both rows.
            this.mDtoDic[tempDto.CharaId] = tempDto;

            if (!mDtoTitleDic.ContainsKey(tempDto.TitleId))
            {
                mDtoTitleDic.Add(tempDto.TitleId, new List<MCharaDto>());
            }
            mDtoTitleDic[tempDto.TitleId].Add(tempDto);
        }
    }

    public IList<MCharaDto> GetDtoList()
    {
        return mDtoList;
    }

    public IList<MCharaDto> GetDtoListTitle(int titleId)
    {
        if (mDtoTitleDic.ContainsKey(titleId))
        {
            // Returns the stored list itself, and null rather than an empty list for an unknown
            // title.
            return mDtoTitleDic[titleId];
        }
        return null;
    }

    public MCharaDto GetDto(int charaId)
    {
        if (mDtoDic.ContainsKey(charaId))
        {
            return mDtoDic[charaId];
        }
        return null;
    }
}
