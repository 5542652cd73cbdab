/*
 * Fetches tutorial entries for a type through TutorialIntroDao and builds one banner and one
 * indicator dot per entry. Banners sit 500 units apart in a grid that the user swipes
 * horizontally: Update moves the grid while a banner is pressed, and release tweens it onto a
 * banner boundary. The dot whose name matches the current index is highlighted by its TweenColor.
 * While a banner is pressed, the parent scroll view is detached from the drag handlers and
 * restored on release. Skip, title and empty-data paths all close through NextStep.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialIntroPanel : MonoBehaviour {

	public enum TutorialIntroType {
		START = 1, 	/// ゲーム開始時のチュートリアル
		MYROOM = 2, /// ストーリーリストのチュートリアル
		MYROOMEVENT = 3, /// ストーリーリストのイベントチュートリアル
	}

	private const float BANNER_CELL = 500f;

	[SerializeField]
	private GameObject	mBannerBase;
	[SerializeField]
	GameObject	mDotBase;
	[SerializeField]
	Transform	mBannerGrid;
	[SerializeField]
	Transform	mDotGrid;
	TweenPosition	mBannerTween;
	int		mNowIndex;
	int		mBannerDotNum;
	float	mBannerTweenTimer;

	List<GameObject>	mBannerList;
	UIScrollView		mParentScrollView;

	bool  mIsCheckScroll;
	float mTotalX;
	float mTotalY;

	bool	mIsDrag;				//ドラッグ中か
	float	mBeforeX;
	float	mBeforeY;

	float	mScreenRate = 1f;

	bool isError;
	private int popupType;

	private bool IsCheckBgm;

	void Start () {
	}

	/// <summary>
	/// Each frame the pointer's horizontal movement is scaled by mScreenRate into UI units. The
	/// grid only follows it while dragging with more than one banner, clamped to the range from
	/// -(n-1)*500 to 0; for example, 3 banners allow -1000 to 0.
	/// </summary>
	void Update ()
	{
		float moveX = (Input.mousePosition.x - mBeforeX) * mScreenRate;
		mBeforeX = Input.mousePosition.x;
		mTotalX += moveX;

		if ( mBannerDotNum > 1 && mIsDrag)
		{
			if(mBannerGrid.localPosition.x + moveX >= 0) {
				mBannerGrid.localPosition = new Vector3(0, mBannerGrid.localPosition.y, mBannerGrid.localPosition.z);
			} else if(mBannerGrid.localPosition.x + moveX <= -((mBannerDotNum - 1) * 500)) {
				mBannerGrid.localPosition = new Vector3(-((mBannerDotNum - 1) * 500), mBannerGrid.localPosition.y, mBannerGrid.localPosition.z);
			} else {
				mBannerGrid.localPosition = new Vector3(mBannerGrid.localPosition.x + moveX, mBannerGrid.localPosition.y, mBannerGrid.localPosition.z);
			}

		}
	}

    public void ShowPopup(int type = 0)
    {
        popupType = type;
        StartCoroutine(ShowStoryPopupTask());
    }
	
    private IEnumerator ShowStoryPopupTask()
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("tutorial_type",popupType);
        // Waits for the DAO request, then builds the banners; if no entries came back, SetBanner
        // sets isError and the popup closes straight away.
        yield return StartCoroutine(TutorialIntroDao.Using(param));
		SetBanner(TutorialIntroDao.TutorialInfoList);
        if (isError == true)
        {
			NextStep();

        }
    }

	private void ShowFirstBanner() {
		if (mBannerDotNum <= 0)	{ return; }

		TweenColor dotTween = GetDotGridTween(mNowIndex);
		dotTween.ResetToBeginning();
		dotTween.PlayForward();
	}

	private void ShowNextBanner() {
		if (mBannerDotNum <= 0)	{ return; }

		// The index is derived from the grid's x position: x=-500 gives floor(1)+1=2, and x=-250
		// gives floor(0.5)+1=1.
		int nextIndex = (int)Mathf.Floor(-1.0f * mBannerGrid.localPosition.x / BANNER_CELL) + 1;

		PlayBannerMoveAnimation(nextIndex, 0.3f);
	}

	private void RepositionBanner() {
		if (mBannerDotNum <= 0)	{ return; }

		var adjustOriginValue = 0.1f;
		var nowMousePositionX = Input.mousePosition.x;
		if (mBeforeX > nowMousePositionX)
		{
			adjustOriginValue = 0.9f;
		}

		// When the pointer moved left since the last Update, a 0.9 bias makes a short leftward
		// drag advance to the next banner; otherwise 0.1 snaps back unless the drag passed 90% of
		// a cell. For x=-120, leftward gives floor(1.14)=1 and rightward gives floor(0.34)=0.
		var nextIndex = (int)Mathf.Floor(adjustOriginValue - mBannerGrid.localPosition.x / BANNER_CELL);

		PlayBannerMoveAnimation(nextIndex, 0.2f);
	}

	private void PlayBannerMoveAnimation(int nextIndex, float animDuration) {
		// The target x grows more negative as the index rises, because the grid slides left to
		// reveal later banners.
		int next = nextIndex * -500;

		mBannerTween.duration = animDuration;
		mBannerTween.from = mBannerGrid.localPosition;
		mBannerTween.to = new Vector3(next, mBannerGrid.localPosition.y, mBannerGrid.localPosition.z);
		mBannerTween.ResetToBeginning();
		mBannerTween.PlayForward();

		// トゥイーン
		TweenColor nowDotTween = GetDotGridTween(mNowIndex);
		TweenColor nextDotTween = GetDotGridTween(nextIndex);
		// Both dots are resolved through the modulo, so when the index does not change the same
		// dot is neither reversed nor replayed.
		if (nowDotTween != nextDotTween) {
			nowDotTween.PlayReverse();
			nextDotTween.ResetToBeginning();
			nextDotTween.PlayForward();
		}

		mNowIndex = nextIndex;
	}

	private TweenColor GetDotGridTween(int index) {
		// Dots are looked up by name, and each dot is named with its index.
		int modIndex = UnsignedMod(index, mBannerDotNum);
		return mDotGrid.Find(modIndex.ToString()).GetComponent<TweenColor>();
	}
	
	private int UnsignedMod(int a, int b) {
		// This is a floor-based modulo, so the result lies in [0,b) even for negative a; for
		// example, -1 mod 3 = -1 - (-1)*3 = 2.
		return a - (int)Mathf.Floor((float)a / (float)b) * b;
	}

	GameObject CreateBanner(int index, string imgUrl, bool createDotFlag)
	{	
		var bunnerObject = GameObject.Instantiate(mBannerBase, mBannerGrid);
		bunnerObject.name = index.ToString();

		bunnerObject.transform.parent = mBannerGrid.transform;
		UIEventTrigger triggerEvent = (bunnerObject).GetComponent<UIEventTrigger>();
		// These delegates bind to methods by name string, so renaming OnPressBanner,
		// OnReleaseBanner or OnBgmCheckButton would break the binding.
		EventDelegate onPress = new EventDelegate(this, "OnPressBanner");
		triggerEvent.onPress.Add(onPress);
		EventDelegate onRelease = new EventDelegate(this, "OnReleaseBanner");
		triggerEvent.onRelease.Add(onRelease);

		EventDelegate onCheck = new EventDelegate(this, "OnBgmCheckButton");
		bunnerObject.transform.Find("ButtonBgmCheck").gameObject.GetComponent<UISprite>().spriteName = "btn_check_off";
		// The checkbox object is passed as the argument to OnBgmCheckButton, so its sprite can be
		// swapped there.
		onCheck.parameters[0].value = bunnerObject.transform.Find("ButtonBgmCheck").gameObject;
		bunnerObject.transform.Find("ButtonBgmCheck").gameObject.GetComponent<UIEventTrigger>().onClick.Add(onCheck);

		// Only the last banner swaps Skip/Next for the title button, and for MYROOM it is also the
		// only one that shows the BGM checkbox.
		if(mBannerDotNum == (index + 1)) {
			bunnerObject.transform.Find("LabelSkip").gameObject.SetActive(false);
			bunnerObject.transform.Find("LabelNext").gameObject.SetActive(false);
			bunnerObject.transform.Find("ButtonTitle").gameObject.SetActive(true);
			if(popupType == (int)TutorialIntroType.MYROOM) {
				bunnerObject.transform.Find("ButtonBgmCheck").gameObject.SetActive(true);
			}

		} else {
			bunnerObject.transform.Find("LabelSkip").gameObject.SetActive(true);
			bunnerObject.transform.Find("LabelNext").gameObject.SetActive(true);
			bunnerObject.transform.Find("ButtonTitle").gameObject.SetActive(false);
			if(popupType == (int)TutorialIntroType.MYROOM) {
				bunnerObject.transform.Find("ButtonBgmCheck").gameObject.SetActive(false);
			}
		}

		if (createDotFlag){
			var dot = GameObject.Instantiate(mDotBase, mDotGrid);
			dot.name = index.ToString();
		}

		// Each texture loads asynchronously; when it arrives, the Loading object is hidden and the
		// fade-in tween is enabled.
		StartCoroutine(
			CommonWebRequest.Texture(imgUrl, (texture)=>
				{
					bunnerObject.transform.Find("Loading").gameObject.SetActive(false);
					bunnerObject.transform.Find("Texture").GetComponent<UITexture>().mainTexture = texture;
					bunnerObject.transform.Find("Texture").GetComponent<TweenAlpha>().enabled = true;
				}
			)
		);
		
		return bunnerObject;
	}

	public void OnPressBanner()
	{
		mIsDrag = true;
		mIsCheckScroll = true;
		mTotalX = 0;
		mTotalY = 0;

		mBeforeX = Input.mousePosition.x;
		mBeforeY = Input.mousePosition.y;

		// Stopping the tween keeps an unfinished snap animation from fighting the drag.
		mBannerTween.enabled = false;

		UIDragScrollView dragScrollView03 = transform.Find("TutprialIntro").GetComponent<UIDragScrollView>();
		// The parent scroll view is kept here so OnReleaseBanner can reattach it.
		mParentScrollView = dragScrollView03.scrollView;

		// scrollViewを外す
		dragScrollView03.scrollView = null;

		foreach(var banner in mBannerList)
		{
			var dragScrollView = banner.GetComponent<UIDragScrollView>();
			if (dragScrollView != null) {
				dragScrollView.scrollView = null;
			}
		}
	}

	public void OnReleaseBanner()
	{
		mIsDrag = false;
		mIsCheckScroll = false;
		mBannerTweenTimer = 0f;

		RepositionBanner();

		UIDragScrollView dragScrollView03 = transform.Find("TutprialIntro").GetComponent<UIDragScrollView>();
		dragScrollView03.scrollView = mParentScrollView;

		foreach(var banner in mBannerList)
		{
			var dragScrollView = banner.GetComponent<UIDragScrollView>();
			if (dragScrollView != null) {
				dragScrollView.scrollView = mParentScrollView;
			}
		}
	}

	public void SetBanner( IList< TutorialInfoListDto > bannerList )
	{
		// The reference height of 854 is divided by the real screen height, so a 1708-pixel-tall
		// screen gives 0.5 UI units per pixel.
		mScreenRate = 854f / Screen.height;
		mBannerTween = mBannerGrid.GetComponent<TweenPosition>();

		var bannerInfoList = bannerList;

		if (bannerInfoList == null || bannerInfoList.Count == 0)
		{
			Debug.LogError("BannerList is null");
			isError = true;
			return;
		}

		mBannerDotNum = bannerInfoList.Count;

		mBannerList = new List< GameObject >();

		var index = 0;
		for (var i = 0; i < mBannerDotNum; i++) {
			mBannerList.Add ( CreateBanner(index, bannerInfoList[i].ImgUrl, true) );
			index++;
		}

		// The templates are moved out of the grids and hidden before Reposition, so the grids lay
		// out only the clones.
		mBannerBase.transform.parent = transform;
		mDotBase.transform.parent = transform;

		mBannerBase.SetActive(false);
		mDotBase.SetActive(false);

		mBannerGrid.GetComponent<UIGrid>().Reposition();
		mDotGrid.GetComponent<UIGrid>().Reposition();

		ShowFirstBanner();
	}

	public void OnBgmCheckButton(GameObject bgmCheck)
	{
		if(IsCheckBgm == true) {
			IsCheckBgm = false;
			bgmCheck.GetComponent<UISprite>().spriteName = "btn_check_off";
		} else {
			IsCheckBgm = true;
			bgmCheck.GetComponent<UISprite>().spriteName = "btn_check_on";
		}

	}

	void NextStep()	{
		// The BGM flag reaches SessionData only for the MYROOM type when it is checked; the popup
		// closes in every case.
		if (popupType == (int)TutorialIntroType.MYROOM && IsCheckBgm == true) {
			SessionData.Set(SessionDataKey.MYROOM_TUTORIAL_BGM_CHECK_FLAG, IsCheckBgm);
		}
		CommonPopupManager.ClosePopup();
	}

	public void OnSkipButton()
	{
		NextStep();
	}

	public void OnNextButton()
	{
		ShowNextBanner();
	}

	public void OnStartTitleButton()
	{
		NextStep();
	}
}
