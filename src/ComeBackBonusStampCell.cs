/*
 * Shows one day's stamp cell. Init fills the day, count and icon, and sets whether the stamp is
 * already shown. PlayStampAnimation stores a callback and plays the animation, and Anim_End runs
 * that callback.
 */
using System;
using UnityEngine;

public class ComeBackBonusStampCell : MonoBehaviour
{
  [SerializeField] private UILabel dayLabel; // 何日目ラベル
  [SerializeField] private UILabel countLabel; // ×アイテムの数計
  [SerializeField] private UITexture itemIcon; // アイテム画像
  [SerializeField] private UISprite stampSprite; // アイテム上に重なるスタンプ
  [SerializeField] private Animation thisAnimation; // スタンプの演出
  [SerializeField] private UISprite storyLabel; // ストーリー読みテキスト

  private Action onAnimationEnd;

  /** 初期化 */
  public void Init(ComeBackBonusItemDto dto, bool stamped)
  {
    // An empty image name skips loading and leaves the icon as it is.
    if (!String.IsNullOrEmpty(dto.ImageFileName))
    {
      itemIcon.gameObject.AddComponent<LazyLoadTexture>().SetUrl(dto.ImageFileName, (texture) => { itemIcon.mainTexture = texture; });
    }
    dayLabel.text = String.Format(Message.LoginBonusDayLabel, dto.GetNumber);
    countLabel.text = String.Format("×{0}", dto.AddItemCount);
    stampSprite.gameObject.SetActive(stamped);

    // 特殊報酬はテキストにストーリー読み表示
    if (dto.StoryFlag == 1)
    {
      storyLabel.gameObject.SetActive(true);
    }
  }

  /** スタンプ演出開始 */
  public void PlayStampAnimation(Action onAnimationEnd = null)
  {
    // Replaces any earlier callback, and a null callback means nothing runs at the end.
    this.onAnimationEnd = onAnimationEnd;
    thisAnimation.Play();
  }

  /** アニメーション途中で演出をとばして表示 */
  public void ShowStampImmediate()
  {
    // Shows the final stamp without waiting for the animation.
    stampSprite.gameObject.SetActive(true);
  }

  /** 再生が終わったら呼ばれる */
  private void Anim_End()
  {
    if (onAnimationEnd != null)
      onAnimationEnd();
  }
}
