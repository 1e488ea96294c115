using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>GDPR consent windows, the outcome's listeners (opt-in, Facebook, GameAnalytics, MAX), analytics.</summary>
public class ConsentTests
{
    static Play Home(string prefs, string consent)
    {
        Play play = new Play(prefs, "--consent", consent);
        play.Home();
        return play;
    }

    static string Panels(string o) => Regex.Matches(o, "panels: .*").Count > 0 ? Regex.Matches(o, "panels: .*")[^1].Value : "";

    static string Sprite(string name) => GameObject.Find(name).GetComponent<Image>().sprite.name;

    // Consent applies, nothing stored: the window; giving consent closes it, stores it, reports true.
    [Fact]
    public void WhereConsentAppliesTheWindowAsksAndGivingConsentStoresTrue()
    {
        using Play play = Home(null, "applies");
        Assert.Contains("ConsentWindow", Panels(play.Do("show")));
        Assert.False(play.Find<AppController>().gdprOptIn);
        string o = play.Do("click GiveConsentButton", "show");
        Assert.Contains("[ad] user consent true", o);
        Assert.DoesNotContain("Consent", Panels(o));
        Assert.True(play.Find<AppController>().gdprOptIn);
        Assert.Contains("\"hasConsentTaken\": 1", play.Prefs());
        Assert.Contains("\"isGDPRVerified\": 1", play.Prefs());
    }

    // True starts Facebook one second later and activates the app; MAX gets the consent and
    // loads the three ads once; a later false ends the GameAnalytics session and clears opt-in.
    [Fact]
    public void OutcomeReachesFacebookMaxAndGameAnalytics()
    {
        using Play play = Home(null, "applies");
        string o = play.Do("click GiveConsentButton", "wait 0.9");
        Assert.Contains("[ad] user consent true", o);
        Assert.Contains("[ad] interstitial load", o);
        Assert.Contains("[ad] rewarded load", o);
        Assert.Contains("[ad] banner created", o);
        Assert.DoesNotContain("[facebook]", o);
        o = play.Do("wait 0.2");
        Assert.Contains("[facebook] init\n[facebook] activate app", o.Replace("\r", ""));
        o = play.Do("send GDPRConsentManager ResetConsent", "click ManageDataButton", "click OpenConsentSettingsButton", "click ToggleAds", "wait 2");
        Assert.Contains("[ad] user consent false", o);
        Assert.Contains("[analytics] end session", o);
        Assert.DoesNotContain("load", o);
        Assert.DoesNotContain("[facebook]", o);
        Assert.False(play.Find<AppController>().gdprOptIn);
    }

    // With opt-in, Start (level above 0), Fail on death, Complete with the finished level; without, none.
    [Fact]
    public void ProgressionEventsOnlyWithOptIn()
    {
        using (Play play = Home("{\"lvlcn\": 3}", "unknown"))
        {
            play.Find<AppController>().DefaultLCount = 4;
            string o = play.Do("click SignCloseButton", "click StartButton", "press");
            Assert.Contains("[analytics] progression Start game 3", o);
            o += play.Steer();
            Assert.Contains("[analytics] progression Complete game 3", o);
            o = play.Do("release", "wait 4", "click ContinueButton", "wait 3", "click StartButton", "press", "move 300", "wait 1");
            Assert.Contains("[analytics] progression Start game 4", o);
            Assert.Contains("[analytics] progression Fail game 4", o);
        }
        using (Play play = Home("{\"lvlcn\": 3}", "applies"))
        {
            string o = play.Do("click SignCloseButton", "click StartButton", "press", "move 300", "wait 1");
            Assert.Contains("[vibrate]", o);
            Assert.DoesNotContain("[analytics]", o);
        }
        using (Play play = Home("{\"lvlcn\": 0}", "unknown"))
        {
            string o = play.Do("click StartButton", "press", "wait 1");
            Assert.Contains("[vibrate]", o);
            Assert.DoesNotContain("progression Start", o);
        }
    }

    // Umeng, started by the Android start-up message, hears pause, resume and quit.
    [Fact]
    public void UmengHearsTheLifeCycle()
    {
        using Play play = new Play();
        play.Home();
        string o = play.Do("pause", "resume", "quit");
        Assert.Contains("[umeng] pause", o);
        Assert.Contains("[umeng] resume", o);
        Assert.Contains("[umeng] kill process", o);
    }

    // Tenjin keeps one instance per key and per key and secret; only a new instance is inited.
    [Fact]
    public void TenjinKeepsOneInstancePerKeyAndSecret()
    {
        using Play play = new Play();
        int start = play.Output.Length;
        BaseTenjin a = Tenjin.getInstance("tk1");
        Assert.Same(a, Tenjin.getInstance("tk1"));
        BaseTenjin s = Tenjin.getInstance("tk1", "sec");
        Assert.NotSame(a, s);
        Assert.Same(s, Tenjin.getInstance("tk1", "sec"));
        Assert.NotSame(s, Tenjin.getInstance("tk1", "other"));
        Assert.Equal("[tenjin] init tk1\n[tenjin] init tk1 with secret\n[tenjin] init tk1 with secret\n", play.Output.Substring(start));
    }

