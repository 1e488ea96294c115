// Stand-in for the Umeng analytics SDK (Umeng): session start with app key and channel, pause, resume and process end, printed one line each.
using UnityEngine;

namespace Umeng
{
    public class Analytics
    {
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            Host.Print("[umeng] start " + appKey + " " + channelId);
        }

        public static void onPause()
        {
            Host.Print("[umeng] pause");
        }

        public static void onResume()
        {
            Host.Print("[umeng] resume");
        }

        public static void onKillProcess()
        {
            Host.Print("[umeng] kill process");
        }
    }
}
