/*
 * Drives a sample purchase scene. On start it shows the loaded scene name and runs one coroutine:
 * it first fetches product details for two item IDs, then checks whether the consumable one has
 * been bought, and each step waits for the one before it to finish. Button handlers start a
 * purchase of either item, run a restore, or open a web view. Each purchase callback logs any
 * plugin result other than -1 as an error and then branches on the API result, and results other
 * than NORMAL and ERROR_CORE are not logged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SolteDor;

public class VCSampleSceneMain : MonoBehaviour
{
    public Text title;
    public Text message;

    /// <summary>
    /// These product IDs are passed to the plugin and are also the keys used to read entries from
    /// the dictionaries the callbacks receive.
    /// </summary>
    private const string CONSUMABLE_ITEM = "consumable_1";
    private const string NON_CONSUMABLE_ITEM = "non_consumable_1";

    void Start()
    {
        this.title.text = Application.loadedLevelName;
        StartCoroutine(this.SampleTask());
    }

    IEnumerator SampleTask()
    {
        IList itemList = new List<string>();
        itemList.Add(CONSUMABLE_ITEM);
        itemList.Add(NON_CONSUMABLE_ITEM);
        // Yielding on the nested coroutine makes SampleTask wait until the product lookup ends
        // before the purchase check starts.
        yield return StartCoroutine(VCPurchase.Instance.GetProducts(itemList, true, (pluginResult, products) =>
        {
            // Details are logged only for a plugin result of -1, the value the purchase handlers
            // below treat as success; the as cast yields null for an entry that is not a
            // dictionary.
            if (-1 == pluginResult)
            {
                Debug.LogError(MiniJson.Serialize(products[CONSUMABLE_ITEM] as Dictionary<string, object>));
                Debug.LogError(MiniJson.Serialize(products[NON_CONSUMABLE_ITEM] as Dictionary<string, object>));
            }
        }));

        IList itemList2 = new List<string>();
        itemList2.Add(CONSUMABLE_ITEM);
        yield return StartCoroutine(VCPurchase.Instance.CheckPurchased(itemList2, false, (pluginResult, purchased) =>
        {
            if (-1 == pluginResult)
            {
                // The direct cast requires the entry to be a boxed bool, and any other type throws
                // inside the callback.
                bool p = (bool)purchased[CONSUMABLE_ITEM];
                Debug.LogError(string.Format("PURCHASED {0}", p));
            }
        }));
    }

    public void OnButton1()
    {
        // The button does not wait for this coroutine, so the callback runs later. The flag is
        // true here for the consumable item and false in OnButton2 for the non-consumable one.
        StartCoroutine(VCPurchase.Instance.StartPurchase(CONSUMABLE_ITEM, true, null, (pluginResult, apiResult, apiResponse) =>
        {
            if (-1 != pluginResult)
            {
                Debug.LogError(pluginResult);
            }

            // The API result is checked even after a plugin error has been logged, so one purchase
            // can produce both logs.
            if (VCPurchase.PURCHASE_API_RESULT.NORMAL == apiResult)
            {
                Debug.Log(apiResponse.data);
            }
            else if (VCPurchase.PURCHASE_API_RESULT.ERROR_CORE == apiResult)
            {
                Debug.LogError(apiResponse.errorInfo.errorStatus);
            }
        }));
    }

    public void OnButton2()
    {
        StartCoroutine(VCPurchase.Instance.StartPurchase(NON_CONSUMABLE_ITEM, false, null, (pluginResult, apiResult, apiResponse) =>
        {
            if (-1 != pluginResult)
            {
                Debug.LogError(pluginResult);
            }

            if (VCPurchase.PURCHASE_API_RESULT.NORMAL == apiResult)
            {
                Debug.Log(apiResponse.data);
            }
            else if (VCPurchase.PURCHASE_API_RESULT.ERROR_CORE == apiResult)
            {
                Debug.LogError(apiResponse.errorInfo.errorStatus);
            }
        }));
    }

    public void OnButton3()
    {
        StartCoroutine(VCPurchase.Instance.StartRestore(null, (pluginResult, apiResult, apiResponse) =>
        {
            // Because of the else-if, ERROR_CORE is reported only when the plugin result is -1,
            // unlike in the purchase handlers.
            if (-1 != pluginResult)
            {
                Debug.LogError(pluginResult);
            }
            else if (VCPurchase.PURCHASE_API_RESULT.ERROR_CORE == apiResult)
            {
                Debug.LogError(apiResponse.errorInfo.errorStatus);
            }
        }));
    }

    public void OnButton4()
    {
        // Every press creates a new web view, which logs each message it sends back, gets its
        // margins set and then loads and shows the page.
        WebViewObject webViewObject = VCWebViewUtility.CreateObject();
        webViewObject.Init((text) =>
        {
            Debug.LogError(text);
        });
        VCWebViewUtility.VCSetMargines(webViewObject, 9, 16, 0.122f, 0.121f, 0.0765f);
        webViewObject.LoadURL("http://www.sample-studio.example");
        webViewObject.SetVisibility(true);
    }
}
