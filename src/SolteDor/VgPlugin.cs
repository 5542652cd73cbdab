using Sdk;

namespace SolteDor
{
    /// <summary>
    /// Bridge to the fraud-check (VGuard) library; the device stand-in finds nothing and contacts
    /// nobody.
    /// </summary>
    public static class VgPlugin
    {
        public static void CheckFraudInfo(string downloadUrl, string reportUrl, string certFingerprint)
        {
            DeviceService.CheckFraud(downloadUrl, reportUrl, certFingerprint);
        }
    }
}
