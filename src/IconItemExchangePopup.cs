using UnityEngine;

/// <summary>
/// Confirms getting a profile icon for points: shows the icon, its price and the points before and
/// after. The exchange itself runs in ExchangePopup; afterwards the icon list is loaded again.
/// </summary>
public class IconItemExchangePopup : MonoBehaviour
{
    [SerializeField]
    private UITexture iconTexture;

    [SerializeField]
    private UILabel nameLabel;

    [SerializeField]
    private UILabel pointLabel;

    [SerializeField]
    private UILabel beforePointLabel;

    [SerializeField]
    private UILabel afterPointLabel;

    [SerializeField]
    private GameObject exchangeButton;

    /// <summary>
    /// 交換するアイコンの交換アイテムID
    /// </summary>
    private int exchangeItemId;

    /// <summary>
    /// アイコン交換確認の表示
    /// </summary>
    /// <param name="name">アイコン名</param>
    /// <param name="point">必要ポイント</param>
    /// <param name="itemId">交換アイテムID</param>
    /// <param name="imageUrl">画像URL</param>
    public void ShowProfileIconExchangePopup(string name, int point, int itemId, string imageUrl)
    {
        exchangeItemId = itemId;
        nameLabel.text = name;
        pointLabel.text = string.Format(Message.ExchangePointText, point);
        beforePointLabel.text = string.Format(Message.ExchangePointText, UserDao.TotalPoint);
        afterPointLabel.text = string.Format(Message.ExchangePointText, UserDao.TotalPoint - point);
        exchangeButton.transform.Find("Label").GetComponent<UILabel>().text = Message.Exchange;
        StartCoroutine(CommonWebRequest.Texture(imageUrl, (Texture2D texture) =>
        {
            iconTexture.mainTexture = texture;
        }));
    }

    public void OnExchangeButton()
    {
        // ExchangePopup checks the balance and sends the exchange. When it closes, this popup
        // closes too and the icon list is loaded again so the new icon shows as owned.
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ExchangePopup"), delegate
        {
            CommonPopupManager.ClosePopup();
            FindObjectOfType<ProfileEditPopup>().ShowSelectImagePopup();
        }).GetComponent<ExchangePopup>().ShowPopupExchangeItem(exchangeItemId);
    }

    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }
}
