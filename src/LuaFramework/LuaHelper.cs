/*
 * Gives Lua one static entry point into the framework: manager lookups through AppFacade, UI event
 * hookups that call back into Lua functions, small engine utilities, and the AppsFlyer, Facebook
 * and Adjust calls. The manager getters return whatever AppFacade registered under the class name,
 * so they return null before StartUp has run. Most UI helpers look for the component they need and
 * only log a warning when it is missing, while the event-trigger helpers add an EventTrigger. The
 * variants that take a sound name play that Resources clip through SoundManager before calling
 * into Lua.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using LuaInterface;
using Facebook.Unity;
using com.adjust.sdk;

namespace LuaFramework {
    /// <summary>
    /// Static helpers that Lua reaches through LuaFramework_LuaHelperWrap: managers, UI events,
    /// small utilities and the analytics / sign-in SDK calls.
    /// </summary>
    public static class LuaHelper {

        #region Types and managers

        /// <summary>
        /// Finds a type by full name (or, failing that, by short name) in the loaded assemblies.
        /// </summary>
        public static Type GetType(string classname) {
            // A null or empty name returns null at once, before any assembly is scanned.
            if (string.IsNullOrEmpty(classname)) return null;
            // Without an assembly qualifier, Type.GetType searches only the calling assembly and
            // mscorlib, hence the scans below.
            Type t = Type.GetType(classname);
            if (t != null) return t;
            // First pass: an exact full-name lookup in each loaded assembly, e.g.
            // "LuaFramework.SoundManager".
            System.Reflection.Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
            foreach (System.Reflection.Assembly asm in asms) {
                t = asm.GetType(classname);
                if (t != null) return t;
            }
            // Second pass: matches the short Name only, so "SoundManager" finds
            // LuaFramework.SoundManager. If several types share that name, the first in assembly
            // and type enumeration order wins.
            foreach (System.Reflection.Assembly asm in asms) {
                Type[] types;
                try {
                    types = asm.GetTypes();
                }
                catch (System.Reflection.ReflectionTypeLoadException e) {
                    // An assembly whose types cannot all load still yields the ones that did; the
                    // failed slots are null, hence the null check below.
                    types = e.Types;
                }
                foreach (Type st in types) {
                    if (st != null && st.Name == classname) return st;
                }
            }
            return null;
        }

        /// <summary>
        /// Each getter asks for the name AppFacade.AddManager stored (typeof(T).Name). Before
        /// StartUp, or for a name that was never registered, the result is null.
        /// </summary>
        public static PanelManager GetPanelManager() {
            return AppFacade.Instance.GetManager<PanelManager>("PanelManager");
        }

        public static ResourceManager GetResManager() {
            return AppFacade.Instance.GetManager<ResourceManager>("ResourceManager");
        }

        public static NetworkManager GetNetManager() {
            return AppFacade.Instance.GetManager<NetworkManager>("NetworkManager");
        }

        public static TimerManager GetTimerManager() {
            return AppFacade.Instance.GetManager<TimerManager>("TimerManager");
        }

        public static SoundManager GetSoundManager() {
            return AppFacade.Instance.GetManager<SoundManager>("SoundManager");
        }

        public static GameManager GetGameManager() {
            return AppFacade.Instance.GetManager<GameManager>("GameManager");
        }

        /// <summary>
        /// The SDK, IAP and AIHelp getters bypass AppFacade and return each class's own Instance
        /// property.
        /// </summary>
        public static SDK.SDKManager GetSDKManager() {
            return SDK.SDKManager.Instance;
        }

        public static SDK.IAPHelper GetIAPHelper() {
            return SDK.IAPHelper.Instance;
        }

        public static AIhelpService GetAiHelperManager() {
            return AIhelpService.Instance;
        }

        #endregion

        #region Calls into Lua

        /// <summary>
        /// A null func is skipped silently here and in OnJsonCallFunc.
        /// </summary>
        public static void OnCallLuaFunc(LuaByteBuffer data, LuaFunction func) {
            if (func != null) func.Call(data);
        }

        public static void OnJsonCallFunc(string data, LuaFunction func) {
            if (func != null) func.Call(data);
        }

        public static void MainDebug(string str) {
            // Only appends: repeated calls pile up in Main.strDebug and nothing here clears it.
            Main.strDebug += str;
        }

        #endregion

        #region UI events

        /// <summary>
        /// Each call adds another listener, so hooking the same button twice calls func twice per
        /// click. Lua gets the clicked GameObject as its only argument.
        /// </summary>
        public static void AddClick(GameObject go, LuaFunction func) {
            Button btn = go.GetComponent<Button>();
            if (btn == null) {
                Debug.LogWarning("AddClick: no Button on " + go.name);
                return;
            }
            btn.onClick.AddListener(delegate () { func.Call(go); });
        }

        /// <summary>
        /// Adds an entry for (EventTriggerType)type that calls func(go, eventData).
        /// </summary>
        public static void AddEventTrigger(GameObject go, int type, LuaFunction func) {
            // type is Unity's EventTriggerType as a number, e.g. 4 for PointerClick. Lua receives
            // the object and the event data.
            AddTriggerEntry(go, type, func, null);
        }

        public static void AddEventTriggerWithSoundName(GameObject go, int type, LuaFunction func, string soundName) {
            AddTriggerEntry(go, type, func, soundName);
        }

        /// <summary>
        /// Takes off the last entry in the list, which is the one these helpers appended most
        /// recently. It does nothing when there is no trigger or no entry.
        /// </summary>
        public static void RemoveLastEventTrigger(GameObject go) {
            EventTrigger trigger = go.GetComponent<EventTrigger>();
            if (trigger != null && trigger.triggers.Count > 0) {
                trigger.triggers.RemoveAt(trigger.triggers.Count - 1);
            }
        }

        public static void RemoveAllEventTrigger(GameObject go) {
            EventTrigger trigger = go.GetComponent<EventTrigger>();
            // Clears every entry but leaves the EventTrigger component on the object.
            if (trigger != null) trigger.triggers.Clear();
        }

        public static void AddEventDropdownValueChanged(GameObject go, LuaFunction func) {
            Dropdown dropdown = go.GetComponent<Dropdown>();
            if (dropdown == null) {
                Debug.LogWarning("AddEventDropdownValueChanged: no Dropdown on " + go.name);
                return;
            }
            // Lua receives the object and the newly chosen option index, counted from 0.
            dropdown.onValueChanged.AddListener(delegate (int index) { func.Call(go, index); });
        }

        public static void AddEventToggleValueChanged(GameObject go, LuaFunction func) {
            AddToggleListener(go, func, null);
        }

        public static void AddEventToggleValueChangedWithSoundName(GameObject go, LuaFunction func, string soundName) {
            AddToggleListener(go, func, soundName);
        }

        public static void AddEventInputEndEdit(GameObject go, LuaFunction func) {
            InputField input = go.GetComponent<InputField>();
            if (input == null) {
                Debug.LogWarning("AddEventInputEndEdit: no InputField on " + go.name);
                return;
            }
            // Lua receives the object and the field's final text once editing ends.
            input.onEndEdit.AddListener(delegate (string text) { func.Call(go, text); });
        }

        /// <summary>
        /// Shared by both trigger adders; a null soundName means no sound. Otherwise the sound
        /// plays before the Lua call, on every firing of the event.
        /// </summary>
        static void AddTriggerEntry(GameObject go, int type, LuaFunction func, string soundName) {
            EventTrigger trigger = go.GetComponent<EventTrigger>();
            // Added on first use, so later entries go onto the same component.
            if (trigger == null) trigger = go.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = (EventTriggerType)type;
            entry.callback.AddListener(delegate (BaseEventData eventData) {
                if (soundName != null) PlayOnce(soundName);
                func.Call(go, eventData);
            });
            trigger.triggers.Add(entry);
        }

        /// <summary>
        /// Unlike AddTriggerEntry, this adds no missing Toggle; it only warns, with the same
        /// message for both the sound and no-sound variant.
        /// </summary>
        static void AddToggleListener(GameObject go, LuaFunction func, string soundName) {
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle == null) {
                Debug.LogWarning("AddEventToggleValueChanged: no Toggle on " + go.name);
                return;
            }
            toggle.onValueChanged.AddListener(delegate (bool isOn) {
                if (soundName != null) PlayOnce(soundName);
                func.Call(go, isOn);
            });
        }

        /// <summary>
        /// Plays Resources/soundName once through the SoundManager; nothing when there is no clip.
        /// </summary>
        static void PlayOnce(string soundName) {
            // The clip is loaded on every event, and soundName also serves as the SoundManager key
            // for it.
            AudioClip clip = Resources.Load<AudioClip>(soundName);
            SoundManager soundMgr = GetSoundManager();
            if (clip == null || soundMgr == null) return;
            // Plays once (eSimpleOnce), passing the clip's own length and 0 as the two trailing
            // arguments.
            soundMgr.PlaySound(soundName, clip, (int)ESoundPlayType.eSimpleOnce, clip.length, 0f);
        }

        #endregion

        #region Utilities

        public static void ChangeScene(string sceneName) {
            // Loads by name in single mode, so the open scenes are replaced.
            SceneManager.LoadScene(sceneName);
        }

        public static void DebugDrawLine(Vector3 start, Vector3 end, Color color) {
            Debug.DrawLine(start, end, color);
        }

        /// <summary>
        /// Adds the component named className (found like GetType) and returns it.
        /// </summary>
        public static UnityEngine.Object AddComponentForLua(GameObject go, string className) {
            // Uses the same two-pass lookup as GetType, so a short name works. An unknown name
            // logs an error and returns null rather than throwing.
            Type t = GetType(className);
            if (t == null) {
                Debug.LogError("AddComponentForLua: no type " + className);
                return null;
            }
            return go.AddComponent(t);
        }

        /// <summary>
        /// Gives Lua an empty List&lt;string&gt; to fill and hand to C# calls.
        /// </summary>
        public static List<string> newListString() {
            return new List<string>();
        }

        public static float Mathf_Lerp(float from, float to, float t) {
            return Mathf.Lerp(from, to, t);
        }

        public static void PlayMovie() {
            GameManager gameMgr = GetGameManager();
            if (gameMgr != null) gameMgr.PlayMovie();
        }

        public static void HideUpdateLoading() {
            // GameObject.Find returns no inactive object, so this does nothing when the panel is
            // already hidden or the path does not exist.
            GameObject goPrepareRes = GameObject.Find("UIRoot/CanvasTop/PrepareRes");
            if (goPrepareRes != null) goPrepareRes.SetActive(false);
        }

        public static Texture2D renderTexture2Texture2D(RenderTexture rt) {
            // ReadPixels copies from RenderTexture.active, so rt is made active for the copy and
            // the previous target is restored afterwards.
            RenderTexture prev = RenderTexture.active;
            RenderTexture.active = rt;
            // Each call makes a new texture of rt's size that the caller then owns.
            Texture2D tex = new Texture2D(rt.width, rt.height);
            tex.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
            // Apply uploads the pixels read into the texture so it can be drawn.
            tex.Apply();
            RenderTexture.active = prev;
            return tex;
        }

        public static int GetCurPlatform() {
            // The RuntimePlatform value as a number, e.g. 11 for Android or 8 for IPhonePlayer.
            return (int)Application.platform;
        }

        #endregion

        #region AppsFlyer

        public static void AF_TrackEvent(string eventName, string eventValue) {
            // The value travels as the single entry keyed by the event name itself, e.g. ("level",
            // "5") sends event level with {level: 5}.
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add(eventName, eventValue);
            AppsFlyer.trackRichEvent(eventName, values);
        }

        public static void AF_TrackPurchase(string contentId, string contentType, string revenue, string currency) {
            // All four values stay strings, so revenue goes out exactly as the text Lua passed.
            Dictionary<string, string> values = new Dictionary<string, string>();
            values.Add("af_content_id", contentId);
            values.Add("af_content_type", contentType);
            values.Add("af_revenue", revenue);
            values.Add("af_currency", currency);
            AppsFlyer.trackRichEvent("af_purchase", values);
        }

        #endregion

        #region Facebook

        public static void FB_CompletedRegistrationEvent(string registrationMethod) {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // RegistrationMethod is the only parameter, and no value to sum is sent.
            parameters[AppEventParameterName.RegistrationMethod] = registrationMethod;
            FB.LogAppEvent(AppEventName.CompletedRegistration, null, parameters);
        }

        public static void FB_TrackLevelUp(string level) {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters[AppEventParameterName.Level] = level;
            FB.LogAppEvent(AppEventName.AchievedLevel, null, parameters);
        }

        public static void FB_TrackEvent(string eventName, float valueToSum, Dictionary<string, object> parameters) {
            // Passes Lua's name, sum and parameter table on unchanged.
            FB.LogAppEvent(eventName, valueToSum, parameters);
        }

        public static void FB_TrackPurchase(string contentId, string contentType, float amount, string currency) {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters[AppEventParameterName.ContentID] = contentId;
            parameters["fb_content_type"] = contentType;   // Facebook's ContentType parameter name
            FB.LogPurchase(amount, currency, parameters);
        }

        /// <summary>
        /// Facebook sign-in; the user id and token (empty on error or cancel) go to SDKManager.
        /// </summary>
        public static void FB_Login() {
            // Asks only for the profile and email read permissions.
            List<string> perms = new List<string>() { "public_profile", "email" };
            FB.LogInWithReadPermissions(perms, delegate (ILoginResult result) {
                // Every failure (no result, an error, a cancel or a missing token) still calls
                // back with two empty strings, so SDKManager hears the outcome either way.
                if (result == null || !string.IsNullOrEmpty(result.Error) || result.Cancelled || result.AccessToken == null) {
                    // The logged reason is "no result", then "cancelled", then the error text; a
                    // missing token alone logs an empty reason.
                    Debug.Log("FB login failed: " + (result == null ? "no result" : result.Cancelled ? "cancelled" : result.Error));
                    FB_Login_callback(string.Empty, string.Empty);
                    return;
                }
                FB_Login_callback(result.AccessToken.UserId, result.AccessToken.TokenString);
            });
        }

        public static void FB_Login_callback(string userId, string token) {
            // With no SDKManager instance the login result is only logged and then dropped.
            if (SDK.SDKManager.Instance == null) {
                Debug.LogError("FB_Login_callback: no SDKManager");
                return;
            }
            SDK.SDKManager.Instance.onFacebookLoginCallback(userId, token);
        }

        public static void FB_Logout() {
            FB.LogOut();
        }

        #endregion

        #region Adjust

        /// <summary>
        /// Tracks the Adjust event whose token is AppConst.arrAdjustToken[index], with value as a
        /// callback parameter.
        /// </summary>
        public static void ADJ_TrackEvent(int index, string value) {
            string[] tokens = AppConst.arrAdjustToken;
            // Index 0 holds an empty token, so it is refused with a warning, like any index
            // outside the array. For example, index 6 picks the token that the table marks as
            // logged in.
            if (tokens == null || index < 0 || index >= tokens.Length || string.IsNullOrEmpty(tokens[index])) {
                Debug.LogWarning("ADJ_TrackEvent: no event token at index " + index);
                return;
            }
            AdjustEvent adjustEvent = new AdjustEvent(tokens[index]);
            // value is sent under the callback parameter key "value".
            adjustEvent.addCallbackParameter("value", value);
            Adjust.trackEvent(adjustEvent);
        }

        #endregion
    }
}
