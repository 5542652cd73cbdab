// Stands in for NGUI's UIEventTrigger: fires its lists on the tap, press, release and drag messages while enabled.
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
    public static UIEventTrigger current;

    /// <summary>
    /// NGUI's trigger also has hover, select, double-click, drag-over and drop lists; this stub
    /// fires only these five.
    /// </summary>
    public List<EventDelegate> onPress = new List<EventDelegate>();
    public List<EventDelegate> onRelease = new List<EventDelegate>();
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public List<EventDelegate> onDragStart = new List<EventDelegate>();
    public List<EventDelegate> onDragEnd = new List<EventDelegate>();

    void Fire(List<EventDelegate> list)
    {
        if (current != null || !enabled)
        {
            return;
        }
        current = this;
        try
        {
            EventDelegate.Execute(list);
        }
        finally
        {
            current = null;
        }
    }

    void OnPress(bool isPressed)
    {
        Fire(isPressed ? onPress : onRelease);
    }

    void OnClick()
    {
        Fire(onClick);
    }

    void OnDragStart()
    {
        Fire(onDragStart);
    }

    void OnDragEnd()
    {
        Fire(onDragEnd);
    }
}
