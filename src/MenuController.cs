/*
 * Drives the on-screen menu and round interface: the home screen, the in-round score and progress
 * displays, the revive countdown, the end-of-level screens and the settings and info panels.
 * Another object calls _Start once and then _Update every frame, so this class holds no Unity
 * lifecycle methods of its own. The `currentPage` field shared across methods decides what _Update
 * animates and whether the shop and challenge buttons respond. A round runs through StartGame,
 * then UpdateScore and SetProgressPerc, then ShowRevive or ShowFinishChallenge, then
 * OnReviveExpiration, and returns home through BackToStart or BackToLevel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using Facebook.Unity;
using UnityEngine.EventSystems;

using DG.Tweening;
using UnityEngine.Purchasing;
using System;
public class MenuController : MonoBehaviour
{
    /// <summary>
    /// Score of the last finished challenge, stored by ShowFinishChallenge. OnReviveExpiration
    /// turns it into coins at one coin per 100 points.
    /// </summary>
    private int currentScore;

	/// <summary>
	/// Kept out of serialization, so it always starts false when the scene loads. Only
	/// ShowFinishChallenge sets it in this class.
	/// </summary>
	[System.NonSerialized]
	public bool levelCompletedShown = false;

    [SerializeField] Animation settingsAnimation;
    /// <summary>
    /// Tracks whether the settings animation is in its open state. OnSettingsButton toggles it, and
    /// StartGame and OnHideSettings force it closed.
    /// </summary>
    private bool settingsOpen = false;
    [SerializeField] LoadingIcon loadingIcon;
    [SerializeField] GameObject blackFrost;
    /// <summary>
    /// While true, _Update ticks the loading icon each frame. ShowLoadingIcon and HideLoadingIcon
    /// keep it in step with the icon.
    /// </summary>
    private bool loading = false;
    [SerializeField] InputField colorOrderInputField;
    [SerializeField] InputField tubeColorField;

    [Header("Controllers")]
    [SerializeField] AppController appController;
    [SerializeField] GameController gameController;
    [SerializeField] ChallengesController challengesController;
    [SerializeField] ShopController shopController;

    [Header("Info panel")]
    [SerializeField] Animation infoFrostAnim;
    [SerializeField] Animation infoAnim;
    [SerializeField] ScrollRect infoScroll;

    // Sound
    [SerializeField] AudioSource clipPlayer;
    [SerializeField] AudioClip buttonSound;
    [SerializeField] AudioClip unlockSound;


    // Panels
    [SerializeField] GameObject tapToRestartTextObject;

    [Header("Home settings")]
    [SerializeField] GameObject removeAdsButtonObject;
    [SerializeField] GameObject leaderboardButtonObject;
    [SerializeField] GameObject controlsButtonObject;
    [SerializeField] RectTransform leaderButtonHolder;
    [SerializeField] RectTransform settingsHolder;
    [SerializeField] Image settingsPanel;
    [SerializeField] Animation settingsPanelAnim;
    [SerializeField] Image soundButtonImage;
    [SerializeField] Sprite[] soundButtonSprites;
    [SerializeField] Image vibrateButtonImage;
    [SerializeField] Sprite[] vibrateButtonSprites;
    [SerializeField] Text controlsInvertedText;
    [SerializeField] Image controlsInvertedImage;
    [SerializeField] Text starText;

    // Texts
    [SerializeField] Text titleText;
    [SerializeField] Text scoreText;
    [SerializeField] Text bestText;
    [SerializeField] Text tutorialTitleText;
    [SerializeField] Text levelFailText;
    [SerializeField] Text coinText;
    [SerializeField] Text pointsScoredText;
    [SerializeField] Text pointsGoalText;
    [SerializeField] Text colorZoneText;
    [SerializeField] Color[] colorZoneColors;
    [SerializeField] Slider progressSlider;
    [SerializeField] RectTransform[] sliderEndpoints;
    [SerializeField] Image handleImage;
    [SerializeField] Image progressMask;
    /// <summary>
    /// Number of platforms that make a full progress bar. SetProgressPerc divides by it.
    /// SetTotalDistance sets it per level, and the return-home paths reset it to 0.
    /// </summary>
    public int totalDistance = 0;
    /// <summary>
    /// The current fill of the in-level progress bar, from 0 to 1. SlideProgressPerc lerps from it
    /// toward each new target.
    /// </summary>
    private float progressValue = 0;
    /// <summary>
    /// The running slide coroutine, kept so that SetProgressPerc can stop it before starting
    /// another. Without this, two slides would write progressValue in the same frame.
    /// </summary>
    private IEnumerator slideProgressCoroutine;
    [SerializeField] Slider levelProgressSlider;
    [SerializeField] Text[] levelProgressEndpoints;

    [SerializeField] Animation radialCircleAnim;
    [SerializeField] Image radialCircleGreenImage;
    [SerializeField] Text radialCircleText;
    [SerializeField] Button unlockUseButton;
    private Rect ballViewerRect = new Rect(0, 0, 504, 512);
    /// <summary>
    /// Only ever reset to 0 when returning to the home screen.
    /// </summary>
    private int recordPopupsActiveCount = 0;
    [SerializeField] Image reviveImage;
    [SerializeField] Image reviveFill;
    [SerializeField] Animation reviveAnim;
    [SerializeField] Text reviveText;
    [SerializeField] Animation reviveFadeAnim;
    [SerializeField] Animation continueTextAnim;

    /// <summary>
    /// Starting value of reviveTimeLeft, set in the inspector and read each time _ShowRevive begins
    /// a countdown.
    /// </summary>
    [SerializeField] float reviveDuration;
    /// <summary>
    /// Seconds left on the revive ring. _Update counts it down only while it is positive, so
    /// StopRevive's -1 halts the ring at once.
    /// </summary>
    private float reviveTimeLeft = 0f;
    /// <summary>
    /// Guard shared by _Update and _ShowRevive. Once it is set, the timeout expiration cannot start
    /// a second time and the countdown loop stops at its next step.
    /// </summary>
    private bool reviveAlmostDone = false;

    [SerializeField] GameObject startButtonObject;
    [SerializeField] GameObject restartButtonObject;
    [SerializeField] GameObject restartText;
    [SerializeField] GameObject restartButton;
    [SerializeField] GameObject fingerInstruction;
    [SerializeField] RectTransform fingerTransform;
    private Vector2 fingerCenterPos = new Vector2(0f, 0f);
    private float fingerMaxDistFromCenter = 0f;
    public RectTransform challengeBannerTransform;


    /// <summary>
    /// Gate that keeps OnStartButton from acting twice. It is cleared on each press and set again
    /// by a refused start, a panel close, or the end of OnReviveExpiration and
    /// _FinishChallengeBackToMenu.
    /// </summary>
    public bool startButtonClickable = true;
    [SerializeField]
    Animation frostAnim;
    /// <summary>
    /// Screen state read by _Update, OnShopButton and OnChallengesButton. Home shows the animated
    /// finger, After runs the revive ring, and Null blocks the shop and challenge buttons.
    /// </summary>
    private Page currentPage;
    public delegate void ButtonCallback(int index);
    public delegate void PicCallback(PicInfo info, int catIndex,int rowIndex,int picIndex);

    /// <summary>
    /// Sets up the menu once at launch. It first moves widgets for the taller iPhone X layout, then
    /// picks which level, radial and ad widgets to show from the stored settings, and finally
    /// enters the Home page.
    /// </summary>
    public void _Start()
    {

        // On the taller screen each widget gets a fixed anchored y (and the tap-to-restart area a
        // fixed height). Only y is changed, so the inspector's x positions stay as they are.
        bool isIphoneX = appController.isIphoneX;
        if (isIphoneX)
        {
            Vector2 pos = Vector2.zero;
            RectTransform iTrans = fingerInstruction.GetComponent<RectTransform>();
            pos = iTrans.anchoredPosition;
            pos.y = 380;
            iTrans.anchoredPosition = pos;

            iTrans = controlsInvertedText.GetComponent<RectTransform>();
            pos = iTrans.anchoredPosition;
            pos.y = 500;
            iTrans.anchoredPosition = pos;

            iTrans = tapToRestartTextObject.GetComponent<RectTransform>();
            pos = iTrans.sizeDelta;
            pos.y = 3926;
            iTrans.sizeDelta = pos;
            pos = iTrans.anchoredPosition;
            pos.y = 0;
            iTrans.anchoredPosition = pos;

            // 放到顶部中心
            pos = challengeBannerTransform.anchoredPosition;
            pos.y = 928.3f;
            challengeBannerTransform.anchoredPosition = pos;

            // 关卡目标进度条（进度也对应调整到最上面）
            iTrans = levelProgressSlider.gameObject.GetComponent<RectTransform>();
            pos = iTrans.anchoredPosition;
            pos.y = -332;
            iTrans.anchoredPosition = pos;

            // 首页标题位置更高
            iTrans = titleText.gameObject.GetComponent<RectTransform>();
            pos = iTrans.anchoredPosition;
            pos.y = 927;
            iTrans.anchoredPosition = pos;
            
            // 闯关失败中心文案
            iTrans = levelFailText.gameObject.GetComponent<RectTransform>();
            pos = iTrans.anchoredPosition;
            pos.y = 484;
            iTrans.anchoredPosition = pos;

            // 得分(初始界面)
            iTrans = scoreText.gameObject.GetComponent<RectTransform>();
            pos = iTrans.anchoredPosition;
            pos.y = 866;
            iTrans.anchoredPosition = pos;

            //得分(游戏中)
            iTrans = pointsScoredText.gameObject.GetComponent<RectTransform>();
            pos = iTrans.anchoredPosition;
            pos.y = 950;
            iTrans.anchoredPosition = pos;

            iTrans = colorZoneText.gameObject.GetComponent<RectTransform>();
            pos = iTrans.anchoredPosition;
            pos.y = 900;
            iTrans.anchoredPosition = pos;

            // 得分(首页下方)
            iTrans = bestText.gameObject.GetComponent<RectTransform>();
            pos = iTrans.anchoredPosition;
            pos.y = 701;
            iTrans.anchoredPosition = pos;

            //调整设置入口
            pos = settingsHolder.anchoredPosition;
            pos.y = -215;
            settingsHolder.anchoredPosition = pos;
        }

        // Fills the best-score label before the home screen first appears.
        UpdateBestScore(appController.bestScore);
        if (appController.LEVELING_ENABLED) {
			UpdateLevelSquares();
            levelProgressSlider.gameObject.SetActive(true);
        }
        // The radial circle shows progress through each block of four levels. See
        // UpdateRadialCircle.
        if (appController.CH)
        {
            radialCircleAnim.gameObject.SetActive(true);
            UpdateRadialCircle();
        }
        // This runs after the LEVELING_ENABLED check. The level bar is hidden while in the
        // tutorial, whatever the mode, and shown after it only in leveling mode.
        if (appController.leveledChallengeNumber == 0)
        {
            levelProgressSlider.gameObject.SetActive(false);
        }
        else if (appController.LEVELING_ENABLED)
        {
            levelProgressSlider.gameObject.SetActive(true);
        }

        // These three methods have empty bodies in this class.
        UpdateAlerts();
        UpdateMenuButtonsProgress();
        UpdateMenuButtonsColor();
        // Index 1 of each sprite array is the enabled look and index 0 the disabled look. Each
        // array must therefore hold at least two sprites.
        int soundIndex = appController.soundEnabled ? 1 : 0;
        soundButtonImage.sprite = soundButtonSprites[soundIndex];
        int vibrateIndex = appController.vibrationEnabled ? 1 : 0;
        vibrateButtonImage.sprite = vibrateButtonSprites[vibrateIndex];
        // Sets the initial label and tint of the controls toggle. The tint uses
        // colorZoneColors[1], so that array needs at least two entries.
        if (appController.controlsInverted)
        {
            controlsInvertedText.text = "Inverted Controls";
            controlsInvertedImage.color = colorZoneColors[1];
        }
        else
        {
            controlsInvertedText.text = "Regular Controls";
            controlsInvertedImage.color = Color.white;
        }

        bool firstLaunch = appController.firstLaunch;


        // Premium users never see the remove-ads button. BackToStart and BackToLevel check the
        // same flag before showing it again.
        if (appController.isPremium) {
			RemoveRemoveAdsButton();
        }

        if (appController.LEVELING_ENABLED) {
            challengesController.HideChallengeButton();
        }


        // The turntable button and skin are shown only when the stored IsOpenTurntable flag equals
        // 1.
        TurntableBtn.SetActive(GameDatas.IsOpenTurntable == 1);
        TurntableSKin.SetActive(GameDatas.IsOpenTurntable == 1);

        titleText.gameObject.GetComponent<Animation>().Play("text-grow");

        // Clears the tube colour before any round starts.
        challengesController.ResetTubeColor();

        currentPage = Page.Home;

        // The revive and double-reward buttons exist only when the UseAd setting is the string
        // "1". Any other value, including an empty one, hides both.
        if(GameDatas.UseAd == "1")
        {
            ReviveBtn.SetActive(true);
            DoubleEndBtn.SetActive(true);
        }
        else
        {
            ReviveBtn.SetActive(false);
            DoubleEndBtn.SetActive(false);
        }
    }

	/// <summary>
	/// Per-frame work, called from outside this class. On Home it moves the finger hint, and on
	/// After it drains the revive ring and triggers the timeout once.
	/// </summary>
	public void _Update()
	{
        if (currentPage == Page.Home)
        {
            // leveledChallengeNumber 0 means the tutorial is still running, and the finger hint
            // stays hidden until it ends.
            if (appController.leveledChallengeNumber == 0)
            {
                fingerInstruction.GetComponent<Image>().enabled = false;
                fingerTransform.gameObject.SetActive(false);
            }
            else
            {
                fingerInstruction.GetComponent<Image>().enabled = true;
                fingerTransform.gameObject.SetActive(true);

                Vector2 pos = fingerTransform.anchoredPosition;
                // PingPong moves back and forth between 0 and 1 at 1.3 units per second. After
                // easing, subtracting 0.5 and scaling by 550, an eased value of 0 puts the finger
                // at x = -275 and 1 puts it at x = 275.
                pos.x = (-0.5f + Tools.Juice(Mathf.PingPong(Time.time * 1.3f, 1f), Tools.Flavor.SMOOTH)) * 550f;
                fingerTransform.anchoredPosition = pos;
            }
        }
        else if (currentPage == Page.After)
        {
            // Only a positive time drains the ring. StopRevive's -1 and a finished countdown both
            // leave the ring at its last fill.
            if (reviveTimeLeft > 0f)
            {
                reviveTimeLeft -= Time.deltaTime;
                // The ring maps 4 s of elapsed time onto a full-to-empty fill and counts from 4.3.
                // If reviveDuration is 4.3, then after 2 s the time left is 2.3, the percent 0.5
                // and the fill 0.5. The 0.01 to 0.99 clamp keeps a sliver visible at both ends.
                float totalTimePassed = 4.3f - reviveTimeLeft; 
                float timePercent = totalTimePassed / 4f;
                float value = 1 - timePercent;
                value = Mathf.Clamp(value, 0.01f, 0.99f);
                reviveFill.fillAmount = value;

                // At 0.3 s left the round ends as a timeout, which skips the extra 0.3 s wait in
                // OnReviveExpiration. The flag stops this from firing again on later frames.
                if (reviveTimeLeft <= 0.3f && !reviveAlmostDone)
                {
                    StartCoroutine(OnReviveExpiration(false, true));
                    reviveAlmostDone = true;
                }
            }
        }
        // The loading icon animates only through this call, so it stands still if _Update stops
        // being called.
        if (loading) {
			loadingIcon._Update ();
		} 
    }

    /// <summary>
    /// Handles the main tap, with three outcomes: start the active challenge level, start a normal
    /// round, or close an open challenge or shop panel.
    /// </summary>
    public void OnStartButton()
    {
        // The background music switches before the clickable check, so even an ignored tap changes
        // the track.
        gameController.PlayBgSound(gameController.gameSound);

        Debug.Log("Start Button Pressed..");
        if (!startButtonClickable)
        {
            return;
        }
        startButtonClickable = false;
        // Starting a challenge level hides the start button and finger at once.
        // startButtonClickable stays false until a later path sets it back.
        if (challengesController.GetChallengeActive())
        {
            challengesController.OnLevelMenuStartButton();
            startButtonObject.SetActive(false);
            Debug.Log("disable");
            fingerInstruction.SetActive(false);
        }
        else if (!challengesController.GetChallengePanelOut() && !shopController.GetShopPanelOut())
        {

            // The start button hides only if the game accepted the start. A refused start leaves
            // it visible and tappable.
            if (gameController.TryStartRound())
            {
                startButtonObject.SetActive(false);
            }
            else
            {
                startButtonClickable = true;
            }
        }
        else
        {
            // Only one panel is closed per tap, and the challenge panel is checked first.
            if (challengesController.GetChallengePanelOut()) {
                challengesController.OnChallengeButton();
            } else if (shopController.GetShopPanelOut()) {
                shopController.OnShopButton();
            }
            // Closing a panel starts nothing, so the next tap may start the round.
            startButtonClickable = true;
        }
    }

    /// <summary>
    /// Forwards the tutorial's okay button to the game controller with true.
    /// </summary>
    public void OnTutorialOkay()
    {
        gameController.EndTutorial(true);
    }

    public void OnEndTutorial()
    {
        tutorialTitleText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Enables the frost overlay before playing, because an inactive object's Animation does not
    /// play.
    /// </summary>
    public void EndTutorialFrost()
    {
        frostAnim.gameObject.SetActive(true);
        frostAnim.Play("frost-out");
    }

    /// <summary>
    /// The player tapped through the end screen. OnReviveExpiration runs with tapped set, so it
    /// skips the 0.3 s wait.
    /// </summary>
    public void OnContinueTapped()
    {
        Debug.Log("continue tapped");
        StartCoroutine(OnReviveExpiration(true, false));
        gameController.PlayBgSound(gameController.menuSound);
    }

    /// <summary>
    /// The coin multiplier depends on the ad result: a completed video gives 2, anything else gives
    /// 1. Neither path is tapped or a timeout, so both wait 0.3 s before the frost comes in.
    /// </summary>
    public void OnDoubleContinueTapped()
    {
        SdkManager.Instance.PlayVideoAd((bool completed) =>
        {
            if (completed)
            {
                StartCoroutine(OnReviveExpiration(false, false, 2));
            }
            else
            {
                StartCoroutine(OnReviveExpiration(false, false, 1));
            }
        });
    }


    /// <summary>
    /// Ends the round with a single coin reward and the same 0.3 s pause as a skipped ad.
    /// </summary>
    public void ImmediateEndRound()
    {
        StartCoroutine(OnReviveExpiration(false, false, 1));
    }
    
    /// <summary>
    /// Shared end-of-round sequence. It may play an ad, pays pending coins, stops the revive UI,
    /// covers the screen with frost, pans the camera and finally hands control back to
    /// appController.OnEndRound.
    /// </summary>
    IEnumerator OnReviveExpiration(bool tapped, bool timeOut, int coinMultiplier = 1)
    {
        Debug.LogError("OnReviveExpiration");

        // Interstitial ads start after the second level. Levels 0 to 2 never trigger PlayAd here,
        // and PlayAd also requires UseAd to be "1".
        if (appController.leveledChallengeNumber > 2)
        {
            PlayAd();
        }
        
        // IsGetGold is true only after _ShowEmptyRevive has shown its prompt. The skip prompt from
        // WaitToShowSkip clears it, so that path pays nothing.
        if (IsGetGold)
        {
            Debug.Log(currentScore);
            // Integer division happens before the multiplier. A score of 250 gives 250 / 100 = 2
            // coins, and a doubled ad gives 4. Scores under 100 give 0.
            gameController.OnStar((currentScore / 100) * coinMultiplier);
            appController.SaveCoinCount();
            // Granted once: a later round's death would otherwise pay this level's coins again.
            IsGetGold = false;
        }
        
        restartButtonObject.SetActive(false);
        StopRevive();



        // A tap or a timeout ends at once. The ad and immediate paths wait 0.3 s first.
        if (!tapped && !timeOut) {
			yield return new WaitForSeconds (0.3f);
		}

        // The frost must be active before Play, and it covers the screen while the camera pans and
        // the round resets.
        frostAnim.gameObject.SetActive(true);
        frostAnim.Play("frost-in", PlayMode.StopAll);

        gameController.PanUp();

        // In non-leveling mode a further 0.4 s passes before the round ends, so the frost can
        // finish covering the screen.
        if (!appController.LEVELING_ENABLED) {
            yield return new WaitForSeconds(0.4f);
        }
        

        // Re-enabled before OnEndRound so that the next start tap works once the home screen
        // returns.
        startButtonClickable = true;
        appController.OnEndRound();
   }

   //Change Total Distance and set percentage
    public void SetTotalDistance(int levelIndex)
    {
        // An index of -1 in leveling mode takes the app's default length. The switch below has no
        // case for -1, so that value stays.
        if (appController.LEVELING_ENABLED) {
            if (levelIndex == -1) {
                totalDistance = appController.DefaultLCount;
            }
        }
        // Has a case for exactly the level indices whose StartGame and HideRevive branches show
        // the progress slider. Any other index leaves totalDistance as it was.
        switch (levelIndex)
        {
            case 0:
                {
                    totalDistance = 10;
                    break;
                }
            case 1:
                {
                    totalDistance = 5;
                    break;
                }
            case 9:
                {
                    totalDistance = 40;
                    break;
                }
            case 10:
                {
                    totalDistance = 15;
                    break;
                }
            case 12:
                {
                    totalDistance = 60;
                    break;
                }
            case 15:
                {
                    totalDistance = 15;
                    break;
                }

            case 17:
                {
                    totalDistance = 20;
                    break;
                }
            case 18:
                {
                    totalDistance = 50;
                    break;
                }
            case 19:
                {
                    totalDistance = 20;
                    break;
                }
            case 20:
                {
                    totalDistance = 45;
                    break;
                }
            case 23:
                {
                    totalDistance = 60;
                    break;
                }
            case 24:
                {
                    totalDistance = 25;
                    break;
                }
            case 25:
                {
                    totalDistance = 30;
                    break;
                }
            case 26:
                {
                    totalDistance = 50;
                    break;
                }
            case 27:
                {
                    totalDistance = 7;
                    break;
                }
            case 28:
                {
                    totalDistance = 30;
                    break;
                }
            case 33:
                {
                    totalDistance = 40;
                    break;
                }
            case 37:
                {
                    totalDistance = 25;
                    break;
                }
            case 38:
                {
                    totalDistance = 50;
                    break;
                }
            case 40:
                {
                    totalDistance = 50;
                    break;
                }
            case 41:
                {
                    totalDistance = 50;
                    break;
                }
            case 43:
                {
                    totalDistance = 51;
                    break;
                }
            case 47:
                {
                    totalDistance = 10;
                    break;
                }
        }
    }

    /// <summary>
    /// Switches the interface from the menu to in-round mode. Normal rounds shrink the menu texts
    /// and show the score. Challenge levels show one of three HUD widgets chosen by level index.
    /// </summary>
    public void StartGame()
    {
        // A normal round shrinks the home texts and closes the settings if they are open, so no
        // menu control stays usable during play.
        if (!challengesController.GetChallengeActive())
        {
            fingerInstruction.SetActive(false);
            if (appController.LEVELING_ENABLED)
            {
                bestText.gameObject.GetComponent<Animation>().Play("text-shrink");
            }
            else
            {
                bestText.gameObject.GetComponent<Animation>().Play("text-shrink");
            }
            titleText.gameObject.GetComponent<Animation>().Play("text-shrink");

            // An open settings strip closes with its own animation, and a closed one just shrinks.
            // Either way settingsOpen ends up false.
            if (settingsOpen)
            {
                settingsAnimation.Play("settings-shrink-close");
                settingsOpen = false;
            }
            else
            {
                settingsAnimation.Play("text-shrink");
            }

            challengesController.OnStartGame();
            shopController.OnStartGame();

            scoreText.gameObject.SetActive(true);
            SignBtn.SetActive(false);
            TurntableBtn.SetActive(false);
            // The score text grows in only on the first round. On later rounds it is already
            // shown, so it simply becomes active.
            if (appController.firstRound)
            {
                scoreText.gameObject.GetComponent<Animation>().Play("text-grow");
            }
            // During the tutorial (level 0) the tutorial title replaces the score.
            if (appController.leveledChallengeNumber == 0)
            {
                scoreText.gameObject.SetActive(false);
                tutorialTitleText.gameObject.SetActive(true);
            }
        }
        else
        {
            // The level index selects the HUD. Distance levels (the indices with a totalDistance
            // in SetTotalDistance) show the progress slider with the equipped ball as its handle.
            // Point levels show the points text, and colour-zone levels show the colour-zone text.
            // Indices not listed show none of them.
            int currentLevelIndex = challengesController.GetCurrentLevel();
            Debug.Log("select level index: " + currentLevelIndex);
            switch (currentLevelIndex)
            {

                case 0:
                case 9:
                case 12:
                case 17:
                case 18:
                case 20:
                case 23:
                case 26:
                case 33:
                case 38:
                case 40:
                case 41:
                case 43:
                    {
                        progressSlider.gameObject.SetActive(true);
                        progressSlider.gameObject.GetComponent<Animation>().Play("text-grow");
                        handleImage.sprite = shopController.GetCurrentBallSprite();
                        break;
                    }
                case 1:
                case 10:
                case 15:
                case 19:
                case 24:
                case 25:
                case 27:
                case 28:
                case 37:
                case 47:
                    {
                        progressSlider.gameObject.SetActive(true);
                        progressSlider.gameObject.GetComponent<Animation>().Play("text-grow");
                        handleImage.sprite = shopController.GetCurrentBallSprite();
                        break;
                    }
                case 2:
                case 3:
                case 5:
                case 6:
                case 7:
                case 11:
                case 13:
                case 14:
                case 16:
                case 21:
                case 29:
                case 31:
                case 32:
                case 35:
                case 36:
                case 42:
                case 44:
                case 46:
                case 49:
                    {
                        pointsScoredText.gameObject.SetActive(true);
                        pointsScoredText.gameObject.GetComponent<Animation>().Play("text-grow");
                        break;
                    }
                case 4:
                case 8:
                case 22:
                case 30:
                case 34:
                case 39:
                case 45:
                case 48:
                    {
                        colorZoneText.gameObject.SetActive(true);
                        colorZoneText.gameObject.GetComponent<Animation>().Play("text-grow");
                        break;
                    }
            }
        }

        // Null blocks the shop and challenge buttons and stops _Update's home and after-round work
        // while the round runs.
        currentPage = Page.Null;
    }

    /// <summary>
    /// Hides every in-round HUD widget. In leveling mode it then advances the saved level count;
    /// otherwise it shows the completion text.
    /// </summary>
    public void FinishChallenge()
    {

        pointsScoredText.gameObject.SetActive(false);
        colorZoneText.gameObject.SetActive(false);
        progressSlider.gameObject.SetActive(false);
        
        // Advances and saves the level count. The next-level square then takes the current
        // square's colour and plays its animation, showing that the level is done.
        if (appController.LEVELING_ENABLED)
        {
            appController.leveledChallengeNumber++;
            appController.SaveLeveledChallengeNumber();
            levelProgressEndpoints[1].gameObject.transform.parent.gameObject.GetComponent<Image>().color = levelProgressEndpoints[0].gameObject.transform.parent.gameObject.GetComponent<Image>().color;
            levelProgressEndpoints[1].gameObject.transform.parent.gameObject.GetComponent<Animation>().Play();

            UpdateBestScore(appController.bestScore);
        }
        else
        {
            levelFailText.text = "COMPLETE!";
            levelFailText.gameObject.SetActive(true);

            // Same threshold as OnReviveExpiration. Invoke uses the method name, so renaming
            // PlayAd would stop this ad without a compile error.
            if (appController.leveledChallengeNumber > 2)
            {
                Invoke("PlayAd", 1f);
            }
        }



    }
	
	/// <summary>
	/// The single gate for interstitials started from this class: nothing plays unless UseAd is
	/// "1".
	/// </summary>
	void PlayAd(){
        if (GameDatas.UseAd == "1")
        {
            SdkManager.Instance.PlayInteractionAd();
        }
	}

    /// <summary>
    /// Writes the current and next level numbers into the two end squares of the level bar. For
    /// example, level 3 shows 3 and 4.
    /// </summary>
    void UpdateLevelSquares()
    {
        levelProgressEndpoints[0].text = "" + appController.leveledChallengeNumber;
        levelProgressEndpoints[1].text = "" + (appController.leveledChallengeNumber + 1);
    }

    /// <summary>
    /// Shows progress within the current block of four levels. Level 6 gives 6 % 4 = 2, so the ring
    /// is half filled and labelled "2". Levels 4 and 8 give 0 and hide the ring.
    /// </summary>
    void UpdateRadialCircle()
    {
        int totalLevels = appController.leveledChallengeNumber;
        int progressLevel = totalLevels % 4;
        if (progressLevel == 0)
        {
            radialCircleAnim.gameObject.SetActive(false);
        }
        else
        {
            radialCircleGreenImage.fillAmount = progressLevel / 4f;
            string text = "" + progressLevel;
            // The pop animation plays only when the displayed number changes, so repeated calls at
            // the same level do not replay it.
            if (!radialCircleText.text.Equals(text))
            {
                radialCircleAnim.Play("level-square-pop-delayed");
            }
            radialCircleText.text = text;
        }
    }

    /// <summary>
    /// Turns a platform count into a fraction of totalDistance and slides the bar there over dur
    /// seconds. For example, 5 of 20 platforms gives 0.25. When totalDistance is 0, a count of 0
    /// gives NaN, which SetSliderPos turns into 0, and a positive count gives infinity, which
    /// clamps to a full bar.
    /// </summary>
    public void SetProgressPerc(int platformCount, float dur)
    {
        float value = (float)platformCount / (float)totalDistance;
        // Stops an earlier slide so that only one coroutine writes progressValue at a time.
        if (slideProgressCoroutine != null)
        {
            StopCoroutine(slideProgressCoroutine);
        }
        slideProgressCoroutine = SlideProgressPerc(value, dur);
        StartCoroutine(slideProgressCoroutine);
    }

    /// <summary>
    /// Lerps progressValue from its current value to the target once per frame and then snaps it to
    /// the exact target. With dur 0 the loop is skipped, so the bar jumps at once and lockstep is
    /// false. This is how BackToStart and BackToLevel reset the level bar.
    /// </summary>
    IEnumerator SlideProgressPerc(float toPerc, float dur)
    {
        // A timed slide pushes the level bar forward in step. An instant one resets the level bar.
        bool lockstep = dur > 0f;
        float startPerc = progressValue;
        float time = 0f;
        while (time < dur)
        {
            time += Time.deltaTime;
            float easedFraction = Tools.Juice(time / dur, Tools.Flavor.LINEAR); 
            progressValue = Mathf.Lerp(startPerc, toPerc, easedFraction);
            SetSliderPos(progressValue, lockstep);
            yield return new WaitForEndOfFrame();
        }
        progressValue = toPerc;
        SetSliderPos(progressValue, lockstep);
    }

    /// <summary>
    /// Places the ball handle between the two endpoint rects and sets the mask fill. In leveling
    /// mode it also updates the level bar.
    /// </summary>
    public void SetSliderPos(float value, bool lockstep)
    {
        // Guards against a 0/0 from SetProgressPerc before the value reaches the clamp and the
        // fill.
        if (float.IsNaN(value))
        {
            value = 0f;
        }

        value = Mathf.Clamp(value, 0f, 1f);
        // The handle x is a linear blend of the endpoint x positions using the clamped
        // progressValue field, while its y stays that of the first endpoint.
        Vector2 p = sliderEndpoints[0].anchoredPosition +
            (Vector2.right * (sliderEndpoints[1].anchoredPosition.x - sliderEndpoints[0].anchoredPosition.x) * Mathf.Clamp(progressValue, 0f, 1f));
        if (!float.IsNaN(p.x) && !float.IsNaN(p.y))
        {
            handleImage.gameObject.GetComponent<RectTransform>().anchoredPosition = p;
        }
        
        progressMask.fillAmount = value;
        if (appController.LEVELING_ENABLED)
        {
            // In lockstep the level bar only moves forward, so a smaller value never pulls it
            // back.
            if (lockstep)
            {
                if (value > levelProgressSlider.value)
                {
                    levelProgressSlider.value = value;
                }
            }
            else
            {
                // A non-lockstep call resets the level bar, whitens the next-level square that
                // FinishChallenge coloured, and refreshes both level numbers.
                levelProgressSlider.value = 0f;
                levelProgressEndpoints[1].gameObject.transform.parent.gameObject.GetComponent<Image>().color = Color.white;
                UpdateLevelSquares();
            }
        }
    }

    /// <summary>
    /// Public twin of UpdateLevelSquares that writes the same two numbers.
    /// </summary>
    public void UpdateEndPointLevels()
    {
        levelProgressEndpoints[0].text = "" + appController.leveledChallengeNumber;
        levelProgressEndpoints[1].text = "" + (appController.leveledChallengeNumber + 1);
    }

    /// <summary>
    /// Clears every menu, HUD and home control so the unlocked ball can be shown alone, then brings
    /// in the equip button after a delay.
    /// </summary>
    public void ShowUnlockBall()
    {
        Debug.Log("hide for show unlock");
        shopController.gameObject.SetActive(false);
        challengesController.gameObject.SetActive(false);
        removeAdsButtonObject.SetActive(false);
        leaderboardButtonObject.SetActive(false);
        controlsButtonObject.SetActive(false);
        startButtonObject.SetActive(false);
        restartButtonObject.SetActive(false);
        fingerInstruction.SetActive(false);
        titleText.gameObject.SetActive(false);
        scoreText.gameObject.SetActive(false);
        bestText.gameObject.SetActive(false);
        SignBtn.SetActive(false);
        TurntableBtn.SetActive(false);
        settingsAnimation.gameObject.SetActive(false);
        


        // The level bar and radial ring exist only in their modes, so they are hidden only when
        // those modes are on.
        if (appController.LEVELING_ENABLED) {
            levelProgressSlider.gameObject.SetActive(false);
        }
        if (appController.CH) {
            radialCircleAnim.gameObject.SetActive(false);
        }

        challengesController.OnShowUnlock();

        StartCoroutine(_ShowUnlockBall());
    }

    /// <summary>
    /// The 0.7 s wait lets the unlock presentation start before the equip button's panel grows in.
    /// </summary>
    IEnumerator _ShowUnlockBall()
    {
        yield return new WaitForSeconds(0.7f);
        unlockUseButton.transform.parent.gameObject.SetActive(true);
        unlockUseButton.transform.parent.gameObject.GetComponent<Animation>().Play("text-grow");
        
    }

    /// <summary>
    /// Equips the ball being unlocked, hides the unlock view and returns home. The first-round flag
    /// is cleared, so BackToStart then shows the score texts instead of the title.
    /// </summary>
    public void OnUnlockUseButton() {
        Debug.Log("equip");
        shopController.OnBallButton(gameController.currentUnlockingIndex);

        unlockUseButton.transform.parent.gameObject.SetActive(false);

        gameController.HideUnlockBall();
        appController.firstRound = false;

        // The game controller decides whether the challenge layering must be rebuilt after
        // equipping.
        if (gameController.shouldRelayerAfterEquip) {
            challengesController.ReLayer(false);
        }

        // Passing true makes BackToStart re-enable game input after 0.5 s.
        BackToStart(true);
    }

    /// <summary>
    /// Marks the level as completed and stores the score for the coin payout before the completion
    /// screen starts.
    /// </summary>
    public void ShowFinishChallenge(int score)
    {
		levelCompletedShown = true;
        currentScore = score;
        StartCoroutine(_ShowFinishChallenge(score));
    }

    /// <summary>
    /// Plays the end music, shows the level text and the gem count, then after 0.3 s moves to the
    /// ad or review step.
    /// </summary>
    IEnumerator _ShowFinishChallenge(int score)
    {
        gameController.PlayBgSound(gameController.endSound);

        // Shows one less than the stored level count.
        levelFailText.text = "Level " + (appController.leveledChallengeNumber - 1) + "\n通关了!";
        levelFailText.gameObject.SetActive(true);
        
        // Integer division: a score of 157 shows 15.
        coinText.text = "钻石: " + (score/10);

        yield return new WaitForSeconds(0.3f);

        ShowInterstitial();
    }

    /// <summary>
    /// Shows an interstitial when the ad controller reports one is due; otherwise it may ask for a
    /// review. Either way the page becomes After.
    /// </summary>
    public void ShowInterstitial()
    {
        if (Singleton<AdController>.Instance.willShowInterstitialAd()) {
			Singleton<AdController>.Instance.ShowInterstitial();
		}
		else{
			appController.TryShowReviewNag ();
		}
        currentPage = Page.After;

    }
    
    public void ShowEmptyRevive()
    {
        StartCoroutine(_ShowEmptyRevive());
    }

    /// <summary>
    /// End screen with no revive option. It shows only the tap-to-continue text, and a tap in this
    /// state pays coins through OnReviveExpiration.
    /// </summary>
    IEnumerator _ShowEmptyRevive()
    {
        restartButtonObject.SetActive(true);
        restartButton.SetActive(false);
        restartText.SetActive(false);
        restartButtonObject.GetComponent<Image>().raycastTarget = false;
        continueTextAnim.gameObject.SetActive(false);
        float tapDelay = 0;
        // With ads on, taps are ignored for 1.5 s so the screen is not dismissed by accident. With
        // ads off they are accepted at once.
        if (GameDatas.UseAd == "1")
        {
            tapDelay = 1.5f;
        }
        else
        {
            tapDelay = 0;
        }
        yield return new WaitForSeconds(tapDelay);
        restartButtonObject.GetComponent<Image>().raycastTarget = true;

        continueTextAnim.gameObject.SetActive(true);
        continueTextAnim.gameObject.GetComponent<Text>().text = "点击继续";
        // Arms the coin payout in OnReviveExpiration. It is set only after the tap delay, when the
        // screen starts accepting taps.
        IsGetGold = true;
        continueTextAnim.Play("continue-text-in");

        yield return new WaitForSeconds(0.35f);
    }

    /// <summary>
    /// A revive is offered only once per round. A second death with alreadyRevived true does
    /// nothing here.
    /// </summary>
    public void ShowRevive(bool newBest, bool alreadyRevived) {
        Debug.LogError("复活");
        if (!alreadyRevived) {
            StartCoroutine(_ShowRevive(newBest, alreadyRevived));
        }
    }

    /// <summary>
    /// Removes the revive screen and restores the in-round HUD without animation, using the same
    /// level-index groups as StartGame.
    /// </summary>
    public void HideRevive()
    {
        restartButtonObject.SetActive(false);
        reviveImage.gameObject.SetActive(false);
        levelFailText.gameObject.SetActive(false);
        // Normal rounds get the score back. Challenge levels get the widget that matches their
        // index.
        if (!challengesController.GetChallengeActive()) {
            scoreText.gameObject.SetActive(true);
        } else {
            int currentLevelIndex = challengesController.GetCurrentLevel();
            Debug.Log("select level index: " + currentLevelIndex);
            switch (currentLevelIndex) {
                case 0:
                case 9:
                case 12:
                case 17:
                case 18:
                case 20:
                case 23:
                case 26:
                case 33:
                case 38:
                case 40:
                case 41:
                case 43: {
                        progressSlider.gameObject.SetActive(true);
                        handleImage.sprite = shopController.GetCurrentBallSprite();
                        break;
                    }
                case 1:
                case 10:
                case 15:
                case 19:
                case 24:
                case 25:
                case 27:
                case 28:
                case 37:
                case 47: {
                        progressSlider.gameObject.SetActive(true);
                        handleImage.sprite = shopController.GetCurrentBallSprite();
                        break;
                    }
                case 2:
                case 3:
                case 5:
                case 6:
                case 7:
                case 11:
                case 13:
                case 14:
                case 16:
                case 21:
                case 29:
                case 31:
                case 32:
                case 35:
                case 36:
                case 42:
                case 44:
                case 46:
                case 49: {
                        pointsScoredText.gameObject.SetActive(true);
                        break;
                    }
                case 4:
                case 8:
                case 22:
                case 30:
                case 34:
                case 39:
                case 45:
                case 48: {
                        colorZoneText.gameObject.SetActive(true);
                        break;
                    }
            }
        }

        currentPage = Page.Null;
    }

    public void ShowRecordText(string text)
    {

    }

    /// <summary>
    /// Freezes the ring in _Update, stops the countdown loop in _ShowRevive and blocks the timeout
    /// trigger. All three read these two fields.
    /// </summary>
    public void StopRevive()
    {
        reviveTimeLeft = -1f;
        reviveAlmostDone = true;
        restartButtonObject.SetActive(false);

    }

    /// <summary>
    /// After makes _Update drive the revive ring.
    /// </summary>
    public void EndGame()
    {
        currentPage = Page.After;
    }

    /// <summary>
    /// Starts covering the screen. FrostToLevel then hides the texts behind the frost.
    /// </summary>
    public void StartFrostToLevel()
    {
        frostAnim.gameObject.SetActive(true);
        frostAnim.Play("frost-in");

    }

    /// <summary>
    /// Hides every home and HUD text and empties the progress slider, meant to run while the frost
    /// covers the screen.
    /// </summary>
    public void FrostToLevel()
    {
        bestText.gameObject.SetActive(false);
        titleText.gameObject.SetActive(false);
        scoreText.gameObject.SetActive(false);
        pointsScoredText.gameObject.SetActive(false);
        colorZoneText.gameObject.SetActive(false);
        progressSlider.gameObject.SetActive(false);
        progressSlider.value = 0f;
        settingsAnimation.gameObject.SetActive(false);
    }

    /// <summary>
    /// Leaves a finished challenge: it frosts over, rebuilds the home screen, then restarts the
    /// game behind the frost.
    /// </summary>
    public void FinishChallengeBackToMenu()
    {
        StartCoroutine(_FinishChallengeBackToMenu());
    }

    IEnumerator _FinishChallengeBackToMenu()
    {

        frostAnim.gameObject.SetActive(true);
        frostAnim.Play("frost-in");

        // Waits 0.5 s so the frost covers the screen before the layout changes.
        yield return new WaitForSeconds(0.5f);

        BackToStart(false);
        challengesController.OnBackFromFinished(true);
        // The start button becomes tappable again only after the restart call has returned.
        gameController._Restart(false, "0123456", true, appController.interstitialDuringChallenge, true);

        startButtonClickable = true;
    }

    public void CancelLevelMenu()
    {
        StartCoroutine(FrostToLevelMenu());
    }

    /// <summary>
    /// Same frost-then-home sequence without the challenge restart.
    /// </summary>
    IEnumerator FrostToLevelMenu()
    {

        frostAnim.gameObject.SetActive(true);
        frostAnim.Play("frost-in");

        yield return new WaitForSeconds(0.5f);

        BackToStart(false);
    }

    /// <summary>
    /// Rebuilds the home screen after a round or level. It finishes the tutorial if needed,
    /// restores menu controls by mode, resets all progress displays and fades out the frost.
    /// </summary>
    public void BackToStart(bool enableStartButton)
    {
        // Returning home from the tutorial (level 0) counts as finishing it. The level becomes 1
        // and is saved, so the tutorial does not run again.
        if (appController.leveledChallengeNumber == 0)
        {
            appController.leveledChallengeNumber = 1;
            appController.SaveLeveledChallengeNumber();
            tutorialTitleText.gameObject.SetActive(false);
        }
        restartButtonObject.SetActive(false);
        reviveImage.gameObject.SetActive(false);
        titleText.gameObject.SetActive(false);
        if (appController.LEVELING_ENABLED)
        {
            levelProgressSlider.gameObject.SetActive(true);
            if (appController.CH)
            {
                radialCircleAnim.gameObject.SetActive(true);
                UpdateRadialCircle();
            }
        }
        else
        {
            challengesController.gameObject.SetActive(true);
        }

        shopController.gameObject.SetActive(true);

        leaderboardButtonObject.SetActive(true);
        controlsButtonObject.SetActive(true);
        if (!appController.isPremium) {
            removeAdsButtonObject.gameObject.SetActive(true);
        }

        levelFailText.gameObject.SetActive(false);
        pointsScoredText.gameObject.SetActive(false);
        colorZoneText.gameObject.SetActive(false);
        progressSlider.gameObject.SetActive(false);
        // On the first round the title shows instead of the score texts. OnUnlockUseButton clears
        // firstRound before calling this, so the score texts appear then.
        if (!appController.firstRound)
        {
            if (appController.LEVELING_ENABLED)
            {
                bestText.gameObject.SetActive(true);
                bestText.GetComponent<Animation>().Play("text-grow");
                scoreText.gameObject.SetActive(true);
                scoreText.GetComponent<Animation>().Play("text-grow");
            }
            else
            {
                bestText.gameObject.SetActive(true);
                bestText.gameObject.GetComponent<Animation>().Play("text-grow");

                scoreText.gameObject.SetActive(true);
                scoreText.GetComponent<Animation>().Play("text-grow");
            }
        }
        else
        {
            titleText.gameObject.SetActive(true);
            titleText.GetComponent<Animation>().Play("text-grow");
        }

        challengesController.OnBackToStart();
        shopController.OnBackToStart();
        SignBtn.SetActive(true);
        TurntableBtn.SetActive(GameDatas.IsOpenTurntable == 1);
        // Both calls use lockstep false, so the handle, mask and level bar reset to zero (see
        // SlideProgressPerc).
        SetProgressPerc(0, 0f);
        SetSliderPos(0f,false);
        // Leveling mode keeps its totalDistance, while other modes clear it for the next
        // SetTotalDistance.
        if (!appController.LEVELING_ENABLED)
        {
            totalDistance = 0;
        }
        
        // Applies the mode's widget visibility a second time, after the calls above, so the level
        // bar and radial ring end in the right state for each mode.
        if (appController.LEVELING_ENABLED)
        {
            levelProgressSlider.gameObject.SetActive(true);
            if (appController.CH)
            {
                radialCircleAnim.gameObject.SetActive(true);
            }
        }
        else
        {
            if (!appController.firstRound)
            {
                bestText.gameObject.SetActive(true);
            }

            levelProgressSlider.gameObject.SetActive(false);
            radialCircleAnim.gameObject.SetActive(false);
        }
        settingsAnimation.gameObject.SetActive(true);
        settingsAnimation.Play("text-appear");

        recordPopupsActiveCount = 0;

        // The frost was brought in by the caller. Playing frost-out here reveals the rebuilt home
        // screen.
        frostAnim.Play("frost-out");
        // The game controller re-enables input after 0.5 s, so a tap during the fade is not taken
        // as a start.
        if (enableStartButton)
        {
            StartCoroutine(gameController.WaitThenEnableInput(0.5f));
        }
        fingerInstruction.SetActive(true);
        currentPage = Page.Home;

    }

    /// <summary>
    /// Shows the start button after t seconds; the caller must run it as a coroutine.
    /// </summary>
    public IEnumerator WaitThenEnableStartButton(float t = 0.3f)
    {
        yield return new WaitForSeconds(t);
        startButtonObject.SetActive(true);
    }

    public void SetStartButtonActive(bool value)
    {
        startButtonObject.SetActive(value);
    }

    /// <summary>
    /// Returns to the home screen after a level without frost. Unlike BackToStart, it leaves the
    /// tutorial state alone and always clears totalDistance.
    /// </summary>
    public void BackToLevel()
    {
        Debug.Log("menu back to level (after doing level)");
        restartButtonObject.SetActive(false);
        reviveImage.gameObject.SetActive(false);
        titleText.gameObject.SetActive(false);

        if (!appController.LEVELING_ENABLED)
        {
            challengesController.gameObject.SetActive(true);
        }
        shopController.gameObject.SetActive(true);

        leaderboardButtonObject.SetActive(true);
        controlsButtonObject.SetActive(true);
        if (!appController.isPremium) {
            removeAdsButtonObject.gameObject.SetActive(true);
        }

        levelFailText.gameObject.SetActive(false);
        pointsScoredText.gameObject.SetActive(false);
        colorZoneText.gameObject.SetActive(false);
        progressSlider.gameObject.SetActive(false);
        if (appController.LEVELING_ENABLED)
        {
            levelProgressSlider.gameObject.SetActive(true);
            if (appController.CH) {
                radialCircleAnim.gameObject.SetActive(true);
            }

            bestText.gameObject.SetActive(true);
            bestText.GetComponent<Animation>().Play("text-grow");
            scoreText.gameObject.SetActive(true);
            scoreText.GetComponent<Animation>().Play("text-grow");
        }
        else
        {
            bestText.gameObject.SetActive(true);
            bestText.GetComponent<Animation>().Play("text-grow");
            scoreText.gameObject.SetActive(true);
            scoreText.GetComponent<Animation>().Play("text-grow");
        }

        settingsAnimation.gameObject.SetActive(true);
        settingsAnimation.gameObject.GetComponent<Animation>().Play("text-grow");

        challengesController.OnBackFromFinished(false);
        shopController.OnBackToStart();
        SignBtn.SetActive(true);
        TurntableBtn.SetActive(GameDatas.IsOpenTurntable == 1);
        SetProgressPerc(0, 0f);
        SetSliderPos(0f, false);
        totalDistance = 0;
        Debug.Log("Totaldistance set to ZERO 0 0 0");

        recordPopupsActiveCount = 0;

        fingerInstruction.SetActive(true);
        currentPage = Page.Home;

    }

    /// <summary>
    /// Shows the app's current coin count as plain digits.
    /// </summary>
    public void UpdateStarText()
    {
        starText.text = "" + appController.coinCount;
    }

    /// <summary>
    /// Sets the colour-zone label's word and tint from a zone index, optionally passed through the
    /// game's colour remap.
    /// </summary>
    public void SetColorTextZone(int colorZone, bool remap)
    {
        // Wraps large indices into the remap range by repeated subtraction. With a remap length of
        // 7, zone 9 becomes 2.
        while (colorZone >= gameController.platformColorRemap.Length)
        {
            colorZone -= gameController.platformColorRemap.Length;
        }
        // With remap on, the wrapped index is looked up in platformColorRemap. Otherwise it is
        // used directly.
        int currentZone = (!remap) ? colorZone : gameController.platformColorRemap[colorZone];
        // When RED is off, zones 0 and 1 swap, so the same index shows the other colour of that
        // pair.
        if (!appController.RED)
        {
            if (currentZone == 1)
            {
                currentZone = 0;
            }
            else if (currentZone == 0)
            {
                currentZone = 1;
            }
        }
        switch (currentZone)
        {
            case 0:
                colorZoneText.text = "red";
                break;
            case 1:
                colorZoneText.text = "blue";
                break;
            case 2:
                colorZoneText.text = "yellow";
                break;
            case 3:
                colorZoneText.text = "pink";
                break;
            case 4:
                colorZoneText.text = "orange";
                break;
            case 5:
                colorZoneText.text = "teal";
                break;
            case 6:
                colorZoneText.text = "green";
                break;
        }
        // The tint uses the same index as the word, so colorZoneColors must hold an entry for
        // every zone that can reach this point.
        colorZoneText.color = colorZoneColors[currentZone];
    }

    /// <summary>
    /// A colour-zone update (any colorZone other than -1) only changes the zone label and returns,
    /// leaving the score text as it is.
    /// </summary>
    public void UpdateScore(int score, bool newBest, int colorZone)
    {
        if (colorZone != -1)
        {
            SetColorTextZone(colorZone, true);
            return;
        }

        // Leveling mode always writes the main score text. Other modes write the points text
        // during a challenge.
        if (appController.LEVELING_ENABLED)
        {
            scoreText.text = "" + score;
        }
        else
        {

            if (challengesController.GetChallengeActive())
            {
                pointsScoredText.text = "" + score;
            }
            else
            {
                scoreText.text = "" + score;

            }
        }
    }

    public void UpdateBestScore(int score)
    {
		bestText.text = "最高分: " + score;
    }

    /// <summary>
    /// Toggles the settings strip between open and closed, and the flag tracks the animation that
    /// was played.
    /// </summary>
    public void OnSettingsButton()
    {
        if (!settingsOpen)
        {
            settingsAnimation.Play("settings-open");
        }
        else
        {
            settingsAnimation.Play("settings-close");
        }
        settingsOpen = !settingsOpen;
        PlayButtonSound();
    }

    public void RemoveRemoveAdsButton()
    {
        removeAdsButtonObject.SetActive(false);
    }

    /// <summary>
    /// Settings are saved before closing. The panel stops taking raycasts at once but is only
    /// disabled after the out animation's 0.166 s. The settings count as closed, so the settings
    /// button's next tap opens them again.
    /// </summary>
    public void OnHideSettings()
    {
        appController.SaveSoundEnabled();
        appController.SaveVibrationEnabled();
        settingsOpen = false;

        settingsPanel.raycastTarget = false;
        settingsPanelAnim.Play("settings-out");
        StartCoroutine(WaitThenSetActive(0.166f, settingsPanel.gameObject, false));
        PlayButtonSound();
        gameController.SetInputEnabled(true);
    }

    /// <summary>
    /// Ignored while the page is Null, so the shop cannot open during a round or while it is
    /// already open.
    /// </summary>
    public void OnShopButton()
    {
        if (currentPage == Page.Null) {
            return;
        }

        gameController.HideForShop();
        fingerInstruction.SetActive(false);
        PlayButtonSound();
        currentPage = Page.Null;
    }

    /// <summary>
    /// Restores the home page so the finger hint runs again and the shop and challenge buttons
    /// respond.
    /// </summary>
    public void OnCloseShop()
    {
        fingerInstruction.SetActive(true);
        currentPage = Page.Home;
    }

    /// <summary>
    /// Ignored while the page is Null, like the shop button.
    /// </summary>
    public void OnChallengesButton()
    {

        if (currentPage == Page.Null) {
            return;
        }

        ShowRecordText("Challenges\nComing Soon!");
        PlayButtonSound();
    }


    public void OnGamecenterButton()
    {
        appController.ShowLeaderboard();
        PlayButtonSound();
    }

    /// <summary>
    /// Flips the sound setting, saves it and swaps the icon. The click sound plays only if sound is
    /// now on, because _PlaySound checks the flag.
    /// </summary>
    public void OnSoundButton()
    {
        appController.soundEnabled = !appController.soundEnabled;
        appController.SaveSoundEnabled();
        int soundIndex = appController.soundEnabled ? 1 : 0;
        soundButtonImage.sprite = soundButtonSprites[soundIndex];
        PlayButtonSound();
    }

    /// <summary>
    /// Flips and saves vibration. The confirming pulse fires only when vibration has just been
    /// turned on.
    /// </summary>
    public void OnVibrateButton()
    {
        appController.vibrationEnabled = !appController.vibrationEnabled;
        appController.SaveVibrationEnabled();
        int vibrateIndex = appController.vibrationEnabled ? 1 : 0;
        vibrateButtonImage.sprite = vibrateButtonSprites[vibrateIndex];
        Vibrate();
    }

    public void OnRestoreButton()
    {
        appController.RestorePurchases();
        PlayButtonSound();
    }

    /// <summary>
    /// Opens the info panel over a dark frost that takes raycasts, which blocks taps on what lies
    /// beneath.
    /// </summary>
    public void OnInfoButton()
    {
        infoAnim.Play("text-grow");
        infoFrostAnim.Play("black-frost-in");
        infoFrostAnim.gameObject.GetComponent<Image>().raycastTarget = true;
        StartCoroutine(WaitThenSetInfoScrollPos());
        PlayButtonSound();
    }

    /// <summary>
    /// Keeps the info list pinned to its top for 0.3 s while the panel grows, then sets it once
    /// more after the loop.
    /// </summary>
    IEnumerator WaitThenSetInfoScrollPos()
    {
        float dur = 0.3f;
        float time = 0;
        while (time < dur)
        {
            time += Time.deltaTime;
            infoScroll.verticalNormalizedPosition = 1;
            yield return new WaitForEndOfFrame();
        }
        infoScroll.verticalNormalizedPosition = 1;
    }

    /// <summary>
    /// Turning raycasts off on the frost lets taps reach the menu again.
    /// </summary>
    public void OnHideInfo()
    {
        infoAnim.Play("text-shrink");
        infoFrostAnim.Play("black-frost-out");
        infoFrostAnim.gameObject.GetComponent<Image>().raycastTarget = false;
        PlayButtonSound();
    }

    public void OnLeaderboardButton()
    {
        appController.ShowLeaderboard();
        PlayButtonSound();
    }

    public void OnRemoveAdsButton()
    {
        StartCoroutine(appController.PurchaseNoAds());
        PlayButtonSound();
    }

    public void OnSyraroButton()
    {
        appController.OpenSyraroInstagram();
        PlayButtonSound();
    }

    public void OnPrivacyPolicyButton()
    {
        Application.OpenURL("http://gamestudio.example/terms/privacypolicy.html");
    }

    /// <summary>
    /// Flips and saves the controls setting, then updates the label, its colour and the icon tint.
    /// Inverted uses colorZoneColors[1] and regular uses white. The notice animation restarts from
    /// the beginning each time.
    /// </summary>
    public void OnInvertControlsButton()
    {
        appController.controlsInverted = !appController.controlsInverted;
        appController.SaveControlsInverted();
        if (appController.controlsInverted)
        {
            controlsInvertedText.text = "反向操作";
            controlsInvertedText.color = colorZoneColors[1];
            controlsInvertedImage.color = colorZoneColors[1];
        }
        else
        {
            controlsInvertedText.text = "正向操作";
            controlsInvertedText.color = Color.white;
            controlsInvertedImage.color = Color.white;
        }
        controlsInvertedText.gameObject.GetComponent<Animation>().Play("notify-text-out", PlayMode.StopAll);
        PlayButtonSound();
    }

    /// <summary>
    /// Builds a seven-entry tube colour order for the current level. Even positions get one colour
    /// and odd positions another, picked from a seven-level cycle. An input string longer than
    /// seven characters throws an index error.
    /// </summary>
    public int[] GetColorOrder(string orderString) {
        int[] order = new int[7];
        int orderIndex = 0;
        foreach (char c in orderString) {
            int origIndex = c - '0';
            order[orderIndex] = origIndex;
            orderIndex++;
        }

        // Level 1 gives cycle step 0 (colours 0 and 1) and level 9 gives step 1 (colours 2 and 3).
        // Level 0 gives -1, because C# remainder keeps the sign; no case matches, so both colours
        // stay 0.
        int levelInCycle = (appController.leveledChallengeNumber - 1) % 7;
        int evenTubeColor = 0;
        int oddTubeColor = 0;
        switch (levelInCycle) {
            case 0:
                evenTubeColor = 0;
                oddTubeColor = 1;
                break;
            case 1:
                evenTubeColor = 2;
                oddTubeColor = 3;
                break;
            case 2:
                evenTubeColor = 4;
                oddTubeColor = 5;
                break;
            case 3:
                evenTubeColor = 6;
                oddTubeColor = 0;
                break;
            case 4:
                evenTubeColor = 1;
                oddTubeColor = 2;
                break;
            case 5:
                evenTubeColor = 3;
                oddTubeColor = 4;
                break;
            case 6:
                evenTubeColor = 5;
                oddTubeColor = 6;
                break;
        }

        // Positions 0, 2, 4 and 6 take one colour and positions 1, 3 and 5 the other, so
        // neighbouring tubes always differ unless both colours are 0.
        order[0] = evenTubeColor;
        order[2] = evenTubeColor;
        order[4] = evenTubeColor;
        order[6] = evenTubeColor;

        order[1] = oddTubeColor;
        order[3] = oddTubeColor;
        order[5] = oddTubeColor;

        return order;
    }

    /// <summary>
    /// Shows the loading icon over a dark frost and sets the flag that makes _Update animate the
    /// icon.
    /// </summary>
    public void ShowLoadingIcon() {
        loadingIcon.Show();
        blackFrost.SetActive(true);
        blackFrost.GetComponent<Animation>().Play("black-frost-in");
        loading = true;

    }

    /// <summary>
    /// The frost fades out at once but is disabled only after 0.2 s, so the fade can finish.
    /// </summary>
    public void HideLoadingIcon() {
        loadingIcon.Hide();

        StartCoroutine(WaitThenDisableBlackFrost());
        blackFrost.GetComponent<Animation>().Play("black-frost-out");
        loading = false;
    }

    IEnumerator WaitThenDisableBlackFrost() {
        yield return new WaitForSeconds(0.2f);
        blackFrost.SetActive(false);
    }

	/// <summary>
	/// Besides activating or deactivating obj after the delay, this also re-enables game input.
	/// OnHideSettings relies on that to unlock input once the panel is gone.
	/// </summary>
	IEnumerator WaitThenSetActive(float duration, GameObject obj, bool active){
		yield return new WaitForSeconds (duration);
		gameController.SetInputEnabled (true);
		obj.SetActive (active);
	}

    IEnumerator WaitThenEnableGameInput(float duration)
    {
        yield return new WaitForSeconds(duration);
        gameController.SetInputEnabled(true);
    }

    public void UpdateAlerts() {
    }

    void UpdateMenuButtonsProgress() {
    }

    void UpdateMenuButtonsColor() {
    }

    /// <summary>
    /// Runs the revive screen. It waits one short beat, quits if the round has already resumed,
    /// then shows the ring and a 4-3-2-1 countdown of one second per step.
    /// </summary>
    private IEnumerator _ShowRevive(bool newBest, bool alreadyRevived, bool isEmpty = false) {
        yield return new WaitForSeconds(0.05f);
        // If input is already back on, the game continued during the 0.05 s wait, so no revive
        // screen appears.
        if (gameController.GetInputEnabled()) {
            yield break;
        }
        reviveFill.fillAmount = 1;
        reviveFadeAnim.gameObject.SetActive(true);
        
        StartCoroutine(WaitToShowSkip());
        currentPage = Page.After;

        // The loop checks reviveAlmostDone before each digit, so StopRevive or the timeout in
        // _Update ends the countdown at the next step.
        if (!alreadyRevived) {
            reviveImage.gameObject.SetActive(true);
            reviveTimeLeft = reviveDuration;
            reviveAlmostDone = false;
            for (int i = 4; i >= 1; i--) {
                if (reviveAlmostDone) {
                    yield break;
                }
                reviveText.text = "" + i;
                // The countdown animation plays only when ads are on. The digits still change each
                // second either way.
                if (GameDatas.UseAd == "1")
                {
                    reviveAnim.Play("revive-anim", PlayMode.StopAll);
                }
                yield return new WaitForSeconds(1.0f);
            }
        }
    }

    /// <summary>
    /// Shows the skip option under the revive ring. The ad button appears only when ads are on, and
    /// taps are held off for 1.5 s in that case.
    /// </summary>
    private IEnumerator WaitToShowSkip() {
        restartButtonObject.SetActive(true);
        if(GameDatas.UseAd == "1")
        {
            restartButton.SetActive(true);
        }
        restartText.SetActive(true);
        restartButtonObject.GetComponent<Image>().raycastTarget = false;
        continueTextAnim.gameObject.SetActive(false);
        float tapDelay = 0;
        if(GameDatas.UseAd == "1")
        {
            tapDelay = 1.5f;
        }
        else
        {
            tapDelay = 0;
        }
        yield return new WaitForSeconds(tapDelay);
        restartButtonObject.GetComponent<Image>().raycastTarget = true;

        continueTextAnim.gameObject.SetActive(true);
        continueTextAnim.gameObject.GetComponent<Text>().text = "不了，谢谢！";
        // Skipping a revive pays no coins in OnReviveExpiration, unlike the empty revive screen,
        // which arms the payout.
        IsGetGold = false;
        continueTextAnim.Play("continue-text-in");
    }

    /// <summary>
    /// The click sound depends on the sound setting and the haptic on the vibration setting, so
    /// either can play without the other.
    /// </summary>
    public void PlayButtonSound() {

        _PlaySound(buttonSound);
        if (appController.vibrationEnabled) {
            Native.HapticFeedback(0);
        }
    }
    void Vibrate() {
        if (appController.vibrationEnabled) {
            Native.HapticFeedback(2);
        }

    }
    /// <summary>
    /// Plays on the shared clip player as a one-shot, so quick repeats overlap instead of cutting
    /// each other off.
    /// </summary>
    void _PlaySound(AudioClip clip) {
        if (appController.soundEnabled) {
            clipPlayer.PlayOneShot(clip);
        }
    }


    /// <summary>
    /// Two pairs of marker rects that set where juice splashes appear. Only their x and y positions
    /// are read.
    /// </summary>
    [SerializeField] Transform FruitContainer;
    [SerializeField] RectTransform LeftContainer1,LeftContainer2,RightContainer1,RightContainer2;
    [SerializeField] GameObject JuiceGo;
    /// <summary>
    /// Spawns two splash objects under FruitContainer, one at each side, both tinted for the given
    /// index. The second SetColor argument is 0 for the left splash and 1 for the right. Nothing
    /// here destroys them.
    /// </summary>
    public void ShowFruitJuice(int index) {
        GameObject leftJuice = Instantiate(JuiceGo, FruitContainer);

        GameObject rightJuice = Instantiate(JuiceGo, FruitContainer);
        leftJuice.transform.localPosition = GetLeftJuiceRandomPos();
        rightJuice.transform.localPosition = GetRightJuiceRandomPos();

        leftJuice.GetComponent<Juice>().SetColor(index, 0);
        rightJuice.GetComponent<Juice>().SetColor(index,1);
    }

    /// <summary>
    /// The left splash sits at the x of LeftContainer1, with a y drawn at random between the y
    /// values of the two left markers.
    /// </summary>
    Vector3 GetLeftJuiceRandomPos()
    {
        Vector3 left1 = LeftContainer1.localPosition;
        Vector3 left2 = LeftContainer2.localPosition;

        Vector3 right1 = RightContainer1.localPosition;
        Vector3 right2 = RightContainer2.localPosition;

        
        float _y = UnityEngine.Random.Range(left1.y, left2.y);

        return new Vector3(left1.x, _y, 0);
    }

    /// <summary>
    /// The right splash uses the x of RightContainer1 but draws its y from the left markers' range,
    /// so both sides share one vertical band.
    /// </summary>
    Vector3 GetRightJuiceRandomPos()
    {
        Vector3 left1 = LeftContainer1.localPosition;
        Vector3 left2 = LeftContainer2.localPosition;

        Vector3 right1 = RightContainer1.localPosition;
        Vector3 right2 = RightContainer2.localPosition;
        
        float _x = UnityEngine.Random.Range(0, 1f);
        float _y = UnityEngine.Random.Range(left1.y, left2.y);
        return new Vector3(right1.x, _y, 0);
    }

    #region skillParticle
    [SerializeField] GameObject SkillParticle;
    /// <summary>
    /// Shows or hides the skill particle object directly.
    /// </summary>
    public void SetSkillParticle(bool isShow)
    {
        SkillParticle.SetActive(isShow);
    }
    #endregion

    #region 氪金
    [SerializeField] GameObject TurntableBtn;
    /// <summary>
    /// 转盘皮肤
    /// </summary>
    [SerializeField] GameObject TurntableSKin;
    [SerializeField] GameObject SignBtn;
    /// <summary>
    /// Coin payout flag for the end screen. ShowEmptyRevive sets it, while WaitToShowSkip and a
    /// completed payout in OnReviveExpiration clear it.
    /// </summary>
    bool IsGetGold = false;
    #endregion

    /// <summary>
    /// Shown by _Start only when UseAd is "1".
    /// </summary>
    [SerializeField] GameObject ReviveBtn;
    [SerializeField] GameObject DoubleEndBtn;
}
