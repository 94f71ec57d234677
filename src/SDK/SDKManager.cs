namespace SDK {
    using UnityEngine;
    using System.Collections;
    using LuaFramework;
    using System.Collections.Generic;
    using System;
    using Debug = UnityEngine.Debug;

    /* 集成第三方平台登录授权等 */
    public class SDKManager : MonoBehaviour {

        private SDKManager() { }

        private string m_sChannelId = string.Empty;
        private LuaManager luaManager;
        private LuaManager luaMgr {
            get {
                if (luaManager == null) {
                    luaManager = AppFacade.Instance.GetManager<LuaManager>("LuaManager");
                }
                return luaManager;
            }
        }

        private void Awake() {
            Instance = this;
            
        }
        
        public static SDKManager Instance { get; private set; }

        void Start() {
        }

        void OnApplicationQuit() {
            if (m_sChannelId.Equals("10019"))
            {
#if UNITY_ANDROID
            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
#endif
            }
            else if (m_sChannelId.Equals("10022"))
            {
                LuaHelper.FB_Logout();
            }
            else
            {
                Debug.Log("illegal channel id:"+m_sChannelId);
            }
        }

        /// <summary>
        /// 获取UDID
        /// </summary>
        /// <returns>The UDID.</returns>
        public static string UDID() {
            return SystemInfo.deviceUniqueIdentifier;
        }

        /// <summary>
        /// 获取AppsFlyer ID
        /// </summary>
        /// <returns></returns>
        public static string AppsFlyerID() {
            string sFlyerId = string.Empty;
            try {
                sFlyerId = AppsFlyer.getAppsFlyerId();
            } catch (Exception) { 
            }
            return sFlyerId;
        }

        public void Init() {
#if UNITY_ANDROID
            initGooglePlay();
#elif UNITY_IPHONE
		    initGameCenter();
#endif        
        }

        public string getChannel() {
            return "10019";
        }        

        public string getPackageName() {
            return Application.identifier;
        }

        void initGooglePlay() {
#if UNITY_ANDROID
            GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
                .RequestEmail()
                // Requests an ID token be generated.  This OAuth token can be used to
                // identify the player to other services such as Firebase.
                .RequestServerAuthCode(false)
                .RequestIdToken()
                .Build();

            GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);

            // Enable this to see useful debug logs in the console.
            GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;

            // Activate the Google Play Games platform
            GooglePlayGames.PlayGamesPlatform.Activate();

            Debug.Log("initGooglePlay success");
#endif
        }

        void initGameCenter() {
        }

        IEnumerator WaitAndRelogin(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            CallLogin(m_sChannelId);
        }

        //登录第三方平台
        public void CallLogin(string sChannelId) {
            m_sChannelId = sChannelId;
            if (m_sChannelId.Equals("10019"))
            {
                Social.localUser.Authenticate((bool success, string code) =>
                {
                    if (success)
                    {
                        if (Social.localUser.authenticated)
                        {
                            string userID = ((GooglePlayGames.PlayGamesPlatform)Social.Active).GetUserId();
                            string accessToken = ((GooglePlayGames.PlayGamesLocalUser)Social.localUser).GetIdToken();
                            if (string.IsNullOrEmpty(accessToken))
                            {
                                GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
                                StartCoroutine(WaitAndRelogin(2));
                            }
                            else
                            {
                                JsonWriter jsWriter = new JsonWriter();
                                jsWriter.WriteObjectStart();
                                jsWriter.WritePropertyName("token");
                                jsWriter.Write(accessToken);
                                jsWriter.WritePropertyName("goid");
                                jsWriter.Write(userID);
                                jsWriter.WriteObjectEnd();
                                var sJson = jsWriter.ToString();
                                luaMgr.CallFunction("OnSDKLoginOK", m_sChannelId, sJson);
                            }
                        }
                        else
                        {
                            luaMgr.CallFunction("OnSDKLoginFailed", code);
                        }
                    }
                    else
                    {
                        luaMgr.CallFunction("OnSDKLoginFailed", code);
                    }
                });
            }
            else if (m_sChannelId.Equals("10022"))
            {
                LuaHelper.FB_Login();
            }
            else {
                luaMgr.CallFunction("OnSDKLoginFailed", "illegal channel id:"+m_sChannelId);
            }
        }

        public void onFacebookLoginCallback(string sUserId,string sToken)
        {
            if (string.IsNullOrEmpty(sUserId) || string.IsNullOrEmpty(sToken))
            {
                luaMgr.CallFunction("OnSDKLoginFailed");
                return;
            }
            JsonWriter jsWriter = new JsonWriter();
            jsWriter.WriteObjectStart();
            jsWriter.WritePropertyName("token");
            jsWriter.Write(sToken);
            jsWriter.WritePropertyName("fbid");
            jsWriter.Write(sUserId);
            jsWriter.WriteObjectEnd();
            var jsonStr = jsWriter.ToString();
            luaMgr.CallFunction("OnSDKLoginOK", m_sChannelId, jsonStr);
        }

        //登出第三方平台
        public void CallLogout() {
            if (m_sChannelId.Equals("10019"))
            {
                ((GooglePlayGames.PlayGamesPlatform)Social.Active).SignOut();
            }
            else if (m_sChannelId.Equals("10022"))
            {
                LuaHelper.FB_Logout();
            }

            luaMgr.CallFunction("OnSDKLoginOut");
        }

        #region GooglePlay API
        //解锁成就
        public void GoogleAchievement_unlock(string sAchievementID) {
            if (!m_sChannelId.Equals("10019")) { return; }
            GooglePlayGames.PlayGamesPlatform gameServicesInstance = GooglePlayGames.PlayGamesPlatform.Instance;
            GooglePlayGames.BasicApi.Achievement gpAchievement = gameServicesInstance.GetAchievement(sAchievementID);
            if(gpAchievement == null){
                Debug.Log("invalid achievement, id:" + sAchievementID);
                return;
            }
            if(!gpAchievement.IsUnlocked)
            {
                Debug.Log("unlock achievement, id:" + sAchievementID);
                gameServicesInstance.UnlockAchievement(sAchievementID, null);
            }
            else{
                Debug.Log("unknown achievement error, id:" + sAchievementID);
            }
        }
        #endregion

        #region OverSeaSDK API
        public void startPay(string s) {

        }
        #endregion

    }
}
