/*
 * Runs a script engine in novel mode inside a Unity scene. Awake installs config and
 * story-resource singletons, and OnEngineStart routes the engine's callbacks to handlers here.
 * When a script is about to load, its file is downloaded unless bulk data covers it. After the
 * load, shared materials are fetched, stale caches are pruned, the start API is called and intro
 * dialogs hold back text. At script end, the end API reply is merged into the config to jump to
 * the next script or finish. GoingToOtherScene then shows closing dialogs, stores popup flags in
 * session data and loads the clear popup scene.
 */
using UnityEngine;
using ScriptEngine;
using ScriptEngine.Site;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SolteDor;
using System;
using static SolteDor.VCDownloadUtility;

#pragma warning disable 0429
/// <summary>
/// Registered as HierarchyBuilder.MainController in Awake, so the engine calls back into this
/// object; other code reaches it through Singleton.
/// </summary>
public class ScriptEngineNovelController : MonoBehaviour, IController
{

    /// <summary>
    /// Awake sets State to PREPARING and the end of OnEngineStart sets READY; IsReady checks for
    /// READY only.
    /// </summary>
    public enum ControllState
    {
        NONE,
        PREPARING,
        READY
    }

    public ControllState State       { get; private set; }
    public bool IsReady         { get { return (State == ControllState.READY); } }

    /// <summary>
    /// Guards DownloadCurrentStory from overlapping runs: it is set on entry and cleared only
    /// inside the download callback, so a second call made while a download is in flight does
    /// nothing.
    /// </summary>
    public bool isTry = false;

    StoryHandler _Handler = null;
    bool _PlayEndDialopFlag = false;

    PersonalStoryResource _StoryResource = null;

    /// <summary>
    /// Written by OnReceiveFinish and read by OnGotoAnotherScene; until a finish arrives it keeps
    /// the enum's default value.
    /// </summary>
    FinishDestination _FinishDestination;

    // 単体ストーリー：無料ストーリーから開始したかどうか
    bool startFromFree = false;

    /// <summary>
    /// Set once OnAfterScriptLoad has run; FinishDialogShow shows nothing before that.
    /// </summary>
    bool playbackStarted = false;

    #region シングルトン

    static ScriptEngineNovelController _Instance = null;

    /// <summary>
    /// Lazy lookup: the first call searches the scene and caches the result; if no instance exists
    /// it returns null and searches again on the next call.
    /// </summary>
    public static ScriptEngineNovelController Singleton()
    {
        if (_Instance == null)
        {
            _Instance = FindObjectOfType<ScriptEngineNovelController>();
        }
        return _Instance;
    }
    #endregion シングルトン

    // デストラクタ
    void OnDestroy()
    {
        // Clears the novel-mode session kept by StoryDownloadController when this object goes
        // away.
        StoryDownloadController.ClearNovelModeSession();
    }

    void Awake ()
    {
        // The config singletons below replace the engine's defaults before OnEngineAwake and
        // OnEngineStart run, so every engine read after this sees the Personal* values.
        State = ControllState.PREPARING;

        // ScriptEngine側が所定の処理を行う為にplayerControllerを参照できるよう設定
        ScriptEngine.HierarchyBuilder.MainController = this;

        // 各種Config情報
        Config.Instance                    = new PersonalConfig();
        DisplayConfig.Instance             = new PersonalDisplayConfig();
        TextBoxConfig.Instance             = new PersonalTextBoxConfig();
        SelectorConfig.Instance            = new PersonalSelectorConfig();
        HistoryConfig.Instance             = new PersonaHistoryConfig();
        ErrorConfig.Instance               = new PersonaErrorConfig();
        SystemConfig.Instance              = new PersonalSystemConfig();

        // ストーリーリソース
        _StoryResource                     = new PersonalStoryResource();
        // Kept in a field as well as the global so OnEngineStart can attach OnCheckedNextStory and
        // later code can call DeleteCaches and ClearCurrentStatus on it.
        StoryResource.Instance             = _StoryResource;

        startFromFree = false;
        playbackStarted = false;

        DlcVersionListData.Reset();
    }

    /// <summary>
    /// スクリプトエンジン構築直後の呼び出し
    /// </summary>
    public void OnEngineAwake()
    {
        // Fills the "Story" parameter set as soon as the engine is built, before any script loads.
        InitializeParams();
    }

