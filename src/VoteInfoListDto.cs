/*
 * Describes one character entry for a vote: id, name, release date, image file, and the title and
 * group ids it belongs to, all read once from a deserialized dictionary. Both id lists are built
 * without duplicates. The image URL is assembled on each read from MasterDao helpers and the vote
 * id currently held in VoteOfficeDao.VoteEventDto.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class VoteInfoListDto
{
    int voteCharaId = 0;
    List<int> voteTitleIdList = null;
    string charaName = null;
    string releaseDate = null;
    string imgFileName = null;
    List<int> voteGroupIdList = null;

    public int VoteCharaId
    {
        get { return voteCharaId; }
    }

    public List<int> VoteTitleIdList
    {
        get { return voteTitleIdList; }
    }

    public List<int> VoteGroupIdList
    {
        get { return voteGroupIdList; }
    }

    public string CharaName
    {
        get { return charaName; }
    }

    public string ReleaseDate
    {
        get { return releaseDate; }
    }

    public string ImgFileName
    {
        get 
        {
            // The URL is recomputed on every get from the domain, a per-vote folder path and the
            // stored file name passed through SetCacheType. It therefore follows whichever vote
            // event VoteOfficeDao holds at the moment of the read, not the one current when this
            // object was built.
            return MasterDao.SRC_DOMAIN +
            MasterDao.GetVoteSrcFilePath(MasterDao.KEY.m_vote_chara, MasterDao.SUB_KEY.image_file_name, VoteOfficeDao.VoteEventDto.MVoteId) +
            MasterDao.SetCacheType(MasterDao.KEY.m_vote_chara, MasterDao.SUB_KEY.image_file_name, imgFileName);
        }
    }

    public VoteInfoListDto(IDictionary<string, object> data)
    {
        //----------------------------------------------
        // id
        //----------------------------------------------
        this.voteCharaId = Convert.ToInt32(data["chara_id"]);

        //----------------------------------------------
        // title_id
        //----------------------------------------------
        IList voteTitleIdList = data["m_vote_title_id_list"] as IList;
        // A null or non-list value yields an empty list rather than null, so VoteTitleIdList can
        // be iterated without a null check. The key itself must still exist.
        this.voteTitleIdList = new List<int>(voteTitleIdList != null ? voteTitleIdList.Count : 0);
        if (voteTitleIdList != null)
        {
            foreach (object elm in voteTitleIdList)
            {
                int titleId = Convert.ToInt32(elm);
                // Duplicates are dropped while first-seen order is kept, so [3, 5, 3] becomes [3,
                // 5]. Contains is a linear scan, which makes this step quadratic in the list
                // length.
                if (!this.voteTitleIdList.Contains(titleId))
                {
                    this.voteTitleIdList.Add(titleId);
                }
            }
        }

        //----------------------------------------------
        // name
        //----------------------------------------------
        this.charaName = (string)data["chara_name"];

        //----------------------------------------------
        // datetime
        //----------------------------------------------
        this.releaseDate = (string)data["release_date"];

        //----------------------------------------------
        // image
        //----------------------------------------------
        this.imgFileName = (string)data["image_file_name"];

        //----------------------------------------------
        // group_id
        //----------------------------------------------
        IList voteGroupIdList = data["m_vote_group_id_list"] as IList;
        // This follows the same rule as the title ids: a null or non-list value gives an empty
        // list, and a repeated group id keeps only its first occurrence.
        this.voteGroupIdList = new List<int>(voteGroupIdList != null ? voteGroupIdList.Count : 0);
        if (voteGroupIdList != null)
        {
            foreach (object elm in voteGroupIdList)
            {
                int groupId = Convert.ToInt32(elm);
                if (!this.voteGroupIdList.Contains(groupId))
                {
                    this.voteGroupIdList.Add(groupId);
                }
            }
        }
    }
}
