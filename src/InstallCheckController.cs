using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Checks which of the sent titles' apps are installed on the device and hands Callback the titles
/// that are not, keyed by title id as text with their URL scheme as value. No other app can be
/// found on this machine, so every sent title is handed back. The component removes itself after.
/// </summary>
public class InstallCheckController : MonoBehaviour
{
    /// <summary>
    /// Title id to the URL scheme of its app.
    /// </summary>
    public Dictionary<int, string> SendTitleList;

    /// <summary>
    /// Gets the titles not installed, or null when no list was sent.
    /// </summary>
    public Action<Dictionary<string, object>> Callback;

    void Start()
    {
        Dictionary<string, object> result = null;
        if (SendTitleList != null)
        {
            result = new Dictionary<string, object>();
            foreach (KeyValuePair<int, string> title in SendTitleList)
            {
                result[title.Key.ToString()] = title.Value;
            }
        }
        if (Callback != null)
        {
            Callback(result);
        }
        Destroy(this);
    }
}
