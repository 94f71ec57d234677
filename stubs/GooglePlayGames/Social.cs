// Stand-in for UnityEngine's Social API (engine not available here): the active social platform and its local user.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        // Set by a platform's Activate (e.g. PlayGamesPlatform.Activate()); none is active before.
        public static ISocialPlatform Active { get; set; }

        public static ILocalUser localUser
        {
            get
            {
                if (Active == null)
                {
                    throw new InvalidOperationException("No social platform is active");
                }
                return Active.localUser;
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }

    public interface ILocalUser
    {
        string id { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool, string> callback);
    }
}
