/*
 * Plays whole rounds through the Play runner's text commands (click, press, release, move, wait,
 * frames, look, show) and checks the outcome against the runner's printed output, the saved prefs
 * and private fields of GameController, PlayerController and PlatformController, which the helpers
 * read by name through Kit.Get. Tests build a Play from a prefs JSON string, open home and let
 * Play.Steer run frames until a condition holds, passing a mode string such as "avoid", "fruit" or
 * "shooter". They cover the tutorial, scoring and speed-up, fruit chains, shooters, moving
 * platforms, the level's checker and per-level settings.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Rounds played as a player plays them, steering by what the runner's `look` says.
public class RoundTests
{
    /// <summary>
    /// Shorthand for the scene's GameController, found through the runner.
    /// </summary>
    static GameController Game(Play p) => p.Find<GameController>();
    /// <summary>
    /// Reads a field by name with Kit.Get and casts it to T, so a T that does not match the field's
    /// type throws at the cast.
    /// </summary>
    static T Get<T>(object o, string field) => (T)Kit.Get(o, field);
    /// <summary>
    /// The pole's z Euler angle is what steering turns; Unity reports eulerAngles in 0 to 360, so a
    /// small turn one way reads near 360 rather than as a negative number.
    /// </summary>
    static float PoleTurn(Play p) => Get<Transform>(Game(p), "poleRotator").eulerAngles.z;
    static bool Active(Play p) => Get<bool>(Game(p), "roundActive");

    /// <summary>
    /// Splices `more` straight after the level number, so it must begin with a comma: Level(1, ",
    /// \"bests\": 3") gives {"lvlcn": 1, "bests": 3}. The sign-in panel is closed before returning.
    /// </summary>
    static Play Level(int level, string more = "")
    {
        Play p = new Play("{\"lvlcn\": " + level + more + "}");
        p.Home();
        p.Do("click SignCloseButton");
        return p;
    }

    [Fact]
    public void TutorialLocksTurningWaitsForTheTurnAndOkEndsIt()
    {
        using Play play = new Play();
        play.Home();
        GameController game = Game(play);
        // With no prefs the tutorial runs, and dragging -120 right at the start must leave the
        // pole at 0.
        string look = play.Do("click StartButton", "press", "move -120", "look");
        Assert.Contains("tutorial: turning locked", look);
        Assert.Equal(0f, PoleTurn(play));
        // The ball stops and waits for the player to centre the next platform.
        look = play.Do("wait 1.1", "look");
        Assert.Contains("the ball waits for next 1 to be centred", look);
        Assert.True(game.tutorialAnim[1].gameObject.activeSelf, "the right-hand hint plays");
        // Kept to show that the ball hovers at the same height while it waits.
        float top = play.Find<PlayerController>().transform.position.y;
        play.Do("wait 1");
        Assert.Equal(2, game.tutorialPlatformsHit);
        Assert.Equal(top, play.Find<PlayerController>().transform.position.y);
        // Play.Drag reads the drag that the last look asks for, so this move centres next 1 and
        // lets the ball go on.
        play.Do("move " + Play.Drag(look), "wait 1");
        Assert.True(game.tutorialPlatformsHit >= 4);
        // Tutorial landings add nothing to the score.
        Assert.Equal(0, Get<int>(game, "score"));
        // The OK button ends the tutorial the next time the ball waits for a turn (platform 21).
        string show = play.Do("click TutorialOkButton", "wait 11", "show");
        Assert.DoesNotContain("TutorialTitleText", show);
        // Ending the tutorial saves level 1 where the run began with no prefs.
        Assert.Contains("\"lvlcn\": 1", play.Prefs());
    }

    [Fact]
    public void ARoundBouncesWhileHeldScoresSpeedsUpAndEndsOnAMiss()
    {
        // Inverted controls: `look` gives the drag the other way, so a wrong turn ends the round.
        using Play play = Level(1, ", \"bests\": 3, \"conti\": 1");
        GameController game = Game(play);
        // The tube is found by its spawned clone name; its local z falling shows the level
        // scrolling.
        Transform tube = GameObject.Find("Tube(Clone)").transform;
        float tubeZ = tube.localPosition.z;
        Assert.Contains("controls inverted", play.Do("click StartButton", "press", "look"));
        // "avoid" steering runs frames until three landings.
        play.Steer(() => play.Landed() >= 3, "avoid");
        Assert.True(tube.localPosition.z < tubeZ, "the tubes scroll");
        // Released, the ball stops on the platform it lands on; pressed again, it goes on.
        play.Do("release", "wait 1");
        long landed = play.Landed();
        // Released, the gameplay freezes on the landed platform.
        Assert.True(game.gameplayFrozen);
        play.Do("wait 1");
        // A further second adds no landings while frozen.
        Assert.Equal(landed, play.Landed());
        // With fruit avoided, each landing is worth one point, so the score equals the landing
        // count.
        Assert.Contains("ScoreText: " + landed, play.Do("show"));
        play.Do("press");
        play.Steer(() => play.Landed() >= 10, "avoid");
        Assert.Equal(10, Get<int>(game, "score"));
        // By ten landings the jump has sped up to 0.24 s, checked to 3 decimals.
        Assert.Equal(0.24f, Get<float>(play.Find<PlayerController>(), "jumpDuration"), 3);
        Transform camera = play.Find<CameraRig>().transform;
        Vector3 rest = camera.localPosition;
        // A 240 px drag the wrong way makes the ball miss.
        string death = play.Do("move 240");
        // Runs up to 40 single frames until the camera leaves its rest position, which is the
        // death shake; death keeps the last output so the vibrate line can be checked.
        for (int i = 0; i < 40 && camera.localPosition == rest; i++) death = play.Do("frames 1");
        Assert.NotEqual(rest, camera.localPosition);
        Assert.Contains("[vibrate]", death);
        int score = Get<int>(game, "score");
        // The waits and the ContinueButton tap get past the end-of-round panels before the home
        // screen is read.
        string show = play.Do("wait 3", "click ContinueButton", "wait 2", "show");
        // The saved best was 3, so this round's score becomes the new best.
        Assert.Contains("最高分: " + score, show);
        Assert.Contains("\"bests\": " + score, play.Prefs());
        // gampL counts games played: one round gives 1.
        Assert.Contains("\"gampL\": 1", play.Prefs());
    }

    /// <summary>
    /// A platform's height is the y scale of its inner transform.
    /// </summary>
    static float Height(PlatformController p) => Get<Transform>(p, "platformInner").localScale.y;
    /// <summary>
    /// True when the platform's inner material shows entry i of its own colour table.
    /// </summary>
    static bool Coloured(PlatformController p, int i) => Get<Color[]>(p, "innerColors")[i] == Get<MeshRenderer>(p, "innerRenderer").material.color;

    [Fact]
    public void TouchingAFruitSplashesItsJuiceGrowsThePlatformsAndRaisesTheChain()
    {
        using Play play = Level(1);
        GameController game = Game(play);
        PlayerController ball = play.Find<PlayerController>();
        play.Do("click StartButton", "press");
        // "fruit" steering runs until the ball is on the fruit spot.
        play.Steer(() => Get<bool>(ball, "onSpot"), "fruit");
        // Twenty frames let the two juice splashes spawn.
        play.Do("frames 20");
        var splashes = GameObject.Find("FruitContainer").GetComponentsInChildren<Juice>().Select(j => j.transform).ToArray();
        int fruit = Get<int>(ball, "CurrentFruitIndex");
        // Sprite names are cut to 12 characters: "juice" plus one digit plus "-left-" is 5 + 1 + 6
        // = 12, and "-right" is also 6, so this holds for a single-digit fruit index.
        Assert.Equal(new[] { "juice" + fruit + "-left-", "juice" + fruit + "-right" },
            splashes.Select(j => j.GetComponent<UnityEngine.UI.Image>().sprite.name.Substring(0, 12)).ToArray());
        Assert.True(splashes[0].localPosition.x < 0 && splashes[1].localPosition.x > 0, "at the sides");
        // After one fruit every spawned platform has grown to a height of 0.2.
        Assert.All(game.GetSpawnedPlatforms(), p => Assert.Equal(0.2f, Height(p), 3));
        float shown = Time.time;
        // Still present 1.3 s after the splash.
        play.Steer(() => Time.time > shown + 1.3f, "avoid");
        Assert.All(splashes, j => Assert.True(j != null));
        play.Steer(() => Time.time > shown + 1.6f, "avoid");
        // Destroyed Unity objects compare equal to null, so by 1.6 s both splashes are gone.
        Assert.All(splashes, j => Assert.True(j == null, "gone 1.5 s after"));
        // A fruit platform landed on without its fruit: the chain restarts, the platforms shrink.
        play.Steer(() => Get<int>(game, "platformProgressionIndex") == 0, "avoid");
        // A short wait before reading heights, with the round still going.
        play.Do("wait 0.4");
        Assert.True(Active(play));
        // A delta of 1 means the landing earned no chain bonus.
        Assert.Equal(1, game.GetScoreDelta());
        // With the chain back at 0 the platforms are back to 0.15 high.
        Assert.All(game.GetSpawnedPlatforms(), p => Assert.Equal(0.15f, Height(p), 3));
    }

    [Fact]
    public void TouchingAShooterRecoloursAndResizesItsPlatformAndEachAfterIt()
    {
        using Play play = Level(16);
        GameController game = Game(play);
        play.Do("click StartButton", "press");
        // "shooter" steering runs until at least one shooter has been hit.
        play.Steer(() => Get<long>(game, "shooterHitCount") > 0, "shooter");
        var platforms = game.GetSpawnedPlatforms().ToList();
        // The hit shooter is the first platform whose shooter is enabled but whose sphere collider
        // has been switched off.
        int from = platforms.FindIndex(p => p.GetShooterEnabled() && !Get<GameObject>(p, "shooterObject").GetComponent<SphereCollider>().enabled);
        float now = Time.time;
        // A little over a second lets the recolouring reach every later platform.
        play.Steer(() => Time.time > now + 1.2f);
        // Level 16's pair is colours 2 and 3: the shooter moves the order on to slot 1 (3).
        for (int i = from; i < platforms.Count; i++)
        {
            PlatformController p = platforms[i];
            Assert.True(Coloured(p, 3));
            // From level 15 the scale restarts at 2.3 and loses 0.03 every 10 balls.
            Assert.Equal(i - from + 1 >= 10 ? 2.27f : 2.3f, p.GetPlatformScale(), 3);
        }
        // The platform just before the shooter keeps the old colour 2.
        Assert.True(Coloured(platforms[from - 1], 2));
    }

    [Fact]
    public void AMovingPlatformSwingsUntilItIsLandedOn()
    {
        using Play play = Level(1);
        GameController game = Game(play);
        play.Do("click StartButton", "press");
        // Waits until a moving platform has come within z 3.05, close enough to watch it swing.
        play.Steer(() => game.GetSpawnedPlatforms().Any(p => p.GetMovingEnabled() && p.GetZPos() < 3.05f), "avoid");
        PlatformController moving = game.GetSpawnedPlatforms().First(p => p.GetMovingEnabled());
        float x = moving.GetPos().x;
        play.Do("frames 10");
        // Ten frames later its x has changed: it is swinging.
        Assert.NotEqual(x, moving.GetPos().x);
        // Steers on until the ball has landed on the moving platform.
        play.Steer(() => moving.completed, "avoid");
        Assert.True(Active(play));
        // Landing on it turns its movement off, so its x then stays put.
        Assert.False(moving.GetMovingEnabled());
        x = moving.GetPos().x;
        play.Do("frames 10");
        Assert.Equal(x, moving.GetPos().x);
    }

    [Fact]
    public void ReachingTheLevelTargetLandsOnTheCheckerAndSavesTheNextLevel()
    {
        using Play play = Level(1);
        GameController game = Game(play);
        // The show output puts each text on its own line indented by two spaces.
        Assert.Contains("LevelCurrentText: 1\n  LevelNextText: 2", play.Do("show"));
        play.Do("click StartButton", "press");
        // Runs until the checker has spawned and the round has ended on it.
        play.Steer(() => game.GetSpawnedPlatforms().Any(p => p.isChecker) && !Active(play), "avoid");
        var platforms = game.GetSpawnedPlatforms();
        PlatformController checker = play.Find<PlayerController>().GetLastPlatform();
        Assert.True(checker.isChecker);
        // DefaultLCount (60) landings at 1 each (no fruit), then the checker; those after it hidden.
        Assert.Equal(61, Get<int>(game, "score"));
        // Every platform after the checker has its platform transform hidden.
        Assert.All(platforms.Skip(platforms.IndexOf(checker) + 1), p => Assert.False(Get<Transform>(p, "platformTransform").gameObject.activeSelf));
        string show = play.Do("wait 2", "show");
        Assert.Contains("Level 1\\n通关了!", show);
        Assert.Contains("钻石: 6", show);
        // Finishing level 1 saves level 2 as the one to play next.
        Assert.Contains("\"lvlcn\": 2", play.Prefs());
        // The finished level counts as one game played.
        Assert.Equal(1, play.Find<AppController>().lifetimeTotalGamesPlayed);
    }

    [Fact]
    public void TheChainRisesPerFruitInARowKeepsOverPlainOnesAndCapsGrowthAtEight()
    {
        using Play play = Level(1);
        GameController game = Game(play);
        PlayerController ball = play.Find<PlayerController>();
        play.Do("click StartButton", "press");
        int chain = 0, score = 0, top = 0;
        bool touched = false;
        // At most 40 landings, stopping early if the round ends.
        for (int landings = 1; landings <= 40 && Active(play); landings++)
        {
            // The predicate ORs onSpot into `touched` as a side effect; `&& false` keeps that part
            // from ever ending the steer, so only the landing count does.
            play.Steer(() => (touched |= Get<bool>(ball, "onSpot")) && false || play.Landed() >= landings, "fruit");
            PlatformController landed = ball.GetLastPlatform();
            // Touched fruit adds one to the chain, a fruit platform left untouched resets it to 0,
            // and a plain platform keeps it: touched, touched, plain, missed gives 1, 2, 2, 0.
            chain = touched ? chain + 1 : landed.GetSpotEnabled() ? 0 : chain;
            touched = false;
            // Each landing is worth 1 plus the chain: with a chain of 2 it adds 3.
            score += 1 + chain;
            top = Math.Max(top, chain);
            Assert.Equal(score, Get<int>(game, "score"));
            // The height index follows the chain but stops at 8.
            Assert.Equal(Math.Min(chain, 8), Get<int>(game, "platformHeightIndex"));
        }
        // The chain must have passed 8 for the cap to have been tested.
        Assert.True(top > 8, "a chain longer than the growth cap");
    }

    [Fact]
    public void TheLevelSetsPlatformScaleAngleRangeAndTheTubeColourPair()
    {
        // Each tuple is a level with its first platform scale, its angle range and its colour pair
        // as the remap table's digits.
        foreach (var (level, scale, range, pair) in new[] { (1, 2.6f, 20f, "0101010"), (12, 2.3f, 29.571f, "1212121"), (32, 2f, 23.211f, "6060606") })
        {
            using Play play = Level(level);
            GameController game = Game(play);
            Assert.Equal(scale, game.GetSpawnedPlatforms()[0].GetPlatformScale(), 3);
            // The start range, widened by the level's step once in the first 10 spawns.
            Assert.Equal(range, Get<float>(game, "currentAngleRange"), 3);
            // The remap table, joined into digits, alternates the level's two colours.
            Assert.Equal(pair, string.Concat(game.platformColorRemap));
        }
    }
}
