/*
 * Tests of game components, some reached through a full Play run driven by typed commands and some
 * built directly and called through their public methods. Step advances the shared Host clock in
 * fixed frames. Make adds a component and sets its fields by name through Kit.Set. The constructor
 * and Dispose both reset the Host world, and Dispose also puts back static values that single
 * tests change, so each test starts from the same state whatever ran before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The marketing tools, the frame-rate display, and components the game's own flow does
// not reach (built here as a scene would, driven through their public calls).
public class ComponentTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this reset runs before every test, not once
    /// per class.
    /// </summary>
    public ComponentTests() => Host.Reset();

    public void Dispose()
    {
        // TestFPX.index and ScreenSize.cam are statics that the frame-rate and screen-size tests
        // assign; they are put back here before the world reset so the next test does not inherit
        // them.
        TestFPX.index = 3;
        ScreenSize.cam = null;
        Host.Reset();
    }

    /// <summary>
    /// Expected colours, compared with Color equality against component colours in the asserts
    /// below.
    /// </summary>
    static readonly Color Red = new Color(1f, 0f, 0f), Green = new Color(0f, 1f, 0f), Blue = new Color(0f, 0f, 1f),
        Black = new Color(0f, 0f, 0f), Yellow = new Color(1f, 1f, 0f), Gray = new Color(0.5f, 0.5f, 0.5f);

    /// <summary>
    /// The frame count is seconds / dt rounded, not truncated, so a float quotient just under a
    /// whole number does not lose a frame: Step(0.25f) runs 5 frames of 0.05 s, Step(2.1f) runs 42,
    /// and Step(0.5f, 0.1f) runs 5 of 0.1 s.
    /// </summary>
    static void Step(float seconds, float dt = 0.05f)
    {
        for (int i = Mathf.RoundToInt(seconds / dt); i > 0; i--) Host.Step(dt);
    }

    /// <summary>
    /// fields are name/value pairs set in order after AddComponent; each name must be a string, and
    /// an odd count fails on the missing value at fields[i + 1].
    /// </summary>
    static T Make<T>(GameObject go, params object[] fields) where T : Component
    {
        T c = go.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2) Kit.Set(c, (string)fields[i], fields[i + 1]);
        return c;
    }

    [Fact]
    public void MarketingBackgroundLoadsScaledAndTogglesSwapItWithTubesAndShowFinger()
    {
        string png = Path.Combine(Path.GetTempPath(), "bg-" + Guid.NewGuid().ToString("N") + ".png");
        File.WriteAllBytes(png, Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAQAAAAICAIAAABRUclSAAAAEUlEQVR4nGP4z8AARwy04wAAmiIf4YQYTyoAAAAASUVORK5CYII="));
        using Play play = new Play();
        play.Home();
        // The 0.1 s wait lets the load finish before the toggles and the final look, whose
        // printout holds the state being matched.
        string on = play.Do("type BackgroundInput file://" + png, "click LoadBackgroundButton", "wait 0.1",
            "toggle BackgroundToggle on", "toggle FingerToggle on", "look");
        // The file is removed before the asserts, so a failed match does not leave it in the temp
        // folder.
        File.Delete(png);
        // 4x8 px: 16800 / 8.
        Assert.Matches(@"background shown 4x8 px, scale 2100, tube meshes hidden (\d+)/\1, finger shown", on);
        string off = play.Do("toggle BackgroundToggle off", "toggle FingerToggle off", "look");
        // [1-9]\d* keeps the total above zero, so "0 hidden" cannot pass on a scene with no tube
        // meshes.
        Assert.Matches(@"background hidden 4x8 px, scale 2100, tube meshes hidden 0/[1-9]\d*, finger hidden", off);
    }

    [Fact]
    public void LevelSelectorShowsItsScrollAndALevelButtonRestartsAtThatLevelOrTheTutorial()
    {
        using Play play = new Play();
        play.Home();
        // The scroll is reached through its parent's transform and held, so its activeSelf can be
        // read both before and after the toggle.
        GameObject scroll = GameObject.Find("Level-Selector").transform.Find("Scroll").gameObject;
        play.Do("toggle LevelSelectorToggle on");
        Assert.True(scroll.activeSelf);
        AppController app = play.Find<AppController>();
        // The 0.5 s wait covers the restart; the label and the app's level number must both show
        // 7.
        Assert.Contains("LevelCurrentText: 7", play.Do("click Level-7", "wait 0.5", "show"));
        Assert.Equal(7, app.leveledChallengeNumber);
        // A name that is not "Level-<number>" gives level 0; the restart's BackToStart promotes it to 1.
        GameController game = play.Find<GameController>();
        game.OnLevelSelected(new GameObject("Level-x"));
        // selectedLevel is private and read through Kit.Get; the pair shows the parsed 0 beside
        // the promoted 1.
        Assert.Equal((0, 1), ((int)Kit.Get(game, "selectedLevel"), app.leveledChallengeNumber));
        play.Do("toggle LevelSelectorToggle off");
        Assert.False(scroll.activeSelf);
    }

    [Fact]
    public void FrameRateLabelAndQualityStepDownAfterMoreThanThirtySlowSamples()
    {
        // Set before the run starts, so the counter reads this index from its first frame.
        TestFPX.index = 3;
        using Play play = new Play();
        play.Home();
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Contains("gui label: 60.00", play.Do("show"));
        // A slow device: at most 20 samples under 45 fps after 4 s, so nothing changes yet.
        Assert.Contains("gui label: 30.00", play.Do("fps 30", "wait 4", "show"));
        // Sending SetQuality directly runs the check at once instead of waiting for its own
        // timing.
        Assert.DoesNotContain("[quality]", play.Do("send FPSCounter SetQuality"));
        // Four more seconds at 30 fps push the slow samples past 30, so the check steps down one
        // level.
        Assert.Contains("[quality] 2 Medium", play.Do("wait 4", "send FPSCounter SetQuality"));
        // The step clears the samples: the next one needs more than 30 new slow ones.
        Assert.DoesNotContain("[quality]", play.Do("send FPSCounter SetQuality"));
        // Eight more seconds bring more than 30 new slow samples, and the next step goes to Low.
        Assert.Contains("[quality] 1 Low", play.Do("wait 8", "send FPSCounter SetQuality"));
        // The test expects no step below level 1, however many slow samples follow.
        Assert.DoesNotContain("[quality] 0", play.Do("wait 8", "send FPSCounter SetQuality"));
    }

    [Fact]
    public void ProgressControllerRadialSnapsFillShowsLevelAndNewBestOnce()
    {
        GameObject go = Kit.Go("Radial");
        Image bg = go.AddComponent<Image>(), sector = Kit.Add<Image>("Sector", go.transform);
        Text level = Kit.Add<Text>("Level", go.transform), best = Kit.Add<Text>("Best", go.transform);
        Button button = go.AddComponent<Button>();
        Animation anim = Ui.Anim(go, "level-reset", "new-best-anim", "level-pop-radial");
        ProgressController p = Make<ProgressController>(go, "progSectorImage", sector, "backgroundImage", bg, "levelText", level,
            "newBestText", best, "levelPopAnim", anim, "grayCircleGameColor", Gray, "grayCircleAfterMenuColor", Color.white);
        // _Start sets the text and colours but leaves the object inactive; the background takes
        // the after-menu colour.
        p._Start(4, Red);
        Assert.False(go.activeSelf);
        Assert.Equal(("4", Red, Red, Color.white), (level.text, sector.color, best.color, bg.color));
        // A non-animated ToStart shows the control, enables the button, hides new best, empties
        // the fill and sets the game colour.
        p.ToStart(false, 5, Green);
        Assert.True(go.activeSelf && button.interactable && !best.gameObject.activeSelf);
        Assert.Equal(("5", 0f, Gray), (level.text, sector.fillAmount, bg.color));
        p.SetProgressPerc(0.537f);
        // The fill is snapped, not set to the exact fraction: 0.537 reads back as 0.52 to four
        // places.
        Assert.Equal(0.52f, sector.fillAmount, 4);
        p.ToGame();
        Assert.False(button.interactable);
        p.ShowNewBest();
        Assert.True(best.gameObject.activeSelf && anim.IsPlaying("new-best-anim"));
        // After PopLevel, a second ShowNewBest leaves the pop animation playing, which is the
        // "once" in the test name.
        p.PopLevel(0);
        p.ShowNewBest();
        Assert.True(anim.IsPlaying("level-pop-radial"));
        // The animated reset empties the fill at once and leaves the level text.
        p.ToStart(true, 9, Blue);
        Assert.Equal(("5", 0f), (level.text, sector.fillAmount));
        Assert.True(anim.IsPlaying("level-reset"));
    }

    [Fact]
    public void ProgressControllerOldBarShowsBothLevelsStepsTheSliderAndEasesItBack()
    {
        Image left = Kit.Add<Image>("Left"), right = Kit.Add<Image>("Right"), fill = Kit.Add<Image>("Fill"), back = Kit.Add<Image>("Back");
        Text lt = Kit.Add<Text>("LT"), rt = Kit.Add<Text>("RT");
        Animation leftAnim = Ui.Anim(left.gameObject, "level-pop"), rightAnim = Ui.Anim(right.gameObject, "level-pop-right");
        Slider slider = Kit.Add<Slider>("Slider");
        slider.maxValue = 10;
        GameObject[] parts = { Kit.Go("Part0"), Kit.Go("Part1") };
        ProgressController_Old p = Make<ProgressController_Old>(Kit.Go("Bar"), "leftRightImages", new[] { left, right },
            "leftRightTexts", new[] { lt, rt }, "sliderFillImage", fill, "slider", slider, "progressParts", parts,
            "sliderBackgroundImage", back, "grayCircleGameColor", Gray, "grayCircleAfterMenuColor", Color.white,
            "grayBarGameColor", Black, "grayBarAfterMenuColor", Yellow);
        // The right text is always one above the left (3 and 4, later 6 and 7); _Start hides every
        // part and uses the after-menu colours.
        p._Start(3, Red);
        Assert.False(left.gameObject.activeSelf || right.gameObject.activeSelf || parts[0].activeSelf || parts[1].activeSelf);
        Assert.Equal(("3", "4", Red, Red, Color.white, Yellow), (lt.text, rt.text, left.color, fill.color, right.color, back.color));
        p.ToStart(false, 6, Green);
        Assert.True(left.gameObject.activeSelf && parts[1].activeSelf);
        Assert.Equal(("6", "7", Gray, Black), (lt.text, rt.text, right.color, back.color));
        // With maxValue 10, 0.57 moves the slider in whole steps to 5, not 5.7.
        p.SetProgressPerc(0.57f);
        Assert.Equal(5f, slider.value);
        p.ShowLevelComplete(Blue);
        p.PopLevel(0);
        Assert.True(right.color == Blue && rightAnim.IsPlaying("level-pop-right") && leftAnim.IsPlaying("level-pop"));
        // The animated reset eases the slider from 5 down: after 0.1 s it is between the ends, and
        // by 0.35 s it is at 0.
        p.ToStart(true, 7, Green);
        Step(0.1f);
        Assert.InRange(slider.value, 0.01f, 4.99f);
        Step(0.25f);
        Assert.Equal(0f, slider.value);
    }

    [Fact]
    public void PlatformOld1SectorsByTagFlyApartAndComeBackOnSetupAndRecycle()
    {
        GameObject plat = Kit.Go("Platform");
        List<GameObject> sectors = new List<GameObject>();
        // Only the three sectors tagged "platform" or "red" fly off; the Untagged one stays on the
        // platform.
        foreach (string tag in new[] { "platform", "red", "platform", "Untagged" })
        {
            GameObject s = Kit.Go("Sector", plat.transform);
            s.tag = tag;
            // Each sector's x is its index, so the restore after Setup can be checked exactly.
            s.transform.localPosition = new Vector3(sectors.Count, 0f, 0f);
            // The mesh lies on the +y side of the sector: it is thrown up.
            s.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(new Vector3(0f, 1f, 0f), Vector3.one) };
            s.AddComponent<MeshCollider>();
            s.AddComponent<Rigidbody>();
            sectors.Add(s);
        }
        PlatformController_Old1 p = plat.AddComponent<PlatformController_Old1>();
        p.Setup(2f, 30f);
        Assert.Equal((2f, 30f), (p.GetYPos(), Mathf.Round(plat.transform.localEulerAngles.y)));
        // Explode reports true the first time only.
        Assert.True(p.Explode() && !p.Explode());
        for (int i = 0; i < 3; i++)
        {
            Rigidbody body = sectors[i].GetComponent<Rigidbody>();
            Assert.Null(sectors[i].transform.parent);
            Assert.True(body.useGravity && !body.isKinematic && !sectors[i].GetComponent<MeshCollider>().enabled);
            // Every thrown sector gets an upward speed of 10.
            Assert.Equal(10f, body.velocity.y, 3);
        }
        Assert.Same(plat.transform, sectors[3].transform.parent);
        Step(2.1f);
        // After 2.1 s the "platform" sectors are deactivated, while the "red" one stays active
        // with a kinematic body.
        Assert.True(!sectors[0].activeSelf && !sectors[2].activeSelf && sectors[1].GetComponent<Rigidbody>().isKinematic);
        p.Setup(0f, 0f);
        Assert.False(p.HasExploded());
        for (int i = 0; i < 3; i++)
        {
            Assert.True(sectors[i].activeSelf && sectors[i].transform.parent == plat.transform);
            Assert.Equal(new Vector3(i, 0f, 0f), sectors[i].transform.localPosition);
        }
        // _Recycle straight after an explosion also re-parents the sectors and makes them
        // kinematic.
        p.Explode();
        p._Recycle();
        Assert.All(sectors.GetRange(0, 3), s => Assert.True(s.transform.parent == plat.transform && s.GetComponent<Rigidbody>().isKinematic));
    }

    [Fact]
    public void PlatformSkillFruitsMoveOutThenAreSlicedAfterOneSecondAndGoneAfterTwo()
    {
        Transform box = Kit.Go("SkillBox").transform;
        GameObject fruit = Kit.Go("SkillFruit");
        fruit.AddComponent<Animator>();
        PlatformController p = Make<PlatformController>(Kit.Go("Platform"), "m_FruitGos", new[] { fruit },
            "m_SkillFuritContainer", box, "m_SkillShadow", Kit.Go("SkillShadow"));
        // One fruit template in m_FruitGos still gives five fruits and five shadows, all ten under
        // the container.
        p.CreateSkillFruits();
        List<GameObject> fruits = (List<GameObject>)Kit.Get(p, "m_SkillFruitList"), shadows = (List<GameObject>)Kit.Get(p, "m_SkillShadowList");
        Assert.Equal((5, 5, 10), (fruits.Count, shadows.Count, box.childCount));
        // The i-th fruit takes 0.2 * (i + 1) s to reach its shadow's spot.
        Step(0.25f);
        // At 0.25 s the first fruit (0.2 s) has arrived and the fifth (1.0 s) has not; by 1.05 s
        // all have.
        Assert.Equal(shadows[0].transform.position, fruits[0].transform.position);
        Assert.NotEqual(shadows[4].transform.position, fruits[4].transform.position);
        Step(0.8f);
        Assert.All(fruits, f => Assert.Equal(shadows[fruits.IndexOf(f)].transform.position, f.transform.position));
        List<GameObject> made = new List<GameObject>(fruits);
        // From here the shadows are hidden at 0.9 s and shown again by 1.1 s, then destroyed and
        // removed from their list by 1.35 s; the fruits remain at 1.9 s and are destroyed by 2.2
        // s.
        p.SkillFruitsPlay();
        Step(0.9f);
        Assert.All(shadows, s => Assert.False(s.activeSelf));
        Step(0.2f);
        Assert.All(shadows, s => Assert.True(s.activeSelf));
        List<GameObject> shown = new List<GameObject>(shadows);
        Step(0.25f);
        Assert.Empty(shadows);
        Assert.All(shown, s => Assert.True(s == null, "destroyed, not left to build up"));
        Step(0.55f);
        Assert.Equal(5, fruits.Count);
        Step(0.3f);
        Assert.Empty(fruits);
        Assert.All(made, f => Assert.True(f == null));
    }

    [Fact]
    public void LoadingIconSpinsAndSwingsItsScaleAndLoadingSpriteTurnsAHundredDegreesASecond()
    {
        Image image = Kit.Add<Image>("Icon");
        LoadingIcon icon = Make<LoadingIcon>(image.gameObject, "icon", image);
        LoadingSprite sprite = Kit.Add<LoadingSprite>("Spinner");
        Step(0.5f, 0.1f);
        // _Update is called once by hand after the steps; the asserts read the angle and scale it
        // leaves. The spinner, at 100 degrees a second, stands at 50 after 0.5 s.
        icon._Update();
        Assert.Equal(360f - 35f, icon.transform.eulerAngles.z, 2);
        Assert.Equal(1.16625f, icon.transform.localScale.x, 4);   // at 0.5 s
        Assert.Equal(50f, sprite.transform.eulerAngles.z, 2);
        icon.Hide();
        Assert.False(image.enabled);
    }

    [Fact]
    public void ScreenSizeGivesUnitSizesFromTheCamera()
    {
        ScreenSize.cam = Kit.Add<Camera>("Camera");
        ScreenSize.screenWidthToHeightRatio = 0.5f;
        ScreenSize.screenPixelSize = new Vector2(500f, 1000f);
        // With a 0.5 ratio and 1000 px of height, width is half the height (5 of 10 units), and 10
        // units over 1000 px gives 0.01.
        Assert.Equal((5f, 2.5f, 10f, 0.01f), (ScreenSize.UnitWidth(), ScreenSize.UnitHalfWidth(), ScreenSize.UnitHeight(), ScreenSize.UnitToPixelRatio()));
        RectTransform rect = Kit.Add<RectTransform>("Rect");
        rect.sizeDelta = new Vector2(200f, 100f);
        rect.localScale = new Vector3(0.5f, 0.5f, 1f);
        // The world size is sizeDelta times the local scale: 200 × 0.5 by 100 × 0.5.
        Assert.Equal(new Vector2(100f, 50f), ScreenSize.GetRectWorldSize(rect));
    }

    [Fact]
    public void LevelCopiesWithClonedArraysAndLevelWithColorParsesColoursOrKeepsTheDefault()
    {
        Level a = new Level { index = 3, uiColor = "#FF0000", matColor = "nonsense", platformCount = 20, angleMax = 45f,
            sectionStarts = new[] { 0, 5 }, prefabsForSection = new[] { "p_reg", "p_move" } };
        Level b = new Level();
        b.CopyFrom(a);
        // Changing a's arrays after the copy shows that b holds its own arrays, not shared ones.
        a.sectionStarts[0] = 9;
        a.prefabsForSection[0] = "x";
        Assert.Equal((3, "#FF0000", "nonsense", 20, 45f), (b.index, b.uiColor, b.matColor, b.platformCount, b.angleMax));
        Assert.Equal(("0 5", "p_reg p_move"), (string.Join(" ", b.sectionStarts), string.Join(" ", b.prefabsForSection)));
        LevelWithColor w = new LevelWithColor(a);
        // "#FF0000" parses to red; the unparsable "nonsense" leaves the colour at default(Color).
        Assert.Equal((Red, default(Color)), (w.uiColor, w.matColor));
        LevelWithColor v = new LevelWithColor(new Level { uiColor = "#00FF00", matColor = "#0000FF", sectionStarts = new int[0], prefabsForSection = new string[0] });
        Assert.Equal((Green, Blue), (v.uiColor, v.matColor));
        // CopyFrom takes w's plain fields and its parsed colours, including the default matColor.
        v.CopyFrom(w);
        Assert.Equal((3, 20, 45f, Red, default(Color)), (v.index, v.platformCount, v.angleMax, v.uiColor, v.matColor));
        Assert.NotSame(a.sectionStarts, v.level.sectionStarts);
        Assert.Equal(new[] { "p_reg" }, v.PrefabsForPlatformIndex(7));
    }

    [Fact]
    public void JuiceCurvesAtZeroHalfAndOne()
    {
        // LINEAR .. CUBE_DOWN in enum order: the value at 0.5 (all give 0 at 0, and 1 at 1 but DAMP).
        float[] half = { 0.5f, 0.70711f, 0.29289f, 0.25f, 0.125f, 0.5f, 0.5f, 0.6f / -3.7f, 0.875f, 0.125f };
        // The cast relies on the enum values running from 0 with no gaps in the order of half;
        // f.ToString() names the failing flavour in the message.
        for (int i = 0; i < half.Length; i++)
        {
            Tools.Flavor f = (Tools.Flavor)i;
            Assert.True(Math.Abs(Tools.Juice(0f, f)) < 1e-4f && Math.Abs(Tools.Juice(0.5f, f) - half[i]) < 1e-4f
                && Math.Abs(Tools.Juice(1f, f) - (f == Tools.Flavor.DAMP ? 0f : 1f)) < 1e-4f, f.ToString());
        }
    }
}
