namespace ScriptEngine
{
    /// <summary>
    /// スクリプトの読み込み状態。エンジンは LoadedScriptId がnullに戻されると、Configの次のスクリプトを読む。
    /// </summary>
    public class StoryResource
    {
        public static StoryResource Instance { get; set; }

        /// <summary>
        /// 読み込んで再生中のスクリプトのID。
        /// </summary>
        public string LoadedScriptId { get; set; }
    }
}
