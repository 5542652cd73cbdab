/*
 * Shows a web page inside a UI panel and turns messages sent from the page into in-app actions.
 * Awake puts up the loading indicator, creates the web view with callbackAction as its message
 * handler, and sizes it. Update then shows or hides the web view by watching the widget's alpha,
 * and hides the loading indicator the first time the page appears. SetUrl resolves a URL against a
 * fixed base, rebuilds the query for that base's own host, records the URL in session data and
 * loads it. callbackAction reads a command and key=value pairs from each message and then loads a
 * scene or opens a popup. When a see-more popup has no local data, StartSeemoreInfoTask waits for
 * a server request first. Most popup branches set NO_POPUP_WEBVIW to 0 before showing a popup and
 * set it back to 1 in the callback passed with that popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/// <summary>
/// WebViewを表示する
/// </summary>
public class EventWebviewPanel : MonoBehaviour {

    /// <summary>
    /// Holds the visibility last applied to the web view, so Update calls SetVisibility only when
    /// the widget's alpha crosses 0.9 and not on every frame.
    /// </summary>
    private bool isVisible = false;
    /// <summary>
    /// Widget on this same GameObject. Its alpha is the only input Update uses to decide whether
    /// the web view is shown.
    /// </summary>
    private UIWidget mWidget;

    /// <summary>
    /// Created in Awake and used by both Update and SetUrl, so neither may run before Awake has
    /// run.
    /// </summary>
    private WebViewObject mWebView;

    /// <summary>
    /// Holds the URL exactly as passed to SetUrl, before GetWebViewUrl rewrites it. The DetailPopup
    /// branch appends it to the story detail route.
    /// </summary>
    private string webViewUrl;

    /// <summary>
    /// Runs the one-time setup. The loading indicator goes up first and stays up until Update sees
    /// the widget become opaque enough to reveal the page.
    /// </summary>
    private void Awake ()
    {
        ////ローディング起動
        CommonWebRequest.GetLoadingPanel().Visible(700);

        // GetComponent returns null when this GameObject has no UIWidget, and Update reads
        // mWidget.alpha on every frame. The panel therefore needs a UIWidget on the same object.
        this.mWidget = GetComponent<UIWidget> ();

        // Every message the page sends arrives here as a single string and is handed to
        // callbackAction, which runs on this component.
        mWebView = VCWebViewUtility.CreateObject (catchEvent =>
                {
                    callbackAction (catchEvent);
                }
            );
        //viewを設定
        VCWebViewUtility.VCSetViewSize (mWebView, 9, 16, 274f, 475f, -215);
    }

    /// <summary>
    /// Polls the widget's alpha every frame and copies it onto the web view using 0.9 as the
    /// threshold. For example, with alpha 0.5, 0.8 and then 0.95 while hidden, the page appears on
    /// the third frame. If alpha later falls to 0.5, the page is hidden again.
    /// </summary>
    private void Update ()
    {
        // 最初は非表示だが、ローディング終了後に表示（ブラウザ側だけ処理が重いため）
        if (this.isVisible == false)
        {
            // The loading indicator started in Awake is hidden in this same branch. It therefore
            // stays up until the panel has faded in far enough.
            if (0.9f <= this.mWidget.alpha)
            {
                this.mWebView.SetVisibility (true);
                // After this flag is set, only the else branch runs, so the loading indicator is
                // hidden once for each time the page is shown.
                this.isVisible = true;
                ////ローディング終了
                CommonWebRequest.GetLoadingPanel().Invisibul();
            }
        }
        else
        {
            // Once the page is shown, it is hidden again when alpha drops to 0.9 or below. The
            // loading indicator is not shown again here.
            if (this.mWidget.alpha <= 0.9f)
            {
                this.mWebView.SetVisibility (false);
                this.isVisible = false;
            }
        }
    }

    /// <summary>
    /// Keeps the raw URL in webViewUrl, then resolves it with GetWebViewUrl and logs it. The
    /// resolved form is stored under WEBVIEW_URL in session data and loaded into the web view
    /// created in Awake.
    /// </summary>
    public void SetUrl (string url)
    {
        this.webViewUrl = url;
        // A relative path such as "/event/top" becomes an absolute URL under the fixed base. An
        // absolute URL on another host is returned unchanged.
        url = GetWebViewUrl (url);
        Debug.Log ("WebView URL:" + url);
        // Session data receives the rewritten URL, while webViewUrl keeps the caller's original
        // text.
        SessionData.Set (SessionDataKey.WEBVIEW_URL, url);
        mWebView.LoadURL (url);
    }

    /// <summary>
    /// Resolves url with Uri(Uri, string): a relative path takes the base's scheme and host, while
    /// an absolute URL keeps its own. The query is rebuilt only when the resolved scheme and
    /// authority equal the base's. Otherwise the caller's string is returned as it was.
    /// </summary>
    private static string GetWebViewUrl (string url)
    {
        Uri baseUrl = new Uri ("https://story-app.example");
        Uri wholeUrl = new Uri (baseUrl, url);

        string urlDomain = wholeUrl.GetLeftPart(UriPartial.Authority);
        if (CheckOwnServer(urlDomain))
        {
            ////既に存在しているパラメータを維持したまま付属する
            string queryStrings = wholeUrl.Query;
            // Query keeps its leading '?', as in "?id=3". WebViewPopup.GetRequestParamsToString
            // turns that into the text appended right after the path below, with nothing added
            // between the two.
            string paramStr = WebViewPopup.GetRequestParamsToString(queryStrings);
            string withoutQuery = wholeUrl.GetLeftPart(UriPartial.Path);
            return withoutQuery + paramStr;
        }
        else
        {
            // Returns the argument and not wholeUrl, so an absolute URL on another host reaches
            // LoadURL exactly as passed.
            return url;
        }
    }


    /// <summary>
    /// ドメインが自ドメインかどうか判定する
    /// </summary>
    /// <param name="domain"></param>
    /// <returns></returns>
    private static bool CheckOwnServer(string domain){
        // Uses exact, case-sensitive string equality. The value must include the scheme and have
        // no trailing slash or explicit port for this to be true.
        if (domain == "https://story-app.example")
        {
            return true;
        }

        if (domain == "https://story-app.example") {
            return true;
        }

        // Any other value, including null or an empty string, gives false.
        return false;
    }

    /// <summary>
    /// Requestのパラメータを取得する
    /// リクエストパラメータを暗号化して渡す
    /// </summary>
    /// <returns></returns>
    private static Dictionary<string, string> GetRequestParams (Dictionary<string, string> param = null)
    {
        ////パラメータがnullだったら生成する
        if (param == null) {
            // With no dictionary passed in, a new one is created and holds only the default
            // entries added below.
            param = new Dictionary<string, string> ();
        }
        else
        {
            // Keys are copied to a list first because the loop assigns param[key]. Changing a
            // Dictionary while enumerating its Keys can invalidate the enumerator.
            List<string> keys = new List<string>(param.Keys);
            foreach (string key in keys)
            {
                // Each value ends up either passed through unchanged or replaced by
                // EncryptUtility.Encode's result. The caller's dictionary is changed in place and
                // is also the dictionary returned.
                string val = "";

                //数字だったら暗号化して渡す
                //文字列だったらUriクラスに渡したくないので、Base64でデコード試す
                //デコードできない場合は、暗号化をして渡す
                //nullだったら空文字で暗号化
                if (StringUtility.IsNumeric(param[key]))
                {
                    // Any value that StringUtility.IsNumeric accepts is encoded without trying
                    // Decode.
                    val = EncryptUtility.Encode(param[key]);
                }
                else
                {
                    try
                    {
                        // A value that decodes to a non-empty string is treated as already encoded
                        // and kept as is. A value that decodes to an empty string is encoded.
                        if (EncryptUtility.Decode(param[key]) == "")
                        {
                            val = EncryptUtility.Encode(param[key]);
                        }
                        else
                        {
                            val = param[key];
                        }
                    }
                    catch (System.FormatException)
                    {
                        // A FormatException from Decode sends the raw value to Encode. Exceptions
                        // of any other type propagate to the caller.
                        val = EncryptUtility.Encode(param[key]);
                    }
                }
                
                param[key] = val;
            }
        }

        //デフォルト値設定
        param["dlap_uid"] = VCPermanentData.GetData(VCPermanentData.KEY.UID);
        // These defaults are written after the loop, so they overwrite any caller entry with the
        // same key and skip the check above. dlap_uid, set on the line before, is the only default
        // stored without Encode.
        param["install_token"] = EncryptUtility.Encode(VCPermanentData.GetData(VCPermanentData.KEY.INSTALL_TOKEN));
        param["platform_id"] = EncryptUtility.Encode(VCPlugin.GetPlatformID().ToString());
        param["appli_version"] = EncryptUtility.Encode(VCPlugin.GetAppliVersion(false));
        // bool.ToString gives "True" with a capital T, and that exact text is what gets encoded.
        param["integrate_flag"] = EncryptUtility.Encode( true.ToString());

        return param;
    }

    /// <summary>
    /// webview内で発生したイベント
    /// </summary>
    /// <param name="catchEvent">Catch event.</param>
    private void callbackAction (string catchEvent)
    {
        // Parses messages shaped like "StoryPlay&scenario_id=12&scene_name=HomeScene". The first
        // '&' segment is the command, and the later segments become key/value pairs stored as
        // strings. Convert.ToInt32 is applied where a number is needed, and it throws on
        // non-numeric text.
        var paramDic = new Dictionary<string, object> ();
        var param = catchEvent.Split ('&');
        foreach (var s in param) {
            // Only kv[0] and kv[1] are kept. A value containing '=' is therefore cut at it, so
            // "a=b=c" stores "b". Segments without '=', including the command itself, are skipped.
            var kv = s.Split ('=');
            if (kv.Length > 1) {
                // Dictionary.Add throws ArgumentException on a repeated key. A message such as
                // "x&id=1&id=2" therefore stops here before any command runs.
                paramDic.Add (kv [0], kv [1]);
            }
        }

        // Commands are matched exactly and case-sensitively. A command that matches no branch
        // falls through the whole chain and does nothing.
        if (param [0].Equals ("StoryPlay")) {
            //チュートリアルタイトルおススメの項目フラグを持っていたら、WEBVIEW側のタップログを計測
            if (SessionData.Get<bool>(SessionDataKey.TUTORIAL_TITLE_RECOMMEND) == true)
            {
                // The key is deleted before the tap is logged, so only the first StoryPlay after
                // the flag is set posts this log.
                SessionData.Delete(SessionDataKey.TUTORIAL_TITLE_RECOMMEND);
                // Formats Message.TapTitleRecommendWebView with the stored TUTORIAL_TITLE_TOKEN_ID
                // and posts it as a TAPLOG entry, using a coroutine started on this component.
                StartCoroutine(LogCallDao.DoLogCallPostAPI(string.Format(Message.TapTitleRecommendWebView, SessionData.Get<int>(SessionDataKey.TUTORIAL_TITLE_TOKEN_ID)), LogCallDao.LOG_TYPE.TAPLOG, 1));
            }

            //AdjustにてWEBVIEW上のチュートリアルの物語再生イベント計測
            if (SessionData.Get<int>(SessionDataKey.TUTORIAL_TITLE_TOKEN_ID) != 0)
            {
                // Runs whenever a non-zero token id is stored, whether or not the recommend flag
                // above was present.
                AdjustSettings.TrackEventTutorialPrologue(SessionData.Get<int>(SessionDataKey.TUTORIAL_TITLE_TOKEN_ID));
            }
            
            // Lower-cased text of SessionDataKey.PLAY_MODE, such as "play_mode", used as the
            // message key for the play mode read below.
            string str = SessionDataKey.PLAY_MODE.ToString ().ToLower ();
            // Only one id is stored: scenario_id wins over chapter_id, which wins over gstory_id.
            // For example, "chapter_id=3&gstory_id=7" stores only chapter 3. Ids stored by earlier
            // messages are not cleared here.
            if (paramDic.ContainsKey ("scenario_id") && paramDic ["scenario_id"] != null) {
                SessionData.Set<int> (SessionDataKey.STORY_SCENARIO_ID, Convert.ToInt32 (paramDic ["scenario_id"]));
            } else if (paramDic.ContainsKey ("chapter_id") && paramDic ["chapter_id"] != null) {
                SessionData.Set<int> (SessionDataKey.STORY_CHAPTER_ID, Convert.ToInt32 (paramDic ["chapter_id"]));
            } else if (paramDic.ContainsKey ("gstory_id") && paramDic ["gstory_id"] != null) {
                SessionData.Set<int> (SessionDataKey.STORY_GSTORY_ID, Convert.ToInt32 (paramDic ["gstory_id"]));
            }

            if (paramDic.ContainsKey (str) && paramDic [str] != null) {
                var mode_id = Convert.ToInt32 (paramDic [str]);
                // Enum.ToObject accepts any integer, so a mode id that matches no enum member is
                // stored as that number without an error.
                var mode = (ScriptEngine.PlaySetting.E_PlayMode)Enum.ToObject (typeof(ScriptEngine.PlaySetting.E_PlayMode), mode_id);
                SessionData.Set<ScriptEngine.PlaySetting.E_PlayMode> (SessionDataKey.PLAY_MODE, mode);
            }
            //遷移元のシーン名取得
            if (paramDic.ContainsKey ("scene_name") && paramDic ["scene_name"] != null) {
                string scenename = paramDic ["scene_name"].ToString ();
                // TitleScene and TitleListScene both map to SceneName.TitleScene. A name that is
                // not listed leaves SCENE_NAME as it was.
                switch (scenename) {
                case "HomeScene":
                    SessionData.Set<SceneName> (SessionDataKey.SCENE_NAME, SceneName.HomeScene);
                    break;
                case "TitleScene":
                    SessionData.Set<SceneName> (SessionDataKey.SCENE_NAME, SceneName.TitleScene);
                    break;
                case "TitleListScene":
                    SessionData.Set<SceneName> (SessionDataKey.SCENE_NAME, SceneName.TitleScene);
                    break;
                case "BookshelfScene":
                    SessionData.Set<SceneName> (SessionDataKey.SCENE_NAME, SceneName.BookshelfScene);
                    break;
                case "TopScene":
                    SessionData.Set<SceneName> (SessionDataKey.SCENE_NAME, SceneName.TopScene);
                    break;
                default:
                    break;
                }
            }

            //CommonPopupBase.CommonPopupBase (全popup内包データ)を破棄
            CommonPopupManager.ClosePopup ();

            // WebView内から物語を開始したかを保存
            SessionData.Set<int> (SessionDataKey.WEBVIEW_STORY_START_FLAG, 1);

            // WebView上にいるというフラグをセット
            SessionData.Set<int>(SessionDataKey.WEBVIEW_POPUP_FLAG, 1);
            // Popups are closed and every session value is written before LoadScene starts, so all
            // of them are in place when the load begins. The coroutine runs on this component.
            StartCoroutine (CommonSceneManager.LoadScene (SceneName.StoryScene));
        } else if(param [0].Equals ("ChatStoryPlay")) //チャット形式の物語再生
        {
            // Follows the same flow as StoryPlay and adds CHAT_STORY_FLAG. It has no tutorial
            // logging, Adjust tracking or play-mode handling.
            SessionData.Set<bool> (SessionDataKey.CHAT_STORY_FLAG, true);
            if (paramDic.ContainsKey ("scenario_id") && paramDic ["scenario_id"] != null) {
                SessionData.Set<int> (SessionDataKey.STORY_SCENARIO_ID, Convert.ToInt32 (paramDic ["scenario_id"]));
            } else if (paramDic.ContainsKey ("chapter_id") && paramDic ["chapter_id"] != null) {
                SessionData.Set<int> (SessionDataKey.STORY_CHAPTER_ID, Convert.ToInt32 (paramDic ["chapter_id"]));
            } else if (paramDic.ContainsKey ("gstory_id") && paramDic ["gstory_id"] != null) {
                SessionData.Set<int> (SessionDataKey.STORY_GSTORY_ID, Convert.ToInt32 (paramDic ["gstory_id"]));
            }
            //遷移元のシーン名取得
            if (paramDic.ContainsKey ("scene_name") && paramDic ["scene_name"] != null) {
                string scenename = paramDic ["scene_name"].ToString ();
                switch (scenename) {
                case "HomeScene":
                    SessionData.Set<SceneName> (SessionDataKey.SCENE_NAME, SceneName.HomeScene);
                    break;
                case "TitleScene":
                    SessionData.Set<SceneName> (SessionDataKey.SCENE_NAME, SceneName.TitleScene);
                    break;
                case "TitleListScene":
                    SessionData.Set<SceneName> (SessionDataKey.SCENE_NAME, SceneName.TitleScene);
                    break;
                case "BookshelfScene":
                    SessionData.Set<SceneName> (SessionDataKey.SCENE_NAME, SceneName.BookshelfScene);
                    break;
                case "TopScene":
                    SessionData.Set<SceneName> (SessionDataKey.SCENE_NAME, SceneName.TopScene);
                    break;
                default:
                    break;
                }
            }

            //CommonPopupBase.CommonPopupBase (全popup内包データ)を破棄
            CommonPopupManager.ClosePopup ();

            // WebView内から物語を開始したかを保存
            SessionData.Set<int> (SessionDataKey.WEBVIEW_STORY_START_FLAG, 1);

            // WebView上にいるというフラグをセット
            SessionData.Set<int>(SessionDataKey.WEBVIEW_POPUP_FLAG, 1);
            StartCoroutine (CommonSceneManager.LoadScene (SceneName.StoryScene));
        }
        //外部リンク用パターン
        else if (param [0].Equals ("ExternalLink")) {

            // Only the key's presence is checked here. The link actually opened is rebuilt from
            // the whole message in the Yes callback.
            if (paramDic.ContainsKey ("url") && paramDic ["url"] != null) {

                // Set to 0 before the confirmation is shown and back to 1 in the callback passed
                // to ShowSmallPopupMessage. Most popup branches below follow this same pattern.
                SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 0);

                MessagePopup.Format format = new MessagePopup.Format ();
                format.SetButton (Message.Yes, () => {
                                                CommonPopupManager.ClosePopup ();

                                                Application.OpenURL (catchEvent.Replace ("ExternalLink&url=", ""));
                                            }, 
						Message.No, () => {
                                        CommonPopupManager.ClosePopup ();
                                    }
                );
                CommonPopupManager.ShowSmallPopupMessage (Message.ExternalBrowserMessage, () => {
                                    SessionData.Set (SessionDataKey.NO_POPUP_WEBVIW, 1);
                                }, 
                                20, 
                                format, false, false, "[0e1438]");
            }
        }
        else if (param [0].Equals ("DetailPopup")) {//話タブ作品詳細遷移用
            if (paramDic.ContainsKey ("gstory_id") && paramDic ["gstory_id"] != null) {
                SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 0);

                if (paramDic.ContainsKey ("buy_route") && paramDic ["buy_route"] != null) {
                    // buy_route is optional and is stored only when present. Otherwise
                    // TAPLOG_BUY_ROUTE keeps any earlier value.
                    SessionData.Set<int> (SessionDataKey.TAPLOG_BUY_ROUTE, Convert.ToInt32 (paramDic ["buy_route"]));
                }

                // The route is EventLogDao.ROUTE_WEBVIEW joined by '&' to the URL first passed to
                // SetUrl, before it was rewritten. If SetUrl was never called, nothing follows the
                // '&'.
                EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_WEBVIEW + "&" + webViewUrl);
                // The object returned by ShowPopup is used at once through GetComponent, so the
                // loaded prefab must carry a StoryDetailPopup.
                CommonPopupManager.ShowPopup ((GameObject)Resources.Load ("Prefabs/Popup/StoryDetailPopup"), () =>
                {
                    SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 1);
                }).GetComponent<StoryDetailPopup> ().ShowStoryDetailPopup (Convert.ToInt32 (paramDic ["gstory_id"]));
            }
        }else if (param [0].Equals ("SceneMove")) {
            //Scene間遷移用
            if (paramDic.ContainsKey ("scene_name") && paramDic ["scene_name"] != null) {
                // Popups are closed as soon as scene_name is present, even when the name matches
                // no case below and no scene is loaded.
                CommonPopupManager.ClosePopup ();

                switch (paramDic ["scene_name"].ToString ()) {
                case "HomeScene":
                    StartCoroutine (CommonSceneManager.LoadScene (SceneName.HomeScene));
                    break;
                // title_id is required here because it is read without a ContainsKey check. tab_id
                // and chara_id are optional and stored only when present.
                case "TitleScene":
                    //titleidを次シーンへ送る
                    SessionData.Set<int> (SessionDataKey.TITLE_SCENE_TITLE_ID, Convert.ToInt32 (paramDic ["title_id"]));

                    if(paramDic.ContainsKey("tab_id") && paramDic ["tab_id"] != null)
                    {
                        SessionData.Set<int>(SessionDataKey.TITLE_SCENE_SELECT_TAB_FROM_WEBVIEW, Convert.ToInt32(paramDic["tab_id"]));
                    }

                    //登場キャラクターのガチャから呼ばれた場合はキャラクターIDをセッションに保持しておく
                    if(paramDic.ContainsKey("chara_id") && paramDic ["chara_id"] != null)
                    {
                        SessionData.Set<int> (SessionDataKey.TITLE_SCENE_SELECT_CHARA, Convert.ToInt32(paramDic["chara_id"]));
                    }

                    StartCoroutine (CommonSceneManager.LoadScene (SceneName.TitleScene));
                    break;
                case "MyPageScene":
                    StartCoroutine (CommonSceneManager.LoadScene (SceneName.MyPageScene));
                    break;
                case "BookshelfScene":
                    if (paramDic.ContainsKey ("tab_id") && paramDic ["tab_id"] != null) {
                        SessionData.Set<int> (SessionDataKey.BOOKSHELF_SELECT_TAB_FROM_WEBVIEW, Convert.ToInt32 (paramDic ["tab_id"]));
                    }
                    StartCoroutine (CommonSceneManager.LoadScene (SceneName.BookshelfScene));
                    break;
                case "TitleListScene":
                    // TitleListScene and SearchScene both load SearchTop and differ only in the
                    // tab stored beforehand.
                    SessionData.Set<SearchTop.DefaultTab> (SessionDataKey.SEARCHTOP_TAB, SearchTop.DefaultTab.title);
                    StartCoroutine (CommonSceneManager.LoadScene (SceneName.SearchTop));
                    break;
                case "SearchScene":
                    SessionData.Set<SearchTop.DefaultTab> (SessionDataKey.SEARCHTOP_TAB, SearchTop.DefaultTab.search);
                    StartCoroutine (CommonSceneManager.LoadScene (SceneName.SearchTop));
                    break;
                case "TopScene":
                    StartCoroutine (CommonSceneManager.LoadScene (SceneName.TopScene));
                    break;
                case "VoteHomeScene":
                    // The vote id and name are deleted and then set again from
                    // HomeDao.MVoteEventDto, not from the message. The three Vote cases differ
                    // only in the scene they load.
                    SessionData.Delete (SessionDataKey.VOTE_ID);
                    SessionData.Delete (SessionDataKey.VOTE_TOP_NAME);
                    SessionData.Set<int> (SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
                    SessionData.Set<string> (SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
                    StartCoroutine (CommonSceneManager.LoadScene (SceneName.VoteHomeScene));
                    break;
                case "VoteOfficeScene":
                    SessionData.Delete (SessionDataKey.VOTE_ID);
                    SessionData.Delete (SessionDataKey.VOTE_TOP_NAME);
                    SessionData.Set<int> (SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
                    SessionData.Set<string> (SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
                    StartCoroutine (CommonSceneManager.LoadScene (SceneName.VoteOfficeScene));
                    break;
                case "VoteRankingScene":
                    SessionData.Delete (SessionDataKey.VOTE_ID);
                    SessionData.Delete (SessionDataKey.VOTE_TOP_NAME);
                    SessionData.Set<int> (SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
                    SessionData.Set<string> (SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
                    StartCoroutine (CommonSceneManager.LoadScene (SceneName.VoteRankingScene));
                    break;
                case "MyRoomScene":
                    StartCoroutine (CommonSceneManager.LoadScene (SceneName.MyRoomScene));
                    break;
                case "GachaEventListScene":
                    SessionData.Set<GachaEventListSceneController.TAB> (SessionDataKey.GACHA_EVENT_LIST_SCENE_DISPLAY_TAB, GachaEventListSceneController.TAB.ACTIVE);
                    StartCoroutine (CommonSceneManager.LoadScene (SceneName.GachaEventListScene));
                    break;
                case "GachaEventTopScene":
                    // gacha_event_id is required and read without a presence check. The previous
                    // id is deleted before the new one is set.
                    SessionData.Delete(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID);
                    SessionData.Set<int>(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID, Convert.ToInt32(paramDic["gacha_event_id"]));
                    StartCoroutine (CommonSceneManager.LoadScene (SceneName.GachaEventTopScene));
                    break;
                default:
                    //特に何もしない.
                    break;
                }
            }
        }
        else if (param [0].Equals ("IllustPopup")) {//挿絵ポップアップ用
            if (paramDic.ContainsKey ("illust_path") && paramDic ["illust_path"] != null) {
                SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 0);

                // MasterDao.SetPathUrl turns the illust path into a URL, with KEY.none,
                // SUB_KEY.none and zero numbers. That URL is then handed to the popup as its
                // thumbnail texture source.
                string url = MasterDao.SetPathUrl (paramDic ["illust_path"].ToString (), MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);
                CommonPopupManager.ShowPopup ((GameObject)Resources.Load ("Prefabs/Popup/AlbumDownloadPopup"), () =>
                {
                    SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 1);
                }).GetComponent<AlbumDownloadPopup> ().SetThumnailTexture (url, true);
            }
        }
        else if (param [0].Equals ("CouponPopup"))//クーポン受取ポップアップ遷移用
        {
            if (paramDic.ContainsKey ("get_item_id") && paramDic ["get_item_id"] != null)
            {
                if (paramDic.ContainsKey ("coupon_type_id") && paramDic ["coupon_type_id"] != null)
                {
                    SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 0);

                    int item_id = Convert.ToInt32 (paramDic ["get_item_id"]);//アイテムid
                    int type_id = Convert.ToInt32 (paramDic ["coupon_type_id"]);//クーポンタイプ

                    int mode = Convert.ToInt32 (CouponDetailPopup.POPUP_MODE.MINI);
                    // Coupon types 4, 5 and 6 switch the mode from MINI to TICKET. Every other
                    // type id, including unknown ones, keeps MINI.
                    if (type_id == 4 || type_id == 5 || type_id == 6)
                    {
                        //ハートクーポン、無料ポイントクーポン、無料チケットクーポンの場合は通常ポップアップ
                        mode = Convert.ToInt32 (CouponDetailPopup.POPUP_MODE.TICKET);//コレクション詳細で支払いの発生しないアイテム
                    }

                    CommonPopupManager.ShowPopup ((GameObject)Resources.Load ("Prefabs/Popup/CouponDetailPopup"), () =>
                    {
                        SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 1);
                    }).GetComponent<CouponDetailPopup> ().ShowCouponDetailPopup (item_id, type_id, mode, false);
                }
            }
        }
        else if (param [0].Equals ("MovieStart"))//動画再生ポップアップ遷移用
        {
            if (paramDic.ContainsKey ("movie_path") && paramDic ["movie_path"] != null)
            {
                SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 0);

                string url = MasterDao.SetPathUrl (paramDic ["movie_path"].ToString (), MasterDao.KEY.none, MasterDao.SUB_KEY.none, 0, 0, 0);

                // The return scene is copied from SCENE_NAME, falling back to HomeScene when none
                // is stored.
                SessionData.Set<SceneName> (SessionDataKey.MOVIE_RETURN_SCENE, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene));

                // WebView上にいるというフラグをセット
                SessionData.Set<int>(SessionDataKey.WEBVIEW_POPUP_FLAG, 1);

                CommonPopupManager.ShowPopup ((GameObject)Resources.Load ("Prefabs/Panel/DownloadMoviePanel"), () =>
                {
                    SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 1);
                }).GetComponent<DownloadMoviePanel> ().LocalMoviePlay (url, "webview_movie");

            }
        }
        else if (param [0].Equals ("SeemorePopup")) {
            if (paramDic.ContainsKey ("layout_id") && paramDic ["layout_id"] != null) {
                if (paramDic.ContainsKey ("layout_type") && paramDic ["layout_type"] != null) {
                    SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 0);

                    // popup_id is optional and defaults to 0 when it is missing.
                    int popup_id = 0;
                    if (paramDic.ContainsKey ("popup_id") && paramDic ["popup_id"] != null) {
                        popup_id = Convert.ToInt32 (paramDic ["popup_id"]);
                    }

                    // データが保持しているかを調べる
                    IList<MHomeLayoutBannerDto> dtoList = new List<MHomeLayoutBannerDto>();
                    // Banners for the layout are looked up locally first. If any are found, the
                    // popup opens at once. Otherwise StartSeemoreInfoTask fetches them with type
                    // 1, and NO_POPUP_WEBVIW stays 0 until that task's popup callback runs.
                    dtoList = HomeDao.MHomeLayoutBannerDao.GetDtoListLayout(Convert.ToInt32(paramDic["layout_id"]));
                    if (dtoList != null && dtoList.Count > 0)
                    {
                        CommonPopupManager.ShowPopup((GameObject)Resources.Load("Prefabs/Popup/SeeMorePopup"), () =>
                        {
                            SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 1);
                        }).GetComponent<SeeMorePopup>().ShowSeeMorePopup(Convert.ToInt32(paramDic["layout_type"]), Convert.ToInt32(paramDic["layout_id"]), dtoList, popup_id, "");
                    }
                    else
                    {
                        // そもそもSeeMorePopupを起動する必要がある時はnull出来ないので、DB取得させてから起動する
                        Dictionary<string, object> sendDic = new Dictionary<string, object>();
                        // Values are converted to int before queuing, so StartSeemoreInfoTask
                        // receives ints and not the message's strings.
                        sendDic.Add("layout_id", Convert.ToInt32(paramDic["layout_id"]));
                        sendDic.Add("layout_type", Convert.ToInt32(paramDic["layout_type"]));
                        sendDic.Add("popup_id", popup_id);

                        StartCoroutine(StartSeemoreInfoTask(sendDic, 1));
                    }
                }
            }
        }
        else if (param [0].Equals ("SeemoreFeaturePopup"))
        {
            if (paramDic.ContainsKey ("group_id") && paramDic ["group_id"] != null) {
                if (paramDic.ContainsKey ("layout_id") && paramDic ["layout_id"] != null) {
                    SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 0);

                    int popup_id = 0;
                    if (paramDic.ContainsKey ("popup_id") && paramDic ["popup_id"] != null) {
                        popup_id = Convert.ToInt32 (paramDic ["popup_id"]);
                    }
                    // データが保持しているかを確認
                    IList<MFeatureListDto> dtoList = new List<MFeatureListDto>();
                    dtoList = HomeDao.MFeatureListDao.GetGroupIdDtoList(Convert.ToInt32(paramDic["group_id"]));
                    IDictionary<int, IList<MFeatureGroupDto>> dataDic = HomeDao.MFeatureGroupDao.GetHomeLayoutDtoList(Convert.ToInt32(paramDic["layout_id"]));
                    // The popup opens when either the feature list or the layout's group
                    // dictionary has entries. The server is asked, with type 2, only when both are
                    // null or empty.
                    if ( (dtoList != null && dtoList.Count > 0) || (dataDic != null && dataDic.Count > 0) )
                    {
                        string groupName = "";
                        // Scans every row for an entry whose GroupId matches group_id. The last
                        // match supplies the label, and the label stays empty when nothing
                        // matches.
                        foreach(int rowId in dataDic.Keys)
                        {
                            foreach(MFeatureGroupDto entry in dataDic[rowId])
                            {
                                if(entry.GroupId == Convert.ToInt32(paramDic["group_id"]))
                                {
                                    groupName = entry.DisplayLabel;
                                }
                            }
                        }

                        CommonPopupManager.ShowPopup((GameObject)Resources.Load("Prefabs/Popup/SeeMorePopup"), () =>
                        {
                            SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 1);
                        }).GetComponent<SeeMorePopup>().ShowSeeMoreFeaturePopup(dtoList, groupName, popup_id);
                    }
                    else
                    {
                        Dictionary<string, object> sendDic = new Dictionary<string, object>();
                        sendDic.Add("layout_id", Convert.ToInt32(paramDic["layout_id"]));
                        sendDic.Add("group_id", Convert.ToInt32(paramDic["group_id"]));
                        sendDic.Add("popup_id", popup_id);

                        StartCoroutine(StartSeemoreInfoTask(sendDic, 2));
                    }
                }
            }
        }
        else if (param [0].Equals ("SeemoreBundlePopup"))
        {
            if (paramDic.ContainsKey ("layout_id") && paramDic ["layout_id"] != null) {
                SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 0);

                int popup_id = 0;
                if (paramDic.ContainsKey ("popup_id") && paramDic ["popup_id"] != null) {
                    popup_id = Convert.ToInt32 (paramDic ["popup_id"]);
                }

                // The bundle popup gets no local data check and no server fetch. It is passed null
                // as its last argument.
                CommonPopupManager.ShowPopup ((GameObject)Resources.Load ("Prefabs/Popup/SeeMorePopup"), () =>
                {
                    SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 1);
                }).GetComponent<SeeMorePopup> ().ShowSeeMoreBundlPopup (Convert.ToInt32 (paramDic ["layout_id"]), popup_id, null);
            }
        }
        else if (param [0].Equals ("DetailBundlePopup"))
        {
            if (paramDic.ContainsKey ("bundle_id") && paramDic ["bundle_id"] != null) {
                SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 0);

                CommonPopupManager.ShowPopup ((GameObject)Resources.Load ("Prefabs/Popup/BundleDetailPopup"), () =>
                {
                    SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 1);
                }).GetComponent<BundleDetailPopup> ().ShowBundleDetailPopup (Convert.ToInt32 (paramDic ["bundle_id"]));
            }
        }
        else if (param [0].Equals ("BGMPopup"))//BGM再生用ポップアップ
        {
            if (paramDic.ContainsKey ("bgm_path") && paramDic ["bgm_path"] != null) {
                SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 0);

                // bgm_path is passed on as text, without going through MasterDao.SetPathUrl as the
                // illust and movie paths do.
                CommonPopupManager.ShowPopup ((GameObject)Resources.Load ("Prefabs/Popup/BgmPlayPopup"), () =>
                {
                    SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 1);
                }).GetComponent<BgmPlayPopup> ().LocalBgmPlay (paramDic ["bgm_path"].ToString (), BgmPlayPopup.DIRECTORY_TYPE.DEFAULT);
            }
        }
        else if (param [0].Equals ("ShopPopup"))//Shopポップアップ
        {
            // ShopPopup needs no keys: every ShopPopup message sets the flag to 0 and opens the
            // popup.
            SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 0);

            ShopPopup.TAB tab = ShopPopup.TAB.POINT;
            string str_tab = "point";
            if ( paramDic.ContainsKey ("tab") && paramDic ["tab"] != null ) {
                str_tab = paramDic ["tab"].ToString ();
            }

            // A missing or unknown tab value falls back to POINT, and "history" also selects
            // POINT. "limit_ticket" selects UNLIMITED_TICKET.
            switch (str_tab)
            {
                case "point":
                    tab = ShopPopup.TAB.POINT;
                    break;
                case "subscribe":
                    tab = ShopPopup.TAB.SUBSCRIBE;
                    break;
                case "heart":
                    tab = ShopPopup.TAB.HEART;
                    break;
                case "limit_ticket":
                    tab = ShopPopup.TAB.UNLIMITED_TICKET;
                    break;
                case "history":
                    tab = ShopPopup.TAB.POINT;
                    break;
                default:
                    tab = ShopPopup.TAB.POINT;
                    break;
            }

            // The tab is passed through session data, not through a method call on the popup, and
            // is stored before ShowPopup runs.
            SessionData.Set<ShopPopup.TAB>(SessionDataKey.SHOP_POPUP_TAB, tab);

            CommonPopupManager.ShowPopup((GameObject)Resources.Load ("Prefabs/Popup/Shop/ShopPopup"), () =>
            {
                SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 1);
            });
        }
        else if (param [0].Equals ("CampaignListPopup"))//キャンペーンリスト用ポップアップ
        {
            if (paramDic.ContainsKey ("title_id") && paramDic ["title_id"] != null)
            {
                SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 0);

                CommonPopupManager.ShowPopup((GameObject)Resources.Load("Prefabs/Popup/CampaignPopup"), () =>
                {
                    SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 1);
                }).GetComponent<CampaignPopup>().ShowCampaignPopup(Convert.ToInt32(paramDic ["title_id"]), 1);
            }
        }
        else if (param [0].Equals ("ChallengePopup"))//チャレンジポップアップ
        {
            // ChallengePopup reads nothing from the message and always opens the popup.
            SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 0);

            CommonPopupManager.ShowPopup((GameObject)Resources.Load ("Prefabs/Popup/ChallengePopup"), () =>
            {
                SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 1);
            });
        }
    }

    /// <summary>
    /// サーバ通信を開始
    /// </summary>
    public IEnumerator StartSeemoreInfoTask (Dictionary<string, object> sendDic, int type)
    {
        // Waits until the SeemoreInfoDao.Using coroutine has finished with the same dictionary,
        // and only then reads the DAOs. type chooses the popup: 1 is the layout see-more and 2 is
        // the feature group.
        yield return StartCoroutine(SeemoreInfoDao.Using (sendDic));

        switch (type) {
        case 1:
            //ポップアップ
            IList<MHomeLayoutBannerDto> dtoList = new List<MHomeLayoutBannerDto>();
            // There is no emptiness check after the request, so the list is passed to
            // ShowSeeMorePopup as returned.
            dtoList = HomeDao.MHomeLayoutBannerDao.GetDtoListLayout (Convert.ToInt32 (sendDic ["layout_id"]));
            CommonPopupManager.ShowPopup ((GameObject)Resources.Load ("Prefabs/Popup/SeeMorePopup"), () =>
                {
                    SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 1);
                }).GetComponent<SeeMorePopup> ().ShowSeeMorePopup (Convert.ToInt32 (sendDic ["layout_type"]), Convert.ToInt32 (sendDic ["layout_id"]), dtoList, Convert.ToInt32(sendDic["popup_id"]), "");
            break;
        case 2://特集
            //特集
            IList<MFeatureListDto> featureList = new List<MFeatureListDto>();
            featureList = HomeDao.MFeatureListDao.GetGroupIdDtoList (Convert.ToInt32 (sendDic ["group_id"]));
            IDictionary<int, IList<MFeatureGroupDto>> dataDic = HomeDao.MFeatureGroupDao.GetHomeLayoutDtoList (Convert.ToInt32 (sendDic ["layout_id"]));
            string groupName = "";
            // Uses the same last-match label search as the SeemoreFeaturePopup branch, with the
            // ids read from sendDic.
            foreach(int rowId in dataDic.Keys)
            {
                foreach(MFeatureGroupDto entry in dataDic[rowId])
                {
                    if(entry.GroupId == Convert.ToInt32(sendDic["group_id"]))
                    {
                        groupName = entry.DisplayLabel;
                    }
                }
            }

            CommonPopupManager.ShowPopup ((GameObject)Resources.Load ("Prefabs/Popup/SeeMorePopup"), () =>
            {
                SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 1);
            }).GetComponent<SeeMorePopup> ().ShowSeeMoreFeaturePopup (featureList, groupName, Convert.ToInt32(sendDic["popup_id"]));
            break;
        default:
            // Any other type opens no popup and only sets NO_POPUP_WEBVIW back to 1, reversing the
            // 0 set before the task was started.
            SessionData.Set<int>(SessionDataKey.NO_POPUP_WEBVIW, 1);
            break;
        }
    }
}
