using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>End of a round: death and the revive offer, revive, finished level and coins, ads, unlock view.</summary>
public class RoundEndTests
{
    // Home screen, round started, finger held.
    static Play Round(string prefs, params string[] options)
    {
        Play play = new Play(prefs, options);
        play.Home();
        play.Do("click SignCloseButton", "click StartButton", "press");
        return play;
    }

    static int Score(string show) => int.Parse(Regex.Match(show, @"ScoreText: (\d+)").Groups[1].Value);

    // More than revivePlatfromThreshHold (5) platforms landed, then the ball is steered off: the offer.
    static Play ReviveOffer()
    {
        Play play = Round("{\"lvlcn\": 3}");
        play.Steer(() => play.Landed() >= 8);
        string o = play.Do("move 300", "wait 0.6", "show");
        Assert.Contains("panels: ReviveCircle", o);
        Assert.Contains("ReviveCountText: 4", o);
        Assert.Contains("ReviveButton [看视频复活]", o);
        return play;
    }

    [Theory]
    [InlineData(2, false)]
    [InlineData(3, true)]
    public void DeathWithFewPlatformsEndsRoundAtHome_SdkInterstitialFromLevel3(int level, bool ad)
    {
        using Play play = Round("{\"lvlcn\": " + level + "}");
        string o = play.Do("move 300", "wait 0.5", "show");
        Assert.Contains("progression Fail game " + level, o);
        Assert.DoesNotContain("ReviveCircle", o);
        o += play.Do("wait 1.5", "show");
        Assert.Equal(ad, o.Contains("[android-ad] PlayInteractionAd"));
        Assert.Contains("StartButton [点击开始]", o.Substring(o.LastIndexOf("show at")));
    }

    [Fact]
    public void ReviveOfferCountsDownThenEndsRoundWithoutCoins()
    {
        using Play play = ReviveOffer();
        string o = play.Do("wait 2", "show");
        Assert.Contains("ReviveCountText: 2", o);
        Assert.Contains("ContinueText: 不了，谢谢！", o);
        o = play.Do("wait 3.5", "show");
        Assert.Contains("StartButton [点击开始]", o);
        Assert.DoesNotContain("ReviveCircle", o);
        Assert.Contains("CoinText: 0", o);
    }

    [Fact]
    public void ReviveWatchedGivesOneSecondChanceARound()
    {
        using Play play = ReviveOffer();
        // Tapped on the last second: the countdown must not run out before the revive.
        int score = Score(play.Do("wait 3.6", "show"));
        play.Do("click ReviveButton");
        Assert.Equal(0f, Time.timeScale);   // the game waits while the video plays
        // Each platform turns from where it stands to its new angle: none swings over the top.
        GameController game = play.Find<GameController>();
        string Frames(int n)
        {
            string printed = "";
            for (int i = 0; i < n; i++)
            {
                printed += play.Do("frames 1");
                Assert.All(game.GetSpawnedPlatforms(), p => Assert.True(p.GetLocalPos().y < 0f));
            }
            return printed;
        }
        string o = Frames(42) + play.Do("show");
        Assert.Contains("rewarded watched", o);
        Assert.Equal(1f, Time.timeScale);
        Assert.DoesNotContain("ReviveCircle", o);
        Assert.DoesNotContain("ContinueButton", o);
        Assert.DoesNotContain("StartButton", o);   // the round goes on, not a new one
        Assert.Equal(score, Score(o));
        Assert.False(GameController.isRescue);
        o = Frames(48) + play.Do("look");
        Assert.Contains("pole turn 0.0 deg", o);
        // Re-angled from the last platform: the next ones are near straight ahead.
        Assert.Matches(@"next 1: z -?[\d.]+, [+-]?\d\.\d deg", o);
        long landed = play.Landed();
        play.Steer(() => play.Landed() >= landed + 2);
        Assert.True(Score(play.Do("show")) > score);
        // A second death in the same round: no offer, the round ends.
        o = play.Do("move 300", "wait 1", "show");
        Assert.DoesNotContain("ReviveCircle", o);
        Assert.Contains("StartButton", play.Do("wait 2", "show"));
        // The next round may revive again.
        play.Do("click StartButton", "press");
        play.Steer(() => play.Landed() >= 8);
        Assert.Contains("panels: ReviveCircle", play.Do("move 300", "wait 0.6", "show"));
    }

    [Fact]
    public void ReviveSkippedRevivesNothing_CountdownRunsOnAndNoThanksEndsRound()
    {
        using Play play = ReviveOffer();
        string o = play.Do("ad skip", "click ReviveButton", "wait 0.7", "show");
        Assert.Contains("rewarded skipped", o);
        Assert.Contains("panels: ReviveCircle", o);
        Assert.False(GameController.isRescue);
        Assert.False(play.Find<GameController>().GetInputEnabled());
        o = play.Do("wait 2", "show");
        Assert.Contains("ReviveCountText: 2", o);
        o = play.Do("click ContinueButton", "wait 1.5", "show");
        Assert.Contains("StartButton [点击开始]", o);
        Assert.Contains("CoinText: 0", o);
    }

