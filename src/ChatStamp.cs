/*
 * Shows a chat stamp image with an optional speaker icon, loaded from the current title's download
 * folder. It sizes the stamp to its file and places both widgets for the left or flipped side.
 */
using UnityEngine;

public class ChatStamp : MonoBehaviour
{
    [SerializeField]
    UIWidget stampWidget;
    [SerializeField]
    UITexture stampTexture;

    [SerializeField]
    UIWidget iconWidget;
    [SerializeField]
    UITexture iconTexture;

    public float _Height
    {
        get
        {
            // The height is the stamp widget's height plus 50 units of spacing.
            return stampTexture.height + 50;
        }
    }

    public void Set(string name, string stampFileNameBase, bool isSwitch)
    {
        // The stamp file name passes through ChatController.RemoveKakko before the path is built.
        var withoutKakkoFilename = ChatController.RemoveKakko(stampFileNameBase);
        var str_title_id = SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/";
        var path = "";
        if (!isSwitch)
        {
            // An unflipped stamp also shows the speaker's icon, found by name. The name "Ann"
            // loads root + title id + "/Ann_icon.png".
            path = str_title_id + string.Format("{0}_icon.png", name);
            iconTexture.mainTexture = FileUtility.Texture2DFromFile(path);
        }

        path = str_title_id + withoutKakkoFilename;
        stampTexture.mainTexture = FileUtility.Texture2DFromFile(path);
        // If the file loads, the widget takes the texture's pixel size, such as 256×200. If it
        // doesn't, the widget keeps its earlier size.
        if (stampTexture.mainTexture != null)
        {
            stampTexture.width = stampTexture.mainTexture.width;
            stampTexture.height = stampTexture.mainTexture.height;
        }

        // Flipped stamps are anchored top-right at x 220 with no icon placed. Others put the icon
        // at x -224 and the stamp at x -139, both top-left and at y 50.
        if (isSwitch)
        {
            stampWidget.pivot = UIWidget.Pivot.TopRight;
            stampWidget.transform.localPosition = new Vector3(220, 50, 0);
        }
        else
        {
            iconWidget.pivot = UIWidget.Pivot.TopLeft;
            iconWidget.transform.localPosition = new Vector3(-224, 50, 0);
            stampWidget.pivot = UIWidget.Pivot.TopLeft;
            stampWidget.transform.localPosition = new Vector3(-139, 50, 0);
        }
    }

    public void OnTap()
    {
        ChatController.Singleton().OnTapAnyWhere();
    }
}
