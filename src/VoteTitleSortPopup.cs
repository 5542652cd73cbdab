/*
 * Shows a popup of vote title buttons, which the player toggles to choose the titles used by the
 * vote office screen. Awake loads the saved title IDs for the controller's current tab from
 * PrefsCustomData. Start then builds one button per title and colours the saved ones as selected.
 * A tap adds the title to or removes it from the stored list, recolours the button and reloads the
 * working list from storage. Reset clears every colour and deletes the stored key for the tab, and
 * Decide asks the controller to refresh before the popup closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * 選挙自由にみるタイトルポップアップ表示
 * 選挙事務所ポップアップ
 */
public class VoteTitleSortPopup : MonoBehaviour
{
    [SerializeField]
    private GameObject titleButton;

    private Transform titleGrid;

    private UIGrid uiGrid;

    /// <summary>
    /// Holds the IDs selected for the current tab. After each change it is replaced with the list
    /// read back from PrefsCustomData, so it follows the stored state.
    /// </summary>
    private List<int> titleIdList = new List<int>();
    private List<int> saveTitleIdList = new List<int>();

    /// <summary>
    /// Located by type in the scene. Its currentTab decides which stored key every read, write and
    /// delete uses.
    /// </summary>
    private VoteOfficeSceneController voteOfficeController;

    private Color colorWhite;

    private Color colorBlue;

    private void Awake()
    {
        voteOfficeController = FindObjectOfType<VoteOfficeSceneController>();

        // Only the MULTI and GROUP tabs load saved data; any other tab keeps the empty list set by
        // the field initializer.
        switch (voteOfficeController.currentTab)
        {
            case VoteOfficeSceneController.TAB.MULTI:
                if(PrefsCustomData.Get("VOTEOFFICE_POPUP_TITLE_SORT_MULTI") != null)
                {
                    titleIdList = PrefsCustomData.Get("VOTEOFFICE_POPUP_TITLE_SORT_MULTI");
                }
                else
                {
                     titleIdList = new List<int>();
                }
                break;
            case VoteOfficeSceneController.TAB.GROUP:
                if(PrefsCustomData.Get("VOTEOFFICE_POPUP_TITLE_SORT_GROUP") != null)
                {
                    titleIdList = PrefsCustomData.Get("VOTEOFFICE_POPUP_TITLE_SORT_GROUP");
                }
                else
                {
                     titleIdList = new List<int>();
                }
                break;
        }
        
        //引っ張ってきたデータをtitleIdListに入れる

        titleGrid = gameObject.transform.Find("ScrollPanel/Grid").transform;

        uiGrid = titleGrid.GetComponent<UIGrid>();

        // Selected buttons use the blue background with a white label, and unselected buttons use
        // the reverse.
        ColorUtility.TryParseHtmlString("#FFFFFF", out colorWhite);
        ColorUtility.TryParseHtmlString("#0E143A", out colorBlue);//0E143Aの青
    }

    void Start()
    {
        StartTask();
    }
    /// <summary>
    ///  ポップアップ処理
    /// </summary>
    public void StartTask()
    {

        IDictionary<int, MVoteTitleDto> mVoteTitleDtoDic = VoteOfficeDao.MVoteTitleDic;
        SetTitleButtonList(mVoteTitleDtoDic);
        uiGrid.Reposition();//これを忘れるとボタンを押してもボタン色が変わらない

        // タイトルの表記
        gameObject.transform.Find("TitleBackground/TitleLabel").GetComponent<UILabel>()
            .text = Message.VoteTitleSortLabel;
        // 説明文の表記
        gameObject.transform.Find("Description").GetComponent<UILabel>()
            .text = Message.VoteTitleSortDescriptionLabel;
        // 設定リセットボタンの表記
        gameObject.transform.Find("ResetButton/Label").GetComponent<UILabel>()
            .text = Message.VoteTitleSortResetButton;
    }

