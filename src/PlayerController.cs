/*
 * Moves the player ball through repeated vertical bounces while the game controller scrolls
 * platforms toward it. StartBounce launches the Bounce coroutine. Bounce starts platform movement,
 * eases the ball from jumpBase up to jumpApex and back, then measures the distance to the spawned
 * platforms to choose between scoring, a collected spot, a missed spot or death. Trigger callbacks
 * only set flags such as onSpot and onShooter during the flight, and Bounce reads them when the
 * ball lands. A landing either chains the next StartBounce or freezes gameplay until
 * RestartBounce, and _Start must have run first so the bounce heights exist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class PlayerController : MonoBehaviour
{

  /// <summary>
  /// Set from the fruit's platform on contact and read 0.3 s later by ShowFruitJuice through
  /// Invoke, so a second fruit inside that window replaces the first value.
  /// </summary>
  private int CurrentFruitIndex;
  [SerializeField] private AppController appController;
  [SerializeField] private GameController gameController;
  [SerializeField] private ChallengesController challengesController;
  [SerializeField] private MenuController menuController;

  [SerializeField] private ParticleSystem[] confettiParticles;

  [SerializeField] private string[] flavorStrings;

  [SerializeField] private float jumpVelocity;
  [SerializeField] private float deathBounceScalar;

  [SerializeField] private float maxYVelBase;
  [SerializeField] private float maxMaxYVel;
  [SerializeField] private float yVelStep;

  private bool IsMovePlatform = true;
  /// <summary>
  /// Latch for the eat-fruit animation: cleared when the animation starts and set again 0.1 s
  /// later, so requests that overlap it are dropped.
  /// </summary>
  private bool IsFruit = true;

  private float maxYVel;

  /// <summary>
  /// Length of each half of a bounce: the ball rises for this long and falls for this long, so one
  /// full bounce lasts twice this value.
  /// </summary>
  [SerializeField] private float jumpDuration;
  [SerializeField] private float jumpHeight;

  /// <summary>
  /// Local heights the bounce eases between, fixed in _Start; with a start y of 0 and jumpHeight 2
  /// the ball travels between 0 and 2.
  /// </summary>
  private float jumpBase;
  private float jumpApex;

  private bool onPlatform;
  /// <summary>
  /// Snapshot of the landed platform's features taken by GetPlatformBelow, passed to the game
  /// controller and cleared at the end of each Bounce.
  /// </summary>
  private bool platformHadSpot;
  private bool platformWasMoving;
  private bool platformHadShooter;
  private PlatformController currentPlatform;
  /// <summary>
  /// Unlike currentPlatform, this keeps the last platform landed on after StartBounce or
  /// OnTriggerExit clears currentPlatform.
  /// </summary>
  private PlatformController lastPlatform;

  /// <summary>
  /// Set by the fruit trigger during a flight and consumed when that flight lands.
  /// </summary>
  private bool onSpot;
  private bool hitLastSpot; // hitLastSpot == true signals a direct spot to spot player jump

  private bool onShooter;

  /// <summary>
  /// Holds the running bounce so StopBounce can stop it; StartBounce replaces it without stopping
  /// an earlier one.
  /// </summary>
  private IEnumerator currentBounce;

  [SerializeField] private float twirlDuration;
  [SerializeField] private float floatTwirlScalar;
  private Vector3 floatTwirlAxis;

  private Vector3 startPos;

  [SerializeField] private Animation ballAnim;
  [SerializeField] private Transform ballTransform;
  [SerializeField] private Transform visualTransform;
  [SerializeField] private MeshRenderer visualRenderer;
  [SerializeField] private Rigidbody ballBody;
  [SerializeField] private TrailRenderer trailRenderer;
  [SerializeField] private SphereCollider ballCollider;
  [SerializeField] private SphereCollider bigBallCollider;
  [SerializeField] private AudioSource playerSource;
  [SerializeField] private AudioClip bounceSound;
  [SerializeField] private AudioClip deathSound;
  [SerializeField] private AudioClip starSound;
  [SerializeField] private AudioClip spotSound;
  [SerializeField] private AudioClip shooterUpSound;
  [SerializeField] private AudioClip[] fruitSoundArr;

  /// <summary>
  /// Starts at 0, so SwitchBall treats balls[0] as the ball that is active at load.
  /// </summary>
  private int previouslySelectedBallIndex;

  [SerializeField] private GameObject[] balls;
  private int upAndUpIndex;

  [SerializeField] private Animator animator;

  private bool justSwished;
  private bool started;

  private float lastJumpTime;
  private bool slidingLocked;
  public void _Start()
  {
    // The local position at this moment becomes the spawn point reused by _Restart and Revive.
    startPos = transform.localPosition;
    jumpBase = startPos.y;
    jumpApex = jumpBase + jumpHeight;

    started = true;
  }

  public void _Restart()
  {
    // The first restart captures the start position before the line below uses it.
    if (!started) _Start();
    ballAnim.Stop();
    animator.SetBool("IsRun", false);
    maxYVel = maxYVelBase;

    transform.localPosition = startPos;
    transform.localRotation = Quaternion.identity;
    ballTransform.localRotation = Quaternion.identity;

    ballCollider.enabled = true;

    ballCollider.enabled = true;
    bigBallCollider.enabled = false;
    visualRenderer.enabled = true;
    justSwished = false;
    onPlatform = true;
    platformHadSpot = false;
    platformWasMoving = false;
    platformHadShooter = false;
    currentPlatform = null;
    onSpot = false;
    hitLastSpot = false;
    upAndUpIndex = 0;
    lastJumpTime = -100;
  }

  /// <summary>
  /// Deactivating the GameObject also stops every coroutine it runs, so Resume reactivates the
  /// object but does not continue a bounce in progress.
  /// </summary>
  public void Pause()
  {
    this.gameObject.SetActive(false);
  }

  public void Resume()
  {
    this.gameObject.SetActive(true);
  }

  public void SetJumpDuration(float jumpDur)
  {
    jumpDuration = jumpDur;
  }

  /// <summary>
  /// Bounce writes y from jumpBase and jumpApex each frame, so yPos holds only until the first
  /// frame of the new bounce; x and z come from startPos.
  /// </summary>
  public void Revive(float yPos)
  {
    ballAnim.Stop();
    maxYVel = maxYVelBase;

    Vector3 pos = startPos;
    pos.y = yPos;
    transform.localPosition = pos;
    transform.localRotation = Quaternion.identity;

    ballCollider.enabled = true;

    ballCollider.enabled = true;
    bigBallCollider.enabled = false;
    visualRenderer.enabled = true;
    justSwished = false;
    lastJumpTime = -100;

    StartBounce(true);

  }

  private bool stoppedOnPlatform;
  /// <summary>
  /// playSound is false after a spot-to-spot landing, and that case plays the eat-fruit animation
  /// instead of the bounce sound.
  /// </summary>
  public void StartBounce(bool playSound)
  {
    stoppedOnPlatform = false;
    RandomizeFloatTwirlDir();
    animator.SetBool("IsRun", true);
    currentBounce = Bounce(jumpDuration);
    // StartCoroutine runs Bounce up to its first yield at once, so the platform movement it starts
    // still sees the landed platform; currentPlatform is cleared below, only after that.
    StartCoroutine(currentBounce);

    if (playSound)
      gameController.PlaySound(playerSource, bounceSound, upAndUpIndex, true);

    if (!playSound) PlayEatFruitAnimation();

    currentPlatform = null;
    onPlatform = false;
    onShooter = false;
  }

  /// <summary>
  /// Bounces in place without moving platforms or checking the landing, since Bounce ends after the
  /// descent when moveForward is false. If vibration is on, it then plays a heavy and a light
  /// haptic pulse 0.05 s apart.
  /// </summary>
  public IEnumerator FlipInPlace()
  {
    animator.SetBool("IsRun", false);
    currentBounce = Bounce(jumpDuration, false);
    yield return StartCoroutine(currentBounce);

    if (appController.vibrationEnabled)
    {
      Native.HapticFeedback(Native.TapticFeedbackStyle.Heavy);
      yield return new WaitForSeconds(.05f);
      Native.HapticFeedback(Native.TapticFeedbackStyle.Light);
    }
  }

  /// <summary>
  /// For example, a base of 10, a step of 0.5 and a value of 4 give 12, and the result is then
  /// capped at maxMaxYVel.
  /// </summary>
  public void SetMaxVel(float value)
  {
    maxYVel = maxYVelBase + (value * yVelStep);
    maxYVel = Mathf.Min(maxYVel, maxMaxYVel);
  }

  public Vector3 GetPos()
  {
    return transform.position;
  }

  public Rigidbody GetBody()
  {
    return ballBody;
  }

  public int GetUpAndUpIndex()
  {
    return upAndUpIndex;
  }

  public PlatformController GetLastPlatform()
  {
    return lastPlatform;
  }

  /// <summary>
  /// Takes the first spawned platform whose center is closer to the ball than 0.66 times its scale,
  /// e.g. within 0.99 for scale 1.5. If none matches, currentPlatform stays null and onPlatform
  /// keeps the false set by StartBounce, which Bounce then treats as a fall.
  /// </summary>
  private void GetPlatformBelow()
  {
    List<PlatformController> platforms = gameController.GetSpawnedPlatforms();
    int len = platforms.Count;
    currentPlatform = null;
    for (int i = 0; i < len; ++i)
    {
      float dist = Vector3.Distance(platforms[i].GetPos(), transform.position);
      float offset = .66f * platforms[i].GetPlatformScale();
      if (dist < offset)
      {
        currentPlatform = platforms[i];
        lastPlatform = platforms[i];
        onPlatform = true;
        platformHadSpot = currentPlatform.GetSpotEnabled();
        platformWasMoving = currentPlatform.GetMovingEnabled();
        platformHadShooter = currentPlatform.GetShooterEnabled();

        if (!appController.AUTO)
        {
          // In auto mode the platform keeps moving; otherwise landing on it stops it.
          currentPlatform.MakeStatic();
        }

        currentPlatform.completed = true;
        break;
      }
    }
  }

  public void OnTriggerEnter(Collider other)
  {
    if (other.tag == "shooter")
    {
      // The PlatformController is found two parent levels above a shooter collider and three above
      // a fruit collider.
      PlatformController platController = other.transform.parent.transform.parent.GetComponent<PlatformController>();

      StartCoroutine(platController.ShootShooter());
      gameController.PlaySound(playerSource, shooterUpSound);
      gameController.OnShooter();
      onShooter = true;
    }
    else if (other.tag == "fruit")
    {
      PlatformController platController = other.transform.parent.transform.parent.transform.parent.GetComponent<PlatformController>();
      CurrentFruitIndex = platController.FruitIndex;
      onSpot = true;
      gameController.PlaySound(playerSource, fruitSoundArr[Random.Range(0, fruitSoundArr.Length)]);
      // Juice display is delayed 0.3 s and reads CurrentFruitIndex at that moment.
      Invoke("ShowFruitJuice", 0.3f);

    }


  }

  private void SetAnimatorIdleForSkill()
  {
    animator.SetBool("IsSkill", false);
  }

  private void ShowFruitJuice()
  {
    menuController.ShowFruitJuice(CurrentFruitIndex);
  }

  public void OnTriggerExit(Collider other)
  {
    if (other.tag == "platform")
    {
      currentPlatform = null;
      onPlatform = false;
    }
  }

  public void SwitchBall(int index)
  {
    // Reselecting the active ball does nothing. Otherwise the new ball is shown before the old one
    // is hidden, and visualTransform follows it so FloatTwirl rotates the visible ball.
    if (index == previouslySelectedBallIndex) return;

    balls[index].SetActive(true);
    balls[previouslySelectedBallIndex].SetActive(false);

    visualTransform = balls[index].transform;
    previouslySelectedBallIndex = index;
  }

  /// <summary>
  /// Reads metallic and smoothness from the ball's own renderer or, failing that, from its first
  /// child renderer; reading renderer.material makes Unity create a per-renderer material instance.
  /// </summary>
  public void GetMaterialValuesForBall(int ballIndex, ref float metallic, ref float smoothness)
  {
    MeshRenderer renderer = balls[ballIndex].GetComponent<MeshRenderer>();
    if (renderer == null) renderer = balls[ballIndex].GetComponentInChildren<MeshRenderer>();
    metallic = renderer.material.GetFloat("_Metallic");
    smoothness = renderer.material.GetFloat("_Glossiness");
  }

  public void Confetti()
  {
    for (int i = 0; i < confettiParticles.Length; ++i)
    {
      confettiParticles[i].Play();
    }
  }

  public void StopBounce()
  {
    // Stops only the outer Bounce; the MovePlatforms coroutines it started keep running on their
    // own.
    print("StopBounce");
    if (currentBounce != null)
    {
      StopCoroutine(currentBounce);
    }
  }

  /// <summary>
  /// With moveForward true this is a gameplay bounce: it starts platform movement, updates the
  /// level slider and runs the landing checks after the descent. With false it only animates the
  /// height.
  /// </summary>
  private IEnumerator Bounce(float duration, bool moveForward = true)
  {
    float bottom = jumpBase;
    float apex = jumpApex;

    float time = 0f;

    if (moveForward)
    {
      // In the tutorial the first bounce moves platforms over a whole bounce and the second over
      // half of one. From the third bounce on, platforms move at the start and again at the apex
      // once the correct input arrives.
      if (gameController.tutorialActive)
      {
        if (gameController.tutorialPlatformsHit == 0)
        {
          StartCoroutine(gameController.MovePlatforms(jumpDuration * 2f, currentPlatform, hitLastSpot, duration * 2f));
        }
        else if (gameController.tutorialPlatformsHit == 1)
        {
          StartCoroutine(gameController.MovePlatforms(jumpDuration * 1f, currentPlatform, hitLastSpot, duration * 1f));
        }
        else if (gameController.tutorialPlatformsHit >= 2)
        {
          StartCoroutine(gameController.MovePlatforms(jumpDuration * 1f, currentPlatform, hitLastSpot, duration * 1f));
          hitLastSpot = false;
          gameController.tutorialAllowRotation = true;
        }
      }
      else
      {
        // Outside the tutorial the platforms move over the whole bounce, both up and down.
        StartCoroutine(gameController.MovePlatforms(jumpDuration * 2f, currentPlatform, hitLastSpot, duration * 2f));
        hitLastSpot = false;
      }
    }

    // going  up
    while (time < duration)
    {
      time += Time.deltaTime;
      float perc = Tools.Juice(time / duration, Tools.Flavor.CUBE_UP);
      float pos = Mathf.Lerp(bottom, apex, perc);
      transform.localPosition = new Vector3(transform.localPosition.x, pos, transform.localPosition.z);

      // The slider covers the whole bounce: the rise maps to 0 to 0.5 and the fall to 0.5 to 1.
      // With duration 0.4, a time of 0.2 gives 0.25 going up and 0.75 coming down.
      if (moveForward && appController.LEVELING_ENABLED) gameController.SetSliderPos(time / (duration * 2f));

      yield return new WaitForEndOfFrame();
    }

    // coming down
    if (moveForward && gameController.tutorialActive && gameController.tutorialPlatformsHit >= 2)
    {
      gameController.TutPlayAnimToNextPlatform();
      // The ball waits at the apex, one frame at a time, until the tutorial reports correct input;
      // the flag is cleared afterwards so the next step waits again.
      while (!gameController.tutorialGotCorrectInput)
      {
        gameController.tutorialMoving = false;
        yield return null;
      }
      gameController.tutorialMoving = true;
      StartCoroutine(gameController.MovePlatforms(jumpDuration * 1f, currentPlatform, hitLastSpot, duration * 1f));
      hitLastSpot = false;

      gameController.tutorialGotCorrectInput = false;

      gameController.tutorialStepIndex++;
    }


    time = 0f;
    while (time < duration)
    {
      time += Time.deltaTime;
      float perc = Tools.Juice(time / duration, Tools.Flavor.CUBE_DOWN);
      float apexToBase = Mathf.Lerp(apex, bottom, perc);
      transform.localPosition = new Vector3(transform.localPosition.x, apexToBase, transform.localPosition.z);

      if (moveForward && appController.LEVELING_ENABLED) gameController.SetSliderPos((duration + time) / (duration * 2f));

      yield return new WaitForEndOfFrame();
    }

    // Bounces in place end here, skipping the landing, the scoring and the next bounce.
    if (!moveForward) yield break;

    // check for air
    GetPlatformBelow();

    // A fruit touched during this flight counts as a collected spot. hitLastSpot makes the next
    // bounce silent with the eat animation and is passed to the next MovePlatforms.
    if (onSpot)
    {
      if (currentPlatform != null)
      {
        currentPlatform.GetSpot(appController.VR);
      }
      gameController.OnSpot(platformHadSpot, platformWasMoving, platformHadShooter);
      gameController.IncrementProgressionIndex();
      gameController.PlaySound(playerSource, spotSound);
      onSpot = false;
      hitLastSpot = true;
    }
    else if (platformHadSpot)
    {
      // Landing on a platform whose spot was missed resets progression; on the level numbers
      // listed below it also ends the run at once, skipping scoring.
      gameController.ResetProgressionIndex();
      int level = challengesController.GetCurrentLevel();
      if (level == 24 || level == 25 || level == 27 || level == 28 || level == 1 || level == 10 || level == 15 || level == 19 || level == 37 || level == 47)
      {
        Die();
        yield break;
      }
    }
    bool died = false;
    if (currentPlatform != null)
    {
      // AddToScore reports whether the score change ended the run, and a true result blocks both
      // the flavor animation and the next bounce.
      int delta = gameController.GetScoreDelta();
      died = gameController.AddToScore(delta);

      if (!died && !gameController.tutorialActive)
      {
        string flavor = flavorStrings[Random.Range(0, flavorStrings.Length)];
        bool isSpot = hitLastSpot;
        currentPlatform.PlayAnim(delta, flavor, isSpot);
      }
    }

    // A live landing on a platform keeps bouncing in auto mode or while a finger is down, and
    // otherwise freezes until RestartBounce. With no platform below, the fall kills the player.
    if (onPlatform && !died)
    {
      if (!onSpot) gameController.OnLandedOnPlatform(platformHadSpot, platformWasMoving, platformHadShooter);

      if (appController.AUTO || gameController.fingerDown) StartBounce(!hitLastSpot);
      else FreezeMovement();
    }
    else if (!onPlatform)
    {

      StartCoroutine(gameController.OnPlayerDeath());
      gameController.PlaySound(playerSource, deathSound);
    }

    // Cleared so the next landing starts from fresh platform flags.
    platformHadSpot = false;
    platformWasMoving = false;
    platformHadShooter = false;
  }

  /// <summary>
  /// Halts the tube and shows the skill particle; after 3 s it restores a tube speed of 0.1 and
  /// starts a new bounce.
  /// </summary>
  private void PlaySkill()
  {
    gameController.tubeSpeed = 0f;
    menuController.SetSkillParticle(true);
    Invoke("RecoverMovePlatform", 3f);
  }

  private void RecoverMovePlatform()
  {
    gameController.tubeSpeed = 0.1f;
    menuController.SetSkillParticle(false);
    StartBounce(!hitLastSpot);
    IsMovePlatform = true;

  }

  public void RestartBounce()
  {

    // Resumes only a bounce frozen by FreezeMovement; otherwise the call does nothing.
    if (stoppedOnPlatform)
    {
      gameController.gameplayFrozen = false;
      StartBounce(true);
    }
  }

  private void FreezeMovement()
  {
    gameController.gameplayFrozen = true;
    stoppedOnPlatform = true;
  }

  public void Die()
  {
    StartCoroutine(gameController.OnPlayerDeath());
    gameController.PlaySound(playerSource, deathSound);
  }

  private void PlayEatFruitAnimation()
  {
    if (IsFruit)
    {
      IsFruit = false;
      animator.SetBool("IsFruit", true);
      Invoke("CloseEatFruitAnimation", 0.1f);
    }
  }
  private void CloseEatFruitAnimation()
  {
    animator.SetBool("IsFruit", false);
    IsFruit = true;
  }
  /// <summary>
  /// Turns the ball around its up axis, in either direction with equal odds; about nine times in
  /// ten it makes a half turn, otherwise a full turn.
  /// </summary>
  private IEnumerator Twirl(float duration)
  {
    Debug.Log("Twirl");
    Quaternion start = ballTransform.localRotation;
    Vector3 turnDir = Random.value >= .5f ? -transform.up : transform.up;
    float turns = Random.value >= .1f ? .5f : 1f;
    turns *= 360f;

    float time = 0f;
    while (time < duration)
    {
      time += Time.deltaTime;

      float percentage = Tools.Juice(time / duration, Tools.Flavor.SIN);
      float angle = percentage * turns;

      ballTransform.localRotation = start * Quaternion.AngleAxis(angle, turnDir);

      yield return new WaitForEndOfFrame();
    }
  }

  private IEnumerator Frontflip(float duration)
  {
    Debug.Log("Frontflip");
    Quaternion start = ballTransform.localRotation;
    Vector3 turnDir = transform.forward;
    float turns = 1f;
    turns *= 360f;

    float time = 0f;
    while (time < duration)
    {
      time += Time.deltaTime;

      float percentage = Tools.Juice(time / duration, Tools.Flavor.SIN);
      float angle = percentage * turns;

      ballTransform.localRotation = start * Quaternion.AngleAxis(angle, turnDir);

      yield return new WaitForEndOfFrame();
    }
  }

  /// <summary>
  /// Adds floatTwirlScalar degrees of spin about the axis chosen for the current bounce on each
  /// call.
  /// </summary>
  private void FloatTwirl()
  {
    visualTransform.localRotation = visualTransform.localRotation * Quaternion.AngleAxis(floatTwirlScalar, floatTwirlAxis);
  }

  private void RandomizeFloatTwirlDir()
  {
    // Each component lies between -0.5 and 0.5, so every StartBounce picks a new axis direction.
    floatTwirlAxis = new Vector3(-.5f + Random.value, -.5f + Random.value, -.5f + Random.value);
  }
}
