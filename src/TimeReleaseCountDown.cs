using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Rewrites a label once a second with a format whose time argument ("hh:mm:ss") counts down to
/// zero.
/// </summary>
public class TimeReleaseCountDown : MonoBehaviour
{
    private Coroutine countDown;

    /// <summary>
    /// カウントダウン開始
    /// </summary>
    /// <param name="label">書き換えるラベル</param>
    /// <param name="format">表示フォーマット</param>
    /// <param name="args">フォーマット引数</param>
    /// <param name="timeIndex">残り時間（hh:mm:ss）が入っている引数の位置</param>
    public void StartCountDown(UILabel label, string format, string[] args, int timeIndex)
    {
        Reset();
        countDown = StartCoroutine(CountDown(label, format, args, timeIndex));
    }

    /// <summary>
    /// 動いているカウントダウンを止める
    /// </summary>
    public void Reset()
    {
        if (countDown != null)
        {
            StopCoroutine(countDown);
            countDown = null;
        }
    }

    private IEnumerator CountDown(UILabel label, string format, string[] args, int timeIndex)
    {
        // Hours may pass 24, so the parts are read one by one rather than as a TimeSpan.
        string[] parts = args[timeIndex].Split(':');
        int seconds = int.Parse(parts[0]) * 3600 + int.Parse(parts[1]) * 60 + int.Parse(parts[2]);
        string[] values = (string[])args.Clone();
        while (seconds > 0)
        {
            yield return new WaitForSeconds(1f);
            seconds--;
            values[timeIndex] = string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
            label.text = string.Format(format, values);
        }
        countDown = null;
    }
}