    /// <summary>
    /// titleのリストを並び替えながら、ボタン作成処理を呼び出す
    /// </summary>
    private void SetTitleButtonList(IDictionary<int, MVoteTitleDto> titleList)
    {
        // Keeps each title ID at most once in the GROUP tab, even when several vote entries list
        // the same title.
        List<int> listForChecking = new List<int>();

        foreach (KeyValuePair<int, MVoteTitleDto> titleData in titleList)
        {
            // The GROUP tab only shows titles that appear in at least one vote entry's title list;
            // other tabs show every title in the dictionary.
            if (voteOfficeController.currentTab == VoteOfficeSceneController.TAB.GROUP)
            {
                foreach (VoteInfoListDto voteInfoListDto in VoteOfficeDao.VoteInfoListDao.GetCharaDtoList())
                {
                    foreach (int number in voteInfoListDto.VoteTitleIdList)
                    {
                        if (number == titleData.Key && !listForChecking.Contains(number))
                        {
                            listForChecking.Add(number);
                            CreateTitleButton(titleData.Key, titleData.Value);// title(int)とタイトルアドレス
                        }
                    }
                }
            }
            else
            {
                CreateTitleButton(titleData.Key, titleData.Value);// title(int)とタイトルアドレス
            }
        }
    }
    /// <summary>
    /// ボタンのオブジェクト作成、それをグリッドに並べる
    /// グリッドにボタンの色の変化を付ける
    /// 並びの変更
    /// </summary>
    private void CreateTitleButton(int titleId, MVoteTitleDto titleDto)
    {
        // タイトル分ボタン作ってグリッドに並べる
        // ボタンのオブジェクト作成、titleボタンのオブジェクト、指定の階層
        GameObject titleButtonObject = GameObject.Instantiate(titleButton, titleGrid);
        titleButtonObject.name = titleId.ToString();//ボタンが押されたタイトルIDを送るためにボタンに名前を付ける
        // The scale is reset to one after parenting to the grid, so the button keeps its prefab
        // size.
        titleButtonObject.transform.localScale = new Vector3(1, 1, 1);
        titleButtonObject.transform.Find("Label").GetComponent<UILabel>()
            .text = titleDto.TitleName;//タイトルのオブジェクトを引っ張る

        //ここで登録中のものの色を変える
        if (titleIdList.Contains(titleId))
        {
            // Titles already in the saved list start in the selected colours.
            titleButtonObject.GetComponent<UISprite>().color = colorBlue;
            titleButtonObject.transform.Find("Label").GetComponent<UILabel>().color = colorWhite;
        }
        else
        {
            titleButtonObject.GetComponent<UISprite>().color = colorWhite;
            titleButtonObject.transform.Find("Label").GetComponent<UILabel>().color = colorBlue;
        }

        ///
        ///ボタンを押した処理
        ///
        EventDelegate onTapTitleButton = new EventDelegate(this, "OnTapTitleButton");
        // Binds this button's title ID as the argument passed to OnTapTitleButton.
        onTapTitleButton.parameters[0].value = titleId;
        titleButtonObject.GetComponent<UIEventTrigger>().onClick.Add(onTapTitleButton);
    }
    /// <summary>
    /// titleボタン押した時の色を切り替える処理（１つの色が変わると２つ以上の色は変わらない）
    /// </summary>
    public void OnTapTitleButton(int titleId)
    {
        //グリッドの子の数だけ回す
        foreach (Transform childTransform in uiGrid.GetChildList())
        {
            //白い状態はリストに含まれていないもの、名前があっているもの
            if (titleIdList.Contains(titleId))
            {
                //ifをつけず2行目でダメだったら（強制的に白くしていた）
                if (childTransform.gameObject.name == titleId.ToString())
                {
                    // Deselect: the button gets the unselected colours, the ID is removed from
                    // storage and the working list is reloaded.
                    childTransform.GetComponent<UISprite>().color = colorWhite;
                    childTransform.Find("Label").GetComponent<UILabel>().color = colorBlue;
                    switch (voteOfficeController.currentTab)
                    {
                        case VoteOfficeSceneController.TAB.MULTI:
                            PrefsCustomData.Remove("VOTEOFFICE_POPUP_TITLE_SORT_MULTI", titleId);
                        titleIdList = PrefsCustomData.Get("VOTEOFFICE_POPUP_TITLE_SORT_MULTI");
                        break;
                        case VoteOfficeSceneController.TAB.GROUP:
                            PrefsCustomData.Remove("VOTEOFFICE_POPUP_TITLE_SORT_GROUP", titleId);
                        titleIdList = PrefsCustomData.Get("VOTEOFFICE_POPUP_TITLE_SORT_GROUP");
                        break;
                    }
                }
            }
            else
            {
                if (childTransform.gameObject.name == titleId.ToString())
                {
                    // Select: the button gets the selected colours, the ID is stored for the
                    // current tab and the working list is reloaded.
                    childTransform.GetComponent<UISprite>().color = colorBlue;
                    childTransform.Find("Label").GetComponent<UILabel>().color = colorWhite;
                    switch (voteOfficeController.currentTab)
                    {
                        case VoteOfficeSceneController.TAB.MULTI:
                            PrefsCustomData.Set("VOTEOFFICE_POPUP_TITLE_SORT_MULTI", titleId, 0); //regularのリストに入っていない場合、リストに登録する
                        titleIdList = PrefsCustomData.Get("VOTEOFFICE_POPUP_TITLE_SORT_MULTI"); //今のリストが入る
                        break;
                        case VoteOfficeSceneController.TAB.GROUP:
                            PrefsCustomData.Set("VOTEOFFICE_POPUP_TITLE_SORT_GROUP", titleId, 0); //regularのリストに入っていない場合、リストに登録する
                        titleIdList = PrefsCustomData.Get("VOTEOFFICE_POPUP_TITLE_SORT_GROUP"); //今のリストが入る
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// 設定リセットボタンを押した時
    /// 背景がついているものを全て戻し、リストのキーを削除
    /// </summary>
    public void OnResetButton()
    {
        // The colours, the stored key for the current tab and the working list are reset here; the
        // stored key to delete depends on the tab.
        if (uiGrid.GetChildList() != null)
        {
            // Every button in the grid goes back to the unselected colours, whatever its stored
            // state.
            foreach (Transform childTransform in uiGrid.GetChildList())
            {
                childTransform.Find("Label").GetComponent<UILabel>().color = colorBlue;
                childTransform.GetComponent<UISprite>().color = colorWhite;

                //全てを初期値に戻したいので情報の取得しなくていい
            }
            switch (voteOfficeController.currentTab)
            {
                case VoteOfficeSceneController.TAB.MULTI:
                    // Deleting the whole key for the tab, together with the new empty list below,
                    // makes the next tap add a title again.
                    SolteDor.VCPermanentData.Delete("VOTEOFFICE_POPUP_TITLE_SORT_MULTI");
                    break;
                case VoteOfficeSceneController.TAB.GROUP:
                    SolteDor.VCPermanentData.Delete("VOTEOFFICE_POPUP_TITLE_SORT_GROUP");
                    break;
            }
            titleIdList = new List<int>();
        }
    }
    /// <summary>
    /// 決定ボタン、ポップを閉じる、ソートを実行します
    /// </summary>
    public void OnDecideButton()
    {
        // The working list is cleared after this call, but the stored preference stays, so the
        // next Awake reloads the choices.
        voteOfficeController.SetData(false);
        titleIdList = null;
        CommonPopupManager.ClosePopup();
    }
    public void OnCloseButton()
    {
        CommonPopupManager.ClosePopup();    // 選挙情報ポップアップを閉じる
    }
}
