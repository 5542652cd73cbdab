// Stands in for the Adjust SDK (com.adjust.sdk): events are recorded in a list instead of being sent.
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    /// <summary>
    /// Only Production exists in this stub, while the Adjust SDK's AdjustEnvironment also has
    /// Sandbox.
    /// </summary>
    public enum AdjustEnvironment
    {
        Production
    }

    public class AdjustEvent
    {
        public string EventToken { get; private set; }

        public double Revenue { get; private set; }

        public string Currency { get; private set; }

        public Dictionary<string, string> CallbackParameters { get; } = new Dictionary<string, string>();

        public AdjustEvent(string eventToken)
        {
            EventToken = eventToken;
        }

        public void addCallbackParameter(string key, string value)
        {
            CallbackParameters[key] = value;
        }

        public void setRevenue(double amount, string currency)
        {
            Revenue = amount;
            Currency = currency;
        }
    }

    public class Adjust : MonoBehaviour
    {
        public static List<AdjustEvent> TrackedEvents { get; } = new List<AdjustEvent>();

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            TrackedEvents.Add(adjustEvent);
            Debug.Log("[Adjust] event " + adjustEvent.EventToken);
        }
    }
}
