/*
 * Loads genre rows into a list and derives maps from genre ID to type or to sort order. A new
 * dictionary is built on every call.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class MGenreDao
{
    public const int GENRE_ID_LOTO = 9;

    private IList<MGenreDto> mDtoList = new List<MGenreDto>();

    public MGenreDao(IList dataList)
    {

        this.mDtoList = new List<MGenreDto>(dataList.Count);
        foreach (IDictionary<string, object> pData in dataList)
        {
            this.mDtoList.Add(new MGenreDto(pData));
        }
    }

    public IList<MGenreDto> GetDtoList()
    {
        return this.mDtoList;
    }

    /**
     * ジャンルIDとタイプの一覧を取得
     */
    public IDictionary<int, int> GetGenreTypeMap()
    {
        Dictionary<int, int> retMap = new Dictionary<int, int>();
        foreach (MGenreDto dto in this.mDtoList)
        {
            // Add throws ArgumentException if two rows share a GenreId, so callers get no map at
            // all.
            retMap.Add(dto.GenreId, dto.Type);
        }
        return retMap;
    }

    /**
     * ジャンルIDとソート順の一覧を取得
     */
    public IDictionary<int, int> GetGenreSortMap()
    {
        Dictionary<int, int> retMap = new Dictionary<int, int>();
        foreach (MGenreDto dto in this.mDtoList)
        {
            retMap.Add(dto.GenreId, dto.Sort);
        }
        return retMap;
    }
}
