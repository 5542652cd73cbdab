using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/// <summary>
/// The campaign panel of the header (added to HeaderFooterPanel in portrait). It has a campaign
/// tab, listing the titles that run campaigns, and a gift tab, the gift box whose gifts are
/// received here. It also keeps the badge of the header's campaign button.
/// </summary>
public class CampaignPanel : MonoBehaviour
{
    /// <summary>
    /// Tab numbers as SessionDataKey.CAMPAIGN_SELECT_TAB holds them.
    /// </summary>
    private const int CAMPAIGN_TAB = 0;
    public const int GIFT_TAB = 1;

    /// <summary>
    /// Set when the panel is opened from the missions popup; closing the panel then opens the
    /// missions popup again.
    /// </summary>
    public static bool missionFlag = false;

    private Transform header;

    private Transform panel;

    private Transform campaignTab;

    private Transform giftTab;

    /// <summary>
    /// 生成した行
    /// </summary>
    private List<GameObject> rowList = new List<GameObject>();

    void Awake()
    {
        header = transform.Find("Header");
        panel = transform.Find("CampaignPanel");
        campaignTab = panel.Find("CampaignTab");
        giftTab = panel.Find("GiftTab");
        panel.gameObject.SetActive(false);
    }

    // The header's campaign data (also read by CampaignListPopup) is loaded once per start; then the badge is set.
    IEnumerator Start()
    {
        yield return StartCoroutine(CampaignTitleListDao.Using());
        CheckCampaignBatch();
    }

    /// <summary>
    /// キャンペーンボタンのバッジ更新
    /// A present or coupon newer than the one last seen lights the badge.
    /// </summary>
    public void CheckCampaignBatch()
    {
        bool isNew = IsNew(UserDao.PresentLatestDate, PrefsDataKey.PRESENT_BOX_LATEST_DATE)
            || IsNew(UserDao.CouponLatestDate, PrefsDataKey.CAMPAIGN_RECIEVE_ITEM_LATEST_DATE);
        header.Find("CampaignButton/Badge").gameObject.SetActive(isNew);
    }

    private bool IsNew(string latestDate, string key)
    {
        if (string.IsNullOrEmpty(latestDate))
        {
            return false;
        }
        // Dates are compared as "yyyy-MM-dd HH:mm:ss" strings.
        return !VCPermanentData.HasKeyAndNullOrEmptyCheck(key) || latestDate.CompareTo(VCPermanentData.GetData(key)) > 0;
    }

    /// <summary>
    /// キャンペーンボタン：パネルを開く（開いていれば閉じる）
    /// </summary>
    public void OntapCampaignButton()
    {
        if (panel.gameObject.activeSelf)
        {
            OnCloseButton();
            return;
        }
        panel.gameObject.SetActive(true);
        panel.Find("Header/NameLabel").GetComponent<UILabel>().text = Message.Campaign;
        // The tab asked for (the gift tab from the missions popup) is used once.
        int tab = SessionData.Get<int>(SessionDataKey.CAMPAIGN_SELECT_TAB, CAMPAIGN_TAB);
        SessionData.Set<int>(SessionDataKey.CAMPAIGN_SELECT_TAB, CAMPAIGN_TAB);
        ShowTab(tab);
    }

    /// <summary>
    /// タブボタン
    /// </summary>
    public void OnTapTab(int tab)
    {
        ShowTab(tab);
    }

    private void ShowTab(int tab)
    {
        campaignTab.gameObject.SetActive(tab != GIFT_TAB);
        giftTab.gameObject.SetActive(tab == GIFT_TAB);
        if (tab == GIFT_TAB)
        {
            StartCoroutine(GiftTask(new Dictionary<string, object>()));
        }
        else
        {
            StartCoroutine(CampaignTask());
        }
    }

    private void ClearRows()
    {
        foreach (GameObject row in rowList)
        {
            Destroy(row);
        }
        rowList.Clear();
    }

