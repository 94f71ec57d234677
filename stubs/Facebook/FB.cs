// Stand-in for the Facebook Unity SDK: logs in only an account the host registered and records the app events it is given.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
    }

    public interface ILoginResult
    {
        string Error { get; }
        bool Cancelled { get; }
        AccessToken AccessToken { get; }
    }

    class LoginResult : ILoginResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
    }

    public class FBLoggedEvent
    {
        public string Name;
        public float? Value;
        public string Currency;
        public Dictionary<string, object> Parameters;
    }

    public static class AppEventName
    {
        public const string CompletedRegistration = "fb_mobile_complete_registration";
        public const string AchievedLevel = "fb_mobile_level_achieved";
    }

    public static class AppEventParameterName
    {
        public const string RegistrationMethod = "fb_registration_method";
        public const string Level = "fb_level";
        public const string ContentID = "fb_content_id";
    }

    public static class FB
    {
        public const string NoAccountError = "Login failed: no account registered";
        static AccessToken account;
        static AccessToken current;

        // Host side: recorded events and purchases (Name "purchase").
        public static List<FBLoggedEvent> Events { get; } = new List<FBLoggedEvent>();

        public static void RegisterAccount(string userId, string token)
        {
            account = userId == null ? null : new AccessToken(token, userId);
        }

        public static void Reset()
        {
            account = null;
            current = null;
            Events.Clear();
        }

        public static bool IsLoggedIn
        {
            get { return current != null; }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            current = account;
            LoginResult result = new LoginResult { AccessToken = current, Error = current == null ? NoAccountError : null };
            if (callback != null)
            {
                callback(result);
            }
        }

        public static void LogOut()
        {
            current = null;
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Events.Add(new FBLoggedEvent { Name = logEvent, Value = valueToSum, Parameters = parameters });
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Events.Add(new FBLoggedEvent { Name = "purchase", Value = logPurchase, Currency = currency, Parameters = parameters });
        }
    }
}
