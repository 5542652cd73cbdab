/*
 * Wraps a single vote title name taken from the "title_name" key, which must be present or
 * construction throws.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// マスターデータ(m_vote_title_id)
/// </summary>
public class MVoteTitleDto
{
    string titleName = null;

    public string TitleName
    {
        get { return titleName; }
    }

    public MVoteTitleDto(IDictionary<string, object> data)
    {
        this.titleName = (string)data["title_name"];
    }
}
