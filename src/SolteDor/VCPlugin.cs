using UnityEngine;
using SolteDor.Core;
using Sdk;

namespace SolteDor
{
    /// <summary>
    /// Bridge to the device: its facts, push token and local notifications (stubs/Sdk
    /// DeviceService and PushService). The getters' flag is passed as false by every caller and
    /// changes nothing here.
    /// </summary>
    public static class VCPlugin
    {
        public static string GetPersistentDataPath()
        {
            return Application.persistentDataPath;
        }

        /// <summary>
        /// VCConfig.PLATFORM_ID: the client runs as the Android build (9).
        /// </summary>
        public static int GetPlatformID()
        {
            return (int)VCConfig.PLATFORM_ID.Android;
        }

        public static string GetAppliVersion(bool flag = false)
        {
            return PortalConfig.BUNDLE_VERSION;
        }

        public static string GetModel(bool flag = false)
        {
            return DeviceService.Model;
        }

        public static string GetOSVersion(bool flag = false)
        {
            return DeviceService.OSVersion;
        }

        public static string GetNetworkCarrier(bool flag = false)
        {
            return DeviceService.Carrier;
        }

        /// <summary>
        /// "" until VCFcm.SetPushToken has fetched the token.
        /// </summary>
        public static string GetPushToken(bool flag = false)
        {
            return PushService.Token;
        }

        public static string GetTimeZone(bool flag = false)
        {
            return DeviceService.TimeZone;
        }

        public static string GetVdaqVID(bool flag = false)
        {
            return DeviceService.VdaqVid;
        }

        public static string GetOldVID(bool flag = false)
        {
            return DeviceService.OldVid;
        }

        /// <summary>
        /// Reserves a local notification shown after seconds; the same id replaces an earlier one.
        /// </summary>
        public static void ReserveLocalPush(string message, int seconds, int id, string subtitle, string title)
        {
            PushService.Reserve(id, message, seconds, subtitle, title);
        }

        public static void CancelLocalPush(int id)
        {
            PushService.Cancel(id);
        }

        /// <summary>
        /// Free bytes on the storage holding path.
        /// </summary>
        public static long GetFreeSpace(string path)
        {
            return DeviceService.FreeSpace;
        }
    }
}
