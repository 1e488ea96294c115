/*
 * Drives the game through Play, a runner given a saved-prefs JSON and command-line flags, whose Do
 * runs text commands (show, click, toggle, ad watch or skip, wait, frames) and returns the printed
 * output. Tests either start empty or seed a save with Saved, act through Do, then check output
 * strings and read stored values back with Pref. Buttons narrows a check to the latest show. Wheel
 * tests fix a spin's outcome by calling DrawNext just before clicking SpinButton, and read where
 * the wheel stopped with WheelTurn.
 */
using System;
using System.Text.Json;
using UnityEngine;
using Xunit;

// Daily sign-in (UISignSkin, SignItem) and prize wheel (UITurntablesSkin, TurntableItem), through the
// runner's taps. Sign days: 20, ball 13, 40, 60, 80, 100, ball 14. Wheel ids 1-8 sit on orders 1-8:
// coins 10, 20, 30, 50, 80, 100, balls 15 and 16.
public class SignWheelTests
{
    static string Saved(double hoursAgo, int count, string extra = "")
    {
        // hoursAgo becomes seconds before now, so Saved(9, 3) stores a time 32400 seconds back,
        // past the 8-hour reopen window.
        long t = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - (long)(hoursAgo * 3600);
        // signTime is written as a quoted string while coinc and signCount are numbers; extra goes
        // before the closing brace, so it must start with a comma.
        return "{\"first\": 0, \"coinc\": 5, \"signTime\": \"" + t + "\", \"signCount\": " + count + extra + "}";
    }

    static long Pref(Play play, string key)
    {
        using JsonDocument doc = JsonDocument.Parse(play.Prefs());
        // A key the game has not stored yet reads as 0, so ball counts can be asserted before any
        // unlock.
        if (!doc.RootElement.TryGetProperty(key, out JsonElement e)) return 0;
        // signTime can come back as a string, as Saved writes it, so string values are parsed; any
        // other value must be an integral number for GetInt64.
        return e.ValueKind == JsonValueKind.String ? long.Parse(e.GetString()) : e.GetInt64();
    }

    // The last show's buttons line.
    static string Buttons(string o)
    {
        // Cutting from the last marker stops earlier shows in the same output from matching; if no
        // show ran, LastIndexOf gives -1 and Substring throws.
        return o.Substring(o.LastIndexOf("  buttons:", StringComparison.Ordinal)).Split('\n')[0];
    }

    [Fact]
    public void FirstLaunchListsSevenDaysAndAClaimMarksSavesAndPays()
    {
        using Play play = new Play();
        play.Home();
        string panel = play.Do("show");
        Assert.Contains("panels: SignPanel", panel);
        foreach (string day in new[] { "SignDay1Count: x20", "SignDay2Ball: icon sign-ball-1", "SignDay3Count: x40",
            "SignDay6Count: x100", "SignDay7Ball: icon sign-ball-2", "SignDay7Title: 第7天", "SignClaimButton" })
        {
            Assert.Contains(day, panel);
        }
        Assert.DoesNotContain("Signed", panel);
        Assert.DoesNotContain("SignDoubleToggle", panel);
        string claimed = play.Do("click SignClaimButton", "show");
        Assert.DoesNotContain("PlayVideoAd", claimed);
        Assert.Contains("SignDay1Signed", claimed);
        Assert.DoesNotContain("SignDay2Signed", claimed);
        Assert.DoesNotContain("SignClaimButton", Buttons(claimed));
        // With no save, coins start at 0, so day 1 pays exactly 20.
        Assert.Equal(20, Pref(play, "coinc"));
        Assert.Equal(1, Pref(play, "signCount"));
        // signTime is the claim time in Unix seconds; the range allows some clock slack.
        Assert.InRange(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - Pref(play, "signTime"), -5, 60);
        // Close hides the panel; the home sign button opens it again, the day still marked.
        Assert.Contains("panels: -", play.Do("click SignCloseButton", "show"));
        string again = play.Do("click SignButton", "show");
        Assert.Contains("panels: SignPanel", again);
        Assert.Contains("SignDay1Signed", again);
    }

    [Fact]
    public void ThePanelOpensByItselfOnlyEightHoursAfterTheStoredTime()
    {
        using (Play play = new Play(Saved(9, 3)))
        {
            play.Home();
            string o = play.Do("show");
            Assert.Contains("panels: SignPanel", o);
            Assert.Contains("SignDay3Signed", o);
            Assert.DoesNotContain("SignDay4Signed", o);
            play.Do("click SignClaimButton");
            Assert.Equal(4, Pref(play, "signCount"));
            // Day 4 pays 60 on top of the saved 5.
            Assert.Equal(65, Pref(play, "coinc"));
        }
        using (Play play = new Play(Saved(1, 3)))
        {
            play.Home();
            // Only 1 hour has passed, so the panel stays closed at launch.
            Assert.Contains("panels: -", play.Do("show"));
            // Reopened within 8 hours: the claim stays shut.
            string o = play.Do("click SignButton", "show");
            Assert.Contains("panels: SignPanel", o);
            Assert.DoesNotContain("SignClaimButton", Buttons(o));
        }
        using (Play play = new Play(Saved(1, 0)))
        {
            play.Home();
            // Day 0 can always claim.
            Assert.Contains("SignClaimButton", Buttons(play.Do("click SignButton", "show")));
        }
    }

