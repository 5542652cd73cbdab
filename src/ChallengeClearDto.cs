/*
 * Holds one cleared challenge copied from a parsed JSON object: its id, name, details, and the
 * point and Heart amounts it grants.
 */
using System.Collections.Generic;
public class ChallengeClearDto {

    /// <summary>チャレンジID</summary>
    private int challengeId;
    /// <summary>チャレンジ名</summary>
    private string name;
    /// <summary>詳細</summary>
    private string details;
    /// <summary>獲得ポイント</summary>
    private int addPoint;
    /// <summary>獲得Heart</summary>
    private int addHeart;

    /// <summary>チャレンジID</summary>
    public int ChallengeId {
        get { return challengeId; }
    }
    /// <summary>チャレンジ名</summary>
    public string Name {
        get { return name; }
    }
    /// <summary>詳細</summary>
    public string Details {
        get { return details; }
    }
    /// <summary>獲得ポイント</summary>
    public int AddPoint {
        get { return addPoint; }
    }
    /// <summary>獲得Heart</summary>
    public int AddHeart {
        get { return addHeart; }
    }

    /// <summary>
    /// データ取得
    /// </summary>
    public ChallengeClearDto(IDictionary<string, object> data) {
        // data must not be null and every key must be present; unlike CampaignTitleListDto there
        // is no default path. The amounts go through Convert.ToInt32, so both numeric and
        // numeric-string JSON values work.
        challengeId = System.Convert.ToInt32(data["m_challenge_id"]);
        name = (string)data["name"];
        details = (string)data["details"];
        addPoint = System.Convert.ToInt32(data["add_point"]);
        addHeart = System.Convert.ToInt32(data["add_heart"]);
    }
}
