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

    UIProgressBar mVerticalScrollBar;

    public UIProgressBar verticalScrollBar
    {
        get { return mVerticalScrollBar; }
        set { mVerticalScrollBar = value; }
    }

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
        if (mVerticalScrollBar != null)
        {
            mVerticalScrollBar.value = 0f;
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
        if (mVerticalScrollBar != null)
        {
            mVerticalScrollBar.value = 1f;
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
}
