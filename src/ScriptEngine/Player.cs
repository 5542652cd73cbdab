namespace ScriptEngine
{
    /// <summary>
    /// 再生の状態。
    /// </summary>
    public class Player
    {
        public enum StatusType
        {
            Playing,
            PlayEnd,
        }

        /// <summary>
        /// 台本の最後の行まで渡し終えるとPlayEnd。
        /// </summary>
        public StatusType Status { get; set; }

        /// <summary>
        /// 今のシート番号。選択肢の表示中はその選択肢のシート。
        /// </summary>
        public int CurrentSheetNumber { get; set; }
    }
}
