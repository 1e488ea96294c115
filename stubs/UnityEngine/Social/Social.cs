// Stand-in for Unity's Social API (UnityEngine, UnityEngine.SocialPlatforms): a local player who signs in, the leaderboard screen and score reports.
using System;
using StandInSupport;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        // One local player per app run (a fresh, signed-out one after Host.Reset).
        sealed class LocalUser : ILocalUser
        {
            bool signedIn;

            public bool authenticated => signedIn;

            // The local player signs in; the answer comes on the next frame, as the platform's does.
            public void Authenticate(Action<bool> callback)
            {
                Host.Print("[leaderboard] sign in");
                SdkRunner.NextFrame(() =>
                {
                    signedIn = true;
                    if (callback != null)
                    {
                        callback(true);
                    }
                });
            }
        }

        public static ILocalUser localUser => SdkRunner.State<LocalUser>();

        public static void ShowLeaderboardUI()
        {
            Host.Print("[leaderboard] shown");
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Host.Print("[leaderboard] score " + score);
            if (callback != null)
            {
                SdkRunner.NextFrame(() => callback(true));
            }
        }
    }
}
