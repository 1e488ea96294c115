using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Owns the saved state and runs the game: loads PlayerPrefs in Awake (before any Start reads
/// them), starts the menu and the first round in Start, and drives GameController and
/// MenuController every frame. Also reached as Singleton&lt;AppController&gt;.
/// </summary>
public class AppController : MonoBehaviour
{
    // --------------------------------
    // Build flags
    // --------------------------------

    [Header("Build")]

    // Levels one after another (reach DefaultLCount platforms, then a checker) instead of free
    // rounds and challenges.
    public bool LEVELING_ENABLED = true;

    // The radial ring counting levels in fours on the home screen.
    public bool CH = false;

    // Zone 0 is red and zone 1 blue; false swaps them.
    public bool RED = true;

    // Bounces without a finger and leaves moving platforms moving (for recording).
    public bool AUTO = false;

    // Passed to PlatformController.GetSpot, which does not use it.
    public bool VR = false;

    // A tall notched screen: MenuController._Start moves the top and bottom UI. Set in Awake.
    public bool isIphoneX;

    // Platforms to land on to finish a level.
    public int DefaultLCount = 25;

    // A revive is offered only after more platforms than this were landed.
    public int revivePlatfromThreshHold = 5;

    public bool interstitialDuringChallenge = false;

    [Header("Controllers")]

    [SerializeField]
    private GameController gameController;

    [SerializeField]
    private MenuController menuController;

    // --------------------------------
    // Saved state
    // --------------------------------

    [HideInInspector] public int leveledChallengeNumber;
    [HideInInspector] public int bestScore;
    [HideInInspector] public int coinCount;
    [HideInInspector] public int lifetimeTotalGamesPlayed;
    [HideInInspector] public bool soundEnabled;
    [HideInInspector] public bool vibrationEnabled;
    [HideInInspector] public bool controlsInverted;
    [HideInInspector] public int currentBallIndex;
    [HideInInspector] public bool[] ballCompletions;
    [HideInInspector] public bool[] challengeCompletions;
    [HideInInspector] public int signCount;
    [HideInInspector] public long signTime;
    [HideInInspector] public bool isPremium;
    [HideInInspector] public bool firstLaunch;

    // --------------------------------
    // This session
    // --------------------------------

    [HideInInspector] public int ballsComplete;
    [HideInInspector] public int totalDeathCount;
    [HideInInspector] public int gamesPlayedThisSession;
    [HideInInspector] public bool firstRound = true;
    [HideInInspector] public bool gdprOptIn;

    /// <summary>
    /// Must match ShopController's ballCount.
    /// </summary>
    private const int BallCount = 17;

    /// <summary>
    /// Challenge levels 0 to 49, as GameController's level tables list them.
    /// </summary>
    private const int ChallengeCount = 50;

    /// <summary>
    /// The key AdController reads in its Awake to leave out banners and interstitials.
    /// </summary>
    private const string NoAdsPurchasedKey = "NoAdsPurchased";

    private const string NoAdsProductId = "remove_ads";
    private const string LeaderboardId = "best_score";
    private const string SyraroInstagramUrl = "https://www.instagram.com/syraro/";
    private const string DateFormat = "yyyy-MM-dd";


    private int daysInARow;
    private int maximumDaysInARow;
    private bool started;

    private void Awake()
    {
        LoadSavedState();
        // iPhone X is 2436 x 1125 (2.17); ordinary phones are 16:9 (1.78) up to 2.0.
        isIphoneX = Screen.width > 0 && (float)Screen.height / Screen.width > 2.1f;
    }

    /// <summary>
    /// The menu is set up before the first round: _Restart may open the ball unlock view, which
    /// the menu's setup would otherwise undo.
    /// </summary>
    private void Start()
    {
        // Singleton<AppController> can make a bare copy where the scene has none (SDKManager's
        // consent callback); it has no controllers to run.
        if (gameController == null || menuController == null)
        {
            return;
        }
        menuController._Start();
        gameController._Restart(false, "0123456", false, interstitialDuringChallenge, false);
        started = true;
    }

    private void Update()
    {
        if (!started)
        {
            return;
        }
        gameController._Update();
        menuController._Update();
    }

    // --------------------------------
    // Rounds
    // --------------------------------

    /// <summary>
    /// Home screen with a fresh round at once (level picked, tutorial over).
    /// </summary>
    public void OnRestart()
    {
        menuController.BackToStart(false);
        bool finishedLevel = menuController.levelCompletedShown;
        menuController.levelCompletedShown = false;
        gameController._Restart(false, "0123456", finishedLevel, interstitialDuringChallenge, false);
    }

    /// <summary>
    /// After the round's end screen: the menu has started the frost and panned the camera up.
    /// </summary>
    public void OnEndRound()
    {
        StartCoroutine(_OnEndRound());
    }

    private IEnumerator _OnEndRound()
    {
        // Waits for the frost to cover the screen, as _FinishChallengeBackToMenu does, so the
        // swap is hidden; then the camera comes back down on the new round.
        yield return new WaitForSeconds(0.5f);
        OnRestart();
        gameController.PanDown();
    }

    /// <summary>
    /// Counts days played in a row: the same day changes nothing, the next day adds one, a gap
    /// starts again at one. Run at every round start.
    /// </summary>
    public void UpdateDayTimer()
    {
        DateTime today = DateTime.Now.Date;
        DateTime last;
        string saved = PlayerPrefs.GetString(S.LastSessionDate, "");
        if (DateTime.TryParseExact(saved, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out last))
        {
            int days = (today - last.Date).Days;
            if (days == 0)
            {
                return;
            }
            daysInARow = (days == 1) ? (daysInARow + 1) : 1;
        }
        else
        {
            daysInARow = 1;
        }
        if (daysInARow > maximumDaysInARow)
        {
            maximumDaysInARow = daysInARow;
        }
        PlayerPrefs.SetString(S.LastSessionDate, today.ToString(DateFormat, CultureInfo.InvariantCulture));
        PlayerPrefs.SetInt(S.DaysInARow, daysInARow);
        PlayerPrefs.SetInt(S.MaximumDaysInARow, maximumDaysInARow);
        PlayerPrefs.Save();
    }

    // --------------------------------
    // Store, leaderboard, links
    // --------------------------------

    /// <summary>
    /// Run by the menu as a coroutine. The loading icon shows until the store answers; only a paid
    /// answer removes the ads.
    /// </summary>
    public IEnumerator PurchaseNoAds()
    {
        if (isPremium)
        {
            yield break;
        }
        bool answered = false;
        bool paid = false;
        menuController.ShowLoadingIcon();
        Store.Purchase(NoAdsProductId, (bool success) =>
        {
            paid = success;
            answered = true;
        });
        while (!answered)
        {
            yield return null;
        }
        menuController.HideLoadingIcon();
        if (paid)
        {
            BecomePremium();
        }
    }

    /// <summary>
    /// Asks the store for an earlier remove-ads purchase, with the loading icon shown meanwhile.
    /// </summary>
    public void RestorePurchases()
    {
        menuController.ShowLoadingIcon();
        Store.Restore((bool restored) =>
        {
            menuController.HideLoadingIcon();
            if (restored)
            {
                BecomePremium();
            }
        });
    }

    /// <summary>
    /// Signs in first if needed; the best score is reported before the board opens.
    /// </summary>
    public void ShowLeaderboard()
    {
        if (Social.localUser.authenticated)
        {
            OpenLeaderboard();
            return;
        }
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                OpenLeaderboard();
            }
        });
    }

    public void TryShowReviewNag()
    {
        Store.RequestReview();
    }

    public void OpenSyraroInstagram()
    {
        Application.OpenURL(SyraroInstagramUrl);
    }

    private void OpenLeaderboard()
    {
        Social.ReportScore(bestScore, LeaderboardId, (bool success) => { });
        Social.ShowLeaderboardUI();
    }

    private void BecomePremium()
    {
        isPremium = true;
        PlayerPrefs.SetInt(S.IsPremium, 1);
        PlayerPrefs.SetInt(NoAdsPurchasedKey, 1);
        PlayerPrefs.Save();
        menuController.RemoveRemoveAdsButton();
        AdController ads = Singleton<AdController>.Instance;
        ads.isPremiumUser = true;
        ads.RemoveBannerAd();
    }

    // --------------------------------
    // Save
    // --------------------------------

    public void SaveLeveledChallengeNumber()
    {
        SaveInt(S.LeveledChallengeNumber, leveledChallengeNumber);
    }

    public void SaveBestScore()
    {
        SaveInt(S.BestScore, bestScore);
    }

    public void SaveCoinCount()
    {
        SaveInt(S.CoinCount, coinCount);
    }

    public void SaveLifetimeTotalGamesPlayed()
    {
        SaveInt(S.LifetimeTotalGamesPlayed, lifetimeTotalGamesPlayed);
    }

    public void SaveSoundEnabled()
    {
        SaveInt(S.SoundEnabled, soundEnabled ? 1 : 0);
    }

    public void SaveVibrationEnabled()
    {
        SaveInt(S.VibrationEnabled, vibrationEnabled ? 1 : 0);
    }

    public void SaveControlsInverted()
    {
        SaveInt(S.ControlsInverted, controlsInverted ? 1 : 0);
    }

    public void SaveCurrentBallIndex()
    {
        SaveInt(S.CurrentBallIndex, currentBallIndex);
    }

    public void SaveSignCount()
    {
        SaveInt(S.SignCount, signCount);
    }

    /// <summary>
    /// PlayerPrefs has no long, so the Unix seconds are kept as text.
    /// </summary>
    public void SaveSignTime()
    {
        PlayerPrefs.SetString(S.SignTimeStamp, signTime.ToString(CultureInfo.InvariantCulture));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// One key per ball: "ballc" + index.
    /// </summary>
    public void SaveBallCompletions(int index)
    {
        PlayerPrefs.SetInt(S.BallsComplete + index, ballCompletions[index] ? 1 : 0);
        PlayerPrefs.Save();
        ballsComplete = CountTrue(ballCompletions);
    }

    /// <summary>
    /// One key per challenge: "chalc" + index.
    /// </summary>
    public void SaveChallengeCompletions()
    {
        for (int i = 0; i < challengeCompletions.Length; i++)
        {
            PlayerPrefs.SetInt(S.ChallengesComplete + i, challengeCompletions[i] ? 1 : 0);
        }
        PlayerPrefs.Save();
    }

    // --------------------------------
    // Load
    // --------------------------------

    private void LoadSavedState()
    {
        // Level 0 is the tutorial, so a new player starts there.
        leveledChallengeNumber = PlayerPrefs.GetInt(S.LeveledChallengeNumber, 0);
        bestScore = PlayerPrefs.GetInt(S.BestScore, 0);
        coinCount = PlayerPrefs.GetInt(S.CoinCount, 0);
        lifetimeTotalGamesPlayed = PlayerPrefs.GetInt(S.LifetimeTotalGamesPlayed, 0);
        soundEnabled = PlayerPrefs.GetInt(S.SoundEnabled, 1) == 1;
        vibrationEnabled = PlayerPrefs.GetInt(S.VibrationEnabled, 1) == 1;
        controlsInverted = PlayerPrefs.GetInt(S.ControlsInverted, 0) == 1;

        ballCompletions = new bool[BallCount];
        for (int i = 0; i < BallCount; i++)
        {
            ballCompletions[i] = PlayerPrefs.GetInt(S.BallsComplete + i, 0) == 1;
        }
        // Ball 0 is the starting ball.
        ballCompletions[0] = true;
        ballsComplete = CountTrue(ballCompletions);

        currentBallIndex = PlayerPrefs.GetInt(S.CurrentBallIndex, 0);
        if (currentBallIndex < 0 || currentBallIndex >= BallCount || !ballCompletions[currentBallIndex])
        {
            currentBallIndex = 0;
        }

        challengeCompletions = new bool[ChallengeCount];
        for (int i = 0; i < ChallengeCount; i++)
        {
            challengeCompletions[i] = PlayerPrefs.GetInt(S.ChallengesComplete + i, 0) == 1;
        }

        signCount = PlayerPrefs.GetInt(S.SignCount, 0);
        long.TryParse(PlayerPrefs.GetString(S.SignTimeStamp, "0"), NumberStyles.Integer, CultureInfo.InvariantCulture, out signTime);

        isPremium = PlayerPrefs.GetInt(S.IsPremium, 0) == 1 || PlayerPrefs.GetInt(NoAdsPurchasedKey, 0) == 1;

        daysInARow = PlayerPrefs.GetInt(S.DaysInARow, 0);
        maximumDaysInARow = PlayerPrefs.GetInt(S.MaximumDaysInARow, 0);

        // True only on the very first run; the key is written at once so the next run is not.
        firstLaunch = PlayerPrefs.GetInt(S.FirstLaunch, 1) == 1;
        if (firstLaunch)
        {
            SaveInt(S.FirstLaunch, 0);
        }
    }

    private static void SaveInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    private static int CountTrue(bool[] flags)
    {
        int count = 0;
        for (int i = 0; i < flags.Length; i++)
        {
            if (flags[i])
            {
                count++;
            }
        }
        return count;
    }
}
