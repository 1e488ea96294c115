// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): progression events and the session end, printed one line each.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Start,
        Complete,
        Fail
    }

    public static class GameAnalytics
    {
        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
        {
            Host.Print("[analytics] progression " + progressionStatus + " " + progression01 + " " + progression02);
        }

        public static void EndSession()
        {
            Host.Print("[analytics] end session");
        }
    }
}
