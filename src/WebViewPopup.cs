/*
 * Shows a web page inside a popup and turns messages sent from that page into app actions. Awake
 * creates the native web view and routes every page message to callbackAction. Update shows or
 * hides the view as the popup widget fades. SetUrl loads a page, and for the app's own host it
 * first rebuilds the query: every value is encoded and device and session values are added.
 * callbackAction splits each message into a command and key=value pairs, then stores choices in
 * SessionData, opens other popups, loads scenes, or fetches "see more" data and then opens the
 * popup.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using SolteDor;

/// <summary>
/// WebViewを表示する
/// </summary>
public class WebViewPopup : MonoBehaviour
{
    /// <summary>
    /// Set by the first close tap and never cleared, so a single instance handles at most one close
    /// tap.
    /// </summary>
    private bool isClose = false;

	/// <summary>
	/// Awake
	/// </summary>
	void Awake()
	{
        // The loading panel stays up until Update first shows the web view, which happens once the
        // widget's alpha reaches 0.9.
        CommonWebRequest.GetLoadingPanel().Visible(700);

        // UIWidget より座標とサイズ情報が取れるらしい
        mWidget = GetComponent<UIWidget>();
		// The lambda sends every message from the loaded page to callbackAction, so any new web
		// command must be handled there.
		mWebView = VCWebViewUtility.CreateObject (
			catchEvent => this.callbackAction(catchEvent)
        );
        // The web view is created here, so SetUrl and Update need Awake to have run first, or
        // mWebView is still null.
        VCWebViewUtility.VCSetViewSize(mWebView, 9, 16, 634, 400, 0);
    }

    // WebViewの表示非表示切り替え ------------------------------------------
    private  bool  isVisible = false;
	/// <summary>
	/// Called each frame. The native view follows the widget's alpha, and isVisible makes
	/// SetVisibility run only when the state changes rather than every frame.
	/// </summary>
	void  Update()
	{
		if (isVisible)
        {
			// While shown, the view hides once the widget's alpha drops to 0.9 or below, for
			// example while the popup fades out.
			if (mWidget.alpha <= 0.9f)
            {
				mWebView.SetVisibility(false);
				isVisible = false;
			}
		} else {
			// While hidden, the view is shown once alpha reaches 0.9 or above.
			if (0.9f <= mWidget.alpha) {
				mWebView.SetVisibility (true);
				isVisible = true;
                // Runs on every switch from hidden to shown, not only the first, so it also clears
                // any loading panel shown since then.
                CommonWebRequest.GetLoadingPanel().Invisibul();
            }
		}
    }

    /// <summary>
    /// URLのセット
    /// </summary>
    /// <param name="url">URL</param>
    public void SetUrl(string url)
    {
        // webViewUrl keeps the URL as the caller passed it. The DetailPopup branch later adds it
        // to the story detail route.
        webViewUrl = url;
        // For the app's own host this returns the URL with the rebuilt, encoded query. Any other
        // URL comes back unchanged.
        url = GetWebViewUrl(url);
        Debug.Log("WebView URL:" + webViewUrl);
        // The session holds the rewritten URL, while the log line above prints the caller's URL.
        SessionData.Set(SessionDataKey.WEBVIEW_URL, url);
        // Loading a page needs mWebView, which Awake creates.
        mWebView.LoadURL(url);
    }

    /// <summary>
    /// 閉じるボタンタップ時の処理
    /// </summary>
    public void OnCloseButton()
    {
        //二回タップできない様に。
        if (!this.isClose)
        {
            // The current scene name goes into the tap log so the close can be told apart by
            // screen.
            SceneName scene = SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME);
            StartCoroutine(EventLogDao.DoEventLogAPI(EventLogDao.ACTION_BUTTON_TAP, scene.ToString(), "WebviewPopup", "CloseButton", ""));

            // The flag is set before the popup closes, so a second tap during the close does
            // nothing.
            this.isClose = true;
            CommonPopupManager.ClosePopup();
        }
    }

    /// <summary>
    /// webview apiへのコールバック処理
    /// </summary>
    /// <param name="catchEvent">呼び出し内容</param>
    private void callbackAction(string catchEvent)
    {
        // Example: "StoryPlay&scenario_id=12&play_mode=2" gives playParam[0] = "StoryPlay" and
        // param {scenario_id: "12", play_mode: "2"}. The first piece normally has no '=', so it
        // only selects the branch.
        Dictionary<string, object> param = new Dictionary<string, object>();
        string[] playParam = catchEvent.Split('&');
        foreach (string p in playParam)
        {
            // Only the text between the first and second '=' is kept. A value that contains '=' is
            // cut short, and a piece with no '=' is skipped.
            string[] tp = p.Split('=');
            if (1 < tp.Length)
            {
                // Dictionary.Add throws ArgumentException on a repeated key, so a message that
                // repeats a key stops here before any action runs.
                param.Add(tp[0], tp[1]);
            }
        }

        // Only one branch runs per message. A command that is unknown, or that lacks its required
        // keys, falls through and does nothing.
        if (playParam[0].Equals("StoryPlay")) //ストーリー再生
        {
            // The tutorial flag is deleted before logging, so the tap log for the recommended
            // title is sent at most once.
            if(SessionData.Get<bool>(SessionDataKey.TUTORIAL_TITLE_RECOMMEND))
            {
                SessionData.Delete(SessionDataKey.TUTORIAL_TITLE_RECOMMEND);
                StartCoroutine(LogCallDao.DoLogCallPostAPI(string.Format(Message.TapTitleRecommendWebView, SessionData.Get<int>(SessionDataKey.TUTORIAL_TITLE_TOKEN_ID)), LogCallDao.LOG_TYPE.TAPLOG));
            }
            // A token id of 0 is taken to mean no tutorial title, and no tracking event is sent.
            if (0 != SessionData.Get<int>(SessionDataKey.TUTORIAL_TITLE_TOKEN_ID))
            {
                AdjustSettings.TrackEventTutorialPrologue(SessionData.Get<int>(SessionDataKey.TUTORIAL_TITLE_TOKEN_ID));
            }

            SessionDataKey sessionDataKey = SessionDataKey.PLAY_MODE;

            // Enum ToString gives the member name, so the key looked up is "play_mode".
            string pm = sessionDataKey.ToString().ToLower();
            // Only the first id present is stored, in this order: scenario_id, then chapter_id,
            // then gstory_id. Non-numeric text makes Convert.ToInt32 throw, which ends the branch
            // before the scene loads.
            if (param.ContainsKey("scenario_id") && null != param["scenario_id"])
            {
                SessionData.Set(SessionDataKey.STORY_SCENARIO_ID, Convert.ToInt32(param["scenario_id"]));
            }
            else if (param.ContainsKey("chapter_id") && null != param["chapter_id"])
            {
                SessionData.Set(SessionDataKey.STORY_CHAPTER_ID, Convert.ToInt32(param["chapter_id"]));
            }
            else if (param.ContainsKey("gstory_id") && null != param["gstory_id"])
            {
                SessionData.Set(SessionDataKey.STORY_GSTORY_ID, Convert.ToInt32(param["gstory_id"]));
            }
            // Enum.ToObject does not check the number, so a value outside E_PlayMode is still
            // stored as that enum type.
            if (param.ContainsKey(pm) && null != param[pm])
            {
                int i = Convert.ToInt32(param[pm]);
                // Example: play_mode=2 stores the E_PlayMode member whose value is 2.
                ScriptEngine.PlaySetting.E_PlayMode playMode = (ScriptEngine.PlaySetting.E_PlayMode)Enum.ToObject(typeof(ScriptEngine.PlaySetting.E_PlayMode), i);
                SessionData.Set(SessionDataKey.PLAY_MODE, playMode);
            }
            // This sets the session scene name. An unrecognised name leaves the previous value in
            // place.
            if (param.ContainsKey("scene_name") && null != param["scene_name"])
            {
                switch (param["scene_name"].ToString())
                {
                    case "HomeScene":
                        SessionData.Set(SessionDataKey.SCENE_NAME, SceneName.HomeScene);
                        break;
                    case "TitleScene":
                        SessionData.Set(SessionDataKey.SCENE_NAME, SceneName.TitleScene);
                        break;
                    case "BookshelfScene":
                        SessionData.Set(SessionDataKey.SCENE_NAME, SceneName.BookshelfScene);
                        break;
                    case "TopScene":
                        SessionData.Set(SessionDataKey.SCENE_NAME, SceneName.TopScene);
                        break;
                    case "TitleListScene":
                        // "TitleListScene" is stored as TitleScene, unlike the SceneMove branch,
                        // which opens the search top for this name.
                        SessionData.Set(SessionDataKey.SCENE_NAME, SceneName.TitleScene);
                        break;
                }
            }
            //入口遷移は、架空のコンテンツともなり、タイトルシーンへの遷移とストーリーシーンの再生とする
            CommonPopupManager.ClosePopup();
            // The same flags and scene load as StoryPlay follow below, so both story commands end
            // the same way.
            SessionData.Set(SessionDataKey.WEBVIEW_STORY_START_FLAG, 1);
            SessionData.Set(SessionDataKey.WEBVIEW_POPUP_FLAG, 1);
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
        }
        else if (playParam[0].Equals("ChatStoryPlay")) //チャットストーリー再生
        {
            // Chat stories use the same id and scene handling as StoryPlay but skip the tutorial
            // logging and play-mode steps. The flag is set before anything else.
            SessionData.Set(SessionDataKey.CHAT_STORY_FLAG, true);
            if (param.ContainsKey("scenario_id") && null != param["scenario_id"])
            {
                SessionData.Set(SessionDataKey.STORY_SCENARIO_ID, Convert.ToInt32(param["scenario_id"]));
            }
            else if (param.ContainsKey("chapter_id") && null != param["chapter_id"])
            {
                SessionData.Set(SessionDataKey.STORY_CHAPTER_ID, Convert.ToInt32(param["chapter_id"]));
            }
            else if (param.ContainsKey("gstory_id") && null != param["gstory_id"])
            {
                SessionData.Set(SessionDataKey.STORY_GSTORY_ID, Convert.ToInt32(param["gstory_id"]));
            }
            if (param.ContainsKey("scene_name") && null != param["scene_name"])
            {
                switch (param["scene_name"].ToString())
                {
                    case "HomeScene":
                        SessionData.Set(SessionDataKey.SCENE_NAME, SceneName.HomeScene);
                        break;
                    case "TitleScene":
                        SessionData.Set(SessionDataKey.SCENE_NAME, SceneName.TitleScene);
                        break;
                    case "BookshelfScene":
                        SessionData.Set(SessionDataKey.SCENE_NAME, SceneName.BookshelfScene);
                        break;
                    case "TopScene":
                        SessionData.Set(SessionDataKey.SCENE_NAME, SceneName.TopScene);
                        break;
                    case "TitleListScene":
                        SessionData.Set(SessionDataKey.SCENE_NAME, SceneName.TitleScene);
                        break;
                }
            }
            //入口遷移は、架空のコンテンツともなり、タイトルシーンへの遷移とストーリーシーンの再生とする
            CommonPopupManager.ClosePopup();
            SessionData.Set(SessionDataKey.WEBVIEW_STORY_START_FLAG, 1);
            SessionData.Set(SessionDataKey.WEBVIEW_POPUP_FLAG, 1);
            StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
        }
        else if (playParam[0].Equals("ExternalLink") && param.ContainsKey("url") && null != param["url"])
        {
            // Opening is confirmed through a Yes/No message popup, and both buttons close that
            // popup first.
            MessagePopup.Format format = new MessagePopup.Format();
            format.SetButton(Message.Yes, () => {
                CommonPopupManager.ClosePopup();
                // The URL is cut from the raw message rather than taken from param["url"], so '&'
                // and '=' inside it survive. The split above would have cut it at the next '=' and
                // dropped anything after the next '&'.
                Application.OpenURL(catchEvent.Replace("ExternalLink&url=", ""));
            },
                Message.No, () => {
                    CommonPopupManager.ClosePopup();
                });
            CommonPopupManager.ShowSmallPopupMessage(Message.ExternalBrowserMessage, null, 20, format, false, false, "[0e1438]");
        }
        else if (playParam[0].Equals("DetailPopup")
            && param.ContainsKey("gstory_id") && null != param["gstory_id"])
        {
            // buy_route is optional. The gstory_id checked in the condition picks which story the
            // popup shows.
            if (param.ContainsKey("buy_route") && null != param["buy_route"])
            {
                SessionData.Set(SessionDataKey.TAPLOG_BUY_ROUTE, Convert.ToInt32(param["buy_route"]));
            }
            EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_WEBVIEW + "&" + webViewUrl);
            GameObject detailPopup = Resources.Load<GameObject>("Prefabs/Popup/StoryDetailPopup");
            GameObject storyDetail = CommonPopupManager.ShowPopup(detailPopup);
            StoryDetailPopup storyDetailController = storyDetail.GetComponent<StoryDetailPopup>();
            storyDetailController.ShowStoryDetailPopup(Convert.ToInt32(param["gstory_id"]));
        }
        else if (playParam[0].Equals("SceneMove")
            && param.ContainsKey("scene_name") && null != param["scene_name"])
        {
            // The web popup closes first. A scene_name that matches no case below closes the popup
            // without loading a scene.
            CommonPopupManager.ClosePopup();
            switch (param["scene_name"].ToString())
            {
                case "HomeScene":
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
                    break;
                case "TitleScene":
                    // title_id is read without a presence check, so a TitleScene move without it
                    // throws KeyNotFoundException after the popup has closed.
                    SessionData.Set(SessionDataKey.TITLE_SCENE_TITLE_ID, Convert.ToInt32(param["title_id"]));
                    if (param.ContainsKey("tab_id") && null != param["tab_id"])
                    {
                        SessionData.Set(SessionDataKey.TITLE_SCENE_SELECT_TAB_FROM_WEBVIEW, Convert.ToInt32(param["tab_id"]));
                    }
                    if (param.ContainsKey("chara_id") && null != param["chara_id"])
                    {
                        SessionData.Set(SessionDataKey.TITLE_SCENE_SELECT_CHARA, Convert.ToInt32(param["chara_id"]));
                    }
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
                    break;
                case "MyPageScene":
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyPageScene));
                    break;
                case "BookshelfScene":
                    if (param.ContainsKey("tab_id") && null != param["tab_id"])
                    {
                        SessionData.Set(SessionDataKey.BOOKSHELF_SELECT_TAB_FROM_WEBVIEW, Convert.ToInt32(param["tab_id"]));
                    }
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.BookshelfScene));
                    break;
                case "TitleListScene":
                    SessionData.Set(SessionDataKey.SEARCHTOP_TAB, SearchTop.DefaultTab.title);
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.SearchTop));
                    break;
                case "SearchScene":
                    SessionData.Set(SessionDataKey.SEARCHTOP_TAB, SearchTop.DefaultTab.search);
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.SearchTop));
                    break;
                case "TopScene":
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.TopScene));
                    break;
                case "VoteHomeScene":
                    // The vote id and name come from HomeDao's current vote event, not from the
                    // message. Both keys are cleared and then rewritten before the load.
                    SessionData.Delete(SessionDataKey.VOTE_ID);
                    SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
                    SessionData.Set(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
                    SessionData.Set(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
                    break;
                case "VoteOfficeScene":
                    SessionData.Delete(SessionDataKey.VOTE_ID);
                    SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
                    SessionData.Set(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
                    SessionData.Set(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteOfficeScene));
                    break;
                case "VoteRankingScene":
                    SessionData.Delete(SessionDataKey.VOTE_ID);
                    SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
                    SessionData.Set(SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
                    SessionData.Set(SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteRankingScene));
                    break;
                case "MyRoomScene":
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
                    break;
                case "GachaEventListScene":
                    SessionData.Set(SessionDataKey.GACHA_EVENT_LIST_SCENE_DISPLAY_TAB, GachaEventListSceneController.TAB.ACTIVE);
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventListScene));
                    break;
                case "GachaEventTopScene":
                    SessionData.Delete(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID);
                    // gacha_event_id must be present, because a missing key throws here.
                    SessionData.Set(SessionDataKey.GACHA_EVENT_SCENE_GACHA_ID, Convert.ToInt32(param["gacha_event_id"]));
                    StartCoroutine(CommonSceneManager.LoadScene(SceneName.GachaEventTopScene));
                    break;
            }
        }
        else if (playParam[0].Equals("IllustPopup")
            && param.ContainsKey("illust_path") && null != param["illust_path"])
        {
            // The path from the page goes through MasterDao.SetPathUrl before the album popup
            // receives it.
            string path = MasterDao.SetPathUrl(param["illust_path"].ToString());
            GameObject detailPopup = Resources.Load<GameObject>("Prefabs/Popup/AlbumDownloadPopup");
            GameObject storyDetail = CommonPopupManager.ShowPopup(detailPopup);
            AlbumDownloadPopup storyDetailController = storyDetail.GetComponent<AlbumDownloadPopup>();
            storyDetailController.SetThumnailTexture(path, true);
        }
        else if (playParam[0].Equals("CouponPopup")
            && param.ContainsKey("get_item_id") && null != param["get_item_id"]
            && param.ContainsKey("coupon_type_id") && null != param["coupon_type_id"])
        {
            int getItemId = Convert.ToInt32(param["get_item_id"]);
            int couponTypeId = Convert.ToInt32(param["coupon_type_id"]);
            // MINI is the default mode. Only coupon types 4, 5 and 6 switch to TICKET, so for
            // example type 3 stays MINI.
            int popupMode = Convert.ToInt32(CouponDetailPopup.POPUP_MODE.MINI);
            if (4 == couponTypeId || 5 == couponTypeId || 6 == couponTypeId)
            {
                popupMode = Convert.ToInt32(CouponDetailPopup.POPUP_MODE.TICKET);
            }
            GameObject detailPopup = Resources.Load<GameObject>("Prefabs/Popup/CouponDetailPopup");
            GameObject storyDetail = CommonPopupManager.ShowPopup(detailPopup);
            CouponDetailPopup storyDetailController = storyDetail.GetComponent<CouponDetailPopup>();
            storyDetailController.ShowCouponDetailPopup(getItemId, couponTypeId, popupMode);
        }
        else if (playParam[0].Equals("MovieStart")
            && param.ContainsKey("movie_path") && null != param["movie_path"])
        {
            string path = MasterDao.SetPathUrl(param["movie_path"].ToString());
            GameObject detailPopup = Resources.Load<GameObject>("Prefabs/Panel/DownloadMoviePanel");
            // The current scene, or HomeScene when none is stored, is kept as the return scene,
            // and the web popup flag is set before the movie panel opens.
            SessionData.Set(SessionDataKey.MOVIE_RETURN_SCENE, SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME, SceneName.HomeScene));
            SessionData.Set(SessionDataKey.WEBVIEW_POPUP_FLAG, 1);
            GameObject storyDetail = CommonPopupManager.ShowPopup(detailPopup);
            DownloadMoviePanel storyDetailController = storyDetail.GetComponent<DownloadMoviePanel>();
            storyDetailController.LocalMoviePlay(path, "webview_movie");
        }
        else if (playParam[0].Equals("SeemorePopup")
            && param.ContainsKey("layout_id") && null != param["layout_id"]
            && param.ContainsKey("layout_type") && null != param["layout_type"])
        {
            // popup_id is optional and defaults to 0 here and in the other "see more" branches.
            int popupId = 0;
            if (param.ContainsKey("popup_id") && null != param["popup_id"])
            {
                popupId = Convert.ToInt32(param["popup_id"]);
            }

            IList<MHomeLayoutBannerDto> layoutBannerDtoList = new List<MHomeLayoutBannerDto>();
            layoutBannerDtoList = HomeDao.MHomeLayoutBannerDao.GetDtoListLayout(Convert.ToInt32(param["layout_id"]));
            // When banners for the layout are already held locally, the popup opens at once.
            // Otherwise the data is fetched first and type 1 opens the same popup afterwards.
            if (null != layoutBannerDtoList && 0 != layoutBannerDtoList.Count)
            {
                GameObject seeMorePopup = Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup");
                GameObject seeMore = CommonPopupManager.ShowPopup(seeMorePopup);
                SeeMorePopup seeMoreController = seeMore.GetComponent<SeeMorePopup>();
                seeMoreController.ShowSeeMorePopup(Convert.ToInt32(param["layout_type"]), Convert.ToInt32(param["layout_id"]), layoutBannerDtoList, popupId, "");
            }
            else
            {
                // These keys are the ones StartSeemoreInfoTask reads back for type 1.
                Dictionary<string, object> sendDic = new Dictionary<string, object>();
                sendDic.Add("layout_id", Convert.ToInt32(param["layout_id"]));
                sendDic.Add("layout_type", Convert.ToInt32(param["layout_type"]));
                sendDic.Add("popup_id", popupId);
                StartCoroutine(StartSeemoreInfoTask(sendDic, 1));
            }
        }
        else if (playParam[0].Equals("SeemoreFeaturePopup")
            && param.ContainsKey("group_id") && null != param["group_id"]
            && param.ContainsKey("layout_id") && null != param["layout_id"])
        {
            int popupId = 0;
            if (param.ContainsKey("popup_id") && null != param["popup_id"])
            {
                popupId = Convert.ToInt32(param["popup_id"]);
            }

            IList<MFeatureListDto> seeMoreFeatureDtoList = new List<MFeatureListDto>();
            seeMoreFeatureDtoList = HomeDao.MFeatureListDao.GetGroupIdDtoList(Convert.ToInt32(param["group_id"]));
            IDictionary<int, IList<MFeatureGroupDto>> dictionary = HomeDao.MFeatureGroupDao.GetHomeLayoutDtoList(Convert.ToInt32(param["layout_id"]));
            // The || means either a non-empty feature list or a non-empty group dictionary is
            // enough to open the popup without a fetch. Otherwise type 2 fetches first.
            if (null != seeMoreFeatureDtoList && 0 != seeMoreFeatureDtoList.Count
                || null != dictionary && 0 != dictionary.Count)
            {
                string group = "";
                // The label comes from the last group, across all layouts, whose GroupId equals
                // group_id. With no match the title stays empty.
                foreach (int layoutId in dictionary.Keys)
                {
                    foreach (MFeatureGroupDto dto in dictionary[layoutId])
                    {
                        if (dto.GroupId == Convert.ToInt32(param["group_id"]))
                        {
                            group = dto.DisplayLabel;
                        }
                    }
                }
                GameObject seeMorePopup = Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup");
                GameObject seeMore = CommonPopupManager.ShowPopup(seeMorePopup);
                SeeMorePopup seeMoreController = seeMore.GetComponent<SeeMorePopup>();
                seeMoreController.ShowSeeMoreFeaturePopup(seeMoreFeatureDtoList, group, popupId);
            }
            else
            {
                Dictionary<string, object> sendDic = new Dictionary<string, object>();
                sendDic.Add("layout_id", Convert.ToInt32(param["layout_id"]));
                sendDic.Add("group_id", Convert.ToInt32(param["group_id"]));
                sendDic.Add("popup_id", popupId);
                StartCoroutine(StartSeemoreInfoTask(sendDic, 2));
            }
        }
        else if (playParam[0].Equals("SeemoreBundlePopup")
            && param.ContainsKey("layout_id") && null != param["layout_id"])
        {
            int popupId = 0;
            if (param.ContainsKey("popup_id") && null != param["popup_id"])
            {
                popupId = Convert.ToInt32(param["popup_id"]);
            }

            // Unlike the other "see more" commands, this one never fetches and always opens the
            // popup straight away.
            GameObject seeMorePopup = Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup");
            GameObject seeMore = CommonPopupManager.ShowPopup(seeMorePopup);
            SeeMorePopup seeMoreController = seeMore.GetComponent<SeeMorePopup>();
            seeMoreController.ShowSeeMoreBundlPopup(Convert.ToInt32(param["layout_id"]), popupId, null);
        }
        else if (playParam[0].Equals("DetailBundlePopup")
            && param.ContainsKey("bundle_id") && null != param["bundle_id"])
        {
            // Each popup branch loads its prefab from Resources, shows it through
            // CommonPopupManager, and then calls the prefab's own component with the parsed value.
            GameObject detailPopup = Resources.Load<GameObject>("Prefabs/Popup/BundleDetailPopup");
            GameObject storyDetail = CommonPopupManager.ShowPopup(detailPopup);
            BundleDetailPopup storyDetailController = storyDetail.GetComponent<BundleDetailPopup>();
            storyDetailController.ShowBundleDetailPopup(Convert.ToInt32(param["bundle_id"]));
        }
        else if (playParam[0].Equals("BGMPopup")
            && param.ContainsKey("bgm_path") && null != param["bgm_path"])
        {
            // bgm_path is passed on exactly as the page sent it, without the SetPathUrl step used
            // for illust and movie paths.
            GameObject detailPopup = Resources.Load<GameObject>("Prefabs/Popup/BgmPlayPopup");
            GameObject storyDetail = CommonPopupManager.ShowPopup(detailPopup);
            BgmPlayPopup storyDetailController = storyDetail.GetComponent<BgmPlayPopup>();
            storyDetailController.LocalBgmPlay(param["bgm_path"].ToString());
        }
        else if (playParam[0].Equals("ShopPopup"))
        {
            // Without a tab key, t stays "point".
            ShopPopup.TAB tab = ShopPopup.TAB.POINT;
            string t = "point";
            if (param.ContainsKey("tab") && null != param["tab"])
            {
                t = param["tab"].ToString();
            }
            
            // "history" and any unknown value also open the POINT tab. Only "subscribe", "heart"
            // and "limit_ticket" choose other tabs.
            switch (t)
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

            // The tab is stored in the session before the shop popup is shown, and the popup
            // receives no direct argument.
            SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, tab);
            GameObject shopPopup = Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopPopup");
            CommonPopupManager.ShowPopup(shopPopup);
        }
        else if (playParam[0].Equals("ShopSubscribePopup"))
        {
            // Users with at least one continued subscription month get the shop on its subscribe
            // tab. Everyone else gets the separate subscription popup.
            if (0 < UserDao.NewSubscriptionContinuedMonths)
            {
                //継続
                SessionData.Set(SessionDataKey.SHOP_POPUP_TAB, ShopPopup.TAB.SUBSCRIBE);
                GameObject shopPopup = Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopPopup");
                CommonPopupManager.ShowPopup(shopPopup);
            }
            else
            {
                //新規
                GameObject shopSubscribePopup = Resources.Load<GameObject>("Prefabs/Popup/Shop/ShopSubscriptionPopup");
                GameObject popup = CommonPopupManager.ShowPopup(shopSubscribePopup);
                popup.GetComponent<ShopSubscriptionPopup>().ShowPopup();
            }
        }
        else if (playParam[0].Equals("CampaignListPopup")
            && param.ContainsKey("title_id") && null != param["title_id"])
        {
           // The popup receives the title_id from the message, plus a fixed second argument.
           GameObject campaignListPopup = Resources.Load<GameObject>("Prefabs/Popup/CampaignPopup");
           GameObject popup = CommonPopupManager.ShowPopup(campaignListPopup);
           popup.GetComponent<CampaignPopup>().ShowCampaignPopup(Convert.ToInt32(param["title_id"]),1);
        }
        else if (playParam[0].Equals("ChallengePopup"))
        {
            // This opens the challenge popup without reading any parameters.
            GameObject challengePopup = Resources.Load<GameObject>("Prefabs/Popup/ChallengePopup");
            CommonPopupManager.ShowPopup(challengePopup);
        }
        else if (playParam[0].Equals("ClosePopup"))
        {
            // This lets the page close its own popup through the same manager call as the close
            // button, but without the tap log.
            CommonPopupManager.ClosePopup();
        }
    }

    /// <summary>
    /// seemoreインフォ通信
    /// </summary>
    public IEnumerator StartSeemoreInfoTask(Dictionary<string, object> sendDic, int type)
    {
        // Waits for the SeemoreInfoDao request to finish, then reads the same HomeDao tables that
        // were empty in callbackAction. The popup opens even if they are still empty.
        yield return StartCoroutine(SeemoreInfoDao.Using(sendDic));

        // Type 1 is the layout-banner popup from SeemorePopup, and type 2 is the feature popup
        // from SeemoreFeaturePopup. Any other value fetches the data but opens nothing.
        switch (type)
        {
            case 1:
                IList<MHomeLayoutBannerDto> layoutBannerDtoList = new List<MHomeLayoutBannerDto>();
                layoutBannerDtoList = HomeDao.MHomeLayoutBannerDao.GetDtoListLayout(Convert.ToInt32(sendDic["layout_id"]));
                GameObject seeMorePopup = Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup");
                GameObject seeMore = CommonPopupManager.ShowPopup(seeMorePopup);
                SeeMorePopup seeMoreController = seeMore.GetComponent<SeeMorePopup>();
                seeMoreController.ShowSeeMorePopup(Convert.ToInt32(sendDic["layout_type"]), Convert.ToInt32(sendDic["layout_id"]), layoutBannerDtoList, Convert.ToInt32(sendDic["popup_id"]), "");
                break;
            case 2:
                IList<MFeatureListDto> seeMoreFeatureDtoList = new List<MFeatureListDto>();
                seeMoreFeatureDtoList = HomeDao.MFeatureListDao.GetGroupIdDtoList(Convert.ToInt32(sendDic["group_id"]));
                IDictionary<int, IList<MFeatureGroupDto>> dictionary = HomeDao.MFeatureGroupDao.GetHomeLayoutDtoList(Convert.ToInt32(sendDic["layout_id"]));
                string group = "";
                foreach (int layoutId in dictionary.Keys)
                {
                    foreach (MFeatureGroupDto dto in dictionary[layoutId])
                    {
                        if (dto.GroupId == Convert.ToInt32(sendDic["group_id"]))
                        {
                            group = dto.DisplayLabel;
                        }
                    }
                }
                GameObject seeMoreIFeaturePopup = Resources.Load<GameObject>("Prefabs/Popup/SeeMorePopup");
                GameObject seeMoreI = CommonPopupManager.ShowPopup(seeMoreIFeaturePopup);
                SeeMorePopup seeMoreIController = seeMoreI.GetComponent<SeeMorePopup>();
                seeMoreIController.ShowSeeMoreFeaturePopup(seeMoreFeatureDtoList, group, Convert.ToInt32(sendDic["popup_id"]));
                break;
        }

    }

    /// <summary>
    /// WebView向けのURLを返す
    /// </summary>
    /// <param name="url">変更前のURL</param>
    static string GetWebViewUrl(string url)
    {
        // A relative url is resolved against the host base, so "/news?id=5" becomes a path on that
        // host with query "?id=5". An absolute url keeps its own host.
        Uri uri = new Uri(new Uri("https://webview-host.example"), url);
        // GetLeftPart(Authority) gives scheme and host (plus any explicit port) with no trailing
        // slash, which is the form CheckOwnServer compares against.
        if (CheckOwnServer(uri.GetLeftPart(UriPartial.Authority)))
        {
            //整形
            string param = GetRequestParamsToString(uri.Query);
            // GetLeftPart(Path) drops both the query and any fragment, so only the rebuilt query
            // string follows the path.
            return uri.GetLeftPart(UriPartial.Path) + param;
        }
        else
        {
            //別OriginならそのままURL返す
            return url;
        }
    }


    /// <summary>
    /// 自ドメインか
    /// </summary>
    static bool CheckOwnServer(string domain)
    {
        // The result is true only when the authority exactly equals the app's host string. Any
        // other host, scheme or explicit port counts as foreign.
        if (domain == "https://webview-host.example")
        {
            return true;
        }
        else if (domain == "https://webview-host.example")
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// ローカルでまとめたパラメータをクエリ文字列で返す
    /// </summary>
    public static string GetRequestParamsToString(string queryString = null)
    {
        // A null query skips parsing, so GetRequestParams returns only the device and session
        // values.
        Dictionary<string, string> param = null;
        if (queryString != null) param = StringUtility.ParseQueryString(queryString);
        return StringUtility.ToQueryString(GetRequestParams(param));
    }

    /// <summary>
    /// ローカルでまとめたパラメータに追加
    /// </summary>
    /// <param name="param">追加パラメータ</param>
    static Dictionary<string, string> GetRequestParams(Dictionary<string, string> param = null)
    {
        // Called with no query values, the method starts an empty map and skips the encoding loop.
        if (param == null)
        {
            param = new Dictionary<string, string>();
        }
        else
        {
            // The loop runs over a copy of the keys so that each value can be overwritten in param
            // while it is enumerated.
            foreach (string k in new List<string>(param.Keys))
            {
                string pv = "";
                // A numeric value is always encoded.
                if (StringUtility.IsNumeric(param[k])) {
                    pv = EncryptUtility.Encode(param[k]);
                }
                else
                {
                    //暗号化済ならば
                    try
                    {
                        // A non-numeric value that decodes to non-empty text is treated as already
                        // encoded and kept, so values do not get encoded twice.
                        string d = EncryptUtility.Decode(param[k]);
                        if (d == "")
                        {
                            pv = EncryptUtility.Encode(param[k]);
                        }
                        else
                        {
                            pv = param[k];
                        }
                    }
                    catch (System.FormatException)
                    {
                        // A value that cannot be decoded is plain text, so it is encoded like an
                        // empty decode result.
                        pv = EncryptUtility.Encode(param[k]);
                    }
                }
                param[k] = pv;
            }
        }
        // These fixed keys are written last, so they replace any same-named keys from the page's
        // query. The uid is stored as is, while the values below are encoded. "" + true gives
        // "True" before encoding.
        param["dlap_uid"] = VCPermanentData.GetData(VCPermanentData.KEY.UID);
        param["install_token"] = EncryptUtility.Encode(VCPermanentData.GetData(VCPermanentData.KEY.INSTALL_TOKEN));
        param["platform_id"] = EncryptUtility.Encode(VCPlugin.GetPlatformID().ToString());
        param["appli_version"] = EncryptUtility.Encode(VCPlugin.GetAppliVersion(false));
        param["integrate_flag"] = EncryptUtility.Encode("" + true);
        param[EventLogDao.SCREEN] = EncryptUtility.Encode(SessionData.Get<SceneName>(SessionDataKey.SCENE_NAME).ToString());
        return param;
    }

    // ビュー制御 ------------------------------------------
    UIWidget mWidget;
	/// <summary>
	/// This is the native view made in Awake. SetUrl, Update and the page callback all use this
	/// instance.
	/// </summary>
	WebViewObject mWebView;
	Transform Label;

    /// <summary>
    /// WebViewで開こうとしたURL
    /// </summary>
    string webViewUrl = null;
}
