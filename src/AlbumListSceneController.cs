/*
 * Shows the album title list as a sortable grid of buttons and opens the album-list and
 * story-detail popups from it, using SessionData to carry state between scenes and popups. Awake
 * resets or restores session flags, may open a story-detail popup straight away, and then starts
 * StartTask, which waits for the album title data before SetTitleList fills the sort pulldown.
 * Setting the pulldown's value makes OnChangePullDown rebuild the grid from AlbumTitleDto in the
 * chosen order. Closing one popup can lead to another through the session flags read in the popup
 * callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class AlbumListSceneController : MonoBehaviour
{
    /// <summary>
    /// ソート種別
    /// </summary>
    public enum SORT
    {
        /// <summary> 新しい物語順 </summary>
        NEWEST = 0,
        /// <summary> 公開日が新しい順 </summary>
        OLDEST = 1
    }

    /// <summary> スクロールパネル </summary>
    [SerializeField]
    private Transform scrollPanel;

    /// <summary> ソートプルダウンメニューの配置先 </summary>
    [SerializeField]
    private Transform SortPullDownBase;

    /// <summary> タイトル一覧配置スペース </summary>
    private Transform titleGrid;

    /// <summary> ソートプルダウンメニューのTransform </summary>
    private Transform SortPullDown;

    /// <summary> アルバム一覧言語対応 </summary>
    private readonly string[] sortNameSet = { Message.NewStorySortLabel, Message.ReleaseSortLabel };

    /// <summary> ソートメニュー表示用リスト </summary>
    private List<string> sortNameList;

    /// <summary> 
    /// 現在ソートID     
    /// SORT.NEWEST アルバム一覧がストーリー新着順
    /// SORT.OLDEST アルバム一覧がタイトル公開順
    /// </summary>
    private int currentSortId;

    /// <summary>
    /// ソートプルダウンメニューの表示名称
    /// </summary>
    private UIPopupList sortNamePullDown;

    /// <summary>
    /// ロード中アニメーションUI
    /// </summary>
    private static LoadingPanel LoadingPanel;

    /// <summary>
    /// Runs the shared scene setup, logs the screen view and wires the pulldown before StartTask
    /// loads data, so a story-detail popup opened here appears before the title list is built.
    /// </summary>
    void Awake()
    {
        CommonSceneManager.AwakeScene(Message.AlbumSceneName, SelectedFooterButtonType.NONE, true); // シーン起動時共通処理

        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_SCREEN_VIEW, "AlbumListScene", "", "", ""));

        // ロード中アニメーションUI作成（1個だけ）
        if (LoadingPanel == null)
        {
            GameObject Loading = new GameObject("Loading");
            LoadingPanel = Loading.AddComponent<LoadingPanel>();
        }

        // ソートプルダウンメニューの設定
        SortPullDown = SortPullDownBase.transform.Find("SortPullDown");
        SortPullDownBase.transform.Find("AlbumIcon/TitleLabel").GetComponent<UILabel>().text = Message.AlbumTitleLabel;
        EventDelegate.Add(SortPullDown.GetComponent<UIPopupList>().onChange, new EventDelegate.Callback(OnChangePullDown));

        // Cleared on each entry so popup callbacks from an earlier visit cannot trigger a story
        // play or reopen the album list popup.
        SessionData.Set(SessionDataKey.ALBUM_CONTROLL_STORY_PLAY_FLAG, false);
        SessionData.Set(SessionDataKey.ALBUM_OPEN_POPUP_FLAG, false);

        // SessionData から取得した情報に基づき表示状態を復元
        titleGrid = scrollPanel.Find("TitleGrid");
        sortNameList = new List<string>();
        // Both branches reopen the story-detail popup for a stored story id; they differ only in
        // which flag was raised and whether the id comes from GSTORY_ID or MOVIE_GSTORY_ID. The
        // flag is reset to 0 so the popup is not reopened on the next entry.
        if (SessionData.Get(SessionDataKey.STORY_DETAIL_POPUP_FLAG, 0) == 1)
        {   // タイトルTOP画面からのアルバム一覧画面再表示
            currentSortId = SessionData.Get<int>(SessionDataKey.ALBUM_TITLE_SELECT_SORT_ID);

            // 物語詳細画面を直接表示
            SessionData.Set(SessionDataKey.STORY_DETAIL_POPUP_FLAG, 0);
            SessionData.Set(SessionDataKey.ALBUM_SELECT_GSTORY_ID, SessionData.Get<int>(SessionDataKey.GSTORY_ID));
            SessionData.Set(SessionDataKey.ALBUM_DETAIL_POPUP_FLAG, true);
            OpenStoryDetailPopup();
        }
        else if (SessionData.Get(SessionDataKey.STORY_DETAIL_POPUP_FROM_MOVIE_FLAG, 0) == 1)
        {   // タイトルTOP画面からのアルバム一覧画面再表示
            currentSortId = SessionData.Get<int>(SessionDataKey.ALBUM_TITLE_SELECT_SORT_ID);

            // 物語詳細画面を直接表示
            SessionData.Set(SessionDataKey.STORY_DETAIL_POPUP_FROM_MOVIE_FLAG, 0);
            SessionData.Set(SessionDataKey.ALBUM_SELECT_GSTORY_ID, SessionData.Get<int>(SessionDataKey.MOVIE_GSTORY_ID));
            SessionData.Set(SessionDataKey.ALBUM_DETAIL_POPUP_FLAG, true);
            OpenStoryDetailPopup();
        }
        else
        {
            // A plain entry resets the stored filter to 0 and tab to 1.
            SessionData.Set(SessionDataKey.ALBUM_SELECT_FILTER_ID, 0);
            SessionData.Set(SessionDataKey.ALBUM_SELECT_TAB, 1);
        }

        // Overwrites any value set above; the stored sort id wins in every branch and defaults to
        // 0 when none is stored.
        currentSortId = SessionData.Get(SessionDataKey.ALBUM_TITLE_SELECT_SORT_ID, 0);
        StartCoroutine(StartTask());
    }

    /// <summary>
    /// SortPullDown呼び出しメソッド：ソート機能（ソートリスト）
    /// </summary>
    public void OnChangePullDown()
    {

        // An empty selection is ignored, leaving the grid as it is.
        if (UIPopupList.current.value == "")
        {
            return;
        }

        // Maps the selected label back to its position; an unknown label gives -1, which becomes 0
        // (NEWEST). For example, choosing the second label gives 1, so the grid is built from the
        // reversed title list.
        currentSortId = sortNameList.IndexOf(UIPopupList.current.value);
        currentSortId = (currentSortId < 0) ? 0 : currentSortId; // 表示対象が存在しない時

        SessionData.Set(SessionDataKey.ALBUM_TITLE_SELECT_SORT_ID, currentSortId);

        // Existing buttons are removed first; without this each sort change would add a second set
        // of buttons to the grid.
        NGUITools.DestroyChildren(titleGrid);

        SORT sortid = (SORT)currentSortId;
        List<int> titleIdList = null;
        switch (sortid)
        {
            case SORT.NEWEST:
                titleIdList = AlbumTitleDto.TitleIdList;
                break;

            case SORT.OLDEST:
                titleIdList = AlbumTitleDto.GetReverseTitleIdList();
                break;

            default:
                SessionData.Set(SessionDataKey.ALBUM_TITLE_SELECT_SORT_ID, 0);
                titleIdList = AlbumTitleDto.TitleIdList;
                break;
        }

        // Each title gets one button, given its label data from the introduction-label master
        // (CreateTitleButton treats a null label as no label).
        foreach (int titleId in titleIdList)
        {
            CreateTitleButton(MasterDao.MTitleDao.GetDto(titleId), MasterDao.MTitleIntroductionLabelDao.GetDto(titleId));
        }

        scrollPanel.Find("TitleGrid").GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// A coroutine so the title master load finishes before SetTitleList reads AlbumTitleDto;
    /// StartScene is started without waiting for it.
    /// </summary>
    private IEnumerator StartTask()
    {
        // アルバムタイトルマスタ取得（サーバー負荷軽減のため順次実行）
        yield return StartCoroutine(AlbumTitleDao.Using());

        StartCoroutine(CommonSceneManager.StartScene()); // ボイス情報取得 背景音楽再生 サーバー状態の確認と次シーン遷移
        SetTitleList();
    }

    /// <summary>
    /// ・アルバムタイトル一覧設定
    /// </summary>
    private void SetTitleList()
    {
        // The popup is emptied and refilled on every call because StartTask can run more than once
        // in the scene's life, for example after the story-detail popup closes.
        sortNamePullDown = SortPullDown.GetComponent<UIPopupList>(); // ソートプルダウンメニュー取得
        sortNamePullDown.Clear(); // リスト格納
        sortNameList.Clear(); // リスト格納

        string initValue = "";

        // プルダウンメニューの表示（項目名称）
        foreach (string sortName in sortNameSet)
        {
            sortNamePullDown.AddItem(sortName); // 実表示用
            sortNameList.Add(sortName); // 呼出用
        }

        initValue = sortNameList[currentSortId]; // 現在ソート種別を名称に変換して取得        
        // The true argument asks the popup to notify its onChange listeners, which is how
        // OnChangePullDown fills the grid with the restored sort.
        sortNamePullDown.Set(initValue, true); // 現在ソート名称を設定
        scrollPanel.Find("TitleGrid").GetComponent<UIGrid>().Reposition();

        // After the grid is built, the album-list popup takes precedence over the story-detail
        // popup when both flags are set.
        if (SessionData.Get<bool>(SessionDataKey.ALBUM_OPEN_POPUP_FLAG))
        {
            OnTapTitle(SessionData.Get<int>(SessionDataKey.ALBUM_SELECT_TITLE_ID));
        }
        else if (SessionData.Get<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG))
        {
            OpenStoryDetailPopup();
        }
    }


    /// <summary>
    /// ・物語詳細画面を開く
    /// </summary>
    private void OpenStoryDetailPopup()
    {
        // Records that the story detail was opened from this scene before the popup appears.
        EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_ALBUM_LIST_SCENE_CONTROLLER);

        // Cleared before showing so the popup can set it again to ask for a fresh story-detail
        // popup.
        SessionData.Set(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG, false);
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup"), () =>
        {
            // On close, unless another story detail was requested or a story is to be played, the
            // list is reloaded with the album-list popup reopening for the stored title id.
            if (!SessionData.Get<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG))
            {
                if (!SessionData.Get<bool>(SessionDataKey.ALBUM_CONTROLL_STORY_PLAY_FLAG))
                {
                    currentSortId = SessionData.Get<int>(SessionDataKey.ALBUM_TITLE_SELECT_SORT_ID);
                    SessionData.Set(SessionDataKey.ALBUM_OPEN_POPUP_FLAG, true);         // ポップアップを開くフラグを投げる
                    StartCoroutine(StartTask());
                }
            }
        }).GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(SessionData.Get(SessionDataKey.ALBUM_SELECT_GSTORY_ID, 0)); // ポップアップ呼び出し
    }


    /// <summary>
    /// アルバムタイトル情報をUIパーツに設定
    /// </summary>
    /// <param name="titleDto">アルバムタイトル情報</param>
    /// <param name="titleLabelDto">アルバムタイトル付箋ラベル</param>
    private void CreateTitleButton(MTitleDto titleDto, MTitleIntroductionLabelDto titleLabelDto)
    {
        // The hidden template under the scroll panel is cloned into the grid and activated; the
        // clone is named by its title id.
        GameObject titleButtonBase = scrollPanel.Find("TitleButtonBase").gameObject;
        GameObject titleObject = Instantiate(titleButtonBase, titleGrid); // シーンにプレハブを追加
        titleObject.name = titleDto.TitleId.ToString();
        titleObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        titleObject.SetActive(true);

        titleObject.transform.Find("TitleText").GetComponent<UILabel>().text = titleDto.Name; // 表示名称設定

        titleObject.transform.Find("GradationSprite").GetComponent<UISprite>().color = titleDto.BgColor1; // グラデーションのスプライトカラー設定

        // The label sprite is shown only when label data exists, and hidden otherwise.
        Transform introductionSprite = titleObject.transform.Find("TitleTexture/IntroductionSprite"); // 「最新話無料」等の付箋ラベル

        if (titleLabelDto != null)
        {
            introductionSprite.gameObject.SetActive(true);
            introductionSprite.GetComponent<UISprite>().color = titleLabelDto.BgColor; // 最新話無料等の付箋ラベル
            introductionSprite.Find("Label").GetComponent<UILabel>().text = titleLabelDto.Label; // 表示名称設定
            introductionSprite.Find("Label").GetComponent<UILabel>().color = titleLabelDto.TextColor; // テキスト色設定
        }
        else
        {
            introductionSprite.gameObject.SetActive(false);
        }

        // The delegate binds OnTapTitle by name, and its first parameter is fixed to this title's
        // id, so each button opens its own title.
        EventDelegate d = new EventDelegate(this, "OnTapTitle");
        d.parameters[0].value = titleDto.TitleId;
        titleObject.transform.Find("Button").GetComponent<UIEventTrigger>().onClick.Add(d);

        // 画像が表示されるまでの画像一時表示領域
        titleObject.AddComponent<LazyLoadTexture>().
            SetUrl(titleDto.ImgUrl, (Texture2D texture) =>
            {
                titleObject.transform.Find("TitleTexture/Texture").GetComponent<UITexture>().mainTexture = texture;
            });

        titleObject.AddComponent<LazyLoadTexture>().
            SetUrl(titleDto.IntroImgUrl, (Texture2D texture) =>
            {
                titleObject.transform.Find("TitleTexture/Loading").gameObject.SetActive(false);
                titleObject.transform.Find("TitleTexture").GetComponent<UITexture>().mainTexture = texture;
                titleObject.transform.Find("TitleTexture").GetComponent<TweenAlpha>().enabled = true;
            });
    }

    /// <summary>
    /// アルバム一覧ポップアップを開く
    /// </summary>
    /// <param name="titleId">アルバムタイトルID</param>
    private void OpenAlbumListPopup(int titleId)
    {
        // The loading animation is shown above the popup at depth 500 and is hidden when the popup
        // closes.
        LoadingPanel.Visible(700); // ローディングアニメーション開始
        LoadingPanel.gameObject.GetComponent<UIPanel>().depth = 500;
        CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/AlbumListPopup"),
            () =>
        {
            LoadingPanel.Invisibul(); // ローディングアニメーション終了
            // The album-list popup can ask for a story-detail popup through this flag once it
            // closes.
            if (SessionData.Get<bool>(SessionDataKey.STORY_DETAIL_POPUP_OPEN_FLAG))
            {
                OpenStoryDetailPopup();
            }
        }).GetComponent<AlbumListPopup>().SetAlbumList(currentSortId, titleId);
    }

    /// <summary>
    /// アルバム一覧ポップアップ起動処理
    /// </summary>
    /// <param name="titleId">アルバムタイトルID</param>
    private void OnTapTitle(int titleId)
    {
        // Stored so SetTitleList can reopen this same title's popup after a story-detail popup
        // closes.
        SessionData.Set(SessionDataKey.ALBUM_SELECT_TITLE_ID, titleId);
        OpenAlbumListPopup(titleId);
    }

    void OnDestroy()
    {
        // Title data is reset when the scene is destroyed, so the next entry loads it again in
        // StartTask.
        AlbumTitleDao.Reset();
    }
}
