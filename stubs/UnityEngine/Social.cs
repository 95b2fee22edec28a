// Stand-in for UnityEngine.Social: a plain local player (no platform service behind it).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private sealed class LocalUser : ILocalUser
        {
            public string id
            {
                get { return "local"; }
            }

            public string userName
            {
                get { return "Player"; }
            }

            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                // Authentication always succeeds at once, inside this call; Unity hands it to the
                // active social platform, which can fail.
                authenticated = true;
                callback(true);
            }
        }

        private static readonly ILocalUser s_localUser = new LocalUser();

        public static ILocalUser localUser
        {
            get { return s_localUser; }
        }
    }
}
