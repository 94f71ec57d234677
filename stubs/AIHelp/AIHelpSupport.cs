// Stand-in for the AIHelp customer-support SDK: records every call (method and arguments) and keeps the user state it is given.
using System.Collections.Generic;

namespace AIHelp
{
    public class AIHelpCall
    {
        public string Method;
        public object[] Args;

        public override string ToString()
        {
            return Method + "(" + string.Join(", ", Args) + ")";
        }
    }

    /// <summary>
    /// Unlike the AIHelp SDK, whose methods start its service and open its support screens, every
    /// method here only appends to Calls and stores the values passed in, so nothing is shown on
    /// screen.
    /// </summary>
    public static class AIHelpSupport
    {
        public static List<AIHelpCall> Calls { get; } = new List<AIHelpCall>();
        public static bool Initialized { get; private set; }
        public static string AppKey { get; private set; }
        public static string Domain { get; private set; }
        public static string AppId { get; private set; }
        public static string GameName { get; private set; }
        public static string UserId { get; private set; }
        public static string UserName { get; private set; }
        public static string Language { get; private set; }
        public static string FcmToken { get; private set; }
        public static bool FcmIsVendor { get; private set; }

        static void Record(string method, params object[] args)
        {
            Calls.Add(new AIHelpCall { Method = method, Args = args });
        }

        public static void Reset()
        {
            Calls.Clear();
            Initialized = false;
            AppKey = Domain = AppId = GameName = UserId = UserName = Language = FcmToken = null;
            FcmIsVendor = false;
        }

        public static void Init(string appKey, string domain, string appId)
        {
            Record("Init", appKey, domain, appId);
            AppKey = appKey;
            Domain = domain;
            AppId = appId;
            Initialized = true;
        }

        public static void ShowFAQs()
        {
            Record("ShowFAQs");
        }

        public static void ShowElva(string userName, string userId, string serverId, Dictionary<string, object> config)
        {
            Record("ShowElva", userName, userId, serverId, config);
        }

        public static void ShowElvaOP(string userName, string userId, string serverId, Dictionary<string, object> config, int defaultTab)
        {
            Record("ShowElvaOP", userName, userId, serverId, config, defaultTab);
        }

        public static void SetName(string gameName)
        {
            Record("SetName", gameName);
            GameName = gameName;
        }

        public static void SetUserId(string userId)
        {
            Record("SetUserId", userId);
            UserId = userId;
        }

        public static void SetUserName(string userName)
        {
            Record("SetUserName", userName);
            UserName = userName;
        }

        public static void ShowConversation(string userId, string config)
        {
            Record("ShowConversation", userId, config);
        }

        public static void SetSDKLanguage(string language)
        {
            Record("SetSDKLanguage", language);
            Language = language;
        }

        public static void ShowURL(string url)
        {
            Record("ShowURL", url);
        }

        public static void ShowVIPChat(string webAppId, string config)
        {
            Record("ShowVIPChat", webAppId, config);
        }

        public static void SetFcmToken(string token, bool isVendor)
        {
            Record("SetFcmToken", token, isVendor);
            FcmToken = token;
            FcmIsVendor = isVendor;
        }

        public static void ShowStoreReview()
        {
            Record("ShowStoreReview");
        }
    }
}
