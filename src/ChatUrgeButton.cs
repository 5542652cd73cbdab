/*
 * Button handlers at the end of a chat story: one opens the finish dialog through
 * ScriptEngineChatController, and one asks ChatController to read the next chapter.
 */
using UnityEngine;

public class ChatUrgeButton : MonoBehaviour
{
    /// <summary>
    /// 完結ボタン
    /// </summary>
    public void Button_Finish()
    {
        ScriptEngineChatController.Singleton().FinishDialogShow();
    }

    /// <summary>
    /// 続きを読むボタン
    /// </summary>
    public void Button_NextChapter()
    {
        ChatController.Singleton().ReadNextChapter();
    }
}
