using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Text;
using ScriptEngine;
using static ScriptEngine.PlaySetting;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Unity component for the story loading scene; the serialized fields are assigned in the scene,
/// and its coroutines run on this object, so they stop if the object is destroyed or disabled.
/// </summary>
public class StoryDownloadController : MonoBehaviour
{
    /// <summary>
    /// Filled from 0 to 1 by the DownloadMaterials progress callback as downloadedCount /
    /// downloadRequestCount.
    /// </summary>
    [SerializeField] private UITexture progressBar;
    [SerializeField] private GameObject background;
    [SerializeField] private GameObject loadingImage;

    /// <summary>
    /// Stays normal until GetScriptTask gets a non-empty response; StartTask and
    /// LoadXml(XmlDocument) read it afterwards.
    /// </summary>
    private E_PlayMode _playMode = E_PlayMode.normal;
    private bool isDlFinish = false;
    /// <summary>
    /// Set by a failed script download or an XML parse failure; DownloadScript checks it after
    /// loading to decide whether to leave for the play scene.
    /// </summary>
    private bool isStoryDlError = false;
    /// <summary>
    /// False until LoadXml(XmlDocument) has finished downloading all materials; OnTapBackground
    /// does nothing before then.
    /// </summary>
    private bool isTap = false;
    private float progressValue = 0.0f;
    /// <summary>
    /// Filled in Start with keys 1 (circle meter) and 2 (rod meter); LoadXml looks it up with
    /// scoreDiplayId, so only these two nonzero ids have an entry.
    /// </summary>
    private Dictionary<int, List<string>> otherThanBitesDic = new Dictionary<int, List<string>>();
    private List<string> loveMeterMaterialList = new List<string>(){
        "object_needle.png",
        "object_display.png",
        "bg_pop_top.png",
        "bg_pop_bottom.png"
    };
    private List<string> loveMeterRodMaterialList = new List<string>(){
        "rod_object_needle.png",
        "rod_object_bg.png",
        "rod_object_n.png",///通常
        "rod_object_h.png",///ハイ
        "rod_object_sh.png",///スーパーハイ
        "rod_object_label_n.png",///通常
        "rod_object_label_h.png",///ハイ
        "rod_object_label_sh.png",///スーパーハイ
    };
    /// <summary>
    /// These values match the score_display_type field returned by the script API and stored in
    /// scoreDiplayId.
    /// </summary>
    private const int SCORE_DISPLAY_FLAG_CIRCLE = 1;
    private const int SCORE_DISPLAY_FLAG_ROD = 2;


    /// <summary>
    /// Path segment placed between the download URL root and the title id when
    /// DownloadScriptMaterial builds a material URL.
    /// </summary>
    private const string ADVANCE_DL_DIR = "common/1.0.0/";
    /// <summary>
    /// Holds the handler's downloaded count plus one, so the bar counts the file in progress as
    /// done.
    /// </summary>
    private float downloadedCount = 0f;
    private float downloadRequestCount = 0f;
    private GameObject progressBarObject = null;
    private UILabel progressLabel = null;
    private string progress;
    public MTitleDto titleDto;
    public MGstoryDto gstoryDto;
    /// <summary>
    /// Written by DownloadScript and then overwritten by each DownloadScriptMaterial call, so it
    /// holds whichever path was set last.
    /// </summary>
    private string savePath;
    /// <summary>
    /// Taken from score_display_type; 0 means no love meter images are queued in LoadXml.
    /// </summary>
    private int scoreDiplayId = 0;

