using System;
using System.IO;
using System.Linq;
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
        return output.ToString().Substring(start);
    }

    /// <summary>The loading scene through to the home screen.</summary>
    public string Home()
    {
        return Do("wait 6");
    }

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
