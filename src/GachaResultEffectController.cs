using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gacha result reveal: the prizes appear one by one as icons, each tappable for its details,
/// and the character shows the latest one with her comment (GachaResultCharaViewController).
/// Every reveal reports the running count; the end is reported once all are shown, after the
/// list of a multi draw (GachaEventResultPopup).
/// </summary>
public class GachaResultEffectController : MonoBehaviour
{
    /// <summary>
    /// 1アイテムごとの表示間隔（秒）
    /// </summary>
    private const float ITEM_INTERVAL = 0.5f;

    [SerializeField]
    private UIGrid itemGrid;

    [SerializeField]
    private GameObject itemBase;

    [SerializeField]
    private GachaResultCharaViewController charaView;

    private IList<GetItemInfoDto> itemList;

    private Action onFinish;

    private Action<GetItemInfoDto> onClickItemIcon;

    private Action<int> addItemCount;

    /// <summary>
    /// 表示済みアイテム数
    /// </summary>
    private int showCount;

    private bool isFinish;

    private Coroutine effect;

    /// <summary>
    /// 演出開始
    /// </summary>
    /// <param name="getItemInfoList">獲得アイテム</param>
    /// <param name="finish">全て表示し終えた時</param>
    /// <param name="clickItemIcon">アイコンタップ時</param>
    /// <param name="addCount">表示済み数が増えた時（表示済み数）</param>
    public void Init(IList<GetItemInfoDto> getItemInfoList, Action finish, Action<GetItemInfoDto> clickItemIcon, Action<int> addCount)
    {
        itemList = getItemInfoList;
        onFinish = finish;
        onClickItemIcon = clickItemIcon;
        addItemCount = addCount;
        itemBase.SetActive(false);
        effect = StartCoroutine(PlayEffect());
    }

    /// <summary>
    /// 演出スキップ：残りを全て表示して終了
    /// </summary>
    public void SkipToFinish()
    {
        if (isFinish)
        {
            return;
        }
        StopCoroutine(effect);
        while (showCount < itemList.Count)
        {
            ShowItem();
        }
        Finish();
    }

    private IEnumerator PlayEffect()
    {
        // Each prize comes after the interval, so the first count reported follows the scene's
        // own meter setting (GachaEventResultSceneController sets it to the count before the draw).
        while (showCount < itemList.Count)
        {
            yield return new WaitForSeconds(ITEM_INTERVAL);
            ShowItem();
        }
        Finish();
    }

    private void ShowItem()
    {
        GetItemInfoDto dto = itemList[showCount];
        GameObject icon = NGUITools.AddChild(itemGrid.gameObject, itemBase);
        icon.name = showCount.ToString("00");
        icon.SetActive(true);
        icon.transform.Find("Label").GetComponent<UILabel>().text = dto.ItemName;
        UITexture texture = icon.transform.Find("Icon").GetComponent<UITexture>();
        StartCoroutine(CommonWebRequest.Texture(dto.GetItemImageUrl, (Texture2D tex) =>
        {
            texture.mainTexture = tex;
        }));
        EventDelegate.Add(icon.GetComponent<UIEventTrigger>().onClick, () => onClickItemIcon(dto));
        itemGrid.Reposition();
        StartCoroutine(charaView.SetInfo(dto, onClickItemIcon));
        showCount++;
        addItemCount(showCount);
    }

    private void Finish()
    {
        isFinish = true;
        // 複数回ガチャは獲得一覧を表示
        if (itemList.Count > 1)
        {
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>(PortalConfig.POPUP_GACHA_MULTI_RESULT), null)
                .GetComponent<GachaEventResultPopup>().ShowGachaResultPopup();
        }
        onFinish();
    }
}
