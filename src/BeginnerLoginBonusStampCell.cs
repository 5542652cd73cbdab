/*
 * Shows one stamp-sheet cell: a real day with its item, icon, day label, stamp and story mark, or
 * a blank filler. PlayStampAnimation keeps a callback that Anim_End runs when the animation ends.
 */
using UnityEngine;
using System;

public class BeginnerLoginBonusStampCell : MonoBehaviour
{
	[SerializeField]
	private UILabel dayLabel;
	[SerializeField]
	private UILabel itemLabel;
	[SerializeField]
	private UITexture itemIcon;
	[SerializeField]
	private UISprite stampSprite;
	[SerializeField]
	private Animation thisAnimation;
	[SerializeField]
	private UISprite storyLabel;
	[SerializeField]
	private UISprite bgImage;

	private Action onAnimationEnd;

	public void Init(BeginnerLoginBonusItemDto dto, bool stamped)
	{
		if(!string.IsNullOrEmpty(dto.ImageFileName))
		{
			itemIcon.gameObject.AddComponent<LazyLoadTexture>().SetUrl(dto.ImageFileName, (texture) => {
				itemIcon.mainTexture = texture;
			});
		}

		dayLabel.text = string.Format(Message.LoginBonusDayLabel, dto.GetNumber);
		// The count is always shown, even when it is zero.
		itemLabel.text = string.Format("{0} ×{1}", dto.Name, dto.AddItemCount);

		stampSprite.gameObject.SetActive(stamped);

		if(dto.StoryFlag == 1)
		{
			storyLabel.gameObject.SetActive(true);
		}
	}

	public void InitOtherCell()
	{
		// Hides every direct child; only the background is then shown again, for filler cells.
		foreach(Transform child in transform)
		{
			child.gameObject.SetActive(false);
		}

		bgImage.gameObject.SetActive(true);
	}

	public void PlayStampAnimation(Action onAnimationEnd = null)
	{
		// Replaces any callback kept from an earlier play.
		this.onAnimationEnd = onAnimationEnd;
		thisAnimation.Play();
	}

	public void ShowStampImmediate()
	{
		stampSprite.gameObject.SetActive(true);
	}

	private void Anim_End()
	{
		if(onAnimationEnd != null)
		{
			onAnimationEnd();
		}
	}
}
