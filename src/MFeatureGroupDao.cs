/*
 * Turns a two-level dictionary into a tree: home layout ID, then group ID, then a list of
 * MFeatureGroupDto. Both levels of string keys are parsed into integers at construction.
 * GetHomeLayoutDtoList reads one layout's groups, and SetDtoDic merges in another such tree
 * without replacing layouts already loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class MFeatureGroupDao
{
    private IDictionary<int, IDictionary<int, IList<MFeatureGroupDto>>> featureDic;

    public MFeatureGroupDao(Dictionary<string, object> dataList)
    {

        // ホームレイアウトIDを紐づけるため
        this.featureDic = new Dictionary<int, IDictionary<int, IList<MFeatureGroupDto>>>();

        // A null or empty input leaves featureDic empty but non-null, so the getters still work.
        if (dataList != null && dataList.Count > 0)
        {

            foreach (KeyValuePair<string, object> homeLayoutPair in dataList)
            {

                // A value that is not a Dictionary<string, object> becomes null through as, and
                // the inner foreach then throws NullReferenceException. The same happens for group
                // values that are not an IList.
                Dictionary<string, object> featurelayoutDico = homeLayoutPair.Value as Dictionary<string, object>;
                IDictionary<int, IList<MFeatureGroupDto>> featureGroupDic = new Dictionary<int, IList<MFeatureGroupDto>>();

                foreach (KeyValuePair<string, object> featureGroupPair in featurelayoutDico)
                {
                    IList layoutGroupList = featureGroupPair.Value as IList;

                    IList<MFeatureGroupDto> dtolLayoutsGroupList = new List<MFeatureGroupDto>();
                    foreach (IDictionary<string, object> featureGroupValue in layoutGroupList)
                    {
                        dtolLayoutsGroupList.Add(new MFeatureGroupDto(featureGroupValue));
                    }

                    // Keys are parsed, so "01" and "1" both become 1 and the second Add throws
                    // ArgumentException. A non-numeric key throws FormatException.
                    featureGroupDic.Add(Convert.ToInt32(featureGroupPair.Key), dtolLayoutsGroupList);
                }

                featureDic.Add(int.Parse(homeLayoutPair.Key), featureGroupDic);

            }
        }
    }

    // データ取得
    public IDictionary<int, IDictionary<int, IList<MFeatureGroupDto>>> GetDtoList()
    {

        return featureDic;
    }

    // データ取得（ホームレイアウトIDを指定する）
    public IDictionary<int, IList<MFeatureGroupDto>> GetHomeLayoutDtoList(int homeLayoutid)
    {

        IDictionary<int, IList<MFeatureGroupDto>> retDtoList = new Dictionary<int, IList<MFeatureGroupDto>>();

        if (featureDic.ContainsKey(homeLayoutid))
        {

            // Returns the stored inner dictionary, so a caller's edits change the cache. An
            // unknown ID yields a fresh empty dictionary, not null.
            retDtoList = featureDic[homeLayoutid];
        }
        return retDtoList;
    }

    // 初期データセット
    public void SetDtoDic(IDictionary<int, IDictionary<int, IList<MFeatureGroupDto>>> setDtoDic)
    {

        if (setDtoDic != null)
        {
            foreach (KeyValuePair<int, IDictionary<int, IList<MFeatureGroupDto>>> dicPair in setDtoDic)
            {

                // Merging works per layout only: a layout already present keeps its groups, and
                // none of the incoming groups for it are added.
                if (!featureDic.ContainsKey(dicPair.Key))
                {
                    featureDic.Add(dicPair.Key, setDtoDic[dicPair.Key]);
                }
            }
        }
    }
}