    [Fact]
    public void ABallDayUnlocksTheBallThroughTheUnlockView()
    {
        using Play play = new Play(Saved(9, 1));
        play.Home();
        // The wait lets the unlock view replace the panel; a ball day pays no coins, so coinc
        // stays at the saved 5.
        string o = play.Do("click SignClaimButton", "wait 1", "show");
        Assert.Contains("UnlockView", o);
        Assert.DoesNotContain("SignPanel", o);
        Assert.Equal(1, Pref(play, "ballc13"));
        Assert.Equal(2, Pref(play, "signCount"));
        Assert.Equal(5, Pref(play, "coinc"));
    }

    [Fact]
    public void SignTypeOneDoublesOnAWatchedVideoAndPaysPlainOnASkippedOne()
    {
        // Ball 14 is owned, so day 7 pays 90 coins, doubled to 180.
        using (Play play = new Play(Saved(9, 6, ", \"ballc14\": 1"), "--sign-type", "1"))
        {
            play.Home();
            string o = play.Do("show", "ad watch", "click SignClaimButton", "wait 1");
            Assert.Contains("SignDoubleToggle on", o);
            Assert.Contains("SignDoubleText", o);
            Assert.Contains("PlayVideoAd", o);
            // 5 saved + 90 × 2 = 185.
            Assert.Equal(185, Pref(play, "coinc"));
            Assert.Equal(7, Pref(play, "signCount"));
        }
        using (Play play = new Play(Saved(9, 6, ", \"ballc14\": 1"), "--sign-type", "1"))
        {
            play.Home();
            Assert.Contains("OnRewardADFailed", play.Do("ad skip", "click SignClaimButton", "wait 1"));
            // A skipped video still pays the plain 90: 5 + 90.
            Assert.Equal(95, Pref(play, "coinc"));
        }
        // The toggle turned off: no video, plain reward.
        using (Play play = new Play(Saved(9, 0), "--sign-type", "1"))
        {
            play.Home();
            Assert.DoesNotContain("PlayVideoAd", play.Do("toggle SignDoubleToggle off", "click SignClaimButton", "wait 1"));
            // Day 1 paid plain: 5 + 20.
            Assert.Equal(25, Pref(play, "coinc"));
        }
    }

    [Fact]
    public void AfterDaySevenTheCountStartsAgain()
    {
        using Play play = new Play(Saved(9, 7));
        play.Home();
        string o = play.Do("show");
        // A stored count of 7 is already reset to 0 after loading, before any claim, so no day
        // shows as signed.
        Assert.DoesNotContain("Signed", o);
        Assert.Equal(0, Pref(play, "signCount"));
        play.Do("click SignClaimButton");
        Assert.Equal(1, Pref(play, "signCount"));
        Assert.Equal(25, Pref(play, "coinc"));
    }

    static float WheelTurn()
    {
        return GameObject.Find("Wheel").transform.localEulerAngles.z;
    }

    // Seeds the draw so the next spin's 1..99 value is r.
    static void DrawNext(int r)
    {
        // Tries seeds 1, 2, 3 and so on until the first Range(1, 100) draw equals r; the int upper
        // bound is exclusive, so draws are 1..99, and an r outside that never matches and the loop
        // never ends.
        for (int s = 1; ; s++)
        {
            UnityEngine.Random.InitState(s);
            if (UnityEngine.Random.Range(1, 100) == r)
            {
                // Re-seeding rewinds the state so the game's next draw repeats r; this holds only
                // if nothing else draws from UnityEngine.Random before the spin.
                UnityEngine.Random.InitState(s);
                return;
            }
        }
    }

