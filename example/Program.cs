using System;
using UnityEngine;

/// <summary>
/// Starts the game as Unity would: loads the Main scene, runs its first second, then takes commands
/// from standard input, one a line, until quit or the end of input.
/// Usage: dotnet run --project example [-- --prefs FILE]
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        int prefsArg = Array.IndexOf(args, "--prefs");
        if (prefsArg >= 0)
            PlayerPrefs.FilePath = args[prefsArg + 1];

        MainScene.Load();
        Commands.RunSeconds(1f);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                if (!Commands.Execute(line))
                    break;
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
    }
}
