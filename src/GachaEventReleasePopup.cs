/*
 * Shows the back-number purchase offer for a gacha series. ShowGachaEventReleasePopup fills in the
 * user's points, an optional banner and the price, and binds the exchange button to
 * OnExchangeReleaseButton with the series ID, price and title. That handler opens the confirmation
 * popup when the points are enough. Otherwise it shows a shortage message whose Yes button opens
 * the shop on its point tab and reruns the same check when the shop closes.
 */
using UnityEngine;

/// <summary>
/// ガシャのバックナンバー購入ポップアップのクラス
/// </summary>
public class GachaEventReleasePopup : MonoBehaviour
{
    // 画像
    [Header("Texture")]
    [SerializeField]
    Transform textureObject;

    /// <summary>
    /// Awake処理
    /// </summary>
    void Awake()
    {
        // These fixed captions are set once, before any data is shown.
        transform.Find("Panel/PopupLabel/CaptionLabel").GetComponent<UILabel>().text = Message.GachaEventReleaseCaption;
        transform.Find("Panel/PopupLabel/NoteLabel").GetComponent<UILabel>().text = Message.GachaEventReleaseNote;
        transform.Find("Panel/PopupLabel/NoteLabel2").GetComponent<UILabel>().text = Message.GachaEventReleaseNote2;
    }

    /// <summary>
    /// ガシャのバックナンバー購入ポップアップを表示する処理
    /// </summary>
    public void ShowGachaEventReleasePopup(int gachaSeriesId, int backNumberReleasePoint, string bannerImageUrl = "", string gachaSeriesTitle = "")
    {
        transform.Find("Panel/PopupLabel/PointLabel").GetComponent<UILabel>().text = string.Format(Message.GachaEventReleaseUserPoint, UserDao.TotalPoint.ToString());

        // With the default empty URL no banner is loaded.
        if (bannerImageUrl != "")
        {
            //テクスチャはURLから読み込む。準備できたら表示する。
            textureObject.gameObject.AddComponent<LazyLoadTexture>().SetUrl(bannerImageUrl,
              (Texture2D texture) =>
              {
                  // The loading indicator is hidden only when the texture has arrived.
                  textureObject.transform.Find("Loading").gameObject.SetActive(false);
                  textureObject.transform.GetComponent<UITexture>().mainTexture = texture;
              });
        }

        // ポイント
        transform.Find("Panel/ExchangeReleaseButton/Label").GetComponent<UILabel>().text = string.Format(Message.GachaEventReleasePoint, backNumberReleasePoint.ToString());

        // 交換ボタン
        EventDelegate eventDelegate = new EventDelegate(this, "OnExchangeReleaseButton");
        // The three values are bound into the delegate now and passed to OnExchangeReleaseButton,
        // found by name, when the button is clicked.
        eventDelegate.parameters[0].value = gachaSeriesId;//ガシャのシリーズID
        eventDelegate.parameters[1].value = backNumberReleasePoint;//ポイント
        eventDelegate.parameters[2].value = gachaSeriesTitle;
        transform.Find("Panel/ExchangeReleaseButton").GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
    }

    /// <summary>
    /// 交換ボタンを押下時の処理
    /// </summary>
    /// <param name="gachaSeriesId">ガシャのシリーズID</param>
    public void OnExchangeReleaseButton(int gachaSeriesId, int backNumberReleasePoint, string title)
    {
        //ポイントが足りているかどうか
        if (UserDao.TotalPoint >= backNumberReleasePoint)
        {
            // Points exactly equal to the price count as enough: a price of 300 with 300 points
            // opens the confirmation popup.
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GachaEvent/GachaReleaseExchangePopup"), null)
            .GetComponent<GachaReleaseExchangePopup>().ShowPopup(gachaSeriesId, backNumberReleasePoint, title);
        }
        else
        {
            // The shortage message shows the price and the current points, e.g. 300 and 120.
            string messageTitle = string.Format(Message.GachaEventReleaseLackPoint, backNumberReleasePoint, UserDao.TotalPoint);
            MessagePopup.Format format = new MessagePopup.Format();
            format.SetButton(Message.Yes, () =>
            {
                CommonPopupManager.ClosePopup();
                SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.POINT);
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopPopup"), () =>
                {
                    // Rerunning the handler after the shop closes checks the points again, so
                    // after a big enough purchase the confirmation popup opens directly.
                    OnExchangeReleaseButton(gachaSeriesId, backNumberReleasePoint, title);
                });
            }, Message.Close, () =>
            {
                CommonPopupManager.ClosePopup();
            });
            CommonPopupManager.ShowSmallPopupMessage(messageTitle, null, 20, format, false, false, "[0e1438]");
        }
    }

    /// <summary>
    /// 閉じるボタンを押下時の処理
    /// </summary>
    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }

    /// <summary>
    /// 色コードをUnityカラーに変換
    /// </summary>
    /// <param name="colorCode">カラーコード</param>
    /// <returns>Color</returns>
    private Color GetColor(string colorCode)
    {
        Color color = new Color();
        // Parses an HTML-style color string such as "#ff0000" with ColorUtility.
        ColorUtility.TryParseHtmlString(colorCode, out color);
        return color;
    }
}
