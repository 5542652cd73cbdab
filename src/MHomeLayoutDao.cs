/*
 * Turns raw home-screen layout master rows into MHomeLayoutDto objects and answers lookups by id,
 * by type and by category over them. The constructor fills three stores from the same rows: a
 * list, an id-keyed dictionary and per-type groups. Most lookups scan the list. SetDtoList can
 * later add entries to the list but not to the other two stores. An id or type lookup returns the
 * first match in list order, or null when nothing matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ホーム画面レイアウトDAO
/// </summary>
public class MHomeLayoutDao
{
    #region ------フィールド変数------

    /// <summary>
    /// Category value that GetDtoListCommonCategoryList selects on.
    /// </summary>
    private const int HOME_LAYOUT_COMMON_TYPE = 1;   //カテゴリの共通定数


    //Dtoリスト
    private IList<MHomeLayoutDto> mDtoList = new List<MHomeLayoutDto>();
    //Dtoのキーマスター情報
    private IDictionary<int, MHomeLayoutDto> mDtoDic = new Dictionary<int, MHomeLayoutDto>();

    //カテゴリのレイアウト判定
    private IDictionary<int, IList<MHomeLayoutDto>> mDtoTypeDic = new Dictionary<int, IList<MHomeLayoutDto>>();

    #endregion

    #region ------publicメソッド------

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="dataList">マスターデータリスト</param>
    public MHomeLayoutDao(IList dataList)
    {
        // A null or empty dataList leaves all three fields as the empty collections created by
        // their initializers.
        if (dataList != null && dataList.Count >= 1)
        {
            this.mDtoList = new List<MHomeLayoutDto>(dataList.Count);
            this.mDtoDic = new Dictionary<int, MHomeLayoutDto>();

            // Each element must be an IDictionary<string, object>. Any other element type makes
            // the foreach cast throw.
            foreach (IDictionary<string, object> data in dataList)
            {
                // The list and the dictionary get separate DTO instances built from the same row.
                // For a repeated hlid the list keeps every row, while the dictionary keeps only
                // the last.
                this.mDtoList.Add(new MHomeLayoutDto(data));

                MHomeLayoutDto masterDto = new MHomeLayoutDto(data);
                this.mDtoDic[masterDto.HomeLayoutId] = masterDto;

                //カテゴリ判定に追加
                if (false == this.mDtoTypeDic.ContainsKey(masterDto.HomeLayoutType)) {
                    this.mDtoTypeDic.Add(masterDto.HomeLayoutType, new List<MHomeLayoutDto>());
                }
                this.mDtoTypeDic[masterDto.HomeLayoutType].Add(masterDto);
            }
        }
    }


    /// <summary>
    /// Dtoを取得
    /// </summary>
    /// <param name="layoutId">hlid</param>
    /// <returns>MHomeLayoutDto</returns>
    public MHomeLayoutDto GetDtoListLayout(int layoutId)
    {
        // Linear scan, so when an hlid repeats the earliest row in the list wins.
        foreach (MHomeLayoutDto masterDto in this.mDtoList)
        {
            if (layoutId == masterDto.HomeLayoutId)
            {
                return masterDto;
            }
        }
        return null;
    }
    
    

    /// <summary>
    /// Dtoの取得可能リストを設定
    /// </summary>
    /// <param name="setDtoList">追加DtoList</param>
    public void SetDtoList(IList<MHomeLayoutDto> setDtoList)
    {
        // A null argument is ignored.
        if (setDtoList != null)
        {
            foreach (MHomeLayoutDto masterDto in setDtoList)
            {
                // Skips ids already in the list. Because each added DTO becomes visible to the
                // next check, a repeated id inside setDtoList is also added only once. Only
                // mDtoList grows; mDtoDic and the type groups do not change.
                if (this.GetDtoListLayout(masterDto.HomeLayoutId) == null)
                {
                    this.mDtoList.Add(masterDto);
                }
            }
        }
    }


    /// <summary>
    /// Dtoを取得
    /// </summary>
    /// <param name="layoutType">type</param>
    /// <returns>MHomeLayoutDto</returns>
    public MHomeLayoutDto GetDtoListLayoutType(int layoutType)
    {
        // Returns only the first row with the given type. GetDtoLayoutType returns all of them.
        foreach (MHomeLayoutDto masterDto in this.mDtoList)
        {
            if (layoutType == masterDto.HomeLayoutType)
            {
                return masterDto;
            }
        }
        return null;
    }

	/// <summary>
	/// ご案内枠のリストを取得
	/// </summary>
	/// <returns>MHomeLayoutDto</returns>
	public IList<MHomeLayoutDto> GetDtoListCommonCategoryList()
	{
		// Always returns a new list, empty when no entry has category 1. It also includes entries
		// added through SetDtoList.
		IList<MHomeLayoutDto> setDtoList = new List<MHomeLayoutDto>();

		foreach (MHomeLayoutDto masterDto in this.mDtoList)
		{
			if (HOME_LAYOUT_COMMON_TYPE == masterDto.Category)
			{
				setDtoList.Add(masterDto);
			}
		}
		return setDtoList;
	}

	/// <summary>
	/// Dtoリストを取得
	/// </summary>
	/// <returns>MHomeLayoutDto</returns>
	public IList<MHomeLayoutDto> GetDtoList()
	{
		// Returns the live internal list, so a caller that changes it changes what every later
		// lookup sees.
		return this.mDtoList;
	}

	/// <summary>
	/// レイアウトタイプリスト
	/// </summary>
	/// <param name="layoutType">typeカラム</param>
	/// <returns>MHomeLayoutDto</returns>
	public IList<MHomeLayoutDto> GetDtoLayoutType(int layoutType)
	{
		// Returns the stored group itself, or null rather than an empty list for an unknown type.
		if (true == this.mDtoTypeDic.ContainsKey(layoutType)) {
			return this.mDtoTypeDic[layoutType];
		}
		return null;
	}
    #endregion
}
