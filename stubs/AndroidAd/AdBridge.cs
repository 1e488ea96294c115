// Stand-in for the game's Android ad class (Java com.game.ads.AdBridge, reached through AndroidJavaClass): banner, interstitial and video ads; a video answers SdkManager by message.
using StandInSupport;
using UnityEngine;

namespace AndroidAd
{
    [AndroidJavaStandIn("com.game.ads.AdBridge")]
    public static class AdBridge
    {
        public static void PlayBannerAd()
        {
            Host.Print("[android-ad] PlayBannerAd");
        }

        public static void RemoveBannerAd()
        {
            Host.Print("[android-ad] RemoveBannerAd");
        }

        public static void PlayInteractionAd()
        {
            Host.Print("[android-ad] PlayInteractionAd");
        }

        // The Java side answers later, by UnitySendMessage to the object named SdkManager:
        // OnRewardADSuccess when the player watched to the end (Host.AdWatched), else OnRewardADFailed.
        public static void PlayVideoAd()
        {
            bool watched = Host.AdWatched;
            Host.Print("[android-ad] PlayVideoAd");
            SdkRunner.NextFrame(() =>
            {
                string answer = watched ? "OnRewardADSuccess" : "OnRewardADFailed";
                Host.Print("[android-ad] " + answer);
                GameObject receiver = GameObject.Find("SdkManager");
                if (receiver == null)
                {
                    Debug.LogError("UnitySendMessage: no object named SdkManager for " + answer);
                    return;
                }
                receiver.SendMessage(answer);
            });
        }
    }
}
