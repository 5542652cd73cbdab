/*
 * Shows the result of a gacha back-number purchase from GachaPlayDao.GetItemInfoList. The first
 * item fills a separate rare-item slot, and each later item is cloned from a template into a grid
 * copied from a base object. Both paths load the item icon lazily, crop wide icons to a centered
 * square, and show a frame chosen by the item's Rate. ShowGachaResultPopup is the entry point: it
 * sets the background sprite and then builds the list.
 */
using UnityEngine;

/// <summary>
/// ガシャのバックナンバー購入リザルトポップアップのクラス
/// </summary>
public class GachaEventResultPopup : MonoBehaviour
{
    // 背景
    [SerializeField]
    GameObject background;

    // サムネイルサイズ
    const int STORY_THUMBNAIL_SIZE = 100;

    /// <summary>
    /// ガシャ結果のスプレット名
    /// </summary>
    string gachaResultSprite = "gacha_result";

    // 取得したアイテムリストは正方形かどうか
    bool squareFlag;

    /// <summary>
    /// Awake処理
    /// </summary>
    private void Awake()
    {

    }

    /// <summary>
    /// ガシャのバックナンバー購入リザルトポップアップを表示する処理
    /// </summary>
    public void ShowGachaResultPopup()
    {
        // 背景を指定
        background.GetComponent<UISprite>().spriteName = gachaResultSprite;

        // 取得したアイテムリストを詰める
        SetGetItem();
    }

    /// <summary>
    /// ガシャで取得したアイテムリストを詰める
    /// </summary>
    private void SetGetItem()
    {
        // 注意事項
        transform.Find("Background/AttentionLabel").GetComponent<UILabel>().text = Message.GachaEventAttention;

        // GridBase is activated and then cloned; the clone, named "Grid", is parented to the popup
        // at (-140, 75, 0) and receives the items.
        Transform gridBaseObj = transform.Find("ItemList/GridBase");
        gridBaseObj.gameObject.SetActive(true);
        Transform createGridObj = Instantiate(gridBaseObj);
        createGridObj.parent = this.transform;
        createGridObj.localScale = new Vector3(1, 1, 1);
        createGridObj.localPosition = new Vector3(-260 + 120, 50 + 25, 0);
        createGridObj.name = "Grid";
        // Reposition is called on GridBase, not on the clone.
        gridBaseObj.GetComponent<UIGrid>().Reposition();

        // The clone's ItemBase is moved under the popup root and activated, so items instantiated
        // from it into the grid start active.
        GameObject createObj = createGridObj.Find("ItemBase").gameObject;
        createObj.transform.parent = this.transform;
        createObj.SetActive(true);

        // i counts placed items: index 0 goes to RareItemBase and every later one into the grid.
        int i = 0;
        foreach (GetItemInfoDto getItemInfo in GachaPlayDao.GetItemInfoList)
        {
            // iが0の時はレアリティの高いアイテムだから個別設定
            if (i == 0)
            {
                GameObject rareItemBase = transform.Find("ItemList/RareItemBase").gameObject;
                CreateRareItem(rareItemBase, getItemInfo);
                i++;
            }
            else
            {
                GameObject createListObj = Instantiate(createObj, createGridObj);
                // iが1の時は最も注目してほしいアイテムだから深度を変えとく
                if (i == 1)
                {
                    // The second item, at i == 1, gets widget depth 701.
                    createListObj.GetComponent<UIWidget>().depth = 701;
                }

                // アイテムリストを設定
                CreateGetItem(createListObj, getItemInfo, i);
                i++;
            }
        }
    }