    // Manage data: back returns to the consent window; settings toggles flip their sprite and report
    // false; accept with one off opens the alert (false), fix reopens settings, both on reports true.
    [Fact]
    public void ManageDataSettingsTogglesAlertAndFix()
    {
        using Play play = Home(null, "applies");
        Assert.Contains("ConsentManageDataWindow", Panels(play.Do("click ManageDataButton", "show")));
        Assert.Contains("ConsentWindow", Panels(play.Do("click ManageDataBackButton", "show")));
        string o = play.Do("click ManageDataButton", "click OpenConsentSettingsButton", "show");
        Assert.Contains("ConsentSettingBackButton", o);
        Assert.DoesNotContain("ConsentSettingCloseButton", o);
        Assert.Equal("toggle-on", Sprite("ToggleAnalytics"));
        o = play.Do("click ToggleAnalytics");
        Assert.Equal("toggle-off", Sprite("ToggleAnalytics"));
        Assert.Contains("[ad] user consent false", o);
        Assert.Contains("\"toggleanalytics\": 1", play.Prefs());
        Assert.Contains("ConsentManageDataWindow", Panels(play.Do("click ConsentSettingBackButton", "show")));
        o = play.Do("click OpenConsentSettingsButton", "click ConsentAcceptButton", "show");
        Assert.Contains("[ad] user consent false", o);
        Assert.Contains("ConsentAlertWindow", Panels(o));
        Assert.DoesNotContain("isGDPRVerified", play.Prefs());
        o = play.Do("click AlertFixButton", "click ToggleAnalytics", "click ConsentAcceptButton", "show");
        Assert.EndsWith("[ad] user consent true", o.Substring(0, o.IndexOf("show at")).Trim());
        Assert.DoesNotContain("Consent", Panels(o));
        Assert.True(play.Find<AppController>().gdprOptIn);
        Assert.Contains("\"isGDPRVerified\": 1", play.Prefs());
    }

    // Stored verification (a restart with the same prefs), consent taken with both toggles on, and
    // Unknown skip every window and report true; "does not apply" records consent with no window.
    [Theory]
    [InlineData("{\"isGDPRVerified\": 1}", "applies")]
    [InlineData("{\"hasConsentTaken\": 1}", "applies")]
    [InlineData(null, "unknown")]
    [InlineData(null, "doesnotapply")]
    public void WithoutAskingTheOutcomeIsTrue(string prefs, string consent)
    {
        using Play play = Home(prefs, consent);
        string o = play.Do("show");
        Assert.DoesNotContain("Consent", Panels(o));
        Assert.True(play.Find<AppController>().gdprOptIn);
        Assert.Equal(consent == "doesnotapply" || prefs == "{\"hasConsentTaken\": 1}", play.Prefs().Contains("\"hasConsentTaken\": 1"));
    }

    // Consent taken earlier but a toggle stored off: the fix alert (false); fix opens settings,
    // "not now" brings the alert back, close shuts it.
    [Fact]
    public void StoredToggleOffOpensTheFixAlert()
    {
        using Play play = Home("{\"hasConsentTaken\": 1, \"toggleads\": 1}", "applies");
        string o = play.Do("show");
        Assert.Contains("FixConsentAlertWindow", Panels(o));
        Assert.False(play.Find<AppController>().gdprOptIn);
        Assert.Contains("ConsentSettingWindow", Panels(play.Do("click FixConsentButton", "show")));
        Assert.Equal("toggle-off", Sprite("ToggleAds"));
        Assert.Contains("FixConsentAlertWindow", Panels(play.Do("click ConsentDeclineButton", "show")));
        Assert.DoesNotContain("Fix", Panels(play.Do("click FixConsentCloseButton", "show")));
    }

    // ResetConsent clears the stored consent, hides the banner and opens the window again, also in
    // a later run where the stored verification skipped the SDK's applicability check.
    [Fact]
    public void ResetConsentAsksAgain()
    {
        using Play play = Home("{\"isGDPRVerified\": 1, \"hasConsentTaken\": 1, \"isGDPRApplicable\": 1}", "applies");
        string o = play.Do("send GDPRConsentManager ResetConsent", "show");
        Assert.Contains("[ad] banner hidden", o);
        Assert.Contains("ConsentWindow", Panels(o));
        Assert.DoesNotContain("isGDPRVerified", play.Prefs());
        Assert.DoesNotContain("hasConsentTaken", play.Prefs());
    }

    // InfoPanel shows manage data only where consent applies; from there settings has close, not back.
    [Theory]
    [InlineData("applies", true)]
    [InlineData("doesnotapply", false)]
    public void InfoManageDataOnlyWhereConsentApplies(string consent, bool shown)
    {
        using Play play = Home("{\"isGDPRVerified\": 1}", consent);
        string o = play.Do("click SettingsButton", "wait 1", "click InfoButton", "wait 1", "show");
        Assert.Equal(shown, o.Contains("ManageDataInfoButton"));
        if (shown)
        {
            o = play.Do("click ManageDataInfoButton", "show");
            Assert.Contains("ConsentSettingCloseButton", o);
            Assert.DoesNotContain("ConsentSettingBackButton", o);
            o = play.Do("click ConsentSettingCloseButton", "show");
            Assert.DoesNotContain("ConsentSetting", Panels(o));
            Assert.Contains("InfoWindow", Panels(o));
        }
    }
}
