// Stands in for NGUI's UIButton: a tap fires its onClick list while it is enabled; keeps its state colours.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    public Color defaultColor = Color.white;
    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = Color.grey;
    public string normalSprite = "";

    bool mIsEnabled = true;
    GameObject mTweenTarget;

    public GameObject tweenTarget
    {
        get { return mTweenTarget; }
        set { mTweenTarget = value; }
    }

    public bool isEnabled
    {
        get { return enabled && mIsEnabled; }
        set { mIsEnabled = value; }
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