    public void OnEngineStart(ScriptEngine.Config config)
    {
        // Each Engine2Site delegate is replaced rather than added to, so these handlers are the
        // only ones the engine calls for these events.
        _Handler                             = StoryHandler.Singleton();
        _Handler.Engine2Site.OnBeforeLoadScript     = new ConfigHandler(OnBeforeLoadScript);
        _Handler.Engine2Site.OnAfterLoadScript      = new ConfigHandler(OnAfterScriptLoad);
        _Handler.Engine2Site.OnDispatchFinishSetting= new System.Action<FinishSetting>(OnReceiveFinish);
        _Handler.Engine2Site.OnGotoAnotherScene     = new ConfigHandler(OnGotoAnotherScene);
        _Handler.Engine2Site.OnPressAnywhere        = new PressHandler(OnPressAnywhere);

        // Movie playback is left to the handler's own default player.
        _Handler.Engine2Site.OnPlayMovie            = new PlayMovieHandler(_Handler.PlayMovieDefault);

        _StoryResource.OnCheckedNextStory           = new PersonalStoryResource.DownloadedHandler(OnCheckedNextStory);

        // Stored play settings are kept, but the mode is forced to novel before the handler
        // receives them.
        var playSetting = PlaySetting.Load();
        playSetting.PlayMode = PlaySetting.E_PlayMode.novel;
        _Handler.OnReceivePlaySetting(playSetting);

        // READY is set before the NovelController delegates are installed, so IsReady is already
        // true while SetStoryDelegates runs.
        State = ControllState.READY;

        // ノベルモード
        NovelController.Singleton().SetStoryDelegates();
    }

    /// <summary>
    /// Builds the parameter dictionary from session data and stores it in PermanentMemory under
    /// "Story". Defaults apply when a key is absent: GSTORY_ID falls back to 1 for the type
    /// parameter, BRANCH_SCORE to 9 and SCORE to int.MinValue. Dictionary.Add throws if the two
    /// Config-supplied key names equal any of the literal keys.
    /// </summary>
    public void InitializeParams()
    {
        // The scenario id is sent as a string under "scenario_id", while "m_scenario_id" below is
        // a separate int read from SCENARIO_ID.
        string scenarioIdStr = SessionData.Get<int>(SessionDataKey.SCRIPT_ID).ToString();
        Dictionary<string, object> desinationParameters = new Dictionary<string, object>();
        desinationParameters.Add(Config.Instance.DLAP_UID_PARAM        , VCPermanentData.GetData(VCPermanentData.KEY.UID));
        desinationParameters.Add("first_name"            , UserDao.FirstName);
        desinationParameters.Add("last_name"             , UserDao.LastName);
        // With TITLE_ID 5 and GSTORY_ID 12 this gives "<persistent path>/Story/5/12/"; here
        // GSTORY_ID has no default, unlike the type parameter below.
        desinationParameters.Add("temp_dir"              , string.Format("{0}/Story/{1}/{2}/", VCPlugin.GetPersistentDataPath(), SessionData.Get<int>(SessionDataKey.TITLE_ID), SessionData.Get<int>(SessionDataKey.GSTORY_ID)));
        desinationParameters.Add("temp_audio_dir"        , string.Format("{0}{1}/", VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT, SessionData.Get<int>(SessionDataKey.TITLE_ID)));
        desinationParameters.Add("bgm_flag"              , 1);
        desinationParameters.Add(Config.Instance.GSTORY_TYPE_PARAM     , SessionData.Get<int>(SessionDataKey.GSTORY_ID, 1));
        desinationParameters.Add("scenario_id"           , scenarioIdStr);
        desinationParameters.Add("branch_score"          , SessionData.Get<int>(SessionDataKey.BRANCH_SCORE, 9));
        desinationParameters.Add("score"                 , SessionData.Get<int>(SessionDataKey.SCORE, int.MinValue));
        desinationParameters.Add("title_id"              , SessionData.Get<int>(SessionDataKey.TITLE_ID));
        desinationParameters.Add("domain"                , "https://story.example");
        desinationParameters.Add("recommend_count"       , 0);
        desinationParameters.Add("rating_popup_flag"     , 0);
        desinationParameters.Add("next_popup_flag"       , 0);
        desinationParameters.Add("gstory_popup_flag"     , 0);
        desinationParameters.Add("m_scenario_id"         , SessionData.Get<int>(SessionDataKey.SCENARIO_ID));
        desinationParameters.Add("language"              , "Japanese");

        PermanentMemory.Singleton().Set("Story", desinationParameters);
    }

    void OnBeforeLoadScript(ScriptEngine.Config config)
    {
        // Skips the single-script download when the gstory type id is marked in
        // BULK_DOWNLOAD_DATA. The id must be numeric, because Convert.ToInt32 throws on other
        // text.
        if (!PrefsCustomData.IsCheckData("BULK_DOWNLOAD_DATA", Convert.ToInt32(config.GstoryTypeId)))
        {
            StartCoroutine(DownloadCurrentStory(config.GstoryTypeId, config.GotoScenarioId, config.DlapUid));
        }
    }