    // A level of 35 platforms from level 3: score / 100 coins, times the multiplier.
    [Theory]
    [InlineData("ContinueButton", "watch", 1)]
    [InlineData("DoubleButton", "watch", 2)]
    [InlineData("DoubleButton", "skip", 1)]
    public void FinishedLevelGrantsScoreOver100CoinsTimesMultiplier(string button, string ad, int multiplier)
    {
        using Play play = new Play("{\"lvlcn\": 3}");
        play.Home();
        play.Find<AppController>().DefaultLCount = 35;
        play.Do("click SignCloseButton", "click StartButton", "press");
        string o = play.Steer() + play.Do("release", "wait 3.5", "show");
        Assert.Contains("progression Complete game 3", o);
        Assert.Contains("[ad] interstitial shown", o);   // over 15 s of play: the MAX interstitial is due
        Assert.Contains("通关了!", o);
        int coins = Score(o) / 100 * multiplier;
        Assert.True(coins >= multiplier);
        Assert.Contains("ContinueText: 点击继续", o);
        Assert.Contains("DoubleButton [双倍领取]", o);
        o = play.Do("ad " + ad, "click " + button, "wait 0.1", "show");
        Assert.Equal(button == "DoubleButton", o.Contains("PlayVideoAd"));
        Assert.Contains("[android-ad] PlayInteractionAd", o);   // level 3 and up
        Assert.Contains("CoinText: " + coins, o);
        Assert.Contains("\"coinc\": " + coins, play.Prefs());
        // The unlock view (a best past 199), then a next round's death pays nothing more.
        o = play.Do("wait 2", "click UseButton", "wait 1", "click StartButton", "press", "move 300", "wait 3", "show");
        Assert.Contains("progression Fail game 4", o);
        Assert.Contains("\"coinc\": " + coins, play.Prefs());
    }

    [Fact]
    public void FinishedShortLevelWithNoInterstitialDueRequestsReview()
    {
        using Play play = new Play("{\"lvlcn\": 3}");
        play.Home();
        play.Find<AppController>().DefaultLCount = 8;
        play.Do("click SignCloseButton", "click StartButton", "press");
        string o = play.Steer() + play.Do("wait 2", "show");
        Assert.Contains("通关了!", o);
        Assert.Contains("[store] review requested", o);
        Assert.DoesNotContain("[ad] interstitial shown", o);
    }

    [Fact]
    public void UnlockViewAfterTheTenthGameAndUseEquipsTheBallOnce()
    {
        using Play play = Round("{\"lvlcn\": 3, \"gampL\": 9}");
        string o = play.Do("move 300", "wait 3", "show");
        Assert.Contains("panels: UnlockView, UnlockPanel", o);
        Assert.Contains("UnlockText (3D): 新球解锁!", o);
        Assert.Contains("UseButton [使用]", o);
        Assert.DoesNotContain("StartButton", o);
        o = play.Do("click UseButton", "wait 1", "show");
        Assert.Contains("StartButton [点击开始]", o);
        Assert.Contains("ShopCompletionText: 2/17", o);
        Assert.Equal(1, play.Find<AppController>().currentBallIndex);
        Assert.Contains("\"cubai\": 1", play.Prefs());
        Assert.Contains("\"ballc1\": 1", play.Prefs());
        // The 11th game: already unlocked, no view.
        o = play.Do("click StartButton", "press", "move 300", "wait 3", "show");
        Assert.DoesNotContain("UnlockView", o);
        Assert.Contains("StartButton [点击开始]", o);
    }

    [Fact]
    public void BestScoreMilestoneIsCrossedOnce()
    {
        // Best 250 saved at launch: 199 was crossed before, no view.
        using (Play before = Round("{\"lvlcn\": 3, \"bests\": 250}"))
        {
            Assert.DoesNotContain("UnlockView", before.Do("move 300", "wait 3", "show"));
        }
        using Play play = Round("{\"lvlcn\": 3, \"bests\": 190}");
        play.Find<AppController>().revivePlatfromThreshHold = 1000;   // no revive offer to wait out
        play.Steer(() => (int)Kit.Get(play.Find<GameController>(), "score") > 199);
        string o = play.Do("move 300", "wait 3", "show");
        Assert.Contains("panels: UnlockView, UnlockPanel", o);
        Assert.Equal(4, play.Find<GameController>().currentUnlockingIndex);
        play.Do("click UseButton", "wait 1");
        Assert.Contains("\"cubai\": 4", play.Prefs());
        o = play.Do("click StartButton", "press", "move 300", "wait 3", "show");
        Assert.DoesNotContain("UnlockView", o);
        Assert.Contains("StartButton [点击开始]", o);
    }
}
