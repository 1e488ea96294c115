/*
 * Drives one pooled platform that sits on a circle of radius 3 around the local origin at a slot
 * angle and may carry a star, a fruit spot, a shooter or a checker marker. Setup runs _Start once,
 * then places, colors and resets the platform and its pickups. After that, _Update works in
 * Time.deltaTime steps and so expects one call per frame; it cycles the shooter and checker
 * colors, spins the star and sweeps moving platforms. Pickup reactions (GrowStar, GetSpot,
 * ShootShooter, PlayAnim) and the exits follow as the game triggers them: Fade reports to
 * GameController.FinishFadePlatform and _Recycle returns the object to the pool. Several delayed
 * steps use Invoke by method name, so renaming those methods breaks them without a compile error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class PlatformController : MonoBehaviour {
  /// <summary>
  /// Current horizontal scale of the inner piece. Setup sets it, Revive updates it on every frame
  /// of its growth, and GetPlatformScale reads it.
  /// </summary>
  private float platScale;

  /// <summary>
  /// Kept so _Recycle can stop a running fade before pooling the object, which stops _Fade from
  /// calling FinishFadePlatform for a platform already recycled.
  /// </summary>
  private IEnumerator fadeCoroutine;

  private GameController gameController;
  private AppController appController;

  [SerializeField] private Transform platformTransform;
  [SerializeField] private Transform platformInner;

  // Checker
  [SerializeField] private GameObject checkerObject;

  [SerializeField] private MeshRenderer outerRenderer;
  [SerializeField] private MeshRenderer innerRenderer;
  [SerializeField] private MeshRenderer bubbleRenderer;
  [SerializeField] private ParticleSystem snakeParticles;
  [SerializeField] public ParticleSystem[] explosionParticles;
  [SerializeField] public Material[] explosionMaterial;
  [SerializeField] private ParticleSystem[] checkerParticles;
  [SerializeField] private Color[] outerColors;
  [SerializeField] private Color[] innerColors;

  /// <summary>
  /// Copied from the Setup argument on the first _Start only; it enables the checker's inner color
  /// cycling in _Update.
  /// </summary>
  private bool LEVELING_ENABLED;

  /// <summary>
  /// Stops checker color cycling once set; Setup clears it.
  /// </summary>
  public bool completed;

  protected bool started;
  protected bool recycled;
  protected bool exploded;

  // Star related variables
  [SerializeField] private GameObject starObject;

  /// <summary>
  /// Star pose captured from the prefab in _Start, so each Setup can undo GrowStar and the random x
  /// offset.
  /// </summary>
  private Vector3 starInitialPos;
  private Vector3 starInitialScale;
  protected bool starEnabled;
  protected bool starCollected;

  // spot (water melon) related variables
  [SerializeField] private GameObject spotObject;

  /// <summary>
  /// Spot pose captured in _Start; Setup restores it and also moves the explosion particles to it.
  /// </summary>
  private Vector3 spotInitialPos;
  private Vector3 spotInitialScale;
  protected bool spotEnabled;

  // Movement related variables
  protected bool movingPlatform;

  /// <summary>
  /// Random phase in 0..100 added to Time.time, so moving platforms set up in the same frame sweep
  /// out of step.
  /// </summary>
  private float startTimeOffset;

  /// <summary>
  /// Sweep rate by challenge level: 0.1 for every level up to 10, linear from 0.15 to 0.25 over
  /// 11..31 and from 0.25 to 0.4 over 32..50, then 0.4. For example, level 20 gives 0.15 + 0.1 ×
  /// 10/21 ≈ 0.198 and level 40 gives 0.25 + 0.15 × 9/19 ≈ 0.321.
  /// </summary>
  private float movingSpeed {
    get {
      // if level is up to 10
      if (appController.leveledChallengeNumber <= 10) {
        float minMoveSpeed = 0.1f;
        float maxMoveSpeed = 0.1f;

        return Mathf.Lerp(minMoveSpeed, maxMoveSpeed, appController.leveledChallengeNumber / 10f);
      }
      // if level is between 11 - 31
      else if (appController.leveledChallengeNumber > 10 && appController.leveledChallengeNumber <= 31) {
        float minMoveSpeed = 0.15f;
        float maxMoveSpeed = 0.25f;

        return Mathf.Lerp(minMoveSpeed, maxMoveSpeed, (appController.leveledChallengeNumber - 10) / 21f);
      }
      // if level is between 32 - 50
      else if (appController.leveledChallengeNumber > 31 && appController.leveledChallengeNumber <= 50) {
        float minMoveSpeed = 0.25f;
        float maxMoveSpeed = 0.4f;

        return Mathf.Lerp(minMoveSpeed, maxMoveSpeed, (appController.leveledChallengeNumber - 31) / 19f);
      }
      else {
        return 0.4f;
      }
    }
  }

  /// <summary>
  /// Slot angle in degrees from Setup. It is the centre of a moving platform's sweep, and GetAngle
  /// returns it even while the sweep moves the platform elsewhere.
  /// </summary>
  private float startAngle;
  /// <summary>
  /// Full sweep width in degrees, chosen at random in 45..100 for each Setup of a moving platform.
  /// </summary>
  private float movingAngleRange;

  [SerializeField] private GameObject shooterObject;
  [SerializeField] private GameObject shooterRodObject;
  [SerializeField] private GameObject shooterBubbleObject;

  protected bool shooterEnabled;

  /// <summary>
  /// The shooter and checker branches of _Update read and advance this index and
  /// shooterChangeColorTimer together.
  /// </summary>
  private int shooterColorIndex;
  [SerializeField] private float shooterChangeColorDuration;
  private float shooterChangeColorTimer;
  // control shoot && animation
  [SerializeField] private GameObject shooterHeadObject;
  [SerializeField] private Animator shooterAnimator;
  [SerializeField] private GameObject shooterHeadMeterial;
  [SerializeField] private Color[] shooterColors;
  /// <summary>
  /// Shooter local position captured in _Start; Setup restores it before applying the random x
  /// offset.
  /// </summary>
  private Vector3 shooterInitialPosition;

  // Other particle stuff

  [SerializeField] private TextMesh plusText;
  [SerializeField] private TextMesh wonderfulText;
  [SerializeField] private Color plusTextPinkColor;
  [SerializeField] private Animation bubbleAnim;
  [SerializeField] private Animation plusTextAnim;
  [SerializeField] private Animation platAnim;
  [SerializeField] private ParticleSystem yanParticle;

  // Add watermelon slice animation and set random watermelon spot
  [SerializeField] private GameObject[] fruitArr;    // 0 : red 1 : yellow 2 : green
  /// <summary>
  /// Chosen by InitFruit; GetSpot and RestoreFruit toggle the "IsFruit" flag on this animator.
  /// </summary>
  private GameObject m_Fruit;
  private Animator m_FruitAnimator;
  [SerializeField] private GameObject m_KnifeShadow;
  [SerializeField] private GameObject m_JumpParticle;

  // Add Skill Animation
  [SerializeField] private GameObject[] m_FruitGos;
  [SerializeField] private Transform m_SkillFuritContainer;
  public int FruitIndex;
  /// <summary>
  /// Filled by CreateSkillFruits and emptied only by HideSkillFruit and HideSkillShadow, which
  /// destroy the clones and then clear the lists.
  /// </summary>
  private List<GameObject> m_SkillFruitList = new List<GameObject>();
  private List<GameObject> m_SkillShadowList = new List<GameObject>();
  [SerializeField] private GameObject m_SkillShadow;

  /// <summary>
  /// Pools the object only on the first call after a Setup; the flag turns later calls into no-ops
  /// until Setup clears it.
  /// </summary>
  public void _Recycle() {
    if (!recycled) {
      if (fadeCoroutine != null) {
        StopCoroutine(fadeCoroutine);
      }
      ObjectPoolExtensions.Recycle(gameObject);
    }
    recycled = true;
  }

  public float GetZPos() {
    return transform.position.z;
  }

  public float GetY() {
    return transform.position.y;
  }

  public float GetZRotation() {
    // Undoes the +90 that SetPosForAngle and Setup give the platform transform, giving back the
    // slot angle in degrees in 0..360, so a slot at 300 reads 300 and not -60.
    return (platformTransform.localEulerAngles.z + 270) % 360;
  }

  public Vector3 GetPos() {
    return transform.position;
  }

  public Vector3 GetLocalPos() {
    return transform.localPosition;
  }

  public void SetLocalPos(Vector3 localPos) {
    transform.localPosition = localPos;
  }

  /// <summary>
  /// colorIndex must be in range. When RED was false at first setup, entries 0 and 1 come back
  /// swapped.
  /// </summary>
  public Color GetInnerColor(int colorIndex) {
    return innerColors[colorIndex];
  }

  public bool GetRecycled() {
    return recycled;
  }

  public bool GetSpotEnabled() {
    return spotEnabled;
  }

  public bool GetMovingEnabled() {
    return movingPlatform;
  }

  public bool GetShooterEnabled() {
    return shooterEnabled;
  }

  public Vector3 GetShooterPos() {
    return shooterObject.transform.position;
  }

  public Vector3 GetSpotPos() {
    return spotObject.transform.position;
  }

  public float GetPlatformScale() {
    return platScale;
  }

  //This is being called from the Setup Function
  public virtual void _Start(GameController gc, AppController ac, bool RED, bool LEVELING_ENABLED) {

    // Swaps the first two inner colors inside the serialized array itself. _Start runs once per
    // instance, so a later Setup with a different RED value does not swap them back.
    if (!RED) {
      Color c1 = innerColors[0];
      Color c2 = innerColors[1];
      innerColors[0] = c2;
      innerColors[1] = c1;
    }

    this.LEVELING_ENABLED = LEVELING_ENABLED;

    // Captured before any Setup changes these transforms, so they hold the prefab layout that
    // every reuse returns to.
    shooterInitialPosition = shooterObject.transform.localPosition;
    starInitialPos = starObject.transform.localPosition;
    starInitialScale = starObject.transform.localScale;
    //
    spotInitialPos = spotObject.transform.localPosition;
    spotInitialScale = spotObject.transform.localScale;

    gameController = gc;
    appController = ac;

    // Setup checks this flag, so _Start runs only once per instance.
    started = true;
  }

  public void _Update() {
    // The shooter head steps through shooterColors every shooterChangeColorDuration seconds,
    // wrapping to 0. The bubble pulses in scale between 0.8 and 1.8 because PingPong(Time.time ×
    // 3, 1) stays in 0..1.
    if (shooterEnabled) {
      shooterChangeColorTimer -= Time.deltaTime;

      if (shooterChangeColorTimer < 0) {
        shooterColorIndex++;
        if (shooterColorIndex >= shooterColors.Length) {
          shooterColorIndex = 0;
        }
        shooterHeadMeterial.GetComponent<MeshRenderer>().material.color = shooterColors[shooterColorIndex];
        shooterChangeColorTimer = shooterChangeColorDuration;
      }
      float s = (0.8f + Mathf.PingPong(Time.time * 3f, 1f));
      shooterBubbleObject.transform.localScale = Vector3.one * s;
    }

    // Checker cycling runs only with leveling on, an active checker and before completed is set.
    // It tints the inner platform using the same timer and index as the shooter branch above.
    if (LEVELING_ENABLED && checkerObject != null && checkerObject.active && !completed) {
      shooterChangeColorTimer -= Time.deltaTime;

      if (shooterChangeColorTimer < 0) {
        shooterColorIndex++;
        if (shooterColorIndex >= shooterColors.Length) {
          shooterColorIndex = 0;
        }
        innerRenderer.material.color = shooterColors[shooterColorIndex];
        shooterChangeColorTimer = shooterChangeColorDuration;
      }
    }

    if (starEnabled) {
      // Spin in degrees per call: 1 normally, 4 once GrowStar marks the star collected.
      float starRotDelta = starCollected ? 4f : 1f;

      starObject.transform.Rotate(Vector3.up, starRotDelta);
    }

    if (movingPlatform) {
      // PingPong gives a phase in 0..1, which Tools.Juice eases and movingAngleRange scales,
      // offset from startAngle − range/2. A scaled value of 0 or 1 puts the platform at the two
      // ends; for example, start 90 and range 60 give 60 and 120.
      float angle = startAngle - movingAngleRange * 0.5f + Tools.Juice(Mathf.PingPong(Time.time * movingSpeed + startTimeOffset, 1f), Tools.Flavor.SMOOTHER) * movingAngleRange;
      SetPosForAngle(angle);
    }
  }

  /// <summary>
  /// Places the platform at radius 3 in the local XY plane, keeping z: angle 0 gives (3, 0) and
  /// angle 90 gives (0, 3). It turns platformTransform to angle + 90, so that transform's local up
  /// axis points back at the circle's centre. Setup applies the same radius and rotation, and
  /// GetZRotation undoes the +90.
  /// </summary>
  public void SetPosForAngle(float angle) {
    Vector3 pos = transform.localPosition;
    float dist = 3;
    pos.x = Mathf.Cos(angle * Mathf.Deg2Rad) * dist;
    pos.y = Mathf.Sin(angle * Mathf.Deg2Rad) * dist;
    transform.localPosition = pos;

    Vector3 rotation = Vector3.zero;
    rotation.z = angle + 90;
    platformTransform.localPosition = Vector3.zero;
    platformTransform.localEulerAngles = rotation;
  }

  /// <summary>
  /// Resets a pooled instance for a new slot: position, rotation, scale, colors, pickups, movement,
  /// checker and visibility, and finally a fresh fruit. It clears the flags that gameplay sets
  /// (recycled, exploded, completed, starCollected), so every reuse from the pool needs this call.
  /// </summary>
  public virtual void Setup(float zPos, float angle, float platformScale, bool shooterEnabled, bool starEnabled, bool spotEnabled, bool moving, GameController gc, AppController ac, int colorIndex, bool checker,
                            bool invisible, bool RED, bool LEVELING_ENABLED) {
    if (!started) {
      _Start(gc, ac, RED, LEVELING_ENABLED);
    }

    Vector3 startPoint = Vector3.zero;
    startPoint.z = zPos;

    if (checker) {
      zPos += 1;
    }

    isChecker = checker;

    Vector3 rotation = Vector3.zero;
    rotation.z = angle + 90;

    platformTransform.localPosition = Vector3.zero;
    platformTransform.localEulerAngles = rotation;

    // Same radius 3 and +90 rotation as SetPosForAngle; z comes from zPos.
    float d = 3;
    startPoint.x = Mathf.Cos(angle * Mathf.Deg2Rad) * d;
    startPoint.y = Mathf.Sin(angle * Mathf.Deg2Rad) * d;

    gameObject.transform.localPosition = startPoint;

    //platforms are rotated to the angle of the slot and parent them, so shooter, star spot gets rotation or position.

    //Apply height and scale...
    float verticalPlatScale = 0.15f;
    // The inner piece gets platformScale on x and z and a fixed 0.15 height; SetVerticalScale then
    // repositions it for that height.
    platScale = platformScale;
    platformInner.localScale = new Vector3(platformScale, verticalPlatScale, platformScale);
    SetVerticalScale(verticalPlatScale);

    // reset by default
    plusText.gameObject.SetActive(false);

    recycled = false;
    exploded = false;

    completed = false;

    innerRenderer.gameObject.SetActive(true);
    // colorIndex picks matching entries of innerColors and outerColors; the bubble uses the inner
    // color at 0.35 alpha.
    innerRenderer.material.color = innerColors[colorIndex];
    outerRenderer.material.color = outerColors[colorIndex];
    Color c = innerColors[colorIndex];
    c.a = 0.35f;
    bubbleRenderer.GetComponent<MeshRenderer>().material.color = c;

    starCollected = false;

    this.starEnabled = starEnabled;
    starObject.SetActive(starEnabled);
    if (starEnabled) {
      starObject.transform.localScale = starInitialScale;
      starObject.transform.localPosition = starInitialPos;
      Vector3 localPos = starObject.transform.localPosition;
      float range = 0.35f;
      // Random local x offset scaled by platform size; with range 0.35 and platformScale 2, the
      // star lands between −0.7 and 0.7.
      float xPos = (-range + UnityEngine.Random.value * range * 2) * platformScale;
      localPos.x = xPos;
      starObject.transform.localPosition = localPos;
      starObject.GetComponent<SphereCollider>().enabled = true;
    }
    // Spots never appear on checker platforms, whatever spotEnabled says.
    this.spotEnabled = spotEnabled && !checker;
    spotObject.SetActive(this.spotEnabled);
    spotObject.GetComponentInChildren<SpriteRenderer>(true).enabled = this.spotEnabled;
    if (this.spotEnabled) {
      spotObject.transform.localScale = spotInitialScale;
      spotObject.transform.localPosition = spotInitialPos;

      for(int i=0; i<explosionParticles.Length; i++) {
        explosionParticles[i].gameObject.transform.localPosition = spotInitialPos;
      }
     
      Vector3 localPos = spotObject.transform.localPosition;
      float range = 0.2f;
      float xPos = (-range + UnityEngine.Random.value * range * 2) * platformScale;
      localPos.x = xPos;
      spotObject.transform.localPosition = localPos;
      spotObject.GetComponent<SphereCollider>().enabled = true;
    }

    this.shooterEnabled = shooterEnabled;

    shooterChangeColorTimer = shooterChangeColorDuration;
    // Random starting color, so shooters set up together begin on different colors.
    shooterColorIndex = UnityEngine.Random.Range(0, shooterColors.Length);

    shooterObject.SetActive(shooterEnabled);
    if (shooterEnabled) {
      shooterObject.transform.localPosition = shooterInitialPosition;
      Vector3 localPos = shooterObject.transform.localPosition;
      float range = 0.35f;
      float xPos = (-range + UnityEngine.Random.value * range * 2) * platformScale;
      localPos.x = xPos;
      shooterObject.transform.localPosition = localPos;
      shooterObject.GetComponent<SphereCollider>().enabled = true;
    }

    movingPlatform = moving;
    // Set for static platforms too, so GetAngle always returns the slot angle.
    startAngle = angle;
    if (movingPlatform) {
      startAngle = angle;

      startTimeOffset = UnityEngine.Random.Range(0, 100f);
      movingAngleRange = UnityEngine.Random.Range(45f, 100f);
    }

    checkerObject.SetActive(checker);

    // Hides only platformTransform; the root object and its placement stay active.
    if (invisible) {
      platformTransform.gameObject.SetActive(false);
    } else {
      platformTransform.gameObject.SetActive(true);
    }
    InitFruit();
  }

  public float GetAngle() {
    return startAngle;
  }

  /// <summary>
  /// Only marks the platform. It returns true on the first call after Setup and false afterwards,
  /// so callers can react just once.
  /// </summary>
  public virtual bool Explode() {
    if (exploded) {
      return false;
    }

    exploded = true;
    return true;
  }

  public virtual bool HasExploded() {
    return exploded;
  }

  // Called when GetLower is triggered
  public void MoveDown(float deltaY) {
    // Shifts the world position directly. For a moving platform, the next SetPosForAngle rewrites
    // local x and y.
    this.transform.position += Vector3.down * deltaY;
  }

  /// <summary>
  /// The bubble animation plays unless the platform has a spot, and star and shooter platforms stop
  /// there with no text. Otherwise the flavor text shows only with showFlavor set, and scoreDelta
  /// −1 skips the "+N" label, its animation and the particle.
  /// </summary>
  public void PlayAnim(int scoreDelta, string flavorString, bool showFlavor) {
    if (!spotEnabled) {
        bubbleAnim.Play();
    }

    if (starEnabled || shooterEnabled) {
      return;
    }

    if (showFlavor) {
      wonderfulText.fontSize = 0;
      wonderfulText.text = flavorString;
      wonderfulText.fontSize = 0;
      wonderfulText.gameObject.SetActive(true);

      wonderfulText.fontSize = 0;
    } else {
      wonderfulText.fontSize = 0;
      wonderfulText.gameObject.SetActive(false);
    }
    if (scoreDelta != -1) {
      plusText.text = "+" + scoreDelta;
      plusText.fontSize = 0;
      plusText.gameObject.SetActive(true);

      plusTextAnim.Play();
      yanParticle.Play();
    }
  }

  public void Fade(bool stealth = false) {
    fadeCoroutine = _Fade(stealth);
    StartCoroutine(fadeCoroutine);
  }

  /// <summary>
  /// Two eased legs, each starting where the last one ended: 0.2 s up 1.2 and 1 toward −z, then 0.5
  /// s down 3 and another 1 toward −z. With stealth, the timing runs but nothing moves.
  /// FinishFadePlatform is called at the end unless _Recycle stops the coroutine first.
  /// </summary>
  private IEnumerator _Fade(bool stealth = false) {
    Vector3 startPos = platformTransform.position;
    Vector3 stopPos = startPos + Vector3.up * 1.2f + Vector3.forward * -1f;
    float dur = 0.2f;
    float time = 0;
    while (time < dur) {
      time += Time.deltaTime;
      float p = Tools.Juice(time / dur, Tools.Flavor.SIN);
      Vector3 pos = Vector3.Lerp(startPos, stopPos, p);
      if (!stealth) {
        platformTransform.position = pos;
      }
      yield return new WaitForEndOfFrame();
    }

    startPos = platformTransform.position;
    stopPos = startPos + Vector3.up * -3f + Vector3.forward * -1f;
    dur = 0.5f;
    time = 0;
    while (time < dur) {
      time += Time.deltaTime;
      float p = Tools.Juice(time / dur, Tools.Flavor.COS);
      Vector3 pos = Vector3.Lerp(startPos, stopPos, p);
      if (!stealth) {
        platformTransform.position = pos;
      }
      yield return new WaitForEndOfFrame();
    }

    gameController.FinishFadePlatform();
  }

  /// <summary>
  /// Disables the shooter's collider so it cannot trigger again until Setup re-enables it, then
  /// starts GameController.ShootBalls with the shooter transform and sets the animator's "play"
  /// flag. ShootBalls runs on this component, so it stops if this GameObject is deactivated or
  /// destroyed.
  /// </summary>
  public IEnumerator ShootShooter() {
    shooterObject.GetComponent<SphereCollider>().enabled = false;
    StartCoroutine(gameController.ShootBalls(shooterObject.transform, this));

    shooterAnimator.SetBool("play", true);

    Vector3 startPos = shooterObject.transform.localPosition;
    Vector3 stopPos = startPos + Vector3.up * 1;
    float dur = 0.1f;
    float time = 0;
    while (time < dur) {
      time += Time.deltaTime;
      float p = Tools.Juice(time / dur, Tools.Flavor.COS);
      Vector3 pos = Vector3.Lerp(startPos, stopPos, p);
      yield return new WaitForEndOfFrame();
    }
  }

  // Friut Setting function
  public void ShowJumpParticle() {
    m_JumpParticle.SetActive(true);
  }
  /// <summary>
  /// Hides the spot sprite, shows the knife shadow for 0.15 s and plays the fruit slice for 2 s.
  /// Both resets go through Invoke by name, so RestoreFruit and RestoureKnifeShadow must keep those
  /// exact names.
  /// </summary>
  public void GetSpot(bool VR) {
    // Hide the spot sprite
    spotObject.GetComponentInChildren<SpriteRenderer>().enabled = false;

    // Active shadow
    m_KnifeShadow.SetActive(true);

    // Active fruits
    m_FruitAnimator.SetBool("IsFruit", true);
    Invoke("RestoreFruit", 2f);

    Invoke("RestoureKnifeShadow", 0.15f);
  }

  // Restore fruit
  void RestoreFruit() {
    print("RestoreFruit");
    m_FruitAnimator.SetBool("IsFruit", false);
  }

  void RestoureKnifeShadow() {
    m_KnifeShadow.SetActive(false);
  }

  // Init Fruit && apply animation and set
  void InitFruit() {
    // Picks one fruitArr entry at random (the array must not be empty), shows only that one and
    // resets its animator, so a reused platform starts with an unsliced fruit.
    int count = fruitArr.Length;
    FruitIndex = UnityEngine.Random.Range(0, count);

    for (int i = 0; i < count; ++i) {
      fruitArr[i].SetActive(false);
    }

    var go = fruitArr[FruitIndex];
    go.SetActive(true);
    m_Fruit = go;
    m_FruitAnimator = go.GetComponent<Animator>();
    m_FruitAnimator.SetBool("IsFruit", false);
  }

  // scale the inner platform part vertically
  public void SetVerticalScale(float vScale) {
    Vector3 scale = platformInner.localScale;
    scale.y = vScale;
    platformInner.localScale = scale;

    // Keeps the top of the inner piece where it sits at the default 0.15 scale, using the mesh's
    // bounds height. For a mesh 1 high and centred on its pivot with vScale 0.45, y = −0.225 +
    // 0.075 = −0.15, so the top stays at −0.15 + 0.225 = 0.075, the same as at 0.15 with y 0.
    float originalVScale = platformInner.gameObject.GetComponent<MeshFilter>().mesh.bounds.size.y * 0.15f;
    float actualHeight = platformInner.gameObject.GetComponent<MeshFilter>().mesh.bounds.size.y * vScale;
    Vector3 pos = platformInner.localPosition;
    pos.y = -actualHeight * 0.5f + originalVScale * 0.5f;
    platformInner.localPosition = pos;
  }

  /// <summary>
  /// Marks the star collected, which makes it spin faster in _Update, and disables its collider
  /// against repeat pickups. Over 0.1 s it slides the star to x 0 and grows it to a fixed size;
  /// Setup restores the prefab pose.
  /// </summary>
  public IEnumerator GrowStar() {
    starCollected = true;
    starObject.GetComponent<SphereCollider>().enabled = false;

    Vector3 startPos = starObject.transform.localPosition;
    Vector3 stopPos = startPos;
    stopPos.x = 0;

    Vector3 startScale = starObject.transform.localScale;
    Vector3 stopScale = new Vector3(0.9f, 0.56f, 0.9f);

    float dur = 0.1f;
    float time = 0;
    while (time < dur) {
      time += Time.deltaTime;
      float p = Tools.Juice(time / dur, Tools.Flavor.SMOOTH);
      Vector3 pos = Vector3.Lerp(startPos, stopPos, p);
      Vector3 scale = Vector3.Lerp(startScale, stopScale, p);
      starObject.transform.localPosition = pos;
      starObject.transform.localScale = scale;
      yield return new WaitForEndOfFrame();
    }
  }

  private void SetExplosionColors() {
    for (int i = 0; i < explosionParticles.Length; i++) {
      int colorIndex = UnityEngine.Random.Range(0, 7);
      explosionParticles[i].gameObject.GetComponent<ParticleSystemRenderer>().material.color = innerColors[colorIndex];
    }
  }

  /// <summary>
  /// Recolors as Setup does, then over 0.2 s eases the inner piece's x and z toward toScale while
  /// keeping its height. It updates platScale every frame, so GetPlatformScale follows the growth.
  /// </summary>
  public IEnumerator Revive(int colorIndex, float toScale) {
    innerRenderer.material.color = innerColors[colorIndex];
    outerRenderer.material.color = outerColors[colorIndex];
    Color c = innerColors[colorIndex];
    c.a = 0.35f;
    bubbleRenderer.GetComponent<MeshRenderer>().material.color = c;

    Vector3 startScale = platformInner.localScale;
    Vector3 stopScale = Vector3.one * toScale;
    float dur = 0.2f;
    float time = 0;
    while (time < dur) {
      time += Time.deltaTime;
      float p = Tools.Juice(time / dur, Tools.Flavor.SIN);
      Vector3 scale = Vector3.Lerp(startScale, stopScale, p);
      scale.y = platformInner.localScale.y;
      platScale = scale.x;
      platformInner.localScale = scale;

      yield return new WaitForEndOfFrame();
    }
  }

  /// <summary>
  /// Stops the sweep, so the platform stays wherever it last was while GetAngle still returns
  /// startAngle.
  /// </summary>
  public void MakeStatic() {
    movingPlatform = false;
  }

  public IEnumerator SpinFinish() {
    float startSpinDelta = 10f;
    float stopSpinDelta = 30f;

    float time = 0;
    float dur = 0.35f;
    while (time < dur) {
      time += Time.deltaTime;
      float p = Tools.Juice(time / dur, Tools.Flavor.CUBE);
      float t = Mathf.Lerp(startSpinDelta, stopSpinDelta, p);

      yield return new WaitForEndOfFrame();
    }
  }

  private void RotateText() {
    if (plusText.gameObject.active) {
      plusText.transform.rotation = Quaternion.identity;
    }
  }

  // Add Skill Animation
  public void CreateSkillFruits() {
    // Spawns five clones of the first m_FruitGos prefab under the container. DOTween moves each to
    // a random world point (x −3..3, y −1..2, z 0) over 0.2, 0.4, … 1.0 s, so they arrive one
    // after another, and a hidden shadow waits at each target. The lists keep growing with each
    // call until the hide steps clear them.
    for (int i = 0; i < 5; ++i) {
      GameObject go = Instantiate(m_FruitGos[0], m_SkillFuritContainer);
      m_SkillFruitList.Add(go);

      // Generate skill fruits positions
      Vector3 vPos = new Vector3(UnityEngine.Random.Range(-3.0f, 3.0f), UnityEngine.Random.Range(-1.0f, 2.0f), 0.0f);

      // generate skill shadow
      var goShadow = Instantiate(m_SkillShadow, m_SkillFuritContainer);
      goShadow.transform.position = vPos;
      goShadow.SetActive(false);

      m_SkillShadowList.Add(goShadow);

      // Move the fruit
      go.transform.DOMove(vPos, 0.2f * (i + 1));
    }
  }

  /// <summary>
  /// After 1 s the fruits are sliced, after 2 s they are destroyed, and the shadows show for the
  /// first 0.2 s of the slice, then are destroyed too.
  /// </summary>
  public void SkillFruitsPlay() {
    Invoke("PlaySkill", 1);
  }

  /// <summary>
  /// Reached by name through Invoke from SkillFruitsPlay. It shows the shadows, sets IsFruit on
  /// every clone's Animator and schedules HideSkillFruit.
  /// </summary>
  void PlaySkill() {
    PlayShadow();
    for (int i = 0; i < m_SkillFruitList.Count; ++i) {
      m_SkillFruitList[i].GetComponent<Animator>().SetBool("IsFruit", true);
    }

    Invoke("HideSkillFruit", 1.0f);      
  }

  void HideSkillFruit() {
    for (int i = 0; i < m_SkillFruitList.Count; ++i) {
      Destroy(m_SkillFruitList[i]);
    }

    // Cleared right away, so the next CreateSkillFruits starts with an empty list.
    m_SkillFruitList.Clear();
  }

  void PlayShadow() {
    for (int i = 0; i < m_SkillShadowList.Count; ++i) {
      m_SkillShadowList[i].SetActive(true);
    }
    Invoke("HideSkillShadow", 0.2f);
  }

  void HideSkillShadow() {
    for (int i = 0; i < m_SkillShadowList.Count; ++i) {
      Destroy(m_SkillShadowList[i]);
    }

    m_SkillShadowList.Clear();
  }

  /// <summary>
  /// Set by each Setup from its checker argument.
  /// </summary>
  public bool isChecker;
}
