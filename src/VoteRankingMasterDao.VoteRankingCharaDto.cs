/*
 * Holds one character's master data for the ranking screen: ids, display name, raw image file name
 * and sort order. Each of these is optional in the input dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// キャラクター情報
/// </summary>
public class VoteRankingCharaDto
{
    private int voteCharaId = 0;
    private int voteId = 0;
    private string name = null;
    private string imgUrl = null;
    private int sortNumber = 0;

    public int VoteCharaId
    {
        get { return voteCharaId; }
    }
    public int VoteId
    {
        get { return voteId; }
    }
    public string Name
    {
        get { return name; }
    }

    public string ImgUrl
    {
        get
        {
            // The imgUrl field holds only the file name. The getter builds the full URL on each
            // read from MasterDao's domain, a folder path for this character's own voteId, and the
            // cache-adjusted file name.
            return
                MasterDao.SRC_DOMAIN +
                MasterDao.GetVoteSrcFilePath(MasterDao.KEY.m_vote_chara, MasterDao.SUB_KEY.image_file_name, this.voteId) +
                MasterDao.SetCacheType(MasterDao.KEY.m_vote_chara, MasterDao.SUB_KEY.image_file_name, imgUrl);
        }
    }
    public int SortNumber
    {
        get { return sortNumber; }
    }

    /// <summary>
    /// Missing keys keep the defaults, 0 for numbers and null for strings. A present string key
    /// must hold a string or null, or the cast throws InvalidCastException.
    /// </summary>
    public VoteRankingCharaDto(IDictionary<string, object> data)
    {
        this.voteCharaId = data.ContainsKey("m_vote_chara_id") ? Convert.ToInt32(data["m_vote_chara_id"]) : this.voteCharaId;
        this.voteId = data.ContainsKey("m_vote_id") ? Convert.ToInt32(data["m_vote_id"]) : this.voteId;
        this.name = data.ContainsKey("chara_name") ? (string)data["chara_name"] : this.name;
        this.imgUrl = data.ContainsKey("image_file_name") ? (string)data["image_file_name"] : this.imgUrl;
        this.sortNumber = data.ContainsKey("sort_number") ? Convert.ToInt32(data["sort_number"]) : this.sortNumber;

    }
}
