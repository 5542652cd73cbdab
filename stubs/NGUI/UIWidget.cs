// Stands in for NGUI's UIWidget: a rectangle with colour, alpha, depth, size and pivot.
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight
    }

    public delegate void OnDimensionsChanged();

    public OnDimensionsChanged onChange;

    Color mColor = Color.white;
    Pivot mPivot = Pivot.Center;
    int mWidth = 100;
    int mHeight = 100;
    int mDepth;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public Pivot pivot
    {
        get { return mPivot; }
        // NGUI moves the widget when its pivot changes so the rectangle stays in place; this stub
        // only stores the pivot.
        set { mPivot = value; }
    }

    public int width
    {
        get { return mWidth; }
        // NGUI keeps the width at least minWidth (2 by default); this stub takes any value, zero
        // or negative included.
        set { SetSize(value, mHeight); }
    }

    public int height
    {
        get { return mHeight; }
        set { SetSize(mWidth, value); }
    }

    public Vector2 localSize
    {
        get { return new Vector2(mWidth, mHeight); }
    }

    // Left, bottom, right and top edges around the widget's own position, by its pivot.
    public Vector4 drawingDimensions
    {
        get
        {
            float px = mPivot == Pivot.TopLeft || mPivot == Pivot.Left || mPivot == Pivot.BottomLeft ? 0f
                : mPivot == Pivot.TopRight || mPivot == Pivot.Right || mPivot == Pivot.BottomRight ? 1f : 0.5f;
            float py = mPivot == Pivot.BottomLeft || mPivot == Pivot.Bottom || mPivot == Pivot.BottomRight ? 0f
                : mPivot == Pivot.TopLeft || mPivot == Pivot.Top || mPivot == Pivot.TopRight ? 1f : 0.5f;
            float left = -px * mWidth;
            float bottom = -py * mHeight;
            return new Vector4(left, bottom, left + mWidth, bottom + mHeight);
        }
    }

    void SetSize(int w, int h)
    {
        if (w == mWidth && h == mHeight)
        {
            return;
        }
        mWidth = w;
        mHeight = h;
        if (onChange != null)
        {
            onChange();
        }
    }

    public void SetRect(float x, float y, float width, float height)
    {
        transform.localPosition = new Vector3(x, y, transform.localPosition.z);
        SetSize(Mathf.RoundToInt(width), Mathf.RoundToInt(height));
    }

    // Anchors all four sides to the target, as NGUI does, with no offsets.
    public void SetAnchor(GameObject go)
    {
        SetAnchor(go == null ? null : go.transform);
    }

    public void SetAnchor(Transform t)
    {
        leftAnchor.target = t;
        rightAnchor.target = t;
        topAnchor.target = t;
        bottomAnchor.target = t;
        leftAnchor.relative = 0f;
        rightAnchor.relative = 1f;
        bottomAnchor.relative = 0f;
        topAnchor.relative = 1f;
    }

    // No colliders take part in taps here, so there is nothing to resize.
    public void ResizeCollider()
    {
    }
}
