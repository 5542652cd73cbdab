using Sdk;

namespace SolteDor
{
    /// <summary>
    /// Bridge to the push messaging service: fetches the device token that VCPlugin.GetPushToken
    /// then reports.
    /// </summary>
    public static class VCFcm
    {
        public static void SetPushToken()
        {
            PushService.FetchToken();
        }
    }
}
