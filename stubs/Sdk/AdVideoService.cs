// Stand-in for the rewarded-video ad SDK (the vendor side behind IronSourceManager).
using System;

namespace Sdk
{
    /// <summary>
    /// Plays no ad: every request is reported as a video watched to the end, then closed.
    /// </summary>
    public static class AdVideoService
    {
        public static int ShowCount { get; private set; }

        public static string LastPlacement { get; private set; }

        public static void ShowRewardedVideo(string placement, Action onRewarded, Action onClosed, Action onShowFailed)
        {
            ShowCount++;
            LastPlacement = placement;
            Console.WriteLine("[ad] rewarded video " + placement + ": no ad played, reported as watched");
            if (onRewarded != null)
            {
                onRewarded();
            }
            if (onClosed != null)
            {
                onClosed();
            }
        }
    }
}
