using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game as the player starts it: a fresh prefs file, the scene loaded, the host fed commands.
/// Collects the log and the host's output so tests can read what a player would see.
/// </summary>
public sealed class TestGame : IDisposable
{
    public readonly Scene Scene;
    public readonly Host Host;
    public readonly List<string> Log = new List<string>();
    public readonly List<string> Errors = new List<string>();
    readonly StringWriter _output = new StringWriter();
    readonly string _prefs;

    public TestGame(string prefsJson = null)
    {
        _prefs = Path.Combine(Path.GetTempPath(), "pottery-test-" + Guid.NewGuid() + ".json");
        if (prefsJson != null) File.WriteAllText(_prefs, prefsJson);
        Environment.SetEnvironmentVariable("POTTERY_PREFS", _prefs);
        Application.logMessageReceived += OnLog;
        Scene = Scene.Load();
        Host = new Host(Scene, _output);
    }

    void OnLog(string text, string stack, LogType type)
    {
        Log.Add(text);
        if (type == LogType.Error || type == LogType.Exception) Errors.Add(text);
    }

    /// <summary>Runs host commands, one a line, and returns what they printed.</summary>
    public string Run(params string[] commands)
    {
        var start = _output.GetStringBuilder().Length;
        foreach (var command in commands) Host.Run(command);
        return _output.ToString().Substring(start);
    }

    /// <summary>Plays from the menu into the first frames of a level.</summary>
    public void StartLevel() => Run("frames 2", "click PlayButton", "frames 3");

    /// <summary>Carves the whole height of the clay deep at screen x, up and down `step` pixels a frame, then releases: every ring inflates back just inside its target.</summary>
    public void CarveAll(int x = 600, int step = 5)
    {
        Run($"press {x} 470");
        for (int y = 470; y <= 1450; y += step) Run($"move {x} {y}");
        for (int y = 1450; y >= 470; y -= step) Run($"move {x} {y}");
        Run("release", "frames 60");
    }

    /// <summary>A deep stroke at screen x: held at one height past the grace time, then moved to fresh clay.</summary>
    public void CarveTooDeep(int x = 560)
    {
        Run($"press {x} 900", "frames 610");
        for (int y = 900; y <= 1300; y += 10) Run($"move {x} {y}");
        Run("release", "frames 30");
    }

    public static T Get<T>(string name) where T : Component => Scene.Find(name).GetComponent<T>();

    /// <summary>TutorialDone, saved at a level index and with a tap balance.</summary>
    public static string AtLevel(int level, int tapBalance = 0) => TutorialDone.Insert(1,
        $"\"PPKey_CurrentLevel\":{{\"type\":\"int\",\"value\":{level}}},\"PPKey_TapHalfDifference\":{{\"type\":\"int\",\"value\":{tapBalance}}},");

    /// <summary>Prefs of a player who has finished the tutorial and every tutorial step.</summary>
    public const string TutorialDone = "{\"PPKey_DidPlayTutorial\":{\"type\":\"int\",\"value\":1}," +
        "\"TutorialStep1\":{\"type\":\"int\",\"value\":1},\"TutorialStep3\":{\"type\":\"int\",\"value\":1}," +
        "\"TutorialStep4\":{\"type\":\"int\",\"value\":1},\"TutorialStep5\":{\"type\":\"int\",\"value\":1}}";

    public void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        Environment.SetEnvironmentVariable("POTTERY_PREFS", null);
        File.Delete(_prefs);
    }
}
