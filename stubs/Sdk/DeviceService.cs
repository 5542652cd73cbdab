// Stand-in for the device and OS side of the maker's native plugins: device facts, keychain, permissions, settings screen, fraud check, link ids.
using System;
using System.Collections.Generic;

namespace Sdk
{
    /// <summary>
    /// Plain device facts and records of what was asked; nothing leaves the process.
    /// </summary>
    public static class DeviceService
    {
        public static string Model = "StandInPhone";
        public static string OSVersion = "14";
        public static string Carrier = "";
        public static string TimeZone = TimeZoneInfo.Local.Id;

        /// <summary>Free bytes on the data storage (64 GB).</summary>
        public static long FreeSpace = 64L * 1024 * 1024 * 1024;

        /// <summary>The link SDK's ids; the ad id is empty (ad tracking off).</summary>
        public static string UniqueId = "standin-device-0001";
        public static string VdaqVid = "";
        public static string OldVid = "";
        public static string AdId = "";

        private static readonly Dictionary<string, string> keyChain = new Dictionary<string, string>();
        private static readonly List<string> requests = new List<string>();

        /// <summary>What was asked of the device, one line each (settings, store links, fraud checks, link API).</summary>
        public static IReadOnlyList<string> Requests
        {
            get { return requests; }
        }

        public static void KeyChainSet(string key, string value)
        {
            keyChain[key] = value;
        }

        /// <summary>null when nothing is stored under key.</summary>
        public static string KeyChainGet(string key)
        {
            string value;
            return keyChain.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>Every permission is granted.</summary>
        public static bool IsPermitted(string permission)
        {
            return true;
        }

        public static void OpenApplicationSetting()
        {
            Record("open application settings");
        }

        public static void CheckFraud(string downloadUrl, string reportUrl, string fingerprint)
        {
            Record("fraud check (nothing found)");
        }

        public static void AccessLinkApi(string platformId, string linkId, string uid)
        {
            Record("link api " + platformId + " " + linkId + " " + uid);
        }

        public static void OpenStoreLink(string url, string platformId, string linkId, string uid)
        {
            Record("open store link " + url);
        }

        private static void Record(string request)
        {
            requests.Add(request);
            Console.WriteLine("[device] " + request);
        }
    }
}
