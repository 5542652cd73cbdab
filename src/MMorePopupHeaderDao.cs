/*
 * Wraps the popup header master rows, lets callers look one up by its mpid and merges extra DTOs
 * into the list. The constructor converts each row into an MMorePopupHeaderDto. GetDtoListLayout
 * is a linear first-match search. SetDtoList uses that search to skip ids already present.
 * GetDtoList exposes the same list these methods work on.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ポップアップヘッダーDAO
/// </summary>
public class MMorePopupHeaderDao
{
    #region ------フィールド変数------

    //Dtoリスト
    private IList<MMorePopupHeaderDto> mDtoList = new List<MMorePopupHeaderDto>();

    #endregion

    #region ------publicメソッド------

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="dataList">マスターデータリスト</param>
    public MMorePopupHeaderDao(IList dataList)
    {
        // A null or empty dataList leaves the initializer's empty list in place.
        if (dataList != null && dataList.Count >= 1)
        {
            this.mDtoList = new List<MMorePopupHeaderDto>(dataList.Count);
            foreach (IDictionary<string, object> data in dataList)
            {
                this.mDtoList.Add(new MMorePopupHeaderDto(data));
            }
        }
    }

    /// <summary>
    /// Dtoを取得
    /// </summary>
    /// <param name="popupId">popupId</param>
    /// <returns>MMorePopupHeaderDto</returns>
    public MMorePopupHeaderDto GetDtoListLayout(int popupId)
    {
        // Returns the first DTO whose PopupId matches, or null when none does.
        foreach (MMorePopupHeaderDto masterDto in this.mDtoList)
        {
            if (popupId == masterDto.PopupId)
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
    public void SetDtoList(IList<MMorePopupHeaderDto> setDtoList)
    {
        // A null argument is ignored. Each DTO is added only if its PopupId is not in the list
        // yet. This includes DTOs added earlier in the same loop, so repeats within setDtoList are
        // added once.
        if (setDtoList != null)
        {
            foreach (MMorePopupHeaderDto masterDto in setDtoList)
            {
                if (this.GetDtoListLayout(masterDto.PopupId) == null)
                {
                    this.mDtoList.Add(masterDto);
                }
            }
        }
    }

    /// <summary>
    /// Dtoリストを取得
    /// </summary>
    /// <returns>MMorePopupHeaderDto</returns>
    public IList<MMorePopupHeaderDto> GetDtoList()
    {
        return this.mDtoList;
    }

    #endregion
}
