using Sdk;

namespace SolteDor
{
    /// <summary>
    /// Bridge to the V-Link attribution library: its device ids, its KPI call and the store link.
    /// </summary>
    public static class VLinkPlugin
    {
        public static void AccessVLinkAPI(string platformId, string linkId, string uid)
        {
            DeviceService.AccessLinkApi(platformId, linkId, uid);
        }

        public static string GetUniqueID()
        {
            return DeviceService.UniqueId;
        }

        public static string GetVdaqVID()
        {
            return DeviceService.VdaqVid;
        }

        /// <summary>
        /// The advertising id; "" when ad tracking is off.
        /// </summary>
        public static string GetVLinkAccd()
        {
            return DeviceService.AdId;
        }

        public static void OpenStoreLink(string url, string platformId, string linkId, string uid)
        {
            DeviceService.OpenStoreLink(url, platformId, linkId, uid);
        }
    }
}
