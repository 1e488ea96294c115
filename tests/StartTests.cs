/*
 * Checks startup: a first launch loads into the home screen, and a save's coins and best score
 * carry into the home labels.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void LoadingSceneLeadsToTheHomeScreenOfAFirstLaunch()
    {
        using Play play = new Play();
        // Home runs the loading scene and returns its output, which must reach 100% and switch to
        // MainScene.
        string loading = play.Home();
        Assert.Contains("100%", loading);
        Assert.Contains("scene: MainScene", loading);
        string home = play.Do("show");
        Assert.Contains("BestText: 最高分: 0", home);
        Assert.Contains("CoinText: 0", home);
        Assert.Contains("StartButton", home);
        Assert.Contains("SettingsButton", home);
        Assert.Contains("panels: SignPanel", home);
    }

    [Fact]
    public void ASecondRunStartsFromWhatTheFirstSaved()
    {
        using Play play = new Play("{\"coinc\": 37, \"bests\": 12, \"lvlcn\": 2}");
        play.Home();
        string home = play.Do("show");
        Assert.Contains("BestText: 最高分: 12", home);
        Assert.Contains("CoinText: 37", home);
    }
}
