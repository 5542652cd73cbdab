/*
 * Holds one cleared challenge from the clear challenge list API, copied once from a parsed JSON
 * object into read-only properties: id, name, details, rewards, status and clear date.
 */
using System;
using System.Collections.Generic;

public class ClearChallengeListDto
{
    /// <summary>チャレンジID</summary>
    public int MChallengeId { get; private set; }
    /// <summary>名前</summary>
    public string ChallengeName { get; private set; }
    /// <summary>詳細</summary>
    public string ChallengeDetails { get; private set; }
    /// <summary>ポイント</summary>
    public int AddPoint { get; private set; }
    /// <summary>Heart</summary>
    public int AddHeart { get; private set; }
    /// <summary>ステータス</summary>
    public int ChallengeStatus { get; private set; }
    /// <summary>クリア日時</summary>
    public string ClearDate { get; private set; }

    public ClearChallengeListDto(IDictionary<string, object> data)
    {

        // Every key must exist or the indexer throws. Numeric fields go through Convert.ToInt32,
        // and text fields are cast to string.
        MChallengeId = System.Convert.ToInt32(data["m_challenge_id"]);
        ChallengeName = (string)data["challenge_name"];
        ChallengeDetails = (string)data["challenge_details"];
        AddPoint = System.Convert.ToInt32(data["add_point"]);
        AddHeart = System.Convert.ToInt32(data["add_heart"]);
        ChallengeStatus = System.Convert.ToInt32(data["challenge_status"]);
        ClearDate = (string)data["clear_date"];        
    }

    
}
