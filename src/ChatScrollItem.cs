using ScriptEngine;
using UnityEngine;

/// <summary>
/// Chat scroll entry that holds the script Line it was built from, exposed read-only through
/// m_data. It subscribes to ChatDialog's OnCenterChanged event while it exists.
/// </summary>
public class ChatScrollItem : MonoBehaviour
{
    /// <summary>
    /// データ
    /// </summary>
    private Line _data;
    public Line m_data { get { return _data; } }

    void Start()
    {
        // Subscribes in Start. OnDestroy removes the handler again.
        ChatDialog.Singleton().OnCenterChanged += new ChatDialog.CenterChangedHandler(ChatScrollItem_OnCenterChanged);
    }

    void OnDestroy()
    {
        // Removing works with a new delegate instance because delegates compare by target and
        // method.
        ChatDialog.Singleton().OnCenterChanged -= new ChatDialog.CenterChangedHandler(ChatScrollItem_OnCenterChanged);
    }

    void ChatScrollItem_OnCenterChanged(GameObject center_child)
    {

    }

    /// <summary>
    /// セット
    /// </summary>
    /// <param name="data">データ</param>
    public void Set(Line data)
    {
        // Stores the reference only. Nothing here reads or copies the Line.
        _data = data;
    }
}
