/*
 * Extends the engine's Config with this app's values from a story API response dictionary. Parse
 * lets the base class read its own keys first, then copies the app keys into properties. Before
 * the base reads anything, only Score has a set default (int.MinValue, meaning no score), and
 * every other number is 0. IsGoingToFinish reads the end of the story from NextScriptId alone.
 * GstoryId turns the base class's GstoryTypeId into a number.
 */
using System.Collections.Generic;
using ScriptEngine;

/// <summary>
/// このアプリ用の再生設定。ストーリーAPIの応答の次話・スコア・ポップアップの値を持つ。
/// </summary>
public class PersonalConfig : ScriptEngine.Config
{
    public int MScenarioId { get; set; }

    /// <summary>
    /// 次に読むスクリプト。応答ごとに読み直し、無ければnull。
    /// </summary>
    public string NextScriptId { get; set; }
    public string NextGstoryTypeId { get; set; }
    public string NextScenarioId { get; set; }

    public int IsPopupDialogType { get; set; }

    public int ClearDialogNumber { get; set; }
    public int SecretDialogNumber { get; set; }
    public int Score { get; set; }
    public int BranchScore { get; set; }
    public int RatingPopup { get; set; }
    public int NextPopup { get; set; }
    public int GstoryPopup { get; set; }
    public int NextChapterId { get; set; }
    public int ChapterId { get; set; }
    public int RecommendCount { get; set; }

    public Config.Tribool IsNextFreePlay { get; set; }
    public Config.Tribool IsFreePlayEnd { get; set; }

    public PersonalConfig()
    {
        // int.MinValue means no score, and NLoveDialog.Show shows nothing for it.
        Score = int.MinValue;
    }

    /// <summary>
    /// gstoryのID(GstoryTypeIdの数値)。
    /// </summary>
    public int GstoryId
    {
        get
        {
            int id;
            // A failed parse leaves id at 0, so a null or non-numeric GstoryTypeId such as "abc"
            // gives 0.
            int.TryParse(GstoryTypeId, out id);
            return id;
        }
    }

    public override void Parse(Dictionary<string, object> d)
    {
        // The base parse runs even when d is null. Only the app's own keys are skipped in that
        // case.
        base.Parse(d);
        if (d == null)
        {
            return;
        }
        NextScriptId = Unit.StringParse(d, "next_script_id");
        NextGstoryTypeId = Unit.StringParse(d, "next_gstory_id");
        NextScenarioId = Unit.StringParse(d, "next_scenario_id");
        // Every key from here down changes its property only when the key is present, so a
        // response without it keeps the value from an earlier Parse.
        if (d.ContainsKey("m_scenario_id"))
        {
            MScenarioId = Unit.IntParse(d, "m_scenario_id");
        }
        if (d.ContainsKey("score"))
        {
            // A key that is present but null puts Score back to int.MinValue, so the love dialog
            // stays hidden.
            Score = d["score"] == null ? int.MinValue : Unit.IntParse(d, "score");
        }
        if (d.ContainsKey("branch_score"))
        {
            BranchScore = Unit.IntParse(d, "branch_score");
        }
        if (d.ContainsKey("clear_dialog_number"))
        {
            ClearDialogNumber = Unit.IntParse(d, "clear_dialog_number");
        }
        if (d.ContainsKey("secret_dialog_number"))
        {
            SecretDialogNumber = Unit.IntParse(d, "secret_dialog_number");
        }
        if (d.ContainsKey("rating_popup_flag"))
        {
            RatingPopup = Unit.IntParse(d, "rating_popup_flag");
        }
        if (d.ContainsKey("next_popup_flag"))
        {
            NextPopup = Unit.IntParse(d, "next_popup_flag");
        }
        if (d.ContainsKey("gstory_popup_flag"))
        {
            GstoryPopup = Unit.IntParse(d, "gstory_popup_flag");
        }
        if (d.ContainsKey("recommend_count"))
        {
            RecommendCount = Unit.IntParse(d, "recommend_count");
        }
        if (d.ContainsKey("next_chapter_id"))
        {
            NextChapterId = Unit.IntParse(d, "next_chapter_id");
        }
        if (d.ContainsKey("chapter_id"))
        {
            ChapterId = Unit.IntParse(d, "chapter_id");
        }
        if (d.ContainsKey("next_free_play_flag"))
        {
            // Only 1 gives TRUE. Any other number, such as 0 or 2, gives FALSE.
            IsNextFreePlay = Unit.IntParse(d, "next_free_play_flag") == 1 ? Config.Tribool.TRUE : Config.Tribool.FALSE;
        }
        if (d.ContainsKey("free_play_end_flag"))
        {
            IsFreePlayEnd = Unit.IntParse(d, "free_play_end_flag") == 1 ? Config.Tribool.TRUE : Config.Tribool.FALSE;
        }
    }

    /// <summary>
    /// 次のスクリプトが無ければ、このストーリーはここで終わる。
    /// </summary>
    public bool IsGoingToFinish()
    {
        // Both null and "" count as no next script.
        return string.IsNullOrEmpty(NextScriptId);
    }

    /// <summary>
    /// 何かしらの作品を購入済みのユーザか。
    /// </summary>
    public static bool checkPaymentUser()
    {
        return UserDao.isPurchase();
    }

    public override string ToString()
    {
        // Appends this class's IDs to the base text. The scores and flags are left out.
        return base.ToString() + " m_scenario=" + MScenarioId + " next_script=" + NextScriptId + " next_gstory=" + NextGstoryTypeId + " next_scenario=" + NextScenarioId;
    }
}
