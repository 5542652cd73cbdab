// Stands in for NGUI's UIPanel: alpha, depth and the clipping region of the widgets under it.
using UnityEngine;

public class UIPanel : UIRect
{
    float mAlpha = 1f;
    int mDepth;
    UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    Vector2 mClipOffset = Vector2.zero;
    Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public UIDrawCall.Clipping clipping
    {
        get { return mClipping; }
        set { mClipping = value; }
    }

    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set { mClipOffset = value; }
    }

    // Centre x, y and size z (width), w (height) of the clipped area.
    public Vector4 baseClipRegion
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }

    public Vector4 clipRange
    {
        get { return baseClipRegion; }
        set { baseClipRegion = value; }
    }

    public float width
    {
        get { return mClipRange.z; }
    }


    // x, y is the lower left corner of the rectangle.
    public void SetRect(float x, float y, float width, float height)
    {
        mClipRange = new Vector4(x + width * 0.5f, y + height * 0.5f, width, height);
    }
}
