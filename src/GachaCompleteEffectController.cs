using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The complete-illustration effect of the gacha prize list: tints the illustration gray or in
/// full colour and plays the completion effect.
/// </summary>
public class GachaCompleteEffectController : MonoBehaviour
{
    /// <summary>
    /// 演出時間（秒）
    /// </summary>
    private const float EFFECT_TIME = 2.0f;

    [SerializeField]
    private UITexture illust;

    /// <summary>
    /// コンプ演出再生
    /// </summary>
    /// <param name="callback">演出終了時</param>
    public void PlayCompleteAnimation(Action callback)
    {
        StartCoroutine(PlayEffect(callback));
    }

    private IEnumerator PlayEffect(Action callback)
    {
        // The gray picture fades to full colour over the effect.
        TweenColor tween = illust.GetComponent<TweenColor>();
        tween.from = Color.gray;
        tween.to = Color.white;
        tween.duration = EFFECT_TIME;
        tween.ResetToBeginning();
        tween.PlayForward();
        yield return new WaitForSeconds(EFFECT_TIME);
        callback();
    }

    /// <summary>
    /// コンプ絵をカラー表示
    /// </summary>
    public void SetIllustColorFull()
    {
        illust.color = Color.white;
    }

    /// <summary>
    /// コンプ絵をグレー表示
    /// </summary>
    public void SetIllustColorGray()
    {
        illust.color = Color.gray;
    }
}