    /// <summary>
    /// Collects the download group ids of the current title and gstory, skipping 0, and keeps
    /// calling the download API until a result other than Downloading comes back. Then it marks the
    /// current title's folder as just used and deletes the groups behind any folder under the save
    /// root older than the keep-days setting.
    /// </summary>
    public IEnumerator DownloadMaterials()
    {
        bool isDlFinish = false;
        MTitleDto mTitleDto = MasterDao.MTitleDao.GetDto(SessionData.Get<int>(SessionDataKey.TITLE_ID));
        MGstoryDto mGstoryDto = MasterDao.MGstoryDao.GetDto(SessionData.Get<int>(SessionDataKey.GSTORY_ID));

        List<int> dlGroupIdList = new List<int>();
        // A group id of 0 means there is no group for that record, so with both at 0 the handler
        // gets an empty list.
        if (mTitleDto.DlGroupId != 0)
            dlGroupIdList.Add(mTitleDto.DlGroupId);

        if (mGstoryDto.DlGroupId != 0)
            dlGroupIdList.Add(mGstoryDto.DlGroupId);

        // ダウンロード開始
        var dlcHandler = new VCDownloadApiHandler(dlGroupIdList);

        // Each pass starts a new ConnectStartAsync and waits for it; the loop only ends once a
        // callback reports a non-Downloading result.
        while (!isDlFinish)
        {
            yield return StartCoroutine(dlcHandler.ConnectStartAsync((info) => {
                // 処理が最後まで進んでいたら、オブジェクトを有効にする
                if (info.result != VCDownloadApiHandler.Result.Downloading)
                {
                    isDlFinish = true;
                    Debug.LogError("y---------- Download Comp");
                }
            }));
        }

        if (isDlFinish)
        {
            // 最終アクセス日
            if(Directory.Exists(VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/"))
                Directory.SetLastAccessTime(VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/", DateTime.Now);

            // Each subdirectory of the save root is named by a title id, which matches how
            // temp_audio_dir is built in InitializeParams.
            string[] files = Directory.GetDirectories(VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT);

            // 一致の場合に削除指定
            List<int> targetDlGroupIdList = new List<int>();
            bool isAnyDelFlag = false;
            foreach (var strI in files)
            {
                // The last access date is passed as yyyyMMdd text together with the keep-days
                // setting; FileUtility decides whether it is past due.
                if (FileUtility.IsDeleteCheck(Directory.GetLastAccessTime(strI).ToString("yyyyMMdd"), MasterDao.MCacheStoryResourceKeepDays))
                {
                    isAnyDelFlag = true;
                    // The last path segment is the folder name; for ".../123" it is "123". That
                    // number is added as a group id and is also used as a title id to look up the
                    // title's gstories. A non-numeric folder name makes Convert.ToInt32 throw.
                    string[] tmpArr = strI.Split('/');

                    if (tmpArr.Length > 0)
                    {
                        targetDlGroupIdList.Add(Convert.ToInt32(tmpArr[tmpArr.Length - 1]));

                        // ストーリーのDLを削除（ストーリー未プレイだとDLがされないため）
                        foreach (var tmpGstoryDto in MasterDao.MGstoryDao.GetDtoListTitle(Convert.ToInt32(tmpArr[tmpArr.Length - 1])))
                        {
                            // Gstory groups are added even if those stories were never downloaded;
                            // duplicates in the list are not removed.
                            if (tmpGstoryDto.DlGroupId != 0)
                                targetDlGroupIdList.Add(tmpGstoryDto.DlGroupId);
                        }
                    }
                }
            }

            // Deletion runs only when at least one folder was found stale.
            if (isAnyDelFlag)
            {
                VCDownloadApiHandler dlcDelHandler = new VCDownloadApiHandler(targetDlGroupIdList);
                yield return StartCoroutine(dlcDelHandler.DeleteStartAsync());
            }
        }
    }

    /// <summary>
    /// Downloads one script file to local storage, or returns to the stored scene (HomeScene by
    /// default) if it fails.
    /// </summary>
    public IEnumerator DownloadCurrentStory(string GstoryTypeId, string ScriptId, string uid)
    {
        if (!isTry)
        {
            isTry = true;
            var mTitleDto = MasterDao.MTitleDao.GetDto(SessionData.Get<int>(SessionDataKey.TITLE_ID));
            // With GstoryTypeId "4" and ScriptId "s01" the URL ends in "contents/<domain
            // name>/gstory/4/scripts/s01.bytes".
            string dlUrl = string.Format(
                "{0}contents/{1}/gstory/{2}/scripts/{3}.bytes",
                MasterDao.SRC_DOMAIN,
                mTitleDto.DomainName,
                GstoryTypeId,
                ScriptId
            );
            // The save folder uses the session's GSTORY_ID, not the GstoryTypeId argument, so it
            // matches temp_dir from InitializeParams.
            string savePath = string.Format(
                "{0}/Story/{1}/{2}/{3}.bytes",
                VCPlugin.GetPersistentDataPath(),
                SessionData.Get<int>(SessionDataKey.TITLE_ID),
                SessionData.Get<int>(SessionDataKey.GSTORY_ID),
                ScriptId
            );

            // 翻訳版のパスに差し替え
            if (LanguageManager.currentLanguage != LanguageManager.LanguageCode.none && LanguageManager.currentLanguage != LanguageManager.LanguageCode.ja)
            {
                // For any language other than none or ja, the URL is swapped for the translated
                // one before the download; the save path stays the same.
                yield return TranslationHelper.GetTranslatedPath(dlUrl, GstoryTypeId, mTitleDto, path =>
                {
                    dlUrl = path.url;
                });
            }

            // The download waits until the translated path is known, because this yield finishes
            // the translation lookup first.
            yield return CommonWebRequest.Download(dlUrl, savePath, result =>
            {
                if (!result)
                    StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));

                isTry = false;
            }, true);
        }
    }

    /// <summary>
    /// Runs right after the engine has loaded a script. It starts material downloads, clears the
    /// next-free-play data, drops the story caches when bulk data is absent, then calls the start
    /// API and the intro dialogs side by side. The config must be a PersonalConfig; otherwise
    /// personalConfig is null and reading MScenarioId throws.
    /// </summary>
    void OnAfterScriptLoad(ScriptEngine.Config config)
    {
        var personalConfig    = config as PersonalConfig;
        Debug.Log("OnAfterScriptLoad(): " + personalConfig);

        // DL=シナリオ対応
        StartCoroutine(DownloadMaterials());

        // Set before the API calls, so FinishDialogShow can work even while StoryStart is still
        // running.
        playbackStarted = true;

        // ネクストフリープレイストーリーデータ削除
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("NEXT_FREE_STORY_DATA"))
        {
            VCPermanentData.Delete("NEXT_FREE_STORY_DATA");
        }

        // ダウンロードした全ストーリー削除
        if (!PrefsCustomData.IsCheckData("BULK_DOWNLOAD_DATA", Convert.ToInt32(config.GstoryTypeId)))
            _StoryResource.DeleteCaches();

        // ストーリー開始時(story_start_api.phpのpost)
        Dictionary<string, object> sendDic = new Dictionary<string, object>();
        sendDic.Add("scenario_id", personalConfig.MScenarioId);

        // StoryStart実行
        StartCoroutine(StoryStart(sendDic, config));

        StartCoroutine(AfterScriptLoad(config as PersonalConfig));
    }

