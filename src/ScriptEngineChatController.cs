/*
 * Connects the script engine to the app's chat and comic story screens as a Unity component. Awake
 * installs the site config objects and the story resource. The engine then calls OnEngineAwake,
 * which seeds the shared "Story" parameters from session data, and OnEngineStart, which wires the
 * engine callbacks and hands the story delegates to the comic or chat controller. Around each
 * script, OnBeforeLoadScript fetches the script file, OnAfterScriptLoad reports the start to the
 * server and prefetches material, and OnEndScript reports the end and feeds the reply to
 * OnCheckedNextStory, which either redirects to the next script or finishes. SessionData keys such
 * as TITLE_ID, GSTORY_ID and COMIC_STORY_FLAG are the state these steps share to build paths and
 * pick a controller.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ScriptEngine;
using System.IO;
using SolteDor;
using static SolteDor.VCDownloadUtility;

/// <summary>
/// Site controller for the script engine. Other code reaches the scene's single instance through
/// Singleton, and the engine sets HierarchyBuilder.MainController to this component in Awake.
/// </summary>
public class ScriptEngineChatController : MonoBehaviour, ScriptEngine.Site.IController
{
    /// <summary>
    /// Guard for DownloadCurrentStory. It is set when a download begins and cleared in the download
    /// callback on both success and failure, so a second call made while a download is in flight
    /// does nothing.
    /// </summary>
    public bool isTry;
    ScriptEngine.StoryHandler _Handler;
    bool _PlayEndDialopFlag = false;
    PersonalStoryResource _StoryResource;
    /// <summary>
    /// Captured by OnReceiveFinish. OnGotoAnotherScene routes on it, and it treats the enum's zero
    /// value as "no finish setting received".
    /// </summary>
    ScriptEngine.FinishDestination _FinishDestination;
    /// <summary>
    /// Set by WebviewClose and cleared again in AfterScriptLoad when the next play is not free.
    /// </summary>
    bool startFromFree = false;
    /// <summary>
    /// Becomes true in OnAfterScriptLoad. Until then FinishDialogShow does nothing.
    /// </summary>
    bool playbackStarted = false;
	/// <summary>
	/// Set by the return button. GoingToOtherScene then skips the dialogs, the clear counter and
	/// the scene routing, and goes straight to the clear popup.
	/// </summary>
	bool _returnFlag = false;

    static ScriptEngineChatController _Instance = null;
    /// <summary>
    /// PREPARING from Awake until OnEngineStart sets READY. NONE is only the property's default
    /// before Awake runs.
    /// </summary>
    public enum ControllState
    {
        NONE,
        PREPARING,
        READY,
    }
    public ControllState State
    {
        get;
        private set;
    }
    public bool IsReady
    {
        get
        {
            return State == ControllState.READY;
        }
    }

    /// <summary>
    /// Finds the scene instance on the first call and caches it, and returns null when none exists.
    /// Unity overloads == for destroyed objects, so a destroyed cached instance compares equal to
    /// null and triggers a fresh search.
    /// </summary>
    public static ScriptEngineChatController Singleton()
    {
        if (_Instance == null)
        {
            _Instance = FindObjectOfType(typeof(ScriptEngineChatController)) as ScriptEngineChatController;
        }
        return _Instance;
    }
    
    /// <summary>
    /// Tears down the per-story session. The chat flag is removed and the dialog offset goes back
    /// to -60. mainChatObject is cleared only when the story was not a comic story.
    /// </summary>
    void OnDestroy()
    {
        StoryDownloadController.ClearNovelModeSession();

        SessionData.Delete(SessionDataKey.CHAT_STORY_FLAG);
        
        ChatDialog._Y = -60;

        if (!SessionData.Get<bool>(SessionDataKey.COMIC_STORY_FLAG))
        {
            ChatController.mainChatObject = null;
        } 
    }

    /// <summary>
    /// Runs before the engine callbacks, so the configs and the story resource exist by the time
    /// InitializeParams reads Config.Instance and OnEngineStart hooks _StoryResource.
    /// </summary>
    void Awake()
    {
        State = ControllState.PREPARING;
        HierarchyBuilder.MainController = this;
        ScriptEngine.Config.Instance = new PersonalConfig();
        ScriptEngine.Site.DisplayConfig.Instance = new PersonalDisplayConfig();
        ScriptEngine.Site.TextBoxConfig.Instance = new PersonalTextBoxConfig();
        ScriptEngine.Site.SelectorConfig.Instance = new PersonalSelectorConfig();
        ScriptEngine.Site.HistoryConfig.Instance = new PersonaHistoryConfig();
        ScriptEngine.Site.ErrorConfig.Instance = new PersonaErrorConfig();
        ScriptEngine.Site.SystemConfig.Instance = new PersonalSystemConfig();
        
        _StoryResource = new PersonalStoryResource();
        // The typed reference is kept so that OnEngineStart, OnAfterScriptLoad and
        // OnCheckedNextStory can reach members that exist only on PersonalStoryResource.
        ScriptEngine.StoryResource.Instance = _StoryResource;

        startFromFree = false;
        playbackStarted = false;

        DlcVersionListData.Reset();
    }

    public void OnEngineAwake()
    {
        InitializeParams();
    }
    /// <summary>
    /// Registers this controller's handlers on the engine's Engine2Site hooks and marks the
    /// controller READY.
    /// </summary>
    public void OnEngineStart(Config config)
    {
        _Handler = StoryHandler.Singleton();

        _Handler.Engine2Site.OnBeforeLoadScript = OnBeforeLoadScript;
        _Handler.Engine2Site.OnAfterLoadScript = OnAfterScriptLoad;
        _Handler.Engine2Site.OnDispatchFinishSetting = OnReceiveFinish;
        _Handler.Engine2Site.OnGotoAnotherScene = OnGotoAnotherScene;
        _Handler.Engine2Site.OnPressAnywhere = OnPressAnywhere;
        _Handler.Engine2Site.OnPlayMovie = _Handler.PlayMovieDefault;

		// This same method is also called directly from StoryEnd with the server's reply.
		_StoryResource.OnCheckedNextStory = OnCheckedNextStory;

        // The saved play setting is loaded, then its mode is forced to novel before it reaches the
        // handler, whatever mode was stored.
        PlaySetting ps = PlaySetting.Load();
        ps.PlayMode = PlaySetting.E_PlayMode.novel;
        _Handler.OnReceivePlaySetting(ps);
        State = ControllState.READY;

        // COMIC_STORY_FLAG picks which controller gets the story delegates. StoryEnd and
        // OnReceiveFinish use the same test to pick the same controller.
        if (SessionData.Get<bool>(SessionDataKey.COMIC_STORY_FLAG))
        {
            ComicController.Singleton().SetStoryDelegates();
        }
        else
        {
            ChatController.Singleton().SetStoryDelegates();
        }
    }

    /// <summary>
    /// Builds one dictionary from session and user data and stores it in PermanentMemory under
    /// "Story". Two of the keys come from Config.Instance, so Awake must already have installed
    /// PersonalConfig.
    /// </summary>
    void InitializeParams()
    {
        string scriptIdstr = SessionData.Get<int>(SessionDataKey.SCRIPT_ID).ToString();
        Dictionary<string, object> dic = new Dictionary<string, object>();
        //スクリプトエンジン内の共通パラメータ
        dic.Add(ScriptEngine.Config.Instance.DLAP_UID_PARAM, VCPermanentData.GetData(VCPermanentData.KEY.UID));
        dic.Add("first_name", UserDao.FirstName);
        dic.Add("last_name", UserDao.LastName);
        // Example: with persistent path P, title 12 and gstory 3, this gives "P/Story/12/3/".
        // DownloadCurrentStory saves script files into the same folder as "<script id>.bytes".
        dic.Add("temp_dir", string.Format("{0}/Story/{1}/{2}/", VCPlugin.GetPersistentDataPath(), SessionData.Get<int>(SessionDataKey.TITLE_ID), SessionData.Get<int>(SessionDataKey.GSTORY_ID)));
        // The same per-title folder whose access time DownloadMaterials refreshes after a
        // download.
        dic.Add("temp_audio_dir", VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/");
        dic.Add("bgm_flag", 1);
        dic.Add(ScriptEngine.Config.Instance.GSTORY_TYPE_PARAM, SessionData.Get<int>(SessionDataKey.GSTORY_ID, 1));
        // The scenario id is stored here as a string, while title_id and m_scenario_id are stored
        // as ints.
        dic.Add("scenario_id", scriptIdstr);
        dic.Add("branch_score", SessionData.Get<int>(SessionDataKey.BRANCH_SCORE, 9));
        dic.Add("score", SessionData.Get<int>(SessionDataKey.SCORE, int.MinValue));
        dic.Add("title_id", SessionData.Get<int>(SessionDataKey.TITLE_ID));
        dic.Add("domain", "https://story-portal.example");
        dic.Add("recommend_count", 0);
        dic.Add("rating_popup_flag", 0);
        dic.Add("next_popup_flag", 0);      //予約通知フラグ
        dic.Add("gstory_popup_flag", 0);    //gstoryモーダルフラグ
        dic.Add("m_scenario_id", SessionData.Get<int>(SessionDataKey.SCENARIO_ID));
        dic.Add("language", "Japanese");
        ScriptEngine.PermanentMemory.Singleton().Set("Story", dic);
    }

    /// <summary>
    /// Downloads the script only when PrefsCustomData has no BULK_DOWNLOAD_DATA entry for this
    /// gstory. Convert.ToInt32 throws if GstoryTypeId is not numeric.
    /// </summary>
    void OnBeforeLoadScript(Config config)
    {
        if (!PrefsCustomData.IsCheckData("BULK_DOWNLOAD_DATA", System.Convert.ToInt32(config.GstoryTypeId)))
        {
			// Started as a coroutine, so the engine callback returns without waiting for the file.
			StartCoroutine(DownloadCurrentStory(config.GstoryTypeId, config.GotoScenarioId, config.DlapUid));
        }
    }

    /// <summary>
    /// Downloads the DLC groups for the current title and gstory. It then marks the title's folder
    /// as recently used and asks the download handler to delete material for folders whose last
    /// access is older than the keep period.
    /// </summary>
    public IEnumerator DownloadMaterials()
    {
        bool isDlFinish = false;
        
        //モバMTitleから対象titleIDに該当するdlc_group取得
        MTitleDto TitleDto = MasterDao.MTitleDao.GetDto(SessionData.Get<int>(SessionDataKey.TITLE_ID));

        MGstoryDto GetGstoryDto = MasterDao.MGstoryDao.GetDto(SessionData.Get<int>(SessionDataKey.GSTORY_ID));

        List<int> targetList = new List<int>();
        // A group id of 0 means "none". Example: title group 0 and gstory group 5 give [5]. If
        // both are 0, the handler gets an empty list.
        if(TitleDto.DlGroupId != 0)
        {
            targetList.Add(TitleDto.DlGroupId);
        }
        if(GetGstoryDto.DlGroupId != 0)
        {
            targetList.Add(GetGstoryDto.DlGroupId);
        }

        VCDownloadApiHandler dlcHandler = new VCDownloadApiHandler(targetList);
        
        // Each pass waits for one ConnectStartAsync run. The loop ends as soon as the callback
        // reports any result other than Downloading.
        while (!isDlFinish)
        {
            yield return StartCoroutine(dlcHandler.ConnectStartAsync((VCDownloadApiHandler.ProgressInfo info) =>
            {
                if (info.result != VCDownloadApiHandler.Result.Downloading)
                {
                    isDlFinish = true;
                }
            }));
        }
        
        //ダウンロード完了
        if(isDlFinish)
        {
            //DL完了したのでSaveしてるタイトルのアクセス時刻を更新
            if (Directory.Exists (VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/"))
            {
                // Refreshing the access time keeps the current title out of the age check below,
                // which reads last access times.
                Directory.SetLastAccessTime(VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/", System.DateTime.Now);
            }

            //指定日以上前のDLデータを削除
            string[] directoryList = Directory.GetDirectories(VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT);

            List<int> deleteTargetTitleIdList = new List<int>();
            
            bool deleteFlag = false;
            // Each subfolder of the save root is one title. IsDeleteCheck gets the folder's last
            // access date as yyyyMMdd together with the configured keep days.
            foreach(var Dir in directoryList)
            {
                if(FileUtility.IsDeleteCheck(Directory.GetLastAccessTime(Dir).ToString ("yyyyMMdd"), MasterDao.MCacheStoryResourceKeepDays))
                {
                    deleteFlag = true;
                    // The title id is the last '/'-separated part of the folder path, so ".../12"
                    // gives 12. Convert.ToInt32 throws on a folder name that is not numeric.
                    var pathParts = Dir.Split('/');
                    if(pathParts.Length > 0)
                    {
                        // The target list gets the title id first, then every nonzero DlGroupId of
                        // that title's gstories. Example: title 12 with group ids 0, 40 and 41
                        // adds 12, 40 and 41.
                        deleteTargetTitleIdList.Add(System.Convert.ToInt32(pathParts[pathParts.Length-1]));

                        var MgstoryDtoList = MasterDao.MGstoryDao.GetDtoListTitle(System.Convert.ToInt32(pathParts[pathParts.Length-1]));
                        //すべてのゲノム分を削除対象にする
                        foreach(var dto in MgstoryDtoList)
                        {
                            if(dto.DlGroupId != 0)
                            {
                                deleteTargetTitleIdList.Add(dto.DlGroupId);
                            }
                        }
                    }
                }
                
            }
            // A delete handler is created and awaited only when at least one folder was old
            // enough.
            if(deleteFlag)
            {
                VCDownloadApiHandler dlcDeleteHandler = new VCDownloadApiHandler(deleteTargetTitleIdList);
                yield return StartCoroutine(dlcDeleteHandler.DeleteStartAsync());
            }
        }
    }

    /// <summary>
    /// Fetches one script file. For languages other than Japanese the URL is first swapped for a
    /// translated one. If the download fails, the scene stored in SCENE_NAME is loaded, with
    /// HomeScene as the fallback.
    /// </summary>
    public IEnumerator DownloadCurrentStory(string GstoryTypeId, string ScriptId, string uid)
    {
        if (!isTry)
        {
            isTry = true;
            MTitleDto titleDto = MasterDao.MTitleDao.GetDto(SessionData.Get<int>(SessionDataKey.TITLE_ID));
            // Example: SRC_DOMAIN "D/", domain "abc", gstory "3" and script "101" give
            // "D/contents/abc/gstory/3/scripts/101.bytes". The save path below uses the session's
            // GSTORY_ID, not the GstoryTypeId argument.
            string dlUrl = string.Format("{0}contents/{1}/gstory/{2}/scripts/{3}.bytes", MasterDao.SRC_DOMAIN, titleDto.DomainName, GstoryTypeId, ScriptId);
            string savePath = string.Format("{0}/Story/{1}/{2}/{3}.bytes",
                VCPlugin.GetPersistentDataPath(), SessionData.Get<int>(SessionDataKey.TITLE_ID),
                SessionData.Get<int>(SessionDataKey.GSTORY_ID), ScriptId);
			// No translation lookup is made when the language is unset or Japanese.
			if (LanguageManager.currentLanguage != LanguageManager.LanguageCode.none && LanguageManager.currentLanguage != LanguageManager.LanguageCode.ja) 
			{
				// The nested enumerator is yielded, so the download below starts only after the
				// callback has replaced dlUrl.
				yield return TranslationHelper.GetTranslatedPath (dlUrl, GstoryTypeId, titleDto, path =>
				{
					dlUrl = path.url;
				});
			}

			yield return CommonWebRequest.Download(dlUrl, savePath, result =>
            {
                if(!result)
                {
                    StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));
                    isTry = false;
                }
                else
                {
                    isTry = false;
                }
            }, true);
        }
    }

    /// <summary>
    /// Runs after the engine loads a script. It starts the material download for chat stories,
    /// marks playback as started, drops cached data unless the gstory was bulk-downloaded, and
    /// starts the server start call and the post-load dialogs.
    /// </summary>
    void OnAfterScriptLoad(Config config)
    {
        PersonalConfig cfg = config as PersonalConfig;
        Debug.Log("OnAfterScriptLoad(): " + cfg);

        //七話まで落としているお話しが解放後作成を実施していなくても
        //ダウンロードを実施する。
        if (!SessionData.Get<bool>(SessionDataKey.COMIC_STORY_FLAG))
        {
            StartCoroutine(DownloadMaterials());
        }

        playbackStarted = true;

        // Any saved NEXT_FREE_STORY_DATA entry is removed once a script has actually loaded.
        if (VCPermanentData.HasKeyAndNullOrEmptyCheck("NEXT_FREE_STORY_DATA"))
        {
            VCPermanentData.Delete("NEXT_FREE_STORY_DATA");
        }

        // Uses the same bulk-download test as OnBeforeLoadScript, so caches are deleted only for
        // stories that were fetched one script at a time.
        if (!PrefsCustomData.IsCheckData("BULK_DOWNLOAD_DATA", System.Convert.ToInt32(config.GstoryTypeId)))
        {
            _StoryResource.DeleteCaches();
        }

        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add("scenario_id", cfg.MScenarioId);
        // StoryStart and AfterScriptLoad run side by side, and neither waits for the other.
        StartCoroutine(StoryStart(dic, config));

        StartCoroutine(AfterScriptLoad(config as PersonalConfig));
    }

    /// <summary>
    /// Reports the story start to the server. It stores shortcut info, prefetches the scripts the
    /// reply lists as following, and passes the reply to StoryDownloadController.Parse2Session.
    /// </summary>
    public IEnumerator StoryStart(Dictionary<string, object> sendDic, Config config)
    {
        var process = CommonWebRequest.Api("/api/story_start_api.php", sendDic,
          response =>
          {
              Dictionary<string, object> res_data = ScriptEngine.MiniJson.Deserialize(response) as Dictionary<string, object>;

              // Shortcut data is set only when the reply has both the contents name and the story
              // name.
              if (res_data.ContainsKey("contents_name") && res_data.ContainsKey("story_name"))
              {
                  ShortCutStoryHelper.SetStory(res_data);
              }

              // following_next_script_id is read as a JSON object. Each of its values is a script
              // id, and its file is saved under the reply's gstory_id rather than the session's.
              if (res_data.ContainsKey("following_next_script_id") && res_data["following_next_script_id"] != null)
              {
                      //モバMTitleから対象titleIDに該当するdomainname取得
                  MTitleDto TitleDto = MasterDao.MTitleDao.GetDto(SessionData.Get<int>(SessionDataKey.TITLE_ID));

                  foreach(var ScriptId in (res_data["following_next_script_id"] as Dictionary<string, object>).Values)
                  	{
                      // This has the same URL shape as in DownloadCurrentStory, with the gstory id
                      // taken from the reply.
                      string dlUrl = string.Format("{0}contents/{1}/gstory/{2}/scripts/{3}.bytes", MasterDao.SRC_DOMAIN, TitleDto.DomainName, res_data["gstory_id"], ScriptId.ToString());
                      string savePath = string.Format("{0}/Story/{1}/{2}/{3}.bytes",
                          VCPlugin.GetPersistentDataPath(), SessionData.Get<int>(SessionDataKey.TITLE_ID),
                          res_data["gstory_id"], ScriptId.ToString());
	                    // For translated languages, the download starts inside the callback, after
	                    // the URL is replaced. Either way the downloads run on their own with no
	                    // callback, and StoryStart does not wait for them.
	                    if (LanguageManager.currentLanguage != LanguageManager.LanguageCode.none && LanguageManager.currentLanguage != LanguageManager.LanguageCode.ja)
	                    {
	                        StartCoroutine(TranslationHelper.GetTranslatedPath (dlUrl, res_data["gstory_id"].ToString (), TitleDto, path =>
	                        {
	                            dlUrl = path.url;
	                            StartCoroutine(CommonWebRequest.Download(dlUrl, savePath, null, true));
	                        }));
	                    }
	                    else 
	                    {
	                        StartCoroutine(CommonWebRequest.Download (dlUrl, savePath, null, true));
	                    }
                  }
              }

              StoryDownloadController.Parse2Session(res_data);
          }, true);

        // The request enumerator is advanced by hand, one step per frame, until it ends. The
        // values it yields are not passed on to Unity.
        while (process.MoveNext())
        {
            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// Saves the handler's text progress and installs a fresh TextProgress, then locks chat
    /// scrolling while the secret dialog and, when applicable, the love dialog are shown.
    /// Afterwards it restores both the progress and the scrolling.
    /// </summary>
    IEnumerator AfterScriptLoad(PersonalConfig config)
    {
        TextProgress progress = _Handler.Progress;
        _Handler.OnReceiveTextProgress(new TextProgress());

        ChatDialog.Singleton().DisableScroll();

        NSecretDialog.Singleton().Show(config.ClearDialogNumber, config.SecretDialogNumber);
        while (NSecretDialog.Singleton().IsShowing())
        {
            yield return 0;
        }

        // Any value other than TRUE, including an unset tribool, shows the love dialog.
        if (config.IsNextFreePlay != Config.Tribool.TRUE)
        {
            if (startFromFree)
            {
                startFromFree = false;
            }

            NLoveDialog.Singleton().Show(config.Score, config.BranchScore);
            while (NLoveDialog.Singleton().IsShowing())
            {
                yield return 0;
            }
        }

        _Handler.OnReceiveTextProgress(progress);

        ChatDialog.Singleton().EnableScroll();
    }

	/// <summary>
	/// Merges the incoming config into the handler's live config. When a next script id is present,
	/// it points the engine at that script. Otherwise it finishes the handler or only logs an
	/// error.
	/// </summary>
	void OnCheckedNextStory(Config config)
	{
		Log.Singleton().Info = "OnCheckedNextStory(): " + config.ToString();
        Config cfg = _Handler.GetConfig();
        cfg.Merge(config);
        PersonalConfig cf = cfg as PersonalConfig;

        if (cf == null)
        {
            Debug.LogError("INVALID config: " + cf);
            return;
        }

		if (!string.IsNullOrEmpty(cf.NextScriptId))
		{
			// This redirect takes effect through the handler's config object, which GetConfig
			// returned and which was merged above.
			cfg.GstoryTypeId = cf.NextGstoryTypeId;
			cfg.GotoScenarioId = cf.NextScriptId;
		    cf.MScenarioId = Convert.ToInt32(cf.NextScenarioId); 
            // Resets the resource's status for the script that is about to load.
            _StoryResource.ClearCurrentStatus(cf.NextScriptId);
            Log.Singleton().Info = "GOTO: " + cfg.GstoryTypeId + "." + cfg.GotoScenarioId + "." + cf.MScenarioId;
		}
		else
		{
			// When there is neither a next script nor a finish flag, only an error is logged and
			// the story stays where it is.
			if (cf.IsGoingToFinish())
			{
				_Handler.Finish();
			}
			else
			{
				Debug.LogError("NO HANDLING");
			}
		}
	}

    /// <summary>
    /// Hides the chat menu on any tap. It returns false in every case.
    /// </summary>
    bool OnPressAnywhere()
    {
        ChatMenuDialog.Singleton().HideSoon();
        return false;
    }

    /// <summary>
    /// Builds the story end payload and waits for StoryEnd.
    /// </summary>
    public IEnumerator OnEndScript(Config config)
    {
        PersonalConfig cfg = config as PersonalConfig;
        //データ飛ばし

        Dictionary<string, object> dic = new Dictionary<string, object>();

        Dictionary<string, object> playerChoicedTemp = new Dictionary<string, object>();

        playerChoicedTemp = _Handler.PlayerChoiced;

        // A null or empty choice record leaves out "choice_answer" entirely.
        if(playerChoicedTemp != null)
        {
            if(playerChoicedTemp.Count > 0)
            {
                //前回選択した選択肢を送る時は送る
                dic.Add("choice_answer", playerChoicedTemp);
            }            
        }
        

        dic.Add("gstory_id", config.GstoryTypeId);
        dic.Add("scenario_id", cfg.MScenarioId);
        dic.Add("title_id", SessionData.Get<int>(SessionDataKey.TITLE_ID));
        // The reward flag is always sent as 1.
        dic.Add("reward_chapter_appli_flag", 1);
        yield return StartCoroutine(StoryEnd(dic, config));
    }


    /// <summary>
    /// Posts the story end. The reply sets SCENARIO_ID from next_scenario_id, is parsed into the
    /// config and is passed to OnCheckedNextStory. After that the restart flag is cleared and, only
    /// when a reply arrived, the dialog is reset.
    /// </summary>
    IEnumerator StoryEnd(Dictionary<string, object> sendDic, Config config)
    {
        string resData = "";

        var process = CommonWebRequest.Api("/api/story_end_api.php", sendDic,
            response =>
            {
                resData = response;

                Dictionary<string, object> res_data = null;
                res_data = ScriptEngine.MiniJson.Deserialize(resData) as Dictionary<string, object>;
                
                // The reply must contain next_scenario_id, because indexing a missing key throws
                // before Parse and OnCheckedNextStory run.
                SessionData.Set<int>(SessionDataKey.SCENARIO_ID, Convert.ToInt32(res_data["next_scenario_id"]));

                config.Parse(res_data);

                OnCheckedNextStory(config);

            }, true);

        while (process.MoveNext())
        {
            yield return null;
        }

        //クリアポップアップから、再度おはなし画面まで戻ってきた時のために
        SessionData.Set<bool>(SessionDataKey.CHAT_STORY_RESTART_FLAG, false);
        // resData stays empty unless the response callback ran with text. In that case the dialog
        // reset below is skipped.
        if(String.IsNullOrEmpty(resData))
        {
            yield break;
        }

        // This is the same layout reset as in onClickReturnButton and OnDestroy.
        ChatDialog._Y = -60;

        ChatDialog.isSpace = false;

        if (SessionData.Get<bool>(SessionDataKey.COMIC_STORY_FLAG))
        {
            ComicController.Singleton().ClearDialog();
        }
        else
        {
            ChatController.Singleton().ClearDialog();
        }

        yield return null;
    }

    /// <summary>
    /// Clears the popup type, remembers where the finish wants to go for OnGotoAnotherScene, and
    /// asks the active comic or chat controller to read the next chapter.
    /// </summary>
    void OnReceiveFinish(FinishSetting finish)
    {
        ((Config)_Handler.GetConfig() as PersonalConfig).IsPopupDialogType = 0;
        _FinishDestination = finish.Destination;

        if (SessionData.Get<bool>(SessionDataKey.COMIC_STORY_FLAG))
        {
            ComicController.Singleton().ReadNextChapter();
        }
        else
        {
            ChatController.Singleton().ReadNextChapter();
        }
    }

    /// <summary>
    /// The startFromFree flag set here is consumed by the next AfterScriptLoad.
    /// </summary>
    public void WebviewClose()
    {
        _PlayEndDialopFlag = false;
        startFromFree = true;
    }

    /// <summary>
    /// Shows the finish dialog only after a script has loaded at least once.
    /// </summary>
    public void FinishDialogShow()
    {
        if (playbackStarted)
        {
            NFinishDialog.Singleton().Show();
        }
    }

    /// <summary>
    /// When no finish destination was recorded (the enum's zero value), this runs
    /// GoingToOtherScene. Otherwise it switches on the destination.
    /// </summary>
    void OnGotoAnotherScene(Config config)
    {
        if (_FinishDestination == default(FinishDestination))
        {
            StartCoroutine(GoingToOtherScene(config as PersonalConfig));
            return;
        }

        switch (_FinishDestination)
        {
            // STORY_SELECT and the default case both end any tutorial in progress and load the
            // scene saved in SCENE_NAME. The four named cases in between do nothing here.
            case FinishDestination.STORY_SELECT:

                //長押しした際に、Popupに行った場合チュートリアルを終了できていない時があるので
                //インゲームに到達した時点で、常にチュートリアルを終了させる
                if (SessionData.Get<bool>(SessionDataKey.TUTORIAL_START_FLAG, false))
                {
                    SessionData.Set<bool>(SessionDataKey.TUTORIAL_START_FLAG, false);
                }

                StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));
                break;
            case FinishDestination.SELECT:
                break;
            case FinishDestination.EXTRA_SELECT:
                break;
            case FinishDestination.ITEM_VIEW:
                break;
            case FinishDestination.COMPLETE_PANEL:
                break;

            default:
                //長押しした際に、Popupに行った場合チュートリアルを終了できていない時があるので
                //インゲームに到達した時点で、常にチュートリアルを終了させる
                if (SessionData.Get<bool>(SessionDataKey.TUTORIAL_START_FLAG, false))
                {
                    SessionData.Set<bool>(SessionDataKey.TUTORIAL_START_FLAG, false);
                }

                StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));
                break;
        } 
    }

    /// <summary>
    /// Unless the return button was pressed, this shows the end dialogs, closes the transition
    /// mask, counts the clear and sets where the title scene should open. In every case it then
    /// loads ClearPopupScene.
    /// </summary>
    public IEnumerator GoingToOtherScene(PersonalConfig config)
    {
		if (!_returnFlag) {
			MGstoryDto Gstorydto = MasterDao.MGstoryDao.GetDto(config.GstoryId);
			MGstoryDto NextGstorydto = null;
			// The next gstory is looked up only when its id is non-empty. int.Parse throws on text
			// that is not numeric.
			if (!string.IsNullOrEmpty (config.NextGstoryTypeId)) {
				NextGstorydto = MasterDao.MGstoryDao.GetDto (int.Parse (config.NextGstoryTypeId));
			}
		
			// The love dialog appears only when free play ended here, while the secret dialog is
			// always shown.
			if (config.IsFreePlayEnd == Config.Tribool.TRUE) {
				NLoveDialog.Singleton ().Show (config.Score, config.BranchScore);
				while (NLoveDialog.Singleton ().IsShowing ()) {
					yield return 0;
				}
			}

			NSecretDialog.Singleton ().Show (config.ClearDialogNumber, config.SecretDialogNumber);
			while (NSecretDialog.Singleton ().IsShowing ()) {
				yield return 0;
			}

			MaskingTransitionPlayer.Singleton ().Close ();
		
			// A 0.3 second pause follows closing the mask, before the counters and session values
			// change.
			yield return new WaitForSeconds (0.3f);
			// The count is kept as a string. A missing or empty value becomes "1", and "4" becomes
			// "5".
			if (VCPermanentData.HasKeyAndNullOrEmptyCheck ("STORY_CLEAR_COUNT")) {
				int storyClearCount = int.Parse (VCPermanentData.GetData ("STORY_CLEAR_COUNT"));
				storyClearCount += 1;
				VCPermanentData.SetData ("STORY_CLEAR_COUNT", storyClearCount.ToString ());
			} else {
				VCPermanentData.SetData ("STORY_CLEAR_COUNT", "1");
			}

			// チュートリアルの場合
			if (SessionData.Get<bool>(SessionDataKey.TUTORIAL_START_FLAG, false)) {
				// チュートリアル終了
				SessionData.Set<bool>(SessionDataKey.TUTORIAL_START_FLAG, false);

				// The tutorial path resets the popup flag, reports the tutorial end and always
				// routes to TitleScene on tab 2.
				SessionData.Set<int> (SessionDataKey.WEBVIEW_POPUP_FLAG, 0);

				// ADJUST
				AdjustSettings.TrackEventTutorialEnd (SessionData.Get<int> (SessionDataKey.TITLE_ID));

				// ・チュートリアルのみのユーザは攻略一覧の2番目のタブ、かつメインゲノムを表示
				// ・チュートリアル以外のゲームプレイユーザは攻略一覧の2番目のタブを表示
				SessionData.Set<SceneName> (SessionDataKey.SCENE_NAME, SceneName.TitleScene);
				SessionData.Set<int> (SessionDataKey.TITLE_SCENE_TITLE_ID, SessionData.Get<int> (SessionDataKey.TITLE_ID));
				SessionData.Set<int> (SessionDataKey.TITLE_SCENE_SELECT_TAB_FROM_WEBVIEW, 2);

				// １話クリア時点で最初の初回ポップアップを出し、重複表示抑制
				if (UserDao.GetDtoTutorialDisplay (TutorialType.TitleSceneFirstTime, SessionData.Get<int> (SessionDataKey.TITLE_SCENE_TITLE_ID, 1)))
				{
					// The tutorial state is updated only when GetDtoTutorialDisplay returns true
					// for the title scene's title id, with 1 as the fallback.
					yield return StartCoroutine (TutorialUpdateDao.Using (TutorialType.TitleSceneFirstTime, true, SessionData.Get<int> (SessionDataKey.TITLE_SCENE_TITLE_ID, 1)));
				}
			} else {
				int genreType = MasterDao.MGenreDao.GetGenreTypeMap () [Gstorydto.GenreId];
				// && binds tighter than ||, so this reads (StoryType 1 and genreType not 3) or
				// (StoryType 1 and GenreId 7). Example: StoryType 1, genreType 3 and GenreId 7
				// give true, while StoryType 2 always gives false.
				if (Gstorydto.StoryType == 1 && genreType != 3 || (Gstorydto.StoryType == 1 && Gstorydto.GenreId == 7)) {
					SessionData.Set<SceneName> (SessionDataKey.SCENE_NAME, SceneName.TitleScene);
					SessionData.Set<int> (SessionDataKey.TITLE_SCENE_TITLE_ID, SessionData.Get<int> (SessionDataKey.TITLE_ID));
					SessionData.Set<int> (SessionDataKey.TITLE_SCENE_SELECT_TAB_FROM_WEBVIEW, 2);

					SessionData.Set<int> (SessionDataKey.WEBVIEW_POPUP_FLAG, 0);

					// The character to select is set only when a next gstory was found.
					if (NextGstorydto != null) {
						SessionData.Set<int> (SessionDataKey.TITLE_SCENE_SELECT_CHARA, NextGstorydto.CharaId);
					}
				}

				// This check runs whether or not the routing above applied.
				if (UserDao.GetDtoTutorialDisplay (TutorialType.TitleSceneFirstTime, SessionData.Get<int> (SessionDataKey.TITLE_SCENE_TITLE_ID, 1)))
				{
					yield return StartCoroutine (TutorialUpdateDao.Using (TutorialType.TitleSceneFirstTime, true, SessionData.Get<int> (SessionDataKey.TITLE_SCENE_TITLE_ID, 1)));
				}
			}
		}
        // Reached on both paths, including after the return button.
        StartCoroutine(CommonSceneManager.LoadScene(SceneName.ClearPopupScene));
    }

	/// <summary>
	/// Re-enables the graphics root for the active story type, checking comic first, then chat, and
	/// touching neither when both flags are off. It resets the dialog layout and finishes the
	/// handler with _returnFlag set, so that GoingToOtherScene skips its clear steps.
	/// </summary>
	public void onClickReturnButton()
	{
		if (SessionData.Get<bool> (SessionDataKey.COMIC_STORY_FLAG)) {
			ComicController.enableGraphicsRoot ();
		} else if (SessionData.Get<bool> (SessionDataKey.CHAT_STORY_FLAG)) {
			ChatController.enableGraphicsRoot ();
		}

		_returnFlag = true;
		ChatDialog._Y = -60;
		ChatDialog.isSpace = false;
		_Handler.Finish ();
	}

    /// <summary>
    /// Fixed layout: horizontal orientation, fitted to width, on a 450 by 800 base rectangle at the
    /// origin.
    /// </summary>
    public class PersonalDisplayConfig : ScriptEngine.Site.DisplayConfig
    {
        public override OrientationType Orientation
        {
            get
            {
                return OrientationType.HORIZONTAL;
            }
        }
        public override Config.DisplayFitCode DisplayFit
        {
            get
            {
                return Config.DisplayFitCode.WIDTH;
            }
        }
        /// <summary>
        /// 基礎サイズ
        /// </summary>
        public override Rect BasicSize
        {
            get
            {
                return new Rect(0f, 0f, 450f, 800f);
            }
        }
    }

    /// <summary>
    /// Text box settings. The color comes from PortalConfig, and the position and timing values are
    /// constants.
    /// </summary>
    public class PersonalTextBoxConfig : ScriptEngine.Site.TextBoxConfig
    {
        public override Color TextColor
        {
            get
            {
                return PortalConfig.STORY_TEXT_COLOR;
            }
        }

        public override Vector3 Position
        {
            get
            {
                return new Vector3(-200f, 125f, 0f);
            }
        }

        /// <summary>
        /// 30文字あたりの自動送り待ち時間(ミリセック)
        /// </summary>
        public override float WaitAutoLow
        {
            get
            {
                // The slow auto speed waits the longest: 100 here, against 30 for normal and 10
                // for high.
                return 100f;
            }
        }

        /// <summary>
        /// 30文字あたりの自動送り待ち時間(ミリセック)
        /// </summary>
        public override float WaitAutoNormal
        {
            get
            {
                return 30f;
            }
        }

        /// <summary>
        /// 30文字あたりの自動送り待ち時間(ミリセック)
        /// </summary>
        public override float WaitAutoHigh
        {
            get
            {
                return 10f;
            }
        }

        /// <summary>
        /// 戻る時の追加待ち時間(ミリセック)
        /// </summary>
        public override float WaitBack
        {
            get
            {
                return 10f;
            }
        }
    }

    /// <summary>
    /// Selector text takes its color from PortalConfig and uses the default selector style.
    /// </summary>
    public class PersonalSelectorConfig : ScriptEngine.Site.SelectorConfig
    {
        public override UnityEngine.Color TextColor
        {
            get
            {
                return PortalConfig.SELECTOR_TEXT_COLOR;
            }
        }
        public override ScriptEngine.SelectorStyleType Style
        {
            get
            {
                return ScriptEngine.SelectorStyleType.DEFAULT;
            }
        }
    }

    /// <summary>
    /// History text color, read from PortalConfig.
    /// </summary>
    public class PersonaHistoryConfig : ScriptEngine.Site.HistoryConfig
    {
        public override UnityEngine.Color TextColor
        {
            get
            {
                return PortalConfig.HISTORY_TEXT_COLOR;
            }
        }
    }
    /// <summary>
    /// Error text color, read from PortalConfig.
    /// </summary>
    public class PersonaErrorConfig : ScriptEngine.Site.ErrorConfig
    {
        public override UnityEngine.Color TextColor
        {
            get
            {
                return PortalConfig.ERROR_TEXT_COLOR;
            }
        }
    }

    /// <summary>
    /// Always reports Japanese to the engine. LanguageManager.currentLanguage only changes which
    /// script URL is downloaded.
    /// </summary>
    public class PersonalSystemConfig : ScriptEngine.Site.SystemConfig
    {
        public override ScriptEngine.Site.Language Language
        {
            get
            {
                return ScriptEngine.Site.Language.JAPANESE;
            }
        }
    }
}
