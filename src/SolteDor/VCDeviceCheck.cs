using System;
using System.Collections;
using System.Collections.Generic;
using SolteDor.Core;

namespace SolteDor
{
    /// <summary>
    /// Device facts sent with registration and transfer, and the device info update run at each
    /// launch.
    /// </summary>
    public static class VCDeviceCheck
    {
        private const string DEVICE_UPDATE_API_PATH = "/device_info_update_api.php";

        /// <summary>
        /// Puts the device fields into postData (a field already there is overwritten) and returns
        /// it.
        /// </summary>
        public static Dictionary<string, object> AddDeviceInfo(Dictionary<string, object> postData)
        {
            postData[VCConfig.POST_KEY_DEVICE_UID] = TALSARIXLinkUtility.GetVID();
            postData[VCConfig.POST_KEY_VID] = VCPlugin.GetVdaqVID();
            postData[VCConfig.POST_KEY_OLD_VID] = VCPlugin.GetOldVID();
            postData[VCConfig.POST_KEY_APPLI_VERSION] = VCPlugin.GetAppliVersion();
            postData[VCConfig.POST_KEY_DEVICE_NAME] = VCPlugin.GetModel();
            postData[VCConfig.POST_KEY_CARRIER] = VCPlugin.GetNetworkCarrier();
            postData[VCConfig.POST_KEY_OS_VERSION] = VCPlugin.GetOSVersion();
            postData[VCConfig.POST_KEY_TIMEZONE] = VCPlugin.GetTimeZone();
            postData[VCConfig.POST_KEY_PLATFORM_ID] = VCPlugin.GetPlatformID();
            postData[VCConfig.POST_KEY_PUSH_TOKEN] = VCPlugin.GetPushToken();
            return postData;
        }

        /// <summary>
        /// Posts the device fields to the server; the reply's content is not read. callback gets
        /// whether the server answered without error.
        /// </summary>
        public static IEnumerator StartUpdate(Action<bool> callback = null)
        {
            VCHttpWebRequest webRequest = new VCHttpWebRequest();
            webRequest.SetURL(DEVICE_UPDATE_API_PATH);
            webRequest.SetRequestParam(AddDeviceInfo(new Dictionary<string, object>()));

            bool result = false;
            IEnumerator process = webRequest.ConnectStartAsync((response) =>
            {
                result = response.result;
            });
            while (process.MoveNext())
            {
                yield return process.Current;
            }

            if (callback != null)
            {
                callback(result);
            }
        }
    }
}
