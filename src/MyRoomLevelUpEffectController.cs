using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The level-up effect of My Room: shows the effect object for a moment, then reports the end.
/// </summary>
public class MyRoomLevelUpEffectController : MonoBehaviour
{
    /// <summary>
    /// 演出時間（秒）
    /// </summary>
    private const float EFFECT_TIME = 1.5f;

    /// <summary>
    /// レベルアップ演出再生
    /// </summary>
    /// <param name="callback">演出終了時</param>
    public void PlayLevelUpEffect(Action callback)
    {
        gameObject.SetActive(true);
        StartCoroutine(PlayEffect(callback));
    }

    private IEnumerator PlayEffect(Action callback)
    {
        yield return new WaitForSeconds(EFFECT_TIME);
        gameObject.SetActive(false);
        callback();
    }
}
