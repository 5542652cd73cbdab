using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The "meet him" effect of the daily free story: shows the character's picture, name and story
/// name, fades them in, and then calls OnFinishAnimation.
/// </summary>
public class MeetHimEffectController : MonoBehaviour
{
    /// <summary>
    /// 演出時間（秒）
    /// </summary>
    private const float EFFECT_TIME = 2.0f;

    [SerializeField]
    private UITexture charaTexture;

    [SerializeField]
    private UILabel nameLabel;

    [SerializeField]
    private UILabel storyLabel;

    /// <summary>
    /// 演出終了時コールバック
    /// </summary>
    public Action OnFinishAnimation;

    /// <summary>
    /// キャラ情報をセットして演出開始
    /// </summary>
    /// <param name="texture">キャラ画像</param>
    /// <param name="nameText">キャラ名</param>
    /// <param name="storyText">作品名</param>
    public void SetData(Texture2D texture, string nameText, string storyText)
    {
        charaTexture.mainTexture = texture;
        nameLabel.text = nameText;
        storyLabel.text = storyText;
        gameObject.SetActive(true);
        StartCoroutine(PlayEffect());
    }

    private IEnumerator PlayEffect()
    {
        TweenAlpha tween = GetComponent<TweenAlpha>();
        tween.from = 0f;
        tween.to = 1f;
        tween.duration = EFFECT_TIME / 2;
        tween.ResetToBeginning();
        tween.PlayForward();
        yield return new WaitForSeconds(EFFECT_TIME);
        // The caller sets OnFinishAnimation right after SetData, before this point is reached.
        if (OnFinishAnimation != null)
        {
            OnFinishAnimation();
        }
    }
}
