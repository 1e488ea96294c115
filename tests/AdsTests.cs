/*
 * Plays the game through Play sessions driven by text commands, then checks the printed log and
 * component fields for ads, remote config, the ad timer, settings and the Android ad calls. Each
 * test disposes its own Play at the end of a using. A first JSON argument sets starting values
 * such as lvlcn or NoAdsPurchased, and further strings pass options like --remote-config or
 * --settings. Do runs its commands in order and returns their output, which the asserts search for
 * bracketed tags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class AdsTests
{
    /// <summary>
    /// Starting value lvlcn 3; the tests that look for the Revive and Double buttons or for
    /// round-end ads start from it.
    /// </summary>
    const string Level3 = "{\"lvlcn\": 3}";

    /// <summary>
    /// Each call writes a new file in the temp folder, named by a dashless Guid, so tests running
    /// side by side never read each other's config.
    /// </summary>
    static string RemoteFile(string json)
    {
        string file = Path.Combine(Path.GetTempPath(), "rc-" + Guid.NewGuid().ToString("N") + ".json");
        File.WriteAllText(file, json);
        return file;
    }

    // A round of 4 s (over the revive threshold of platforms), then steered off: the after-round screen.
    static string Die(Play play)
    {
        string o = play.Do("click SignCloseButton", "click StartButton", "press", "wait 4", "move 300");
        // Polls one second at a time, for up to 20 s more, until ContinueButton appears; if it
        // never does, the last output is returned and the caller's assert fails.
        for (int i = 0; i < 20 && !o.Contains("ContinueButton"); i++)
        {
            o = play.Do("wait 1", "show");
        }
        return o;
    }

    [Fact]
    public void WithoutInternetMaxRetriesEverySecondAndStartsOnceOnline()
    {
        using Play play = new Play();
        // Six seconds offline: the SDK must not start, yet InitAppLovinMax must still be scheduled
        // for another try.
        string offline = play.Do("net off", "wait 6");
        Assert.DoesNotContain("[ad] initialize sdk", offline);
        Assert.True(play.Find<AdController>().IsInvoking("InitAppLovinMax"));
        string online = play.Do("net on", "wait 1.2");
        Assert.Contains("[ad] initialize sdk", online);
        Assert.Contains("[ad] banner shown", online);
    }

    [Fact]
    public void AfterConsentTheBannerLoadsAndShowsButNotForAPremiumPlayer()
    {
        using (Play play = new Play())
        {
            string home = play.Home();
            Assert.Contains("[ad] user consent true", home);
            Assert.Contains("[ad] banner created", home);
            Assert.Contains("[ad] banner shown", home);
        }
        using (Play premium = new Play("{\"NoAdsPurchased\": 1}"))
        {
            string home = premium.Home();
            Assert.Contains("[ad] interstitial load", home);
            Assert.DoesNotContain("[ad] banner", home);
        }
    }

    [Fact]
    public void InterstitialCadenceFollowsTimerDeathsAndTheOneEarlyAd()
    {
        using Play play = new Play(null, "--remote-config", RemoteFile("{\"int_ad_delay\": 30, \"int_ad_frequency\": 3}"));
        play.Home();
        AppController app = play.Find<AppController>();
        TimerManager timer = play.Find<TimerManager>();
        // Sets the death count and the ad timer, asks for an interstitial and reports whether one
        // showed; the two extra frames let whatever the show started run before the next case.
        bool Shows(int deaths, float adTimer)
        {
            app.totalDeathCount = deaths;
            timer.AdTimer = adTimer;
            bool shown = play.Do("send MenuController ShowInterstitial", "frames 2").Contains("[ad] interstitial shown");
            play.Do("frames 2");
            return shown;
        }
        // With frequency 3 and delay 30: 3 deaths show at only 7 s, 1 death at 0 s does not, 2
        // deaths show once but not a second time, and 30 s shows even at 1 death.
        Assert.True(Shows(3, 7));
        Assert.Equal(0, timer.AdTimer);         // a shown ad reloads and restarts the timer
        Assert.False(Shows(1, 0));
        Assert.True(Shows(2, 0));               // the one early ad
        Assert.False(Shows(2, 0));
        Assert.True(Shows(1, 30));
        // Not loaded: nothing shows; the failed load retries after 2 s.
        MaxSdkBase.HostFailNextLoad = true;
        // The ad shown here was loaded earlier; the load after it fails, so the next request finds
        // nothing until the retry.
        Assert.True(Shows(6, 0));
        Assert.False(Shows(6, 0));
        string retry = play.Do("wait 2.1");
        Assert.Contains("[ad] interstitial load", retry);
        Assert.True(Shows(6, 0));
    }

    [Fact]
    public void RemoteConfigSetsTheAdCadenceAndAMissingKeyKeepsTheDefault()
    {
        using (Play play = new Play(null, "--remote-config", RemoteFile("{\"int_ad_delay\": 42}")))
        {
            string home = play.Home();
            Assert.Contains("[firebase] remote config activated 1 values", home);
            AdController ads = play.Find<AdController>();
            Assert.True(play.Find<RemoteConfig>().isSeviceReady);
            Assert.Equal(42, ads.maxAdDelay);
            // Only int_ad_delay came from the file, so this keeps its default of 4.
            Assert.Equal(4, (int)Kit.Get(ads, "playerDeathAdThreshHold"));
            Assert.Equal("dflt", FirebaseController.remoteConfig.GetString("missing", "dflt"));
        }
        using (Play none = new Play())
        {
            none.Home();
            Assert.Equal(15, none.Find<AdController>().maxAdDelay);
        }
    }

    [Fact]
    public void ARewardedVideoPausesTheGameAndEveryEndRestoresIt()
    {
        using Play play = new Play(Level3);
        play.Home();
        Assert.Contains("ReviveButton", Die(play));
        // 'ad watch' makes the next video end as watched; the revive must leave the time scale
        // back at 1.
        string revive = play.Do("ad watch", "click ReviveButton", "wait 1");
        Assert.Contains("[ad] rewarded watched", revive);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(play.Find<AdController>().hasShownRewardedVideo);

        AdController ads = play.Find<AdController>();
        play.Do("ad skip", "wait 1");
        // Called directly, the video pauses time at once; the skip answer two frames later must
        // restore it.
        ads.ShowRewardedVideo();
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("[ad] rewarded skipped", play.Do("frames 2"));
        Assert.Equal(1f, Time.timeScale);
        // A failed load while paused restores the time too, and retries after 2 s.
        play.Do("frames 2");
        MaxSdkBase.HostFailNextLoad = true;
        Time.timeScale = 0f;
        ads.LoadRewardedVideo();
        Assert.Contains("[ad] rewarded load failed", play.Do("frames 2"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("[ad] rewarded load", play.Do("wait 2.1"));
        Assert.True(ads.isRewardedAvailable());
    }

    [Fact]
    public void ComingBackAfterAppResumeAdTimeShowsAnInterstitialUnlessARewardWasJustGranted()
    {
        using Play play = new Play(Level3);
        play.Home();
        AdController ads = play.Find<AdController>();
        // Backdates pauseTime by the given seconds instead of waiting, then resumes and gives the
        // app three frames to react.
        string Away(double seconds)
        {
            play.Do("pause");
            Kit.Set(ads, "pauseTime", DateTime.Now.AddSeconds(-seconds));
            return play.Do("resume", "frames 3");
        }
        // 59 s away shows nothing and 61 s shows an interstitial, so the limit lies between them.
        Assert.DoesNotContain("[ad] interstitial shown", Away(59));
        Assert.Contains("[ad] interstitial shown", Away(61));
        Assert.Contains("ReviveButton", Die(play));
        Assert.Contains("[ad] rewarded watched", play.Do("ad watch", "click ReviveButton", "frames 2"));
        Assert.DoesNotContain("[ad] interstitial shown", Away(61));
        // After 2.1 s of play, the same 61 s absence shows an ad again.
        play.Do("wait 2.1");
        Assert.Contains("[ad] interstitial shown", Away(61));
    }

    [Fact]
    public void TimerManagerSurvivesSceneLoadsAndCountsGameplaySecondsOnly()
    {
        using Play play = new Play(Level3);
        play.Home();
        TimerManager timer = play.Find<TimerManager>();
        // Five seconds on the home screen add nothing, because only play time counts.
        play.Do("wait 5");
        Assert.Equal(0, timer.AdTimer);
        play.Do("click StartButton", "press", "wait 3.5");
        Assert.InRange(timer.AdTimer, 3, 4);
        // 3.5 s of play must leave a whole number between 3 and 4, so the timer steps in whole
        // seconds.
        Assert.Equal(Math.Floor(timer.AdTimer), timer.AdTimer);
        float before = timer.AdTimer;
        MenuController menu = play.Find<MenuController>();
        // Reloading the scene replaces the menu but must keep a single TimerManager, the same
        // instance, with no errors and without resetting its count.
        SceneManager.LoadSceneAsync("MainScene");
        play.Do("wait 3");
        Assert.NotSame(menu, play.Find<MenuController>());
        Assert.Empty(Host.Errors);
        Assert.Single(Host.SceneObjects, g => g.GetComponent<TimerManager>() != null);
        Assert.Same(timer, TimerManager.Instance);
        Assert.True(timer.AdTimer >= before);
    }

    [Fact]
    public void InitUMSplitsTheSettingsIntoGameDatasAndStartsUmeng()
    {
        List<string> lines = new List<string>();
        // Output is hooked only around the constructor, so lines holds what startup printed.
        Action<string> print = lines.Add;
        Host.Output += print;
        using Play play = new Play(null, "--settings", "k9@chanA@1@777@2.3.4");
        Host.Output -= print;
        Assert.Equal(new[] { "chanA", "777", "2.3.4", "1" }, new[] { GameDatas.ChannelStr, GameDatas.ChannelId, GameDatas.version, GameDatas.UseAd });
        Assert.Contains("[umeng] start k9 chanA", lines);
    }

    [Fact]
    public void InitADBindsTheAndroidAdClassAndBannerInterstitialAndVideoReachIt()
    {
        using Play play = new Play(Level3);
        play.Home();
        string banner = play.Do("send SdkManager PlayBannerAd", "send SdkManager RemoveBannerAd");
        Assert.Contains("[android-ad] PlayBannerAd", banner);
        Assert.Contains("[android-ad] RemoveBannerAd", banner);
        Assert.Contains("DoubleButton", Die(play));
        string video = play.Do("ad watch", "click DoubleButton", "wait 2");
        Assert.Contains("[android-ad] PlayVideoAd", video);
        Assert.Contains("[android-ad] OnRewardADSuccess", video);
        Assert.Contains("[android-ad] PlayInteractionAd", video);     // round end from level 3 on
    }

    [Fact]
    public void UseAdOtherThanOneHidesReviveAndDoubleAndDropsTheAndroidAds()
    {
        using Play play = new Play(Level3, "--settings", "k@c@0@1@1.0");
        play.Home();
        string after = Die(play);
        Assert.Contains("ContinueButton", after);
        Assert.DoesNotContain("ReviveButton", after);
        Assert.DoesNotContain("DoubleButton", after);
        Assert.DoesNotContain("[android-ad]", after + play.Do("release", "wait 5"));
    }

    [Fact]
    public void VideoCallbacksPileUpUntilTheAndroidSideAnswersAndEachGetsItOnce()
    {
        using Play play = new Play();
        play.Home();
        List<string> got = new List<string>();
        play.Do("ad watch");
        // Two requests before any answer: both wait, and each is called with True, in call order,
        // once the watched result comes.
        SdkManager.Instance.PlayVideoAd(ok => got.Add("a" + ok));
        SdkManager.Instance.PlayVideoAd(ok => got.Add("b" + ok));
        play.Do("frames 2");
        Assert.Equal(new[] { "aTrue", "bTrue" }, got);
        play.Do("ad skip");
        SdkManager.Instance.PlayVideoAd(ok => got.Add("c" + ok));
        // The skip answers c with False; the later OnRewardADSuccess adds nothing, so each
        // callback runs only once.
        play.Do("frames 2", "send SdkManager OnRewardADSuccess");
        Assert.Equal(new[] { "aTrue", "bTrue", "cFalse" }, got);
    }
}
