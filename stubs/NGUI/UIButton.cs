// Stands in for NGUI's UIButton: a tap fires its onClick list while it is enabled; keeps its state colours.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    public Color defaultColor = Color.white;
    public Color hover = Color.white;
    public Color pressed = Color.white;
    public Color disabledColor = Color.grey;
    public string normalSprite = "";

    bool mIsEnabled = true;
    GameObject mTweenTarget;

    public GameObject tweenTarget
    {
        get { return mTweenTarget; }
        set { mTweenTarget = value; }
    }

    // As in NGUI, a button with a collider is enabled while its collider is.
    public bool isEnabled
    {
        get
        {
            Collider col;
            return enabled && (TryGetComponent(out col) ? col.enabled : mIsEnabled);
        }
        set
        {
            Collider col;
            if (TryGetComponent(out col))
            {
                col.enabled = value;
            }
            mIsEnabled = value;
        }
    }

    // Sent by a tap (SendMessage "OnClick").
    void OnClick()
    {
        if (current != null || !isEnabled)
        {
            return;
        }
        current = this;
        try
        {
            EventDelegate.Execute(onClick);
        }
        finally
        {
            current = null;
        }
    }
}