    /// <summary>
    /// キャンペーンタブ：キャンペーン開催中の作品一覧
    /// </summary>
    private IEnumerator CampaignTask()
    {
        yield return StartCoroutine(CampaignTitleListDao.Using());

        VCPermanentData.SetData(PrefsDataKey.CAMPAIGN_RECIEVE_ITEM_LATEST_DATE, UserDao.CouponLatestDate);
        CheckCampaignBatch();

        ClearRows();
        Transform grid = campaignTab.Find("Grid");
        GameObject rowBase = campaignTab.Find("Base").gameObject;
        rowBase.SetActive(false);
        foreach (KeyValuePair<int, string> pair in CampaignTitleListDao.GetCurrentTitleList())
        {
            MTitleDto titleDto = MasterDao.MTitleDao.GetDto(pair.Key);
            if (titleDto == null)
            {
                continue;
            }
            GameObject row = NGUITools.AddChild(grid.gameObject, rowBase);
            row.name = pair.Key.ToString();
            row.SetActive(true);
            rowList.Add(row);
            row.transform.Find("NameLabel").GetComponent<UILabel>().text = titleDto.Name;
            EventDelegate eventDelegate = new EventDelegate(this, "OnTapCampaignTitle");
            eventDelegate.parameters[0].value = pair.Key;
            row.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
        }
        grid.GetComponent<UIGrid>().Reposition();
    }

    public void OnTapCampaignTitle(int titleId)
    {
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/CampaignPopup"), null).GetComponent<CampaignPopup>().ShowCampaignPopup(titleId);
    }

    /// <summary>
    /// プレゼントタブ：ギフトボックス一覧（受け取り結果があれば表示）
    /// </summary>
    private IEnumerator GiftTask(Dictionary<string, object> sendDic)
    {
        yield return StartCoroutine(GiftDao.Using(sendDic));

        VCPermanentData.SetData(PrefsDataKey.PRESENT_BOX_LATEST_DATE, UserDao.PresentLatestDate);
        CheckCampaignBatch();

        if (GiftDao.AcquiredPointsCount > 0 || GiftDao.AcquiredHeartsCount > 0)
        {
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/GiftGetPopup"), null).GetComponent<GiftGetPopup>().ShowGiftGetPopup(GiftDao.AcquiredPointsCount, GiftDao.AcquiredHeartsCount);
        }

        ClearRows();
        Transform grid = giftTab.Find("Grid");
        GameObject rowBase = giftTab.Find("Base").gameObject;
        rowBase.SetActive(false);
        foreach (GiftDto dto in GiftDao.GiftBoxPopupList)
        {
            GameObject row = NGUITools.AddChild(grid.gameObject, rowBase);
            row.name = dto.UStockId.ToString();
            row.SetActive(true);
            rowList.Add(row);
            row.transform.Find("NameLabel").GetComponent<UILabel>().text = dto.ItemName;
            row.transform.Find("SendLabel").GetComponent<UILabel>().text = dto.SendInfo;
            row.transform.Find("DateLabel").GetComponent<UILabel>().text = dto.ReceiveEndDate;
            UITexture icon = row.transform.Find("Icon").GetComponent<UITexture>();
            StartCoroutine(CommonWebRequest.Texture(dto.IconFilePath, (Texture2D texture) =>
            {
                icon.mainTexture = texture;
            }));
            EventDelegate eventDelegate = new EventDelegate(this, "OnTapReceive");
            eventDelegate.parameters[0].value = dto.UStockId;
            row.transform.Find("ReceiveButton").GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
        }
        grid.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// 受け取りボタン
    /// </summary>
    public void OnTapReceive(int uStockId)
    {
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("u_stock_id", uStockId);
        StartCoroutine(GiftTask(sendDic));
    }

    /// <summary>
    /// パネルを閉じる
    /// </summary>
    public void OnCloseButton()
    {
        panel.gameObject.SetActive(false);
        if (missionFlag)
        {
            missionFlag = false;
            CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/ChallengePopup"), null);
        }
    }
}
