/*
 * Builds a static grid of tappable image banners below an optional header and routes each tap.
 * SetBanner sets up the header label and icon, clones the grid's BannerBase template once per DTO
 * through CreateBanner, then anchors the widget and lays out the grid. CreateBanner wires each
 * banner's click to OnTapBanner with that DTO's fields, fetches its image in a coroutine, and
 * attaches a HomeLayoutBannerItem. OnTapBanner records the tap route and image URL, then acts on
 * the DTO's action type by loading a scene, storing an id in SessionData or opening a popup.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ImageAppealContainer : IHomeBanner 
{
	private GameObject mBannerBase;
	private Transform mBannerGrid;
	private TweenPosition mBannerTween;
	private List<GameObject> mBannerList;

	/// <summary>
	/// Set to the header widget's height only when a label is shown, so it stays 0 when the header
	/// is hidden.
	/// </summary>
	private float contentHeaderHeight = 0;

	void Start () 
	{
	}
	
	void Update () 
    {
	}

	private GameObject CreateBanner(int index, MAnnounceBannerDto bannerDto)
	{
		var bunnerObject = Instantiate(mBannerBase, mBannerGrid) as GameObject;
		bunnerObject.name = index.ToString();
		GameObject texObj = bunnerObject.transform.Find("Texture").gameObject;
		// The delegate resolves OnTapBanner by name, and parameters are filled by position, so
		// indices 0 to 3 must keep matching OnTapBanner's parameter order.
		EventDelegate ed = new EventDelegate(this, "OnTapBanner");
		ed.parameters[0].value = bannerDto.ActionType;
		ed.parameters[1].value = bannerDto.ActionData;
		ed.parameters[2].value = bannerDto.HomeLayoutId;
		ed.parameters[3].value = bannerDto.ImgUrl;
		// The trigger sits on the child Texture object, not the banner root, so that child is what
		// UIEventTrigger.current returns during a tap.
		texObj.GetComponent<UIEventTrigger>().onClick.Add(ed);


		// The image arrives asynchronously; until then the Loading child stays visible.
		StartCoroutine(CommonWebRequest.Texture(bannerDto.ImgUrl, (Texture2D texture) =>
	    {
			GameObject loadingObj = texObj.transform.Find("Loading").gameObject;
			loadingObj.SetActive(false);
			texObj.GetComponent<UITexture>().mainTexture = texture;
		}));

		// Attached to the same object as the trigger, so OnTapBanner can read it back from
		// UIEventTrigger.current.
		texObj.AddComponent<HomeLayoutBannerItem>().Init(bannerDto, this, HomeSceneController.E_HomeLayoutType.imageAppealLayoutType);

		return bunnerObject;
	}
	
	//Banner
	public void OnTapBanner(int action_type, string action_data, int homeLayoutId, string imageUrl)
	{
		// The route and image URL are recorded before any scene load or popup is started.
		EventLogDao.SetBannerRoute(EventLogDao.ROUTE_IMAGE_APPEAL_CONTAINER);
		EventLogDao.SetBannerImageUrl(imageUrl);
		HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto, UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>());
		// Action types 1 to 8 are handled; any other value does nothing.
		switch (action_type)
        {
	        case 1:
	            // A scene name not listed here, and GachaEventListScene, leave the tap with no
	            // further effect.
	            switch(action_data)
	            {
	                case "HomeScene":
	                     StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
	                    break;
	                case "MyPageScene":
	                     StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyPageScene));
	                    break;
	                case "BookshelfScene":
	                     StartCoroutine(CommonSceneManager.LoadScene(SceneName.BookshelfScene));
	                    break;
	                case "TitleListScene":
	                     StartCoroutine(CommonSceneManager.LoadScene(SceneName.SearchTop));
	                    break;
	               case "VoteHomeScene":
						// Any stale vote id and name are removed, then refilled from
						// HomeDao.MVoteEventDto before the vote scene loads; the two vote cases
						// below repeat this.
						SessionData.Delete(SessionDataKey.VOTE_ID);
						SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
						SessionData.Set (SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
						SessionData.Set (SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
						StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteHomeScene));
	                    break;
	               case "VoteOfficeScene":
						SessionData.Delete(SessionDataKey.VOTE_ID);
						SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
						SessionData.Set (SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
						SessionData.Set (SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
						StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteOfficeScene));
	                    break;
	               case "VoteRankingScene":
						SessionData.Delete(SessionDataKey.VOTE_ID);
						SessionData.Delete(SessionDataKey.VOTE_TOP_NAME);
						SessionData.Set (SessionDataKey.VOTE_ID, HomeDao.MVoteEventDto.MVoteId);
						SessionData.Set (SessionDataKey.VOTE_TOP_NAME, HomeDao.MVoteEventDto.VoteName);
						StartCoroutine(CommonSceneManager.LoadScene(SceneName.VoteRankingScene));
	                    break;
                    case "MyRoomScene":
                        StartCoroutine(CommonSceneManager.LoadScene(SceneName.MyRoomScene));
	                    break;
                    case "GachaEventListScene":
                        break;
	            }
	            break;
	        case 2://chapter_id
				// int.Parse throws if action_data is not numeric, which stops the tap before the
				// scene load starts.
				SessionData.Set (SessionDataKey.STORY_CHAPTER_ID, int.Parse(action_data));
				StartCoroutine(CommonSceneManager.LoadScene(SceneName.StoryScene));
				break;
	        case 3:
				SessionData.Set (SessionDataKey.TITLE_SCENE_TITLE_ID, int.Parse(action_data));
				StartCoroutine(CommonSceneManager.LoadScene(SceneName.TitleScene));
				break;
		    case 4:
				EventLogDao.SetStoryDetailRoute(EventLogDao.ROUTE_BANNER);
				GameObject getPopupPrefab = (GameObject)Resources.Load("Prefabs/Popup/StoryDetailPopup");
				GameObject popup = CommonPopupManager.ShowPopup(getPopupPrefab, null);
				popup.GetComponent<StoryDetailPopup>().ShowStoryDetailPopup(int.Parse(action_data));
				break;
			case 5:
				MessagePopup.Format externalBrowserMessagePopup = new MessagePopup.Format();
				// The URL opens only after the user confirms with Yes; both buttons close the
				// popup first.
				externalBrowserMessagePopup.SetButton(Message.Yes, () => { CommonPopupManager.ClosePopup(); Application.OpenURL(action_data); },
														Message.No, () => { CommonPopupManager.ClosePopup(); });
				CommonPopupManager.ShowSmallPopupMessage(Message.ExternalBrowserMessage, null, 20, externalBrowserMessagePopup, false, false, "[0e1438]");
				break;
			case 6:
				GameObject getWebViewPopupPrefab = (GameObject)Resources.Load("Prefabs/Popup/WebViewPopup");
				GameObject webViewPopup = CommonPopupManager.ShowPopup(getWebViewPopupPrefab, null);
				webViewPopup.GetComponent<WebViewPopup>().SetUrl(action_data);
				break;
	        case 8:
				StartCoroutine(CommonSceneManager.LoadScene(SceneName.HomeScene));
			break;
	        case 7:
                IList<MHomeLayoutBannerDto> _homeLayoutDtoList = new List <MHomeLayoutBannerDto>();
                // action_data is read as a layout id, and its layout type, popup id and banner
                // list all feed the see-more popup; the popup gets this banner's own homeLayoutId.
                int _homeLayoutType = HomeDao.MHomeLayoutDao.GetDtoListLayout(System.Convert.ToInt32(action_data)).HomeLayoutType;
                int _popupId = HomeDao.MHomeLayoutDao.GetDtoListLayout(System.Convert.ToInt32(action_data)).PopupId;
                _homeLayoutDtoList = HomeDao.MHomeLayoutBannerDao.GetDtoListLayout(System.Convert.ToInt32(action_data));
                GameObject seeMorePopup = (GameObject)Resources.Load("Prefabs/Popup/SeeMorePopup");
                GameObject _popup = CommonPopupManager.ShowPopup(seeMorePopup, null);
                _popup.GetComponent<SeeMorePopup>().ShowSeeMorePopup(_homeLayoutType, homeLayoutId, _homeLayoutDtoList, _popupId, "");
	        break;
	        default:
	        break;
		}
	}

	
	public void SetBanner(string displayLabel, string IconImageUrl, IList<MAnnounceBannerDto> bannerList)
	{
		GameObject contentHeader = transform.Find("ContentHeader").gameObject;
		// An empty label hides the whole header, but the icon block below still runs on the hidden
		// header.
		if (displayLabel != "")
		{
			contentHeader.transform.Find("Label").GetComponent<UILabel>().text = displayLabel;
			contentHeaderHeight = contentHeader.GetComponent<UIWidget>().localSize.y;
		}
		else
		{
			contentHeader.SetActive(false);
		}

		if (IconImageUrl != string.Empty) {
			// The Icon object gets a UITexture filled by LazyLoadTexture, sized 22 by 22, and its
			// UISprite is disabled.
			contentHeader.transform.Find("Icon").gameObject.AddComponent<UITexture>();
			contentHeader.transform.Find("Icon").gameObject.AddComponent<LazyLoadTexture>().SetUrl(IconImageUrl,
			           (Texture2D Icon) => { 
				contentHeader.transform.Find("Icon").GetComponent<UITexture>().mainTexture = Icon;
			});
			contentHeader.transform.Find("Icon").GetComponent<UITexture>().width = 22;
			contentHeader.transform.Find("Icon").GetComponent<UITexture>().height = 22;
			contentHeader.transform.Find("Icon").GetComponent<UISprite>().enabled = false;

		}
		
		mBannerGrid = transform.Find("BannerTable/BannerGrid");
		mBannerTween = mBannerGrid.GetComponent<TweenPosition>();
		mBannerBase = mBannerGrid.Find("BannerBase").gameObject;
		
		IList <MAnnounceBannerDto> dailyFreeList = bannerList;

        // On a null or empty list the method returns here, leaving BannerBase inside the grid and
        // skipping anchoring and layout.
        if (dailyFreeList == null)
        {
            Debug.LogError("dailyFreeList is null");
            return;
        }

		int num = dailyFreeList.Count;
		if (num == 0)
		{
			return;
		}
		
		mBannerList = new List<GameObject>();
        int counter = 0;
		for (int i = 0; i < num; i++)
		{
		    // counter equals i here, so banners are named 0, 1, 2 and so on in list order.
		    mBannerList.Add(CreateBanner(counter, dailyFreeList[i]));
            counter++;
		}
		
		
		// Moving the template out of the grid and deactivating it leaves only the created banners
		// for the grid's Reposition to arrange.
		mBannerBase.transform.parent = transform;
		mBannerBase.SetActive(false);
		
		UIWidget widget = transform.GetComponent<UIWidget>();
		// Both edges are pinned to the horizontal midpoint of the nearest parent UITable, and
		// ResetAnchors and UpdateAnchors apply this at once.
		widget.leftAnchor.target = gameObject.GetComponentInParent<UITable>().transform;
		widget.leftAnchor.relative = 0.5f;
		widget.leftAnchor.absolute = 0;
		widget.rightAnchor.target = gameObject.GetComponentInParent<UITable>().transform;
		widget.rightAnchor.relative = 0.5f;
		widget.rightAnchor.absolute = 0;
		widget.ResetAnchors();
		widget.UpdateAnchors();

		mBannerGrid.GetComponent<UIGrid>().Reposition();
	
	}
	
}
