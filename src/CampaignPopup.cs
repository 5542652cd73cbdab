/*
 * Builds a scrollable list of campaign buttons for one title by cloning a template button into a
 * grid, showing either campaigns still open or campaigns already received. ShowCampaignPopup
 * stores the mode and title id, then GetCampaignInfo records the mode in session data and passes
 * the title's campaign list to SetCampaignList, with a history flag chosen by the mode.
 * SetCampaignList reads the title's name and colors from master data before it creates any
 * buttons. It does this because CreateCampaignButton reads those colors and the grid field. Each
 * button's click calls OnTapCampaign with its campaign id, which opens a web view popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//==========================================================
// キャンペーン一覧画面
//==========================================================
public class CampaignPopup : MonoBehaviour
{
    [SerializeField] Transform scrollPanel;
    Transform grid;
    int displayMode;
    int titleId;
    Color titleBgColor;
    Color titleChColor;

    public const int DISPLAY_MODE_CURRENT = 1; // 現在開催中のキャンペーン
    public const int DISPLAY_MODE_HISTORY = 2; // 受取済みのキャンペーン

    /// <summary>
    /// キャンペーン画面開始
    /// </summary>
    public void ShowCampaignPopup(int displayTitleId, int mode = DISPLAY_MODE_CURRENT)
    {
        displayMode = mode;
        titleId = displayTitleId;
        StartCoroutine(GetCampaignInfo());
    }


    /// <summary>
    /// キャンペーン情報抽出
    /// </summary>
    private IEnumerator GetCampaignInfo()
    {
        SessionData.Set(SessionDataKey.CAMPAIGNPOPUP_SELECT_DISPLAY_MODE, displayMode);

        if (displayMode == DISPLAY_MODE_CURRENT)
        {
            SetCampaignList(CampaignTitleListDao.GetDtoCurrentList(titleId), false);
        }
        else
        {
            SetCampaignList(CampaignTitleListDao.GetDtoCurrentList(titleId), true);
        }

        yield return null;
    }


    /// <summary>
    /// キャンペーンリスト生成
    /// </summary>
    public void SetCampaignList(IList<CampaignTitleListDto> campaignList, bool historyFlag)
    {
        List<CampaignTitleListDto> displayCampaignList = new List<CampaignTitleListDto>();
        // The grid must be found before the loop, because CreateCampaignButton parents every clone
        // to it.
        grid = scrollPanel.Find("CampaignGrid");

        // タイトル・カラー設定
        transform.Find("TitleLabel").GetComponent<UILabel>().text = MasterDao.MTitleDao.GetDto(titleId).Name;
        // Both colors are set here, before the loop, because CreateCampaignButton applies them to
        // each new button's label and sprite.
        titleBgColor = MasterDao.MTitleDao.GetDto(titleId).BgColor4;
        titleChColor = MasterDao.MTitleDao.GetDto(titleId).TextColor2;


        foreach (var dto in campaignList)
        {
            // History mode keeps only entries with ReleaseFlag 1, and current mode keeps entries
            // with EnableFlag 1 and ReleaseFlag 0. For example, an entry with EnableFlag 1 and
            // ReleaseFlag 1 appears only in history, and one with EnableFlag 0 and ReleaseFlag 0
            // appears in neither.
            if (historyFlag)
            {
                // 受取済みリスト作成
                // 終了日を過ぎても、受取ボタンを押していない場合があるので、キャンペーンリストにあるけど表示しない項目はあり
                if (dto.ReleaseFlag == 1)
                {
                    CreateCampaignButton(dto);
                    displayCampaignList.Add(dto);
                }
            }
            else
            {
                // 開催中リスト作成
                if (dto.EnableFlag == 1 && dto.ReleaseFlag == 0)
                {
                    CreateCampaignButton(dto);
                    displayCampaignList.Add(dto); 
                }
            }
        }

        // リストが空だったら文言表示開催中リスト作成
        if ((displayMode == DISPLAY_MODE_CURRENT) && (displayCampaignList.Count == 0))
        {
            // The empty check reads the displayMode field rather than historyFlag, so a direct
            // call to SetCampaignList picks its message from the mode last set by
            // ShowCampaignPopup.
            var labelObj = transform.Find("NoDataLabel");
            labelObj.GetComponent<UILabel>().text = Message.CampaignNoDataLabel;
            labelObj.gameObject.SetActive(true);
        }

        // リストが空だったら文言表示受取済みリスト作成
        if ((displayMode == DISPLAY_MODE_HISTORY) && (displayCampaignList.Count == 0))
        {
            var labelObj = transform.Find("NoDataLabel");
            labelObj.GetComponent<UILabel>().text = Message.ReceiveItemNoDataLabel;
            labelObj.gameObject.SetActive(true);
            
        }

        // Repositioning runs once, after every clone has been added, so the grid lays out the
        // final set of children.
        GridSort();
    }


    /// <summary>
    /// ボタン生成
    /// </summary>
    private void CreateCampaignButton(CampaignTitleListDto campaignDto)
    {
        GameObject campaignButton =
            Instantiate(scrollPanel.Find("ButtonBase").gameObject, grid);
        // Each clone is named after its campaign id.
        campaignButton.name = campaignDto.CampaignId.ToString();
        // The clone's local scale is reset to one after it is parented under the grid.
        campaignButton.transform.localScale = new Vector3(1f, 1f, 1f);
        campaignButton.SetActive(true);

        var label = campaignButton.transform.Find("Label").GetComponent<UILabel>();
        label.text = campaignDto.Name;
        label.color = titleChColor;

        campaignButton.transform.Find("Button").GetComponent<UISprite>().color = titleBgColor;

        // The delegate binds to the handler by its method name, so renaming OnTapCampaign breaks
        // the click. The id stored in parameters[0] becomes the handler's campaignId argument.
        EventDelegate eventDelegate = new EventDelegate(this, "OnTapCampaign");
        eventDelegate.parameters[0].value = campaignDto.CampaignId;

        campaignButton.GetComponent<UIEventTrigger>().onClick.Add(eventDelegate);
    }


    /// <summary>
    /// キャンペーンタップ時処理
    /// </summary>
    public void OnTapCampaign(int campaignId)
    {
        // The id is encoded with EncryptUtility before it is placed in the ca query parameter.
        string url = string.Format("/webview/campaign_item.php?ca={0}", EncryptUtility.Encode(campaignId.ToString()));
        GameObject CampaignPopupObj = Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup");
        CommonPopupManager.ShowPopup(CampaignPopupObj, null).GetComponent<WebViewPopup>().SetUrl(url);
    }


    /// <summary>
    /// ボタンのソート
    /// </summary>
    private void GridSort()
    {
        grid.gameObject.GetComponent<UIGrid>().Reposition();
    }


    /// <summary>
    /// 戻るボタン押下
    /// </summary>
    public void OnCloseButton()
    {
        // Both session flags are cleared before the popup closes.
        SessionData.Set(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, false);
        SessionData.Set(SessionDataKey.BOOKSHELFPOPUP_OPEN_FLAG, false);
        CommonPopupManager.ClosePopup();
    }
}