    /// <summary>
    /// ストーリー開始
    /// </summary>
    public IEnumerator StoryStart(Dictionary<string, object> sendDic, ScriptEngine.Config config)
    {
        // Calls the start API. Its reply sets the story and contents names, prefetches every
        // script listed under following_next_script_id into the same folder layout as
        // DownloadCurrentStory, and stores the data in the session. The reply must decode to a
        // JSON object, because a null dic makes ContainsKey throw.
        IEnumerator process = CommonWebRequest.Api("/api/story_start_api.php", sendDic, response =>
        {
            // Dictionary型へデコード
            var dic = MiniJson.Deserialize(response) as Dictionary<string, object>;

            // ストーリー情報設定（ストーリー名とコンテンツ名）
            if (dic.ContainsKey("contents_name") && dic.ContainsKey("story_name"))
                ShortCutStoryHelper.SetStory(dic);

            // ダウンロード
            if (dic.ContainsKey("following_next_script_id") && dic["following_next_script_id"] != null)
            {
                // Here the gstory folder and URL segment come from the reply's gstory_id, not from
                // session data.
                var mTitleDto = MasterDao.MTitleDao.GetDto(SessionData.Get<int>(SessionDataKey.TITLE_ID));
                foreach (var val in (dic["following_next_script_id"] as Dictionary<string, object>).Values)
                {
                    string dlUrl = string.Format(
                        "{0}contents/{1}/gstory/{2}/scripts/{3}.bytes",
                        MasterDao.SRC_DOMAIN,
                        mTitleDto.DomainName,
                        dic["gstory_id"],
                        val.ToString()
                    );
                    string savePath = string.Format(
                        "{0}/Story/{1}/{2}/{3}.bytes",
                        VCPlugin.GetPersistentDataPath(),
                        SessionData.Get<int>(SessionDataKey.TITLE_ID),
                        dic["gstory_id"],
                        val.ToString()
                    );

                    // 翻訳版のパスに差し替えてからダウンロード
                    if (LanguageManager.currentLanguage != LanguageManager.LanguageCode.none && LanguageManager.currentLanguage != LanguageManager.LanguageCode.ja)
                    {
                        // On the translated path, the download starts only inside the callback,
                        // after the translated URL is known; prefetches run without waiting or a
                        // result callback.
                        StartCoroutine(TranslationHelper.GetTranslatedPath(dlUrl, dic["gstory_id"].ToString(), mTitleDto, path =>
                        {
                            dlUrl = path.url;
                            StartCoroutine(CommonWebRequest.Download(dlUrl, savePath, null, true));
                        }));
                    }
                    else
                    {
                        StartCoroutine(CommonWebRequest.Download(dlUrl, savePath, null, true));
                    }
                }
            }

            // データ情報格納
            StoryDownloadController.Parse2Session(dic);
        }, true);

        // Stepping the API enumerator by hand moves it one step per frame, and anything it yields
        // is dropped instead of being passed to Unity.
        while (process.MoveNext())
            yield return null;

        yield return null;
    }

