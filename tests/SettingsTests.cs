/*
 * Drives the menu's settings, info, leaderboard and store buttons through the Play runner and
 * checks button sprites read with Kit.Get, the AppController and AdController flags, the runner's
 * log lines and the saved prefs JSON. Some tests start a second Play from the first one's Prefs()
 * to show that a value survives a restart. The store tests depend on Store.TestAnswersPaid, a
 * static switch that is set after Play is built and cleared in a finally block. Scripts such as
 * Round are single pipe-separated strings that the Do helper splits into commands.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>Settings, sound, vibration, controls, info and links, leaderboard, remove ads.</summary>
public class SettingsTests
{
    // The home screen with the first launch's sign-in panel closed.
    static Play Home(string prefs)
    {
        // prefs may be null, as in several tests, and goes to Play unchanged.
        Play play = new Play(prefs);
        play.Home();
        play.Do("click SignCloseButton");
        return play;
    }

    /// <summary>
    /// Reads an Image field of MenuController by name and returns its sprite's name.
    /// </summary>
    static string Sprite(Play play, string image) => ((Image)Kit.Get(play.Find<MenuController>(), image)).sprite.name;

    // A round: landings (a fruit among them with this seed), then the ball steered off: death.
    const string Round = "click StartButton|press|wait 5|move 300|wait 1";

    /// <summary>
    /// Show lines are indented by two spaces; this returns the first "  key: ..." line up to its
    /// end, or an empty string when the key is absent.
    /// </summary>
    static string Line(string show, string key) => Regex.Match(show, "  " + key + ": .*").Value;

    /// <summary>
    /// Splits on '|', so Round becomes five commands.
    /// </summary>
    static string Do(Play play, string commands) => play.Do(commands.Split('|'));

    [Fact]
    public void SettingsButtonOpensAndClosesAndClosingThePanelSavesAndGivesInputBack()
    {
        using Play play = Home(null);
        GameController game = play.Find<GameController>();
        Assert.Contains("SettingsPanel", play.Do("click SettingsButton", "show"));
        // Sound is not saved while the panel is only open.
        Assert.DoesNotContain("\"sound\"", play.Prefs());
        // Input is turned off by hand, so the close must be what turns it back on.
        game.SetInputEnabled(false);
        string o = play.Do("click CloseSettingsButton", "show");
        Assert.DoesNotContain("SettingsPanel", o);
        Assert.True(game.GetInputEnabled());
        // Closing saves both defaults, sound and vibration on, as 1.
        Assert.Contains("\"sound\": 1", play.Prefs());
        Assert.Contains("\"vibra\": 1", play.Prefs());
        // Closed by its close button, the settings open again at the next tap; the tap after closes.
        Assert.Contains("SettingsPanel", play.Do("wait 0.3", "click SettingsButton", "show"));
        // The panel is still open with its sound button.
        Assert.Contains("SoundButton", play.Do("show"));
        // A second tap on the settings button closes it.
        Assert.DoesNotContain("SettingsPanel", play.Do("click SettingsButton", "show"));
    }

    [Fact]
    public void SoundOffFlipsSpriteIsSavedAndKeptAfterARestart()
    {
        string prefs;
        using (Play play = Home("{\"lvlcn\": 2}"))
        {
            play.Do("click SettingsButton");
            // Sound starts on with no saved value.
            Assert.Equal("sound-on", Sprite(play, "soundButtonImage"));
            play.Do("click SoundButton");
            Assert.Equal("sound-off", Sprite(play, "soundButtonImage"));
            Assert.False(play.Find<AppController>().soundEnabled);
            // The switch is saved at once as 0.
            Assert.Contains("\"sound\": 0", play.Prefs());
            prefs = play.Prefs();
        }
        // A new Play from the saved prefs stands for a restart.
        using (Play again = Home(prefs))
        {
            Assert.Equal("sound-off", Sprite(again, "soundButtonImage"));
            again.Do("click SettingsButton", "click SoundButton");
            Assert.Equal("sound-on", Sprite(again, "soundButtonImage"));
            Assert.True(again.Find<AppController>().soundEnabled);
        }
    }

    [Fact]
    public void VibrationOnShakesButtonsAndLandingsAndOffNothing()
    {
        using (Play on = Home(null))
        {
            // Vibration is on by default, so opening settings already vibrates.
            Assert.Contains("[vibrate]", on.Do("click SettingsButton"));
            // Landings within the first 1.5 s of a round vibrate too.
            Assert.Contains("[vibrate]", on.Do("click CloseSettingsButton", "click StartButton", "press", "wait 1.5"));
        }
        using Play play = Home("{\"lvlcn\": 2}");
        play.Do("click SettingsButton");
        Assert.DoesNotContain("[vibrate]", play.Do("click VibrateButton"));   // turned off: no feedback
        Assert.Equal("vibrate-off", Sprite(play, "vibrateButtonImage"));
        Assert.Contains("\"vibra\": 0", play.Prefs());
        // Turning it back on vibrates straight away.
        Assert.Contains("[vibrate]", play.Do("click VibrateButton"));         // turned on: felt at once
        Assert.Contains("\"vibra\": 1", play.Prefs());
        // A third tap leaves vibration off for the round.
        play.Do("click VibrateButton");
        // The controls are toggled too, then a whole round with landings and a death is played.
        string o = Do(play, "click CloseSettingsButton|click ControlsButton|" + Round);
        Assert.Contains("progression Fail", o);
        // With vibration off, neither landings nor the death vibrate.
        Assert.DoesNotContain("[vibrate]", o);
    }

    /// <summary>
    /// Parsed with the invariant culture so "12.5" reads the same under any locale.
    /// </summary>
    static float Pole(string look) => float.Parse(Regex.Match(look, @"pole turn (-?[\d.]+) deg").Groups[1].Value,
        System.Globalization.CultureInfo.InvariantCulture);

    // How far a drag of 60 px turns the tube at the start of a round.
    static float Turn(Play play)
    {
        // Starts a round and reads the pole's angle before any drag.
        float before = Pole(play.Do("click StartButton", "press", "look"));
        // DeltaAngle gives the shortest signed difference, so 355 to 5 reads as +10, not -350.
        return Mathf.DeltaAngle(before, Pole(play.Do("move 60", "look")));
    }

    [Fact]
    public void ControlsToggleFlipsIsSavedShowsItsTextAndTurnsTheOtherWay()
    {
        float regular;
        using (Play play = Home("{\"lvlcn\": 2}"))
        {
            // Turn with the default controls.
            regular = Turn(play);
        }
        using Play inverted = Home("{\"lvlcn\": 2}");
        // One tap inverts the controls and saves conti 1.
        Assert.Contains("ControlsText: 反向操作", inverted.Do("click ControlsButton", "show"));
        Assert.Contains("\"conti\": 1", inverted.Prefs());
        // A second tap sets them back and saves 0.
        Assert.Contains("ControlsText: 正向操作", inverted.Do("click ControlsButton", "show"));
        Assert.Contains("\"conti\": 0", inverted.Prefs());
        // A third tap leaves them inverted for the round.
        inverted.Do("click ControlsButton");
        Assert.True(inverted.Find<AppController>().controlsInverted);
        float turn = Turn(inverted);
        // The regular turn must be large enough for its sign to mean something.
        Assert.True(System.Math.Abs(regular) > 5f, "regular turn " + regular);
        // The same 60 px drag turns the pole the other way.
        Assert.True(System.Math.Sign(turn) == -System.Math.Sign(regular), regular + " vs " + turn);
    }

    [Fact]
    public void InfoPanelOpensAndClosesAndItsButtonsOpenTheirLinks()
    {
        using Play play = Home(null);
        Assert.Contains("InfoWindow", play.Do("click SettingsButton", "click InfoButton", "show"));
        // Each of the four info buttons logs the link it opens.
        string o = play.Do("click SyraroButton", "click PrivacyPolicyButton", "click TermsLinkButton", "click SupportLinkButton");
        Assert.Contains("[url] https://www.instagram.com/syraro/", o);
        Assert.Contains("[url] http://gamestudio.example/terms/privacypolicy.html", o);
        Assert.Contains("[url] http://gamestudio.example/terms/termsofuse.html", o);
        Assert.Contains("[url] mailto:support@gamestudio.example", o);
        Assert.DoesNotContain("InfoWindow", play.Do("click InfoCloseButton", "show"));
        // Shown again, a link opens once a tap.
        o = play.Do("click InfoButton", "click TermsLinkButton");
        // Reopened, one tap on the terms button opens its link exactly once.
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(o, "termsofuse"));
    }

    [Fact]
    public void LeaderboardSignsInOnceThenShowsWithTheBestScore()
    {
        using Play play = Home("{\"bests\": 12}");
        string o = play.Do("click LeaderboardButton", "frames 1");
        // The three leaderboard lines must come in order: sign-in, then the best score from prefs,
        // then showing the board.
        int signIn = o.IndexOf("[leaderboard] sign in"), score = o.IndexOf("[leaderboard] score 12");
        Assert.True(signIn >= 0 && score > signIn && o.IndexOf("[leaderboard] shown") > score, o);
        // The settings panel's button reaches the same leaderboard without signing in again.
        o = play.Do("click SettingsButton", "click GameCenterButton", "frames 1");
        Assert.DoesNotContain("sign in", o);
        Assert.Contains("[leaderboard] score 12", o);
        Assert.Contains("[leaderboard] shown", o);
    }

    // A tap with the finger held answers without running frames: the store has not answered yet.
    static void AsksTheStore(Play play, string button, string answer)
    {
        // While the store has not answered, the panels line shows the loading icon.
        Assert.Contains("LoadingIcon", Line(play.Do("press", "click " + button, "show"), "panels"));
        // One frame lets the store answer; releasing ends the hold.
        string o = play.Do("frames 1", "release", "show");
        Assert.Contains(answer, o);
        Assert.DoesNotContain("LoadingIcon", Line(o, "panels"));
        // An unpaid or empty answer leaves the remove-ads button, the banner and every premium
        // flag and pref as they were.
        Assert.Contains("RemoveAdsButton", Line(o, "buttons"));
        Assert.DoesNotContain("banner hidden", o);
        Assert.False(play.Find<AppController>().isPremium);
        Assert.False(play.Find<AdController>().isPremiumUser);
        Assert.DoesNotContain("premu", play.Prefs());
        Assert.DoesNotContain("NoAdsPurchased", play.Prefs());
    }

    [Fact]
    public void RemoveAdsUnpaidAndRestoreChangeNothing()
    {
        using Play play = Home(null);
        // An unpaid purchase changes nothing.
        AsksTheStore(play, "RemoveAdsButton", "[store] purchase remove_ads not paid");
        play.Do("click SettingsButton");
        // A restore with nothing to restore changes nothing either.
        AsksTheStore(play, "RestoreButton", "[store] restore: nothing to restore");
    }

    [Fact]
    public void RemoveAdsPaidMakesThePlayerPremiumWithNoBannerOrInterstitial()
    {
        string prefs;
        // The finally block clears the static flag even when an assertion fails, so later tests do
        // not see paid answers.
        try
        {
            using Play play = Home(null);
            Store.TestAnswersPaid = true;   // after Play's reset, which clears it
            string o = play.Do("click RemoveAdsButton", "frames 1", "show");
            Assert.Contains("[store] purchase remove_ads paid", o);
            // A paid purchase hides the banner at once and removes the button.
            Assert.Contains("[ad] banner hidden", o);
            Assert.DoesNotContain("RemoveAdsButton", Line(o, "buttons"));
            Assert.DoesNotContain("LoadingIcon", Line(o, "panels"));
            Assert.True(play.Find<AppController>().isPremium);
            // Both the premium pref and the purchase pref are saved as 1.
            Assert.Contains("\"premu\": 1", play.Prefs());
            Assert.Contains("\"NoAdsPurchased\": 1", play.Prefs());
            // Forcing the ad timer high makes an interstitial due.
            play.Find<TimerManager>().AdTimer = 1000f;   // an interstitial is due
            // Sends ShowInterstitial to MenuController; a premium player gets none.
            o = play.Do("send MenuController ShowInterstitial", "frames 2");
            Assert.DoesNotContain("[ad] interstitial shown", o);
            prefs = play.Prefs();
        }
        finally
        {
            Store.TestAnswersPaid = false;
        }
        using Play again = new Play(prefs);
        // The restart's home screen shows no banner and no remove-ads button.
        string home = again.Home() + again.Do("show");
        Assert.DoesNotContain("[ad] banner", home);
        Assert.DoesNotContain("RemoveAdsButton", home);
    }
}
