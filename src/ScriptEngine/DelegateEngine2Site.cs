using System;

namespace ScriptEngine
{
    /// <summary>
    /// Calls from the engine to the reading screen. Unset handlers are skipped.
    /// </summary>
    public class DelegateEngine2Site
    {
        // スクリプトのロード前後と終了
        public ConfigHandler OnBeforeLoadScript;
        public ConfigHandler OnAfterLoadScript;
        public ConfigHandler OnEndScript;
        public ConfigHandler OnGotoAnotherScene;
        public Action<FinishSetting> OnDispatchFinishSetting;

        // ユーザ操作
        public PressHandler OnPressAnywhere;

        // 演出
        public PlayMovieHandler OnPlayMovie;
        public ShowFullTextHandler OnShowFullText;
        public IsFullTextShownHandler IsFullTextShown;
        public SetTextOptionHandler OnSetTextOption;
        public ShowDialogHandler OnShowLoading;

        // 行の表示
        public ShowChatLinesHandler OnShowChatBlock;
        public ShowNovelLinesHandler OnShowNovelLines;
    }
}