    /// <summary>
    /// スクリプトの初期ロード後に追加で行う処理
    /// </summary>
    /// <param name="config">Config.</param>
	private IEnumerator AfterScriptLoad(PersonalConfig config)
    {
        // テキスト送り処理を一時的に停止
        TextProgress progress = _Handler.Progress;
        // The handler's current progress, saved on the line above, is replaced by a blank
        // TextProgress so text does not advance while the dialogs below are shown; the saved one
        // is put back afterwards.
        _Handler.OnReceiveTextProgress(new TextProgress());

        // 各UIの表示タイミングを調整
        NovelMenuDialog.Singleton().DiActive();
        // Menu and scroll stay off until the intro dialogs close and are turned back on at the
        // end.
        NovelDialog.Singleton().DisableScroll();

        // いろいろ表示
        NSecretDialog.Singleton().Show(config.ClearDialogNumber, config.SecretDialogNumber);
        // Waits one frame per pass while the clear/secret dialog is open; yield 0 behaves like
        // yield null in Unity.
        while ( NSecretDialog.Singleton().IsShowing())
        {
            yield return 0;
        }

        // The score dialog is skipped only when IsNextFreePlay is TRUE; any other tribool value
        // shows it.
        if(config.IsNextFreePlay != ScriptEngine.Config.Tribool.TRUE)
        {
            if(startFromFree == true)
            {
                startFromFree = false;
            }

            // startFromFree, set by WebviewClose, is cleared just above, so it covers at most one
            // script load.
            NLoveDialog.Singleton().Show(config.Score, config.BranchScore);
            while (NLoveDialog.Singleton().IsShowing())
            {
                yield return 0;
            }
        }

        // 本編プレイ
        _Handler.OnReceiveTextProgress(progress);

        // 各UIの表示タイミングを調整
        NovelMenuDialog.Singleton().Active();
        // Puts back the UI that was turned off before the dialogs, after the saved text progress
        // is restored.
        NovelDialog.Singleton().EnableScroll();
    }

    /// <summary>
    /// 次のストーリーをダウンロード完了した場合
    /// </summary>
    /// <param name="config">Config.</param>
    void OnCheckedNextStory(ScriptEngine.Config config)
    {
        // Runs both as the story resource's callback and from StoryEnd. It merges the incoming
        // config into the handler's current one, then jumps to the next script, finishes, or only
        // logs. Merge changes the handler's config object in place, and the jump edits that same
        // object.
        ScriptEngine.Log.Singleton().Info = "OnCheckedNextStory(): " + config.ToString();

        // 所定の情報を差し替えてウェブビューに情報を再送
        var newConfig = _Handler.GetConfig();
        newConfig.Merge(config);

        var personalConfig = newConfig as PersonalConfig;
        // If the merged config is not a PersonalConfig, no jump or finish happens.
        if (personalConfig == null)
        {
            Debug.LogError("INVALID config: " + personalConfig);
            return;
        }

        // 所定のストーリーへ移動
        if (!string.IsNullOrEmpty(personalConfig.NextScriptId))
        {
            // 転送元に差し替え
            newConfig.GstoryTypeId  = personalConfig.NextGstoryTypeId;
            // Both ids are overwritten, so the engine's next load reads the next gstory type and
            // script. Convert.ToInt32 turns a null NextScenarioId into 0 and throws on non-numeric
            // text.
            newConfig.GotoScenarioId= personalConfig.NextScriptId;
            personalConfig.MScenarioId = Convert.ToInt32(personalConfig.NextScenarioId);

            // Resets the resource's status for the new script id before the engine loads it.
            _StoryResource.ClearCurrentStatus( personalConfig.NextScriptId );

            ScriptEngine.Log.Singleton().Info = "GOTO: " + newConfig.GstoryTypeId + "." + newConfig.GotoScenarioId + "." + personalConfig.MScenarioId;
        }
        // 終了する場合
        else if (personalConfig.IsGoingToFinish())
        {
            _Handler.Finish();
        }
        else
        {
            Debug.LogError("NO HANDLING");
        }
    }

    /// <summary>
    /// タッチにより処理が中断した場合
    /// </summary>
    private bool OnPressAnywhere()
    {
        // Hides the novel menu on any tap and returns false to the press handler.
        NovelMenuDialog.Singleton().HideSoon();

        return false;
    }

