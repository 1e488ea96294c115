// MainScene's gameplay objects, as Unity's scene file and prefabs would hold them: the controllers, the
// pole with its tubes and platforms, the ball, the camera, the unlock view and the SDK holders.
// Build() makes them with their serialized fields set (before Awake); Link() then points the world
// fields at the UI objects MainSceneUi made. Art and sound are blank placeholders named after what
// they stand for.
//
// How to steer by these objects (for `look`):
// - The pole is the object named "Pole" (GameController.poleRotator), at the origin, turning about
//   the z axis; its turn is pole.eulerAngles.z. Tubes and platforms are its children.
// - GameController.GetSpawnedPlatforms() lists the platforms in z order. A PlatformController's
//   transform.position lies on the radius-3 ring around the z axis, the pole's turn included:
//   world angle = Atan2(pos.y, pos.x) in degrees (0..360). The platform's own slot angle (pole at
//   0) is GetAngle().
// - The ball ("Player", PlayerController) hops straight up and down at x = 0, z = 0, between
//   y = -2.55 (bottom) and y = -0.35 (apex); it lands on what is at world angle 270 when the hop
//   ends. The platform under it is at z ~ 0, the next ones come every platformZSeparation (3) units
//   further; during a hop they slide one separation towards the ball.
// - delta = Mathf.DeltaAngle(270, worldAngle): > 0 means the platform is to the right (x > 0).
//   Dragging DX pixels to the right turns the pole by +DX / Screen.width * 360 degrees
//   (revolutionsToScreenWidths = 1), carrying platforms that way round, so the drag that brings a
//   platform under the ball is DX = -delta * Screen.width / 360 (the opposite sign with inverted
//   controls). Each frame's turn is clamped to maxRotationSpeedInDegrees (12), so a big drag has to
//   be spread over frames; after a release the pole coasts on the last frame's turn (x0.85 a frame),
//   so hold the finger still a frame before releasing.
// - A landing counts when the ball is within 0.66 x platform scale of the platform's centre: about
//   +-34 degrees at the starting scale 2.6, +-20 degrees at the smallest (1.6). A fruit is taken
//   within about +-19 degrees of the fruit's own place on the platform (it sits up to 0.2 x scale
//   to either side of the centre), a shooter within about +-24 degrees of its place.
// - In the last frames of a hop the platform about to be landed on is already within 0.5 of the
//   ball's z; steer for it until the landing, not for the one after.
// - Tutorial (level 0): turning is locked until two landings; then the ball waits at the top of
//   its hop until the platform at z ~ 0 (the one to land on next) is within 0.1 of x = 0 (about
//   +-2 degrees), and tutorial landings come half a separation off centre (1.5 in z, inside the
//   landing reach at these sizes).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class MainSceneWorld
{
    public const int BallCount = 17;

    // The level colours, in MenuController's zone order: red, blue, yellow, pink, orange, teal, green.
    static readonly Color[] InnerColors =
    {
        new Color(0.93f, 0.26f, 0.26f), new Color(0.25f, 0.55f, 0.95f), new Color(0.98f, 0.85f, 0.2f),
        new Color(0.98f, 0.5f, 0.75f), new Color(0.98f, 0.6f, 0.2f), new Color(0.2f, 0.8f, 0.75f),
        new Color(0.35f, 0.85f, 0.35f)
    };

    // What the world's builder made, for Link().
    static AppController app;
    static GameController game;
    static PlayerController player;
    static ChallengesController challenges;
    static CameraRig rig;

    public static void Build()
    {
        // ---- Camera: behind the ball, looking down the tube (+z)
        GameObject cameraObject = Kit.Go("Main Camera");
        cameraObject.tag = "MainCamera";
        cameraObject.transform.localPosition = new Vector3(0f, 0.5f, -9f);
        cameraObject.AddComponent<Camera>();
        rig = cameraObject.AddComponent<CameraRig>();
        Set(rig, "shakeDuration", 0.3f, "shakeMagnitude", 0.15f, "panDistance", 3f, "panDuration", 0.4f);

        // ---- Controllers and the SDK holders (SdkManager makes itself when the Android side calls it)
        app = Kit.Add<AppController>("AppController");
        app.LEVELING_ENABLED = true;
        app.CH = false;
        app.RED = true;
        app.AUTO = false;
        app.VR = false;
        // A level is 60 landings and a checker: long enough for the moving platform that comes
        // 40 to 59 platforms into every round (GameController._Restart) to show up in each level.
        app.DefaultLCount = 60;
        app.revivePlatfromThreshHold = 5;
        app.interstitialDuringChallenge = false;

        game = Kit.Add<GameController>("GameController");
        challenges = Kit.Add<ChallengesController>("Challenges");
        Kit.Add<ObjectPool>("ObjectPool");
        Kit.Add<AdController>("AdController");
        Kit.Add<TimerManager>("TimerManager");
        Kit.Add<SDKManager>("SDKManager");
        GameObject firebase = Kit.Go("FirebaseController");
        firebase.AddComponent<FirebaseController>();
        firebase.AddComponent<RemoteConfig>();
        Kit.Add<UmengAndroidLifeCycleCallBack>("UmengAndroidLifeCycleCallBack");

        // ---- The pole: tubes and platforms are spawned under it and turn with it
        Transform pole = Kit.Go("Pole").transform;

        // The tubes' shared material, reset to its plain colour by ChallengesController.
        Material tubeMaterial = Mat("tube", Color.white);
        Set(challenges, "appController", app, "gameController", game, "tubeMaterial", tubeMaterial,
            "defaultTubeColor", new Color(0.92f, 0.92f, 0.95f));

        // ---- The ball
        player = BuildPlayer();

        // ---- Unlock view: the new ball in front of the camera, with its title above it
        GameObject unlockView = Kit.Go("UnlockView", null, false);
        unlockView.transform.localPosition = new Vector3(0f, 0f, -2f);
        TextMesh unlockText = Kit.Add<TextMesh>("UnlockText", unlockView.transform);
        unlockText.text = "新球解锁!";
        unlockText.transform.localPosition = new Vector3(0f, 2f, 0f);
        Ui.Anim(unlockText.gameObject, "3d-text-pop");
        GameObject unlockBallHolder = Kit.Go("UnlockBalls", unlockView.transform);
        Ui.Anim(unlockBallHolder, "view-ball-pop");
        GameObject[] unlockBalls = new GameObject[BallCount];
        for (int i = 0; i < BallCount; i++)
        {
            unlockBalls[i] = BallModel("UnlockBall" + i, unlockBallHolder.transform, i, false);
            unlockBalls[i].transform.localScale = Vector3.one * 1.5f;
        }
        ParticleSystem[] unlockParticles =
        {
            Particles("UnlockParticlesLeft", unlockView.transform, new Vector3(-1.5f, 0f, 0f)),
            Particles("UnlockParticlesRight", unlockView.transform, new Vector3(1.5f, 0f, 0f))
        };

        // ---- Sounds, background music, the level's explosion, the marketing finger and background
        AudioSource clipPlayer = Kit.Add<AudioSource>("GameSounds");
        AudioSource bgAudio = Kit.Add<AudioSource>("BackgroundMusic");
        bgAudio.loop = true;
        ParticleSystem checkerParticle = Particles("CheckerExplosion", null, Vector3.zero);
        GameObject finger = Kit.Go("MarketingFinger", null, false);
        finger.transform.localPosition = new Vector3(0f, -4f, -3f);
        finger.AddComponent<SpriteRenderer>().sprite = Ui.Spr("marketing-finger");
        SpriteRenderer background = Kit.Add<SpriteRenderer>("Background", null, false);
        background.transform.localPosition = new Vector3(0f, 0f, 40f);

        // ---- Prefabs: the platform, the tube, the shooter's ball
        GameObject platformPrefab = BuildPlatformPrefab();
        GameObject tubePrefab = BuildTubePrefab(tubeMaterial);
        GameObject ballPrefab = BuildShooterBallPrefab();

        // Three levels share each colour order; index 15 serves levels 45 and up. Each string is the
        // seven platform colour slots (GetColorOrder then puts the level's pair over them).
        string[] orders =
        {
            "0123456", "1234560", "2345601", "3456012", "4560123", "5601234", "6012345", "0246135",
            "1350246", "2461350", "3502461", "4613502", "5024613", "6135024", "0362514", "1403625"
        };

        Set(game,
            "unlockViewBalls", unlockBalls, "unlockViewParticles", unlockParticles, "unlockText", unlockText,
            "unlockSound", Ui.Clip("unlock"), "challengeOrderStrings", orders,
            "checkerParticle", checkerParticle,
            // Platforms shrink from level 15 by a level step every 10 spawns, down to 1.6.
            "minPlatformScale", 1.6f, "platformScaleDownCount", 10,
            // Bounce: a rise and a fall of startPlatformSpeed seconds each (the no-challenge case of
            // _Restart sets 0.25 and 0.18), 0.01 s quicker every 10 landings.
            "startPlatformSpeed", 0.25f, "minPlatformSpeed", 0.18f, "platformSpeedDelta", 0.01f, "platformSpeedCount", 10,
            // The turn between platforms widens by the level's step every 10 spawns, up to 60.
            "maxAngleRange", 60f, "platformAngleRangeCount", 10,
            "shooterInterval", 20,
            "fingerTransform", finger.transform, "backgroundSprite", background,
            "clipPlayer", clipPlayer, "popSound", Ui.Clip("pop"), "levelSound", Ui.Clip("level"),
            "platformPitchStep", 0.05f,
            // A full screen width of drag is one turn; at most 12 degrees a frame; coasting x0.85 a frame.
            "rotationDampening", 0.85f, "revolutionsToScreenWidths", 1f, "maxRotationSpeedInDegrees", 12f,
            "rotationVelocityScalar", 1f,
            "appController", app, "challengesController", challenges, "poleRotator", pole, "player", player,
            "cameraRig", rig,
            "platformColorCount", 7, "platformColorRemap", new[] { 0, 1, 2, 3, 4, 5, 6 },
            "ballPrefab", ballPrefab, "_prefabs", new[] { platformPrefab },
            // Platforms 3 apart, 10 at a time, the first under the ball at z 0. At 3 the tutorial's
            // landings half a separation off (1.5) stay within the landing reach (1.72 at scale 2.6).
            "platformZSeparation", 3f, "initialPlatformCount", 10, "firstPlatZPos", 0f,
            // Eight tubes of 10 laid end to end, scrolling 0.1 a frame while a round runs.
            "tubePrefab", tubePrefab, "tubeLength", 10f, "tubeSpeed", 0.1f, "tubeCount", 8,
            "bgAudio", bgAudio, "gameSound", Ui.Clip("game-music"), "menuSound", Ui.Clip("menu-music"),
            "endSound", Ui.Clip("end-music"));
        Set(app, "gameController", game);
    }

    /// <summary>
    /// World fields that point at the UI (MenuController, ShopController, the tutorial hints, the
    /// marketing input), and the challenge button, which is ChallengesController's own UI.
    /// </summary>
    public static void Link()
    {
        MenuController menu = Object.FindObjectOfType<MenuController>();
        ShopController shop = Object.FindObjectOfType<ShopController>();

        Set(app, "menuController", menu);
        Set(game, "menuController", menu, "shopController", shop,
            "backgroundInput", Named("BackgroundInput").GetComponent<InputField>());
        game.tutorialAnim = new[]
        {
            Named("TutorialHintLeft").GetComponent<Animation>(),
            Named("TutorialHintRight").GetComponent<Animation>()
        };
        Set(player, "menuController", menu);

        // The challenge button sits on the home screen beside the shop's; in this build challenges
        // are "coming soon", so it goes to MenuController.OnChallengesButton (and leveling hides it).
        Transform home = Named("Home").transform;
        challenges.transform.SetParent(home, false);
        Button challengeButton = Ui.Btn("ChallengeButton", challenges.transform, "挑战", menu.OnChallengesButton, -440, 460);
        Animation challengeAnim = Ui.Anim(challengeButton.gameObject, "challenge-button-pop-out", "challenge-button-pop-back",
            "challenge-button-pop-away", "challenge-button-pop-appear", "challenge-button-pop-back-disappear");
        Text challengeCompletion = Ui.Txt("ChallengeCompletionText", challengeButton.transform, "0/50", 0, -70);
        Set(challenges, "menuController", menu, "shopController", shop, "challengeButton", challengeButton,
            "challengeButtonAnimation", challengeAnim, "challengeButtonCompletionText", challengeCompletion);
    }

    // ------------------------------------------------------------------------------------------
    // The ball
    // ------------------------------------------------------------------------------------------

    /// <summary>
    /// Player (controller, trigger collider, body, trail, sound, animator) > Ball (turns) > Visual >
    /// the 17 ball models, the chosen one active. The bottom of the hop rests on a platform at 270.
    /// </summary>
    static PlayerController BuildPlayer()
    {
        GameObject go = Kit.Go("Player");
        go.tag = "Player";
        go.transform.localPosition = new Vector3(0f, -2.55f, 0f);
        PlayerController pc = go.AddComponent<PlayerController>();
        SphereCollider ballCollider = go.AddComponent<SphereCollider>();
        ballCollider.isTrigger = true;
        ballCollider.radius = 0.35f;
        SphereCollider bigCollider = go.AddComponent<SphereCollider>();
        bigCollider.isTrigger = true;
        bigCollider.radius = 0.7f;
        bigCollider.enabled = false;
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.useGravity = false;
        TrailRenderer trail = go.AddComponent<TrailRenderer>();
        trail.sharedMaterial = Mat("ball-trail", Color.white);
        AudioSource source = go.AddComponent<AudioSource>();
        Animator animator = go.AddComponent<Animator>();

        Transform ball = Kit.Go("Ball", go.transform).transform;
        Animation ballAnim = Ui.Anim(ball.gameObject, "ball-squash", "ball-death");
        Transform visual = Kit.Go("Visual", ball).transform;
        GameObject[] balls = new GameObject[BallCount];
        for (int i = 0; i < BallCount; i++)
        {
            balls[i] = BallModel("Ball" + i, visual, i, i == 0);
        }
        ParticleSystem[] confetti =
        {
            Particles("ConfettiLeft", go.transform, new Vector3(-1f, 1f, 1f)),
            Particles("ConfettiRight", go.transform, new Vector3(1f, 1f, 1f))
        };

        Set(pc, "appController", app, "gameController", game, "challengesController", challenges,
            "confettiParticles", confetti, "flavorStrings", new[] { "完美!", "太棒了!", "漂亮!", "厉害!" },
            "jumpVelocity", 10f, "deathBounceScalar", 0.5f, "maxYVelBase", 10f, "maxMaxYVel", 20f, "yVelStep", 0.5f,
            // Rise and fall times come from GameController (SetJumpDuration); the height takes the
            // ball from the platform's top to near the tube's axis.
            "jumpDuration", 0.25f, "jumpHeight", 2.2f,
            "twirlDuration", 0.3f, "floatTwirlScalar", 2f,
            "ballAnim", ballAnim, "ballTransform", ball, "visualTransform", balls[0].transform,
            "visualRenderer", balls[0].GetComponent<MeshRenderer>(), "ballBody", body, "trailRenderer", trail,
            "ballCollider", ballCollider, "bigBallCollider", bigCollider, "playerSource", source,
            "bounceSound", Ui.Clip("bounce"), "deathSound", Ui.Clip("death"), "starSound", Ui.Clip("star"),
            "spotSound", Ui.Clip("spot"), "shooterUpSound", Ui.Clip("shooter-up"),
            "fruitSoundArr", new[] { Ui.Clip("fruit-red"), Ui.Clip("fruit-yellow"), Ui.Clip("fruit-green") },
            "balls", balls, "animator", animator);
        return pc;
    }

    /// <summary>
    /// A ball model: a unit sphere mesh with its own material (metallic and smoothness differ per
    /// ball, as the shop's preview reads them).
    /// </summary>
    static GameObject BallModel(string name, Transform parent, int index, bool active)
    {
        GameObject go = Kit.Go(name, parent, active);
        go.transform.localScale = Vector3.one * 0.7f;
        go.AddComponent<MeshFilter>().sharedMesh = Box("sphere", Vector3.one);
        Color c = InnerColors[index % InnerColors.Length];
        Material m = Mat("ball" + index, index < InnerColors.Length ? c : Color.Lerp(c, Color.white, 0.4f));
        m.SetFloat("_Metallic", (index % 4) / 4f);
        m.SetFloat("_Glossiness", 0.3f + (index % 3) * 0.3f);
        go.AddComponent<MeshRenderer>().sharedMaterial = m;
        return go;
    }

    // ------------------------------------------------------------------------------------------
    // Prefabs
    // ------------------------------------------------------------------------------------------

    /// <summary>
    /// The platform "p_reg" (the name GameController spawns by). The scripts reach:
    /// p_reg (PlatformController; Setup places it on the ring)
    ///   Platform (platformTransform: turned to the slot; trigger tagged "platform")
    ///     Inner (platformInner: scaled by the level, its mesh 1 high) > Outer
    ///     Bubble, Checker, Star, PlusText, WonderfulText, Yan, JumpParticle, SkillFruits
    ///     Shooter (trigger tagged "shooter": two levels under the controller) > Rod, Head > HeadMaterial, ShooterBubble
    ///     Spots > Spot (trigger tagged "fruit": three levels under the controller) > SpotSprite, Fruit0-2;
    ///             Explosion0-1, KnifeShadow (beside the spot)
    /// On a platform at 270 the platform's up is the ball's up, and the fruit and shooter sit at the
    /// height of the ball's centre at the bottom of its hop.
    /// </summary>
    static GameObject BuildPlatformPrefab()
    {
        GameObject root = Kit.Go("p_reg");
        PlatformController pc = root.AddComponent<PlatformController>();
        Ui.Anim(root, "platform-pop");
        ParticleSystem snake = root.AddComponent<ParticleSystem>();

        Transform platform = Kit.Go("Platform", root.transform).transform;
        Trigger(platform.gameObject, "platform", 0.4f, Vector3.zero);

        Transform inner = Kit.Go("Inner", platform).transform;
        inner.gameObject.AddComponent<MeshFilter>().sharedMesh = Box("platform-inner", Vector3.one);
        MeshRenderer innerRenderer = inner.gameObject.AddComponent<MeshRenderer>();
        innerRenderer.sharedMaterial = Mat("platform-inner", InnerColors[0]);
        GameObject outer = Kit.Go("Outer", inner);
        outer.AddComponent<MeshFilter>().sharedMesh = Box("platform-outer", new Vector3(1.1f, 1f, 1.1f));
        MeshRenderer outerRenderer = outer.AddComponent<MeshRenderer>();
        outerRenderer.sharedMaterial = Mat("platform-outer", new Color(0.65f, 0.18f, 0.18f));

        GameObject bubble = Kit.Go("Bubble", platform);
        bubble.AddComponent<MeshFilter>().sharedMesh = Box("bubble", Vector3.one);
        MeshRenderer bubbleRenderer = bubble.AddComponent<MeshRenderer>();
        bubbleRenderer.sharedMaterial = Mat("bubble", InnerColors[0]);
        Animation bubbleAnim = Ui.Anim(bubble, "bubble-pop");

        GameObject checker = Kit.Go("Checker", platform, false);
        checker.AddComponent<MeshRenderer>().sharedMaterial = Mat("checker", Color.white);
        ParticleSystem[] checkerParticles =
        {
            Particles("CheckerParticlesLeft", checker.transform, new Vector3(-1f, 0.5f, 0f)),
            Particles("CheckerParticlesRight", checker.transform, new Vector3(1f, 0.5f, 0f))
        };

        // Stars are never enabled in this build (SpawnPlatform passes false), but Setup reads them.
        GameObject star = Kit.Go("Star", platform, false);
        star.transform.localPosition = new Vector3(0f, 0.45f, 0f);
        star.transform.localScale = new Vector3(0.6f, 0.4f, 0.6f);
        Trigger(star, "star", 0.5f, Vector3.zero);

        // The shooter: its head cycles colours, its bubble pulses, its trigger sends the balls.
        GameObject shooter = Kit.Go("Shooter", platform, false);
        shooter.transform.localPosition = new Vector3(0f, 0.45f, 0f);
        Trigger(shooter, "shooter", 0.7f, Vector3.zero);
        GameObject rod = Kit.Go("Rod", shooter.transform);
        rod.AddComponent<MeshRenderer>().sharedMaterial = Mat("shooter-rod", new Color(0.5f, 0.5f, 0.5f));
        GameObject head = Kit.Go("Head", shooter.transform);
        head.transform.localPosition = new Vector3(0f, 0.4f, 0f);
        Animator shooterAnimator = head.AddComponent<Animator>();
        GameObject headMaterial = Kit.Go("HeadMaterial", head.transform);
        headMaterial.AddComponent<MeshRenderer>().sharedMaterial = Mat("shooter-head", Color.white);
        GameObject shooterBubble = Kit.Go("ShooterBubble", shooter.transform);
        shooterBubble.AddComponent<MeshRenderer>().sharedMaterial = Mat("shooter-bubble", new Color(1f, 1f, 1f, 0.35f));

        // The fruit spot: the trigger on Spot, its sprite first, then the three fruits.
        Transform spots = Kit.Go("Spots", platform).transform;
        GameObject spot = Kit.Go("Spot", spots, false);
        spot.transform.localPosition = new Vector3(0f, 0.45f, 0f);
        Trigger(spot, "fruit", 0.5f, Vector3.zero);
        Kit.Add<SpriteRenderer>("SpotSprite", spot.transform).sprite = Ui.Spr("fruit-spot");
        string[] fruitNames = { "FruitRed", "FruitYellow", "FruitGreen" };
        GameObject[] fruits = new GameObject[fruitNames.Length];
        for (int i = 0; i < fruits.Length; i++)
        {
            fruits[i] = Kit.Go(fruitNames[i], spot.transform, false);
            fruits[i].AddComponent<MeshRenderer>().sharedMaterial = Mat(fruitNames[i], InnerColors[new[] { 0, 2, 6 }[i]]);
            fruits[i].AddComponent<Animator>();
        }
        Material[] explosionMaterials = { Mat("explosion0", Color.white), Mat("explosion1", Color.white) };
        ParticleSystem[] explosions = new ParticleSystem[explosionMaterials.Length];
        for (int i = 0; i < explosions.Length; i++)
        {
            explosions[i] = Particles("Explosion" + i, spots, spot.transform.localPosition);
            explosions[i].GetComponent<ParticleSystemRenderer>().sharedMaterial = explosionMaterials[i];
        }
        GameObject knifeShadow = Kit.Go("KnifeShadow", spots, false);
        knifeShadow.AddComponent<SpriteRenderer>().sprite = Ui.Spr("knife-shadow");

        TextMesh plusText = Kit.Add<TextMesh>("PlusText", platform, false);
        plusText.transform.localPosition = new Vector3(0f, 1.2f, 0f);
        Animation plusTextAnim = Ui.Anim(plusText.gameObject, "plus-text-pop");
        TextMesh wonderfulText = Kit.Add<TextMesh>("WonderfulText", platform, false);
        wonderfulText.transform.localPosition = new Vector3(0f, 1.8f, 0f);
        ParticleSystem yan = Particles("Yan", platform, new Vector3(0f, 0.2f, 0f));
        GameObject jumpParticle = Kit.Go("JumpParticle", platform, false);
        jumpParticle.AddComponent<ParticleSystem>();
        Transform skillContainer = Kit.Go("SkillFruits", platform).transform;

        Set(pc, "platformTransform", platform, "platformInner", inner, "checkerObject", checker,
            "outerRenderer", outerRenderer, "innerRenderer", innerRenderer, "bubbleRenderer", bubbleRenderer,
            "snakeParticles", snake, "explosionParticles", explosions, "explosionMaterial", explosionMaterials,
            "checkerParticles", checkerParticles,
            "outerColors", Array.ConvertAll(InnerColors, c => new Color(c.r * 0.7f, c.g * 0.7f, c.b * 0.7f)),
            "innerColors", (Color[])InnerColors.Clone(),
            "starObject", star, "spotObject", spot,
            "shooterObject", shooter, "shooterRodObject", rod, "shooterBubbleObject", shooterBubble,
            "shooterChangeColorDuration", 0.15f, "shooterHeadObject", head, "shooterAnimator", shooterAnimator,
            "shooterHeadMeterial", headMaterial,
            "shooterColors", new[] { InnerColors[0], InnerColors[2], InnerColors[1], InnerColors[6], InnerColors[3] },
            "plusText", plusText, "wonderfulText", wonderfulText, "plusTextPinkColor", new Color(1f, 0.45f, 0.7f),
            "bubbleAnim", bubbleAnim, "plusTextAnim", plusTextAnim, "platAnim", root.GetComponent<Animation>(),
            "yanParticle", yan, "fruitArr", fruits, "m_KnifeShadow", knifeShadow, "m_JumpParticle", jumpParticle,
            "m_FruitGos", new[] { SkillFruitPrefab("SkillFruitRed", 0), SkillFruitPrefab("SkillFruitYellow", 2), SkillFruitPrefab("SkillFruitGreen", 6) },
            "m_SkillFuritContainer", skillContainer, "m_SkillShadow", SkillShadowPrefab());
        Host.MarkPrefab(root);
        return root;
    }

    static GameObject SkillFruitPrefab(string name, int colour)
    {
        GameObject go = Kit.Go(name);
        go.AddComponent<MeshRenderer>().sharedMaterial = Mat(name, InnerColors[colour]);
        go.AddComponent<Animator>();
        Host.MarkPrefab(go);
        return go;
    }

    static GameObject SkillShadowPrefab()
    {
        GameObject go = Kit.Go("SkillShadow");
        go.AddComponent<SpriteRenderer>().sprite = Ui.Spr("skill-shadow");
        Host.MarkPrefab(go);
        return go;
    }

    /// <summary>
    /// A tube section: the mesh is on a child (OnBackgroundEnabled looks it up in the children).
    /// </summary>
    static GameObject BuildTubePrefab(Material tubeMaterial)
    {
        GameObject root = Kit.Go("Tube");
        GameObject mesh = Kit.Go("TubeMesh", root.transform);
        mesh.transform.localScale = new Vector3(7f, 7f, 10f);
        mesh.AddComponent<MeshFilter>().sharedMesh = Box("tube", Vector3.one);
        mesh.AddComponent<MeshRenderer>().sharedMaterial = tubeMaterial;
        Host.MarkPrefab(root);
        return root;
    }

    /// <summary>
    /// The ball a shooter sends to each platform ahead: coloured on its renderer and trail.
    /// </summary>
    static GameObject BuildShooterBallPrefab()
    {
        GameObject go = Kit.Go("ShooterBall");
        go.transform.localScale = Vector3.one * 0.4f;
        go.AddComponent<MeshFilter>().sharedMesh = Box("sphere", Vector3.one);
        go.AddComponent<MeshRenderer>().sharedMaterial = Mat("shooter-ball", Color.white);
        go.AddComponent<TrailRenderer>().sharedMaterial = Mat("shooter-ball-trail", Color.white);
        Host.MarkPrefab(go);
        return go;
    }

    // ------------------------------------------------------------------------------------------
    // Small helpers
    // ------------------------------------------------------------------------------------------

    static Material Mat(string name, Color color)
    {
        Material m = new Material(Shader.Find("Standard"));
        m.name = name;
        m.color = color;
        return m;
    }

    static Mesh Box(string name, Vector3 size)
    {
        Mesh mesh = new Mesh();
        mesh.name = name;
        mesh.bounds = new Bounds(Vector3.zero, size);
        return mesh;
    }

    static ParticleSystem Particles(string name, Transform parent, Vector3 localPosition)
    {
        GameObject go = Kit.Go(name, parent);
        go.transform.localPosition = localPosition;
        ParticleSystem ps = go.AddComponent<ParticleSystem>();
        go.AddComponent<ParticleSystemRenderer>().sharedMaterial = Mat(name, Color.white);
        return ps;
    }

    static SphereCollider Trigger(GameObject go, string tag, float radius, Vector3 center)
    {
        go.tag = tag;
        SphereCollider c = go.AddComponent<SphereCollider>();
        c.isTrigger = true;
        c.radius = radius;
        c.center = center;
        return c;
    }

    // A scene object by name, inactive ones too (GameObject.Find sees only active ones).
    static GameObject Named(string name)
    {
        foreach (GameObject go in Host.SceneObjects)
        {
            if (go.name == name)
            {
                return go;
            }
        }
        throw new InvalidOperationException("MainScene has no object named " + name);
    }

    static void Set(object target, params object[] pairs)
    {
        for (int i = 0; i < pairs.Length; i += 2)
        {
            Kit.Set(target, (string)pairs[i], pairs[i + 1]);
        }
    }
}
