// Stands in for NGUI's UIScrollBar: a progress bar whose thumb covers barSize of the track.
using UnityEngine;

public class UIScrollBar : UIProgressBar
{
    float mSize = 1f;

    public float barSize
    {
        get { return mSize; }
        set { mSize = Mathf.Clamp01(value); }
    }
}
