using System.Collections;
using UnityEngine;

/// <summary>
/// Shows a number on the UILabel beside it and counts it up to a new value.
/// </summary>
public class CountUpLabel : MonoBehaviour
{
    /// <summary>
    /// Seconds a count-up takes.
    /// </summary>
    private const float COUNT_UP_TIME = 0.5f;

    /// <summary>
    /// Looked up when used: a value may be set while the object is still switched off and not yet awake.
    /// </summary>
    private UILabel label => GetComponent<UILabel>();

    /// <summary>
    /// The value the label shows once counting ends.
    /// </summary>
    private int param;

    /// <summary>
    /// The value on the label now.
    /// </summary>
    private int displayParam;

    private Coroutine countUp;

    /// <summary>
    /// 値をセット
    /// </summary>
    /// <param name="value">表示する値</param>
    /// <param name="immediate">true: すぐ表示 / false: 今の表示からカウントアップ</param>
    public void SetParam(int value, bool immediate = true)
    {
        param = value;
        if (countUp != null)
        {
            StopCoroutine(countUp);
            countUp = null;
        }
        if (immediate)
        {
            displayParam = param;
            label.text = displayParam.ToString();
        }
        else
        {
            countUp = StartCoroutine(CountUp());
        }
    }

    /// <summary>
    /// 値を加算
    /// </summary>
    /// <param name="value">加算する値</param>
    /// <param name="immediate">true: すぐ表示 / false: カウントアップ</param>
    public void AddParam(int value, bool immediate)
    {
        SetParam(param + value, immediate);
    }

    private IEnumerator CountUp()
    {
        int from = displayParam;
        float time = 0f;
        while (time < COUNT_UP_TIME)
        {
            time += Time.deltaTime;
            displayParam = from + (int)((param - from) * Mathf.Min(time / COUNT_UP_TIME, 1f));
            label.text = displayParam.ToString();
            yield return null;
        }
        displayParam = param;
        label.text = displayParam.ToString();
        countUp = null;
    }
}
