using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The heart effect shown when the My Room character is tapped: a short fade of the hearts, then
/// the callback.
/// </summary>
public class MyRoomHeartGetEffectController : MonoBehaviour
{
    /// <summary>
    /// 演出時間（秒）
    /// </summary>
    private const float EFFECT_TIME = 1.0f;

    /// <summary>
    /// ハート獲得演出再生
    /// </summary>
    /// <param name="callback">演出終了時</param>
    public void PlayHeartGetEffect(Action callback)
    {
        gameObject.SetActive(true);
        StartCoroutine(PlayEffect(callback));
    }

    private IEnumerator PlayEffect(Action callback)
    {
        TweenAlpha tween = GetComponent<TweenAlpha>();
        tween.from = 1f;
        tween.to = 0f;
        tween.duration = EFFECT_TIME;
        tween.ResetToBeginning();
        tween.PlayForward();
        yield return new WaitForSeconds(EFFECT_TIME);
        gameObject.SetActive(false);
        callback();
    }
}
