using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sdk;

namespace SolteDor
{
    /// <summary>
    /// Bridge to the store's billing (stubs/Sdk StoreService). Each call answers its callback with
    /// JSON text and a success flag, in the shapes VCPurchase reads: a failure carries
    /// {"errorCode": n}. The store answers unpaid unless a test's own call set a purchase.
    /// </summary>
    public class PurchasePlugin : MonoBehaviour
    {
        private const string KEY_ERROR_CODE = "errorCode";

        /// <summary>
        /// Connects to the billing service; the stand-in store needs no setup.
        /// </summary>
        public static void CallPluginInitPurchase(bool flag)
        {
        }

        /// <summary>
        /// {"products": {id: {"productId": id, "price": text}}} for the ids the store lists.
        /// </summary>
        public void CallPluginGetProducts(IList productIds, Action<string, bool> callback)
        {
            Dictionary<string, object> products = new Dictionary<string, object>();
            foreach (KeyValuePair<string, string> product in StoreService.GetProducts(ToIdList(productIds)))
            {
                products[product.Key] = new Dictionary<string, object>
                {
                    { "productId", product.Key },
                    { "price", product.Value },
                };
            }
            callback(MiniJson.Serialize(new Dictionary<string, object> { { "products", products } }), true);
        }

        /// <summary>
        /// {"results": {id: true or false}}, true for a paid purchase not finished yet.
        /// </summary>
        public void CallPluginCheckPurchased(IList productIds, bool isRestore, Action<string, bool> callback)
        {
            Dictionary<string, object> results = new Dictionary<string, object>();
            foreach (string id in ToIdList(productIds))
            {
                results[id] = StoreService.IsUnfinished(id);
            }
            callback(MiniJson.Serialize(new Dictionary<string, object> { { "results", results } }), true);
        }

        /// <summary>
        /// The store's receipt JSON on success (sent to the server as purchase_data); a user who
        /// has not paid gives a failure.
        /// </summary>
        public void CallPluginStartPurchase(string productId, string uid, Action<string, bool> callback)
        {
            string receipt = StoreService.StartPurchase(productId, uid);
            if (receipt == null)
            {
                callback(ErrorJson(StoreService.ERROR_USER_CANCELLED), false);
                return;
            }
            callback(receipt, true);
        }

        public void CallPluginFinishPurchase(string productId, bool consumable)
        {
            StoreService.FinishPurchase(productId, consumable);
        }

        /// <summary>
        /// One callback per owned purchase (its receipt), then "" to end.
        /// </summary>
        public void CallPluginStartRestore(Action<string, bool> callback)
        {
            foreach (string receipt in StoreService.RestorePurchases())
            {
                callback(receipt, true);
            }
            callback("", true);
        }

        private static List<string> ToIdList(IList productIds)
        {
            List<string> ids = new List<string>();
            foreach (object id in productIds)
            {
                ids.Add(id.ToString());
            }
            return ids;
        }

        private static string ErrorJson(int errorCode)
        {
            return MiniJson.Serialize(new Dictionary<string, object> { { KEY_ERROR_CODE, errorCode } });
        }
    }
}
