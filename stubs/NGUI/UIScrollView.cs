// Stands in for NGUI's UIScrollView: the scrolled panel's position, its drag settings and notifications.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public enum DragEffect
    {
        None,
        MomentumAndSpring
    }

    public delegate void OnDragNotification();

    public DragEffect dragEffect = DragEffect.MomentumAndSpring;

    public OnDragNotification onDragStarted;
    public OnDragNotification onDragFinished;
    public OnDragNotification onStoppedMoving;

    // The bar that shows where the view is (a scene sets it, as NGUI's serialized field).
    public UIProgressBar verticalScrollBar;

    bool mPressed;
    bool mDragStarted;

    // Back to the start: the panel moves by its clip offset, which becomes zero.
    public void ResetPosition()
    {
        DisableSpring();
        UIPanel panel;
        if (TryGetComponent(out panel))
        {
            Vector2 offset = panel.clipOffset;
            NGUITools.MovePanel(transform, transform.localPosition + new Vector3(offset.x, offset.y, 0f));
        }
        if (verticalScrollBar != null)
        {
            verticalScrollBar.value = 0f;
        }
    }

    // Back to the start, then up until the lowest widget under the panel meets the bottom of the clipped area.
    public void ResetPositionToBottom()
    {
        ResetPosition();
        UIPanel panel;
        if (!TryGetComponent(out panel))
        {
            return;
        }
        Transform t = transform;
        bool any = false;
        float lowest = 0f;
        foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
        {
            if (w.gameObject == gameObject)
            {
                continue;
            }
            float y = t.InverseTransformPoint(w.transform.position).y + w.drawingDimensions.y;
            if (!any || y < lowest)
            {
                lowest = y;
                any = true;
            }
        }
        Vector4 region = panel.baseClipRegion;
        float bottom = region.y - region.w * 0.5f + panel.clipOffset.y;
        if (any && lowest < bottom)
        {
            NGUITools.MovePanel(t, t.localPosition + new Vector3(0f, bottom - lowest, 0f));
        }
        if (verticalScrollBar != null)
        {
            verticalScrollBar.value = 1f;
        }
    }

    public void DisableSpring()
    {
        SpringPanel spring;
        if (TryGetComponent(out spring))
        {
            spring.enabled = false;
        }
    }

    // A touch goes down on the view (true) or is lifted (false). As NGUI does, a lifted drag springs the
    // content back within the view (MomentumAndSpring), then tells onDragFinished and onStoppedMoving.
    public void Press(bool pressed)
    {
        if (mPressed == pressed || (pressed && (!enabled || !gameObject.activeInHierarchy)))
        {
            return;
        }
        mPressed = pressed;
        if (pressed)
        {
            mDragStarted = false;
            DisableSpring();
            UpdateScrollbars();
            return;
        }
        if (!mDragStarted)
        {
            return;
        }
        RestrictWithinBounds(dragEffect != DragEffect.MomentumAndSpring);
        if (onDragFinished != null)
        {
            onDragFinished();
        }
        if (onStoppedMoving != null)
        {
            onStoppedMoving();
        }
    }

    // The pressed touch moves by DELTA (NGUI reads it from the touch): the content follows it; without the
    // spring it cannot be dragged past its ends.
    public void Drag(Vector2 delta)
    {
        if (!enabled || !mPressed)
        {
            return;
        }
        if (!mDragStarted)
        {
            mDragStarted = true;
            if (onDragStarted != null)
            {
                onDragStarted();
            }
        }
        MoveRelative(new Vector3(delta.x, delta.y, 0f));
        if (dragEffect != DragEffect.MomentumAndSpring)
        {
            RestrictWithinBounds(true);
        }
    }

    public void MoveRelative(Vector3 relative)
    {
        NGUITools.MovePanel(transform, transform.localPosition + relative);
        UpdateScrollbars();
    }

    // Moves the content back so that the view lies within it (or it within the view), as NGUI's constrain does.
    public bool RestrictWithinBounds(bool instant)
    {
        Vector4 b;
        if (!ContentBounds(out b))
        {
            return false;
        }
        // NGUI's scroll view requires its panel.
        UIPanel panel = GetComponent<UIPanel>();
        Vector4 view = View(panel);
        Vector2 offset = new Vector2(Constrain(b.x, b.z, view.x - view.z * 0.5f, view.x + view.z * 0.5f),
            Constrain(b.y, b.w, view.y - view.w * 0.5f, view.y + view.w * 0.5f));
        if (offset.x * offset.x + offset.y * offset.y <= 0.1f)
        {
            return false;
        }
        if (!instant && dragEffect == DragEffect.MomentumAndSpring)
        {
            Vector3 pos = transform.localPosition + new Vector3(offset.x, offset.y, 0f);
            SpringPanel.Begin(gameObject, new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), pos.z), 8f);
            UpdateScrollbars();
        }
        else
        {
            MoveRelative(new Vector3(offset.x, offset.y, 0f));
        }
        return true;
    }

    static float Constrain(float min, float max, float areaMin, float areaMax)
    {
        float diff = (max - min) - (areaMax - areaMin);
        if (diff > 0f)
        {
            areaMin -= diff;
            areaMax += diff;
        }
        float offset = 0f;
        if (min < areaMin)
        {
            offset += areaMin - min;
        }
        if (max > areaMax)
        {
            offset -= max - areaMax;
        }
        return offset;
    }

    // The bar's value and size from where the view is over the content (NGUI's sums; vertical, top is 0).
    public void UpdateScrollbars()
    {
        Vector4 b;
        UIScrollBar bar = verticalScrollBar as UIScrollBar;
        if (verticalScrollBar == null || !ContentBounds(out b) || b.w - b.y <= 0f)
        {
            return;
        }
        UIPanel panel = GetComponent<UIPanel>();
        Vector4 view = View(panel);
        int even = Mathf.RoundToInt(view.w);
        float half = Mathf.Round((even - (even & 1)) * 0.5f);
        float contentSize = b.w - b.y;
        float viewSize = half * 2f;
        float contentMin = (view.y - half) - b.y;
        float contentMax = b.w - (view.y + half);
        float padding;
        if (viewSize < contentSize)
        {
            // NGUI's sums, with one division for the size: the same view over the content gives the same size
            // wherever it is (a drag's end compares the size before and after).
            contentMin = Mathf.Clamp(contentMin, 0f, contentSize);
            contentMax = Mathf.Clamp(contentMax, 0f, contentSize);
            padding = Mathf.Clamp01((contentMin + contentMax) / contentSize);
            verticalScrollBar.value = contentMin + contentMax > 0.001f * contentSize ? 1f - contentMin / (contentMin + contentMax) : 0f;
        }
        else
        {
            contentMin = Mathf.Clamp01(-contentMin / contentSize);
            contentMax = Mathf.Clamp01(-contentMax / contentSize);
            padding = contentMin + contentMax;
            verticalScrollBar.value = padding > 0.001f ? 1f - contentMin / padding : 0f;
            contentMin = Mathf.Clamp01(contentMin / contentSize);
            contentMax = Mathf.Clamp01(contentMax / contentSize);
            padding = contentMin + contentMax;
        }
        if (bar != null)
        {
            bar.barSize = 1f - padding;
        }
    }

    // The clipped area (centre x, y, width, height) where the view now is.
    static Vector4 View(UIPanel panel)
    {
        Vector4 r = panel.baseClipRegion;
        return new Vector4(r.x + panel.clipOffset.x, r.y + panel.clipOffset.y, r.z, r.w);
    }

    // Left, bottom, right, top of the active widgets under the view, in its own space.
    bool ContentBounds(out Vector4 b)
    {
        b = Vector4.zero;
        bool any = false;
        foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
        {
            if (w.gameObject == gameObject || !w.gameObject.activeInHierarchy)
            {
                continue;
            }
            Vector3 p = transform.InverseTransformPoint(w.transform.position);
            Vector4 d = w.drawingDimensions;
            Vector4 r = new Vector4(p.x + d.x, p.y + d.y, p.x + d.z, p.y + d.w);
            b = any ? new Vector4(Mathf.Min(b.x, r.x), Mathf.Min(b.y, r.y), Mathf.Max(b.z, r.z), Mathf.Max(b.w, r.w)) : r;
            any = true;
        }
        return any;
    }
}
