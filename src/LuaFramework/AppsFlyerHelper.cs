using UnityEngine;

namespace LuaFramework {
    /// <summary>
    /// Receives the AppsFlyer SDK's callbacks (sent by name to AppsFlyerTrackerCallbacks).
    /// </summary>
    public class AppsFlyerHelper : MonoBehaviour {
        public void didReceiveConversionData(string conversionData) {
            Debug.Log("AppsFlyer conversion data: " + conversionData);
        }

        public void didReceiveConversionDataWithError(string error) {
            Debug.Log("AppsFlyer conversion data error: " + error);
        }

        public void onAppOpenAttribution(string attributionData) {
            Debug.Log("AppsFlyer app open attribution: " + attributionData);
        }

        public void onAppOpenAttributionFailure(string error) {
            Debug.Log("AppsFlyer app open attribution error: " + error);
        }
    }
}
