// Stand-in for the Google Play Games plug-in: signs in only an account the host registered, keeps achievements and a video client.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Video;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;
        readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();
        readonly PlayGamesLocalUser user;

        PlayGamesPlatform(PlayGamesClientConfiguration config)
        {
            Configuration = config ?? new PlayGamesClientConfiguration.Builder().Build();
            user = new PlayGamesLocalUser(this);
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform(null);
                }
                return instance;
            }
        }

        public static bool DebugLogEnabled { get; set; }

        // Host side: the account a sign-in gets (null: none, sign-in fails), and call counts.
        public static string RegisteredUserId { get; private set; }
        public static string RegisteredIdToken { get; private set; }
        public static int AuthenticateCalls { get; internal set; }
        public static int SignOutCalls { get; private set; }

        public static void RegisterAccount(string userId, string idToken)
        {
            RegisteredUserId = userId;
            RegisteredIdToken = idToken;
        }

        public static void RegisterAchievement(string id, bool unlocked)
        {
            Instance.achievements[id] = new Achievement { Id = id, IsUnlocked = unlocked };
        }

        // Host side: forgets the instance, the account, the counts and Social.Active.
        public static void Reset()
        {
            instance = null;
            RegisteredUserId = null;
            RegisteredIdToken = null;
            AuthenticateCalls = 0;
            SignOutCalls = 0;
            DebugLogEnabled = false;
            UnityEngine.Social.Active = null;
        }

        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
            Instance.Configuration = config;
        }

        public static PlayGamesPlatform Activate()
        {
            UnityEngine.Social.Active = Instance;
            return Instance;
        }

        public PlayGamesClientConfiguration Configuration { get; private set; }

        public ILocalUser localUser
        {
            get { return user; }
        }

        public VideoClient Video { get; } = new VideoClient();

        // The signed-in player's id, null when nobody is signed in.
        public string GetUserId()
        {
            return user.id;
        }

        public void SignOut()
        {
            SignOutCalls++;
            user.SignOut();
        }

        // Achievements do not need a sign-in here; an unknown id gives null.
        public Achievement GetAchievement(string achievementId)
        {
            Achievement a;
            return achievementId != null && achievements.TryGetValue(achievementId, out a) ? a : null;
        }

        public void UnlockAchievement(string achievementId, Action<bool> callback)
        {
            Achievement a = GetAchievement(achievementId);
            if (a != null)
            {
                a.IsUnlocked = true;
            }
            if (callback != null)
            {
                callback(a != null);
            }
        }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        public const string NoAccountCode = "SIGN_IN_FAILED: no account registered";
        readonly PlayGamesPlatform platform;
        string token;

        internal PlayGamesLocalUser(PlayGamesPlatform platform)
        {
            this.platform = platform;
        }

        public string id { get; private set; }

        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool, string> callback)
        {
            PlayGamesPlatform.AuthenticateCalls++;
            authenticated = PlayGamesPlatform.RegisteredUserId != null;
            id = PlayGamesPlatform.RegisteredUserId;
            token = PlayGamesPlatform.RegisteredIdToken;
            if (PlayGamesPlatform.DebugLogEnabled)
            {
                UnityEngine.Debug.Log("[PlayGames] Authenticate: " + (authenticated ? id : NoAccountCode));
            }
            if (callback != null)
            {
                callback(authenticated, authenticated ? string.Empty : NoAccountCode);
            }
        }

        // The account's id token; null unless signed in with a configuration that requested it.
        public string GetIdToken()
        {
            return authenticated && platform.Configuration.IsRequestingIdToken ? token : null;
        }

        internal void SignOut()
        {
            authenticated = false;
            id = null;
            token = null;
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public class Achievement
    {
        public string Id { get; set; }
        public bool IsUnlocked { get; set; }
    }

    public class PlayGamesClientConfiguration
    {
        public bool IsRequestingEmail { get; private set; }
        public bool IsRequestingAuthCode { get; private set; }
        public bool IsForcingRefresh { get; private set; }
        public bool IsRequestingIdToken { get; private set; }

        public class Builder
        {
            readonly PlayGamesClientConfiguration config = new PlayGamesClientConfiguration();

            public Builder RequestEmail()
            {
                config.IsRequestingEmail = true;
                return this;
            }

            public Builder RequestServerAuthCode(bool forceRefresh)
            {
                config.IsRequestingAuthCode = true;
                config.IsForcingRefresh = forceRefresh;
                return this;
            }

            public Builder RequestIdToken()
            {
                config.IsRequestingIdToken = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return config;
            }
        }
    }
}

namespace GooglePlayGames.BasicApi.Video
{
    // Screen capture: the host says whether the device supports it; each capture shown is counted.
    public class VideoClient
    {
        public bool CaptureSupported { get; set; }
        public int CapturesShown { get; private set; }

        public bool IsCaptureSupported()
        {
            return CaptureSupported;
        }

        public void ShowCaptureOverlay()
        {
            if (!CaptureSupported)
            {
                UnityEngine.Debug.LogWarning("[PlayGames] video capture is not supported on this device");
                return;
            }
            CapturesShown++;
        }
    }
}
