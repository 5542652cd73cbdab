/*
 * Groups feature list rows into lists of MFeatureListDto, keyed by the integer form of each
 * top-level key. GetGroupIdDtoList reads one group by that key. SetDtoDic adds only groups whose
 * keys are not yet present.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class MFeatureListDao
{
    private IDictionary<int, IList<MFeatureListDto>> featureDic;

    public MFeatureListDao(Dictionary<string, object> dataList)
    {

        // ホームレイアウトIDを紐づけるため
        this.featureDic = new Dictionary<int, IList<MFeatureListDto>>();

        if (dataList == null || dataList.Count == 0)
        {
            return;
        }
        foreach (KeyValuePair<string, object> pair in dataList)
        {
            // Each value must be an IList of row dictionaries. Another type becomes null through
            // as, and Count then throws NullReferenceException. A non-numeric key makes int.Parse
            // throw FormatException.
            IList featureDataList = pair.Value as IList;

            List<MFeatureListDto> dtoList = new List<MFeatureListDto>(featureDataList.Count);
            foreach (IDictionary<string, object> featureData in featureDataList)
            {
                dtoList.Add(new MFeatureListDto(featureData));
            }

            featureDic.Add(int.Parse(pair.Key), dtoList);
        }
    }

    // データ取得
    public IDictionary<int, IList<MFeatureListDto>> GetDtoList()
    {

        return featureDic;
    }

    // データ取得（グループIDを指定する）
    public IList<MFeatureListDto> GetGroupIdDtoList(int groupId)
    {

        IList<MFeatureListDto> retDtoList = new List<MFeatureListDto>();
        if (featureDic.ContainsKey(groupId))
        {
            // Returns the stored list itself, or a new empty list for an unknown ID.
            retDtoList = featureDic[groupId];
        }
        return retDtoList;
    }

    // データセット
    public void SetDtoDic(IDictionary<int, IList<MFeatureListDto>> setDtoDic)
    {

        if (setDtoDic != null)
        {
            foreach (KeyValuePair<int, IList<MFeatureListDto>> dicPair in setDtoDic)
            {

                // Existing keys win: an incoming list for a group already loaded is ignored, not
                // merged.
                if (!featureDic.ContainsKey(dicPair.Key))
                {

                    featureDic.Add(dicPair.Key, setDtoDic[dicPair.Key]);
                }
            }
        }
    }
}
