/*
 * Builds a popup that lists prologue tutorials in a grid with two entries per row. Awake copies
 * the serialized scroll panel, confirm popup and background into static fields so the static close
 * methods can reach them. Start hides the scroll panel and runs ShowPopup, which waits for
 * TutorialTitleListDao to load, creates the rows, fills in each displayed title, shows the panel
 * and posts two event logs. Tapping a thumbnail opens its web page in a WebViewPopup. Tapping a
 * title's button finds the title's prologue layout, narrows the scroll panel's clipping and opens
 * the confirm popup, and CloseConfirmPopup undoes those changes.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class SelectPrologueTutorialPanel : MonoBehaviour
{
    [SerializeField]
    private Transform header;
    [SerializeField]
    private Transform scrollPanelTemp;
    [SerializeField]
    private Transform grid;
    [SerializeField]
    private Transform rowBase;
    [SerializeField]
    private Transform titleBase;
    [SerializeField]
    private Transform confirmPopupTemp;
    [SerializeField]
    private Transform hideBackgroundTemp;

    /// <summary>
    /// Static so that CloseConfirmPopup can reach them; the most recently awakened instance sets
    /// the values.
    /// </summary>
    public static Transform scrollPanel;
    public static Transform confirmPopup;
    public static Transform hideBackground;

    // チュートリアル情報リスト
    private Dictionary<int, TutorialTitleListDto> tutorialInfoList;

    /// <summary>
    /// The number of rows to create, set in ShowPopup and read by SetRowLayout.
    /// </summary>
    private int rowCount;
    private void Awake()
    {
        scrollPanel = scrollPanelTemp;
        confirmPopup = confirmPopupTemp;
        hideBackground = hideBackgroundTemp;
    }

    private void Start()
    {
        // The scroll panel stays hidden until the list has loaded and the layout is built.
        ObjectActive(false);
        StartCoroutine(ShowPopup());
    }

    /**
    * チュートリアル一覧ポップアップの表示
    */
    public IEnumerator ShowPopup()
    {
        // The DAO's load must finish before the list is read.
        yield return StartCoroutine(TutorialTitleListDao.Using());
        tutorialInfoList = TutorialTitleListDao.GetTutorialTitleList();

        // A null list leaves the panel hidden and sends no logs.
        if(tutorialInfoList != null)
        {
            int displayTitileCount = TutorialTitleListDao.GetDisplayTitleCount();
            // Example: 5 displayed titles give 5/2+1 = 3 rows. 4 titles also give 3 rows, with the
            // third left empty. With 0 titles rowCount stays 0.
            if(displayTitileCount != 0)
            {
                // 1列に2つずつ入る
                rowCount = displayTitileCount/ 2 + 1;
            }

            // 行数が１以上の時に実行
            if(rowCount > 0)
            {
                // 行の数を追加する
                SetRowLayout();
                

                // count numbers the displayed titles from 1. This local rowCount hides the field
                // and holds the current 1-based row.
                int count = 1;
                int rowCount = 1;
                foreach (var id in tutorialInfoList)
                {
                    // 表示対象のチュートリアルのみレイアウトを追加する
                    if(id.Value.DisplayFlag == 1)
                    {
                        // レイアウトを追加する
                        SetTitleLayout(id.Key,id.Value,rowCount);

                        // After every second displayed title, move to the next row: titles 1 and 2
                        // go in row 1, and 3 and 4 in row 2.
                        if(count%2==0)
                        {
                            rowCount++;
                        }
                        count++;
                    }
                }
            }
            ObjectActive(true);

            // Logs the popup view and a tutorial start event, tagged with the current scene name.
            StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_POPUP_VIEW, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "SelectPrologueTutorial"));
            StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_TUTORIAL, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString(), "SelectPrologueTutorial","", "|status=start_tutorial|"));
        }
    }

    /**
    * 行のレイアウト作成
    */
    public void SetRowLayout()
    {
        // Rows are named "1" to "n" so that SetTitleLayout can find each one by row number.
        for (int i = 1; i <= rowCount; i++)
        {
            var rowObj = Instantiate(rowBase.gameObject, grid);
            rowObj.name = i.ToString();
            rowObj.SetActive(true);
        }
        header.Find("Label").GetComponent<UILabel>().text = Message.TutorialMessage31;
    }

    
    /**
    * タイトルのレイアウト作成
    */
    public void SetTitleLayout(int titleId, TutorialTitleListDto dto, int row)
    {
        // The row named by the row number must have a child called Grid to hold the entries.
        Transform layoutTran = grid.Find(row.ToString() + "/Grid").transform;

        var titleObj = Instantiate(titleBase.gameObject, layoutTran);
        titleObj.name = titleId.ToString();

        // サムネイルテクスチャの設定
        Transform thumbnail = titleObj.transform.Find("Texture");
        var lazyLoadTexture = titleObj.AddComponent<LazyLoadTexture>();
        // When the thumbnail arrives, its loading icon is hidden, it fades in and its shadow is
        // shown.
        lazyLoadTexture.SetUrl(dto.ThumbnailFileName, (texture) =>
        {
            thumbnail.Find("LoadingIcon").gameObject.SetActive(false);
            thumbnail.GetComponent<UITexture>().mainTexture = texture;
            thumbnail.GetComponent<TweenAlpha>().enabled = true;
            thumbnail.Find("Shadow").gameObject.SetActive(true);
        });

        // サムネイルを押したとき
        EventDelegate td = new EventDelegate(this, "OnTapThumbnail");
        // Tapping the thumbnail passes the title's WebviewFileName to OnTapThumbnail as the web
        // page to open.
        td.parameters[0].value = dto.WebviewFileName;
        thumbnail.GetComponent<UIEventTrigger>().onClick.Add(td);
        
        // 概要の設定
        titleObj.transform.Find("Caption").GetComponent<UILabel>().text = dto.Caption;

        // ボタンの設定
        Transform tutorialButton = titleObj.transform.Find("Button");
        tutorialButton.Find("Label").GetComponent<UILabel>().text = Message.TutorialMessage30;

        // ボタンを押したとき
        EventDelegate ed = new EventDelegate(this, "OnTapButton");
        // Tapping the button passes the title id and its list entry to OnTapButton.
        ed.parameters[0].value = titleId;
        ed.parameters[1].value = dto;
        tutorialButton.GetComponent<UIEventTrigger>().onClick.Add(ed);

        titleObj.SetActive(true);
    }

   /**
   * サムネイルを押したときの処理
   */
    private void OnTapThumbnail(string url)
    {
        // Loads the WebViewPopup prefab from Resources and shows it through CommonPopupManager.
        var popup = CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup"));
        var script = popup.GetComponent<WebViewPopup>();
        script.SetUrl(url);
    }

    /**
    * ボタンを選択
    */
    private void OnTapButton(int titleId,TutorialTitleListDto tutorialDto)
    {
        // プロローグを取得する。
        var mTitleLayoutDtoList = MasterDao.MTitlePageDao.GetDtoListTitle(titleId);
        // The first layout of type PROLOGUE is used, and the method returns right after opening
        // the popup.
        foreach (var mTitleLayoutDto in mTitleLayoutDtoList)
        {
            // プロローグの時に表示する
            if (mTitleLayoutDto.Type == MTitleLayoutDto.TYPE.PROLOGUE)
            {
                // 後ろ背景の表示
                hideBackground.gameObject.SetActive(true);
                // スクロールパネルが他に重なるとき隠す
                var panel = scrollPanel.GetComponent<UIPanel>();
                // While the confirm popup is open, the scroll panel uses TextureMask clipping and
                // the same centre and width, but a height of 370 instead of 600.
                panel.clipping = UIDrawCall.Clipping.TextureMask;
                panel.clipRange = new Vector4(0f, -40f, 440f, 370f);
                // 確認ポップアップの表示
                confirmPopup.Find("ConfirmPopup").GetComponent<SelectPrologueTutorialConfirmPopup>().ShowPopup(titleId, mTitleLayoutDto, tutorialDto);
                confirmPopup.gameObject.SetActive(true);
                return;
            }
        }
        // With no prologue layout, only a log line is written and nothing opens.
        Debug.Log("プロローグのデータ取得できないため再生不可");
    }

    /**
     * ポップアップを消す
     */
    public static void CloseConfirmPopup()
    {
        // Restores SoftClip clipping and the taller 600 clip height, then hides the background and
        // the confirm popup.
        scrollPanel.GetComponent<UIPanel>().clipping = UIDrawCall.Clipping.SoftClip;
        hideBackground.gameObject.SetActive(false);
        // ポップアップの縮小大きさが変更あり(メニューバーの大きさ100.0→60.0・ポップアップの大きさ500.0→563.0)
        scrollPanel.GetComponent<UIPanel>().clipRange = new Vector4(0f, -40f, 440f, 600f);
        confirmPopup.gameObject.SetActive(false);
    }

    /**
    * 一時的に表示オブジェクトをオフにする
    */
    private void ObjectActive(bool flag)
    {
        // Only the scroll panel is toggled; the header and other children keep their state.
        scrollPanel.gameObject.SetActive(flag);
    }

    /**
    * ポップアップを閉じる
    */
    public static void ClosePopup()
    {
        // Closes through CommonPopupManager, not by destroying this object directly.
        CommonPopupManager.ClosePopup();
    }

}