    /// <summary>
    /// Builds the end-of-story payload and waits for StoryEnd. choice_answer is added only when the
    /// handler has recorded at least one choice. The gstory id is sent as the config's type id
    /// string, with the title id taken from the session.
    /// </summary>
    public IEnumerator OnEndScript(ScriptEngine.Config config)
    {
        var personalConfig = config as PersonalConfig;

        // StoryEnd実行
        Dictionary<string, object> sendDic = new Dictionary<string, object>();

        #region パラメータ構築
        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic = _Handler.PlayerChoiced;

        // A null or empty choice map leaves choice_answer out instead of sending an empty object.
        if (dic != null && dic.Count > 0)
            sendDic.Add("choice_answer", dic);

        sendDic.Add("gstory_id", config.GstoryTypeId);
        sendDic.Add("scenario_id", personalConfig.MScenarioId);
        sendDic.Add("title_id", SessionData.Get<int>(SessionDataKey.TITLE_ID));
        // Always sent as 1 from here.
        sendDic.Add("reward_chapter_appli_flag", 1);
        #endregion

        yield return StartCoroutine(StoryEnd(sendDic, config));
    }

    /// <summary>
    /// Calls the end API and parses the reply into the config passed in, then hands it to
    /// OnCheckedNextStory to decide between the next script and finishing. The enumerator is
    /// stepped by hand one frame per step, as in StoryStart.
    /// </summary>
    private IEnumerator StoryEnd(Dictionary<string, object> sendDic, ScriptEngine.Config config)
    {
        string resData = "";

        IEnumerator process = CommonWebRequest.Api("/api/story_end_api.php", sendDic, response =>
        {
            resData = response;

            Dictionary<string,object> dic = null;
            dic = ScriptEngine.MiniJson.Deserialize(resData) as Dictionary<string, object>;
            config.Parse(dic);
            OnCheckedNextStory(config);

        }, true);

        while (process.MoveNext())
        {
            yield return null;
        }

        // An empty reply means the callback never ran, so no next-story handling has taken place.
        if (string.IsNullOrEmpty(resData))
            yield break;

        yield return null;
    }

    /// <summary>
    /// ゲーム終了通知
    /// </summary>
    private void OnReceiveFinish(FinishSetting finish)
    {
        // ダイアログ表示フラグ
        (_Handler.GetConfig() as PersonalConfig).IsPopupDialogType = 0;

        // Stored for OnGotoAnotherScene, which the engine calls later to pick the leaving scene.
        _FinishDestination = finish.Destination;

        // Reads the next chapter right after the popup type is reset to 0; the handler's config
        // must be a PersonalConfig or the cast above throws.
        NovelController.Singleton().ReadNextChapter();
    }

    /// <summary>
    /// Marks the next load as started from free play; AfterScriptLoad clears the mark.
    /// </summary>
    public void WebviewClose()
    {
        _PlayEndDialopFlag = false;
        startFromFree = true;
    }

    /// <summary>
    /// Called from NovelController; does nothing until a script has finished loading once.
    /// </summary>
    public void FinishDialogShow()
    {
        if (playbackStarted)
            NFinishDialog.Singleton().Show();  // NovelController側からコールする
    }

