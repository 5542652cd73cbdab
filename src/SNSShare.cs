using System;
using UnityEngine;

/// <summary>
/// The share button of a story: opens the post page of the SNS with the story's name filled in.
/// </summary>
public class SNSShare : MonoBehaviour
{
    private const string SHARE_URL = "https://twitter.com/intent/tweet?text=";

    public void ShareSNS(string storyName)
    {
        Application.OpenURL(SHARE_URL + Uri.EscapeDataString(storyName ?? ""));
    }
}