    [Fact]
    public void TheWheelShowsWithItsButtonAndSpinsFreeThenForAVideo()
    {
        // Without the --turntable flag, neither the wheel panel nor its home button appears.
        using (Play off = new Play())
        {
            off.Home();
            string o = off.Do("show");
            Assert.DoesNotContain("TurntablePanel", o);
            Assert.DoesNotContain("TurntableButton", o);
        }
        using Play play = new Play(Saved(1, 1), "--turntable", "1");
        play.Home();
        string shown = play.Do("show");
        Assert.Contains("panels: TurntablePanel", shown);
        Assert.Contains("TurntableButton", shown);
        Assert.Contains("SpinFreeText", shown);
        Assert.Contains("ItemCount #6: X100", shown);
        Assert.Contains("ItemBall #1: icon wheel-ball-1", shown);
        Assert.Contains("ItemBall #2: icon wheel-ball-2", shown);
        Transform wheel = GameObject.Find("Wheel").transform;
        Assert.Equal(8, wheel.childCount);
        for (int i = 0; i < 8; i++)
        {
            // Slot i sits at -45·i degrees; DeltaAngle treats 315 and -45 as the same angle, and
            // precision 1 compares to one decimal place.
            Assert.Equal(0f, Mathf.DeltaAngle(wheel.GetChild(i).localEulerAngles.z, -45f * i), 1);
        }
        DrawNext(40); // table 1: id 2, 20 coins
        // At 60 frames the spin is still running: the spin button is gone, closing is blocked and
        // the prize is not yet paid.
        string spinning = play.Do("click SpinButton", "frames 60", "show", "click TurntableCloseButton");
        Assert.DoesNotContain("PlayVideoAd", spinning);
        Assert.DoesNotContain("SpinButton", Buttons(spinning));
        Assert.Contains("TurntableCloseButton is not interactable", spinning);
        Assert.Equal(5, Pref(play, "coinc"));
        string done = play.Do("wait 1.1", "show");
        Assert.Contains("SpinButton", Buttons(done));
        Assert.Contains("SpinVideoText", done);
        // Coins land only when the spin ends: 5 + 20.
        Assert.Equal(25, Pref(play, "coinc"));
        // Id n rests at 45·(n-1) degrees, so id 2 stops near 45, within 10 degrees.
        Assert.InRange(Math.Abs(Mathf.DeltaAngle(WheelTurn(), 45f)), 0f, 10f);
        // Later spins: a skipped video spins nothing; a watched one spins.
        Assert.Contains("OnRewardADFailed", play.Do("ad skip", "click SpinButton", "wait 2.2"));
        Assert.Equal(25, Pref(play, "coinc"));
        Assert.Contains("OnRewardADSuccess", play.Do("ad watch", "click SpinButton", "wait 2.2"));
        // A watched video makes the spin pay a prize, whatever it is.
        Assert.True(Pref(play, "coinc") > 25);
        Assert.Contains("panels: -", play.Do("click TurntableCloseButton", "show"));
        Assert.Contains("TurntablePanel", play.Do("click TurntableButton", "show"));
    }

    [Fact]
    public void ASpinDrawsByTheCurrentTablesBandsAndTheTablesCycle()
    {
        using Play play = new Play(Saved(1, 1), "--turntable", "1");
        play.Home();
        // (draw, coins): table 1 30 -> id 1; table 2 (25, 25) 30 -> id 2; table 3 (20, 20) 21 -> id 2;
        // table 4 (20, 20, 15, 15, 10) 80 -> id 5; table 5 (10, 15, 15) 26 -> id 3; table 1 again 31 -> id 2.
        int[][] spins = { new[] { 30, 10, 1 }, new[] { 30, 20, 2 }, new[] { 21, 20, 2 }, new[] { 80, 80, 5 },
            new[] { 26, 30, 3 }, new[] { 31, 20, 2 } };
        // Coins are tracked from the saved value, each spin adding its prize.
        long coins = Pref(play, "coinc");
        foreach (int[] spin in spins)
        {
            DrawNext(spin[0]);
            // Each spin moves on to the next table, so the sixth spin is back on table 1.
            play.Do("click SpinButton", "wait 2.2");
            Assert.Equal(coins + spin[1], Pref(play, "coinc"));
            // Bands add up: table 4's 20, 20, 15, 15, 10 end at 20, 40, 55, 70, 80, so a draw of
            // 80 falls in the fifth, id 5, and the wheel rests near 180 degrees.
            Assert.InRange(Math.Abs(Mathf.DeltaAngle(WheelTurn(), 45f * (spin[2] - 1))), 0f, 10f);
            coins += spin[1];
        }
    }

    [Fact]
    public void ABallPrizeUnlocksTheBallAndAnOwnedOnePaysCoins()
    {
        using (Play play = new Play(Saved(1, 1), "--turntable", "1"))
        {
            play.Home();
            DrawNext(99); // table 1: id 7, ball 15
            // The longer wait covers the spin and the switch to the unlock view.
            string o = play.Do("click SpinButton", "wait 2.5", "show");
            Assert.Contains("UnlockView", o);
            Assert.DoesNotContain("TurntablePanel", o);
            Assert.Equal(1, Pref(play, "ballc15"));
            // A newly unlocked ball pays no coins.
            Assert.Equal(5, Pref(play, "coinc"));
        }
        using (Play play = new Play(Saved(1, 1, ", \"ballc15\": 1"), "--turntable", "1"))
        {
            play.Home();
            DrawNext(99);
            Assert.DoesNotContain("UnlockView", play.Do("click SpinButton", "wait 2.5", "show"));
            // An owned ball 15 pays coins instead: 5 + 14 = 19.
            Assert.Equal(19, Pref(play, "coinc"));
        }
    }
}
