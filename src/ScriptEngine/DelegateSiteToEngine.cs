/*
 * Declares the calls an engine receives from its host, grouped as user input, script loading,
 * settings, history requests, full-text display, menu visibility, error handling, novel music and
 * audio changes; every member returns nothing, so any result the host needs comes back through a
 * callback argument such as the history handler.
 */
using NovelParse;

namespace ScriptEngine
{
    /// <summary>
    /// Handler type that receives one NovelBlockData per call and returns nothing.
    /// </summary>
    public delegate void ShowNovelLinesHandler(NovelBlockData data);

    public interface DelegateSite2Engine
    {
        // ユーザ操作
        void OnPressAnywhere();
        void OnFastForward();
        void OnAutoForward();
        void OnStopForward();
        void OnReceiveTextProgress(TextProgress speed);

        // ファイルロード
        void OnLoadScript(string scriptName, int sheetNumber, string label);

        // 設定
        void OnSetBgm(bool flag);
        void OnSetSe(bool flag);
        void OnSetVoice(bool flag);
        void OnSetVibration(bool flag);
        void OnReceiveFinishSetting(FinishSetting finish);
        void OnReceivePlaySetting(PlaySetting play);
        void OnReceiveJumpOrder(StoryJumpType jump);

        // ログ
        void OnRequestToShowHistory(ReadyToShowHistoryHandler callback);

        // 全文表示完了
        void OnShownFullText();

        // メニュー変化
        void OnShownMenu(bool shown);

        // エラー時の対応
        void OnReceiveErrorAction(ErrorActionType error);

        // ノベル用
        void OnSetNovelBgm(bool flag);

        // 音再生用
        void OnAudioChanged(ArticleSound[] sounds);
    }
}
