using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the game as the runner starts it (loading scene, Android start-up messages), driven
/// by the runner's typed commands. Each run has its own prefs file, seeded random.
/// </summary>
public sealed class Play : IDisposable
{
    private readonly StringWriter output = new StringWriter();
    private readonly TextWriter console = Console.Out;

    public readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid().ToString("N") + ".json");

    /// <param name="prefsJson">what an earlier run saved, e.g. {"coinc": 600}; null for a first launch</param>
    public Play(string prefsJson = null, params string[] options)
    {
        if (prefsJson != null)
        {
            File.WriteAllText(PrefsFile, prefsJson);
        }
        Host.Reset();
        Console.SetOut(output);
        Runner.Out = output;
        Assert.True(Runner.Start(new[] { "--prefs", PrefsFile, "--seed", "1" }.Concat(options).ToArray()));
    }

    /// <summary>Runs the commands; returns what they printed.</summary>
    public string Do(params string[] commands)
    {
        int start = output.GetStringBuilder().Length;
        foreach (string command in commands)
        {
            Runner.Execute(command);
        }
        return Since(start);
    }

    string Since(int start) => output.GetStringBuilder().ToString(start, output.GetStringBuilder().Length - start);

    /// <summary>All the run has printed so far.</summary>
    public string Output => output.ToString();

    /// <summary>The loading scene through to the home screen.</summary>
    public string Home()
    {
        return Do("wait 6");
    }

    /// <summary>
    /// The drag `look` gives for next 1's centre, or its "fruit" or "shooter"; "avoid": 24 degrees
    /// beside the centre, away from the fruit (3 px a degree).
    /// </summary>
    public static int Drag(string look, string aim = "centre")
    {
        string line = Regex.Match(look, "next 1:.*").Value, at = @" at (\S+) deg[^,]*, move (-?\d+)";
        Match p = Regex.Match(line, ", (\\S+) deg[^,]*, move (-?\\d+)"), f = Regex.Match(line, (aim == "avoid" ? "fruit" : aim) + at);
        float P(Match m) => float.Parse(m.Groups[1].Value);
        if (aim == "avoid" && f.Success) return (int)Math.Round((look.Contains("inverted") ? 3 : -3) * (P(p) - Math.Sign(P(f) - P(p)) * 24f));
        return p.Success ? int.Parse((f.Success ? f : p).Groups[2].Value) : 0;
    }

    /// <summary>
    /// Holds the finger and steers by `look` a frame at a time until `until` holds or the round
    /// ends (with no `until`, until it ends); returns what was printed.
    /// </summary>
    public string Steer(Func<bool> until = null, string aim = "centre")
    {
        int start = output.GetStringBuilder().Length;
        GameController game = Find<GameController>();
        bool Active() => (bool)Kit.Get(game, "roundActive");
        string look = Do("look");
        for (int i = 0; i < 6000 && !(until?.Invoke() ?? false) && (Active() || i == 0); i++)
        {
            int dx = Drag(look.Substring(look.LastIndexOf("look:")), aim);
            look = Do(Math.Abs(dx) >= 3 ? "move " + Math.Clamp(dx, -20, 20) : "frames 1", "look");
        }
        return Since(start);
    }

    /// <summary>The platforms landed on this round.</summary>
    public long Landed() => (long)Kit.Get(Find<GameController>(), "platformCount");

    public T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    public string Prefs()
    {
        return File.Exists(PrefsFile) ? File.ReadAllText(PrefsFile) : "";
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Host.Reset();
        Host.PrefsFile = null;
        File.Delete(PrefsFile);
    }
}
