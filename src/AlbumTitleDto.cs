/*
 * Keeps the title ID list in a static field, so every instance and both static accessors share the
 * list from the latest constructor call that had non-null data. GetReverseTitleIdList returns a
 * reversed copy and leaves the shared list in its original order.
 */
using System.Collections.Generic;

public class AlbumTitleDto
{
    /// <summary>作品IDリスト</summary>
    private static List<int> titleIdList;

    //--------------------------------
    // 【プロパティ】
    //--------------------------------
    public static List<int> TitleIdList
    {
        get { return titleIdList; }
    }

    //--------------------------------
    // 【メソッド】
    //--------------------------------
    public static List<int> GetReverseTitleIdList()
    {
        var copy = new List<int>(titleIdList);
        //降順用でほしいのでここでリバースをかます
        copy.Reverse();
        return copy;
    }

    public AlbumTitleDto(List<int> data)
    {
        if(data != null)
        {
            titleIdList = data;
        }
    }
}
