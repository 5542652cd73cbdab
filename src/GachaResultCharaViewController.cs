/*
 * Fills one gacha result view from a GetItemInfoDto: item thumbnail with rarity frame and name,
 * character comment, a click handler on the thumbnail, and the character image. SetInfo is the
 * entry coroutine: it waits for the thumbnail download, sets comment and click handler, waits for
 * the character image, then calls the completion callback.
 */
using System;
using System.Collections;
using UnityEngine;

public class GachaResultCharaViewController : MonoBehaviour
{
    [SerializeField]
    private Transform itemDisplayObject;
    [SerializeField]
    private UIButton buttonItemThumbnail;
    [SerializeField]
    private UITexture charaImageTexture;
    [SerializeField]
    private UILabel charaCommentLabel;
    
    /// <summary>
    /// Label position used when the wrapped comment reaches CommentMaxLength.
    /// </summary>
    private readonly Vector3 CommentMaxPosition = new Vector3(11f, -8f, 0);
    private readonly Vector3 ItemListButtonCenterPosition = new Vector3(0f, -312f, 0);

    private GetItemInfoDto _itemInfo;
    /// <summary>
    /// Square widget size applied to cropped landscape thumbnails.
    /// </summary>
    private const int STORY_THUMBNAIL_SIZE = 132;
    /// <summary>
    /// Compared with the length after newlines are inserted, so the inserted breaks count toward
    /// it.
    /// </summary>
    private const int CommentMaxLength = 120;

    public IEnumerator SetInfo(GetItemInfoDto getItemInfo, Action<GetItemInfoDto> onClickItemIcon, Action onSettingComplete = null)
    {
        // Null info ends the coroutine without calling onSettingComplete.
        if (getItemInfo == null)
        {
            yield break;
        }

        _itemInfo = getItemInfo;
        
        yield return SetItemInfo(_itemInfo);
        
        SetCharaComment(_itemInfo.CharaComment);
        
        if (onClickItemIcon != null)
        {
            SetOnClickItemIcon(onClickItemIcon);
        }
        
        yield return SetCharaImage(_itemInfo.CharaImageUrl);
        
        if (onSettingComplete != null)
        {
            onSettingComplete();
        }
        
    }
        
    private IEnumerator SetItemInfo(GetItemInfoDto getItemInfo)
    {
        var itemImgUrl = getItemInfo.GetItemImageUrl;
        UITexture thumnail = itemDisplayObject.Find("Thumbnail").GetComponent<UITexture>();
        // Clears any earlier texture and crop so they do not show while the new image loads.
        thumnail.mainTexture = null;
        thumnail.uvRect = new Rect(0, 0, 1, 1);
        yield return StartCoroutine(CommonWebRequest.Texture(itemImgUrl, (texture) =>
        {
            itemDisplayObject.Find("Thumbnail/Loading").gameObject.SetActive(false);
            thumnail.mainTexture = texture;
            int textureWidth = texture.width;
            int textureHeight = texture.height;
            // Landscape images are cropped to a centred square: 200x100 gives Rect(0.25, 0, 0.5,
            // 1). Integer division truncates odd differences, so 201x100 starts at 50/201. Square
            // and portrait images keep the full rect and widget size.
            if (textureWidth > textureHeight)
            {
                float coordinatesH = (float)textureHeight / (float)textureWidth;
                float coordinatesY = (float)((textureWidth - textureHeight) / 2) / (float)textureWidth;
                thumnail.uvRect = new Rect(coordinatesY, 0, coordinatesH, 1);
                thumnail.width = STORY_THUMBNAIL_SIZE;
                thumnail.height = STORY_THUMBNAIL_SIZE;
            }
            itemDisplayObject.Find("Thumbnail/FrameAndBg").gameObject.SetActive(true);
        }));

        // レアリティで表示分け
        if (getItemInfo.Rate == 2)
        {
            // Rates 2 and 3 switch on their own frame and switch off the other one. Both frames are
            // switched off for other rates.
            itemDisplayObject.Find("Thumbnail/RareFrame").gameObject.SetActive(true);
            itemDisplayObject.Find("Thumbnail/SuperRareFrame").gameObject.SetActive(false);
        }
        else if (getItemInfo.Rate == 3)
        {
            itemDisplayObject.Find("Thumbnail/RareFrame").gameObject.SetActive(false);
            itemDisplayObject.Find("Thumbnail/SuperRareFrame").gameObject.SetActive(true);
        }
        else
        {
            itemDisplayObject.Find("Thumbnail/RareFrame").gameObject.SetActive(false);
            itemDisplayObject.Find("Thumbnail/SuperRareFrame").gameObject.SetActive(false);
        }

        itemDisplayObject.Find("ItemName").GetComponent<UILabel>().text = getItemInfo.ItemName;
    }

    private IEnumerator SetCharaImage(string imgUrl)
    {
        yield return CommonWebRequest.Texture(imgUrl, (texture) =>
        {
            charaImageTexture.mainTexture = texture;
        });
        
    }

    private void SetCharaComment(string comment)
    {
        // 120 characters get breaks after 20, 40, 60, 80 and 100, which gives 125 ≥ 120 and moves
        // the label; 110 characters become 115 and do not.
        charaCommentLabel.text = AddNewLineText(comment);
        if (charaCommentLabel.text.Length >= CommentMaxLength)
        {
            charaCommentLabel.transform.localPosition = CommentMaxPosition;
        }
    }
    
    private void SetOnClickItemIcon(Action<GetItemInfoDto> onClick)
    {
        // Set replaces any earlier handler, and the closure reads _itemInfo at click time, so the
        // latest SetInfo data is passed.
        EventDelegate.Set(buttonItemThumbnail.onClick, () =>
        {
            if (onClick != null)
            {
                onClick(_itemInfo);
            }
        });
    }

    public void OnItemListButton()
    {
        // Leaves the current scene to show the gacha event item list.
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventItemListScene));
    }

    private string AddNewLineText(string text, int offset = 20)
    {
        // Inserts "\n" after every offset characters: "abcdefghij" with offset 4 becomes
        // "abcd\nefgh\nij". Text of offset length or less is returned unchanged.
        var i = 1;
        var j = offset;   //改行を挿入する間隔
        var str = text;
        var result = "";
        if (str.Length <= offset)
        {
            return str;
        }
        for (int loop = i; loop <= str.Length; loop++)
        {
            result += str[loop-1];
            // No break is added after the final character, even when the length is a multiple of
            // offset.
            if (loop == j && loop != str.Length)
            {
                result += "\n";
                j += offset;
            }
        }
        return result;
    }
}
