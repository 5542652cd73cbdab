/*
 * Keeps home-layout banner rows in a list and filters them by layout ID. SetDtoList appends
 * further banners but skips any that match an existing one on layout, title, story and end date.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class MHomeLayoutBannerDao
{

    private IList<MHomeLayoutBannerDto> mDtoList = new List<MHomeLayoutBannerDto>();

    public MHomeLayoutBannerDao(IList dataList)
    {

        // A null or empty input keeps the initial empty list, so later calls never see null.
        if (dataList == null || dataList.Count == 0)
        {
            return;
        }

        this.mDtoList = new List<MHomeLayoutBannerDto>(dataList.Count);
        foreach (IDictionary<string, object> pData in dataList)
        {
            this.mDtoList.Add(new MHomeLayoutBannerDto(pData));
        }
    }

    // データ取得
    public IList<MHomeLayoutBannerDto> GetDtoList()
    {

        return mDtoList;
    }

    // データ取得（レイアウトIDを指定する）
    public IList<MHomeLayoutBannerDto> GetDtoListLayout(int layoutId)
    {

        IList<MHomeLayoutBannerDto> retDtoList = new List<MHomeLayoutBannerDto>();
        foreach (MHomeLayoutBannerDto dto in this.mDtoList)
        {
            if (dto.HomeLayoutId == layoutId)
            {
                retDtoList.Add(dto);
            }
        }
        return retDtoList;
    }

    // データセット
    public void SetDtoList(IList<MHomeLayoutBannerDto> setDtoList)
    {

        if (setDtoList != null)
        {
            foreach (MHomeLayoutBannerDto dto in setDtoList)
            {
                // Each accepted banner is added before the next one is checked, so duplicates
                // within setDtoList are dropped too. RewardFlag and ScenarioChoiceDto play no part
                // in the match.
                if (!isSetDto(dto))
                {
                    this.mDtoList.Add(dto);
                }
            }
        }
    }

    // データを検索
    public bool isSetDto(MHomeLayoutBannerDto targetDto)
    {
        foreach (MHomeLayoutBannerDto dto in mDtoList)
        {
            // EndDate is compared as a string with ==, so two banners without end_date (both null)
            // count as equal.
            if (dto.HomeLayoutId == targetDto.HomeLayoutId && dto.TitleId == targetDto.TitleId && dto.GstoryId == targetDto.GstoryId && dto.EndDate == targetDto.EndDate)
            {
                return true;
            }
        }
        return false;
    }
}
