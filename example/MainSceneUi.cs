// MainScene's UI, as Unity's scene file would hold it: the canvas with the home screen, the after-round
// screen, settings, info, shop, sign-in, prize wheel, unlock view and marketing tools, plus the GDPR
// consent windows. Every serialized field of the UI controllers is set here before Awake, and every
// button's onClick is wired to its handler as the scene's persistent listeners would be (buttons whose
// script adds its own listener - URLButton, ToggleButton, RescueButton, the sign and wheel panels'
// own buttons - are left to it). Art and sound are blank placeholders named after what they stand for.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class MainSceneUi
{
    public const int BallCount = 17;

    public static void Build()
    {
        AppController app = Object.FindObjectOfType<AppController>();
        GameController game = Object.FindObjectOfType<GameController>();
        ChallengesController challenges = Object.FindObjectOfType<ChallengesController>();
        PlayerController player = Object.FindObjectOfType<PlayerController>();

        Transform canvas = Ui.Rect("Canvas", null).transform;
        Kit.Add<EventSystem>("EventSystem");
        MenuController menu = Ui.Rect("MenuController", canvas).gameObject.AddComponent<MenuController>();
        Transform home = Ui.Rect("Home", canvas).transform;
        ShopController shop = Ui.Rect("Shop", home).gameObject.AddComponent<ShopController>();
        UISignSkin sign = null;
        UITurntablesSkin wheel = null;
        GDPRConsentManager gdpr = null;
        Color[] zoneColors =
        {
            new Color(0.93f, 0.26f, 0.26f), new Color(0.25f, 0.55f, 0.95f), new Color(0.98f, 0.85f, 0.2f),
            new Color(0.98f, 0.5f, 0.75f), new Color(0.98f, 0.6f, 0.2f), new Color(0.2f, 0.8f, 0.75f),
            new Color(0.35f, 0.85f, 0.35f)
        };

        // ---- Home screen: texts, level bar, coins, start button, finger hint
        Text title = Ui.Txt("TitleText", home, "", 0, 600);
        Ui.Anim(title.gameObject, "text-grow", "text-shrink");
        Text score = Ui.Txt("ScoreText", home, "0", 0, 760, false);
        Ui.Anim(score.gameObject, "text-grow", "text-shrink");
        Text best = Ui.Txt("BestText", home, "最高分: 0", 0, 480);
        Ui.Anim(best.gameObject, "text-grow", "text-shrink");
        Text tutorialTitle = Ui.Txt("TutorialTitleText", canvas, "新手教程", 0, 700, false);
        Ui.Btn("TutorialOkButton", tutorialTitle.transform, "好的", menu.OnTutorialOkay, 0, -120);
        Text levelFail = Ui.Txt("LevelFailText", canvas, "", 0, 400, false);
        Text levelCoins = Ui.Txt("LevelCoinText", levelFail.transform, "", 0, -120);
        Text pointsScored = Ui.Txt("PointsScoredText", canvas, "0", 0, 800, false);
        Ui.Anim(pointsScored.gameObject, "text-grow");
        Text pointsGoal = Ui.Txt("PointsGoalText", pointsScored.transform, "", 0, -80);
        Text colorZone = Ui.Txt("ColorZoneText", canvas, "", 0, 760, false);
        Ui.Anim(colorZone.gameObject, "text-grow");

        Image coinIcon = Ui.Img("CoinIcon", home, 360, 880);
        Text coins = Ui.Txt("CoinText", coinIcon.transform, "0", 90, 0);

        // Distance slider (challenge levels) with its handle and mask
        Slider progress = Ui.Rect("ProgressSlider", canvas, false, 0, 700).gameObject.AddComponent<Slider>();
        Ui.Anim(progress.gameObject, "text-grow");
        RectTransform sliderStart = Ui.Rect("ProgressSliderStart", progress.transform, true, -400, 0);
        RectTransform sliderEnd = Ui.Rect("ProgressSliderEnd", progress.transform, true, 400, 0);
        Image progressMask = Ui.Img("ProgressMask", progress.transform);
        Image handle = Ui.Img("ProgressHandle", progress.transform, -400, 0);

        // Level bar: current and next level squares
        Slider levelBar = Ui.Rect("LevelProgressSlider", home, true, 0, 820).gameObject.AddComponent<Slider>();
        Image levelSquare0 = Ui.Img("LevelCurrentSquare", levelBar.transform, -420, 0);
        Ui.Anim(levelSquare0.gameObject, "level-square-pop");
        Image levelSquare1 = Ui.Img("LevelNextSquare", levelBar.transform, 420, 0);
        Ui.Anim(levelSquare1.gameObject, "level-square-pop");
        Text level0 = Ui.Txt("LevelCurrentText", levelSquare0.transform, "0");
        Text level1 = Ui.Txt("LevelNextText", levelSquare1.transform, "1");

        // Radial level circle (only with the CH flag)
        Image radial = Ui.Img("RadialCircle", home, 0, 820, false);
        Animation radialAnim = Ui.Anim(radial.gameObject, "level-square-pop-delayed");
        Image radialGreen = Ui.Img("RadialCircleFill", radial.transform);
        Text radialText = Ui.Txt("RadialCircleText", radial.transform, "");

        GameObject startButton = Ui.Btn("StartButton", home, "点击开始", menu.OnStartButton, 0, -300).gameObject;
        Image finger = Ui.Img("FingerInstruction", home, 0, -520);
        RectTransform fingerHand = Ui.Img("Finger", finger.transform).rectTransform;
        Text controlsText = Ui.Txt("ControlsText", canvas, "", 0, -620);
        Ui.Anim(controlsText.gameObject, "notify-text-out");
        GameObject tapToRestart = Ui.Txt("TapToRestartText", canvas, "点击重新开始", 0, -200, false).gameObject;
        RectTransform challengeBanner = Ui.Rect("ChallengeBanner", canvas, false, 0, 900);

        // ---- Home buttons: shop, remove ads, leaderboard, controls (each with its pop animation)
        Button shopButton = Ui.Btn("ShopButton", shop.transform, "", null, -330, -720);
        Animation shopButtonAnim = Ui.Anim(shopButton.gameObject, "shop-button-pop-out", "shop-button-pop-back",
            "shop-button-pop-away", "shop-button-pop-appear", "shop-button-pop-back-disappear");
        Text shopCompletion = Ui.Txt("ShopCompletionText", shopButton.transform, "1/17", 0, -70);
        Image shopFill = Ui.Img("ShopFill", shopButton.transform);
        GameObject removeAds = Ui.Btn("RemoveAdsButton", home, "去广告", menu.OnRemoveAdsButton, -110, -720).gameObject;
        Animation noAdsAnim = Ui.Anim(removeAds, "noads-button-pop-away", "noads-button-pop-appear", "noads-button-pop-back-disappear");
        RectTransform leaderHolder = Ui.Rect("LeaderButtonHolder", home, true, 110, -720);
        GameObject leaderboard = Ui.Btn("LeaderboardButton", leaderHolder, "排行榜", menu.OnLeaderboardButton).gameObject;
        Animation leaderAnim = Ui.Anim(leaderboard, "gc-button-pop-away", "gc-button-pop-appear", "gc-button-pop-back-disappear");
        Button controls = Ui.Btn("ControlsButton", home, "操作", menu.OnInvertControlsButton, 330, -720);
        Animation controlsAnim = Ui.Anim(controls.gameObject, "controls-button-pop-away", "controls-button-pop-appear", "controls-button-pop-back-disappear");
        GameObject signButton = Ui.Btn("SignButton", home, "签到", () => sign.OnClickShowUI(), 440, 620).gameObject;
        GameObject wheelButton = Ui.Btn("TurntableButton", home, "转盘", () => wheel.OnClickShowUI(), 440, 460).gameObject;

        // ---- Settings: the settings button's open/close animation reveals the settings panel
        RectTransform settingsHolder = Ui.Rect("SettingsHolder", home, true, -440, 880);
        Animation settingsAnim = Ui.Anim(settingsHolder.gameObject, "settings-open", "settings-close",
            "settings-shrink-close", "text-shrink", "text-appear", "text-grow");
        Image settingsPanel = Ui.Img("SettingsPanel", settingsHolder, 0, -400, false);
        Animation settingsPanelAnim = Ui.Anim(settingsPanel.gameObject, "settings-out");
        Ui.Btn("SettingsButton", settingsHolder, "设置", () =>
        {
            menu.OnSettingsButton();
            bool open = (bool)Kit.Get(menu, "settingsOpen");
            settingsPanel.gameObject.SetActive(open);
            settingsPanel.raycastTarget = open;
            if (open)
            {
                // Opening brings the panel back from the out pose its close button left.
                settingsPanelAnim.Stop();
            }
        });
        Image sound = Ui.Btn("SoundButton", settingsPanel.transform, "", menu.OnSoundButton, 0, 150).GetComponent<Image>();
        Image vibrate = Ui.Btn("VibrateButton", settingsPanel.transform, "", menu.OnVibrateButton, 0, 0).GetComponent<Image>();
        Ui.Btn("GameCenterButton", settingsPanel.transform, "排行榜", menu.OnGamecenterButton, 0, -150);
        Ui.Btn("RestoreButton", settingsPanel.transform, "恢复购买", menu.OnRestoreButton, 0, -300);
        Image infoFrost = Ui.Img("InfoFrost", canvas);
        infoFrost.color = Color.clear;
        infoFrost.raycastTarget = false;
        GameObject infoWindow = Ui.Img("InfoWindow", infoFrost.transform, 0, 0, false).gameObject;
        Ui.Btn("InfoButton", settingsPanel.transform, "信息", () => { menu.OnInfoButton(); infoWindow.SetActive(true); }, 0, -450);
        Ui.Btn("CloseSettingsButton", settingsPanel.transform, "关闭", menu.OnHideSettings, 0, -600);

        // ---- Info: scroll with the company and link buttons; manage data shows where consent applies
        Animation infoFrostAnim = Ui.Anim(infoFrost.gameObject, "black-frost-in", "black-frost-out");
        Animation infoAnim = Ui.Anim(infoWindow, "text-grow", "text-shrink");
        ScrollRect infoScroll = Ui.Rect("InfoScroll", infoWindow.transform).gameObject.AddComponent<ScrollRect>();
        Ui.Txt("InfoText", infoScroll.transform, "Made by Syraro", 0, 300);
        Ui.Btn("SyraroButton", infoScroll.transform, "Syraro", menu.OnSyraroButton, 0, 150);
        Ui.Btn("PrivacyPolicyButton", infoScroll.transform, "隐私政策", menu.OnPrivacyPolicyButton, 0, 0);
        Ui.Link("TermsLinkButton", infoScroll.transform, "http://gamestudio.example/terms/termsofuse.html", 0, -150);
        Ui.Link("SupportLinkButton", infoScroll.transform, "mailto:support@gamestudio.example", 0, -300);
        GameObject manageData = Ui.Btn("ManageDataInfoButton", infoScroll.transform, "管理数据",
            () => gdpr.OpenConsentSettingsButtonPressed(true), 0, -450).gameObject;
        Ui.Btn("InfoCloseButton", infoWindow.transform, "关闭", () => { menu.OnHideInfo(); infoWindow.SetActive(false); }, 0, -800);
        InfoPanel info = infoFrost.gameObject.AddComponent<InfoPanel>();
        info.btnManageData = manageData;

        // ---- After a round: the revive offer and the continue / double screen
        Image reviveFade = Ui.Img("ReviveFade", canvas, 0, 0, false);
        reviveFade.color = new Color(0f, 0f, 0f, 0.4f);
        Animation reviveFadeAnim = Ui.Anim(reviveFade.gameObject, "revive-fade");
        Image reviveCircle = Ui.Img("ReviveCircle", canvas, 0, 200, false);
        Image reviveFill = Ui.Img("ReviveFill", reviveCircle.transform);
        Text reviveText = Ui.Txt("ReviveCountText", reviveCircle.transform, "4");
        Animation reviveAnim = Ui.Anim(reviveText.gameObject, "revive-anim");
        Button continueButton = Ui.Btn("ContinueButton", canvas, "", menu.OnContinueTapped, 0, 0, false);
        GameObject restartText = Ui.Txt("RestartText", continueButton.transform, "继续游戏?", 0, 500).gameObject;
        GameObject reviveGroup = Ui.Rect("ReviveGroup", continueButton.transform, true, 0, -150).gameObject;
        GameObject reviveButton = Ui.Btn("ReviveButton", reviveGroup.transform, "看视频复活", null).gameObject;
        reviveButton.AddComponent<RescueButton>();
        GameObject doubleButton = Ui.Btn("DoubleButton", continueButton.transform, "双倍领取", menu.OnDoubleContinueTapped, 0, -350).gameObject;
        Text continueText = Ui.Txt("ContinueText", continueButton.transform, "", 0, -600);
        Animation continueAnim = Ui.Anim(continueText.gameObject, "continue-text-in");

        // ---- Unlock view: the "use" button under its panel
        GameObject unlockPanel = Ui.Rect("UnlockPanel", canvas, false, 0, -500).gameObject;
        Ui.Anim(unlockPanel, "text-grow");
        Button useButton = Ui.Btn("UseButton", unlockPanel.transform, "使用", menu.OnUnlockUseButton);

        // ---- Frosts, loading icon, fruit juice containers, skill particle
        Image frost = Ui.Img("Frost", canvas, 0, 0, false);
        Animation frostAnim = Ui.Anim(frost.gameObject, "frost-in", "frost-out");
        Image blackFrost = Ui.Img("BlackFrost", canvas, 0, 0, false);
        blackFrost.color = new Color(0f, 0f, 0f, 0.6f);
        Ui.Anim(blackFrost.gameObject, "black-frost-in", "black-frost-out");
        Image loadingImage = Ui.Img("LoadingIcon", canvas);
        loadingImage.enabled = false;
        LoadingIcon loadingIcon = loadingImage.gameObject.AddComponent<LoadingIcon>();
        Kit.Set(loadingIcon, "icon", loadingImage);
        RectTransform fruitContainer = Ui.Rect("FruitContainer", canvas);
        RectTransform left1 = Ui.Rect("JuiceLeft1", fruitContainer, true, -380, -200);
        RectTransform left2 = Ui.Rect("JuiceLeft2", fruitContainer, true, -380, 250);
        RectTransform right1 = Ui.Rect("JuiceRight1", fruitContainer, true, 380, -200);
        RectTransform right2 = Ui.Rect("JuiceRight2", fruitContainer, true, 380, 250);
        GameObject skillParticle = Ui.Rect("SkillParticle", canvas, false).gameObject;
        skillParticle.AddComponent<ParticleSystem>();

        // ---- Marketing tools (GameController's background, finger and level selector)
        Transform marketing = Ui.Rect("MarketingTools", canvas, true, 0, -860).transform;
        InputField colorOrder = Ui.Input("ColorOrderInput", marketing, "0123456", -400, 0);
        InputField tubeColor = Ui.Input("TubeColorInput", marketing, "", -200, 0);
        Ui.Input("BackgroundInput", marketing, "", 0, 0);
        Ui.Btn("LoadBackgroundButton", marketing, "", () => game.LoadBackground(), 200, 0);
        Ui.Toggle("BackgroundToggle", marketing, false, v => game.OnBackgroundEnabled(v), 300, 0);
        Ui.Toggle("FingerToggle", marketing, false, v => game.OnFingerEnabled(v), 400, 0);
        Transform levelSelector = Ui.Rect("Level-Selector", marketing, true, 480, 0).transform;
        Ui.Toggle("LevelSelectorToggle", levelSelector, false, v => game.OnLevelSelectorStatusChanged(v), 0, 0);
        Transform levelScroll = Ui.Rect("Scroll", levelSelector, false, 0, 400).transform;
        for (int i = 0; i <= 50; i++)
        {
            GameObject levelButton = Ui.Rect("Level-" + i, levelScroll, true, 0, -60 * i).gameObject;
            levelButton.AddComponent<Image>();
            levelButton.AddComponent<Button>().onClick.AddListener(() => game.OnLevelSelected(levelButton));
        }

        // ---- Tutorial hints (GameController.tutorialAnim: next platform left, right)
        Ui.Anim(Ui.Img("TutorialHintLeft", canvas, -250, -300, false).gameObject, "tutorial-swipe-left");
        Ui.Anim(Ui.Img("TutorialHintRight", canvas, 250, -300, false).gameObject, "tutorial-swipe-right");

        // ---- Shop: frost, circles, the locked ball's panels
        Image behindFrost = Ui.Img("ShopFrost", shop.transform, 0, 0, false);
        behindFrost.color = new Color(0f, 0f, 0f, 0.6f);
        behindFrost.raycastTarget = false;
        Ui.Anim(behindFrost.gameObject, "black-frost-in", "black-frost-out");
        // The circles and the locked ball's panels lie on the frost: they go when it fades out.
        Text shopTitle = Ui.Txt("ShopTitleText", behindFrost.transform, "皮肤", 0, 700, false);
        GridLayoutGroup grid = Ui.Rect("ShopPanel", behindFrost.transform, false, 0, 100).gameObject.AddComponent<GridLayoutGroup>();
        Image[] circles = new Image[BallCount], covers = new Image[BallCount], ballImages = new Image[BallCount], selects = new Image[BallCount];
        Sprite[] ballSprites = new Sprite[BallCount];
        Texture2D[] ballTextures = new Texture2D[BallCount];
        for (int i = 0; i < BallCount; i++)
        {
            int index = i;
            ballSprites[i] = Ui.Spr("ball" + i);
            ballTextures[i] = ballSprites[i].texture;
            Button circle = Ui.Btn("ShopBall" + i, grid.transform, "", () => shop.OnBallButton(index), -300 + 200 * (i % 4), 400 - 200 * (i / 4));
            circles[i] = circle.GetComponent<Image>();
            ballImages[i] = Ui.Img("ShopBall" + i + "Image", circle.transform);
            ballImages[i].sprite = ballSprites[i];
            covers[i] = Ui.Img("ShopBall" + i + "Cover", circle.transform);
            selects[i] = Ui.Img("ShopBall" + i + "Selected", circle.transform, 0, 0, false);
            Ui.Txt("ShopBall" + i + "InUse", selects[i].transform, "使用中", 0, -80);
        }
        GameObject levelPanel = Ui.Img("BallLevelPanel", behindFrost.transform, 0, 0, false).gameObject;
        Ui.Anim(levelPanel, "level-panel-pop-in");
        Image ballViewer = Ui.Img("BallViewer", levelPanel.transform, 0, 300);
        Text ballDescription = Ui.Txt("BallDescriptionText", levelPanel.transform, "", 0, 50);
        Slider ballSlider = Ui.Rect("BallSlider", levelPanel.transform, true, 0, -100).gameObject.AddComponent<Slider>();
        Text ballSliderText = Ui.Txt("BallSliderText", ballSlider.transform, "");
        GameObject buyButton = Ui.Btn("BuyButton", levelPanel.transform, "购买", shop.OnBuyButton, 0, -250, false).gameObject;
        Ui.Btn("OkButton", levelPanel.transform, "确定", shop.OnOkButton, 0, -400);
        GameObject actionPanel = Ui.Img("BallActionPanel", behindFrost.transform, 0, 0, false).gameObject;
        Ui.Anim(actionPanel, "level-panel-pop-in");
        Image actionViewer = Ui.Img("ActionBallViewer", actionPanel.transform, 0, 300);
        Text actionDescription = Ui.Txt("ActionDescriptionText", actionPanel.transform, "", 0, 50);
        Button actionButton = Ui.Btn("ActionButton", actionPanel.transform, "", shop.OnActionButton, 0, -250);
        Text actionButtonText = Ui.Txt("ActionButtonText", actionButton.transform, "关注 Instagram");
        Ui.Btn("ActionOkButton", actionPanel.transform, "确定", shop.OnOkButton, 0, -400);

        // The shop button's two handlers, in this order: the menu hides the tube and ball (it ignores
        // taps while the shop is out or during play), the shop opens or closes its circles. (During
        // play the button has popped away off screen.)
        shopButton.onClick.AddListener(menu.OnShopButton);
        shopButton.onClick.AddListener(shop.OnShopButton);

        // ---- Sign-in panel (UISignSkin wires its own sign, close and toggle)
        sign = Ui.Img("SignPanel", canvas).gameObject.AddComponent<UISignSkin>();
        Sprite signBall1 = Ui.Spr("sign-ball-1"), signBall2 = Ui.Spr("sign-ball-2");
        SignConfigItem[] signDays =
        {
            Gold(20), Ball(13), Gold(40), Gold(60), Gold(80), Gold(100), Ball(14)
        };
        List<SignItem> signItems = new List<SignItem>();
        List<string> signTitles = new List<string>();
        for (int i = 0; i < 7; i++)
        {
            string n = "SignDay" + (i + 1);
            SignItem item = Ui.Img(n, sign.transform, -390 + 130 * i, 300).gameObject.AddComponent<SignItem>();
            GameObject diamond = Ui.Img(n + "Diamond", item.transform).gameObject;
            Image weapon = Ui.Img(n + "Ball", item.transform, 0, 0, false);
            Kit.Set(item, "m_DayTxt", Ui.Txt(n + "Title", item.transform, "", 0, 60));
            Kit.Set(item, "m_DiamondTxt", Ui.Txt(n + "Count", diamond.transform, "", 0, -60));
            Kit.Set(item, "m_SelectGo", Ui.Txt(n + "Signed", item.transform, "已领取", 0, -120, false).gameObject);
            Kit.Set(item, "m_Diamond", diamond);
            Kit.Set(item, "m_WeaponIcon", weapon);
            Kit.Set(item, "m_WeaponIconSprite1", signBall1);
            Kit.Set(item, "m_WeaponIconSprite2", signBall2);
            signItems.Add(item);
            signTitles.Add("第" + (i + 1) + "天");
        }
        Toggle signToggle = Ui.Toggle("SignDoubleToggle", sign.transform, true, null, -150, -200);
        Text signToggleText = Ui.Txt("SignDoubleText", sign.transform, "看视频双倍领取", 50, -200);
        Set(sign, "appController", app, "gameController", game, "shopController", shop, "m_ShopController", shop,
            "m_SignItemList", signItems, "m_SignItemTitleList", signTitles, "m_SignItemCountList", new List<SignConfigItem>(signDays),
            "m_SignBtn", Ui.Btn("SignClaimButton", sign.transform, "领取", null, 0, -350),
            "m_CloseBtn", Ui.Btn("SignCloseButton", sign.transform, "关闭", null, 420, 520),
            "m_SignToggle", signToggle, "m_SignTxt", signToggleText.transform,
            "m_Endpos", Ui.Rect("SignEndPos", sign.transform, true, 360, 880).transform);

        // ---- Prize wheel (UITurntablesSkin wires its own spin and close)
        wheel = Ui.Img("TurntablePanel", canvas).gameObject.AddComponent<UITurntablesSkin>();
        Transform wheelContainer = Ui.Img("Wheel", wheel.transform, 0, 100).transform;
        Transform pointer = Ui.Img("Pointer", wheel.transform, 0, 100).transform;
        Set(wheel, "appController", app, "gameController", game, "shopController", shop,
            "m_Container", wheelContainer,
            "m_StartBtn", Ui.Btn("SpinButton", pointer, "", null),
            "m_CloseBtn", Ui.Btn("TurntableCloseButton", wheel.transform, "关闭", null, 420, 620),
            "m_PointTo", pointer,
            "m_PointToTxt", Ui.Txt("SpinFreeText", pointer, "免费抽奖", 0, -60).transform,
            "m_PointToVideo", Ui.Txt("SpinVideoText", pointer, "看视频抽奖", 0, -60).transform,
            "m_ItemPrefab", WheelItemPrefab(),
            "m_Config", WheelConfig(),
            "m_Endpos", Ui.Rect("WheelEndPos", wheel.transform, true, 360, 880).transform,
            "m_WeaponIcon1", Ui.Spr("wheel-ball-1"), "m_WeaponIcon2", Ui.Spr("wheel-ball-2"));

        // ---- GDPR consent windows (a root object: the manager is kept across scenes)
        gdpr = BuildConsent();

        // ---- Frame-rate display
        TestFPX fps = Kit.Add<TestFPX>("FPSCounter", canvas);

        // ---- Radial level display (ProgressController), hidden until something starts it
        Image radialProgress = Ui.Img("LevelProgressRadial", canvas, 0, 820, false);
        radialProgress.gameObject.AddComponent<Button>();
        ProgressController progressController = radialProgress.gameObject.AddComponent<ProgressController>();
        Set(progressController, "progSectorImage", Ui.Img("LevelProgressSector", radialProgress.transform),
            "backgroundImage", radialProgress, "levelText", Ui.Txt("LevelProgressLevelText", radialProgress.transform, "1"),
            "newBestText", Ui.Txt("LevelProgressNewBestText", radialProgress.transform, "新纪录!", 0, -120, false),
            "levelPopAnim", Ui.Anim(radialProgress.gameObject, "level-reset", "level-pop-radial", "new-best-anim"),
            "grayCircleGameColor", new Color(0.3f, 0.3f, 0.3f), "grayCircleAfterMenuColor", new Color(0.6f, 0.6f, 0.6f));

        // ---- MenuController's fields
        AudioSource clipPlayer = menu.gameObject.AddComponent<AudioSource>();
        Set(menu, "settingsAnimation", settingsAnim, "loadingIcon", loadingIcon, "blackFrost", blackFrost.gameObject,
            "colorOrderInputField", colorOrder, "tubeColorField", tubeColor,
            "appController", app, "gameController", game, "challengesController", challenges, "shopController", shop,
            "infoFrostAnim", infoFrostAnim, "infoAnim", infoAnim, "infoScroll", infoScroll,
            "clipPlayer", clipPlayer, "buttonSound", Ui.Clip("button"), "unlockSound", Ui.Clip("unlock"),
            "tapToRestartTextObject", tapToRestart,
            "removeAdsButtonObject", removeAds, "leaderboardButtonObject", leaderboard, "controlsButtonObject", controls.gameObject,
            "leaderButtonHolder", leaderHolder, "settingsHolder", settingsHolder,
            "settingsPanel", settingsPanel, "settingsPanelAnim", settingsPanelAnim,
            "soundButtonImage", sound, "soundButtonSprites", new[] { Ui.Spr("sound-off"), Ui.Spr("sound-on") },
            "vibrateButtonImage", vibrate, "vibrateButtonSprites", new[] { Ui.Spr("vibrate-off"), Ui.Spr("vibrate-on") },
            "controlsInvertedText", controlsText, "controlsInvertedImage", controls.GetComponent<Image>(), "starText", coins,
            "titleText", title, "scoreText", score, "bestText", best, "tutorialTitleText", tutorialTitle,
            "levelFailText", levelFail, "coinText", levelCoins, "pointsScoredText", pointsScored, "pointsGoalText", pointsGoal,
            "colorZoneText", colorZone, "colorZoneColors", zoneColors,
            "progressSlider", progress, "sliderEndpoints", new[] { sliderStart, sliderEnd }, "handleImage", handle,
            "progressMask", progressMask, "levelProgressSlider", levelBar, "levelProgressEndpoints", new[] { level0, level1 },
            "radialCircleAnim", radialAnim, "radialCircleGreenImage", radialGreen, "radialCircleText", radialText,
            "unlockUseButton", useButton,
            "reviveImage", reviveCircle, "reviveFill", reviveFill, "reviveAnim", reviveAnim, "reviveText", reviveText,
            "reviveFadeAnim", reviveFadeAnim, "continueTextAnim", continueAnim, "reviveDuration", 4.3f,
            "startButtonObject", startButton, "restartButtonObject", continueButton.gameObject,
            "restartText", restartText, "restartButton", reviveGroup,
            "fingerInstruction", finger.gameObject, "fingerTransform", fingerHand,
            "frostAnim", frostAnim,
            "FruitContainer", fruitContainer.transform, "LeftContainer1", left1, "LeftContainer2", left2,
            "RightContainer1", right1, "RightContainer2", right2, "JuiceGo", JuicePrefab(),
            "SkillParticle", skillParticle, "TurntableBtn", wheelButton, "TurntableSKin", wheel.gameObject,
            "SignBtn", signButton, "ReviveBtn", reviveButton, "DoubleEndBtn", doubleButton);
        menu.challengeBannerTransform = challengeBanner;

        // ---- ShopController's fields; its balls are the player's ball models (the shop shows the
        // chosen one on the player while the tube is hidden)
        Set(shop, "appController", app, "gameController", game, "menuController", menu, "challengesController", challenges,
            "shopButton", shopButton, "shopButtonCompletionText", shopCompletion, "shopButtonFillImage", shopFill,
            "shopButtonFillColors", new[] { Color.white, zoneColors[6] },
            "panelTitleText", shopTitle, "challengePanelImage", behindFrost,
            "levelPanel", levelPanel, "ballViewerImage", ballViewer, "levelPanelDescriptionText", ballDescription,
            "levelSlider", ballSlider, "sliderText", ballSliderText, "buyBtn", buyButton,
            "levelPanelDescriptions", BallDescriptions,
            "levelActionPanel", actionPanel, "actionBallViewerImage", actionViewer,
            "actionLevelPanelDescriptionText", actionDescription, "actionButtonText", actionButtonText,
            "shopPanelGridLayoutGroup", grid, "shopPanelCircleImages", circles, "shopPanelCoverImages", covers,
            "shopPanelBallImages", ballImages, "shopPanelBallSelectImages", selects,
            "shopPanelCircleCompleteColor", Color.white, "shopPanelCircleDefaultColor", new Color(0.8f, 0.8f, 0.8f),
            "shopPanelBackgroundCircleColors", new[] { Color.white, new Color(0.45f, 0.45f, 0.45f) },
            "balls", player != null ? (GameObject[])Kit.Get(player, "balls") : new GameObject[BallCount],
            "ballTextures", ballTextures, "ballSprites", ballSprites,
            "shopButtonAnimation", shopButtonAnim, "noAdsAnimation", noAdsAnim, "leaderAnimation", leaderAnim,
            "controlsAnimation", controlsAnim, "behindFrost", behindFrost);
    }

    // What each ball asks for, in the shop's level panel (index = ball).
    static readonly string[] BallDescriptions =
    {
        "初始的球", "玩 10 局解锁", "玩 40 局解锁", "玩 99 局解锁",
        "单局得分 199 解锁", "单局得分 499 解锁", "单局得分 999 解锁", "单局得分 3999 解锁",
        "490 钻石购买", "590 钻石购买", "690 钻石购买", "790 钻石购买", "890 钻石购买",
        "签到或转盘获得", "签到或转盘获得", "签到或转盘获得", "签到或转盘获得"
    };

    static SignConfigItem Gold(int value) => new SignConfigItem { type = SignType.Gold, value = value };

    static SignConfigItem Ball(int value) => new SignConfigItem { type = SignType.Weapon, value = value };

    // The wheel's eight slots 45 degrees apart: coins, with balls 15 and 16 on slots 7 and 8, and
    // five draw tables (weights out of 100, tried in turn, one per spin).
    static TurntableConfig WheelConfig()
    {
        TurntableConfig config = ScriptableObject.CreateInstance<TurntableConfig>();
        int[] coins = { 10, 20, 30, 50, 80, 100 };
        for (int id = 1; id <= 8; id++)
        {
            TurntableConfig.ConfigTypeItem prize = id <= 6
                ? new TurntableConfig.ConfigTypeItem { type = TurntableConfig.TurntableType.Gold, value = coins[id - 1] }
                : new TurntableConfig.ConfigTypeItem { type = TurntableConfig.TurntableType.Weapon, value = id + 8 };
            config.m_DiamondList.Add(new TurntableConfig.ConfigItem { Id = id, configType = prize, Order = id });
        }
        int[][] tables =
        {
            new[] { 30, 25, 20, 10, 8, 5, 1, 1 },
            new[] { 25, 25, 20, 12, 8, 6, 2, 2 },
            new[] { 20, 20, 20, 15, 10, 8, 4, 3 },
            new[] { 20, 20, 15, 15, 10, 10, 5, 5 },
            new[] { 10, 15, 15, 15, 15, 10, 10, 10 }
        };
        foreach (int[] weights in tables)
        {
            List<TurntableConfig.ProbabilityItem> items = new List<TurntableConfig.ProbabilityItem>();
            for (int i = 0; i < weights.Length; i++)
            {
                items.Add(new TurntableConfig.ProbabilityItem { Id = i + 1, Probability = weights[i] });
            }
            config.m_ProbabilityList.Add(new TurntableConfig.Probability { ProbabilityList = items });
        }
        return config;
    }

    // One wheel slot, a prefab asset: a coin count or a ball icon.
    static Transform WheelItemPrefab()
    {
        Image slot = Ui.Img("TurntableItem", null, 0, 0, false);
        TurntableItem item = slot.gameObject.AddComponent<TurntableItem>();
        GameObject diamond = Ui.Img("ItemDiamond", slot.transform, 0, 250).gameObject;
        Kit.Set(item, "m_Diamond", diamond);
        Kit.Set(item, "m_DiamondTxt", Ui.Txt("ItemCount", diamond.transform, "", 0, -60));
        Kit.Set(item, "m_WeaponIcon", Ui.Img("ItemBall", slot.transform, 0, 250, false));
        Host.MarkPrefab(slot.gameObject);
        return slot.transform;
    }

    // The fruit juice splash (Juice): the world's prefab if it made one, else a UI prefab here with
    // a left and right sprite set per fruit colour.
    static GameObject JuicePrefab()
    {
        Image splash = Ui.Img("JuiceSplash", null, 0, 0, true);
        Juice juice = splash.gameObject.AddComponent<Juice>();
        Kit.Set(juice, "fruitImg", splash);
        Type structType = typeof(Juice).GetNestedType("SpriteStruct", System.Reflection.BindingFlags.NonPublic);
        Array list = Array.CreateInstance(structType, 7);
        for (int i = 0; i < 7; i++)
        {
            object entry = Activator.CreateInstance(structType);
            structType.GetField("spriteLeftArr").SetValue(entry, new[] { Ui.Spr("juice" + i + "-left-a"), Ui.Spr("juice" + i + "-left-b") });
            structType.GetField("spriteRightArr").SetValue(entry, new[] { Ui.Spr("juice" + i + "-right-a"), Ui.Spr("juice" + i + "-right-b") });
            list.SetValue(entry, i);
        }
        Kit.Set(juice, "spriteList", list);
        Host.MarkPrefab(splash.gameObject);
        return splash.gameObject;
    }

    static GDPRConsentManager BuildConsent()
    {
        GDPRConsentManager gdpr = Ui.Rect("GDPRConsentManager", null).gameObject.AddComponent<GDPRConsentManager>();
        Transform root = gdpr.transform;
        GameObject consent = Ui.Img("ConsentWindow", root, 0, 0, false).gameObject;
        Ui.Txt("ConsentText", consent.transform, "We use data for analytics and personalised ads.", 0, 300);
        Ui.Btn("GiveConsentButton", consent.transform, "Give consent", gdpr.OnGiveConsentButtonPressed, 0, -100);
        Ui.Btn("ManageDataButton", consent.transform, "Manage data", gdpr.OnManageDataSettingsButtonPressed, 0, -250);

        GameObject manage = Ui.Img("ConsentManageDataWindow", root, 0, 0, false).gameObject;
        Ui.Txt("ManageDataText", manage.transform, "Choose what data we may use.", 0, 300);
        Ui.Btn("OpenConsentSettingsButton", manage.transform, "Settings", () => gdpr.OpenConsentSettingsButtonPressed(false), 0, -100);
        Ui.Btn("ManageDataBackButton", manage.transform, "Back", gdpr.OpenConsentWindow, 0, -250);

        GameObject settings = Ui.Img("ConsentSettingWindow", root, 0, 0, false).gameObject;
        Ui.Txt("ConsentSettingText", settings.transform, "Analytics and ads", 0, 400);
        Sprite on = Ui.Spr("toggle-on"), off = Ui.Spr("toggle-off");
        foreach (string key in new[] { "toggleanalytics", "toggleads" })
        {
            Button button = Ui.Btn(key == "toggleads" ? "ToggleAds" : "ToggleAnalytics", settings.transform, "", null, 0, key == "toggleads" ? 100 : 250);
            ToggleButton toggle = button.gameObject.AddComponent<ToggleButton>();
            toggle.imgToggleOn = on;
            toggle.imgToggleOff = off;
            toggle.btnToggle = button;
            toggle.prefName = key;
        }
        Ui.Btn("ConsentAcceptButton", settings.transform, "Accept", gdpr.OnConsentSettingAcceptButtonPressed, 0, -100);
        Ui.Btn("ConsentDeclineButton", settings.transform, "Not now", gdpr.OnConsentFixSettingsDeclined, 0, -250);
        gdpr.consentSettingBackButton = Ui.Btn("ConsentSettingBackButton", settings.transform, "Back", gdpr.OnConsentSettingsBackButtonPressed, -400, 800);
        gdpr.consentSettingCloseButton = Ui.Btn("ConsentSettingCloseButton", settings.transform, "Close", gdpr.OnConsentSettingCloseButtonPressed, 400, 800, false);

        GameObject alert = Ui.Img("ConsentAlertWindow", root, 0, 0, false).gameObject;
        Ui.Txt("ConsentAlertText", alert.transform, "Without consent some features are limited.", 0, 200);
        Ui.Btn("AlertFixButton", alert.transform, "Change settings", () => gdpr.FixConsentStatusButtonPressed(), 0, -100);
        Ui.Btn("AlertOkButton", alert.transform, "OK", () => alert.SetActive(false), 0, -250);

        GameObject fix = Ui.Img("FixConsentAlertWindow", root, 0, 0, false).gameObject;
        Ui.Txt("FixConsentText", fix.transform, "Your data settings are off.", 0, 200);
        Ui.Btn("FixConsentButton", fix.transform, "Fix", () => gdpr.FixConsentStatusButtonPressed(), 0, -100);
        Ui.Btn("FixConsentCloseButton", fix.transform, "Close", () => fix.SetActive(false), 0, -250);

        gdpr.consentWindow = consent;
        gdpr.consentManageDataWindow = manage;
        gdpr.consentSettingWindow = settings;
        gdpr.consentAlertWindow = alert;
        gdpr.fixConsentAlertWindow = fix;
        return gdpr;
    }

    // Sets several serialized fields: name, value, name, value...
    static void Set(object target, params object[] pairs)
    {
        for (int i = 0; i < pairs.Length; i += 2)
        {
            Kit.Set(target, (string)pairs[i], pairs[i + 1]);
        }
    }
}

