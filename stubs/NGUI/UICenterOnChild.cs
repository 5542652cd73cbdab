// Stands in for NGUI's UICenterOnChild: moves the enclosing scroll view so a child sits at the panel's centre.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public OnCenterCallback onCenter;

    public void CenterOn(Transform target)
    {
        UIScrollView scrollView = GetComponentInParent<UIScrollView>();
        if (scrollView != null && target != null)
        {
            Transform panelTransform = scrollView.transform;
            Vector3 local = panelTransform.InverseTransformPoint(target.position);
            Vector2 centre = Vector2.zero;
            UIPanel panel;
            if (scrollView.TryGetComponent(out panel))
            {
                Vector4 region = panel.baseClipRegion;
                centre = new Vector2(region.x, region.y) + panel.clipOffset;
            }
            Vector3 shift = new Vector3(local.x - centre.x, local.y - centre.y, 0f);
            // The scroll view jumps into place at once here, where NGUI moves it there with a
            // SpringPanel over several frames.
            NGUITools.MovePanel(panelTransform, panelTransform.localPosition - shift);
        }
        if (onCenter != null)
        {
            onCenter(target == null ? null : target.gameObject);
        }
    }
}
