// Stand-in for AppLovin MAX's MaxSdkCallbacks: the SDK events the game subscribes to, raised by the MaxSdkAndroid stand-in.
using System;
using UnityEngine;

public static class MaxSdkCallbacks
{
    public static event Action<MaxSdkBase.SdkConfiguration> OnSdkInitializedEvent;

    public static event Action<string> OnBannerAdLoadedEvent;
    public static event Action<string, int> OnBannerAdLoadFailedEvent;

    public static event Action<string> OnInterstitialLoadedEvent;
    public static event Action<string, int> OnInterstitialLoadFailedEvent;
    public static event Action<string, int> OnInterstitialAdFailedToDisplayEvent;
    public static event Action<string> OnInterstitialHiddenEvent;

    public static event Action<string> OnRewardedAdLoadedEvent;
    public static event Action<string, int> OnRewardedAdLoadFailedEvent;
    public static event Action<string, int> OnRewardedAdFailedToDisplayEvent;
    public static event Action<string, MaxSdkBase.Reward> OnRewardedAdReceivedRewardEvent;
    public static event Action<string> OnRewardedAdHiddenEvent;

    // A Host.Reset ends the app run: its subscribers are gone.
    static MaxSdkCallbacks()
    {
        // Clearing every event on reset has no counterpart in AppLovin MAX, whose static events
        // keep their subscribers for the whole app run.
        Host.Resetting += () =>
        {
            OnSdkInitializedEvent = null;
            OnBannerAdLoadedEvent = null;
            OnBannerAdLoadFailedEvent = null;
            OnInterstitialLoadedEvent = null;
            OnInterstitialLoadFailedEvent = null;
            OnInterstitialAdFailedToDisplayEvent = null;
            OnInterstitialHiddenEvent = null;
            OnRewardedAdLoadedEvent = null;
            OnRewardedAdLoadFailedEvent = null;
            OnRewardedAdFailedToDisplayEvent = null;
            OnRewardedAdReceivedRewardEvent = null;
            OnRewardedAdHiddenEvent = null;
        };
    }

    internal static void SdkInitialized(MaxSdkBase.SdkConfiguration configuration)
    {
        OnSdkInitializedEvent?.Invoke(configuration);
    }

    internal static void BannerLoaded(string adUnitId)
    {
        OnBannerAdLoadedEvent?.Invoke(adUnitId);
    }

    internal static void BannerLoadFailed(string adUnitId, int errorCode)
    {
        OnBannerAdLoadFailedEvent?.Invoke(adUnitId, errorCode);
    }

    internal static void InterstitialLoaded(string adUnitId)
    {
        OnInterstitialLoadedEvent?.Invoke(adUnitId);
    }

    internal static void InterstitialLoadFailed(string adUnitId, int errorCode)
    {
        OnInterstitialLoadFailedEvent?.Invoke(adUnitId, errorCode);
    }

    internal static void InterstitialFailedToDisplay(string adUnitId, int errorCode)
    {
        OnInterstitialAdFailedToDisplayEvent?.Invoke(adUnitId, errorCode);
    }

    internal static void InterstitialHidden(string adUnitId)
    {
        OnInterstitialHiddenEvent?.Invoke(adUnitId);
    }

    internal static void RewardedLoaded(string adUnitId)
    {
        OnRewardedAdLoadedEvent?.Invoke(adUnitId);
    }

    internal static void RewardedLoadFailed(string adUnitId, int errorCode)
    {
        OnRewardedAdLoadFailedEvent?.Invoke(adUnitId, errorCode);
    }

    internal static void RewardedFailedToDisplay(string adUnitId, int errorCode)
    {
        OnRewardedAdFailedToDisplayEvent?.Invoke(adUnitId, errorCode);
    }

    internal static void RewardedReceivedReward(string adUnitId, MaxSdkBase.Reward reward)
    {
        OnRewardedAdReceivedRewardEvent?.Invoke(adUnitId, reward);
    }

    internal static void RewardedHidden(string adUnitId)
    {
        OnRewardedAdHiddenEvent?.Invoke(adUnitId);
    }
}
