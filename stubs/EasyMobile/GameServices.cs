// Stand-in for EasyMobile's GameServices sign-in: Init signs in a local player and always
// succeeds (UserLoginSucceeded), answering on the next frame as a platform sign-in answers later;
// UserLoginFailed is never raised. The player itself is
// UnityEngine's Social.localUser. GameServices.SavedGames is in SavedGames.cs.
using System;

using UnityEngine;

namespace EasyMobile
{
    public static partial class GameServices
    {
        public static event Action UserLoginSucceeded;
        public static event Action UserLoginFailed;

        private static bool s_initialized;

        public static void Init()
        {
            if (s_initialized)
            {
                Debug.Log("GameServices: the user is already signed in.");
                return;
            }

            EngineLoop.RunNextFrame(() =>
            {
                s_initialized = true;
                if (UserLoginSucceeded != null)
                {
                    UserLoginSucceeded();
                }
            });
        }

        public static bool IsInitialized()
        {
            return s_initialized;
        }
    }
}
