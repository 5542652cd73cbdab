// Stands in for NGUI's TweenColor: tweens the colour of the widget on its object (or below it).
using UnityEngine;

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    UIWidget mWidget;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        if (mWidget == null)
        {
            mWidget = gameObject.GetComponentInChildren(typeof(UIWidget)) as UIWidget;
        }
        if (mWidget != null)
        {
            mWidget.color = Color.Lerp(from, to, factor);
        }
    }
}
