// Stands in for NGUI's NGUITools: adding a prefab's copy under a parent and clearing a parent's children.
using UnityEngine;

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab, parent.transform);
        Transform t = go.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
        return go;
    }

    // The children leave the parent now and are destroyed at the end of the frame.
    public static void DestroyChildren(this Transform t)
    {
        while (t.childCount > 0)
        {
            Transform child = t.GetChild(0);
            child.SetParent(null, false);
            Object.Destroy(child.gameObject);
        }
    }

    internal static UIWidget AddWidget(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<UISprite>();
    }

    // A scrolled panel moves one way while its clip offset moves the other, so the clipped area stays put.
    internal static void MovePanel(Transform t, Vector3 pos)
    {
        Vector3 delta = pos - t.localPosition;
        t.localPosition = pos;
        UIPanel panel;
        if (t.TryGetComponent(out panel))
        {
            panel.clipOffset = panel.clipOffset - new Vector2(delta.x, delta.y);
        }
    }
}