/// <summary>
/// UI building blocks: a RectTransform object, an image, a text, a button with a label, a toggle, an
/// input field, blank art and sound, an animation with named clips.
/// </summary>
public static class Ui
{
    public static RectTransform Rect(string name, Transform parent, bool active = true, float x = 0, float y = 0)
    {
        GameObject go = Kit.Go(name, parent, active);
        RectTransform rt = go.AddComponent<RectTransform>();
        rt.anchoredPosition = new Vector2(x, y);
        return rt;
    }

    public static Image Img(string name, Transform parent, float x = 0, float y = 0, bool active = true)
    {
        Image image = Rect(name, parent, active, x, y).gameObject.AddComponent<Image>();
        image.sprite = Spr(name);
        return image;
    }

    public static Text Txt(string name, Transform parent, string text, float x = 0, float y = 0, bool active = true)
    {
        Text t = Rect(name, parent, active, x, y).gameObject.AddComponent<Text>();
        t.text = text;
        return t;
    }

    // A button with an Image; an empty label gives no label text. A null handler leaves onClick to
    // the button's own script.
    public static Button Btn(string name, Transform parent, string label, UnityAction onClick, float x = 0, float y = 0, bool active = true)
    {
        Image image = Img(name, parent, x, y, active);
        Button button = image.gameObject.AddComponent<Button>();
        if (!string.IsNullOrEmpty(label))
        {
            Txt(name + "Label", image.transform, label);
        }
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    // A URLButton: its first child's text is the link it opens.
    public static Button Link(string name, Transform parent, string url, float x, float y)
    {
        Button button = Btn(name, parent, url, null, x, y);
        button.gameObject.AddComponent<URLButton>();
        return button;
    }

    public static Toggle Toggle(string name, Transform parent, bool isOn, UnityAction<bool> onChange, float x = 0, float y = 0)
    {
        Image image = Img(name, parent, x, y);
        Toggle toggle = image.gameObject.AddComponent<Toggle>();
        toggle.isOn = isOn;
        if (onChange != null)
        {
            toggle.onValueChanged.AddListener(onChange);
        }
        return toggle;
    }

    public static InputField Input(string name, Transform parent, string text, float x = 0, float y = 0)
    {
        InputField field = Img(name, parent, x, y).gameObject.AddComponent<InputField>();
        field.text = text;
        return field;
    }

    public static Sprite Spr(string name)
    {
        Texture2D texture = new Texture2D(64, 64, TextureFormat.RGBA32, false);
        texture.name = name;
        Sprite sprite = Sprite.Create(texture, new UnityEngine.Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    public static AudioClip Clip(string name)
    {
        return AudioClip.Create(name, 4410, 1, 44100, false);
    }

    public static Animation Anim(GameObject go, params string[] clips)
    {
        Animation animation = go.AddComponent<Animation>();
        foreach (string clip in clips)
        {
            AnimationClip c = new AnimationClip();
            c.name = clip;
            animation.AddClip(c, clip);
        }
        return animation;
    }
}
