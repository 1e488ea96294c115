// Stand-in for AppLovin MAX's MaxSdkAndroid: SDK start, consent, banner, interstitial and rewarded calls; answers come as MaxSdkCallbacks events on a later frame.
using System.Collections.Generic;
using StandInSupport;
using UnityEngine;

public class MaxSdkAndroid : MaxSdkBase
{
    // What the SDK holds during one app run.
    internal sealed class AdState
    {
        internal string sdkKey;
        internal readonly HashSet<string> readyInterstitials = new HashSet<string>();
        internal readonly HashSet<string> readyRewarded = new HashSet<string>();
    }

    // MAX's "no fill" error code, given when the host makes a load fail.
    const int NoFillErrorCode = 204;
    // Showing an ad that is not loaded.
    const int NotReadyErrorCode = -24;

    static AdState State => SdkRunner.State<AdState>();

    public static void SetSdkKey(string sdkKey)
    {
        State.sdkKey = sdkKey;
        Host.Print("[ad] sdk key " + sdkKey);
    }

    public static void InitializeSdk()
    {
        Host.Print("[ad] initialize sdk " + State.sdkKey);
        // The consent dialog state is the host's choice at the time of the start.
        SdkConfiguration configuration = new SdkConfiguration();
        configuration.ConsentDialogState = SdkConfiguration.HostConsentDialogState;
        SdkRunner.NextFrame(() => MaxSdkCallbacks.SdkInitialized(configuration));
    }

    public static void SetHasUserConsent(bool hasUserConsent)
    {
        Host.Print("[ad] user consent " + (hasUserConsent ? "true" : "false"));
    }

    public static void CreateBanner(string adUnitId, BannerPosition bannerPosition)
    {
        Host.Print("[ad] banner created " + bannerPosition);
        Load("banner", adUnitId, () => MaxSdkCallbacks.BannerLoaded(adUnitId), code => MaxSdkCallbacks.BannerLoadFailed(adUnitId, code));
    }

    public static void ShowBanner(string adUnitId)
    {
        Host.Print("[ad] banner shown");
    }

    public static void HideBanner(string adUnitId)
    {
        Host.Print("[ad] banner hidden");
    }

    public static void LoadInterstitial(string adUnitId)
    {
        Host.Print("[ad] interstitial load");
        Load("interstitial", adUnitId, () =>
        {
            State.readyInterstitials.Add(adUnitId);
            MaxSdkCallbacks.InterstitialLoaded(adUnitId);
        }, code => MaxSdkCallbacks.InterstitialLoadFailed(adUnitId, code));
    }

    public static bool IsInterstitialReady(string adUnitId)
    {
        return State.readyInterstitials.Contains(adUnitId);
    }

    public static void ShowInterstitial(string adUnitId)
    {
        if (!State.readyInterstitials.Remove(adUnitId))
        {
            Host.Print("[ad] interstitial not ready");
            SdkRunner.NextFrame(() => MaxSdkCallbacks.InterstitialFailedToDisplay(adUnitId, NotReadyErrorCode));
            return;
        }
        Host.Print("[ad] interstitial shown");
        // The player closes it; the next frame hears that it is hidden.
        SdkRunner.NextFrame(() => MaxSdkCallbacks.InterstitialHidden(adUnitId));
    }

    public static void LoadRewardedAd(string adUnitId)
    {
        Host.Print("[ad] rewarded load");
        Load("rewarded", adUnitId, () =>
        {
            State.readyRewarded.Add(adUnitId);
            MaxSdkCallbacks.RewardedLoaded(adUnitId);
        }, code => MaxSdkCallbacks.RewardedLoadFailed(adUnitId, code));
    }

    public static bool IsRewardedAdReady(string adUnitId)
    {
        return State.readyRewarded.Contains(adUnitId);
    }

    public static void ShowRewardedAd(string adUnitId)
    {
        if (!State.readyRewarded.Remove(adUnitId))
        {
            Host.Print("[ad] rewarded not ready");
            SdkRunner.NextFrame(() => MaxSdkCallbacks.RewardedFailedToDisplay(adUnitId, NotReadyErrorCode));
            return;
        }
        // How this video ends is the host's choice when it starts (Host.AdWatched).
        bool watched = Host.AdWatched;
        Host.Print("[ad] rewarded shown");
        SdkRunner.NextFrame(() =>
        {
            if (watched)
            {
                Host.Print("[ad] rewarded watched");
                MaxSdkCallbacks.RewardedReceivedReward(adUnitId, new Reward());
            }
            else
            {
                Host.Print("[ad] rewarded skipped");
            }
            MaxSdkCallbacks.RewardedHidden(adUnitId);
        });
    }

    // A load answers on the next frame: loaded, or failed when the host asked for it.
    static void Load(string kind, string adUnitId, System.Action loaded, System.Action<int> failed)
    {
        bool fail = HostFailNextLoad;
        HostFailNextLoad = false;
        SdkRunner.NextFrame(() =>
        {
            if (fail)
            {
                Host.Print("[ad] " + kind + " load failed");
                failed(NoFillErrorCode);
            }
            else
            {
                loaded();
            }
        });
    }
}
