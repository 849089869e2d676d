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

    // the first start's tutorial, tapped through as the player does: open the mall, three taps on each tutorial button
    public static void FinishTutorial()
    {
        Do("click TutorialManager.tutorialPanel");
        Do("click TutorialManager.tutorialPanel");
        Do("click FloorManager.openMallButton");
        Host.Run(8);
        for (int i = 0; i < 3; i++)
        {
            Do("click FloorManager.tutorialCashierButton");
            Do("click FloorManager.tutorialDeliveryButton");
            Host.Run(8);
        }
    }

    // what `show` prints for that path, without the path
    public static string Show(string pPath)
    {
        return Do("show " + pPath).Substring(pPath.Length + 3);
    }
}
