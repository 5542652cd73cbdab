/*
 * Sets the beginner title sprite on wake, fires the start trigger on request, and passes Anim_End
 * on to onAnimationEnd when a handler is set.
 */
using System;
using UnityEngine;

public class BeginnerLoginBonusEffectPopup : MonoBehaviour
{
	[SerializeField]
	private Animator animator;

	public Action onAnimationEnd { private get; set; }

	private const string TITLE_TEXT_NAME = "text_beginner";

	private void Awake()
	{
		var txt_beginner_login_bonus = transform.Find("AnimRoot/Title_Text");
		var sprite = txt_beginner_login_bonus.GetComponent<UISprite>();
		sprite.spriteName = TITLE_TEXT_NAME;
	}

	public void PlayEffect()
	{
		animator.SetTrigger("StartTrigger");
	}
	
	private void Anim_End()
	{
		if(onAnimationEnd != null)
		{
			onAnimationEnd();
		}
	}
}
