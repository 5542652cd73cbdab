// Stands in for NGUI's UIPopupList: a list of items with the chosen one as value; a change fires onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
    public static UIPopupList current;

    public List<string> items = new List<string>();
    public List<object> itemData = new List<object>();
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public bool keepValue;

    string mSelectedItem = "";

    // The data added with the selected item.
    public object data
    {
        get
        {
            int index = items.IndexOf(mSelectedItem);
            return index >= 0 && index < itemData.Count ? itemData[index] : null;
        }
    }

    public string value
    {
        get { return mSelectedItem; }
        set { Set(value, true); }
    }

    public void Set(string value, bool notify = true)
    {
        value = value ?? "";
        if (value == mSelectedItem)
        {
            return;
        }
        mSelectedItem = value;
        if (notify)
        {
            UIPopupList previous = current;
            current = this;
            try
            {
                EventDelegate.Execute(onChange);
            }
            finally
            {
                current = previous;
            }
        }
    }

    // NGUI sets a value chosen before the list started again when it starts, so onChange fires once the list
    // is live (a popup that fills its list and adds its listener before the first frame gets its list drawn).
    void Start()
    {
        if (!string.IsNullOrEmpty(mSelectedItem))
        {
            string chosen = mSelectedItem;
            mSelectedItem = null;
            Set(chosen);
        }
    }

    public void Clear()
    {
        items.Clear();
        itemData.Clear();
    }

    public void AddItem(string text)
    {
        AddItem(text, null);
    }

    public void AddItem(string text, object data)
    {
        items.Add(text);
        itemData.Add(data);
    }
}
