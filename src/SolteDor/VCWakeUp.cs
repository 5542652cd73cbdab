/*
 * Runs the app's start-up sequence as one coroutine: it calls VgPlugin, VCFcm and PurchasePlugin
 * routines, registers the user when VCUserRegisterUtility reports no registration, starts the link
 * utility only once POLICY_VERSION is present, updates device information and posts the
 * advertising ID when one is available. Nested coroutines are driven inline with MoveNext and
 * their values are yielded on, so each step finishes before the next begins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor.Core;

namespace SolteDor
{
    public class VCWakeUp
    {
        public static IEnumerator StartTask(Action<bool, string, ApiErrorInfo> userRegistrationApiResult)
        {
            // The callback is required even though it is used only on the registration path.
            if (userRegistrationApiResult is null)
            {
                Debug.LogError("【SOLTEDOR】WAKEUP ERROR!!!");
                yield break;
            }

            VgPlugin.CheckFraudInfo(
                VCAppConfig.VGUARD_DOWNLOAD_URL,
                "https://report.example/ps/bin/errorreport.php",
                "YOUR_CERT_FINGERPRINT"
            );

            VCFcm.SetPushToken();

            VCWakeUp.CreateDebugMemoryInfo();    // 検証用コード

            PurchasePlugin.CallPluginInitPurchase(true);

            bool installFlag = false;

            if (!VCUserRegisterUtility.IsRegistered())
            {
                Debug.Log("【SOLTEDOR】[VCWakeUp]User Registering...");

                installFlag = false;
                // The callback hears only the registration outcome; an already registered user
                // gets no call at all.
                IEnumerator userRegister = VCUserRegisterUtility.StartRegister((result, data, errorInfo) =>
                {
                    userRegistrationApiResult(result, data, errorInfo);
                });
                while (userRegister.MoveNext())
                {
                    yield return userRegister.Current;
                }

                Debug.Log("【SOLTEDOR】[VCWakeUp]User Register Finish !");
            }

            // V-Link KPI取得 (FB)
            if (VCPermanentData.HasKeyAndNullOrEmptyCheck("POLICY_VERSION") == true)
            {
                // すでにポリシーに同意済みであればチェックを行わない (KEY: POLICY_VERSION がセットされていれば同意済み）
                TALSARIXLinkUtility.Start();
            }

            if (installFlag == true)
            {
                yield return new WaitForSeconds(2.0f);
            }

            Debug.Log("【SOLTEDOR】[VCWakeUp]DeviceInfo Updating...");
            IEnumerator deviceInfoUpdate = VCDeviceCheck.StartUpdate();
            while (deviceInfoUpdate.MoveNext())
            {
                yield return deviceInfoUpdate.Current;
            }
            Debug.Log("【SOLTEDOR】[VCWakeUp]DeviceInfo Update Finish !");

            // The advertising ID is registered only when the link utility returns a non-empty one.
            string strAdId = TALSARIXLinkUtility.GetAdID();
            if (!string.IsNullOrEmpty(strAdId))
            {
                var adRegisterTask = AdIdRegister(strAdId);
                while (adRegisterTask.MoveNext())
                {
                    yield return adRegisterTask.Current;
                }
            }

            Debug.Log("【SOLTEDOR】[VCWakeUp]WakeUp Finish !");
        }

        private static IEnumerator AdIdRegister(string adId)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add(VCConfig.POST_KEY_AD_ID, adId);
            // device_uid is sent empty until the POLICY_VERSION key is present, and the link
            // utility's VID is sent after that.
            if (VCPermanentData.HasKeyAndNullOrEmptyCheck("POLICY_VERSION") == false)
            {
                // ポリシー未同意時は device_uid を空にする
                param.Add(VCConfig.POST_KEY_DEVICE_UID, "");
            }
            else
            {
                param.Add(VCConfig.POST_KEY_DEVICE_UID, TALSARIXLinkUtility.GetVID()); // VLink 時はVIDで代替する.
            }

            VCHttpWebRequest httpWebRequest = new VCHttpWebRequest();
            httpWebRequest.SetURL("/ad_registration_api.php");
            httpWebRequest.SetRequestParam(param);

            // The response is ignored; the coroutine only waits for the request to end.
            IEnumerator proc = httpWebRequest.ConnectStartAsync((resp) => {
                // success
                httpWebRequest = null;
            });

            while (proc.MoveNext())
            {
                yield return proc.Current;
            }

            yield break;
        }

        private static void CreateDebugMemoryInfo()
        {
        }
    }
}
