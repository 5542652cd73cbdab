/*
 * Plays a comeback animation through the Animator's StartTrigger, and Anim_End calls the callback
 * a caller assigned to onAnimationEnd.
 */
using System;
using UnityEngine;

public class ComeBackEffectPopup : MonoBehaviour
{
  [SerializeField]
  private Animator animator;

  private const string TITLE_TEXT_NAME = "text_comeback"; // タイトル文字のスプライト名

  private void Awake()
  {
    // タイトル画像
    transform.Find("AnimRoot/Title_Text").GetComponent<UISprite>().spriteName = TITLE_TEXT_NAME;
  }

  /** アニメーション終了時のコールバック登録 */
  public Action onAnimationEnd
  {
    // Callers can only assign the callback, and only Anim_End reads it.
    private get;
    set;
  }

  /** エフェクト再生 */
  public void PlayEffect()
  {
    animator.SetTrigger("StartTrigger");
  }

  /** アニメーション終了時に呼ばれる */
  private void Anim_End()
  {
    if (onAnimationEnd != null)
      onAnimationEnd();
  }
}
