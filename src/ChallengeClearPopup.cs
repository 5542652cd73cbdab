/*
 * Shows a challenge-clear popup. Awake shows the background, close zone and header and hides the
 * message and the clear icon. ShowPopup stores the given data and starts SetLayout, which fills
 * the header and message labels, reveals the message, then fades the icon in from transparent one
 * frame after enabling it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

//==========================================================
// スクモドチャレンジクリアポップアップ
//==========================================================
public class ChallengeClearPopup : MonoBehaviour
{
    [SerializeField] Transform background;
    [SerializeField] Transform closeZone;
    [SerializeField] Transform header;
    [SerializeField] Transform message;
    [SerializeField] GameObject clearIcon;
    ChallengeClearDto dto;

    private void Awake()
    {
        background.gameObject.SetActive(true);
        closeZone.gameObject.SetActive(true);
        header.gameObject.SetActive(true);

        message.gameObject.SetActive(false);
        clearIcon.SetActive(false);
    }

    /// <summary>
    /// チャレンジクリアポップアップ表示
    /// </summary>
    public void ShowPopup(ChallengeClearDto challengeCleardto)
    {
        dto = challengeCleardto;
        StartCoroutine(SetLayout());
    }

    /// <summary>
    /// ポップアップ内容の設定
    /// </summary>
    IEnumerator SetLayout()
    {
        // ヘッダーの施工
        if (dto.Name != "")
        {
            // When Name is empty, the header label keeps the text it already has.
            header.Find("Label").GetComponent<UILabel>().text = dto.Name;
        }
        
        // メッセージの施工
        message.Find("Message").GetComponent<UILabel>().text = string.Format(Message.ChallengeClear, dto.Details);

        // ポイント・体力の付与表示施工
        UILabel getItemLabel = message.Find("GetItemLabel").GetComponent<UILabel>();
        // The first branch whose reward count is positive picks the message. For example, AddPoint
        // 10 with AddHeart 0 uses the point-only text. If neither count is positive, the label
        // keeps its existing text.
        if (dto.AddPoint > 0 && dto.AddHeart > 0)
        {
            getItemLabel.text = string.Format(Message.ChallengeClearPointHeartGet, dto.AddPoint, dto.AddHeart);
        }
        else if (dto.AddPoint > 0)
        {
            getItemLabel.text = string.Format(Message.ChallengeClearPointGet, dto.AddPoint);
        }
        else if (dto.AddHeart > 0)
        {
            getItemLabel.text = string.Format(Message.ChallengeClearHeartGet, dto.AddHeart);
        }

        message.gameObject.SetActive(true);

        // クリアアイコン再生
        clearIcon.SetActive(true);

        // The coroutine waits one frame after activating the icon before it sets up the tween.
        yield return null;

        TweenAlpha effect = clearIcon.GetComponent<TweenAlpha>();
        effect.from = 0;
        effect.to = 1;
        // Resetting puts the tween back at alpha 0, so each play fades the icon from 0 up to 1.
        effect.ResetToBeginning();
        effect.PlayForward();
    }

    /// <summary>
    /// ポップアップを閉じる
    /// </summary>
    public void ClosePopup()
    {
        CommonPopupManager.ClosePopup();
    }
}
