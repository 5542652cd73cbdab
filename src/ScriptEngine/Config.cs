/*
 * Holds the ids and folders one playback needs. Parse only overwrites fields whose keys are
 * present, so several dictionaries can be applied one after another. Merge replays another
 * Config's last dictionary through this Parse. StoryHandler reads GotoScenarioId and TempDir from
 * it to find the script file, and OnLoadScript changes GotoScenarioId to pick the next script.
 */
using System.Collections.Generic;

namespace ScriptEngine
{
    /// <summary>
    /// 再生の設定値。エンジンの"Story"メモリとストーリーAPIの応答をParseで読む。
    /// </summary>
    public class Config
    {
        public enum Tribool
        {
            NONE,
            TRUE,
            FALSE,
        }

        public enum DisplayFitCode
        {
            WIDTH,
            HEIGHT,
        }

        /// <summary>
        /// The shared Config. StoryHandler.Run reads and parses into it, so it must be set before
        /// the engine starts.
        /// </summary>
        public static Config Instance { get; set; }

        /// <summary>
        /// 最後にParseした辞書。Mergeで相手の値として使う。
        /// </summary>
        protected Dictionary<string, object> _LastParsed = new Dictionary<string, object>();

        public string DLAP_UID_PARAM { get { return "dlap_uid"; } }
        public string GSTORY_TYPE_PARAM { get { return "gstory_id"; } }

        public string DlapUid { get; set; }

        /// <summary>
        /// ゲノム(gstory)のID。
        /// </summary>
        public string GstoryTypeId { get; set; }

        /// <summary>
        /// 読み込むスクリプトのID(scenario_id = script id)。
        /// </summary>
        public string GotoScenarioId { get; set; }

        /// <summary>
        /// スクリプトの置き場所(temp_dir)。
        /// </summary>
        public string TempDir { get; set; }

        /// <summary>
        /// 音源と素材の置き場所(temp_audio_dir)。
        /// </summary>
        public string TempAudioDir { get; set; }

        /// <summary>
        /// あるキーだけを読む。無いキーの値はそのまま。
        /// </summary>
        public virtual void Parse(Dictionary<string, object> d)
        {
            if (d == null)
            {
                return;
            }
            // The dictionary itself is kept, not a copy, so later changes to it show up when
            // another Config merges from this one.
            _LastParsed = d;
            // Example: {"scenario_id": "12"} sets only GotoScenarioId and leaves DlapUid,
            // GstoryTypeId and both folders unchanged.
            if (d.ContainsKey(DLAP_UID_PARAM))
            {
                DlapUid = Unit.StringParse(d, DLAP_UID_PARAM);
            }
            if (d.ContainsKey(GSTORY_TYPE_PARAM))
            {
                GstoryTypeId = Unit.StringParse(d, GSTORY_TYPE_PARAM);
            }
            if (d.ContainsKey("scenario_id"))
            {
                GotoScenarioId = Unit.StringParse(d, "scenario_id");
            }
            if (d.ContainsKey("temp_dir"))
            {
                TempDir = Unit.StringParse(d, "temp_dir");
            }
            if (d.ContainsKey("temp_audio_dir"))
            {
                TempAudioDir = Unit.StringParse(d, "temp_audio_dir");
            }
        }

        /// <summary>
        /// 相手が最後に読んだ値を取り込む。自分自身なら何もしない。
        /// </summary>
        public virtual void Merge(Config config)
        {
            if (config == null || config == this)
            {
                return;
            }
            // A Config that has never parsed still holds its empty starting dictionary, so merging
            // from it changes nothing.
            Parse(config._LastParsed);
        }

        public override string ToString()
        {
            return "gstory=" + GstoryTypeId + " script=" + GotoScenarioId + " uid=" + DlapUid;
        }
    }
}