    /// <summary>
    /// A destination other than NONE leaves the scene, or stays for the four destinations that are
    /// left empty. NONE instead asks NovelController to move to the next chapter with the current
    /// config.
    /// </summary>
    void OnGotoAnotherScene(ScriptEngine.Config config)
    {
        if (_FinishDestination != FinishDestination.NONE)
        {


            switch (_FinishDestination)
            {
                case FinishDestination.STORY_SELECT:
                    // Clearing the tutorial flag before loading keeps the next scene from treating
                    // the visit as part of the tutorial.
                    if ( SessionData.Get<bool>(SessionDataKey.TUTORIAL_START_FLAG, false) )
                    {
                        SessionData.Set<bool>(SessionDataKey.TUTORIAL_START_FLAG, false);
                    }

                    StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));
                    break;

                // こっちはプリローダ無し


                case FinishDestination.SELECT:
                    // These four destinations leave this controller without loading a scene or
                    // touching the tutorial flag.
                    break;
                case FinishDestination.EXTRA_SELECT:
                    break;
                case FinishDestination.ITEM_VIEW:
                    break;
                case FinishDestination.COMPLETE_PANEL:
                    break;
                // Same steps as STORY_SELECT for any destination not listed.
                default:
                    if ( SessionData.Get<bool>(SessionDataKey.TUTORIAL_START_FLAG, false) )
                    {
                        SessionData.Set<bool>(SessionDataKey.TUTORIAL_START_FLAG, false);
                    }

                    StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));
                    break;
            }
        }
        else
        {
            NovelController.Singleton().UrgeReadNextChapter(config as PersonalConfig);
        }
    }

    /// <summary>
    /// Closing steps once a story is done. It shows the score dialog if free play just ended, then
    /// the clear/secret dialog, closes the mask and waits 0.3 seconds. After that it stores popup
    /// requests and the next scene in the session and loads ClearPopupScene. Steps run in order
    /// because each dialog is awaited before the next.
    /// </summary>
    public IEnumerator GoingToOtherScene(PersonalConfig config)
    {
        var gstorydto = MasterDao.MGstoryDao.GetDto(config.GstoryId);
        MGstoryDto nextGstorydto = null;
        // The next gstory record is looked up only when a next type id is given; it is used later
        // only for the character to preselect.
        if (!string.IsNullOrEmpty(config.NextGstoryTypeId))
            nextGstorydto = MasterDao.MGstoryDao.GetDto(Convert.ToInt32(config.NextGstoryTypeId));

        // 無料プレイが終了した場合に「評価」ポップアップを表示
        if (config.IsFreePlayEnd == ScriptEngine.Config.Tribool.TRUE)
        {
            NLoveDialog.Singleton().Show(config.Score, config.BranchScore);
            while (NLoveDialog.Singleton().IsShowing())
            {
                yield return 0;
            }
        }

        // クリアダイアログ表示(隠し文は見開き表示なので)
        NSecretDialog.Singleton().Show(config.ClearDialogNumber, config.SecretDialogNumber);

        while (NSecretDialog.Singleton().IsShowing())
        {
            yield return 0;
        }

        // マスキング終了
        MaskingTransitionPlayer.Singleton().Close();

        // 0.3 seconds of real wait after the mask closes, before any session writes or scene load.
        yield return new WaitForSeconds(0.3f);

        // ストーリー評価の通知
        if (config.RatingPopup == 1)
        {
            SessionData.Set(SessionDataKey.REVIEW_GSTORY_ID, config.GstoryId);
            SessionData.Set(SessionDataKey.REVIEW_POPUP_FLAG, 1);
        }
        // 他のブランチを促す通知
        if (config.NextPopup == 1)
        {
            // int.Parse throws if NextScenarioId is null or not numeric, so the next-popup request
            // needs a valid next scenario.
            SessionData.Set(SessionDataKey.SCENARIO_ID, int.Parse(config.NextScenarioId));
            SessionData.Set(SessionDataKey.RECOMMEND_GSTORY_ID, config.GstoryId);
            SessionData.Set(SessionDataKey.NEXT_GSTORY_ID, Convert.ToInt32(config.NextGstoryTypeId));
            SessionData.Set(SessionDataKey.NEXT_POPUP_FLAG, 1);
        }
        // 回想のストーリー再生開始を促す通知
        if (config.GstoryPopup == 1)
        {
            SessionData.Set(SessionDataKey.NEXT_CHAPTER_ID, config.NextChapterId);
            SessionData.Set(SessionDataKey.CHAPTER_ID, config.ChapterId);
            SessionData.Set(SessionDataKey.GSTORY_POPUP_FLAG, 1);
        }
        // Counts cleared stories in permanent data and asks for a recommend popup once the count
        // reaches RecommendCount, unless a next popup is already pending. A missing key is set to
        // "1" without comparing. With RecommendCount 3 and a stored "2", the count becomes 3, 3 ≥
        // 3 holds and RECOMMEND_POPUP_FLAG is set.
        if (config.RecommendCount != 0)
        {
            if (VCPermanentData.HasKeyAndNullOrEmptyCheck("STORY_CLEAR_COUNT"))
            {
                int activestoryclearcount;
                activestoryclearcount = int.Parse(VCPermanentData.GetData("STORY_CLEAR_COUNT")) + 1;
                VCPermanentData.SetData("STORY_CLEAR_COUNT", activestoryclearcount.ToString());

                if (int.Parse(VCPermanentData.GetData("STORY_CLEAR_COUNT")) >= config.RecommendCount)
                {
                    if (config.NextPopup == 0)
                    {
                        SessionData.Set(SessionDataKey.RECOMMEND_GSTORY_ID, config.GstoryId);
                        SessionData.Set(SessionDataKey.RECOMMEND_POPUP_FLAG, 1);
                    }
                }
            }
            else
            {
                VCPermanentData.SetData("STORY_CLEAR_COUNT", "1");
            }
        }

        //--------------------------------
        // 全ての確認が終了したら画面遷移
        //--------------------------------

        // チュートリアル
        if ( SessionData.Get<bool>(SessionDataKey.TUTORIAL_START_FLAG, false) )
        {
            SessionData.Set<bool>(SessionDataKey.TUTORIAL_START_FLAG, false);
            SessionData.Set(SessionDataKey.WEBVIEW_POPUP_FLAG, 0);

            AdjustSettings.TrackEventTutorialEnd(SessionData.Get<int>(SessionDataKey.TITLE_ID));

            SessionData.Set(SessionDataKey.SCENE_NAME, SceneName.TitleScene);
            SessionData.Set(SessionDataKey.TITLE_SCENE_TITLE_ID, SessionData.Get<int>(SessionDataKey.TITLE_ID));
            SessionData.Set(SessionDataKey.TITLE_SCENE_SELECT_TAB_FROM_WEBVIEW, 2);
            if (UserDao.GetDtoTutorialDisplay(TutorialType.TitleSceneFirstTime, SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 1)))
                yield return StartCoroutine(TutorialUpdateDao.Using(TutorialType.TitleSceneFirstTime, true, SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 1)));           
        }
        else
        {
            // The genre id must exist in the genre-type map, or the indexer throws before the
            // scene choice is made.
            int tmpInt = MasterDao.MGenreDao.GetGenreTypeMap()[gstorydto.GenreId];
            // 単体ストーリー(不思議のダンジョンを除く) 不思議のダンジョンは登場キャラ選択からの遷移をするため下の処理
            if (gstorydto.StoryType == 1 && tmpInt != 3 || (gstorydto.StoryType == 1 && gstorydto.GenreId == 7))
            {
                SessionData.Set(SessionDataKey.SCENE_NAME, SceneName.TitleScene);
                SessionData.Set(SessionDataKey.TITLE_SCENE_TITLE_ID, SessionData.Get<int>(SessionDataKey.TITLE_ID));
                SessionData.Set(SessionDataKey.TITLE_SCENE_SELECT_TAB_FROM_WEBVIEW, 2);
                SessionData.Set(SessionDataKey.WEBVIEW_POPUP_FLAG, 0);
                if (nextGstorydto != null)
                    SessionData.Set(SessionDataKey.TITLE_SCENE_SELECT_CHARA, nextGstorydto.CharaId);
            }

            // The first-time title-scene tutorial update is awaited before the scene load, in both
            // branches.
            if (UserDao.GetDtoTutorialDisplay(TutorialType.TitleSceneFirstTime, SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 1)))
                yield return StartCoroutine(TutorialUpdateDao.Using(TutorialType.TitleSceneFirstTime, true, SessionData.Get<int>(SessionDataKey.TITLE_SCENE_TITLE_ID, 1)));           
        }

        // ClearPopupScene is loaded in every case; the session values set above decide what it
        // shows and where it goes next.
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.ClearPopupScene));
    }

    #region NestClass

    /// <summary>
    /// Fixed display settings: horizontal orientation, fit to width and a base rectangle of 450 by
    /// 800.
    /// </summary>
    public class PersonalDisplayConfig : ScriptEngine.Site.DisplayConfig
    {
        public override DisplayConfig.OrientationType Orientation
        {
            get { return DisplayConfig.OrientationType.HORIZONTAL; }
        }

        public override ScriptEngine.Config.DisplayFitCode DisplayFit
        {
            get { return ScriptEngine.Config.DisplayFitCode.WIDTH; }
        }

        public override Rect BasicSize
        {
            get { return new Rect(0, 0, 450, 800); }
        }
    }

    /// <summary>
    /// Text box settings: a fixed color and position, auto-advance waits of 100, 30 and 10 for low,
    /// normal and high, and a back wait of 10.
    /// </summary>
    public class PersonalTextBoxConfig : ScriptEngine.Site.TextBoxConfig
    {
        public override Color TextColor
        {
            get { return PortalConfig.STORY_TEXT_COLOR; }
        }

        public override Vector3 Position
        {
            get { return new Vector3(-200.0f, 125, 0); }
        }

        public override float WaitAutoLow
        {
            get { return 100; }
        }

        public override float WaitAutoNormal
        {
            get { return 30; }
        }

        public override float WaitAutoHigh
        {
            get { return 10; }
        }

        public override float WaitBack
        {
            get { return 10; }
        }
    }

    /// <summary>
    /// Selector text color comes from PortalConfig, with the default style.
    /// </summary>
    public class PersonalSelectorConfig : ScriptEngine.Site.SelectorConfig
    {
        public override Color TextColor
        {
            get { return PortalConfig.SELECTOR_TEXT_COLOR; }
        }

        public override SelectorStyleType Style
        {
            get { return SelectorStyleType.DEFAULT; }
        }
    }

    /// <summary>
    /// Only the history text color is overridden.
    /// </summary>
    public class PersonaHistoryConfig : ScriptEngine.Site.HistoryConfig
    {
        public override Color TextColor
        {
            get { return PortalConfig.HISTORY_TEXT_COLOR; }
        }
    }

    /// <summary>
    /// Only the error text color is overridden.
    /// </summary>
    public class PersonaErrorConfig : ScriptEngine.Site.ErrorConfig
    {
        public override Color TextColor
        {
            get { return PortalConfig.ERROR_TEXT_COLOR; }
        }
    }

    /// <summary>
    /// The engine language is fixed here, separate from LanguageManager, which only decides
    /// translated download paths above.
    /// </summary>
    public class PersonalSystemConfig : ScriptEngine.Site.SystemConfig
    {
        public override ScriptEngine.Site.Language Language
        {
            // 言語を日本語に設定
            // オプションで設定する方法はココから書き換える
            get { return ScriptEngine.Site.Language.JAPANESE; }
        }
    }
    #endregion NestClass
}
#pragma warning restore 0429
