// Stand-in for the Adjust Unity SDK's event tracking: records every event it is given.
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        public string eventToken;
        public double? revenue;
        public string currency;
        public List<string> callbackList;

        public AdjustEvent(string eventToken)
        {
            this.eventToken = eventToken;
        }

        public void setRevenue(double amount, string currency)
        {
            revenue = amount;
            this.currency = currency;
        }

        // Stored flat: key, value, key, value.
        public void addCallbackParameter(string key, string value)
        {
            if (callbackList == null)
            {
                callbackList = new List<string>();
            }
            callbackList.Add(key);
            callbackList.Add(value);
        }
    }

    public static class Adjust
    {
        public static List<AdjustEvent> TrackedEvents { get; } = new List<AdjustEvent>();

        /// <summary>
        /// Unlike the Adjust SDK, which hands the event to its native layer for sending, this stub
        /// only keeps it in TrackedEvents.
        /// </summary>
        public static void trackEvent(AdjustEvent adjustEvent)
        {
            if (adjustEvent == null)
            {
                UnityEngine.Debug.Log("[Adjust] Missing event to track");
                return;
            }
            TrackedEvents.Add(adjustEvent);
        }
    }
}
