/*
 * Shows a login-bonus stamp card and plays its reward animation. SetData builds one stamp cell per
 * bonus day, fills the reward view and header counters, and triggers the Appear animation. The
 * Animator then moves through Result_Start and Result_End. Along the way the private Anim_ methods
 * stamp today's cell, count up the header totals and show the result effect; they are not called
 * within this class, and Unity animation events can reach such methods by name. The tap handlers
 * jump ahead, and the resultSkipped flag keeps the timed and event-driven steps from replaying
 * what a skip already applied.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoginBonusPopup : MonoBehaviour
{
	/// <summary>
	/// Each value maps to one Animator trigger name in PlayAnimationByIndex.
	/// </summary>
	private enum AnimationIndex
	{
		APPEAR = 0,
		RESULT_START,
		RESULT_END,
		SKIP_RESULT
	}

	[SerializeField]
	[Header("Stamp View")]
	private UIGrid cellGrid;

	[SerializeField]
	private GameObject cellBase;

	[SerializeField]
	[Header("Get Item View")]
	private GameObject getPointContainer;

	[SerializeField]
	private UILabel getPointLabel;

	[SerializeField]
	private GameObject getHeartContainer;

	[SerializeField]
	private UILabel getHeartLabel;

	[SerializeField]
	[Header("Header")]
	private GameObject headerPointContainer;

	[SerializeField]
	private TweenScale headerPointTween;

	[SerializeField]
	private CountUpLabel headerPointLabel;

	[SerializeField]
	private GameObject headerHeartContainer;

	[SerializeField]
	private TweenScale headerHeartTween;

	[SerializeField]
	private CountUpLabel headerHeartLabel;

	[SerializeField]
	[Header("Others")]
	private GameObject[] lotObjectList;

	[SerializeField]
	private GameObject[] lotEffectList;

	[SerializeField]
	private GameObject[] resultEffectList;

	[SerializeField]
	private UIButton closeButton;

	[SerializeField]
	private Animator thisAnimator;

	private List<LoginBonusStampCell> cellList;

	/// <summary>
	/// The cell whose day equals the current login count; it stays null when no day matches, and it
	/// receives the stamp animation or the immediate stamp.
	/// </summary>
	private LoginBonusStampCell todayStampCell;

	/// <summary>
	/// Set only by OnTapResultSkip and never cleared; WaitAndPlayResultEnd, Anim_SetStamp and
	/// Anim_AddHeaderPoint check it.
	/// </summary>
	private bool resultSkipped;

	private LoginBonusDto dto;

	private List<string> animationNameList;

	public void SetData(LoginBonusDto dto, int prevPoint, int prevHeart)
	{
		this.dto = dto;
		// Without login info the popup closes before any cell or label is built.
		if (dto.GetLoginBonusInfo == null)
		{
			CommonPopupManager.ClosePopup();
			return;
		}
		cellList = new List<LoginBonusStampCell>();
		if (dto.LoginBonusList != null && dto.LoginBonusList.Count > 0)
		{
			foreach (KeyValuePair<int, LoginBonusTypeDto> loginBonusList in dto.LoginBonusList)
			{
				// Days keyed 0 or below, or with no type data, get no cell.
				if (loginBonusList.Key > 0 && loginBonusList.Value != null)
				{
					GameObject gameObject = NGUITools.AddChild(cellGrid.gameObject, cellBase);
					gameObject.SetActive(true);
					gameObject.name = "StampCell" + loginBonusList.Key;
					int getLoginCount = dto.GetLoginBonusInfo.GetLoginCount;
					// Only days before the current count are pre-stamped. For a count of 3, days 1
					// and 2 show stamps, day 3 stays blank for the stamp animation, and day 4
					// onward stay empty.
					bool stamped = getLoginCount > loginBonusList.Key;
					LoginBonusStampCell component = gameObject.GetComponent<LoginBonusStampCell>();
					component.Init(loginBonusList.Value.BonusType, loginBonusList.Key, stamped);
					cellList.Add(component);
					if (getLoginCount == loginBonusList.Key)
					{
						todayStampCell = component;
					}
				}
			}
		}
		cellGrid.Reposition();
		// Points take priority: when both points and hearts are granted, only the point reward is
		// shown here.
		if (dto.GetLoginBonusInfo.AddPoint > 0)
		{
			getPointContainer.SetActive(true);
			getHeartContainer.SetActive(false);
			getPointLabel.text = dto.GetLoginBonusInfo.AddPoint.ToString();
		}
		else if (dto.GetLoginBonusInfo.AddHeart > 0)
		{
			getPointContainer.SetActive(false);
			getHeartContainer.SetActive(true);
			getHeartLabel.text = string.Format("×{0}", dto.GetLoginBonusInfo.AddHeart);
		}
		else
		{
			getPointContainer.SetActive(false);
			getHeartContainer.SetActive(false);
		}
		// Header counters start at the pre-bonus values; AddHeaderPoint adds the gain later.
		headerPointLabel.SetParam(prevPoint);
		headerHeartLabel.SetParam(prevHeart);
		// When either the reward or the roulette function is off, the reward button is made
		// invisible and untappable; if the child path is not found, this step is passed over.
		if (!MasterDao.FunctionDao.isEnableReward() || !MasterDao.FunctionDao.isEnableRewardRoulette())
		{
			Transform transform = base.transform.Find("Result/RewardButton");
			if (transform != null)
			{
				transform.GetComponent<UISprite>().alpha = 0f;
				transform.GetComponent<BoxCollider>().enabled = false;
			}
		}
		// Only the entry whose index equals BonusType is active; a type outside the array leaves
		// every entry hidden.
		for (int i = 0; i < lotObjectList.Length; i++)
		{
			lotObjectList[i].SetActive(i == dto.GetLoginBonusInfo.BonusType);
		}
		for (int j = 0; j < lotEffectList.Length; j++)
		{
			lotEffectList[j].SetActive(j == dto.GetLoginBonusInfo.BonusType);
		}
		PlayAnimationByIndex(AnimationIndex.APPEAR);
	}

	public void OnCloseButton()
	{
		CommonPopupManager.ClosePopup();
	}

	public void OnTapAppearSkip()
	{
		PlayAnimationByIndex(AnimationIndex.RESULT_START);
	}

	/// <summary>
	/// Applies every result step at once: header totals without tweens, today's stamp without
	/// animation, and the result effect for DisplayType.
	/// </summary>
	public void OnTapResultSkip()
	{
		resultSkipped = true;
		PlayAnimationByIndex(AnimationIndex.SKIP_RESULT);
		AddHeaderPoint(true);
		todayStampCell.ShowStampImmediate();
		for (int i = 0; i < resultEffectList.Length; i++)
		{
			resultEffectList[i].SetActive(i == dto.GetLoginBonusInfo.DisplayType);
		}
		GameObject[] array = resultEffectList;
		// Each active effect has all its animation states moved to the length of its default clip,
		// so it shows the clip's last frame.
		foreach (GameObject gameObject in array)
		{
			if (gameObject.activeSelf)
			{
				Animation component = gameObject.GetComponent<Animation>();
				if (component != null && component.clip != null)
				{
					foreach (AnimationState item in component)
					{
						item.time = component.clip.length;
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds the day's gain to the header counters. A zero amount is passed over, and any other
	/// value, negative included, is added. The scale tweens run only on the animated path.
	/// </summary>
	private void AddHeaderPoint(bool immediate)
	{
		if (dto.GetLoginBonusInfo.AddPoint != 0)
		{
			headerPointLabel.AddParam(dto.GetLoginBonusInfo.AddPoint, immediate);
			if (!immediate)
			{
				headerPointTween.enabled = true;
				headerPointTween.PlayForward();
			}
		}
		if (dto.GetLoginBonusInfo.AddHeart != 0)
		{
			headerHeartLabel.AddParam(dto.GetLoginBonusInfo.AddHeart, immediate);
			if (!immediate)
			{
				headerHeartTween.enabled = true;
				headerHeartTween.PlayForward();
			}
		}
	}

	/// <summary>
	/// Opens the roulette popup; the callback given to ShowPopup also closes this popup through
	/// OnCloseButton.
	/// </summary>
	public void OnRewardButton()
	{
		CommonPopupManager.ShowPopup(Resources.Load<GameObject>("Prefabs/Popup/RoulettePopup"), delegate
		{
			OnCloseButton();
		}).GetComponent<RoulettePopup>().SetRoulettePopup();
	}

	private void Anim_CompleteAppaer()
	{
		PlayAnimationByIndex(AnimationIndex.RESULT_START);
	}

	/// <summary>
	/// Shows the result effect at index DisplayType and only the header counters that will change,
	/// then starts the timed wait for Result_End.
	/// </summary>
	private void Anim_CompleteResultStart()
	{
		for (int i = 0; i < resultEffectList.Length; i++)
		{
			resultEffectList[i].SetActive(i == dto.GetLoginBonusInfo.DisplayType);
		}
		headerPointContainer.SetActive(dto.GetLoginBonusInfo.AddPoint != 0);
		headerHeartContainer.SetActive(dto.GetLoginBonusInfo.AddHeart != 0);
		StartCoroutine(WaitAndPlayResultEnd());
	}

	private IEnumerator WaitAndPlayResultEnd()
	{
		if (!resultSkipped)
		{
			// DisplayType 3 holds the result for 2 seconds; every other type holds it for 0.75
			// seconds.
			if (dto.GetLoginBonusInfo.DisplayType == 3)
			{
				yield return new WaitForSeconds(2f);
			}
			else
			{
				yield return new WaitForSeconds(0.75f);
			}
			// Checked again because the skip tap can arrive during the wait.
			if (!resultSkipped)
			{
				PlayAnimationByIndex(AnimationIndex.RESULT_END);
			}
		}
	}

	private void Anim_SetStamp()
	{
		// Today's stamp animates only on the unskipped path and only when a cell matched the login
		// count.
		if (!resultSkipped && todayStampCell != null)
		{
			todayStampCell.PlayStampAnimation();
		}
	}

	private void Anim_AddHeaderPoint()
	{
		if (!resultSkipped)
		{
			AddHeaderPoint(false);
		}
	}

	private void PlayAnimationByIndex(AnimationIndex animIndex)
	{
		switch (animIndex)
		{
		case AnimationIndex.APPEAR:
			thisAnimator.SetTrigger("Appear");
			break;
		case AnimationIndex.RESULT_START:
			thisAnimator.SetTrigger("Result_Start");
			break;
		case AnimationIndex.RESULT_END:
			thisAnimator.SetTrigger("Result_End");
			break;
		case AnimationIndex.SKIP_RESULT:
			thisAnimator.SetTrigger("Result_Skip");
			break;
		}
	}
}
