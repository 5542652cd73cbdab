// Stands in for NGUI's UIProgressBar: a value from 0 to 1 with its onChange list and its two widgets.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();

    UIWidget mForeground;
    UIWidget mBackground;
    float mValue;

    // The bar's own widgets; the scene has them, so they are made on first use.
    public UIWidget foregroundWidget
    {
        get
        {
            if (mForeground == null)
            {
                mForeground = NGUITools.AddWidget(gameObject, "Foreground");
            }
            return mForeground;
        }
        set { mForeground = value; }
    }

    public UIWidget backgroundWidget
    {
        get
        {
            if (mBackground == null)
            {
                mBackground = NGUITools.AddWidget(gameObject, "Background");
            }
            return mBackground;
        }
        set { mBackground = value; }
    }

    public float value
    {
        get { return mValue; }
        set { Set(value, true); }
    }

    public void Set(float val, bool notify)
    {
        val = Mathf.Clamp01(val);
        if (mValue == val)
        {
            return;
        }
        mValue = val;
        if (notify)
        {
            EventDelegate.Execute(onChange);
        }
    }
}
