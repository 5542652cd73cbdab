/*
 * Keeps the URL list and a zero-based index. SetTextures must run before either button is tapped.
 * Each move loads the picture at the new index and updates the one-based page label, so index 2 of
 * 5 shows as "3/5".
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a title's detail pictures one at a time, with previous/next buttons that wrap around.
/// </summary>
public class ImgPopup : MonoBehaviour
{
    [SerializeField]
    private UITexture imgTexture;

    [SerializeField]
    private UILabel pageLabel;

    private IList<string> textureUrlList;

    private int currentIndex;

    /// <summary>
    /// 画像URL一覧と最初に表示する位置をセット
    /// </summary>
    public void SetTextures(IList<string> urlList, int index)
    {
        textureUrlList = urlList;
        currentIndex = index;
        ShowTexture();
    }

    public void OnTapNext()
    {
        currentIndex = (currentIndex + 1) % textureUrlList.Count;
        ShowTexture();
    }

    public void OnTapPrev()
    {
        // Count is added before subtracting because C# % keeps a negative sign: at index 0 of 3
        // this gives (0+3-1)%3 = 2, not -1.
        currentIndex = (currentIndex + textureUrlList.Count - 1) % textureUrlList.Count;
        ShowTexture();
    }

    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();
    }

    private void ShowTexture()
    {
        pageLabel.text = (currentIndex + 1) + "/" + textureUrlList.Count;
        StartCoroutine(CommonWebRequest.Texture(textureUrlList[currentIndex], (Texture2D texture) =>
        {
            imgTexture.mainTexture = texture;
        }));
    }
}