    /// <summary>
    /// 最もレアリティの高いアイテムを作成
    /// </summary>
    private void CreateRareItem(GameObject rareItemBase, GetItemInfoDto itemInfo)
    {
        // 画像URL
        string imageUrl = itemInfo.GetItemImageUrl;
        // The icon loads asynchronously, while the name and frame below are set at once.
        rareItemBase.AddComponent<LazyLoadTexture>().SetUrl(imageUrl,
           (Texture2D texture) =>
           {
               rareItemBase.transform.Find("Icon").GetComponent<UITexture>().mainTexture = texture;
               // 取得したアイテムアイコンのサイズじゃ1920*1920じゃない可能性があるから定形化する
               var width = texture.width;
               var height = texture.height;
               // Only icons wider than tall are cropped; square or taller icons keep their UV rect
               // and size. For 200x100, widthMag is 0.5 and (200-100)/2 = 50 gives widthAdjust
               // 0.25, so uvRect (0.25, 0, 0.5, 1) shows the middle square at 100x100.
               if (width > height)
               {
                   float widthMag = (float)height / (float)width;
                   // The halving is integer division before the cast, so for 201x100 the offset is
                   // 50/201.
                   float widthAdjust = (float)((width - height) / 2) / (float)width;
                   rareItemBase.transform.Find("Icon").GetComponent<UITexture>().uvRect = new Rect(widthAdjust, 0f, widthMag, 1f);
                   rareItemBase.transform.Find("Icon").GetComponent<UITexture>().width = STORY_THUMBNAIL_SIZE;
                   rareItemBase.transform.Find("Icon").GetComponent<UITexture>().height = STORY_THUMBNAIL_SIZE;
                   squareFlag = true;
               }
           });

        // アイテム名
        var itemName = "";
        itemName = itemInfo.ItemName;
        rareItemBase.transform.Find("ItemName").GetComponent<UILabel>().text = itemName;

        // レアリティに応じた枠を表示
        if (itemInfo.Rate == 2)
        {
            // Rate 2 shows RareFrame, Rate 3 shows SuperRareFrame, and any other value shows no
            // frame.
            rareItemBase.transform.Find("RareFrame").gameObject.SetActive(true);
        }
        else if (itemInfo.Rate == 3)
        {
            rareItemBase.transform.Find("SuperRareFrame").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// ガシャで取得したアイテムを1つ分作成
    /// </summary>
    private void CreateGetItem(GameObject createObject, GetItemInfoDto itemInfo, int index)
    {
        // 画像URL
        string imageUrl = itemInfo.GetItemImageUrl;
        // Clones are named by index padded to four digits, e.g. 1 becomes "0001".
        createObject.name = index.ToString("0000");
        createObject.AddComponent<LazyLoadTexture>().SetUrl(imageUrl,
           (Texture2D texture) =>
           {
               createObject.transform.Find("Icon").GetComponent<UITexture>().mainTexture = texture;
               // 取得したアイテムアイコンのサイズじゃ1920*1920じゃない可能性があるから定形化する
               var width = texture.width;
               var height = texture.height;
               // Same centered square crop as in CreateRareItem.
               if (width > height)
               {
                   float widthMag = (float)height / (float)width;
                   float widthAdjust = (float)((width - height) / 2) / (float)width;
                   createObject.transform.Find("Icon").GetComponent<UITexture>().uvRect = new Rect(widthAdjust, 0f, widthMag, 1f);
                   createObject.transform.Find("Icon").GetComponent<UITexture>().width = STORY_THUMBNAIL_SIZE;
                   createObject.transform.Find("Icon").GetComponent<UITexture>().height = STORY_THUMBNAIL_SIZE;
                   squareFlag = true;
               }
           });

        // アイテム名
        var itemName = "";
        itemName = itemInfo.ItemName;
        createObject.transform.Find("ItemName").GetComponent<UILabel>().text = itemName;

        // レアリティに応じた枠を表示
        if (itemInfo.Rate == 2)
        {
            createObject.transform.Find("RareFrame").gameObject.SetActive(true);
        }
        else if (itemInfo.Rate == 3)
        {
            createObject.transform.Find("SuperRareFrame").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 閉じるボタンを押下時の処理
    /// </summary>
    public void OnCloseButton()
    {
        // Closing goes through the shared popup manager.
        CommonPopupManager.ClosePopup();
    }
}
