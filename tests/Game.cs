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

    public static void Start(bool keepPrefs = false)
    {
        EngineHost.Reset();
        GameManager.blockButtons = false;
        LevelSelectBoardController.ignoreStartGameButton = false;
        SettingsDebug.disableGUI = false;
        string prefs = Path.Combine(Path.GetTempPath(), "game-tests-playerprefs-" + Environment.ProcessId + ".txt");
        if (!keepPrefs)
            File.Delete(prefs);
        PlayerPrefs.FilePath = prefs;
        Log = new StringWriter();
        Console.SetOut(Log);
        Console.SetError(Log);
        MainScene.Load();
        Commands.RunSeconds(1f);
    }

    public static void Run(params string[] commands)
    {
        foreach (string command in commands)
            Commands.Execute(command);
    }
}
