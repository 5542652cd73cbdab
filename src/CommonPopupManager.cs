/*
 * Static front end that routes popups through one PopupPanel kept in a static field. Each public
 * show or close call first runs CreatePopupPanel, so the panel is built on first use. The message
 * variants load a prefab from Resources, show it through the panel, and pass text and options to
 * its MessagePopup component. DestryPopupPanel destroys the panel's GameObject and clears the
 * field, so the next call builds a fresh panel.
 */
using UnityEngine;

/// <summary>
/// ポップアップ管理用クラス
/// </summary>
public class CommonPopupManager
{
    /// <summary>
    /// Shared by every call; it is null before the first show or close call, and again after
    /// DestryPopupPanel.
    /// </summary>
    private static PopupPanel mPopupPanel;

    /// <summary>
    /// ポップアップ表示
    /// </summary>
    /// <param name="panel">表示するポップアップオブジェクトファイル（Resources配下）</param>
    /// <param name="closeAction">ポップアップ完了時コールバック</param>
    /// <returns></returns>
    public static GameObject ShowPopup(GameObject panel, System.Action closeAction = null)
    {
        CreatePopupPanel();
        return mPopupPanel.Show(panel, closeAction);
    }

    /// <summary>
    /// メッセージポップアップ
    /// </summary>
    /// <param name="message">表示メッセージ</param>
    /// <param name="close">ポップアップ完了時コールバック</param>
    /// <param name="fontsize">文字サイズ</param>
    /// <param name="format">表示形式</param>
    public static void ShowPopupMessage(string message, System.Action close = null, int fontsize = 20, MessagePopup.Format format = null)
    {
        CreatePopupPanel();
        GameObject go = Resources.Load<GameObject>("Prefabs/Popup/MessagePopup");
        // The two false arguments fill the positions that ShowSmallPopupMessage fills with
        // closeButton and balloonFlag, so this popup uses neither option.
        mPopupPanel.Show(go, close).GetComponent<MessagePopup>().SetData(message, fontsize, format, false, false);
    }

    /// <summary>
    /// 小さいメッセージポップアップ
    /// </summary>
    /// <param name="message">表示メッセージ</param>
    /// <param name="close">ポップアップ完了時コールバック</param>
    /// <param name="fontsize">文字サイズ</param>
    /// <param name="format">表示形式</param>
    /// <param name="closeButton">ポップアップ外領域をタップ時の挙動</param>
    /// <param name="balloonFlag">吹き出し表示フラグ（デフォルト：false）</param>
    /// <param name="color">テキスト色(デフォルト：0e1438)</param>
    public static GameObject ShowSmallPopupMessage(string message, System.Action close = null, int fontsize = 20, MessagePopup.Format format = null, bool closeButton = false, bool balloonFlag = false, string color = "[0e1438]")
    {
        CreatePopupPanel();
        GameObject go = Resources.Load<GameObject>("Prefabs/Popup/MessageSmallPopup");
        GameObject setGameObject = mPopupPanel.Show(go, close);
        // The colour string is prefixed to the text. With the default colour, a message "Hi" is
        // passed on as "[0e1438]Hi".
        setGameObject.GetComponent<MessagePopup>().SetData(color + message, fontsize, format, closeButton, balloonFlag);
        return setGameObject;
    }

    /// <summary>
    /// ポップアップクローズ処理
    /// </summary>
    public static void ClosePopup()
    {
        CreatePopupPanel();
        mPopupPanel.Close();
    }

    /// <summary>
    /// ポップアップパネル生成処理
    /// </summary>
    private static void CreatePopupPanel()
    {
        if (mPopupPanel != null)
        {
            return;
        }
        // Runs only while the field is null, so repeated calls share one panel on a new, unnamed
        // GameObject.
        mPopupPanel = new GameObject().AddComponent<PopupPanel>();
    }

    /// <summary>
    /// ポップアップパネル破棄処理
    /// </summary>
    public static void DestryPopupPanel()
    {
        if (mPopupPanel == null)
        {
            return;
        }
        // Destroying the GameObject also removes its PopupPanel component. The field is then
        // cleared, because it would otherwise still reference the destroyed object and
        // CreatePopupPanel would not rebuild it.
        MonoBehaviour.Destroy(mPopupPanel.gameObject);
        mPopupPanel = null;
    }
}
