/*
 * Runs a swipeable, self-advancing horizontal banner carousel with one indicator dot per banner.
 * setBanner keeps only the DTOs whose HomeLayoutId matches, clones a banner and a dot for each,
 * and lights the first dot. Each frame, Update samples the pointer and decides whether a press is
 * a horizontal drag or a vertical scroll. It then drags the grid or advances one cell every few
 * seconds, and moves banners that leave one side across to the other so the strip seems endless.
 * OnPressBanner and OnReleaseBanner, wired to every banner's trigger, detach and restore the
 * parent scroll view; release snaps to a cell via PlayBannerMoveAnimation, which also moves the
 * lit dot and updates mNowIndex. Taps are dispatched by action type in OnTapBanner.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MiniScrollBannerContainer : IHomeBanner 
{
	/// <summary>
	/// Converts screen pixels into layout units; setBanner sets it from Screen.height.
	/// </summary>
	private float mScreenRate = 1;
	
	/// <summary>
	/// Width of one banner cell in grid units; PlayBannerMoveAnimation uses the same 150 as a
	/// literal.
	/// </summary>
	private const float BANNER_CELL = 150;
	
	/// <summary>
	/// Seconds between automatic advances while no drag is active.
	/// </summary>
	private const float BANNER_SCROLL_INTERVAL = 5.5f;
	
	private GameObject mBannerBase;
	private GameObject mDotBase;
	private Transform mBannerGrid;
	private Transform mDotGrid;
	private TweenPosition mBannerTween;
	/// <summary>
	/// Unbounded cell index that can go negative or past the banner count; dots are chosen from it
	/// with UnsignedMod.
	/// </summary>
	private int mNowIndex;
	/// <summary>
	/// Holds the source DTO count until setBanner overwrites it with the created banner count.
	/// </summary>
	private int mBannerDotNum;
	private float mBannerTweenTimer;
	private List<GameObject> mBannerList;

	private UIScrollView mParentScrollView;

	private bool mIsCheckScroll = false;
	private float mTotalX;
	private float mTotalY;
	private bool mIsDrag = false;
	private float mBeforeX;
	private float mBeforeY;
	/// <summary>
	/// Grid x from the previous frame, used to tell whether the grid has come to rest.
	/// </summary>
	private float mPrevGridPosX;

    //カテゴリーナンバー
    private int category_type = 0;
    private int CATEGORY_FEATURE = 4;
	
	void Start () 
	{
		
	}
	
	
	void Update () 
	{
		// Horizontal movement is sampled every frame, pressed or not; OnPressBanner zeroes the
		// total so only movement since the press counts.
		float moveOffsetX = (Input.mousePosition.x - mBeforeX) * mScreenRate;
		mBeforeX = Input.mousePosition.x;
		mTotalX += moveOffsetX;		
		
		// After a press, the first 10 units of movement decide the gesture: horizontal turns
		// checking off and lets the drag proceed, vertical releases the banner so the parent view
		// scrolls. The banners stay still until then.
		if (mIsCheckScroll)
		{
		    float moveOffsetY = (Input.mousePosition.y - mBeforeY) * mScreenRate;
		    mBeforeY = Input.mousePosition.y;
		    mTotalY += moveOffsetY;
		    
		    const float THRESHOLD_OFFSET = 10f;
		    
			if (THRESHOLD_OFFSET <= Mathf.Abs(mTotalX))
			{
			    mIsCheckScroll = false;
			}
			else
			{
				if (THRESHOLD_OFFSET <= Mathf.Abs(mTotalY))
				{
					OnReleaseBanner();
				}
				return;
			}
		}
		
	    if (mBannerDotNum > 3)
		{
            // バナーが3つ以下の時はドットも動かさないし、ループもない
            if (mIsDrag)
		    {
		        // The tween is disabled on press, so this direct offset is the only thing moving
		        // the grid during a drag.
		        mBannerGrid.localPosition = new Vector3(mBannerGrid.localPosition.x + moveOffsetX, mBannerGrid.localPosition.y, mBannerGrid.localPosition.z);
		    }
		    else
		    {
			    mBannerTweenTimer += Time.deltaTime;
			    
			    if (mBannerTweenTimer > BANNER_SCROLL_INTERVAL)
			    {
				    mBannerTweenTimer = 0;
				    ShowNextBanner();
			    }
		    }
			
		    // 無理やり延々ループさせるための処理
		    // 左右にドラックし続けても、ずーっとループできる
		    float gridPosX = mBannerGrid.localPosition.x;  
		    if (mPrevGridPosX == gridPosX)
		    {
			    // ドラックしてないか、した所で戻ったら無理やりタグを修正
			    if (gridPosX > 75000)
			    {
                    // 75000 is 500 cells of 150; the grid is pulled back by that amount to keep
                    // positions small, and mNowIndex shifts by a multiple of the banner count, so
                    // its remainder modulo that count stays the same.
                    mBannerGrid.localPosition = new Vector3(mBannerGrid.localPosition.x - 75000, 0, 0);
                    mNowIndex += mBannerList.Count * 500;
                }
                else if (gridPosX < -75000)
                {
                    mBannerGrid.localPosition = new Vector3(mBannerGrid.localPosition.x + 75000, 0, 0);
                    mNowIndex -= mBannerList.Count * 500;
                }
            }
            mPrevGridPosX = gridPosX;
            
            //ループというか、wrap処理
            // 右スクロールしたら、左端の消えたオブジェクトは右側へ、同時にmNowIndexも変化し、ドットの表示も帳尻を合わせる
            float gridWidth = BANNER_CELL * mBannerList.Count;
            foreach(var bunner in mBannerList)
            {
			    float localPosX = bunner.transform.localPosition.x + gridPosX;
			    if (localPosX > gridWidth * 0.5f)
			    {
				    bunner.transform.localPosition = new Vector3(bunner.transform.localPosition.x - gridWidth, 0, 0);
			    }
			    else if (localPosX < -gridWidth * 0.5f)
			    {
				    bunner.transform.localPosition = new Vector3(bunner.transform.localPosition.x + gridWidth, 0, 0);
			    }
	        }
        }
	}
	
	private void ShowFirstBanner()
	{
	    // With no banners there is no dot to light, so the lookup is skipped.
	    if (mBannerDotNum <= 0)
	    {
		    return;
	    }
	    
	    TweenColor mDotTween = GetDotGridTween(mNowIndex);
	    mDotTween.ResetToBeginning();
	    mDotTween.PlayForward();		
	}
	
	private void ShowNextBanner()
	{
		if (mBannerDotNum <= 0)
		{
			return;
		}
		
		// The next cell is the one after whichever the grid is in: at x = -300, floor(2) + 1 = 3,
		// so the grid slides to -450 over half a second.
		int nextIndex = (int)Mathf.Floor(-1f * mBannerGrid.localPosition.x / BANNER_CELL) + 1;

		PlayBannerMoveAnimation(nextIndex, 0.5f);

	}
	
	private void RepositionBanner()
	{
	    if (mBannerDotNum <= 0)
	    {
		    return;
	    }

	    // The bias picks the snap direction from the last pointer movement. At x = -200 (-x/150 =
	    // 1.33), a leftward move gives floor(2.23) = 2 and otherwise floor(1.43) = 1. Either way,
	    // about a tenth of a cell past a boundary commits to the neighbouring cell.
	    float move = 0.1f;
	    float nowMousePosX = Input.mousePosition.x;
	    if (mBeforeX > nowMousePosX)
	    {
		    move = 0.9f;
	    }
	    int nextIndex = (int)Mathf.Floor(move - mBannerGrid.localPosition.x / BANNER_CELL);
		
	    PlayBannerMoveAnimation(nextIndex, 0.2f);		
	}
	
	private void PlayBannerMoveAnimation(int nextIndex, float animDuration)
	{
	    // Same cell width as BANNER_CELL, so cell n rests at x = -150n.
	    int posX = -150 * nextIndex;
	    mBannerTween.duration = animDuration;
	    mBannerTween.from = mBannerGrid.localPosition;
	    mBannerTween.to = new Vector3(posX, mBannerGrid.localPosition.y, mBannerGrid.localPosition.z);
	    mBannerTween.ResetToBeginning();
	    mBannerTween.PlayForward();
				
	    TweenColor mNowDotTween = GetDotGridTween(mNowIndex);
	    TweenColor mNextDotTween = GetDotGridTween(nextIndex);
	    // Indices that map to the same dot, such as 0 and 3 with three dots, leave the dot colors
	    // unchanged.
	    if (mNowDotTween != mNextDotTween)
	    {
		    mNowDotTween.PlayReverse();
		    mNextDotTween.ResetToBeginning();
		    mNextDotTween.PlayForward();
		}
		
	    // Updated last because the lookup above needs the old index to find the dot that is
	    // currently lit.
	    mNowIndex = nextIndex;
	}
	
	private TweenColor GetDotGridTween(int index)
	{
	    // Finds the dot by its name, which setBanner makes equal to its creation index.
	    int dotIndex = UnsignedMod(index, mDotGrid.childCount);
	    return mDotGrid.Find(dotIndex.ToString()).GetComponent<TweenColor>();
	}
	
	private int UnsignedMod(int a, int b) 
	{
		// Floor-based modulo that stays non-negative for negative a, for example UnsignedMod(-1,
		// 3) = -1 - (-1 * 3) = 2.
		return a - (int)Mathf.Floor((float)a / b) * b;
	}

	private GameObject CreateBanner(int index, MAnnounceBannerDto bannerDto, bool createDotFlag)
	{
		GameObject bunnerObject = Instantiate(mBannerBase, mBannerGrid) as GameObject;
		bunnerObject.name = index.ToString();
		// Parameters fill OnTapBanner by position: action type, action data, image URL.
		EventDelegate Tapevent = new EventDelegate(this, "OnTapBanner");
		Tapevent.parameters[0].value = bannerDto.ActionType;
		Tapevent.parameters[1].value = bannerDto.ActionData;
		Tapevent.parameters[2].value = bannerDto.ImgUrl;
		UIEventTrigger trigger = bunnerObject.GetComponent<UIEventTrigger>();
		trigger.onClick.Add(Tapevent);
		
		// Press and release on every banner drive the drag state used in Update.
		EventDelegate Pressevent = new EventDelegate(this, "OnPressBanner");
		trigger.onPress.Add(Pressevent);
		EventDelegate Releaseenvent = new EventDelegate(this, "OnReleaseBanner");
		trigger.onRelease.Add(Releaseenvent);
		// Only the first copy of each DTO gets a dot; the extra copies made for a three-item list
		// pass false.
		if (createDotFlag)
		{
			GameObject mDotObject = Instantiate(mDotBase, mDotGrid) as GameObject;
			mDotObject.name = index.ToString();
		}
		
		StartCoroutine(CommonWebRequest.Texture(bannerDto.ImgUrl, (Texture2D texture) =>
	    {
			GameObject loadingObj = bunnerObject.transform.Find("Loading").gameObject;
			loadingObj.SetActive(false);
			GameObject texObj = bunnerObject.transform.Find("Texture").gameObject;
			texObj.GetComponent<UITexture>().mainTexture = texture;
			// Enabling the alpha tween after the image arrives starts its fade.
			texObj.GetComponent<TweenAlpha>().enabled = true;
		}));

	    bunnerObject.AddComponent<HomeLayoutBannerItem>().Init(bannerDto, this, HomeSceneController.E_HomeLayoutType.miniScrollBannerLayoutType);

		return bunnerObject;
	}

	//Banner
	public void OnTapBanner(int action_type, string action_data, string imageUrl)
	{
		// The route and image URL are recorded before any scene load or popup is started.
		EventLogDao.SetBannerRoute(EventLogDao.ROUTE_MINI_SCROLL_BANNER_CONTAINER);
		EventLogDao.SetBannerImageUrl(imageUrl);
		HomeSceneController.Singleton().CallTapJoy(_homeLayoutDto, UIEventTrigger.current.gameObject.GetComponent<HomeLayoutBannerItem>());
		// Same dispatch as the image appeal container. Types outside 1 to 8, and scene names not
		// listed, do nothing.
		switch (action_type)
        {
	        case 1:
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
				// int.Parse throws on non-numeric action_data, which stops the tap before the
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
                int _homeLayoutType = HomeDao.MHomeLayoutDao.GetDtoListLayout(System.Convert.ToInt32(action_data)).HomeLayoutType;
                int _popupId = HomeDao.MHomeLayoutDao.GetDtoListLayout(System.Convert.ToInt32(action_data)).PopupId;
                _homeLayoutDtoList = HomeDao.MHomeLayoutBannerDao.GetDtoListLayout(System.Convert.ToInt32(action_data));
                GameObject seeMorePopup = (GameObject)Resources.Load("Prefabs/Popup/SeeMorePopup");
                GameObject _popup = CommonPopupManager.ShowPopup(seeMorePopup, null);
                // Here the layout id given to the popup is the one parsed from action_data.
                _popup.GetComponent<SeeMorePopup>().ShowSeeMorePopup(_homeLayoutType, System.Convert.ToInt32(action_data), _homeLayoutDtoList, _popupId, "");
	        break;
	        default:
	        break;
       }
	}

	public void OnPressBanner()
	{
		mIsDrag = true;
		mIsCheckScroll = true;
		mTotalX = 0;
		mTotalY = 0;
		mBeforeX = Input.mousePosition.x;
		mBeforeY = Input.mousePosition.y;
		
		// Stops any running slide so it does not fight the manual drag.
		mBannerTween.enabled = false;
		
		UIDragScrollView dragScrollView = GetComponent<UIDragScrollView>();
		mParentScrollView = dragScrollView.scrollView;
		// The parent scroll view is stored and unhooked from this object and each banner, so
		// dragging a banner does not also scroll the page; OnReleaseBanner restores it.
		dragScrollView.scrollView = null;
		
		foreach(var listChild in mBannerList)
		{
			UIDragScrollView childDragScrollView = listChild.GetComponent<UIDragScrollView>();
			if (childDragScrollView != null)
			{
				childDragScrollView.scrollView = null;
			}
		}
	}
	
	public void OnReleaseBanner()
	{
		mIsDrag = false;
		mIsCheckScroll = false;
		// Resetting the timer gives a full interval before the next automatic advance.
		mBannerTweenTimer = 0;
		
		RepositionBanner();
		
		GetComponent<UIDragScrollView>().scrollView = mParentScrollView;
		foreach(var listChild in mBannerList)
		{
			UIDragScrollView childDragScrollView = listChild.GetComponent<UIDragScrollView>();
			if (childDragScrollView != null)
			{
				childDragScrollView.scrollView = mParentScrollView;
			}
		}
	}
	
	
	public void setBanner(int home_layout_id, string displayLabel, string IconImageUrl, IList<MAnnounceBannerDto> bannerList)
	{
		// Example: on a screen 1708 pixels tall the rate is 0.5, so a 20-pixel pointer move counts
		// as 10 units, exactly the gesture threshold in Update.
		mScreenRate = 854f / Screen.height;
		
		if (displayLabel != "")
		{
			transform.Find("ContentHeader/Label").GetComponent<UILabel>().text = displayLabel;
		}
		else
		{
			transform.Find("ContentHeader").gameObject.SetActive(false);
		}
		
		if (IconImageUrl != string.Empty) {
			// The icon loads only when the URL contains ".png" or ".jpg" anywhere in it.
			if ((IconImageUrl.Contains(".png"))||(IconImageUrl.Contains(".jpg")))
			{
				transform.Find("ContentHeader/Icon").gameObject.AddComponent<UITexture>();
				transform.Find("ContentHeader/Icon").gameObject.AddComponent<LazyLoadTexture>().SetUrl(IconImageUrl,
				           (Texture2D Icon) => { 
					transform.Find("ContentHeader/Icon").GetComponent<UITexture>().mainTexture = Icon;
				});
				transform.Find("ContentHeader/Icon").GetComponent<UITexture>().width = 22;
				transform.Find("ContentHeader/Icon").GetComponent<UITexture>().height = 22;
				transform.Find("ContentHeader/Icon").GetComponent<UISprite>().enabled = false;
			}
		}
		
		IList <MAnnounceBannerDto> MAdBannerList = bannerList;
		
		mScreenRate = 854f / Screen.height;
		
		mBannerGrid = transform.Find("BannerGrid");
		mBannerTween = mBannerGrid.GetComponent<TweenPosition>();
		mBannerBase = mBannerGrid.Find("BannerBase").gameObject;
		mDotGrid = transform.Find("DotGrid");
		mDotBase = mDotGrid.Find("DotBase").gameObject;
		
		if (MAdBannerList == null)
		{
			Debug.LogError("MAdBannerList is null");
			return;
		}
		
		mBannerDotNum = MAdBannerList.Count;
		if (mBannerDotNum == 0)
		{
			return; 
		}
		
		mBannerList = new List<GameObject>();
		int counter = 0;
		for (int i = 0; i < mBannerDotNum; i++)
		{
			// Only DTOs for this layout are kept; counter numbers them without gaps, so banner and
			// dot names run 0 to n-1.
			if (MAdBannerList[i].HomeLayoutId == home_layout_id)
			{
				mBannerList.Add(CreateBanner(counter, MAdBannerList[i], true));
				counter++;
			}
		}
		counter = 0;

		// 4つあるとダブついてタップすると挙動がおかしくなるので３つの時のみ。３つの時は特別に４つ目を表示する実装になっている
		if (mBannerDotNum == 3)
		{
			// The test above uses the unfiltered source count. Each matching DTO here gets a
			// second banner, named counter + 2 with counter at 0, and no dot.
			for (int i = 0; i < mBannerDotNum; i++)
			{
			    if (MAdBannerList[i].HomeLayoutId == home_layout_id)
			    {
				    mBannerList.Add(CreateBanner(counter + 2, MAdBannerList[i], false));
			    }
		    }
	    }
	    // From here on this is the created banner count, which gates dragging, auto-advance and
	    // wrapping in Update.
	    mBannerDotNum = mBannerList.Count;
	    
	    
	    // Moving the templates out leaves mDotGrid.childCount equal to the created dots, which
	    // GetDotGridTween divides by.
	    mBannerBase.transform.parent = transform;
	    mDotBase.transform.parent = transform;
	    mBannerBase.SetActive(false);
	    mDotBase.SetActive(false);
		
		UIWidget widget = transform.GetComponent<UIWidget>();
		widget.leftAnchor.target = gameObject.GetComponentInParent<UITable>().transform;
		widget.leftAnchor.relative = 0.5f;
		widget.leftAnchor.absolute = 0;
		widget.rightAnchor.target = gameObject.GetComponentInParent<UITable>().transform;
		widget.rightAnchor.relative = 0.5f;
		widget.rightAnchor.absolute = 0;
		widget.ResetAnchors();
		widget.UpdateAnchors();
		
		// Lights the dot for mNowIndex, which is 0 unless set earlier.
		ShowFirstBanner();
	}
	
}
