using UnityEngine;

namespace LuaFramework {
    /// <summary>
    /// The AppsFlyer SDK's callback object (AppsFlyerTrackerCallbacks under GameManager).
    /// </summary>
    public class AppsFlyerHelper : MonoBehaviour {
    }
}
