/*
 * Manages banner, interstitial and rewarded ads through the AppLovin MAX SDK as a singleton that
 * persists across scenes. Awake reads the no-ads purchase flag, Start initializes the SDK once the
 * device is online, and the first GDPR verification event passes consent and starts loading all
 * three formats. SDK callbacks reload ads after they close or fail, and Firebase remote config can
 * replace the interstitial delay and death frequency. Interstitials are gated by
 * willShowInterstitialAd or shown on returning to the app after a long pause. A rewarded ad
 * freezes Time.timeScale until its callbacks restore it and, when a reward is earned, revives the
 * player.
 */
using UnityEngine;

public class AdController : Singleton<AdController>
{
    // Banner Ad
    public int bannerSize;

    // Rewarded Ad
    public bool hasShownRewardedVideo;

    /// <summary>
    /// Every Nth death allows an interstitial in willShowInterstitialAd; the remote config key
    /// int_ad_frequency can replace this value.
    /// </summary>
    int playerDeathAdThreshHold = 4;

    // First Ad
    bool isFirstAdShown = false;

    // Ad Unit ID
    string bannerAdUnitId;
    string interstitialAdUnitId;
    string rewardedAdUnitId;

    /// <summary>
    /// Seconds of TimerManager.AdTimer before an interstitial is allowed; the remote config key
    /// int_ad_delay can override it.
    /// </summary>
    public int maxAdDelay = 15;
    public int appResumeAdTime = 60; //Auto Interstitial trigger if app has been minimized for given seconds
    /// <summary>
    /// Recorded when the app is paused and compared against the current time on resume in
    /// OnApplicationPause.
    /// </summary>
    System.DateTime pauseTime;

    //AppLovin
    string AppLovinMaxSDKKey = "YOUR_APPLOVIN_SDK_KEY";

    //Admob
    string bannerAdUnitId_Google = "YOUR_BANNER_AD_UNIT_ID";
    string interstitialAdUnitId_Google = "YOUR_INTERSTITIAL_AD_UNIT_ID";
    string rewardedAdUnitId_Google = "YOUR_REWARDED_AD_UNIT_ID";

    //Premium user check
    bool isAppLovinInitialized = false;
    /// <summary>
    /// When true, banners are neither created nor shown, interstitials are blocked and resume ads
    /// are skipped; rewarded ads are not gated by it.
    /// </summary>
    [HideInInspector]
    public bool isPremiumUser = false;

    /// <summary>
    /// A stored NoAdsPurchased value of 1 marks the user premium; any other value, including the
    /// default 0, leaves ads on.
    /// </summary>
    void Awake()
    {
        // Check if the user has made the purchase
        if (PlayerPrefs.GetInt("NoAdsPurchased", 0) == 1)
        {
            // The user has purchased the item, so update your game settings or logic
            isPremiumUser = true;
        }

        // Keeps the controller alive across scene loads so the SDK callbacks and the pause timer
        // survive.
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        InitAppLovinMax();
    }

    private void InitAppLovinMax()
    {
        // Only once Unity reports carrier or LAN reachability are the ad unit ids assigned and the
        // SDK initialized; ads are not loaded here, because loading waits for the GDPR event.
        if (isInternetAvailable())
        {
            bannerAdUnitId = bannerAdUnitId_Google;
            interstitialAdUnitId = interstitialAdUnitId_Google;
            rewardedAdUnitId = rewardedAdUnitId_Google;

            MaxSdkAndroid.SetSdkKey(AppLovinMaxSDKKey);
            MaxSdkAndroid.InitializeSdk();
        }
        else
        {
            // Retries once a second until online. Invoke finds the method by name, so renaming
            // InitAppLovinMax would silently stop the retry.
            Invoke("InitAppLovinMax", 1f);
        }
    }

