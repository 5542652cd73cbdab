/*
 * A single comic page image. Set loads the image named after the given string from the title's
 * download folder and sizes the widgets to it, and _Height reports the resulting height so
 * ComicController can stack the next page below. Tap and drag events are forwarded to the
 * ComicController singleton.
 */
using UnityEngine;

public class ComicPage : MonoBehaviour
{
    [SerializeField]
    private UIWidget _rect;

    [SerializeField]
    private UITexture _Page;
    [SerializeField]
    private GameObject _PageBase;
    /// <summary>
    /// Read by ComicController.AddPage to work out the next page's Y.
    /// </summary>
    public float _Height { get { return _Page.height; } }

    void Awake()
    {
    }

    public void Set(string pageNumber)
    {
        // File name is the given string plus "_page.png", inside the current title's folder.
        string filename = SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/" + string.Format("{0}_page.png", pageNumber);

        _Page.mainTexture = FileUtility.Texture2DFromFile(filename);
        if(_Page.mainTexture == null)
        {
            // When no texture loads, the placeholder base is shown and the texture keeps its
            // existing size.
            _PageBase.SetActive(true);
        }
        else
        {
            _Page.width = _Page.mainTexture.width;
            _Page.height = _Page.mainTexture.height;
        }

        // The outer widget always matches the page size, whether it came from the image or from
        // the prefab.
        _rect.width = _Page.width;
        _rect.height = _Page.height;
    }

    public void onTap()
    {
        ComicController.Singleton().onTap();
    }

    public void onDragScroll()
    {
        ComicController.Singleton().onDragScroll();
    }
}
