/*
 * Holds one challenge from the challenge list API: its id, texts, rewards, start and limit times
 * and clear counts. It can also carry a TransitionInfoDto describing where the challenge leads.
 * Both types copy their values once from a parsed JSON object in the constructor and expose them
 * read-only.
 */
using System.Collections.Generic;
public class ChallengeListDto {

    /// <summary>遷移先情報</summary>
    public TransitionInfoDto transitionInfo { get; private set; }
    /// <summary>チャレンジID</summary>
    public int ChallengeId { get; private set; }
    /// <summary>名前</summary>
    public string ChallengeName { get; private set; }
    /// <summary>詳細</summary>
    public string ChallengeDetails { get; private set; }
    /// <summary>ポイント</summary>
    public int AddPoint { get; private set; }
    /// <summary>Heart</summary>
    public int AddHeart { get; private set; }
    /// <summary>開始時間</summary>
    public string StartDate { get; private set; }
    /// <summary>制限時間</summary>
    public string LimitTime { get; private set; }
    /// <summary>クリア可能数</summary>
    public int MaxClearCount { get; private set; }
    /// <summary>クリアしている数</summary>
    public int NowClearCount { get; private set; }
    public ChallengeListDto(IDictionary<string, object> data) {

        // Each key read here must exist in data or the indexer throws KeyNotFoundException.
        // Integer values pass through Convert.ToInt32, and string values are cast directly.
        ChallengeId = System.Convert.ToInt32(data["m_challenge_id"]);
        ChallengeName = (string)data["challenge_name"];
        ChallengeDetails = (string)data["challenge_details"];
        AddPoint = System.Convert.ToInt32(data["add_point"]);
        AddHeart = System.Convert.ToInt32(data["add_heart"]);
        StartDate = (string)data["start_date"];
        LimitTime = (string)data["limit_time"];
        MaxClearCount = System.Convert.ToInt32(data["max_clear_count"]);
        NowClearCount = System.Convert.ToInt32(data["now_clear_count"]);

        // The transition_info key must be present, but its value may be null or not a Dictionary.
        // In that case the as cast yields null, transitionInfo stays null, and callers must check
        // it.
        var transitionData = data["transition_info"] as Dictionary<string, object>;
        if (transitionData != null) {
            transitionInfo = new TransitionInfoDto(transitionData);
        }
    }    
}

/// <summary>
/// 遷移先情報
/// </summary>
public class TransitionInfoDto {

    /// <summary>遷移先タイプ</summary>
    private int transitionType;
    /// <summary>Gストーリーid</summary>
    private int gstoryId;
    /// <summary>タイトルid</summary>
    private int titleId;
    /// <summary>キャラクターid</summary>
    private int charaId;
    /// <summary>説明文</summary>
    private string explainText;

    /// <summary>遷移先タイプ</summary>
    public int TransitionType { get { return transitionType; } }
    /// <summary>Gストーリーid</summary>
    public int GstoryId { get { return gstoryId; } }
    /// <summary>タイトルid</summary>
    public int TitleId { get { return titleId; } }
    /// <summary>キャラクターid</summary>
    public int CharaId { get { return charaId; } }
    /// <summary>説明文</summary>
    public string ExplainText { get { return explainText; } }

    /// <summary>
    /// データ取得
    /// </summary>
    public TransitionInfoDto(IDictionary<string, object> data) {
        // All five keys are required; there is no null or missing-key handling here.
        transitionType = System.Convert.ToInt32(data["transition_type"]);
        gstoryId = System.Convert.ToInt32(data["m_gstory_id"]);
        titleId = System.Convert.ToInt32(data["m_title_id"]);
        charaId = System.Convert.ToInt32(data["m_chara_id"]);
        explainText = (string)data["explain_text"];

    }
}
