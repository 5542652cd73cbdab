using System.Collections;
using Sdk;

/// <summary>
/// Bridge to the store's in-app review prompt (stubs/Sdk StoreService).
/// </summary>
public static class StoreReviewManager
{
    public static IEnumerator RequestReview()
    {
        StoreService.RequestReview();
        yield break;
    }
}
