using System;
using System.IO;
using UnityEngine;
using Xunit;

// The scripts keep static singletons and flags, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example does, on saved prefs of its own outside the repo, and keeps what
/// it logs.
/// </summary>
public static class Game
{
    public static StringWriter Log;

    static readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "game-tests-playerprefs-" + Environment.ProcessId + ".txt");

    public static void Start(bool keepPrefs = false)
    {
        EngineHost.Reset();
        GameManager.blockButtons = false;
        LevelSelectBoardController.ignoreStartGameButton = false;
        SettingsDebug.disableGUI = false;
        if (!keepPrefs)
            File.Delete(PrefsFile);
        PlayerPrefs.FilePath = PrefsFile;
        Log = new StringWriter();
        Console.SetOut(Log);
        Console.SetError(Log);
        MainScene.Load();
        Commands.RunSeconds(1f);
    }

    /// <summary>
    /// Starts on these saved prefs alone, each "key=value".
    /// </summary>
    public static void StartWith(params string[] prefs)
    {
        File.WriteAllLines(PrefsFile, prefs);
        Start(keepPrefs: true);
    }

    public static void Run(params string[] commands)
    {
        foreach (string command in commands)
            Commands.Execute(command);
    }
}
