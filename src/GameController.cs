/*
 * Runs the play field of a game in which a ball bounces along platforms set around a pole that the
 * player turns by dragging sideways. Platforms and tubes come from object pools as children of
 * poleRotator, and scroll toward negative z. Per-challenge and per-level tables set their spacing,
 * speed, angle spread, shooters, spots and movers. _Restart must run first: on its first call it
 * runs _Start, which builds the pools and lists that every other method uses. After that,
 * StartRound sets roundActive, and the player's callbacks (OnLandedOnPlatform, OnSpot, AddToScore,
 * MovePlatforms, OnPlayerDeath) move score and challenge progress forward. _Update is not a Unity
 * message, so it runs only when other code calls it, while Unity's own Update tracks only the
 * mouse button state for CheckInput.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance and other classes see the same flag. _Update sets it true while
    /// the field is scrolling and false once it stops, and calls OnGamePlayStatusChanged only on
    /// each change, not every frame.
    /// </summary>
    public static bool isGamePlay;

    public static bool isRescue;

    [Header("Unlocks")]

    [SerializeField]
    private GameObject[] unlockViewBalls;

    [SerializeField]
    private ParticleSystem[] unlockViewParticles;

    [SerializeField]
    private TextMesh unlockText;

    [SerializeField]
    private AudioClip unlockSound;

    /// <summary>
    /// Ball index most recently passed to ShowUnlockBall.
    /// </summary>
    public int currentUnlockingIndex;

    private int lastChallengeCount;

    /// <summary>
    /// Best score at the previous CheckForUnlock or _Start. A score threshold unlocks only when it
    /// lies above this value and at or below the current best.
    /// </summary>
    private int lastHighScore;

    /// <summary>
    /// Copied from cameFromLevel each time ShowUnlockBall runs.
    /// </summary>
    public bool shouldRelayerAfterEquip;

    /// <summary>
    /// True while the left mouse button is held, as kept by Update. When false, CheckInput drops
    /// its drag anchor and lets the pole coast on rotationVelocity instead of following the
    /// pointer.
    /// </summary>
    private bool isMove = true;

    /// <summary>
    /// Picked by _RestartWithLevel at levelIndex / 3, capped at 15, so the array needs at least 16
    /// entries to serve every level index.
    /// </summary>
    [SerializeField]
    private string[] challengeOrderStrings;

    /// <summary>
    /// Pending ball unlocks, shown one per CheckForUnlock call from the front of the list.
    /// </summary>
    private List<int> indicesToUnlock = new List<int>();

    /// <summary>
    /// Starts true, so the first leveling restart clears the score. AddToScore sets it false on a
    /// finished challenge, which lets the score carry into the next round, and OnPlayerDeath sets
    /// it back to true.
    /// </summary>
    private bool lostPreviousRound = true;

    private bool bgEnabled;

    private float initialFingerHeight;

    /// <summary>
    /// When true, the next CheckInput records a new anchor position instead of computing a drag
    /// delta. Death, challenge finish and button release set it back to true.
    /// </summary>
    private bool oldTouchNull = true;

    private int selectedLevel;

    private int completionPercentage;

    /// <summary>
    /// Set by AddToScore once the measure reaches the target. For challenges that do not count
    /// platforms, the finish then happens on the following AddToScore call.
    /// </summary>
    private bool completed;

    /// <summary>
    /// Keeps _Start to one run, so pools are created only once however many times _Restart is
    /// called.
    /// </summary>
    private bool started;

    private bool inputEnabled;

    /// <summary>
    /// Gates tube scrolling in _Update, drag rotation in CheckInput and TryStartRound. StartRound
    /// and Revive set it; death, finish and restart clear it.
    /// </summary>
    private bool roundActive;

    /// <summary>
    /// Allows at most one revive per round. Revive sets it and _Restart clears it.
    /// </summary>
    private bool revivedOnce;

    private bool shopActive;

    public bool fingerDown;

    /// <summary>
    /// When set, _Update stops scrolling tubes even during an active round.
    /// </summary>
    public bool gameplayFrozen;

    public bool tutorialActive;

    public bool tutorialGotCorrectInput;

    public bool tutorialAllowRotation;

    public int tutorialStepIndex;

    /// <summary>
    /// StartRound sets this during the tutorial. When _EndTutorial is asked to restart, it waits a
    /// frame at a time until this turns false.
    /// </summary>
    public bool tutorialMoving;

    public Animation[] tutorialAnim;

    /// <summary>
    /// Counted only while leveledChallengeNumber is 0. RotateBy ignores all rotation until it
    /// reaches 2, and MovePlatforms shortens the scroll step once it is at least 1.
    /// </summary>
    public int tutorialPlatformsHit;

    private float tutorialFloatTarget = 40f;

    private float tutorialFloatDir = 1f;

    private float tutorialFloatProgress;

    /// <summary>
    /// Platforms landed on this round, reset by _Restart and FinishChallenge. Revive adds one, and
    /// it feeds the progress bar, the revive threshold and platform-count challenges.
    /// </summary>
    private long platformCount;

    private long dotCount;

    private long dotHitCount;

    private long shooterCount;

    private long shooterHitCount;

    private long movingCount;

    /// <summary>
    /// Set by CompletedPlatform to the code from GetPlatformType, from 0 to 5.
    /// </summary>
    private long lastType;

    private long missedType;

    private float roundStartTime;

    /// <summary>
    /// Number of platforms spawned since the last _Restart. At 0 the platform is forced to 270
    /// degrees, and the tutorial and checker logic in SpawnPlatform also read it.
    /// </summary>
    private int platformsSpawnedThisLevel;

    [Header("Explosion Particles")]
    [SerializeField]
    private ParticleSystem checkerParticle;

    [Header("Platform Scale")]
    [SerializeField]
    private float minPlatformScale;

    [SerializeField]
    private int platformScaleDownCount;

    private float currentPlatformScale;

    private int platformScaleDownCounter;

    [Header("Platform Speed")]
    [SerializeField]
    private float startPlatformSpeed;

    [SerializeField]
    private float minPlatformSpeed;

    /// <summary>
    /// Taken off currentPlatformSpeed once every platformSpeedCount landings, never below
    /// minPlatformSpeed.
    /// </summary>
    [SerializeField]
    private float platformSpeedDelta;

    [SerializeField]
    private int platformSpeedCount;

    /// <summary>
    /// Passed to player.SetJumpDuration, so a smaller value gives shorter, faster jumps.
    /// CompletedPlatform lowers it, and _Restart sets it back to startPlatformSpeed.
    /// </summary>
    public float currentPlatformSpeed;

    private int platformSpeedCounter;

    [Header("Platform Angle Range")]
    [SerializeField]
    private float maxAngleRange;

    [SerializeField]
    private int platformAngleRangeCount;

    /// <summary>
    /// Width in degrees of the random spread around the previous platform's angle. A range of 20
    /// puts the next platform anywhere from 10 below to 10 above the last one.
    /// </summary>
    private float currentAngleRange;

    private int platformAngleRangeCounter;

    [Header("Shooter")]
    [SerializeField]
    private int shooterInterval;

    private int shooterCounter;

    private int currentShooterInterval;

    [Header("Marketing")]
    [SerializeField]
    private Transform fingerTransform;

    [SerializeField]
    private SpriteRenderer backgroundSprite;

    /// <summary>
    /// Its text is used as the download URL by LoadBackground.
    /// </summary>
    [SerializeField]
    private InputField backgroundInput;

    [Header("Procedural")]
    private int starCounter;

    /// <summary>
    /// Counts spawns down to the next platform that gets a spot, as long as that platform has no
    /// shooter.
    /// </summary>
    private int spotCounter;

    /// <summary>
    /// Counts spawns down to the next moving platform.
    /// </summary>
    private int movingCounter;

    /// <summary>
    /// Added to the score award through GetScoreDelta, so each step raises the points per award by
    /// one. It has no upper bound, and ResetProgressionIndex sets it back to 0.
    /// </summary>
    private int platformProgressionIndex;

    /// <summary>
    /// Held between 0 and 8. Platform vertical scale is 0.15 + 0.05 × this value, so it ranges from
    /// 0.15 to 0.55.
    /// </summary>
    private int platformHeightIndex;

    private int score;

    [SerializeField]
    private AudioSource clipPlayer;

    [SerializeField]
    private AudioClip popSound;

    [SerializeField]
    private AudioClip levelSound;

    /// <summary>
    /// Pitch added per pitchIndex step in PlaySound. A step of 0.05 with index 4 gives a pitch of
    /// 1.2.
    /// </summary>
    [SerializeField]
    private float platformPitchStep;

    /// <summary>
    /// Multiplied into rotationVelocity on each coasting call. At 0.9, a velocity of 20 becomes 18
    /// and then 16.2.
    /// </summary>
    [SerializeField]
    private float rotationDampening;

    /// <summary>
    /// Number of full pole turns made by a drag across the whole screen width.
    /// </summary>
    [SerializeField]
    private float revolutionsToScreenWidths;

    /// <summary>
    /// Per-call limit on rotation in RotateBy, in both directions.
    /// </summary>
    [SerializeField]
    private float maxRotationSpeedInDegrees;

    [SerializeField]
    private float rotationVelocityScalar;

    private Vector2 oldTouchPosition;

    /// <summary>
    /// Degrees applied by the latest drag. OnRubber keeps applying it with damping after release,
    /// and a new mouse press sets it to zero.
    /// </summary>
    private float rotationVelocity;

    private float m_rotationValue;

    /// <summary>
    /// Reused rotation vector. Only z is written, and x and y stay zero.
    /// </summary>
    private Vector3 deltaRotation;

    private bool touchDown;

    [Header("Controllers")]
    [SerializeField]
    private AppController appController;

    [SerializeField]
    private MenuController menuController;

    [SerializeField]
    private ChallengesController challengesController;

    [SerializeField]
    private ShopController shopController;

    [SerializeField]
    private Transform poleRotator;

    [SerializeField]
    private PlayerController player;

    [SerializeField]
    private CameraRig cameraRig;

    [SerializeField]
    private int platformColorCount;

    /// <summary>
    /// Steps once per ShootBalls call and wraps at platformColorCount.
    /// </summary>
    private int platformColorIndex;

    /// <summary>
    /// Set from menuController.GetColorOrder on every _Restart. It is indexed by
    /// platformColorIndex, so it needs at least platformColorCount entries.
    /// </summary>
    public int[] platformColorRemap;

    [SerializeField]
    private GameObject ballPrefab;

    [SerializeField]
    private GameObject[] _prefabs;

    /// <summary>
    /// Built in _Start, keyed by prefab object name. Two prefabs with the same name would make
    /// Dictionary.Add throw.
    /// </summary>
    private Dictionary<string, GameObject> prefabs;

    [SerializeField]
    private float platformZSeparation;

    /// <summary>
    /// This count includes the first platform at firstPlatZPos. _Restart adds initialPlatformCount
    /// - 1 more after it.
    /// </summary>
    [SerializeField]
    private int initialPlatformCount;

    [SerializeField]
    private float firstPlatZPos;

    /// <summary>
    /// Angle of the previous spawn. Each new platform is offset randomly from it, so the platforms
    /// wander around the pole as a chain.
    /// </summary>
    private float lastPlatformAngle;

    /// <summary>
    /// Kept in spawn order, nearest first. The removal loops in MovePlatforms rely on that order,
    /// because they stop at the first platform still in range.
    /// </summary>
    private List<PlatformController> spawnedPlatforms;

    private List<PlatformController> platformsToRemove;

    /// <summary>
    /// Anchor for the next platform's z. It is null after _Restart, so SpawnNextPlatform does
    /// nothing until SpawnPlatform has run once.
    /// </summary>
    private PlatformController lastSpawnedPlatform;

    [Header("Tubes")]
    [SerializeField]
    private GameObject tubePrefab;

    [SerializeField]
    private float tubeLength;

    /// <summary>
    /// Taken off each tube's local z on every scrolling _Update call. It is not scaled by frame
    /// time.
    /// </summary>
    [SerializeField]
    public float tubeSpeed;

    [SerializeField]
    private int tubeCount;

    [SerializeField]
    public AudioSource bgAudio;

    [SerializeField]
    public AudioClip gameSound;

    [SerializeField]
    public AudioClip menuSound;

    [SerializeField]
    public AudioClip endSound;

    /// <summary>
    /// Kept in z order, front first. _Update recycles from the front and appends at the back, so
    /// the count stays at tubeCount while scrolling.
    /// </summary>
    private List<GameObject> spawnedTubes;

    private List<GameObject> tubesToRemove;

    private GameObject lastSpawnedTube;

    /// <summary>
    /// Stop before Play rewinds the clip, so it replays from its start even if it was already
    /// playing. It expects tutorialAnim to hold at least two entries.
    /// </summary>
    public void PlayTutorialAnim0()
    {
        tutorialAnim[1].gameObject.SetActive(false);
        tutorialAnim[0].gameObject.SetActive(true);
        tutorialAnim[0].Stop();
        tutorialAnim[0].Play();
    }

    public void PlayTutorialAnim1()
    {
        tutorialAnim[0].gameObject.SetActive(false);
        tutorialAnim[1].gameObject.SetActive(true);
        tutorialAnim[1].Stop();
        tutorialAnim[1].Play();
    }

    private void HideTutorialAnim()
    {
        tutorialAnim[0].gameObject.SetActive(false);
        tutorialAnim[1].gameObject.SetActive(false);
    }

    /// <summary>
    /// Resets the round: clears stats and pools, sets difficulty from the level, then respawns
    /// tubes and platforms. The spawn step comes after the counters because SpawnPlatform reads
    /// them.
    /// </summary>
    public void _Restart(bool withLevel, string orderString, bool finishedLevel, bool interstitialDuringChallenge, bool cameFromLevel)
    {
        if (appController.LEVELING_ENABLED)
        {
            menuController.SetTotalDistance(-1);
        }
        appController.UpdateDayTimer();
        // Per-round landing statistics. FinishChallenge clears the same set.
        platformCount = 0L;
        dotCount = 0L;
        dotHitCount = 0L;
        shooterCount = 0L;
        shooterHitCount = 0L;
        movingCount = 0L;
        lastType = 0L;
        missedType = 0L;
        completed = false;
        // The tube colour is reset only outside challenges, so an active challenge keeps its own
        // colour.
        if (!challengesController.GetChallengeActive())
        {
            challengesController.ResetTubeColor();
        }
        // The colour order must be set before any SpawnPlatform call below, which reads
        // platformColorRemap.
        platformColorRemap = menuController.GetColorOrder(orderString);
        // On the first call this builds the pools and the platform and tube lists that the recycle
        // loops below use.
        if (!started)
        {
            _Start();
        }
        platformsSpawnedThisLevel = 0;
        // In leveling mode the score carries over after a won round. For example, a round that
        // finished a challenge with 120 points starts the next round at 120, while a death resets
        // it to 0.
        if (appController.LEVELING_ENABLED)
        {
            if (lostPreviousRound)
            {
                score = 0;
            }
        }
        else
        {
            score = 0;
        }
        platformProgressionIndex = 0;
        platformHeightIndex = 0;
        menuController.UpdateStarText();
        platformColorIndex = 0;
        // Every live platform and tube goes back to its pool before the lists are cleared, so no
        // spawned object is left in the scene untracked.
        for (int i = 0; i < spawnedPlatforms.Count; i++)
        {
            spawnedPlatforms[i]._Recycle();
        }
        spawnedPlatforms.Clear();
        platformsToRemove.Clear();
		int count = spawnedTubes.Count;
		for (int j = 0; j < count; j++)
		{
			spawnedTubes[j].Recycle();
		}
        
		spawnedTubes.Clear();
		tubesToRemove.Clear();
        // Clearing both anchors makes SpawnNextTube start again at z 0 and lets the first
        // SpawnPlatform set a fresh platform chain.
        lastSpawnedPlatform = null;
        lastSpawnedTube = null;
        // Defaults come from the leveledChallengeNumber-based properties. The level switch below
        // may then override some of them.
        currentPlatformScale = startPlatformScale;
        platformScaleDownCounter = platformScaleDownCount;
        currentAngleRange = startAngleRange;
        platformAngleRangeCounter = platformAngleRangeCount;
        // Random.Range with int bounds leaves out the upper bound, so the first mover comes after
        // 40 to 59 spawns and the first shooter after shooterInterval to shooterInterval + 9.
        movingCounter = 40 + Random.Range(0, 20);
        shooterCounter = shooterInterval + Random.Range(0, 10);
        // The level index is shifted by one, so no challenge (-1) maps to case 0. For example,
        // challenge 4 maps to case 5 and sets the first shooter 10 spawns in.
        int levelKey = challengesController.GetCurrentLevel() + 1;
        switch (levelKey)
        {
            case 0:
                shooterInterval = 20;
                startPlatformSpeed = 0.25f;
                minPlatformSpeed = 0.18f;
                break;
            case 5:
                shooterCounter = 10;
                break;
            case 7:
                movingCounter = 10;
                break;
            case 9:
                shooterCounter = 10;
                break;
            case 10:
                currentAngleRange = startAngleRange * 1.5f;
                break;
            case 11:
                currentAngleRange = startAngleRange * 1.5f;
                break;
            case 13:
                startPlatformSpeed = 0.2f;
                minPlatformSpeed = 0.18f;
                break;
            case 14:
                currentAngleRange = startAngleRange * 3f;
                break;
            case 15:
                movingCounter = 10;
                break;
            case 16:
                currentAngleRange = startAngleRange * 3f;
                break;
            case 18:
                startPlatformSpeed = 0.5f;
                minPlatformSpeed = 0.18f;
                break;
            case 19:
                startPlatformSpeed = 0.18f;
                minPlatformSpeed = 0.18f;
                break;
            case 20:
                currentAngleRange = startAngleRange * 2f;
                break;
            case 21:
                movingCounter = 5;
                break;
            case 23:
                shooterCounter = 5;
                break;
            case 24:
                currentAngleRange = startAngleRange * 2f;
                startPlatformSpeed = 0.23f;
                minPlatformSpeed = 0.18f;
                break;
            case 26:
                movingCounter = 5;
                break;
            case 27:
                currentAngleRange = startAngleRange * 3f;
                startPlatformSpeed = 0.23f;
                minPlatformSpeed = 0.18f;
                break;
            case 28:
                movingCounter = 2;
                break;
            case 29:
                movingCounter = 2;
                break;
            case 31:
                shooterCounter = 15;
                break;
            case 32:
                currentAngleRange = 0f;
                shooterCounter = 5;
                startPlatformSpeed = 0.18f;
                minPlatformSpeed = 0.18f;
                break;
            case 33:
                shooterCounter = 2;
                break;
            case 34:
                currentAngleRange = startAngleRange * 2f;
                startPlatformSpeed = 0.2f;
                minPlatformSpeed = 0.18f;
                break;
            case 35:
                movingCounter = 10;
                shooterCounter = 10;
                break;
            case 36:
                currentAngleRange = 0f;
                movingCounter = 15;
                break;
            case 37:
                currentAngleRange = 0f;
                break;
            case 38:
                currentAngleRange = 0f;
                startPlatformSpeed = 0.5f;
                minPlatformSpeed = 0.18f;
                movingCounter = 2;
                break;
            case 39:
                currentAngleRange = startAngleRange * 4f;
                break;
            case 40:
                movingCounter = 5;
                shooterCounter = 10;
                break;
            case 41:
                currentAngleRange = startAngleRange * 4f;
                movingCounter = 10;
                break;
            case 42:
                currentAngleRange = startAngleRange * 5f;
                movingCounter = 5;
                break;
            case 43:
                startPlatformSpeed = 0.2f;
                minPlatformSpeed = 0.18f;
                break;
            case 44:
                currentAngleRange = 0f;
                movingCounter = 2;
                break;
            case 45:
                currentAngleRange = startAngleRange * 3f;
                break;
            case 46:
                shooterCounter = 15;
                break;
            case 47:
                movingCounter = 10;
                break;
            case 48:
                startPlatformSpeed = 0.5f;
                minPlatformSpeed = 0.18f;
                movingCounter = 2;
                break;
            case 49:
                shooterCounter = 10;
                currentAngleRange = startAngleRange * 3f;
                break;
            case 50:
                currentAngleRange = 0f;
                shooterCounter = 5;
                startPlatformSpeed = 0.18f;
                minPlatformSpeed = 0.18f;
                break;
        }
        // Records the first shooter gap chosen above, including any level override.
        currentShooterInterval = shooterCounter;
        // The first star countdown lasts 20 to 34 spawns and the first spot countdown 5 to 14.
        starCounter = 20 + Random.Range(0, 15);
        spotCounter = 5 + Random.Range(0, 10);
        // Read after the switch, so the speed overrides above apply to this round.
        currentPlatformSpeed = startPlatformSpeed;
        platformSpeedCounter = platformSpeedCount;
        // Tubes are laid end to end from z 0, each tubeLength after the previous one.
        for (int k = 0; k < tubeCount; k++)
        {
            SpawnNextTube();
        }
        // Only the first platform uses firstPlatZPos. Each later one is placed from the previous
        // platform's z.
        string platPrefabName = "p_reg";
        SpawnPlatform(platPrefabName, firstPlatZPos);
        for (int l = 1; l < initialPlatformCount; l++)
        {
            SpawnNextPlatform();
        }
        player._Restart();
        // Set after player._Restart so the new jump timing is not replaced by the player's own
        // reset.
        player.SetJumpDuration(currentPlatformSpeed);
        SetPoleRotation(0f);
        deltaRotation = Vector3.zero;
        // The unlock check runs only on plain restarts. If an unlock is shown or the round came
        // from a level, input stays off here and is not turned on by this method.
        bool showsUnlock = false;
        if (!withLevel)
        {
            showsUnlock = CheckForUnlock(cameFromLevel);
        }
        // The round stays inactive until StartRound, so nothing scrolls and drag has no effect
        // until then.
        roundActive = false;
        revivedOnce = false;
        if (!showsUnlock && !cameFromLevel)
        {
            StartCoroutine(WaitThenEnableInput());
        }
    }

    /// <summary>
    /// The index is put at the front, shown, and removed at once, so the pending queue ends as it
    /// was. The ball is shown even if no threshold was crossed.
    /// </summary>
    public void UnlockNowAtIndex(int ballIndex)
    {
        indicesToUnlock.Insert(0, ballIndex);
        StartCoroutine(ShowUnlockBall(indicesToUnlock[0], true, false));
        indicesToUnlock.RemoveAt(0);
    }

    /// <summary>
    /// Score unlocks fire when a threshold lies between the last seen best and the current best, so
    /// each is crossed once. Games-played unlocks fire while not yet completed or queued. Only the
    /// first queued unlock is shown per call; the rest wait in indicesToUnlock.
    /// </summary>
    public bool CheckForUnlock(bool cameFromLevel)
    {
        print("CheckForUnlock");
        // For example, with lastHighScore 150 and a best of 600, the score thresholds at 199 and
        // 499 are crossed, so indices 4 and 5 are queued.
        if (appController.bestScore > lastHighScore)
        {
            if (lastHighScore < 199 && appController.bestScore >= 199)
            {
                indicesToUnlock.Add(4);
            }
            if (lastHighScore < 499 && appController.bestScore >= 499)
            {
                indicesToUnlock.Add(5);
            }
            if (lastHighScore < 999 && appController.bestScore >= 999)
            {
                indicesToUnlock.Add(6);
            }
            if (lastHighScore < 3999 && appController.bestScore >= 3999)
            {
                indicesToUnlock.Add(7);
            }
        }
        // For example, with 12 games played and no balls completed, indices 0 and 1 are queued.
        // Index 0 is shown now, and index 1 waits for the next call.
        if (appController.lifetimeTotalGamesPlayed >= 2 && !appController.ballCompletions[0] && !indicesToUnlock.Contains(0))
        {
            indicesToUnlock.Add(0);
        }
        if (appController.lifetimeTotalGamesPlayed >= 10 && !appController.ballCompletions[1] && !indicesToUnlock.Contains(1))
        {
            indicesToUnlock.Add(1);
        }
        if (appController.lifetimeTotalGamesPlayed >= 40 && !appController.ballCompletions[2] && !indicesToUnlock.Contains(2))
        {
            indicesToUnlock.Add(2);
        }
        if (appController.lifetimeTotalGamesPlayed >= 99 && !appController.ballCompletions[3] && !indicesToUnlock.Contains(3))
        {
            indicesToUnlock.Add(3);
        }
        foreach (int item in indicesToUnlock)
        {
            Debug.LogError("this.indicesToUnlock:" + item);
        }
        bool result = indicesToUnlock.Count > 0;
        if (result)
        {
            StartCoroutine(ShowUnlockBall(indicesToUnlock[0], false, cameFromLevel));
            indicesToUnlock.RemoveAt(0);
        }
        // Snapshots are taken after the checks, so the next call compares against this call's
        // best.
        lastChallengeCount = appController.leveledChallengeNumber;
        lastHighScore = appController.bestScore;
        return result;
    }

    /// <summary>
    /// Marks the ball completed and saves it before any visuals, so a later CheckForUnlock no
    /// longer queues this index.
    /// </summary>
    private IEnumerator ShowUnlockBall(int index, bool instant, bool cameFromLevel)
    {
        appController.ballCompletions[index] = true;
        appController.SaveBallCompletions(index);
        if (cameFromLevel)
        {
            shouldRelayerAfterEquip = true;
        }
        else
        {
            shouldRelayerAfterEquip = false;
        }
        shopController.UpdateAll();
        currentUnlockingIndex = index;
        // Hides the pole and ball while the unlock is shown. HideUnlockBall turns them back on.
        poleRotator.gameObject.SetActive(false);
        player.gameObject.SetActive(false);
        menuController.ShowUnlockBall();
        unlockText.transform.parent.gameObject.SetActive(true);
        unlockText.gameObject.GetComponent<Animation>().Play("3d-text-pop");
        // Waits 0.1 seconds so the text pop starts before the ball and particles appear.
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < unlockViewBalls.Length; i++)
        {
            bool active = i == index;
            unlockViewBalls[i].SetActive(active);
        }
        // The pop animation sits on the shared parent of the view balls, which is reached through
        // element 0.
        unlockViewBalls[0].transform.parent.gameObject.GetComponent<Animation>().Play("view-ball-pop");
        for (int j = 0; j < unlockViewParticles.Length; j++)
        {
            unlockViewParticles[j].Play();
        }
        PlaySound(clipPlayer, unlockSound);
    }

    /// <summary>
    /// Undoes ShowUnlockBall and makes the shop and challenge panels interactive again.
    /// </summary>
    public void HideUnlockBall()
    {
        shopController.SetInteractable(true);
        shopController.SetOut(false);
        challengesController.SetInteractable(true);
        challengesController.SetOut(false);
        for (int i = 0; i < unlockViewBalls.Length; i++)
        {
            unlockViewBalls[i].SetActive(false);
        }
        unlockText.transform.parent.gameObject.SetActive(false);
        poleRotator.gameObject.SetActive(true);
        player.gameObject.SetActive(true);
    }

    public void RestartWithLevel(int levelIndex, bool challengeRestart)
    {
        StartCoroutine(_RestartWithLevel(levelIndex, challengeRestart));
    }

    private IEnumerator _RestartWithLevel(int levelIndex, bool challengeRestart)
    {
        // A fresh level start shows the frost effect and waits 0.3 seconds first. A challenge
        // restart skips this and restarts at once.
        if (!challengeRestart)
        {
            menuController.StartFrostToLevel();
            yield return new WaitForSeconds(0.3f);
        }
        StartCoroutine(challengesController.AfterStartButton(challengeRestart));
        menuController.FrostToLevel();
        // Three levels share each colour order. Level index 50 gives 16, which is capped to 15.
        int orderIndex = levelIndex / 3;
        if (orderIndex > 15)
        {
            orderIndex = 15;
        }
        string orderString = challengeOrderStrings[orderIndex];
        // withLevel is true, so no unlock check runs. cameFromLevel is false, so input comes back
        // after WaitThenEnableInput's delay.
        _Restart(true, orderString, false, false, false);
    }

    /// <summary>
    /// Refuses while a round is running or a challenge is active, and reports whether it started
    /// one. StartLevelRound skips both checks.
    /// </summary>
    public bool TryStartRound()
    {
        if (!roundActive && !challengesController.GetChallengeActive())
        {
            StartRound();
            return true;
        }
        return false;
    }

    public void StartLevelRound()
    {
        StartRound();
    }

    /// <summary>
    /// The start button timer runs alongside, so the button and input come back at about the same
    /// moment, after t seconds.
    /// </summary>
    public IEnumerator WaitThenEnableInput(float t = 0.5f)
    {
        StartCoroutine(menuController.WaitThenEnableStartButton(t));
        yield return new WaitForSeconds(t);
        SetInputEnabled(true);
    }

    public void HideForShop()
    {
        poleRotator.gameObject.SetActive(false);
        player.Pause();
        shopActive = true;
        SetInputEnabled(false);
    }

    /// <summary>
    /// An index of -1 keeps the current ball and only resumes play.
    /// </summary>
    public void Show(int ballIndex)
    {
        if (ballIndex != -1)
        {
            player.SwitchBall(ballIndex);
        }
        player.Resume();
        poleRotator.gameObject.SetActive(true);
        shopActive = false;
        SetInputEnabled(true);
    }

    public void GetMaterialValuesForBall(int ballIndex, ref float metallic, ref float smoothness)
    {
        player.GetMaterialValuesForBall(ballIndex, ref metallic, ref smoothness);
    }

    /// <summary>
    /// Platforms are updated on every call, even between rounds. Tubes scroll only while a round is
    /// active, not frozen, and not held by the tutorial.
    /// </summary>
    public void _Update()
    {
        if (inputEnabled)
        {
            CheckInput();
        }
        int count = spawnedPlatforms.Count;
        for (int i = 0; i < count; i++)
        {
            // List entries are checked for null before their _Update is called.
            if (spawnedPlatforms[i] != null)
            {
                spawnedPlatforms[i]._Update();
            }
        }
        // During the tutorial the field scrolls only while tutorialMoving is set. Outside the
        // tutorial this condition is always true.
        bool tutorialAllowsScroll = (tutorialActive && tutorialMoving) || !tutorialActive;
        if ((roundActive && !gameplayFrozen) && tutorialAllowsScroll)
        {
            if (!isGamePlay)
            {
                isGamePlay = true;
                OnGamePlayStatusChanged();
            }
            int tubeTotal = spawnedTubes.Count;
            for (int j = 0; j < tubeTotal; j++)
            {
                // The bound is checked again because a removal during the loop would leave
                // tubeTotal larger than the list.
                if (j < spawnedTubes.Count && !(spawnedTubes[j] == null))
                {
                    Vector3 localPosition = spawnedTubes[j].transform.localPosition;
                    localPosition.z -= tubeSpeed;
                    spawnedTubes[j].transform.localPosition = localPosition;
                    // Tubes are children of the turning pole. Setting their world rotation to
                    // identity keeps them from turning with it.
                    spawnedTubes[j].transform.rotation = Quaternion.identity;
                }
            }
            // Scans from the front and stops at the first tube at or beyond world z -30. This
            // works only because spawnedTubes is in z order.
            float recycleZ = -30f;
            for (int k = 0; k < spawnedTubes.Count; k++)
            {
                if (spawnedTubes[k].transform.position.z >= recycleZ)
                {
                    break;
                }
                tubesToRemove.Add(spawnedTubes[k]);
            }
            int removedCount = tubesToRemove.Count;
            for (int l = 0; l < removedCount; l++)
            {
                tubesToRemove[l].Recycle();
                spawnedTubes.Remove(tubesToRemove[l]);
            }
            tubesToRemove.Clear();
            // One new tube is appended per recycled tube. For example, recycling two tubes spawns
            // two more after lastSpawnedTube, so the tube count is unchanged.
            for (int m = 0; m < removedCount; m++)
            {
                SpawnNextTube();
            }
        }
        else if (isGamePlay)
        {
            isGamePlay = false;
            OnGamePlayStatusChanged();
        }
    }

    public void OnFingerEnabled(bool value)
    {
        fingerTransform.gameObject.SetActive(value);
    }

    public void OnFingerHeight(float height)
    {

    }

    public void OnGamePlayStatusChanged()
    {
    }

    /// <summary>
    /// Shows the background sprite and hides the mesh of every tube spawned at this moment. Turning
    /// the background off shows those meshes again.
    /// </summary>
    public void OnBackgroundEnabled(bool value)
    {
        backgroundSprite.gameObject.SetActive(value);
        for (int i = 0; i < spawnedTubes.Count; i++)
        {
            spawnedTubes[i].GetComponentInChildren<MeshRenderer>().enabled = !value;
        }
        bgEnabled = value;
    }

    public void LoadBackground()
    {
        string url = backgroundInput.text;
        StartCoroutine(RetrieveBackground(url));
    }

    /// <summary>
    /// The texture starts at 2048 square, and LoadImageIntoTexture replaces its size with the
    /// image's own size. The sprite pivot is its centre.
    /// </summary>
    private IEnumerator RetrieveBackground(string url)
    {
        Texture2D tex = new Texture2D(2048, 2048, TextureFormat.RGBA32, false);
        using (WWW www = new WWW(url))
        {
            yield return www;
            www.LoadImageIntoTexture(tex);
            backgroundSprite.sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), Vector2.one * 0.5f);
            // Scale depends only on image height. A height of 1680 gives a scale of 10, and a
            // height of 4200 gives 4.
            float scale = 16800f / tex.height;
            backgroundSprite.transform.localScale = new Vector3(scale, scale, 1f);
            backgroundSprite.color = Color.white;
        }
    }

    /// <summary>
    /// The number comes from the button name, so "Level-12" selects 12. A name that does not parse
    /// leaves 0, because TryParse writes 0 on failure.
    /// </summary>
    public void OnLevelSelected(GameObject btnLevel)
    {
        int result = 0;
        int.TryParse(btnLevel.name.Replace("Level-", string.Empty), out result);
        // Set before OnRestart so the difficulty properties read the new level during the restart.
        appController.leveledChallengeNumber = result;
        selectedLevel = result;
        menuController.UpdateEndPointLevels();
        appController.OnRestart();
        Debug.Log("On Level Selected.." + result);
    }

    public void OnLevelSelectorStatusChanged(bool value)
    {
        GameObject.Find("Level-Selector").transform.Find("Scroll").gameObject.SetActive(value);
    }

    public bool GetInputEnabled()
    {
        return inputEnabled;
    }

    public void SetInputEnabled(bool value)
    {
        inputEnabled = value;
    }

    /// <summary>
    /// These saves run 3 seconds later instead of at the moment of the result.
    /// </summary>
    private IEnumerator WaitThenSaveLifetimeTotalGamesPlayed()
    {
        yield return new WaitForSeconds(3f);
        appController.SaveLifetimeTotalGamesPlayed();
    }

    public IEnumerator WaitThenSaveChallengeCompletions()
    {
        yield return new WaitForSeconds(3f);
        appController.SaveChallengeCompletions();
    }

    private IEnumerator WaitThenSaveBestScore()
    {
        yield return new WaitForSeconds(3f);
        appController.SaveBestScore();
    }

    /// <summary>
    /// Ends a won challenge: it stops input and the round, plays the finish effects, then shows the
    /// finish panel with the score.
    /// </summary>
    public IEnumerator FinishChallenge(int levelIndex)
    {
        // The progression event is sent only when the player has opted in.
        if (appController.gdprOptIn)
        {
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "game", (appController.leveledChallengeNumber - 1).ToString());
        }
        platformCount = 0L;
        dotCount = 0L;
        dotHitCount = 0L;
        shooterCount = 0L;
        shooterHitCount = 0L;
        movingCount = 0L;
        lastType = 0L;
        missedType = 0L;
        // Drag state is reset along with input, so the next round starts with a fresh anchor and
        // no coasting.
        SetInputEnabled(false);
        oldTouchNull = true;
        oldTouchPosition = Vector2.zero;
        rotationVelocity = 0f;
        roundActive = false;
        // In leveling mode AddToScore's UpdateBest has already counted this game.
        if (!appController.LEVELING_ENABLED)
        {
            appController.lifetimeTotalGamesPlayed++;
        }
        StartCoroutine(WaitThenSaveLifetimeTotalGamesPlayed());
        if (appController.vibrationEnabled)
        {
            Native.HapticFeedback(HapticType.ESHapticTypeLight);
        }
        // The spin and the checker burst both use the player's last platform, which must not be
        // null here.
        StartCoroutine(player.GetLastPlatform().SpinFinish());
        checkerParticle.gameObject.transform.position = player.GetLastPlatform().gameObject.transform.position;
        checkerParticle.Play();
        StartCoroutine(player.FlipInPlace());
        yield return new WaitForSeconds(0f);
        PlaySound(clipPlayer, levelSound);
        // After the sound, confetti comes 0.4 seconds later and the finish panel another 0.55
        // seconds after that.
        yield return new WaitForSeconds(0.4f);
        player.Confetti();
        yield return new WaitForSeconds(0.1f);
        yield return new WaitForSeconds(0.45f);
        menuController.ShowEmptyRevive();
        menuController.ShowFinishChallenge(score);
        yield return new WaitForSeconds(0.7f);
    }

    /// <summary>
    /// Acts only while leveledChallengeNumber is 0. Calls on later levels, such as the one from
    /// OnPlayerDeath, do nothing.
    /// </summary>
    public void EndTutorial(bool restart)
    {
        if (appController.leveledChallengeNumber == 0)
        {
            StartCoroutine(_EndTutorial(restart));
        }
    }

    private IEnumerator _EndTutorial(bool restart)
    {
        if (restart)
        {
            // When restarting, waits one frame at a time until the tutorial scroll has stopped,
            // then stops the bounce.
            while (tutorialMoving)
            {
                yield return null;
            }
            player.StopBounce();
        }
        tutorialActive = false;
        // Moves the player to level 1 and saves it, so any later EndTutorial call does nothing.
        appController.leveledChallengeNumber = 1;
        appController.SaveLeveledChallengeNumber();
        menuController.OnEndTutorial();
        HideTutorialAnim();
        if (restart)
        {
            appController.OnRestart();
        }
        if (restart)
        {
            menuController.EndTutorialFrost();
        }
        yield return new WaitForSeconds(0.1f);
        menuController.startButtonClickable = true;
    }

    /// <summary>
    /// Handles a death: it stops input and the round, records the best score, then after 0.3
    /// seconds either ends the round or offers a revive.
    /// </summary>
    public IEnumerator OnPlayerDeath()
    {
        if (appController.gdprOptIn)
        {
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, "game", appController.leveledChallengeNumber.ToString());
        }
        // Deaths in the tutorial (level 0) do not count toward session games or deaths.
        if (appController.leveledChallengeNumber != 0)
        {
            appController.gamesPlayedThisSession++;
            appController.totalDeathCount++;
        }
        EndTutorial(false);
        cameraRig.Shake();
        if (appController.vibrationEnabled)
        {
            Native.HapticFeedback(HapticType.ESHapticTypeLight);
        }
        SetInputEnabled(false);
        oldTouchNull = true;
        oldTouchPosition = Vector2.zero;
        rotationVelocity = 0f;
        roundActive = false;
        OnEndTouch();
        // UpdateBest also adds one to games played and saves that count, whether or not the score
        // is a new best.
        bool hasNewBest = UpdateBest();
        lostPreviousRound = true;
        yield return new WaitForSeconds(0.3f);
        // Outside a challenge a revive needs more platforms than the threshold. With a threshold
        // of 10, a round with exactly 10 landings ends without a revive offer.
        bool tooFewPlatforms = !challengesController.GetChallengeActive() && !(platformCount > appController.revivePlatfromThreshHold);
        // The revive is offered only if none was used this round, the platform rule allows it, and
        // a rewarded ad is available.
        if (revivedOnce || tooFewPlatforms || !AdController.Instance.isRewardedAvailable() || revivedOnce)
        {
            yield return new WaitForSeconds(0.1f);
            menuController.ImmediateEndRound();
        }
        else
        {
            menuController.ShowRevive(hasNewBest, revivedOnce);
        }
    }

    public void OnStar(int count)
    {
        appController.coinCount += count;
        menuController.UpdateStarText();
    }

    public void OnShooter()
    {
        shooterHitCount++;
    }

    /// <summary>
    /// Grows every platform one height step while below the cap of 8. The three parameters do not
    /// change the result.
    /// </summary>
    public void OnSpot(bool hadSpot, bool wasMoving, bool hadShooter)
    {
        dotHitCount++;
        if (platformHeightIndex < 8)
        {
            StartCoroutine(GrowAllPlatforms());
        }
        if (appController.vibrationEnabled)
        {
            Native.HapticFeedback(HapticType.ESHapticTypeRigid);
        }
    }

    /// <summary>
    /// Eases all platforms up one height step with an overshoot. At height index 2 they go from
    /// 0.25 to 0.36 over 0.2 seconds, then settle to 0.30 over 0.1 seconds.
    /// </summary>
    private IEnumerator GrowAllPlatforms()
    {
        float growAnimOriginScale = 0.15f;
        float growAnimDeltaScale = 0.05f;
        float startScale = growAnimOriginScale + platformHeightIndex * growAnimDeltaScale;
        float stopScale = growAnimOriginScale + (platformHeightIndex + 1) * growAnimDeltaScale;
        float overshoot = 1.2f;
        float overshootStep1Dur = 0.2f;
        float time = 0f;
        while (time < overshootStep1Dur)
        {
            time += Time.deltaTime;
            float t = Tools.Juice(time / overshootStep1Dur, Tools.Flavor.COS);
            float vScale = Mathf.Lerp(startScale, stopScale * overshoot, t);
            // The platform count is read again each frame, so platforms spawned or removed during
            // the animation are handled.
            int platCount = spawnedPlatforms.Count;
            for (int j = 0; j < platCount; j++)
            {
                spawnedPlatforms[j].SetVerticalScale(vScale);
            }
            yield return new WaitForEndOfFrame();
        }
        float overshootStep2Dur = 0.1f;
        time = 0f;
        while (time < overshootStep2Dur)
        {
            time += Time.deltaTime;
            float t = Tools.Juice(time / overshootStep2Dur, Tools.Flavor.SIN);
            float vScale = Mathf.Lerp(stopScale * overshoot, stopScale, t);
            int platCount = spawnedPlatforms.Count;
            for (int k = 0; k < platCount; k++)
            {
                spawnedPlatforms[k].SetVerticalScale(vScale);
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Resets the height index at once, so platforms spawned from now on use the base scale. The
    /// rest then animate from the old height down to 0.15.
    /// </summary>
    private IEnumerator ShrinkAllPlatforms()
    {
        float growAnimOriginScale = 0.15f;
        float growAnimDeltaScale = 0.05f;
        float startScale = growAnimOriginScale + platformHeightIndex * growAnimDeltaScale;
        float stopScale = growAnimOriginScale;
        platformHeightIndex = 0;
        // At height index 4 this goes from 0.35 to 0.15 over 0.3 seconds. The final loop below
        // sets exactly 0.15 whatever the last eased value was.
        float overshootStep1Dur = 0.3f;
        float time = 0f;
        while (time < overshootStep1Dur)
        {
            time += Time.deltaTime;
            float t = Tools.Juice(time / overshootStep1Dur, Tools.Flavor.SMOOTH);
            float vScale = Mathf.Lerp(startScale, stopScale, t);
            int count = spawnedPlatforms.Count;
            for (int j = 0; j < count; j++)
            {
                spawnedPlatforms[j].SetVerticalScale(vScale);
            }
            yield return new WaitForEndOfFrame();
        }
        int platCount = spawnedPlatforms.Count;
        for (int i = 0; i < platCount; i++)
        {
            spawnedPlatforms[i].SetVerticalScale(stopScale);
        }
    }

    /// <summary>
    /// Gives static platforms codes 0 to 2 and moving ones 3 to 5: plain, then dot, then shooter. A
    /// spot takes priority over a shooter, so a moving platform with both gives 4.
    /// </summary>
    private long GetPlatformType(bool hadSpot, bool wasMoving, bool hadShooter)
    {
        long result;
        if (!wasMoving)
        {
            result = 0L;
            if (hadSpot)
            {
                result = 1L;
            }
            else if (hadShooter)
            {
                result = 2L;
            }
        }
        else
        {
            result = 3L;
            if (hadSpot)
            {
                result = 4L;
            }
            else if (hadShooter)
            {
                result = 5L;
            }
        }
        return result;
    }

    /// <summary>
    /// Counts the landing, then steps the speed. With platformSpeedCount 5, delta 0.01 and a start
    /// of 0.25, the fifth landing gives 0.24 and updates the jump duration.
    /// </summary>
    private void CompletedPlatform(bool hadSpot, bool wasMoving, bool hadShooter)
    {
        platformCount++;
        if (hadSpot)
        {
            dotCount++;
        }
        if (wasMoving)
        {
            movingCount++;
        }
        if (hadShooter)
        {
            shooterCount++;
        }
        lastType = GetPlatformType(hadSpot, wasMoving, hadShooter);
        platformSpeedCounter--;
        // The check uses equality, so a platformSpeedCount of zero or less makes the counter pass
        // zero and the speed never changes.
        if (platformSpeedCounter == 0)
        {
            currentPlatformSpeed -= platformSpeedDelta;
            if (currentPlatformSpeed < minPlatformSpeed)
            {
                currentPlatformSpeed = minPlatformSpeed;
            }
            player.SetJumpDuration(currentPlatformSpeed);
            platformSpeedCounter = platformSpeedCount;
        }
        float timeFrame = currentPlatformSpeed;
        // The progress bar gets the landing count and the current jump time.
        menuController.SetProgressPerc((int)platformCount, timeFrame);
    }

    public void OnLandedOnPlatform(bool hadSpot, bool wasMoving, bool hadShooter)
    {
        if (appController.vibrationEnabled)
        {
            Native.HapticFeedback(HapticType.ESHapticTypeMedium);
        }
        if (appController.leveledChallengeNumber == 0)
        {
            tutorialPlatformsHit++;
        }
        CompletedPlatform(hadSpot, wasMoving, hadShooter);
    }

    /// <summary>
    /// Adds delta to the score, works out the current challenge's measure and target, updates the
    /// score display, and returns true only on the call that finishes the challenge.
    /// </summary>
    public bool AddToScore(int delta)
    {
        if (tutorialActive)
        {
            return false;
        }
        score += delta;
        // Compared before any UpdateBest, so it shows whether this score beats the stored best.
        bool isNewBest = score > appController.bestScore;
        int currentLevel = challengesController.GetCurrentLevel();
        int target = -1;
        int measure = score;
        bool countsShooterHits = false;
        bool countsPlatforms = false;
        // Leveling rounds without a challenge count landed platforms toward DefaultLCount. Neither
        // switch below has a case for -1, so these values stay.
        if (appController.LEVELING_ENABLED && currentLevel == -1)
        {
            target = appController.DefaultLCount;
            measure = (int)platformCount;
            countsPlatforms = true;
        }
        // Sets the target for each challenge index. Indices without a case keep -1 unless the
        // leveling branch above set one.
        switch (currentLevel)
        {
            case 0:
                target = 10;
                break;
            case 1:
                target = 5;
                break;
            case 2:
                target = 50;
                break;
            case 3:
                target = 10;
                break;
            case 4:
                target = 2;
                break;
            case 5:
                target = 15;
                break;
            case 6:
                target = 18;
                break;
            case 7:
                target = 100;
                break;
            case 8:
                target = 4;
                break;
            case 9:
                target = 40;
                break;
            case 10:
                target = 15;
                break;
            case 11:
                target = 150;
                break;
            case 12:
                target = 60;
                break;
            case 13:
                target = 100;
                break;
            case 14:
                target = 15;
                break;
            case 15:
                target = 15;
                break;
            case 16:
                target = 200;
                break;
            case 17:
                target = 20;
                break;
            case 18:
                target = 50;
                break;
            case 19:
                target = 20;
                break;
            case 20:
                target = 45;
                break;
            case 21:
                target = 50;
                break;
            case 22:
                target = 8;
                break;
            case 23:
                target = 60;
                break;
            case 24:
                target = 25;
                break;
            case 25:
                target = 30;
                break;
            case 26:
                target = 50;
                break;
            case 27:
                target = 7;
                break;
            case 28:
                target = 30;
                break;
            case 29:
                target = 300;
                break;
            case 30:
                target = 4;
                break;
            case 31:
                target = 20;
                break;
            case 32:
                target = 100;
                break;
            case 33:
                target = 40;
                break;
            case 34:
                target = 4;
                break;
            case 35:
                target = 20;
                break;
            case 36:
                target = 10;
                break;
            case 37:
                target = 25;
                break;
            case 38:
                target = 50;
                break;
            case 39:
                target = 4;
                break;
            case 40:
                target = 50;
                break;
            case 41:
                target = 50;
                break;
            case 42:
                target = 100;
                break;
            case 43:
                target = 51;
                break;
            case 44:
                target = 300;
                break;
            case 45:
                target = 6;
                break;
            case 46:
                target = 400;
                break;
            case 47:
                target = 10;
                break;
            case 48:
                target = 8;
                break;
            case 49:
                target = 500;
                break;
        }
        // Picks what each challenge measures: landed platforms, score, dot hits, or shooter hits.
        // Only the platform-counting groups set countsPlatforms. For those, reaching the target
        // finishes the challenge on this same call.
        switch (currentLevel)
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
                measure = (int)platformCount;
                countsPlatforms = true;
                break;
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
                measure = (int)platformCount;
                countsPlatforms = true;
                break;
            case 2:
            case 7:
            case 11:
            case 13:
            case 16:
            case 21:
            case 29:
            case 32:
            case 42:
            case 44:
            case 46:
            case 49:
                measure = score;
                break;
            case 3:
            case 5:
            case 6:
            case 14:
            case 31:
            case 35:
            case 36:
                measure = (int)dotHitCount;
                break;
            case 4:
            case 8:
            case 22:
            case 30:
            case 34:
            case 39:
            case 45:
            case 48:
                measure = (int)shooterHitCount;
                countsShooterHits = true;
                break;
        }
        if (challengesController.GetChallengeActive())
        {
            completionPercentage = (int)((float)measure / (float)target);
        }
        // -1 tells the menu not to show a shooter count. Only shooter-hit challenges
        // (countsShooterHits) pass the real count.
        int shooterHits = (!countsShooterHits) ? (-1) : ((int)shooterHitCount);
        // In a challenge the shown value stops at the target. With a target of 10 and a measure of
        // 12, the menu shows 10. In leveling mode the raw score is always shown instead.
        int shownScore = (currentLevel == -1) ? measure : Mathf.Min(measure, target);
        if (appController.LEVELING_ENABLED)
        {
            shownScore = score;
        }
        menuController.UpdateScore(shownScore, isNewBest, shooterHits);
        // Without countsPlatforms, finishing depends on completed, which is only set further down
        // once the measure has reached the target. So the challenge finishes on the next AddToScore
        // after the target is hit. For example, with a target of 10 dots, the call that sees the
        // 10th dot sets completed, and the following call finishes.
        bool shouldFinish = (!countsPlatforms) ? completed : (measure >= target);
        // target stays -1 when no target applies, so a free round with leveling off can never
        // finish here.
        if (target != -1 && shouldFinish)
        {
            // lostPreviousRound is cleared so a leveling score carries into the next restart. In
            // leveling mode the best is saved after a delay.
            challengesController.FinishChallenge();
            appController.totalDeathCount++;
            if (appController.LEVELING_ENABLED)
            {
                UpdateBest(true);
            }
            lostPreviousRound = false;
            StartCoroutine(FinishChallenge(currentLevel));
            challengesController.UpdatePanel();
            return true;
        }
        if (measure >= target)
        {
            completed = true;
        }
        return false;
    }

    /// <summary>
    /// Returns the platform to its pool and drops it from the list, so later loops no longer reach
    /// it.
    /// </summary>
    public void OnDeathZoneDestroyPlatform(PlatformController pc)
    {
        pc._Recycle();
        spawnedPlatforms.Remove(pc);
    }

    public void PanUp()
    {
        cameraRig.PanUp();
    }

    public void PanDown()
    {
        cameraRig.PanDown();
    }

    /// <summary>
    /// With a progression index of 3, the next award is worth 4.
    /// </summary>
    public int GetScoreDelta()
    {
        return platformProgressionIndex + 1;
    }

    /// <summary>
    /// Height is capped at 8, while progression keeps growing. Score awards can therefore rise
    /// after platforms stop growing.
    /// </summary>
    public void IncrementProgressionIndex()
    {
        platformProgressionIndex++;
        platformHeightIndex++;
        if (platformHeightIndex > 8)
        {
            platformHeightIndex = 8;
        }
    }

    /// <summary>
    /// Clears the score progression and starts the shrink animation, which resets the height index.
    /// </summary>
    public void ResetProgressionIndex()
    {
        platformProgressionIndex = 0;
        StartCoroutine(ShrinkAllPlatforms());
    }

    /// <summary>
    /// The pitch is set even when sound is off, so the source keeps the last pitch asked for. An
    /// index of 0 or less means a pitch of 1.
    /// </summary>
    public void PlaySound(AudioSource source, AudioClip clip, int pitchIndex = 0, bool shouldVibrate = false)
    {
        if (pitchIndex > 0)
        {
            source.pitch = 1f + pitchIndex * platformPitchStep;
        }
        else
        {
            source.pitch = 1f;
        }
        if (appController.soundEnabled)
        {
            source.PlayOneShot(clip);
        }
    }

    public void PlayBgSound(AudioClip clip)
    {
        bgAudio.clip = clip;
        bgAudio.Play();
    }

    /// <summary>
    /// Starting platform scale by level: 31 and above gives 2, 11 to 30 gives 2.3, and every lower
    /// level, including 0, gives 2.6.
    /// </summary>
    private float startPlatformScale
    {
        get
        {
            if (appController.leveledChallengeNumber >= 31)
            {
                return 2f;
            }
            if (appController.leveledChallengeNumber >= 11 && appController.leveledChallengeNumber < 31)
            {
                return 2.3f;
            }
            return 2.6f;
        }
    }

    /// <summary>
    /// Shrink per step by the same level bands: 0.05, 0.03, then 0.01.
    /// </summary>
    private float platformScaleDelta
    {
        get
        {
            if (appController.leveledChallengeNumber >= 31)
            {
                return 0.05f;
            }
            if (appController.leveledChallengeNumber >= 11 && appController.leveledChallengeNumber < 31)
            {
                return 0.03f;
            }
            return 0.01f;
        }
    }

    /// <summary>
    /// Widening per step, interpolated within each level band. Level 5 gives 6, level 20 gives
    /// about 4.48, and level 0 or above 50 gives 7.
    /// </summary>
    private float angleRangeDelta
    {
        get
        {
            if (appController.leveledChallengeNumber == 1)
            {
                return 5f;
            }
            if (appController.leveledChallengeNumber > 1 && appController.leveledChallengeNumber <= 10)
            {
                float from = 5f;
                float to = 7f;
                // This band uses level / 10, not an offset, so level 2 already gives 5.4 instead
                // of 5.
                float t = appController.leveledChallengeNumber / 10f;
                return Mathf.Lerp(from, to, t);
            }
            if (appController.leveledChallengeNumber > 10 && appController.leveledChallengeNumber <= 31)
            {
                float from = 4f;
                float to = 5f;
                float t = (appController.leveledChallengeNumber - 10f) / (31f - 10f);
                return Mathf.Lerp(from, to, t);
            }
            if (appController.leveledChallengeNumber > 31 && appController.leveledChallengeNumber <= 50)
            {
                float from = 3f;
                float to = 4f;
                float t = (appController.leveledChallengeNumber - 31f) / (50f - 31f);
                return Mathf.Lerp(from, to, t);
            }
            // Level 31 falls in the band ending at 31 and gives exactly 5.
            return 7f;
        }
    }

    /// <summary>
    /// Starting angle spread by level. Level 20 gives about 27.4, level 40 about 21.4, and level 0
    /// or above 50 gives 23.
    /// </summary>
    private float startAngleRange
    {
        get
        {
            if (appController.leveledChallengeNumber == 1)
            {
                return 15f;
            }
            if (appController.leveledChallengeNumber > 1 && appController.leveledChallengeNumber <= 10)
            {
                float from = 15f;
                float to = 25f;
                float t = appController.leveledChallengeNumber / 10f;
                return Mathf.Lerp(from, to, t);
            }
            if (appController.leveledChallengeNumber > 10 && appController.leveledChallengeNumber <= 31)
            {
                float from = 25f;
                float to = 30f;
                float t = (appController.leveledChallengeNumber - 10f) / (31f - 10f);
                return Mathf.Lerp(from, to, t);
            }
            if (appController.leveledChallengeNumber > 31 && appController.leveledChallengeNumber <= 50)
            {
                float from = 20f;
                float to = 23f;
                float t = (appController.leveledChallengeNumber - 31) / 19f;
                return Mathf.Lerp(from, to, t);
            }
            return 23f;
        }
    }

    /// <summary>
    /// Builds the name-to-prefab map and pools of 10 per platform prefab and 20 balls. Every later
    /// Spawn and Recycle call depends on these pools.
    /// </summary>
    private void _Start()
    {
        checkerParticle.Play();
        lastChallengeCount = appController.leveledChallengeNumber;
        lastHighScore = appController.bestScore;
        prefabs = new Dictionary<string, GameObject>();
        int prefabCount = _prefabs.Length;
        for (int i = 0; i < prefabCount; i++)
        {
            prefabs.Add(_prefabs[i].name, _prefabs[i]);
        }
        foreach (KeyValuePair<string, GameObject> prefab in prefabs)
        {
            prefab.Value.CreatePool(10);
        }
        ballPrefab.CreatePool(20);
        spawnedPlatforms = new List<PlatformController>();
        platformsToRemove = new List<PlatformController>();
        spawnedTubes = new List<GameObject>();
        tubesToRemove = new List<GameObject>();
        started = true;
    }

    /// <summary>
    /// Starts the round: the menu switches to play, the score is shown, and the ball begins
    /// bouncing.
    /// </summary>
    private void StartRound()
    {
        if (tutorialActive)
        {
            tutorialMoving = true;
        }
        menuController.StartGame();
        menuController.UpdateScore(score, false, -1);
        roundActive = true;
        player.StopBounce();
        player.StartBounce(true);
        // firstRound is cleared only by rounds played outside a challenge.
        if (!challengesController.GetChallengeActive())
        {
            appController.firstRound = false;
        }
        if (appController.gdprOptIn)
        {
            if (appController.leveledChallengeNumber > 0)
            {
                // Progression starts are reported only for levels above 0, so tutorial rounds send
                // nothing.
                GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "game", appController.leveledChallengeNumber.ToString());

            }
        }
        completionPercentage = 0;
    }

    /// <summary>
    /// Turns pointer movement into pole rotation. It keeps an anchor between calls and passes the
    /// horizontal change, as a fraction of screen width, to OnDrag.
    /// </summary>
    private void CheckInput()
    {
        // Read from touches only, apart from the mouse path used for rotation below.
        fingerDown = Input.touchCount > 0;

        if (!isMove)
        {
            oldTouchPosition = Vector2.zero;
            oldTouchNull = true;
            OnRubber();
            return;
        }

        // The first held call only records the anchor and restarts the bounce, so the first frame
        // of a drag never rotates.
        if (oldTouchNull)
        {
            oldTouchPosition = new Vector2(-Input.mousePosition.x, Input.mousePosition.y);
            oldTouchNull = false;
            OnBeginDrag(new Vector2(-Input.mousePosition.x, Input.mousePosition.y));
        }
        else
        {
            Vector2 touchPosition = new Vector2(-Input.mousePosition.x, Input.mousePosition.y);
            // x is negated on both positions and then divided by -Screen.width, so the result is
            // the plain pointer change over screen width. Moving right by 108 pixels on a 1080
            // screen gives 0.1.
            float deltaX = (touchPosition.x - oldTouchPosition.x) / (float)(-Screen.width);
            // The anchor is updated even while no round is active, so starting a round does not
            // cause a jump from an old position.
            if (roundActive)
            {
                OnDrag(deltaX);
            }
            oldTouchPosition = touchPosition;
            oldTouchNull = false;
        }
    }

    /// <summary>
    /// A press clears rotationVelocity, so grabbing the screen stops any coasting at once.
    /// </summary>
    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            rotationVelocity = 0f;

            isMove = true;
        }

        if (Input.GetMouseButtonUp(0))
        {
            isMove = false;
        }

        if (Input.GetMouseButton(0))
        {
            isMove = true;
        }
    }

    private void OnEndTouch()
    {
    }

    private void OnBeginDrag(Vector2 fingerPos)
    {
        player.RestartBounce();
    }

    /// <summary>
    /// Unless controls are inverted, the sign flips. With one revolution per screen width, a 0.1
    /// drag gives -36 degrees, and RotateBy turns the pole by +36 about z.
    /// </summary>
    private void OnDrag(float deltaX)
    {
        deltaX *= (appController.controlsInverted ? 1f : (-1f));
        float degrees = deltaX * (revolutionsToScreenWidths * 360f);
        RotateBy(degrees);
        // Kept so OnRubber can keep the pole turning at this rate after release.
        rotationVelocity = degrees;
    }

    /// <summary>
    /// Applies the decaying velocity on each call while the button is up, so the pole slows down
    /// gradually instead of stopping.
    /// </summary>
    private void OnRubber()
    {
        rotationVelocity *= rotationDampening;
        RotateBy(rotationVelocity);
    }

    /// <summary>
    /// Sets an absolute z angle and keeps the pole's x and y angles.
    /// </summary>
    private void SetPoleRotation(float rotationZ)
    {
        Vector3 eulerAngles = poleRotator.eulerAngles;
        eulerAngles.z = rotationZ;
        poleRotator.eulerAngles = eulerAngles;
    }

    /// <summary>
    /// Plays the hint animation for the side where the platform after the player's lies (negative
    /// world x or not), then allows rotation again.
    /// </summary>
    public void TutPlayAnimToNextPlatform()
    {
        if (spawnedPlatforms.Contains(player.GetLastPlatform()) && spawnedPlatforms.Count > spawnedPlatforms.IndexOf(player.GetLastPlatform()) + 1)
        {
            if (spawnedPlatforms[spawnedPlatforms.IndexOf(player.GetLastPlatform()) + 1].gameObject.transform.position.x < 0f)
            {
                PlayTutorialAnim0();
            }
            else
            {
                PlayTutorialAnim1();
            }
        }
        tutorialAllowRotation = true;
    }

    /// <summary>
    /// Turns the pole by a clamped amount. In the tutorial, rotation waits for two landings and the
    /// allow flag, and stops once the next platform is centred.
    /// </summary>
    private void RotateBy(float degrees)
    {
        if (tutorialActive)
        {
            if (!tutorialAllowRotation)
            {
                return;
            }
            if (tutorialPlatformsHit < 2)
            {
                return;
            }
        }
        if (degrees > maxRotationSpeedInDegrees)
        {
            degrees = maxRotationSpeedInDegrees;
        }
        else if (degrees < 0f - maxRotationSpeedInDegrees)
        {
            degrees = 0f - maxRotationSpeedInDegrees;
        }
    
        // The sign is flipped so a positive drag angle turns the pole the opposite way about z.
        deltaRotation.z = 0f - degrees;
        
        poleRotator.Rotate(deltaRotation);
        if (tutorialActive)
        {
            if (spawnedPlatforms.Contains(player.GetLastPlatform()) && spawnedPlatforms.Count > spawnedPlatforms.IndexOf(player.GetLastPlatform()) + 1)
            {
                // Within 0.1 of world x = 0 counts as centred. Rotation is then locked and the
                // tutorial step is marked correct.
                if (Mathf.Abs(spawnedPlatforms[spawnedPlatforms.IndexOf(player.GetLastPlatform()) + 1].gameObject.transform.position.x) < 0.1f)
                {
                    tutorialAllowRotation = false;
                    tutorialGotCorrectInput = true;
                }
            }
        }
    }

    /// <summary>
    /// Each platform waits index × 0.03 seconds, so the whole set turns in a ripple. Each then
    /// eases over 0.5 seconds and ends exactly on stopAngle.
    /// </summary>
    private IEnumerator RotatePlatformTo(PlatformController pc, float stopAngle, int index)
    {
        float delay = 0.03f;
        yield return new WaitForSeconds(index * delay);
        float startAngle = pc.GetZRotation();
        float dur = 0.5f;
        float time = 0f;
        while (time < dur)
        {
            time += Time.deltaTime;
            float t = Tools.Juice(time / dur, Tools.Flavor.SMOOTH);
            float angle = Mathf.Lerp(startAngle, stopAngle, t);
            pc.SetPosForAngle(angle);
            yield return new WaitForEndOfFrame();
        }
        pc.SetPosForAngle(stopAngle);
    }

    /// <summary>
    /// Rebuilds the platforms from the player's onward and resumes the round 0.8 seconds later.
    /// Outside challenges they are re-scattered from 270 degrees; inside a challenge the whole
    /// layout is rotated as one.
    /// </summary>
    public IEnumerator Revive()
    {
        Debug.Log("Reviving...");
        revivedOnce = true;
        SetPoleRotation(0f);
        lastPlatformAngle = 270f;
        int firstPlatInd = spawnedPlatforms.IndexOf(player.GetLastPlatform());
        Debug.Log("first ind " + firstPlatInd);
        float startAngle = 0f;
        float deltaAngle = 270f;
        if (challengesController.GetChallengeActive())
        {
            // Shifting every platform by the first platform's angle minus 270 puts it at 270 while
            // keeping the others' angles relative to it.
            deltaAngle = spawnedPlatforms[0].GetAngle() - 270f;
        }
        int count = spawnedPlatforms.Count;
        for (int i = firstPlatInd; i < count; i++)
        {
            if (!challengesController.GetChallengeActive())
            {
                // The spread grows with list position, from 0 at the start of the list to
                // currentAngleRange at its end. With 10 platforms and a range of 20, index 5 gets
                // a spread of 10.
                float curAngleRange = Mathf.Lerp(startAngle, currentAngleRange, (float)i / (float)count);
                float offset = -curAngleRange * 0.5f + Random.value * curAngleRange;
                float angle = lastPlatformAngle + offset;
                lastPlatformAngle = angle;
                PlatformController pc = spawnedPlatforms[i];
                pc.MakeStatic();
                StartCoroutine(RotatePlatformTo(pc, angle, i));
            }
            else
            {
                float angle = spawnedPlatforms[i].GetAngle() - deltaAngle;
                lastPlatformAngle = angle;
                PlatformController pc = spawnedPlatforms[i];
                // Adding 360 gives the same final position, but changes the path the tween takes
                // from the current angle.
                StartCoroutine(RotatePlatformTo(pc, angle + 360f, i));
            }
        }
        // The revive counts as one more landed platform.
        platformCount++;
        yield return new WaitForSeconds(0.8f);
        roundActive = true;
        SetInputEnabled(true);
        player.StartBounce(true);
    }

    /// <summary>
    /// Picks the features for the next platform from the countdowns and challenge overrides, places
    /// it at a random angle near the previous one, and adds it to the end of the list.
    /// </summary>
    private PlatformController SpawnPlatform(string prefabName, float zPos)
    {
        int currentLevel = challengesController.GetCurrentLevel();
        // Platforms get smaller only from level 15 upward, one step every platformScaleDownCount
        // spawns.
        if (appController.leveledChallengeNumber >= 15)
        {
            platformScaleDownCounter--;
            if (platformScaleDownCounter == 0)
            {
                currentPlatformScale -= platformScaleDelta;
                if (currentPlatformScale < minPlatformScale)
                {
                    currentPlatformScale = minPlatformScale;
                }
                platformScaleDownCounter = platformScaleDownCount;
            }
        }
        // The angle spread widens by angleRangeDelta every platformAngleRangeCount spawns, up to
        // maxAngleRange.
        platformAngleRangeCounter--;
        if (platformAngleRangeCounter == 0)
        {
            currentAngleRange += angleRangeDelta;
            if (currentAngleRange > maxAngleRange)
            {
                currentAngleRange = maxAngleRange;
            }
            platformAngleRangeCounter = platformAngleRangeCount;
        }
        bool hasShooter = false;
        shooterCounter--;
        // The platform where the countdown reaches zero gets a shooter. The listed challenges then
        // replace the random gap with a fixed one.
        if (shooterCounter <= 0)
        {
            hasShooter = true;
            shooterCounter = shooterInterval + Random.Range(0, 10);
            if (currentLevel == 8)
            {
                shooterCounter = 10;
            }
            else if (currentLevel == 22)
            {
                shooterCounter = 5;
            }
            else if (currentLevel == 30)
            {
                shooterCounter = 15;
            }
            else if (currentLevel == 32)
            {
                shooterCounter = 2;
            }
            else if (currentLevel == 48)
            {
                // The int overload leaves out the upper bound, so the gap is 8 to 19.
                shooterCounter = Random.Range(8, 20);
            }
            else if (currentLevel == 49)
            {
                shooterCounter = 3;
            }

            currentShooterInterval = shooterCounter;
        }
        starCounter--;
        if (starCounter <= 0)
        {
            if (!hasShooter)
            {
                starCounter = 1 + Random.Range(0, 20);
            }
        }
        bool hasStar = false;
        bool hasSpot = false;
        spotCounter--;
        // Spots never go on a shooter platform. After a spot, there is a 70% chance the next
        // platform also has one, since 1 + Random.Range(0, 1) is 1; otherwise the gap is 1 to 15.
        if (spotCounter <= 0 && !hasShooter && !hasStar)
        {
            hasSpot = true;
            if (Random.value < 0.7f)
            {
                spotCounter = 1 + Random.Range(0, 1);
            }
            else
            {
                spotCounter = 1 + Random.Range(0, 15);
            }
        }
        // These challenges get no countdown spots.
        if (currentLevel == 21 || currentLevel == 42)
        {
            hasSpot = false;
        }
       
        
		// These are the same indices as the second platform-counting group in AddToScore. Every
		// platform after the first gets a spot, even a shooter platform.
		if (currentLevel == 1 || currentLevel == 10 || currentLevel == 15 || currentLevel == 19 || currentLevel == 24 || currentLevel == 25 || currentLevel == 27 || currentLevel == 28 || currentLevel == 37 || currentLevel == 47)
		{
			if (platformsSpawnedThisLevel > 0)
			{
				hasSpot = true;
			}
		}        
        
        bool isMoving = false;
        movingCounter--;
        // The normal gap between movers is 5 to 24, and the listed challenges fix it instead.
        if (movingCounter <= 0)
        {
            isMoving = true;
            movingCounter = 5 + Random.Range(0, 20);
            if (currentLevel == 6)
            {
                movingCounter = 10;
            }
            else if (currentLevel == 14)
            {
                movingCounter = 10;
            }
            else if (currentLevel == 20)
            {
                movingCounter = 5;
            }
            else if (currentLevel == 27)
            {
                movingCounter = 2;
            }
            else if (currentLevel == 28)
            {
                movingCounter = 29;
            }
            else if (currentLevel == 34)
            {
                movingCounter = 10;
            }
            else if (currentLevel == 35)
            {
                movingCounter = 10;
            }
            else if (currentLevel == 40)
            {
                movingCounter = 10;
            }
            else if (currentLevel == 41)
            {
                movingCounter = 5;
            }
            else if (currentLevel == 43)
            {
                movingCounter = 2;
            }
            else if (currentLevel == 45)
            {
                movingCounter = 15;
            }
            else if (currentLevel == 46)
            {
                movingCounter = 10;
            }
            else if (currentLevel == 47)
            {
                movingCounter = 1;
            }
        }
        // Final mover rules: challenges 36 and 49 move every spot platform, and challenge 48 moves
        // exactly its shooter platforms.
        if (currentLevel == 36 && hasSpot)
        {
            isMoving = true;
        }
        else if (currentLevel == 48)
        {
            isMoving = hasShooter;
        }
        else if (currentLevel == 49 && hasSpot)
        {
            isMoving = true;
        }
        PlatformController platform = prefabs[prefabName].Spawn(poleRotator, Vector3.zero).GetComponent<PlatformController>();
        // The offset is spread evenly across the current range. With a range of 20 and a previous
        // angle of 270, the new angle falls between 260 and 280.
        float offset = -currentAngleRange * 0.5f + Random.value * currentAngleRange;
        float angle = lastPlatformAngle + offset;
        if (platformsSpawnedThisLevel == 0)
        {
            angle = 270f;
        }
        // Tutorial layout: the first two platforms sit at 270. Index 20 and below give 310, and
        // then every 8 platforms the angle swings through 310, about 298, 270, about 242 and 230.
        if (appController.leveledChallengeNumber == 0)
        {
            if (platformsSpawnedThisLevel < 2)
            {
                angle = 270f;
            }
            else
            {
                float amplitude = 40f;
                float baseAngle = 270f;
                int index = platformsSpawnedThisLevel;
                if (index >= 2 && index <= 20)
                {
                    index = 20;
                }
                angle = baseAngle + Mathf.Sin(Mathf.PI / 4f * (index - 2)) * amplitude;
            }
            // The tutorial starts when the second platform spawns.
            if (platformsSpawnedThisLevel == 1)
            {
                tutorialActive = true;
                tutorialGotCorrectInput = false;
                tutorialStepIndex = 0;
            }
        }
        lastPlatformAngle = angle;
        int colorIndex = platformColorRemap[platformColorIndex];
        // isChecker marks the platform at totalDistance + 1, except when that is index 1. tail
        // marks every platform after it, but only when totalDistance is above 3.
        bool isChecker = platformsSpawnedThisLevel == menuController.totalDistance + 1 && platformsSpawnedThisLevel != 1;
        bool tail = platformsSpawnedThisLevel > menuController.totalDistance + 1 && menuController.totalDistance > 3;
        // In the tutorial (level 0) platforms are plain: no checker, tail, spot, movement or
        // shooter.
        if (appController.leveledChallengeNumber == 0)
        {
            isChecker = false;
            tail = false;
            hasSpot = false;
            isMoving = false;
            hasShooter = false;
        }
        platform.Setup(zPos, angle, currentPlatformScale, hasShooter, hasStar, hasSpot, isMoving, this, appController, colorIndex, isChecker, tail, appController.RED, appController.LEVELING_ENABLED);
        float growAnimOriginScale = 0.15f;
        float growAnimDeltaScale = 0.05f;
        // New platforms take the current height, so they match platforms that have already grown.
        float vScale = growAnimOriginScale + platformHeightIndex * growAnimDeltaScale;
        platform.SetVerticalScale(vScale);
        lastSpawnedPlatform = platform;
        // Incremented only after the angle and checker checks, so the first platform of a level
        // sees 0.
        platformsSpawnedThisLevel++;
        spawnedPlatforms.Add(platform);
        return platform;
    }

    private void SpawnNextTube()
    {
        // The first tube after a restart goes at z 0, and each later one goes one tubeLength past
        // the last. With a length of 10 and the last tube at 30, the next one goes at 40.
        float zPos = (!(lastSpawnedTube == null)) ? (lastSpawnedTube.transform.localPosition.z + tubeLength * 1f) : 0f;
        SpawnTube(zPos);
    }

    private void SpawnTube(float zPos)
    {
        Vector3 localPosition = Vector3.zero;
        localPosition.z = zPos;
        GameObject tube = tubePrefab.Spawn(poleRotator, Vector3.zero);
        tube.transform.localPosition = localPosition;
        lastSpawnedTube = tube;
        spawnedTubes.Add(tube);
    }

    /// <summary>
    /// Places the platform 1.3 separations past the last one. MovePlatforms later resets spacing to
    /// exactly one separation per list position.
    /// </summary>
    private void SpawnNextPlatform()
    {
        if (!(lastSpawnedPlatform == null))
        {
            float zPos = lastSpawnedPlatform.GetZPos() + platformZSeparation * 1.3f;
            string platPrefabName = "p_reg";
            SpawnPlatform(platPrefabName, zPos);
        }
    }

    public List<PlatformController> GetSpawnedPlatforms()
    {
        return spawnedPlatforms;
    }

    /// <summary>
    /// Advances the colour, bursts the hit platform, and sends one ball to each platform from the
    /// hit one to the end of the list. Balls leave 0.05 seconds apart, with rising pitch.
    /// </summary>
    public IEnumerator ShootBalls(Transform shooterTransform, PlatformController platform)
    {
        platformColorIndex++;
        if (platformColorIndex >= platformColorCount)
        {
            platformColorIndex = 0;
        }
        Color c = platform.GetInnerColor(platformColorRemap[platformColorIndex]);
        // explosionMaterial is indexed in step with explosionParticles, so it needs at least as
        // many entries.
        for (int k = 0; k < platform.explosionParticles.Length; k++)
        {
            platform.explosionMaterial[k].color = c;
            platform.explosionParticles[k].Play();
        }
        // The scale shrink is replayed from the start value, one step per ball, so revived
        // platforms get the scale they would have had if freshly spawned.
        currentPlatformScale = startPlatformScale;
        platformScaleDownCounter = platformScaleDownCount;
        int index = spawnedPlatforms.IndexOf(platform);
        int count = 0;
        for (int i = index; i < spawnedPlatforms.Count; i++)
        {
            PlatformController pc = spawnedPlatforms[i];
            GameObject ball = ballPrefab.Spawn();
            Color color = pc.GetInnerColor(platformColorRemap[platformColorIndex]);
            ball.GetComponent<MeshRenderer>().material.color = color;
            ball.GetComponent<TrailRenderer>().startColor = color;
            // The trail fades from the ball colour to fully transparent at its tail.
            color.a = 0f;
            ball.GetComponent<TrailRenderer>().endColor = color;
            if (appController.leveledChallengeNumber >= 15)
            {
                platformScaleDownCounter--;
                if (platformScaleDownCounter == 0)
                {
                    currentPlatformScale -= platformScaleDelta;
                    if (currentPlatformScale < minPlatformScale)
                    {
                        currentPlatformScale = minPlatformScale;
                    }
                    platformScaleDownCounter = platformScaleDownCount;
                }
            }
            StartCoroutine(ShootBall(ball, pc, shooterTransform, count, currentPlatformScale));
            count++;
        }
        yield break;
    }

    /// <summary>
    /// Both ends are read again each frame, so the ball follows a moving shooter and platform. When
    /// it arrives, it is recycled, pops, and recolours the platform with the scale captured at
    /// launch.
    /// </summary>
    private IEnumerator ShootBall(GameObject ball, PlatformController pc, Transform shooterT, int pitchIndex, float platformScale)
    {
        ball.SetActive(false);
        yield return new WaitForSeconds(0.05f * pitchIndex);
        ball.SetActive(true);
        float dur = 0.4f;
        float time = 0f;
        while (time < dur)
        {
            Vector3 posBegin = shooterT.position;
            Vector3 posEnd = pc.GetPos();
            time += Time.deltaTime;
            float t = Tools.Juice(time / dur, Tools.Flavor.SIN);
            Vector3 pos = Vector3.Lerp(posBegin, posEnd, t);
            ball.transform.position = pos;
            yield return new WaitForEndOfFrame();
        }
        ball.Recycle();
        PlaySound(clipPlayer, popSound, pitchIndex);
        StartCoroutine(pc.Revive(platformColorRemap[platformColorIndex], platformScale));
    }

    /// <summary>
    /// The tutorial passes true to Fade; all other play passes false.
    /// </summary>
    private void FadePlatform(PlatformController platform)
    {
        if (tutorialActive)
        {
            platform.Fade(true);
            return;
        }
        platform.Fade(false);
    }

    public void FinishFadePlatform()
    {
        SpawnNextPlatform();
    }

    /// <summary>
    /// Places the slider within the current step. With totalDistance 9 there are 10 steps, so with
    /// 3 landings and a progress of 0.5 the slider sits at 0.35.
    /// </summary>
    public void SetSliderPos(float perc)
    {
        float steps = menuController.totalDistance + 1;
        float from = platformCount / steps;
        float to = (platformCount + 1) / steps;
        menuController.SetSliderPos(Mathf.Lerp(from, to, perc), true);
    }

    /// <summary>
    /// Slides every platform back one separation over dur, recycles platforms that passed z -15
    /// from the front, then fades the hit platform.
    /// </summary>
    public IEnumerator MovePlatforms(float dur, PlatformController hitPlatform, bool hitLastSpot, float bounceDur)
    {
        int platCount = spawnedPlatforms.Count;
        if (platCount == 0)
        {
            yield break;
        }
        float startZ = spawnedPlatforms[0].GetLocalPos().z;
        float stopZ = startZ - platformZSeparation;
        // One step is extended by 0.8 when the platform after the player's is a checker.
        if (player.GetLastPlatform() != null && spawnedPlatforms.Contains(player.GetLastPlatform()) && spawnedPlatforms.IndexOf(player.GetLastPlatform()) + 1 < spawnedPlatforms.Count && spawnedPlatforms[spawnedPlatforms.IndexOf(player.GetLastPlatform()) + 1].isChecker)
        {
            stopZ -= 0.8f;
        }
        // After the first tutorial landing each step is only half a separation.
        if (tutorialActive && tutorialPlatformsHit >= 1)
        {
            stopZ = startZ - platformZSeparation * 0.5f;
        }
        float time = 0f;
        while (time < dur)
        {
            time += Time.deltaTime;
            float t = Tools.Juice(time / dur, Tools.Flavor.LINEAR);
            float currentZ = Mathf.Lerp(startZ, stopZ, t);
            // Platforms are placed by list index, so spacing becomes exactly one separation, plus
            // 1 for a checker. With a separation of 2 and an end z of -2, index 3 ends at 4.
            for (int i = 0; i < platCount; i++)
            {
                if (i < spawnedPlatforms.Count && !(spawnedPlatforms[i] == null))
                {
                    Vector3 localPos = spawnedPlatforms[i].GetLocalPos();
                    localPos.z = currentZ + platformZSeparation * (float)i + ((!spawnedPlatforms[i].isChecker) ? 0f : 1f);
                    spawnedPlatforms[i].SetLocalPos(localPos);
                }
            }

            yield return new WaitForEndOfFrame();
        }
        float deathZone = -15f;
        // Stops at the first platform still in front of the death zone, which relies on the list
        // being in z order.
        for (int l = 0; l < spawnedPlatforms.Count; l++)
        {
            if (spawnedPlatforms[l].GetZPos() >= deathZone)
            {
                break;
            }
            platformsToRemove.Add(spawnedPlatforms[l]);
        }
        int removedCount = platformsToRemove.Count;
        for (int j = 0; j < removedCount; j++)
        {
            platformsToRemove[j]._Recycle();
            spawnedPlatforms.Remove(platformsToRemove[j]);
        }
        platformsToRemove.Clear();
        if (hitPlatform != null)
        {
            FadePlatform(hitPlatform);
        }
    }

    /// <summary>
    /// Plays at whatever pitch the source was last given.
    /// </summary>
    private void PlaySound(AudioClip clip)
    {
        if (appController.soundEnabled)
        {
            clipPlayer.PlayOneShot(clip);
        }
    }

    /// <summary>
    /// Stores and shows a new best if the score beats the stored one, saving it at once or 3
    /// seconds later. It always adds one game played and saves that count.
    /// </summary>
    private bool UpdateBest(bool waitToSave = false)
    {
        bool result = false;
        if (score > appController.bestScore)
        {
            appController.bestScore = score;
            result = true;
            if (waitToSave)
            {
                StartCoroutine(WaitThenSaveBestScore());
            }
            else
            {
                appController.SaveBestScore();
            }
            menuController.UpdateBestScore(score);
        }
        appController.lifetimeTotalGamesPlayed++;
        appController.SaveLifetimeTotalGamesPlayed();
        return result;
    }
}
