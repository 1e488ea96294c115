// Stand-in for the Facebook SDK (Facebook.Unity): FB.Init, IsInitialized and ActivateApp.
using StandInSupport;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        sealed class FbState
        {
            internal bool initialized;
        }

        static FbState State => SdkRunner.State<FbState>();

        public static bool IsInitialized => State.initialized;

        // The SDK is ready at once; onInitComplete hears it on the next frame, as the native side
        // answers. onHideUnity would hear of a Facebook screen covering the game; none is shown here.
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            Host.Print("[facebook] init");
            State.initialized = true;
            if (onInitComplete != null)
            {
                SdkRunner.NextFrame(() => onInitComplete());
            }
        }

        public static void ActivateApp()
        {
            if (!IsInitialized)
            {
                Debug.LogError("FB.ActivateApp: FB.Init has not been called");
                return;
            }
            Host.Print("[facebook] activate app");
        }
    }
}
