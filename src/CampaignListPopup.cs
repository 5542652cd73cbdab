/*
 * Lists the running campaign titles as buttons and lets the user switch between two orders:
 * nearest end first or newest first. GetCampaignInfo loads the title list, builds a
 * title-ID-to-position table for each order, then builds the buttons and applies the chosen order.
 * Each button is named with its title ID, which GridSort parses back to find it and move it to its
 * sibling index. The chosen sort is kept in SessionData, and tapping a title stores its ID there
 * and opens CampaignPopup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// キャンペーンタイトル一覧
/// </summary>
public class CampaignListPopup : MonoBehaviour
{
    /// <summary>
    /// The numeric values are what SessionData stores, so END_DATE is 0 and START_DATE is 1.
    /// </summary>
    public enum SORT
    {
        END_DATE,
        START_DATE
    }

    //Inspectorから取得
    [SerializeField]
    private Transform campaignPanel;

    private Transform grid;       // オブジェクト作成親

    /// <summary>
    /// Keys are title IDs and values are date strings, compared as strings when the order tables
    /// are built.
    /// </summary>
    private IDictionary<int, string> campaignList; // キャンペーン(タイトル、終了日)の一覧
    private SORT currentSort; // 現在適用されているソート

    //ドロップダウン
    private Transform sortPullDownBase;
    /// <summary>
    /// Built from a separate YEAR_RANGE list, so it may hold titles that have no button in the
    /// grid.
    /// </summary>
    Dictionary<int, int> cNearofEndSortIndex;// titleIDをキー、indexを値
    Dictionary<int, int> cNewArrivalSortIndex;

    // newitem用回転フラグ
    private bool isRoll = false;

    /// <summary>
    /// ポップアップ画面遷移
    /// </summary>
    public void ShowCampaignListPopup()
    {
        StartCoroutine(GetCampaignInfo());
    }

    /// <summary>
    /// キャンペーン情報取得
    /// </summary>
    IEnumerator GetCampaignInfo()
    {
        //キャンペーン一覧 IDと終了日 取得
        campaignList = new Dictionary<int, string>();
        // The empty dictionary made on the line above is replaced at once by the DAO's result.
        campaignList = CampaignTitleListDao.GetCurrentTitleList(
            (int)CampaignTitleListDao.SortType.DEFAULT
        );

        //表示している順番の設定（降順）
        SetNewArrivalSortIndex();

        //表示している順番の設定（昇順）
        SetNearofEndSortIndex();

        // Both index tables must be built before this call, because SetCampaignList ends with
        // GridSort, which reads them.
        SetCampaignList();
        yield return null;
    }

    /// <summary>
    /// キャンペーン一覧作成
    /// </summary>
    public void SetCampaignList()
    {
        grid = campaignPanel.transform.Find("TitleGrid");
        sortPullDownBase = transform.Find("SortPullDownBase/SortPullDown");

        //現在適用されているソート条件の取得 
        this.currentSort = (SORT)Enum.ToObject(typeof(SORT), SessionData.Get<int>(SessionDataKey.CAMPAIGN_SELECT_TITLE_SORT, 1));

        // Registered each time SetCampaignList runs, so the pull-down's change handler is in place
        // before SetPopupList selects an entry.
        EventDelegate.Add(sortPullDownBase.GetComponent<UIPopupList>().onChange, OnChangePullDown);

        SetPopupList();

        // 表示させるキャンペーンがある場合
        if (campaignList.Count > 0)
        {
            // One button per campaign entry; CreateTitleButton skips titles that have no master
            // record.
            foreach (KeyValuePair<int, string> campaign in campaignList)
            {
                // キャンペーンオブジェクトの作成
                CreateTitleButton(MasterDao.MTitleDao.GetDto(campaign.Key));
            }
        }
        else
        {
            // データがない場合

            // "開催中のキャンペーンはありません"のラベル
            Transform noDataObject = transform.Find("NoDataLabel");
            // With no campaigns the sort controls are hidden, but GridSort still runs on the empty
            // grid below.
            noDataObject.GetComponent<UILabel>().text = Message.CampaignNoDataLabel;
            noDataObject.gameObject.SetActive(true);

            // ソートのドロップダウン削除
            sortPullDownBase.gameObject.SetActive(false);
            transform.Find("SortPullDownBase/Sprite").gameObject.SetActive(false);
        }

        // タイトルの並び替え
        GridSort();
    }

    /// <summary>
    /// キャンペーンタイトルボタンの作成
    /// </summary>
    /// <param name="titleDto">タイトルのDto</param>
    void CreateTitleButton(MTitleDto titleDto)
    {
        if (titleDto == null)
        {
            return;
        }

        //タイトルボタンの複製元となるオブジェクト取得
        GameObject baseObj = campaignPanel.transform.Find("TitleButtonBase").gameObject;

        //タイトルボタンオブジェクト生成(コピーするオブジェクトから生成)
        GameObject titleObject = Instantiate(baseObj, grid) as GameObject;
        // GridSort parses this name with Convert.ToInt32, so it must stay the plain title ID.
        titleObject.name = titleDto.TitleId.ToString();

        titleObject.transform.localScale = new Vector3(1f, 1f, 1f);
        titleObject.SetActive(true);

        //ボタン押下
        EventDelegate ed = new EventDelegate(this, "OnTapTitle");
        ed.parameters[0].value = titleDto.TitleId;
        // Passing true makes OnTapTitle reset the saved story sort for a fresh tap.
        ed.parameters[1].value = true;
        ed.parameters[2].value = titleObject;
        titleObject.transform.Find("Button").GetComponent<UIEventTrigger>().onClick.Add(ed);

        // サムネイル
        titleObject.AddComponent<LazyLoadTexture>().SetUrl(titleDto.ImgUrl, (Texture2D texture) => {
            titleObject.transform.Find("TitleTexture/Texture").GetComponent<UITexture>().mainTexture = texture;
        });
        // 紹介文
        titleObject.AddComponent<LazyLoadTexture>().SetUrl(titleDto.IntroImgUrl, (Texture2D texture) => {
            titleObject.transform.Find("TitleTexture/Loading").gameObject.SetActive(false);
            titleObject.transform.Find("TitleTexture").GetComponent<UITexture>().mainTexture = texture;
            // The intro image hides the loading image and fades in, while the thumbnail above is
            // only assigned.
            titleObject.transform.Find("TitleTexture").GetComponent<TweenAlpha>().enabled = true;
        });
    }

    //　ボタン押下
    private void OnTapTitle(int titleId, bool isTap, GameObject titleObject){

        if (isTap) {
            // The story sort is reset to 0 only when isTap is true, which is the value every title
            // button passes.
            SessionData.Set(SessionDataKey.CAMPAIGN_SELECT_STORY_SORT, 0);
        }

        // セッションに選択したタイトルIDを格納する
        SessionData.Set(SessionDataKey.CAMPAIGN_SELECT_TITLE_ID, titleId);

        // The default mode of 1 is used, since no mode is passed here.
        OpenCampaignListPopup(titleId);
    }

    /// <summary>
    /// キャンペーン一覧ポップアップを開く
    /// </summary>
    /// <param name="titleId">キャンペーンID</param>
    /// <param name="mode">ソートタブの選択値</param>
    void OpenCampaignListPopup(int titleId, int mode = 1)
    {
        CampaignPopup campaignPopup = CommonPopupManager.ShowPopup(
			Resources.Load<GameObject>("Prefabs/Popup/CampaignPopup"), () => {
		}).GetComponent<CampaignPopup>();

        // The popup receives both the title ID and the sort tab value.
        campaignPopup.ShowCampaignPopup(titleId, mode);
    }

    private void SetPopupList()
    {
        UIPopupList popupList = sortPullDownBase.GetComponent<UIPopupList>();
        // Clearing first keeps the two labels from being added again on a repeat call.
        popupList.Clear();
        string selectedItemString = "";

        popupList.AddItem(Message.CampaignNearofEndSelectLabel);
        popupList.AddItem(Message.CampaignNewArrivalSelectLabel);

        if (currentSort == SORT.END_DATE)
        {
            selectedItemString = Message.CampaignNearofEndSelectLabel;
        }
        else
        {
            selectedItemString = Message.CampaignNewArrivalSelectLabel;
        }

        // The selected entry comes from currentSort, which SetCampaignList reads from SessionData
        // first.
        popupList.Set(selectedItemString, true);
    }

    /// <summary>
    /// 表示順変更ボタンの処理
    /// </summary>
    public void OnChangePullDown()
    {
        // 選択が変更されていなければ処理をしない
        if (UIPopupList.current.value == "")
        {
            // An empty value is ignored, which leaves the current sort unchanged.
            return;
        }

        // ラベル変更
        sortPullDownBase.Find("Label").GetComponent<UILabel>().text = UIPopupList.current.value;

        // ソート条件の保存（一覧表示でも使用するため）
        if (UIPopupList.current.value == Message.CampaignNearofEndSelectLabel)
        {
            currentSort = SORT.END_DATE;
        }
        else
        {
            // Any value other than the near-of-end label counts as the new-arrival order.
            currentSort = SORT.START_DATE;
        }
        // Saved as an int so the next SetCampaignList restores the same sort.
        SessionData.Set(SessionDataKey.CAMPAIGN_SELECT_TITLE_SORT, (int)currentSort);

        //並び替えの再描画
        GridSort();
    }

    //終了日順の初期設定 
    void SetNearofEndSortIndex() {

        //キーにtitleId、値に表示順の辞書型配列を用意
        cNearofEndSortIndex = new Dictionary<int, int>();
        // The empty dictionary is replaced on the next line by the YEAR_RANGE list.
        IDictionary<int, string> topeTitleList = new Dictionary<int, string>();

        topeTitleList = CampaignTitleListDao.GetCurrentTitleList((int)CampaignTitleListDao.SortType.YEAR_RANGE);

        //list用のカウントを用意
        int count = 0;
        // value(終了日)でソートした順に格納
        foreach (KeyValuePair<int, string> pair in sortStringByValue(topeTitleList)) {
            //keyにタイトルID、valueに表示順を格納
            cNearofEndSortIndex.Add(pair.Key, count++);
        }
    }

    /// <summary>
    /// For example, values "b", "a", "c" for IDs 1, 2, 3 sort ascending to 2, 1, 3, and reversed
    /// give the table {3:0, 1:1, 2:2}.
    /// </summary>
    void SetNewArrivalSortIndex() {
        //キーにtitleId、値に表示順の辞書型配列を用意
        cNewArrivalSortIndex = new Dictionary<int, int>();

        //一時格納させるための配列
        IDictionary<int, string> topeTitleList = new Dictionary<int, string>();

        // Uses the same list the buttons were built from, so every button has a position in this
        // table.
        topeTitleList = campaignList;

        //list用のカウントを用意
        int count = 0;
        // 辞書型から値を代入
        var items = sortStringByValue(topeTitleList);
        //新着順に変更
        items.Reverse();

        // ソートした順に格納
        foreach (KeyValuePair<int, string> pair in items) {
            //keyにタイトルID、valueに表示順を格納
            cNewArrivalSortIndex.Add(pair.Key, count++);
        }
    }

   /// <summary>
   /// string.Compare orders the values as text, so date strings order correctly only if their text
   /// order matches their date order.
   /// </summary>
   List<KeyValuePair<int, string>> sortStringByValue(IDictionary<int, string> dict) {
        //リスト型に変換
        List<KeyValuePair<int, string>> ls = new List<KeyValuePair<int, string>>(dict);
        //valueを元に昇順で並び変え
        ls.Sort((kvp1, kvp2) => string.Compare(kvp1.Value, kvp2.Value));
        return ls;
    }

    /// <summary>
    /// タイトル一覧を並び替える
    /// </summary>
    private void GridSort()
    {
        // This local grid component shadows the Transform field; this.grid is used to reach it.
        UIGrid grid = this.grid.gameObject.GetComponent<UIGrid>();
        //グリッドの再配置
        grid.sorting = UIGrid.Sorting.Custom;
        //終了日順or新着順
        Dictionary<int, int> sortIndex = null;

        if (currentSort == SORT.END_DATE)
        {
            sortIndex = cNearofEndSortIndex;
        }
        else if (currentSort == SORT.START_DATE)
        {
            sortIndex = cNewArrivalSortIndex;
        }

        // キーvalue sortIndexの辞書型から要素を引き出してnullチェック
        if (sortIndex != null)
        {
            // キーと値を引き出し代入
            foreach (KeyValuePair<int, int> pair in sortIndex)
            {
                //keyにtitleIdを指定して検索し記録
                foreach (Transform child in grid.GetChildList()) {
                    // Looks up the button by the title ID parsed from its name; titles in the
                    // table with no button are skipped.
                    if (Convert.ToInt32(child.name) == pair.Key) {

                        // Each title is moved to its target sibling index, and Reposition below
                        // lays the grid out again.
                        child.SetSiblingIndex(pair.Value);
                      
                        break;
                    }
                }
            }
            //再配置
            grid.Reposition();
        }

    }


    //　戻るボタン
    public void OnCloseButton()
    {
        // Both flags are cleared before the popup closes.
        SessionData.Set(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, false);
        SessionData.Set(SessionDataKey.BOOKSHELFPOPUP_OPEN_FLAG, false);

        CommonPopupManager.ClosePopup();
    }
}
