using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the player does, on a save file of the tests' own.
static class Play
{
    static Play()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId + ".json"));
    }

    public static void Start(bool pFresh = true, float pSeconds = 7)
    {
        Host.Reset();
        Environment.SetEnvironmentVariable("PLAYFAB_OFFLINE", null);
        if (pFresh)
        {
            PlayerPrefs.DeleteAll();
        }
        Scenes.Register();
        SceneManager.LoadScene(0);
        Host.Run(pSeconds);
    }

    public static string Do(string pLine)
    {
        return Program.Execute(pLine);
    }

    // what `show` prints for that path, without the path
    public static string Show(string pPath)
    {
        return Do("show " + pPath).Substring(pPath.Length + 3);
    }
}