    void Awake()
    {
        progressBar.fillAmount = 0f;

        // GameObject.Find returns null when no active object has this name; the label is looked up
        // only in the novel story scene.
        this.progressBarObject = GameObject.Find("ProgressBar");

        if (SceneManager.GetActiveScene ().name == SceneName.StorySceneNovel.ToString() && this.progressBarObject != null){
            Transform labelTransform = this.progressBarObject.transform.Find("ProgressLabel");
            if (labelTransform != null){
                // 進捗ラベルを取得する
                this.progressLabel = labelTransform.GetComponent<UILabel>();
                // ラベルを初期化
                this.progressLabel.text = "";
            }
        }

        // Shared scene setup runs before this component's own Start work.
        CommonSceneManager.AwakeScene();

        StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_SCREEN_VIEW, "StoryScene", "", "", ""));
    }

    void Start()
    {
        // Kept hidden until StartTask has finished CommonSceneManager.StartScene.
        background.SetActive(false);
        SetResolution.SettingFirstLeftOrientation();

        otherThanBitesDic.Add(SCORE_DISPLAY_FLAG_CIRCLE, this.loveMeterMaterialList);
        otherThanBitesDic.Add(SCORE_DISPLAY_FLAG_ROD, this.loveMeterRodMaterialList);
        // The progress bar is shown only for comic stories, the only kind routed through
        // DownloadMaterials.
        if (SessionData.Get<bool>(SessionDataKey.COMIC_STORY_FLAG))
        {
            this.progressBarObject.SetActive(true);
        }
        else{
            this.progressBarObject.SetActive(false);
        }

        // All loading runs as one coroutine chain so each step can wait on the previous one.
        StartCoroutine(StartTask());
    }

    void Update () {
    }

    /// <summary>
    /// 初期処理
    /// </summary>
    IEnumerator StartTask()
    {
        // The request uses the STORY_* session keys; the response later fills the separate
        // GSTORY_ID, TITLE_ID, SCRIPT_ID and SCENARIO_ID keys that the download steps read.
        Dictionary<string, object>sendDic = new Dictionary<string, object>();
        sendDic.Add("scenario_id", SessionData.Get<int>(SessionDataKey.STORY_SCENARIO_ID));
        sendDic.Add("gstory_id", SessionData.Get<int>(SessionDataKey.STORY_GSTORY_ID));
        sendDic.Add("title_id", SessionData.Get<int>(SessionDataKey.STORY_TITLE_ID));
        sendDic.Add("chapter_id", SessionData.Get<int>(SessionDataKey.STORY_CHAPTER_ID));

        // Must finish first, because it sets _playMode, which the orientation and background
        // choices below depend on.
        yield return StartCoroutine(GetScriptTask(sendDic));

        // Novel mode forces portrait; other modes go back to the first left-landscape orientation.
        if (_playMode == E_PlayMode.novel)
        {
            SetResolution.Set(SetResolution.Resolution.Portrait);
        }
        else
        {
            SetResolution.ResetFirstLeftOrientation();
        }

        // The background is shown only after the shared scene start completes.
        yield return StartCoroutine(CommonSceneManager.StartScene());

        background.SetActive(true);

        if (_playMode == E_PlayMode.novel)
        {
            // Chat stories use the chat background sprite, other novel stories the plain 2D
            // sprite; non-novel modes leave both as they are.
            if(SessionData.Get<bool>(SessionDataKey.CHAT_STORY_FLAG)){
                background.transform.Find("Chat2DSprite").gameObject.SetActive(true);
                background.transform.Find("2D Sprite").gameObject.SetActive(false);
            }else{
                background.transform.Find("Chat2DSprite").gameObject.SetActive(false);
                background.transform.Find("2D Sprite").gameObject.SetActive(true);
            }
        }

        // Comic stories first fetch their download groups; DownloadMaterials then starts
        // DownloadScript itself.
        if (SessionData.Get<bool>(SessionDataKey.COMIC_STORY_FLAG))
        {
            yield return StartCoroutine(DownloadMaterials());
        }
        else
        {
            yield return StartCoroutine(DownloadScript());
        }
    }

    /// <summary>
    /// シナリオの情報を取得
    /// </summary>
    /// <param name="sendDic"></param>
    /// <returns></returns>
    public IEnumerator GetScriptTask (Dictionary<string, object> sendDic) 
    {
        // Collects score_base_list values with duplicates removed, keeping first-seen order.
        List<int> score_list = new List<int>();

        string responseData = "";
        // The API enumerator is stepped by hand, one frame per step, so Unity never sees what it
        // yields; the callback stores the raw response text.
        var process = CommonWebRequest.Api("/api/get_script_api.php", sendDic, (response) => { responseData = response; }, true, log_text: null);
        while(process.MoveNext()){ 
            yield return null; 
        }

        // An empty response ends here without touching SessionData, leaving _playMode at normal.
        if (String.IsNullOrEmpty (responseData)) {
            yield break;
        } 
        else 
        {
            //経過保存値初期化
            SessionData.ScenarioSessionDataClear ();

            // The indexers below throw KeyNotFoundException if the JSON object lacks any of these
            // keys.
            IDictionary<string, object> responseDataDic = SolteDor.MiniJson.Deserialize (responseData) as Dictionary<string, object>;

            SessionData.Set<int> (SessionDataKey.GSTORY_ID, Convert.ToInt32 (responseDataDic ["gstory_id"]));
            SessionData.Set<int> (SessionDataKey.TITLE_ID, Convert.ToInt32 (responseDataDic ["title_id"]));
            SessionData.Set<int> (SessionDataKey.SCRIPT_ID, Convert.ToInt32 (responseDataDic ["script_id"]));
            SessionData.Set<int> (SessionDataKey.SCENARIO_ID, Convert.ToInt32 (responseDataDic ["scenario_id"]));
            // A null score is stored as int.MinValue so later readers can tell "no score" from a
            // real 0.
            SessionData.Set<int>(SessionDataKey.SCORE, responseDataDic["score"] == null ? int.MinValue : Convert.ToInt32(responseDataDic["score"]));
            SessionData.Set<int>(SessionDataKey.BRANCH_SCORE, Convert.ToInt32(responseDataDic["branch_score"]));
            // A missing or null list is treated as empty; for example [10, 20, 10] becomes [10,
            // 20].
            foreach(var score_base in (responseDataDic ["score_base_list"] as IList) ?? new List<object>()){
                int score_base_int = Convert.ToInt32 (score_base);
                if (!score_list.Contains (score_base_int)) {
                    score_list.Add (score_base_int);
                }
            }
            // Stores null when the server sent a null list, and the deduplicated list otherwise,
            // so readers can tell the two apart.
            SessionData.Set<List<int>> (SessionDataKey.SCORE_BASE_LIST, responseDataDic ["score_base_list"] == null ? null : score_list);
            this.scoreDiplayId = Convert.ToInt32(responseDataDic ["score_display_type"]);

            // The returned mode, not the session value, is what this scene uses for orientation
            // and material choices.
            _playMode = Parse2Session(responseDataDic);
        }        
    }


	/// <summary>
	/// Static so other code can reuse it; each response key is the SessionDataKey name lowercased,
	/// e.g. CHAPTER_NO becomes "chapter_no".
	/// </summary>
	public static E_PlayMode Parse2Session(IDictionary<string, object> responseDataDic)
	{
		#region セーブデータ処理

		// 章番号
		string keyChapterNo = SessionDataKey.CHAPTER_NO.ToString().ToLower();
		// A missing chapter number is stored as -1.
		if (responseDataDic.ContainsKey(keyChapterNo))
			SessionData.Set(SessionDataKey.CHAPTER_NO, Convert.ToInt32(responseDataDic[keyChapterNo]));
		else
			SessionData.Set(SessionDataKey.CHAPTER_NO, -1);

		// タイトル名
		string keyTitleName = SessionDataKey.TITLE_NAME.ToString().ToLower();
		// A missing title name is stored as an empty string.
		if (responseDataDic.ContainsKey(keyTitleName))
			SessionData.Set(SessionDataKey.TITLE_NAME, Convert.ToString(responseDataDic[keyTitleName]));
		else
			SessionData.Set(SessionDataKey.TITLE_NAME, "");

		#endregion

		//ノベル形式を検出する。
		E_PlayMode playMode = E_PlayMode.normal;
		// Looks for "play_mode" in the response.
		string keyPlayMode = SessionDataKey.PLAY_MODE.ToString().ToLower();
		if (responseDataDic.ContainsKey(keyPlayMode))
		{
			// int.TryParse writes 0 to the out value on failure, so this initial 1 is always
			// replaced: "2" gives 2, "abc" gives 0.
			int tryParseResult = 1;
			int.TryParse(Convert.ToString(responseDataDic[keyPlayMode]), out tryParseResult);
			// Enum.ToObject does not check that the number is a defined member, so any integer
			// passes through.
			playMode = (E_PlayMode)Enum.ToObject(typeof(E_PlayMode), tryParseResult);
			// Session keeps the server's mode as parsed, before the chat and comic overrides
			// below.
			SessionData.Set(SessionDataKey.PLAY_MODE, playMode);
		}
		else
		{
            SessionData.Set(SessionDataKey.PLAY_MODE, E_PlayMode.normal);
		}

        //chat stotyは常にnovel
        if (SessionData.Get<bool>(SessionDataKey.CHAT_STORY_FLAG)){
            playMode = E_PlayMode.novel;
        }
        else if (SessionData.Get<bool>(SessionDataKey.COMIC_STORY_FLAG))
        {
            playMode = E_PlayMode.novel;
        }

		return playMode;
	}

	/// <summary>
	/// ノベル形式のセッション情報を消します。
	/// </summary>
	public static void ClearNovelModeSession()
	{
		// Deletes only the play mode entry; chapter number and title name stay in the session.
		SessionData.Delete(SessionDataKey.PLAY_MODE);
	}

    public IEnumerator DownloadMaterials()
    {
        // DlGroupId 0 means no download group, so such ids are skipped below.
        titleDto = MasterDao.MTitleDao.GetDto(SessionData.Get<int>(SessionDataKey.TITLE_ID));
        gstoryDto = MasterDao.MGstoryDao.GetDto(SessionData.Get<int>(SessionDataKey.GSTORY_ID));
        var dlcIdList = new List<int>();
        if (titleDto.DlGroupId != 0){dlcIdList.Add(titleDto.DlGroupId);}
        if (gstoryDto.DlGroupId != 0){dlcIdList.Add(gstoryDto.DlGroupId);}

        // One handler covers the title group and the gstory group together; the list may also be
        // empty.
        SolteDor.VCDownloadUtility.VCDownloadApiHandler dlcHandler = new SolteDor.VCDownloadUtility.VCDownloadApiHandler(dlcIdList);

        // ConnectStartAsync is run again until a callback reports a result other than Downloading.
        while (!isDlFinish)
        {
            yield return StartCoroutine(dlcHandler.ConnectStartAsync(info => 
                {
                    // Adds one so the file currently reported counts as finished on the bar.
                    downloadedCount = (info.downloadedCount + 1);
                    downloadRequestCount = info.downloadRequestCount;
                    if (SessionData.Get<bool>(SessionDataKey.COMIC_STORY_FLAG)){
                        // Example: 2 files done of 5 gives downloadedCount 3 and a fill of 3 / 5 =
                        // 0.6.
                        progressBar.fillAmount = (float)downloadedCount / (float)downloadRequestCount ;
                        if (this.progressLabel != null) {
                            if (info.downloadRequestCount > 0){
                                // Example: downloadedCount 2 and downloadRequestCount 5 give 3 *
                                // 100 / 5 = 60, shown as "60/100%"; a zero request count shows 100
                                // and avoids dividing by zero.
                                progress = Mathf.FloorToInt((info.downloadedCount + 1) * 100 / info.downloadRequestCount).ToString();
                            }else{
                                progress = "100";
                            }
                            this.progressLabel.text = string.Format("{0}/100%", progress);
                        }
                        // Any result other than Downloading ends the loop, whether it reports
                        // success or failure.
                        if(info.result != SolteDor.VCDownloadUtility.VCDownloadApiHandler.Result.Downloading)
                        {
                            isDlFinish = true;
                        }
                    }                    
                }
            ));
        }

        if (isDlFinish)
        {
            //ローカルにある素材を取得
            if (System.IO.Directory.Exists(SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/")){
                // Refreshes this title's folder access time so the expiry scan below does not
                // treat the current title as stale.
                System.IO.Directory.SetLastAccessTime(SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/", System.DateTime.Now);
            }
            // Scans every group folder under the save root, including the current title's.
            string[] dirPaths = System.IO.Directory.GetDirectories(SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT);
            var dlcIdListExpired = new List<int>();
            var dlcFlg = false;
            foreach (string dir in dirPaths)
            {
                // The folder's last access date, as yyyyMMdd, is checked by
                // FileUtility.IsDeleteCheck against the master keep-days setting.
                if (FileUtility.IsDeleteCheck(System.IO.Directory.GetLastAccessTime(dir).ToString("yyyyMMdd"), MasterDao.MCacheStoryResourceKeepDays))
                {
                    dlcFlg = true;
                    // Splits only on '/'; the last segment is used as a title id, and
                    // Convert.ToInt32 throws if that folder name is not numeric.
                    var splittedPath = dir.Split('/');
                    if (splittedPath.Length > 0)
                    {
                        dlcIdListExpired.Add(Convert.ToInt32(splittedPath[splittedPath.Length - 1]));
                        // The expired title's gstory download groups are queued for deletion along
                        // with the title itself.
                        var gstoryTitleList = MasterDao.MGstoryDao.GetDtoListTitle(Convert.ToInt32(splittedPath[splittedPath.Length - 1]));
                        foreach(MGstoryDto gstoryDto in gstoryTitleList){
                            if (gstoryDto.DlGroupId != 0){dlcIdListExpired.Add(gstoryDto.DlGroupId);}
                        }
                    }
                }
            }
            //ダウンロード期限切れの素材削除
            if(dlcFlg){
                // A second handler only deletes; it is built only when at least one folder
                // expired.
                SolteDor.VCDownloadUtility.VCDownloadApiHandler dlcHandler2 = new SolteDor.VCDownloadUtility.VCDownloadApiHandler(dlcIdListExpired);
                yield return StartCoroutine(dlcHandler2.DeleteStartAsync());
            }

            // Started without yield, so DownloadMaterials ends while DownloadScript runs as its
            // own coroutine.
            StartCoroutine(DownloadScript());
        }
    }

    public IEnumerator DownloadScript()
    {
        MTitleDto titleDto = MasterDao.MTitleDao.GetDto(SessionData.Get<int>(SessionDataKey.TITLE_ID));
        MGstoryDto gstoryDto = MasterDao.MGstoryDao.GetDto(SessionData.Get<int>(SessionDataKey.GSTORY_ID));

        var script_id = SessionData.Get<int>(SessionDataKey.SCRIPT_ID);
        var gstory_id = SessionData.Get<int>(SessionDataKey.GSTORY_ID);
        // Example: gstory 7 and script 42 give
        // "<SRC_DOMAIN>contents/<DomainName>/gstory/7/scripts/42.bytes".
        string dlUrl = string.Format("{0}contents/{1}/gstory/{2}/scripts/{3}.bytes", 
            MasterDao.SRC_DOMAIN, titleDto.DomainName, gstory_id, script_id);
        // The local cache path mirrors the ids: <persistent
        // path>/Story/<title>/<gstory>/<script>.bytes.
        savePath = string.Format ("{0}/Story/{1}/{2}/{3}.bytes",SolteDor.VCPlugin.GetPersistentDataPath(), 
            SessionData.Get<int>(SessionDataKey.TITLE_ID), gstory_id, script_id);

        // A cached script file is reused as is; only a missing file is downloaded.
        if (!FileUtility.IsFile(savePath))
        {
            // For any language other than none or Japanese, the URL is swapped for the one
            // TranslationHelper returns.
            if (LanguageManager.currentLanguage != LanguageManager.LanguageCode.none && LanguageManager.currentLanguage != LanguageManager.LanguageCode.ja) {
                yield return TranslationHelper.GetTranslatedPath(
                    dlUrl, gstory_id.ToString (), titleDto, (path) => {
                        dlUrl = path.url;
                    }
                );
            }
            // On failure the scene marks the error, clears the chat flag and loads the scene
            // stored in SCENE_NAME, or HomeScene if none is stored.
            var process = CommonWebRequest.Download(dlUrl, savePath, result => {
                if (!result) {
                    isStoryDlError = true;
                    if (SessionData.Get<bool>(SessionDataKey.CHAT_STORY_FLAG, false))
                    {
                        SessionData.Set<bool>(SessionDataKey.CHAT_STORY_FLAG, false);
                    }
                    StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));
                }
            });

            // Stepped by hand one frame per step, like the API call in GetScriptTask.
            while(process.MoveNext()){
                yield return null;
            }
        }
        // TryLoad parses the script and downloads every material it references before returning
        // here.
        yield return StartCoroutine(TryLoad (savePath));
        //ダウンロードが途中で終了した場合にレースコンディション問題が発生するのを回避
        yield return new WaitForSeconds (0.5f);
        // Only a load with no recorded error moves on; the error paths have already started their
        // own scene change.
        if (!isStoryDlError) {
            // With no first name the name-input popup opens instead of the play scene.
            if(UserDao.FirstName == "" || UserDao.FirstName == ""){
                //名前入力ポップアップ
                CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/NameInputPopup"), null);
            }else if(SessionData.Get<bool>(SessionDataKey.CHAT_STORY_FLAG)){
                // A stored chat scenario id means an earlier chat session; int.Parse throws if the
                // stored text is not a number.
                if(SolteDor.VCPermanentData.GetData("CHAT_STORY_SCENARIO_ID") != ""){
                    // Same scenario as last time: ask whether to restart, store the answer in
                    // CHAT_STORY_RESTART_FLAG, and enter the play scene from the popup's close
                    // callback.
                    if(int.Parse(SolteDor.VCPermanentData.GetData("CHAT_STORY_SCENARIO_ID")) == SessionData.Get<int>(SessionDataKey.SCENARIO_ID)){
                        MessagePopup.Format format = new MessagePopup.Format();
                        format.SetButton(
                            Message.Yes, () => { CommonPopupManager.ClosePopup();
                                SessionData.Set<bool>(SessionDataKey.CHAT_STORY_RESTART_FLAG, true);
                            },
                            Message.No, () => {CommonPopupManager.ClosePopup();
                                SessionData.Set<bool>(SessionDataKey.CHAT_STORY_RESTART_FLAG, false);
                            }
                        );
                        CommonPopupManager.ShowSmallPopupMessage(Message.ChatStoryRestart, () => { CommonSceneManager.GotoPlayScene(this); }, 20, format);
                    }else{
                        // A different scenario always starts fresh.
                        SessionData.Set<bool>(SessionDataKey.CHAT_STORY_RESTART_FLAG, false);
                        CommonSceneManager.GotoPlayScene(this);
                    }
                }else{
                    // With no stored id, CHAT_STORY_RESTART_FLAG is left as it was.
                    CommonSceneManager.GotoPlayScene(this);
                }
            }else{
                CommonSceneManager.GotoPlayScene(this);
            }
        }
    }

    public IEnumerator DownloadScriptMaterial(string fileName)
    {
        // Material URLs and save folders are both keyed by the current title id.
        string dlUrl = SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_URL_ROOT + ADVANCE_DL_DIR + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/" + fileName;
        string saveDir = SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/";
        // Refuses names that resolve outside the title folder, such as "../other.png", and
        // downloads nothing for them.
        if (!IsInsideFolder(saveDir, saveDir + fileName)){
            yield break;
        }
        // Overwrites the shared savePath field; DownloadScript no longer needs its own value by
        // the time this runs.
        savePath = saveDir + fileName;

        // Files already on disk are not downloaded again.
        if (FileUtility.IsFile(savePath)){
            yield break;
        }
        //ダウンロード
        var dl = CommonWebRequest.Download(dlUrl, savePath, result =>
                {
                    // Only success is logged; a failed material download does not stop the loop in
                    // LoadXml.
                    if (result){
                        Debug.LogError("OK=== : " + dlUrl);
                    }
                }, useFirstServer: false);

        // Stepped by hand one frame per step until the download enumerator ends.
        while (dl.MoveNext()) { yield return null; }
    }

    /// <summary>
    /// Returns true only when path, after resolving "." and "..", lies under baseDir; any exception
    /// from path resolution counts as outside.
    /// </summary>
    private static bool IsInsideFolder(string baseDir, string path)
    {
        try
        {
            // Adds exactly one trailing separator so "/data/12" does not match "/data/123/x.png"
            // but does match "/data/12/x.png".
            string fullBase = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(fullBase, StringComparison.Ordinal);
        }
        catch (Exception)
        {
            return false;
        }
    }

    public void OnTapBackground ()
    {
        // Taps before LoadXml(XmlDocument) finishes are ignored.
        if(isTap)
        {
            // Chat stories and users without a first name never leave from a tap; they use the
            // popup flows in DownloadScript.
            if(!SessionData.Get<bool>(SessionDataKey.CHAT_STORY_FLAG) && UserDao.FirstName != "" && UserDao.FirstName != "")
            {
                CommonSceneManager.GotoPlayScene(this);
            }
        }
    }

    public IEnumerator TryLoad(string path)
    {
        // FileMode.Open throws if the file does not exist; the stream stays open until LoadXml has
        // finished.
        using (FileStream fileReadStream = new FileStream(path, FileMode.Open))
        {
            PackageReader packageReader = new PackageReader(fileReadStream);
            // The package header is checked before the first entry is taken.
            packageReader.CheckHeader();
            string content;
            string label;
            // Only the first entry's content is parsed; its label is not used.
            if (!packageReader.Take(out label, out content))
            {
                yield return null;
            }

            //読み込み完了時に実行するメソッドに読み込んだ文字列を渡す
            yield return LoadXml (content, path);
        }
        yield return null;
    }

    /// <summary>
    /// Parses the script text as XML and, on success, hands the document to the material collector.
    /// </summary>
    public IEnumerator LoadXml(string context, string path)
    {
        using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(context)))
        {
            XmlDocument document = new XmlDocument();
            // With no resolver, the XML parser does not fetch external DTDs or entities.
            document.XmlResolver = null;
            try
            {
                document.Load(stream);
            }
            catch (System.Exception e)
            {
                isStoryDlError = true;
                // Deletes the cached file so the next attempt downloads it again instead of
                // reusing a broken copy.
                FileUtility.DeleteFile(path);
                //エラーコールを送信
                StartCoroutine (ErrorCallDao.DoErrorCallPostAPI(string.Format("Xml load failure : {0} | {1} | {2}", path, e.Message, e.StackTrace), ErrorCallDao.ERROR_TYPE.INFO));
                //ポップアップを開く
                CommonPopupManager.ShowSmallPopupMessage(Message.FileLoadError, () => {StartCoroutine(CommonSceneManager.LoadScene(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene)));});
                // Stops here; the popup's callback returns to the stored scene, or HomeScene if
                // none is stored.
                yield break;
            }
            yield return StartCoroutine (LoadXml (document));
        }
    }

    public IEnumerator LoadXml (XmlDocument document)
    {
        // Names are added only when the file is missing on disk and not yet listed, so each is
        // downloaded at most once.
        IList<string> materialNameList = new List<string>();

        // SelectNodes uppercases the path, so the XML elements must be named SCENARIO, TEXTS and
        // TEXT.
        foreach (XmlNode scenarioNode in SelectNodes(document, "//scenario"))
        {
            Sheet startSheet = GenerateStartSheet(scenarioNode);

            foreach (XmlNode textNode  in SelectNodes(scenarioNode, "texts/text"))
            {
                // Builds a labelled block per text node; only the material lookups below use it
                // here.
                var block = GenerateBlockStart(startSheet, textNode);

                //素材名を読み込む(成功時に値が返ってくる。値がnullの場合、素材を保持しない命令)
                var materialName = GetMaterialName(block, textNode);
                // Null means the node names no material; an empty element gives "" and is skipped
                // the same way.
                if (!string.IsNullOrEmpty(materialName))
                {
                    //保持される素材リストに対象素材を登録
                    if (!File.Exists(SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/" + materialName))
                    {
                        if (!materialNameList.Contains(materialName))
                        {
                            materialNameList.Add(materialName);
                        } 
                    }
                }

                //chat stotyの場合は立ち絵、スタンプも事前にダウンロードしておく
                if (SessionData.Get<bool>(SessionDataKey.CHAT_STORY_FLAG, false))
                {
                    //立ち絵素材名を読み込む(成功時に値が返ってくる。値がnullの場合、素材を保持しない命令)
                    materialName = GetMaterialCharaImgName(block, textNode);
                    if (!string.IsNullOrEmpty(materialName))
                    {
                        //保持される素材リストに対象素材を登録
                        if (!File.Exists(SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/" + materialName))
                        {
                            if (!materialNameList.Contains(materialName))
                            {
                                materialNameList.Add(materialName);
                            } 
                        }
                    }
                    //スタンプ素材名を読み込む(成功時に値が返ってくる。値がnullの場合、素材を保持しない命令)
                    materialName = GetMaterialStampImgName(block, textNode);
                    if (!string.IsNullOrEmpty(materialName))
                    {
                        //保持される素材リストに対象素材を登録
                        if (!File.Exists(SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/" + materialName))
                        {
                            if (!materialNameList.Contains(materialName))
                            {
                                materialNameList.Add(materialName);
                            } 
                        }
                    }
                }


            }
        }

        //ノベル形式の場合
        if (_playMode == E_PlayMode.novel)
        {
            // Novel mode also needs the shared background image for the title.
            var materialName = "background_img.png";
            if (!File.Exists(SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/" + materialName))
            {
                if (!materialNameList.Contains(materialName))
                {
                    materialNameList.Add(materialName);
                } 
            }
        }

        if (SessionData.Get<bool>(SessionDataKey.CHAT_STORY_FLAG))
        {
            // Example: gstory 12 needs "chatfiction_background_12.png".
            var materialName = string.Format("chatfiction_background_{0}.png", SessionData.Get<int>(SessionDataKey.GSTORY_ID));
            if (!File.Exists(SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/" + materialName))
            {
                if (!materialNameList.Contains(materialName))
                {
                    materialNameList.Add(materialName);
                } 
            }
        }

        //愛情強度表示画像
        if (this.scoreDiplayId != 0){ 
            //画像が存在しなかったら配列に格納
            foreach(var materialName in otherThanBitesDic[this.scoreDiplayId]){
                // Queues each love meter image for the chosen display type that is not yet on
                // disk.
                if (!File.Exists(SolteDor.VCAppConfig.SOLTEDOR_DOWNLOAD_API_DLC_SAVE_ROOT + SessionData.Get<int>(SessionDataKey.TITLE_ID) + "/" + materialName))
                {
                    if (!materialNameList.Contains(materialName))
                    {
                        materialNameList.Add(materialName);
                    } 
                }
            }
        }

        // Materials download one after another, in the order they were found.
        foreach (var materialName in materialNameList)
        {
            if (!string.IsNullOrEmpty(materialName))
            {
                yield return StartCoroutine(DownloadScriptMaterial(materialName));
            }
        }

        // Set only after every queued download has finished.
        isTap = true;
    }

    /// <summary>
    /// Missing or non-numeric SCENARIO_ID and NEXT_NO values become 0 through ParseInt.
    /// </summary>
    private Sheet GenerateStartSheet(XmlNode node)
    {
        var sheet = new Sheet();

        //シナリオ情報を登録

        sheet.Number = ParseInt(node, "scenario_id");
        sheet.NextNumber = ParseInt(node, "next_no");

        return sheet;
    }

    private string PrintLabel(Sheet s, int number)
    {
        // Example: sheet 5 and text 3 give "s5.t3".
        return "s" + s.Number + ".t" + number;
    }

    private ArticleBlock GenerateBlockStart(Sheet sheet, XmlNode node)
    {
        var textNo = ParseInt(node, "text_no");
        var block = new ArticleBlock();
        block.Label = PrintLabel(sheet, textNo);
        // Registers the block with its sheet before returning it.
        sheet.UnitsAdd(block);

        return block;
    }

    /// <summary>
    /// Returns only the first present field, in the order voice, SE, TEXT_EFFECT_13, movie; an
    /// empty voice element returns "" and hides the later fields.
    /// </summary>
    private string GetMaterialName(ArticleBlock block, XmlNode node)
    {
        //VOICE
        string result = ParseString(node, "text_VOICE");
        if (result != null)
            return result;

        //SE
        result = ParseString(node, "text_SE");
        if (result != null)
            return result;

       //fukidasi
        result = ParseString(node, "TEXT_EFFECT_13");
        if (result != null)
            return result;

        //MOVIE
        result = ParseString(node, "text_movie");
        if (result != null)
            return result;

        return null;
    }
    //立ち絵
    private string GetMaterialCharaImgName(ArticleBlock block, XmlNode node)
    {
        // Character image name from TEXT_CHARIMGL, or null when absent.
        string result = ParseString(node, "TEXT_CHARIMGL");
        if (result != null)
            return result;

        return null;
    }
    //スタンプ
    private string GetMaterialStampImgName(ArticleBlock block, XmlNode node)
    {
        // Stamp name from TEXT_ACCESSORY_2, or null when absent.
        string result = ParseString(node, "TEXT_ACCESSORY_2");
        if (result != null)
            return result;

        return null;
    }

    /// <summary>
    /// Always returns a list; on an XPath error it logs and returns whatever was collected, often
    /// empty.
    /// </summary>
    private List<XmlNode> SelectNodes(XmlNode node, string xpath)
    {
        var results = new List<XmlNode>();

        try
        {
            // Uppercasing the path means every element name in these lookups is matched in upper
            // case.
            xpath = xpath.ToUpper();
            foreach (XmlNode n in node.SelectNodes(xpath))
            {
                results.Add(n);
            }
        }
        catch (Exception e)
        {
            Log.Singleton().Error = "Adapter.SelectNodes(): " + e.Message;
        }        

        return results;
    }

    /// <summary>
    /// Returns the first match's number, or 0 when there is no match or the text is not an integer.
    /// </summary>
    private int ParseInt(XmlNode node, string xpath)
    {
        try
        {
            xpath = xpath.ToUpper();
            var match = node.SelectNodes(xpath);
            if (match.Count == 0)
                return 0;

            return int.Parse(match[0].InnerText);
        }
        catch
        {
            return 0;
        }
    }

    /// <summary>
    /// A missing node returns initialized, but a parse failure returns 0.0f regardless of
    /// initialized.
    /// </summary>
    private float ParseFloat(XmlNode node, string xpath, float initialized = 0.0f)
    {
        try
        {
            xpath = xpath.ToUpper();
            var match = node.SelectNodes(xpath);
            if (match.Count == 0)
                return initialized;

            return float.Parse(match[0].InnerText);
        }
        catch
        {
            return 0.0f;
        }
    }

    /// <summary>
    /// Returns the first match's text; null means no match or an XPath error, while an empty
    /// element gives "".
    /// </summary>
    private string ParseString (XmlNode node, string xpath)
    {
        try
        {
            xpath = xpath.ToUpper();
            var match = node.SelectNodes(xpath);
            if (match.Count == 0)
                return null;

            return match[0].InnerText;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Collects the text of every match; on an error it returns what was gathered so far.
    /// </summary>
    private List<string> ParseStrings (XmlNode node, string xpath)
    {
        var results = new List<string>();

        try
        {
            xpath = xpath.ToUpper();
            var match = node.SelectNodes(xpath);
            foreach (XmlNode m in match)
            {
                results.Add(m.InnerText);
            }
            return results;
        }
        catch
        {
            return results;
        }
    }

    /// <summary>
    /// Matches the text case-sensitively against each enum member's name; with no match or any
    /// error it returns default(T).
    /// </summary>
    private T ParseEnum <T> (XmlNode node, string xpath)
    {
        try
        {
            string result = ParseString(node, xpath);

            if (!string.IsNullOrEmpty(result))
            {
                foreach (T t in Enum.GetValues(typeof(T)))
                {
                    if (t.ToString() == result)
                        return t;
                }
            }
        }
        catch
        {
        }
        return default(T);        
    }    
}
