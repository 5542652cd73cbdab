/*
 * Builds the beginner login-bonus stamp sheet and plays today's reward. SetData makes one cell per
 * item and marks as today's cell the one whose number equals the login count. It fills the reward
 * view from that cell, pads the grid to nine cells, and starts GetItemProcess. That coroutine
 * waits, stamps today's cell, shows the reward and then calls SetHeader, which animates the point
 * and heart totals. OnTapResultSkip sets resultSkipped, which cuts the sequence short at its next
 * check; today's cell, getPoint and getHeart hold the reward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BeginnerLoginBonusPopup : MonoBehaviour
{
	private enum AnimationIndex
	{
		GET_START = 0,
		GET_END,
	}

	[Header("Stamp View")]
	[SerializeField]
	private UIGrid cellGrid;
	[SerializeField]
	private GameObject[] cellBase;

	[Header("Get Item View")]
	[SerializeField]
	private GameObject getItemContainer;
	[SerializeField]
	private UILabel getItemLabel;
	[SerializeField]
	private UILabel getPointHeartLabel;
	[SerializeField]
	private UITexture getItemTexture;
	[SerializeField]
	private UILabel termLabel;
	[SerializeField]
	private GameObject pointIcon;
	[SerializeField]
	private GameObject heartIcon;
	[SerializeField]
	private UITable tableItemName;

	[Header("Others")]
	[SerializeField]
	private UIButton okButton;
	[SerializeField]
	private Animator thisAnimator;

	private List<BeginnerLoginBonusStampCell> cellList;
	private BeginnerLoginBonusStampCell todayStampCell;
	private bool resultSkipped;

	[SerializeField]
	private GameObject headerPointContainer;
	[SerializeField]
	private GameObject headerHeartContainer;

	private TweenScale headerPointTween;
	private CountUpLabel headerPointLabel;
	private TweenScale headerHeartTween;
	private CountUpLabel headerHeartLabel;

	private int getPoint;
	private int getHeart;

	private const string UNIT = "pt";
	private const string TITLE_RIBBON_NAME = "title_ribbon_beginner_loginbonus";
	private const string TITLE_TEXT_NAME = "text_beginner_loginbonus";
	private const string POINT_ICON_NAME = "icon_point_large";
	private const int maxCellCnt = 9;

	private void Awake()
	{
		EventDelegate.Add(okButton.onClick, OnCloseButton);

		var title_ribbon = transform.Find("Base/Title_Ribbon");
		var sprite = title_ribbon.GetComponent<UISprite>();
		sprite.spriteName = TITLE_RIBBON_NAME;

		var title_text = transform.Find("Base/Title_Text");
		var sprite2 = title_text.GetComponent<UISprite>();
		sprite2.spriteName = TITLE_TEXT_NAME;

		headerPointTween = headerPointContainer.transform.Find("PointIcon").GetComponent<TweenScale>();
		headerPointLabel = headerPointContainer.transform.Find("PointLabel").GetComponent<CountUpLabel>();
		headerHeartTween = headerHeartContainer.transform.Find("HeartIcon").GetComponent<TweenScale>();
		headerHeartLabel = headerHeartContainer.transform.Find("HeartLabel").GetComponent<CountUpLabel>();
	}

	public void SetData(BeginnerLoginBonusDto dto)
	{
		// With no items, the popup closes without building anything.
		if(dto.BeginnerLoginBonusItemList == null || dto.BeginnerLoginBonusItemList.Count == 0)
		{
			base.gameObject.SetActive(false);
			CommonPopupManager.ClosePopup();
			return;
		}

		termLabel.text = string.Format("{0} ~ {1}", dto.Startdate, dto.EndDate);
		cellList = new List<BeginnerLoginBonusStampCell>();

		int cnt = 0;
		// cnt also counts null entries, so a null item takes a padding slot without creating a
		// cell.
		foreach(var item in dto.BeginnerLoginBonusItemList)
		{
			cnt++;
			if(item != null)
			{
				// BonusType is used as an index into cellBase and has to be within its range.
				var cellObj = NGUITools.AddChild(cellGrid.gameObject, cellBase[item.BonusType]);
				cellObj.SetActive(true);
				cellObj.name = "StampCell" + item.GetNumber;

				int loginCount = dto.GetLoginCount;

				// With a login count of 3, items 1 and 2 show stamped, item 3 is today's cell and
				// starts unstamped for the animation, and later items stay empty.
				bool stamped = loginCount > item.GetNumber;

				var cell = cellObj.GetComponent<BeginnerLoginBonusStampCell>();
				cell.Init(item, stamped);
				cellList.Add(cell);

				if(loginCount == item.GetNumber)
				{
					todayStampCell = cell;
					bool visible = item.AddHeart > 0 || item.AddPoint > 0;
					getPointHeartLabel.gameObject.SetActive(visible);
					getItemLabel.gameObject.SetActive(!visible);
					heartIcon.SetActive(item.AddHeart > 0);
					if(item.AddPoint > 0)
					{
						pointIcon.GetComponent<UISprite>().spriteName = POINT_ICON_NAME;
						pointIcon.SetActive(true);
					}

					// When both heart and point are positive, both gains are recorded, but the
					// label ends with the point text because it is written last.
					if(visible)
					{
						if(item.AddHeart > 0)
						{
							getHeart = item.AddHeart;
							getPointHeartLabel.text = string.Format("×{0}", getHeart);
						}

						if(item.AddPoint > 0)
						{
							getPoint = item.AddPoint;
							getPointHeartLabel.text = string.Format("{0}pt", getPoint);
						}
					}
					else
					{
						getItemLabel.text = item.AddItemCount > 0 ? 
							string.Format("{0}×{1}", item.Name, item.AddItemCount) : 
							item.Name;
					}

					getItemTexture.gameObject.AddComponent<LazyLoadTexture>().SetUrl(item.ImageFileName,(texture) => {
						getItemTexture.mainTexture = texture;
					});

					tableItemName.Reposition();

					if(item.StoryFlag == 1)
					{
					StartCoroutine(SetStoryGuide());
					}
				}
			}
		}

		// Pads up to nine cells; seven items add StampCell8 and StampCell9 with their contents
		// hidden. Nothing is added beyond nine.
		while(cnt < maxCellCnt)
		{
			cnt++;
			var cellObj = NGUITools.AddChild(cellGrid.gameObject, cellBase[0]);
				cellObj.SetActive(true);
				cellObj.name = "StampCell" + cnt;
				
			var cell = cellObj.GetComponent<BeginnerLoginBonusStampCell>();
			cell.InitOtherCell();
			cellList.Add(cell);
		}

		cellGrid.Reposition();

		StartCoroutine(GetItemProcess());
	}

	private IEnumerator GetItemProcess()
	{
		// Also checked after the wait and after the stamp animation: a skip stops the animation,
		// and the header still takes the gain.
		if(resultSkipped)
		{
			yield break;
		}

		if(todayStampCell != null)
		{
			yield return new WaitForSeconds(1.0f);
			if(resultSkipped)
			{
				SetHeader();
				yield break;
			}

			bool isStamped = false;
			
			todayStampCell.PlayStampAnimation(() => { isStamped = true; });

			// Resumes when the stamp animation reports its end or when a skip happens.
			yield return new WaitWhile(() => !isStamped && !resultSkipped);
			
			// A skip has already fired Result_End, so the reward reveal is not started.
			if(!resultSkipped)
			{
				PlayAnimationByIndex(AnimationIndex.GET_START);
			}

			SetHeader();
		}
	}

	public void OnCloseButton()
	{
		CommonPopupManager.ClosePopup();
	}

	/// <summary>
	/// todayStampCell has to be set, as ShowStampImmediate is called on it unchecked.
	/// </summary>
	public void OnTapResultSkip()
	{
		resultSkipped = true;
		PlayAnimationByIndex(AnimationIndex.GET_END);
		todayStampCell.ShowStampImmediate();
	}

	private IEnumerator SetStoryGuide()
	{
		yield return new WaitForSeconds(2.5f);

		var storyGuide = getItemContainer.transform.Find("StoryGuide").gameObject;
		storyGuide.SetActive(true);

		storyGuide.transform.Find("Label").GetComponent<UILabel>().text = Message.LoginBonusStoryGuide;
	}

	private void PlayAnimationByIndex(AnimationIndex animIndex)
	{
		switch(animIndex)
		{
			case AnimationIndex.GET_START:
				thisAnimator.SetTrigger("Get_Start");
				break;
			case AnimationIndex.GET_END:
				thisAnimator.SetTrigger("Result_End");
				break;
		}
	}

	public void SetHeader()
	{
		// Both labels start from the current totals, free plus charged, without animation.
		headerPointLabel.SetParam(UserDao.FreePoint + UserDao.ChargePoint, false);
		headerHeartLabel.SetParam(UserDao.FreeHeart + UserDao.ChargeHeart, false);

		StartCoroutine(AddHeaderItem(true));
	}

	private IEnumerator AddHeaderItem(bool immediate)
	{
		// After 0.75 s, each non-zero gain is added to its label and its icon tweens. For example,
		// points of 100 free plus 50 charged with a gain of 10 go from 150 to 160, and freePoint
		// grows by 10.
		yield return new WaitForSeconds(0.75f);

		if(getPoint != 0)
		{
			headerPointContainer.SetActive(true);
			headerPointLabel.AddParam(getPoint, immediate);
			headerPointTween.enabled = true;
			headerPointTween.PlayForward();
		}

		if(getHeart != 0)
		{
			headerHeartContainer.SetActive(true);
			headerHeartLabel.AddParam(getHeart, immediate);
			headerHeartTween.enabled = true;
			headerHeartTween.PlayForward();
		}

		UserDao.freePoint += getPoint;
		UserDao.freeHeart += getHeart;
	}
}
