/*
 * Button for one chat choice: it remembers its index and label, and on tap it records session
 * flags and reports the index to ChatSelectController.
 */
using UnityEngine;

public class ChatSelectItem : MonoBehaviour
{
    [SerializeField]
    private UILabel _label;
    private int _index;

    /// <summary>
    /// セット
    /// </summary>
    /// <param name="str">セリフ</param>
    /// <param name="index">インデックス</param>
    public void Set(string str, int index)
    {
        // The index is the choice's position among the selector's choices, as assigned by
        // ChatSelectController.
        _index = index;
        _label.text = str;
    }

    /// <summary>
    /// 選択肢ボタン
    /// </summary>
    public void Button_Selected()
    {
        // Records that a choice was made and clears the restart flag before the selection moves
        // the story on.
        SessionData.Set<bool>(SessionDataKey.CHAT_STORY_RESTART_FLAG, false);
        SessionData.Set<bool>(SessionDataKey.CHAT_STORY_SELECTED_FLAG, true);
        ChatSelectController.Singleton().SelectChoice(_index);
    }
}
