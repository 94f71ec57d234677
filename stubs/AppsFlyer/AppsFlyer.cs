// Stand-in for the AppsFlyer Unity SDK: answers the id the host set and records tracked events.
using System;
using System.Collections.Generic;

public static class AppsFlyer
{
    static string appsFlyerId;

    public static List<KeyValuePair<string, Dictionary<string, string>>> TrackedEvents { get; } = new List<KeyValuePair<string, Dictionary<string, string>>>();

    // Host side: the device's AppsFlyer id (null: SDK not started).
    public static void setAppsFlyerId(string id)
    {
        appsFlyerId = id;
    }

    public static void Reset()
    {
        appsFlyerId = null;
        TrackedEvents.Clear();
    }

    public static string getAppsFlyerId()
    {
        if (appsFlyerId == null)
        {
            throw new InvalidOperationException("AppsFlyer is not initialized");
        }
        return appsFlyerId;
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Dictionary<string, string> copy = eventValues == null ? null : new Dictionary<string, string>(eventValues);
        TrackedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, copy));
    }
}
