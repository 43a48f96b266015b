// Stand-in for the ad-tracking SDK: its reports of app starts and events. No tracking service is
// there, so nothing is sent; each report is written to the log.
using UnityEngine;

public static class AdXTracking {
    public static void reportAppOpen(string clientKey, string appId) {
        Debug.Log("Ad tracking: app open of " + appId + " not sent: no tracking service");
    }

    public static void SendAdXEvent(string clientKey, string eventName, string value, string currency) {
        Debug.Log("Ad tracking: event " + eventName + " (" + value + " " + currency + ") not sent: no tracking service");
    }
}
