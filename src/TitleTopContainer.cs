/*
 * Builds the title's top screen from master data for the title ID held in session. It creates
 * either a continue button or prologue buttons, plus detail tiles and credit tiles, each cloned
 * from a template child of its grid, and sets up a favorite star on the tab bar. Start does all
 * the building in one pass, and every clone carries its position in mTitlePageDtoList. OnTapObject
 * uses that position to look the entry up again and opens a web view, a movie, a story or an image
 * carousel depending on its type. The continue fields filled in Start are read later by
 * OnTapContinue. The favorite button sends the current flag to the server in a coroutine and shows
 * whichever flag comes back, with isDone blocking a second request until the first one ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// タイトルトップ画面の制御
/// </summary>
public class TitleTopContainer : MonoBehaviour {

    //Masterとか
    private MTitleDto mMTitleDto;
    /// <summary>
    /// Layout entries for the title, in master order; every created tile stores its loop index into
    /// this list, so the list must not be reordered or replaced after Start.
    /// </summary>
    private IList<MTitleLayoutDto> mTitlePageDtoList;

    //Grid
    private Transform mPrologueButtonGrid;
    /// <summary>
    /// Template objects that each Create method clones; they start as children of their grids and
    /// are moved out and hidden at the end of Start.
    /// </summary>
    private GameObject mPrologueButtonBase;
    private Transform mDetailGrid;
    private GameObject mDetailBase;
    private Transform mCreditGrid;
    private GameObject mCreditBase;

    //チュートリアルのら概要状態を判断
    private int mContinueScenarioId;
    /// <summary>
    /// Continuation state is read from UserDao only when the title has a saved continuation;
    /// otherwise every field stays 0, and a scenario id of 0 is what disables the continue button.
    /// </summary>
    private int mContinueGstoryId;
    private int mContinueStoryTypeId;
    private int mContinueChapterStoryTypeId;

    private Transform favoriteButton;
    //作品お気に入り登録管理
    private int favorite;
    /// <summary>
    /// Compared against the flag from UserDao and from the server reply to pick the star sprite;
    /// any value other than FAVORITE_ON shows the off star.
    /// </summary>
    private const int FAVORITE_ON = 1;
    private const int FAVORITE_OFF = 0;
    /// <summary>
    /// Set while a favorite request is running, so repeated taps are dropped until FavoriteTask
    /// clears it.
    /// </summary>
    bool isDone = false;

    /// <summary>
    /// ①-1　タイトル情報取得、　エラー(処理中断)
    /// </summary>
    void Start()
    {
        //セッション情報　包括　復帰
        int titleId = SessionData.Get(SessionDataKey.TITLE_SCENE_TITLE_ID, 0);
        // A missing ID is logged and replaced by 1 so the screen can still be built.
        if (titleId == 0)
        {
            Debug.LogError("SessionDataKey.TITLE_SCENE_TITLE_IDにID設定して遷移して下さい");
            titleId = 1;
            Debug.LogError("今はとりあえずID1として動かします");
        }
        mMTitleDto = MasterDao.MTitleDao.GetDto(titleId);
        mTitlePageDtoList = MasterDao.MTitlePageDao.GetDtoListTitle(titleId);

        // An unknown title or an empty layout list sends the user to the error scene before any UI
        // object is looked up or created.
        if (mMTitleDto == null || mTitlePageDtoList == null || mTitlePageDtoList.Count <= 0)
        {
            StartCoroutine(CommonSceneManager.ErrorScene());
            return;
        }

        //基本オブジェクトの紐付け
        mPrologueButtonGrid = transform.Find("PrologueButtonGrid");
        // Each template is found by name under its grid, so the prefab must keep these child names
        // or Start fails here.
        mPrologueButtonBase = mPrologueButtonGrid.Find("PrologueButtonBase").gameObject;
        mDetailGrid = transform.Find("DetailGrid");
        mDetailBase = mDetailGrid.Find("DetailBase").gameObject;
        mCreditGrid = transform.Find("CreditGrid");
        mCreditBase = mCreditGrid.Find("CreditBase").gameObject;

        // With a saved continuation, a single continue button is shown and the prologue entries in
        // the loop below are skipped, so the prologue grid holds one kind or the other.
        if (UserDao.isTitleContinue(titleId))
        {
            mContinueScenarioId = UserDao.GetTitleContinueScenario(titleId);
            mContinueGstoryId = UserDao.GetTitleContinueGstory(titleId);
            mContinueStoryTypeId = UserDao.GetTitleContinueStoryTypeId(titleId);
            mContinueChapterStoryTypeId = UserDao.GetTitleContinueChapterStoryTypeId(titleId);
            CreateContinueButton();
        }

        //表示要素の作成、④-1　タイトルレイアウトによってそれぞれ生成
        int i = 0;
        foreach (MTitleLayoutDto titlePageDto in mTitlePageDtoList)
        {
            if (titlePageDto.Type == MTitleLayoutDto.TYPE.PROLOGUE)
            {
                if(!UserDao.isTitleContinue(titleId))
                {   //チュートリアルの概要ではない場合
                    CreatePrologueButton(i, titlePageDto);
                }
            }
            else if (titlePageDto.Type == MTitleLayoutDto.TYPE.TITLE_DETAIL ||
                     titlePageDto.Type == MTitleLayoutDto.TYPE.TITLE_MOVIE ||
                     titlePageDto.Type == MTitleLayoutDto.TYPE.TITLE_WEBVIEW)
            {
                CreateDetail(i, titlePageDto);
            }
            else if (titlePageDto.Type == MTitleLayoutDto.TYPE.TITLE_CREDIT)
            {
                CreateCredit(i, titlePageDto);
            }
            i++;
        }

        // The star button lives outside this container, on the control panel's tab bar, and is
        // found by its full scene path.
        favorite = UserDao.GetFavoriteFlag(titleId);
        favoriteButton = GameObject.Find("UIRoot/MainCamera/ControllPanel/Tabs/FavoriteButton").transform;
        CreateFavoriteButton();

        //表示要素の作成、プレハブは非アクティブ化して管理してるので削除
        mPrologueButtonBase.transform.parent = transform;
        mPrologueButtonBase.SetActive(false);
        mDetailBase.transform.parent = transform;
        mDetailBase.SetActive(false);
        mCreditBase.transform.parent = transform;
        mCreditBase.SetActive(false);

        //グリッド、テーブルの整列
        mPrologueButtonGrid.GetComponent<UIGrid>().Reposition();
        mDetailGrid.GetComponent<UIGrid>().Reposition();
        GetComponent<UITable>().Reposition();
    }

    /// <summary>
    /// ①-2　項目生成　つづきから
    /// </summary>
    void CreateContinueButton()
    {
        GameObject createObject = Instantiate(mPrologueButtonBase, mPrologueButtonGrid);

        //ボタンスプライト取得
        UISprite buttonSprite = createObject.GetComponent<UISprite>();
        //つづきから項目
        GameObject continueTitleLabel = createObject.transform.Find("ContinueTitleLabel").gameObject;

        //イベント要素の格納用
        createObject.name = "0";
        // The tap handler takes no parameters; OnTapContinue reads the continuation fields instead
        // of an index, and the button is named "0" rather than the "100+index" form of prologue
        // buttons.
        EventDelegate clickEvent = new EventDelegate(this, "OnTapContinue");
        createObject.GetComponent<UIEventTrigger>().onClick.Add(clickEvent);

        //テキスト文章
        createObject.transform.Find("Label").GetComponent<UILabel>().text = Message.StoryContinue;

        // With no scenario to continue, the collider is disabled so the button cannot be tapped,
        // and it is drawn grey with white text instead of the title colors.
        if (mContinueScenarioId == 0)
        {
            createObject.GetComponent<BoxCollider>().enabled = false;
            continueTitleLabel.SetActive(false);
            createObject.GetComponent<UISprite>().color = Color.gray;
            createObject.transform.Find("Label").GetComponent<UILabel>().color = Color.white;
            createObject.transform.Find("Frame").GetComponent<UISprite>().color = Color.white;
        }
        else
        {
            // An empty scenario name hides the subtitle line; otherwise the name is formatted with
            // Message.ContinueSenarioNameLabel and prefixed with TextColor1Str.
            string continueScenarioName = UserDao.GetContinueScenarioName(SessionData.Get(SessionDataKey.TITLE_SCENE_TITLE_ID, 0));
            if (continueScenarioName == "")
            {
                continueTitleLabel.SetActive(false);
            }
            else
            {
                continueTitleLabel.GetComponent<UILabel>().text = mMTitleDto.TextColor1Str +
                    string.Format(Message.ContinueSenarioNameLabel, continueScenarioName);
            }

            createObject.GetComponent<UISprite>().color = mMTitleDto.BgColor4;
            createObject.transform.Find("Label").GetComponent<UILabel>().color = mMTitleDto.TextColor2;
            createObject.transform.Find("Frame").GetComponent<UISprite>().color = mMTitleDto.TextColor2;
        }
    }



    /// <summary>
    /// ①-3　項目生成　プロローグ系
    /// </summary>
    /// <param name="index"></param>
    /// <param name="titlePageDto"></param>
    void CreatePrologueButton(int index, MTitleLayoutDto titlePageDto)
    {
        // Only PROLOGUE entries are accepted; any other type is logged and no button is made.
        if (titlePageDto.Type != MTitleLayoutDto.TYPE.PROLOGUE)
        {
            Debug.LogError("ERROR");
            return;
        }

        GameObject createObject = Instantiate(mPrologueButtonBase, mPrologueButtonGrid);

        {//イベント要素の格納用
            // Prologue buttons are named 100 plus the layout index, so entry 2 becomes "102",
            // which keeps them apart from the continue button named "0".
            createObject.name = (100 + index).ToString();
        }
        {   //つづきからは不要なので、非表示にしてる
            GameObject continueTitleLabel = createObject.transform.Find("ContinueTitleLabel").gameObject;
            continueTitleLabel.SetActive(false);
        }

        {//イベント要素の格納用
            // The delegate's two parameters are filled with the layout index and the clone itself,
            // matching OnTapObject(int, GameObject).
            EventDelegate clickEvent = new EventDelegate(this, "OnTapObject");
            clickEvent.parameters[0].value = index;
            clickEvent.parameters[1].value = createObject;

            UIEventTrigger trigger = createObject.GetComponent<UIEventTrigger>();
            trigger.onClick.Add(clickEvent);

            // Drag start and drag end on the button are forwarded to the scene controller's
            // OnDragStart and FricChangeTab, so a swipe that begins on a button still reaches
            // them.
            TitleSceneController sceneController = GameObject.Find("Controller").gameObject.GetComponent<TitleSceneController>();
            EventDelegate dragStartEvent = new EventDelegate(sceneController, "OnDragStart");
            trigger.onDragStart.Add(dragStartEvent);

            EventDelegate dragOutEvent = new EventDelegate(sceneController, "FricChangeTab");
            trigger.onDragEnd.Add(dragOutEvent);
        }

        {
            //テキスト名前
            createObject.transform.Find("Label").GetComponent<UILabel>().text = titlePageDto.Name;
            //色々丸めてオブジェクトに格納
            createObject.GetComponent<UISprite>().color = mMTitleDto.BgColor4;
            createObject.transform.Find("Label").GetComponent<UILabel>().color = mMTitleDto.TextColor2;
            createObject.transform.Find("Frame").GetComponent<UISprite>().color = mMTitleDto.TextColor2;
        }
    }

    /// <summary>
    /// ①-3　項目生成　おまけ・詳細・プレイ動画
    /// </summary>
    /// <param name="index"></param>
    /// <param name="titlePageDto"></param>
    void CreateDetail(int index, MTitleLayoutDto titlePageDto)
    {
        GameObject createObject = Instantiate(mDetailBase, mDetailGrid);

        {//イベント要素の格納用
            // Detail, movie and web-view tiles share this grid and are named by their plain layout
            // index.
            createObject.name = index.ToString();
            EventDelegate clickEvent = new EventDelegate(this, "OnTapObject");
            clickEvent.parameters[0].value = index;
            clickEvent.parameters[1].value = createObject;

            UIEventTrigger trigger = createObject.GetComponent<UIEventTrigger>();
            trigger.onClick.Add(clickEvent);

            TitleSceneController sceneController = GameObject.Find("Controller").gameObject.GetComponent<TitleSceneController>();
            EventDelegate dragStartEvent = new EventDelegate(sceneController, "OnDragStart");
            trigger.onDragStart.Add(dragStartEvent);

            EventDelegate dragOutEvent = new EventDelegate(sceneController, "FricChangeTab");
            trigger.onDragEnd.Add(dragOutEvent);
        }

        createObject.GetComponent<UISprite>().color = mMTitleDto.BgColor2;
        createObject.transform.Find("Label").GetComponent<UILabel>().text = titlePageDto.Name;
        createObject.transform.Find("Label").GetComponent<UILabel>().color = mMTitleDto.TextColor2;
        createObject.transform.Find("Frame").GetComponent<UISprite>().color = mMTitleDto.TextColor2;

        //画像の読み込み
        createObject.AddComponent<LazyLoadTexture>().SetUrl(titlePageDto.ImgUrl,(Texture2D texture) =>
        {
            // When the image arrives, the Texture child gets it with alpha set to 0, and its
            // TweenAlpha is enabled to animate from there.
            UITexture uiTexture = createObject.transform.Find("Texture").GetComponent<UITexture>();
            uiTexture.mainTexture = texture;
            uiTexture.alpha = 0;
            createObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        });
    }

    /// <summary>
    /// ①-3　項目生成　クレジット
    /// </summary>
    /// <param name="index"></param>
    /// <param name="titlePageDto"></param>
    void CreateCredit(int index, MTitleLayoutDto titlePageDto)
    {
        // Credit tiles get a tap handler but, unlike prologue and detail tiles, no drag handlers.
        GameObject createObject = Instantiate(mCreditBase, mCreditGrid);

        {//イベント要素の格納用
            createObject.name = index.ToString();
            EventDelegate clickEvent = new EventDelegate(this, "OnTapObject");
            clickEvent.parameters[0].value = index;
            clickEvent.parameters[1].value = createObject;
            createObject.GetComponent<UIEventTrigger>().onClick.Add(clickEvent);
        }

        createObject.GetComponent<UISprite>().color = mMTitleDto.BgColor2;
        createObject.transform.Find("Label").GetComponent<UILabel>().text = titlePageDto.Name;
        createObject.transform.Find("Label").GetComponent<UILabel>().color = mMTitleDto.TextColor2;
        createObject.transform.Find("Frame").GetComponent<UISprite>().color = mMTitleDto.TextColor2;

        //画像読み込み
        createObject.AddComponent<LazyLoadTexture>().SetUrl(titlePageDto.ImgUrl, (Texture2D texture) =>
        {
            UITexture uiTexture = createObject.transform.Find("Texture").GetComponent<UITexture>();
            uiTexture.mainTexture = texture;
            uiTexture.alpha = 0;
            createObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
        });
    }

    void CreateFavoriteButton()
    {
        // The star and the tab frame both take TextColor1, and the sprite reflects the stored flag
        // before any request is made.
        UISprite sprite = favoriteButton.GetComponent<UISprite>();
        sprite.color = mMTitleDto.TextColor1;
        GameObject.Find("UIRoot/MainCamera/ControllPanel/Tabs/Frame").GetComponent<UISprite>().color = mMTitleDto.TextColor1;

        if (favorite == FAVORITE_ON)
        {
            sprite.spriteName = "icon_star_on";
        }
        else
        {
            sprite.spriteName = "icon_star_off";
        }

        EventDelegate clickEvent = new EventDelegate(this, "OnTapFavoriteButton");
        favoriteButton.GetComponent<UIEventTrigger>().onClick.Add(clickEvent);
    }

    #region イベント
    /// <summary>
    /// ④-1　再生系　画像　　、 ②-3、4　湧出オブジェクトが参照
    /// </summary>
    /// <param name="index"></param>
    /// <param name="tapObject"></param>
    public void OnTapObject(int index, GameObject tapObject)
    {
        // index is the layout position stored when the tile was created, so this reads back
        // exactly the entry the tile was built from.
        MTitleLayoutDto titlePageDto = this.mTitlePageDtoList[index];

        // Web-view and credit entries both open the same popup, using the entry's File value as
        // the URL.
        if (titlePageDto.Type == MTitleLayoutDto.TYPE.TITLE_WEBVIEW ||
            titlePageDto.Type == MTitleLayoutDto.TYPE.TITLE_CREDIT)
        {
            //webview系のポップアップ
            GameObject webViewPopupPrefab = Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup");
            CommonPopupManager.ShowPopup(webViewPopupPrefab, null).GetComponent<WebViewPopup>().SetUrl(titlePageDto.File);
        }
        else if (titlePageDto.Type == MTitleLayoutDto.TYPE.TITLE_MOVIE)
        {
            // This plays the TITLE_MOVIE entry whose button was tapped. An empty path returns
            // without opening anything.
            string pathUrl = MasterDao.SetPathUrl(titlePageDto.File, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
            // This read falls back to 1 when the session has no ID, and the ID is passed to the
            // movie panel as a string.
            int titleId = SessionData.Get(SessionDataKey.TITLE_SCENE_TITLE_ID, 1);
            if (pathUrl == "")
            {
                return;
            }
            // TitleScene is stored under MOVIE_RETURN_SCENE before the movie panel opens.
            SessionData.Set(SessionDataKey.MOVIE_RETURN_SCENE, SceneName.TitleScene);
            GameObject moviePlayPopupPrefab = Resources.Load<GameObject>("Prefabs/Panel/DownloadMoviePanel");
            CommonPopupManager.ShowPopup(moviePlayPopupPrefab, null).
                GetComponent<DownloadMoviePanel>().LocalMoviePlay(pathUrl, titleId.ToString());
        }
        else if (titlePageDto.Type == MTitleLayoutDto.TYPE.PROLOGUE)
        {
            // For a prologue, the File field is parsed as a gstory id; 0 means no story and the
            // tap does nothing.
            int gstoryId = int.Parse(titlePageDto.File);
            if (gstoryId == 0)
            {
                return;
            }

            SessionData.Set(SessionDataKey.STORY_GSTORY_ID, gstoryId);

            // The gstory id goes into session before the StoryScene load starts.
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
        }
        else if (titlePageDto.Type == MTitleLayoutDto.TYPE.TITLE_DETAIL)
        {
            //ここはカルーセル
            IList<string> detailUrlStrs = new List<string>();
            // i walks the whole layout list while detailUrlStrs grows only on TITLE_DETAIL
            // entries; when i reaches the tapped index, index2 takes the position of the newest
            // URL. With layout [PROLOGUE, DETAIL, MOVIE, DETAIL] and index 3, two URLs are
            // collected by then, so index2 is 1 and the carousel opens on the second image.
            int i = 0;
            int index2 = 0;

            foreach (MTitleLayoutDto dto in this.mTitlePageDtoList)
            {
                if (dto.Type == MTitleLayoutDto.TYPE.TITLE_DETAIL)
                {
                    detailUrlStrs.Add(MasterDao.SetPathUrl(dto.File, MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0));
                }

                if (i == index)
                {
                    index2 = detailUrlStrs.Count - 1;
                }
                i++;
            }

            //値渡して開いて
            GameObject imgPopupPrefab = Resources.Load<GameObject>("Prefabs/Popup/ImgPopup");
            // Every detail image URL goes to the popup, with index2 as the one shown first.
            CommonPopupManager.ShowPopup(imgPopupPrefab, null).GetComponent<ImgPopup>().SetTextures(detailUrlStrs, index2);
        }
    }

    /// <summary>
    /// ②-2項目イベント　　タップ時
    /// </summary>
    public void OnTapContinue()
    {
        // Returns without changing session or scene when no scenario is saved.
        if (mContinueScenarioId == 0)
        {
            return;
        }
        MGstoryDto gstoryDto = MasterDao.MGstoryDao.GetDto(mContinueGstoryId);

        // Both the continuation and its story-type session values are set before the StoryScene
        // load starts.
        StoryHelper.SetContinueSession(mContinueGstoryId, mContinueScenarioId);
        StoryHelper.SetSpecialStorySession(mContinueStoryTypeId, mContinueChapterStoryTypeId);

        StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
    }


    public void OnTapFavoriteButton()
    {
        if (isDone)
        {
            Debug.Log("WAIT FOR REGISTRAITION");
            return;
        }
        isDone = true;
        StartCoroutine(FavoriteTask());
    }

    IEnumerator FavoriteTask()
    {
        // The help page opens only when this check on PUSH_NOTICE_INFO_FLAG fails, and the flag is
        // then stored as "1" before the popup is shown.
        if (!SolteDor.VCPermanentData.HasKeyAndNullOrEmptyCheck("PUSH_NOTICE_INFO_FLAG"))
        {
            SolteDor.VCPermanentData.SetData("PUSH_NOTICE_INFO_FLAG", "1");
            //webview系のポップアップ
            GameObject webViewPopupPrefab = Resources.Load<GameObject>("Prefabs/Popup/WebViewPopup");
            CommonPopupManager.ShowPopup(webViewPopupPrefab, null).GetComponent<WebViewPopup>().SetUrl("/webview/help_info.php?tf=71cGVzaF9vb2RpY3VeaX5nbw");
        }

        int titleId = SessionData.Get(SessionDataKey.TITLE_SCENE_TITLE_ID, 0);

        Dictionary<string, object> data = new Dictionary<string, object>();
        // The current flag is sent as it stands, and the returned FavoriteUpdateDao.FavoriteFlag
        // then becomes the local value, so the star shows the server's answer rather than a
        // locally flipped one.
        data.Add("favorite_flag", favorite.ToString());
        data.Add("title_id", titleId.ToString());
        yield return StartCoroutine(FavoriteUpdateDao.Using("/api/title_favorite_api.php", data));

        favorite = FavoriteUpdateDao.FavoriteFlag;

        UISprite sprite = favoriteButton.GetComponent<UISprite>();
        if (favorite == FAVORITE_ON)
        {
            sprite.spriteName = "icon_star_on";
        }
        else
        {
            sprite.spriteName = "icon_star_off";
        }
        // isDone is cleared only after the reply has been applied, which lets OnTapFavoriteButton
        // start a new request.
        isDone = false;
    }
    #endregion
}
