// Stands in for NGUI's UITable: stacks its active children downwards by their widget heights on Reposition.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
    public Comparison<Transform> onCustomSort;

    void Start()
    {
        Reposition();
    }

    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        Transform t = transform;
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                list.Add(child);
            }
        }
        if (onCustomSort != null)
        {
            list.Sort(onCustomSort);
        }
        return list;
    }

    // One column: each child sits below the one before, the height of its tallest widget apart.
    public void Reposition()
    {
        float y = 0f;
        foreach (Transform child in GetChildList())
        {
            Vector3 pos = child.localPosition;
            child.localPosition = new Vector3(0f, y, pos.z);
            y -= HeightOf(child);
        }
    }

    static float HeightOf(Transform child)
    {
        float height = 0f;
        foreach (UIWidget w in child.GetComponentsInChildren<UIWidget>())
        {
            height = Mathf.Max(height, w.height);
        }
        return height;
    }
}
