/*
 * Popup that downloads an image from a URL into its scroll panel and closes through
 * CommonPopupManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndHelpPopup : MonoBehaviour
{
    void Start()
    {
    }
    public void SetTexture(string textureUrl)
    {
        StartCoroutine(CommonWebRequest.Texture(textureUrl, texture =>
        {
            transform.Find("ScrollPanel/InfoTexture").GetComponent<UITexture>().mainTexture = texture;

            // The widget is resized to the image's own pixel size, so it is not stretched.
            transform.Find("ScrollPanel/InfoTexture").GetComponent<UITexture>().height = texture.height;
            transform.Find("ScrollPanel/InfoTexture").GetComponent<UITexture>().width = texture.width;
        }));
    }

    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }
}
