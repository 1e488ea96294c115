/*
 * Opens the ball shop from a returning player's home screen and checks its panels, the ball
 * objects, each locked ball's progress text, coin purchases and the saved prefs. Home splices
 * extra prefs into a fixed JSON base, and the helpers read private ShopController and
 * GameController fields by name with Kit.Get. Ball state shows up as ballcN prefs for unlocked
 * balls and cubai for the ball in use, and some tests restart from Prefs() to show that they
 * persist.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The ball shop (ShopController with AppController's ball state and GameController's unlock),
// driven through the shop button, the ball circles and the panels' buttons.
public class ShopTests
{
    // A returning player (no tutorial, signed in today) with 5 games played and a best of 150.
    static Play Home(string prefs = "")
    {
        // Extra prefs are spliced after the best score and must start with a comma, e.g. ",
        // \"ballc3\": 1".
        Play play = new Play("{\"first\": 0, \"signTime\": \"9999999999\", \"gampL\": 5, \"bests\": 150" + prefs + "}");
        play.Home();
        return play;
    }

    /// <summary>
    /// True when the tube's pole is visible in the scene.
    /// </summary>
    static bool PoleShown(Play play) => ((Transform)Kit.Get(play.Find<GameController>(), "poleRotator")).gameObject.activeInHierarchy;

    /// <summary>
    /// The shop's ball objects, indexed by ball number.
    /// </summary>
    static GameObject[] Balls(Play play) => (GameObject[])Kit.Get(play.Find<ShopController>(), "balls");

    static string Description(Play play) => ((Text)Kit.Get(play.Find<ShopController>(), "levelPanelDescriptionText")).text;

    [Fact]
    public void ShopButtonShowsAndFillsByTheUnlockedShare()
    {
        using Play play = Home(", \"ballc3\": 1, \"ballc8\": 1");
        // Ball 0 counts as unlocked, so two ballc entries give 3 of 17.
        Assert.Contains("ShopCompletionText: 3/17", play.Do("show"));
        // The fill is 3/17, about 0.1765, compared to 4 decimals.
        Assert.Equal(3f / 17f, GameObject.Find("ShopFill").GetComponent<Image>().fillAmount, 4);
    }

    [Fact]
    public void OpeningHidesTubeAndBallDimsAndShowsTheCircles()
    {
        using Play play = Home(", \"ballc3\": 1, \"cubai\": 3");
        // Half a second lets the shop's opening animation run.
        string o = play.Do("click ShopButton", "wait 0.5", "show");
        Assert.False(PoleShown(play));
        // The ball in use, 3, is hidden while the shop is out.
        Assert.False(Balls(play)[3].activeInHierarchy);
        Assert.True(GameObject.Find("ShopFrost").GetComponent<Animation>().IsPlaying("black-frost-in"));
        Assert.Contains("panels: ShopPanel", o);
        Assert.Contains("ShopBall3InUse: 使用中", o);
        Assert.Contains("ShopBall0, ShopBall1 (locked), ShopBall2 (locked), ShopBall3, ShopBall4 (locked)", o);
        Assert.DoesNotContain("StartButton", o);
    }

    [Fact]
    public void TheShopButtonIsIgnoredDuringPlay()
    {
        using Play play = Home();
        // During a round the shop button is off screen, so the click does nothing.
        string o = play.Do("click StartButton", "wait 1", "click ShopButton", "wait 0.5");
        Assert.Contains("ShopButton is off screen", o);
        Assert.False(play.Find<ShopController>().GetShopPanelOut());
        Assert.True(PoleShown(play));
    }

    [Fact]
    public void ClosingBringsTheTubeAndChosenBallBackAndInputAfterAMoment()
    {
        using Play play = Home(", \"ballc3\": 1");
        // Selects ball 3, closes its panel, then the shop button closes the shop.
        play.Do("click ShopButton", "click ShopBall3", "click OkButton", "click ShopButton", "frames 2");
        GameController game = play.Find<GameController>();
        Assert.True(PoleShown(play));
        Assert.True(Balls(play)[3].activeInHierarchy);
        Assert.False(Balls(play)[0].activeInHierarchy);
        Assert.Contains("\"cubai\": 3", play.Prefs());
        string o = play.Do("show");
        Assert.DoesNotContain("ShopPanel", o);
        Assert.DoesNotContain("StartButton", o);
        // Right after closing, input is still off and the start button not yet back.
        Assert.False((bool)Kit.Get(game, "inputEnabled"));
        // About 0.4 s later the start button and input return.
        Assert.Contains("StartButton", play.Do("wait 0.4", "show"));
        Assert.True((bool)Kit.Get(game, "inputEnabled"));
    }

    [Fact]
    public void AStartTapWhileTheShopIsOutClosesItAndTheNextTapStarts()
    {
        using Play play = Home();
        play.Do("click ShopButton");
        // The start handler is called directly while the shop is out, and closes the shop instead
        // of starting.
        play.Find<MenuController>().OnStartButton();
        Assert.False(play.Find<ShopController>().GetShopPanelOut());
        play.Do("wait 0.5", "click StartButton", "wait 1");
        Assert.True((bool)Kit.Get(play.Find<GameController>(), "roundActive"));
    }

    [Fact]
    public void AnUnlockedBallIsSelectedPlayedAndKeptAfterARestart()
    {
        string saved;
        using (Play play = Home(", \"ballc3\": 1"))
        {
            string o = play.Do("click ShopButton", "click ShopBall3", "show");
            Assert.Contains("ShopBall3InUse", o);
            Assert.DoesNotContain("ShopBall0InUse", o);
            Assert.Equal(3, play.Find<AppController>().currentBallIndex);
            // Closes the shop and starts a round, which uses ball 3.
            play.Do("click ShopButton", "wait 0.5", "click StartButton", "wait 1");
            Assert.True((bool)Kit.Get(play.Find<GameController>(), "roundActive"));
            Assert.True(Balls(play)[3].activeInHierarchy);
            saved = play.Prefs();
        }
        using Play again = new Play(saved);
        again.Home();
        Assert.Equal(3, again.Find<AppController>().currentBallIndex);
        Assert.True(Balls(again)[3].activeInHierarchy);
        Assert.Contains("ShopBall3InUse", again.Do("click ShopButton", "show"));
    }

    [Fact]
    public void ALockedBallShowsItsPanelAndOkGoesBackToTheCircles()
    {
        using Play play = Home();
        string o = play.Do("click ShopButton", "click ShopBall2", "show");
        // Ball 2 needs 40 games; 5 come from the prefs.
        Assert.Contains("BallDescriptionText: 玩 40 局解锁\\n(5/40)", o);
        Assert.Contains("panels: BallLevelPanel", o);
        Assert.DoesNotContain("ShopPanel", o);
        o = play.Do("click OkButton", "show");
        Assert.Contains("panels: ShopPanel", o);
        Assert.DoesNotContain("BallLevelPanel", o);
    }

    [Fact]
    public void EachLockedBallCountsTowardsItsOwnGoal()
    {
        using Play play = Home(", \"coinc\": 600");
        // Goals for balls 1 to 16: games played (5) for 1 to 3, best score (150) for 4 to 7, coins
        // (600) for 8 to 12, and 0 of 1 for 13 to 16.
        string[] progress =
        {
            "(5/10)", "(5/40)", "(5/99)", "(150/199)", "(150/499)", "(150/999)", "(150/3999)",
            "(600/490)", "(600/590)", "(600/690)", "(600/790)", "(600/890)", "(0/1)", "(0/1)", "(0/1)", "(0/1)"
        };
        play.Do("click ShopButton");
        for (int i = 1; i <= 16; i++)
        {
            string o = play.Do("click ShopBall" + i, "show");
            Assert.EndsWith("\n" + progress[i - 1], Description(play));
            // Only the coin balls, 8 to 12, offer a buy button.
            Assert.Equal(i >= 8 && i <= 12, o.Contains("BuyButton"));
            // Ball 1 opens the action panel, which closes with its own OK button.
            play.Do(i == 1 ? "click ActionOkButton" : "click OkButton");
        }
    }

    [Fact]
    public void BuyingSpendsAndSavesTheCoinsAndUnlocksTheBall()
    {
        using Play play = Home(", \"coinc\": 600");
        // Ball 10's goal is 690, more than the 600 held, so buying spends nothing and shows no
        // unlock view.
        string o = play.Do("click ShopButton", "click ShopBall10", "click BuyButton", "wait 1", "show");
        Assert.Contains("CoinText: 600", o);
        Assert.DoesNotContain("UnlockView", o);
        // Ball 8 costs 490: 600 - 490 = 110 left.
        o = play.Do("click OkButton", "click ShopBall8", "click BuyButton", "wait 1", "show");
        Assert.Contains("CoinText: 110", o);
        Assert.Contains("panels: UnlockView", o);
        Assert.Contains("\"coinc\": 110", play.Prefs());
        Assert.Contains("\"ballc8\": 1", play.Prefs());
        o = play.Do("click UseButton", "wait 1", "show");
        // Ball 0 and ball 8 make 2 of 17.
        Assert.Contains("ShopCompletionText: 2/17", o);
        Assert.Equal(8, play.Find<AppController>().currentBallIndex);
    }

    [Fact]
    public void APurchaseAtExactlyThePriceSpendsEveryCoin()
    {
        using Play play = Home(", \"coinc\": 490");
        // A second tap before the unlock view comes buys nothing more.
        play.Do("click ShopButton", "click ShopBall8", "click BuyButton", "click BuyButton", "wait 1");
        // 490 - 490 leaves 0, spent once.
        Assert.Equal(0, play.Find<AppController>().coinCount);
        Assert.True(play.Find<AppController>().ballCompletions[8]);
    }

    [Fact]
    public void BallOnesActionOpensTheInstagramLinkAndUnlocksIt()
    {
        using Play play = Home();
        string o = play.Do("click ShopButton", "click ShopBall1", "show");
        Assert.Contains("panels: BallActionPanel", o);
        // The action logs its link, unlocks ball 1 and shows the unlock view.
        o = play.Do("click ActionButton", "wait 1", "show");
        Assert.Contains("[url] https://www.instagram.com/belvotec/", o);
        Assert.Contains("panels: UnlockView", o);
        Assert.Contains("\"ballc1\": 1", play.Prefs());
    }
}
