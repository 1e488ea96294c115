// Stand-in for AppLovin MAX's MaxSdkBase: the SDK's shared types (banner position, consent dialog state, SDK configuration, reward) and its callback set-up.
using StandInSupport;
using UnityEngine;

public abstract class MaxSdkBase
{
    public enum BannerPosition
    {
        BottomCenter
    }

    public enum ConsentDialogState
    {
        Unknown,
        Applies,
        DoesNotApply
    }

    public class SdkConfiguration
    {
        // Host side (not MAX's API): the consent dialog state the next SDK start reports, as the
        // AppLovin server would decide it from where the player is. Unknown by default.
        // Host.Reset sets it back to Unknown.
        public static ConsentDialogState HostConsentDialogState = ConsentDialogState.Unknown;

        static SdkConfiguration()
        {
            Host.Resetting += () => HostConsentDialogState = ConsentDialogState.Unknown;
        }

        public ConsentDialogState ConsentDialogState;
    }

    public class Reward
    {
    }

    // Host side (not MAX's API): when true, the next ad load (banner, interstitial or rewarded)
    // fails with "no fill" and the switch turns itself off. Host.Reset sets it back to false.
    public static bool HostFailNextLoad;

    static MaxSdkBase()
    {
        Host.Resetting += () => HostFailNextLoad = false;
    }

    // Readies the object that delivers the SDK's callbacks on the engine's frames.
    protected static void InitCallbacks()
    {
        _ = SdkRunner.Current;
    }
}
