using System;
using System.Collections;
using UnityEngine;
using Sdk;

/// <summary>
/// Bridge to the rewarded-video ad SDK (stubs/Sdk AdVideoService). Callers register callbacks,
/// then TapShowReward plays a video; the callbacks fire on a later frame.
/// </summary>
public class IronSourceManager : MonoBehaviour
{
    public enum REWARD_STATUS
    {
        NONE,
        REWARDED,
        FAILED,
        CLOSED,
    }

    private static IronSourceManager instance = null;

    private Action rewardedCallback = null;
    private Action showFailedCallback = null;
    private Action closedCallback = null;

    public static IronSourceManager Singleton()
    {
        if (instance == null)
        {
            instance = FindObjectOfType<IronSourceManager>();
        }
        if (instance == null)
        {
            // TopSceneController.CreateIronSourceObject adds none when an object of that name already stands.
            GameObject obj = new GameObject("IronSourceManager");
            DontDestroyOnLoad(obj);
            instance = obj.AddComponent<IronSourceManager>();
        }
        return instance;
    }

    /// <summary>
    /// Runs when the video was watched to the end.
    /// </summary>
    public void SetRewardedCallback(Action callback)
    {
        rewardedCallback = callback;
    }

    /// <summary>
    /// Runs when no video could be shown.
    /// </summary>
    public void SetShowFailedCallback(Action callback)
    {
        showFailedCallback = callback;
    }

    /// <summary>
    /// Runs when the video screen was closed.
    /// </summary>
    public void SetClosedCallback(Action callback)
    {
        closedCallback = callback;
    }

    /// <summary>
    /// Shows the rewarded video of the placement for rewardType (itemId: the item it rewards).
    /// </summary>
    public void TapShowReward(int rewardType, int itemId)
    {
        StartCoroutine(ShowReward("reward_" + rewardType));
    }

    private IEnumerator ShowReward(string placement)
    {
        yield return null;
        AdVideoService.ShowRewardedVideo(
            placement,
            () => { if (rewardedCallback != null) rewardedCallback(); },
            () => { if (closedCallback != null) closedCallback(); },
            () => { if (showFailedCallback != null) showFailedCallback(); });
    }
}