    public bool isInterstitialAvailable()
    {
        if (MaxSdkAndroid.IsInterstitialReady(interstitialAdUnitId))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool isRewardedAvailable()
    {
        if (MaxSdkAndroid.IsRewardedAdReady(rewardedAdUnitId))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    #region Banner

    //Load banner
    public void LoadBanner()
    {
        if (isPremiumUser == false)
        {
            // The banner is created at the bottom centre and is shown later from
            // OnBannerAdLoadedEvent, once the SDK reports it loaded.
            MaxSdkAndroid.CreateBanner(bannerAdUnitId, MaxSdkBase.BannerPosition.BottomCenter);
        }
    }

    //Show banner
    public void ShowBanner()
    {
        MaxSdkAndroid.ShowBanner(bannerAdUnitId);
    }


    //Hide banner
    public void RemoveBannerAd()
    {
        MaxSdkAndroid.HideBanner(bannerAdUnitId);
    }

    #endregion Banner

    #region Interstitial

    //Load Interstitial
    private void LoadInterstitials()
    {
        MaxSdkAndroid.LoadInterstitial(interstitialAdUnitId);
    }

    //Show Interstitial
    public void ShowInterstitial()
    {
        // Does nothing when no interstitial is ready or the user is premium.
        if (MaxSdkAndroid.IsInterstitialReady(interstitialAdUnitId) && isPremiumUser == false)
        {
            MaxSdkAndroid.ShowInterstitial(interstitialAdUnitId);
        }
    }

    #endregion Interstitial

    #region Rewarded Ad

    //Load RewardedVideo
    public void LoadRewardedVideo()
    {
        MaxSdkAndroid.LoadRewardedAd(rewardedAdUnitId);
    }

    //Show RewardedVideo
    public void ShowRewardedVideo()
    {
        if (MaxSdkAndroid.IsRewardedAdReady(rewardedAdUnitId))
        {
            // Freezes gameplay while the ad plays; the dismiss, load-failure and display-failure
            // callbacks each set timeScale back to 1.
            Time.timeScale = 0f;
            MaxSdkAndroid.ShowRewardedAd(rewardedAdUnitId);
        }
    }

    #endregion Rewarded Ad

    //Check of Interstitial Ad appropriate time has come to show Interstitial Ad ?
    public bool willShowInterstitialAd()
    {
        if (isInterstitialAvailable() == true)
        {
            // With maxAdDelay 15 and threshold 4, an AdTimer of 16 passes on time alone, and 8
            // deaths pass because 8 % 4 is 0. Until isFirstAdShown is set, a 10-second timer or
            // exactly 2 deaths also passes; for example, 11 s and 3 deaths returns true once and
            // sets the flag. The flag is set only in that branch.
            if (TimerManager.Instance.AdTimer >= maxAdDelay || (Singleton<AppController>.Instance.totalDeathCount % playerDeathAdThreshHold == 0))
            {
                return true;
            }
            else if(isFirstAdShown == false)
            {
                if(TimerManager.Instance.AdTimer >= 10f || (Singleton<AppController>.Instance.totalDeathCount == 2))
                {
                    isFirstAdShown = true;
                    return true;
                }
            }
        }

        return false;
    }

    #region AppLovin Max

    /// <summary>
    /// Subscribes to the consent, remote config and SDK events; OnDisable removes the same
    /// handlers, so a disabled controller receives no callbacks.
    /// </summary>
    void OnEnable()
    {
        GDPRConsentManager.OnGDPRVerified += OnGDPRVerifiedEvent;
        FirebaseController.OnFirebaseRemoteConfigServiceReady += OnFirebaseRemoteConfigServiceReadyEvent;

        // Banner Events
        MaxSdkCallbacks.OnBannerAdLoadedEvent += OnBannerAdLoadedEvent;
        MaxSdkCallbacks.OnBannerAdLoadFailedEvent += OnBannerAdLoadFailedEvent;
        
        // Interstitial Events
        MaxSdkCallbacks.OnInterstitialLoadedEvent += OnInterstitialLoadedEvent;
        MaxSdkCallbacks.OnInterstitialLoadFailedEvent += OnInterstitialFailedEvent;
        MaxSdkCallbacks.OnInterstitialAdFailedToDisplayEvent += InterstitialFailedToDisplayEvent;
        MaxSdkCallbacks.OnInterstitialHiddenEvent += OnInterstitialDismissedEvent;

        // Rewarded Video Events
        MaxSdkCallbacks.OnRewardedAdLoadedEvent += OnRewardedAdLoadedEvent;
        MaxSdkCallbacks.OnRewardedAdHiddenEvent += OnRewardedAdDismissedEvent;
        MaxSdkCallbacks.OnRewardedAdLoadFailedEvent += OnRewardedAdFailedEvent;
        MaxSdkCallbacks.OnRewardedAdFailedToDisplayEvent += RewardedAdFailedToDisplayEvent;
        MaxSdkCallbacks.OnRewardedAdReceivedRewardEvent += OnRewardedAdReceivedRewardEvent;
    }

    void OnDisable()
    {
        GDPRConsentManager.OnGDPRVerified -= OnGDPRVerifiedEvent;
        FirebaseController.OnFirebaseRemoteConfigServiceReady -= OnFirebaseRemoteConfigServiceReadyEvent;

        // Banner Events
        MaxSdkCallbacks.OnBannerAdLoadedEvent -= OnBannerAdLoadedEvent;
        MaxSdkCallbacks.OnBannerAdLoadFailedEvent -= OnBannerAdLoadFailedEvent;

        // Interstitial Events
        MaxSdkCallbacks.OnInterstitialLoadedEvent -= OnInterstitialLoadedEvent;
        MaxSdkCallbacks.OnInterstitialLoadFailedEvent -= OnInterstitialFailedEvent;
        MaxSdkCallbacks.OnInterstitialAdFailedToDisplayEvent -= InterstitialFailedToDisplayEvent;
        MaxSdkCallbacks.OnInterstitialHiddenEvent -= OnInterstitialDismissedEvent;

        // Rewarded Video Events
        MaxSdkCallbacks.OnRewardedAdLoadedEvent -= OnRewardedAdLoadedEvent;
        MaxSdkCallbacks.OnRewardedAdHiddenEvent -= OnRewardedAdDismissedEvent;
        MaxSdkCallbacks.OnRewardedAdLoadFailedEvent -= OnRewardedAdFailedEvent;
        MaxSdkCallbacks.OnRewardedAdFailedToDisplayEvent -= RewardedAdFailedToDisplayEvent;
        MaxSdkCallbacks.OnRewardedAdReceivedRewardEvent -= OnRewardedAdReceivedRewardEvent;
    }

    void OnGDPRVerifiedEvent(bool status)
    {
        if (status == true)
        {
            MaxSdkAndroid.SetHasUserConsent(true);
        }
        else
        {
            MaxSdkAndroid.SetHasUserConsent(false);
        }

        // Only the first verification starts loading; later events just update consent.
        if(isAppLovinInitialized == false)
        {

            LoadBanner();
            LoadInterstitials();
            LoadRewardedVideo();
            isAppLovinInitialized = true;

        }
    }

    void OnFirebaseRemoteConfigServiceReadyEvent()
    {
        // The current values act as defaults when a key is missing, and the long results are cast
        // to int.
        maxAdDelay = (int)FirebaseController.remoteConfig.GetLong("int_ad_delay", maxAdDelay);

        playerDeathAdThreshHold = (int)FirebaseController.remoteConfig.GetLong("int_ad_frequency", playerDeathAdThreshHold);
    }

    #region Banner Callback

    void OnBannerAdLoadedEvent(string adUnitId)
    {
        // Banner Ad is ready to be shown.
        if (isPremiumUser == false)
        {
            ShowBanner();
        }
    }

    void OnBannerAdLoadFailedEvent(string adUnitId, int errorCode)
    {
        // Banner Ad Fail to Load | Next load auto takes care of loading a new ad. 
    }
    #endregion Banner Callback

    void OnAdClickedEvent(string adUnitId)
    {
        // Ad clicked. 
    }

    void OnAdExpandedEvent(string adUnitId)
    {
        // Banner expanded.
    }

    void OnAdCollapsedEvent(string adUnitId)
    {
        // Banner Collapsed.
    }

    #region Interstitial Callback

    void OnInterstitialLoadedEvent(string adUnitId)
    {
        // Interstitial Ad is ready to be shown.
    }

    void OnInterstitialFailedEvent(string adUnitId, int errorCode)
    {
        // Interstitial Ad Failed to load                

        Time.timeScale = 1f;
        // timeScale is set to 1 first because Invoke delays count scaled time and would never
        // elapse at 0; the load is then retried after 2 seconds.
        Invoke("LoadInterstitials", 2.0f);
    }

    void OnInterstitialShownEvent(string adUnitId)
    {
        // Interstitial Ad Displayed Successfully
    }

    void OnInterstitialClickedEvent(string adUnitId)
    {
        // Interstitial Ad is clicked
    }

    void OnInterstitialDismissedEvent(string adUnitId)
    {
        // Interstitial Ad is Dismissed & Closed | Load a new ad. 
        LoadInterstitials();

        //After Dismissing Interstitial , Ad will not show untill after maxAdDelay 
        TimerManager.Instance.AdTimer = 0;
    }

    void InterstitialFailedToDisplayEvent(string adUnitId, int errorCode)
    {
        // Interstitial Ad failed to display | Load a new ad. 
        LoadInterstitials();
    }
    #endregion Interstitial Callback

    #region RewardedAds Callback
    void OnRewardedAdLoadedEvent(string adUnitId)
    {
        // Rewarded video is ready to be shown
    }

    void OnRewardedAdDismissedEvent(string adUnitId)
    {
        // Time is restored before the Invoke so that the 0.5 s delay can elapse; if the reward
        // event has set isRescue by then, the delayed check performs the revive.
        Time.timeScale = 1f;
        LoadRewardedVideo();
        Invoke("checkForSecondChanceDissmmissed", 0.5f);
    }

    void OnRewardedAdFailedEvent(string adUnitId, int errorCode)
    {
        Time.timeScale = 1f;
        // Retries the rewarded load after 2 seconds, once time is running again.
        Invoke("LoadRewardedVideo", 2.0f);
    }

    void RewardedAdFailedToDisplayEvent(string adUnitId, int errorCode)
    {
        Time.timeScale = 1f;
        LoadRewardedVideo();
        // Ad Failed to Display
    }

    void OnRewardedAdReceivedRewardEvent(string adUnitId, MaxSdkBase.Reward reward)
    {
        // Ad was displayed and user should receive a reward for watching the video
        hasShownRewardedVideo = true;
        // Marks the revive as earned; checkForSecondChanceDissmmissed consumes it after the ad
        // closes.
        GameController.isRescue = true;
        // The revive countdown stops now, or it could run out in the 0.5 s before the revive.
        FindObjectOfType<MenuController>().StopRevive();
        // hasShownRewardedVideo stays true for this scaled-time delay, so returning to the app
        // straight after a rewarded ad shows no resume interstitial.
        Invoke("ActivateOnResumeInterstitial", 2.0f);
    }

    void checkForSecondChanceDissmmissed()
    {
        // Clearing the flag first makes a repeated call do nothing, so the Revive coroutine starts
        // once per reward, on the GameController found in the scene.
        if (GameController.isRescue)
        {
            GameController.isRescue = false;
            FindObjectOfType<MenuController>().HideRevive();
            GameController gameController = FindObjectOfType<GameController>();
            gameController.StartCoroutine(gameController.Revive());
        }
    }

    void ActivateOnResumeInterstitial()
    {
        hasShownRewardedVideo= false;
    }

    //Call on OnResume
    void OnApplicationPause(bool pauseStatus) {
        // Premium users skip both recording the pause time and checking it.
        if (isPremiumUser == false)
        {
            if (pauseStatus)
            {
                pauseTime = System.DateTime.Now;

            }
            else
            {
                // With appResumeAdTime 60, a 90-second absence gives 90 and shows an interstitial
                // if one is ready and no recent reward is pending; a 45-second absence shows
                // nothing.
                var totalTimeElapsed = (int)(System.DateTime.Now - pauseTime).TotalSeconds;

                if (totalTimeElapsed >= appResumeAdTime && isInterstitialAvailable() == true && hasShownRewardedVideo == false)
                { 
                    ShowInterstitial(); 
                }
            }
        }
    }
    #endregion RewardedAds Callback

    #endregion AppLovin Max

    #region General

    public bool isInternetAvailable()
    {
        bool isAvailable = false;
        // NotReachable is the only other value, so this returns false only when Unity reports no
        // network route.
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork
          || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            isAvailable = true;
        }

        return isAvailable;
    }
    #endregion
}
