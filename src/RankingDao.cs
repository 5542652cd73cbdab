/*
 * Holds three lists parsed from response arrays: ranking rows, character-to-story pairs and story
 * captions. Each Set method replaces its own list. GetDtoList filters ranking rows by range (week
 * or month) and summary type (title, chara or story), and the three typed wrappers fix the summary
 * type. GetCharaStory and GetStoryCaption return the first match from a linear scan. RankingDto
 * reads one row by short keys.
 */
using System.Collections; 
using System.Collections.Generic;
using UnityEngine;

public class RankingDao{
    public const int RANGE_WEEK = 1;
    public const int RANGE_MONTH = 2;

    public const int SUMMARY_TITLE = 1;
    public const int SUMMARY_CHARA = 2;
    public const int SUMMARY_STORY = 3;

    /// <summary>
    /// The lists start empty, so lookups before any Set call find no matches instead of throwing.
    /// </summary>
    IList<RankingDto> mRankingList = new List<RankingDto>();
    IList<RankingCharaStoryDto> mCharaStory = new List<RankingCharaStoryDto>();
    IList<RankingStoryCaptionDto> mStoryCaption = new List<RankingStoryCaptionDto>();

	public RankingDao(){}

    /// <summary>
    /// Each element must be an IDictionary&lt;string, object&gt;. A null dataList throws on Count.
    /// The other two Set methods follow the same rules.
    /// </summary>
    public void SetRankingList(IList dataList){
        mRankingList = new List<RankingDto>(dataList.Count);
        foreach (IDictionary<string, object> data in dataList) {
            mRankingList.Add(new RankingDto(data));
        }
    }

    public void SetCahraStory(IList dataList)
    {
        mCharaStory = new List<RankingCharaStoryDto>(dataList.Count);
        foreach (IDictionary<string, object> data in dataList)
        {
            mCharaStory.Add(new RankingCharaStoryDto(data));
        }
    }

    public void SetStoryCaption(IList dataList)
    {
        mStoryCaption = new List<RankingStoryCaptionDto>(dataList.Count);
        foreach (IDictionary<string, object> data in dataList)
        {
            mStoryCaption.Add(new RankingStoryCaptionDto(data));
        }
    }

    /// <summary>
    /// Returns a new list on each call, in the original order. For example, GetDtoList(RANGE_WEEK,
    /// SUMMARY_CHARA) keeps the rows whose rt is 1 and st is 2. No match gives an empty list, never
    /// null.
    /// </summary>
    public IList<RankingDto> GetDtoList(int rangeType, int summaryType){
        IList<RankingDto> set = new List<RankingDto>();
        foreach(RankingDto dto in mRankingList){
            if(dto.RangeType == rangeType && dto.SummaryType == summaryType){
                set.Add(dto);
            }
        }
        return set;
    }

    public IList<RankingDto> GetDtoListTypeTitle(int rangeType){
        return GetDtoList(rangeType, SUMMARY_TITLE);
    }

    public IList<RankingDto> GetDtoListTypeChara(int rangeType){
        return GetDtoList(rangeType, SUMMARY_CHARA);
    }

    public IList<RankingDto> GetDtoListTypeStory(int rangeType){
        return GetDtoList(rangeType, SUMMARY_STORY);
    }

    /// <summary>
    /// The first entry with a matching CharaId wins. A result of 0 means no entry matched.
    /// </summary>
    public int GetCharaStory(int charaId)
    {
        foreach (RankingCharaStoryDto dto in mCharaStory)
        {
            if (dto.CharaId == charaId)
            {
                return dto.StoryId;
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns null when no caption matches, so callers must check for it before using the string.
    /// </summary>
    public string GetStoryCaption(int storyId)
    {
        foreach (RankingStoryCaptionDto dto in mStoryCaption)
        {
            if (dto.StoryId == storyId)
            {
                return dto.Caption;
            }
        }
        return null;
    }

}

public class RankingDto{
    int id;
    int rangeType;
    int summaryType;
    int ratingCount;
    double ratingAverage;
    int downloadCount;
    int downloadPoint;

    public int Id { get{ return id; } }

    public int RangeType { get { return rangeType; } }

    public int SummaryType { get { return summaryType; } }

    public int RatingCount { get { return ratingCount; } }

    public double RatingAverage { get { return ratingAverage; } }

    public int DownloadCount { get { return downloadCount; } }

    public int DownloadPoint { get { return downloadPoint; } }

    /// <summary>
    /// Indexes each key directly, so a row without one of these keys throws KeyNotFoundException.
    /// </summary>
    public RankingDto(IDictionary<string, object> data){
        id = System.Convert.ToInt32(data["id"]);
        rangeType = System.Convert.ToInt32(data["rt"]);
        summaryType = System.Convert.ToInt32(data["st"]);
        ratingCount = System.Convert.ToInt32(data["rc"]);
        // ra is read as a double, so a fractional average such as 4.5 keeps its fraction; the
        // other values go through Convert.ToInt32.
        ratingAverage = System.Convert.ToDouble(data["ra"]);
        downloadCount = System.Convert.ToInt32(data["dc"]);
        downloadCount = System.Convert.ToInt32(data["dc"]);
    }
}
