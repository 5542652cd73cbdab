using UnityEngine;

/// <summary>
/// Shows a profile icon's picture, name and caption.
/// </summary>
public class IconItemDetailPopup : MonoBehaviour
{
    [SerializeField]
    private UITexture iconTexture;

    [SerializeField]
    private UILabel nameLabel;

    [SerializeField]
    private UILabel captionLabel;

    /// <summary>
    /// アイコン詳細の表示
    /// </summary>
    /// <param name="name">アイコン名</param>
    /// <param name="caption">説明</param>
    /// <param name="imageUrl">画像URL</param>
    public void ShowDetailPopup(string name, string caption, string imageUrl)
    {
        nameLabel.text = name;
        captionLabel.text = caption;
        StartCoroutine(CommonWebRequest.Texture(imageUrl, (Texture2D texture) =>
        {
            iconTexture.mainTexture = texture;
        }));
    }

    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }
}
