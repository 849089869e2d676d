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
        // Each process gets its own PlayerPrefs file, so test runs cannot read or wipe each
        // other's saves.
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId + ".json"));
    }

    public static void Start(bool pFresh = true, float pSeconds = 7)
    {
        // Host state from the previous test is dropped before anything loads.
        Host.Reset();
        // A test that switched to offline login must not leave it on for the next start.
        Environment.SetEnvironmentVariable("PLAYFAB_OFFLINE", null);
        if (pFresh)
        {
            // Without a save the game takes the first-start path with the tutorial.
            PlayerPrefs.DeleteAll();
        }
        // Scenes must be registered before scene 0 can be loaded.
        Scenes.Register();
        SceneManager.LoadScene(0);
        // Seven seconds by default take the game past the intro and login.
        Host.Run(pSeconds);
    }

    public static string Do(string pLine)
    {
        return Program.Execute(pLine);
    }

    // a later start on a save of mall 1 after the tutorial, with that cash and mega coins and the floors Floor() gives (one plain floor if none)
    public static void StartSaved(string pMoney, int pMegaCash = 0, params string[] pFloors)
    {
        Host.Reset();
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetString("TutorialFinished", "true");
        PlayerPrefs.SetString("GeneralSettings", "{\"megaCash\":" + pMegaCash + ",\"prestige\":[0,0,0]}");
        // With no floors given, one plain floor 0 is saved.
        PlayerPrefs.SetString("Mall", "{\"allFloors\":[" + string.Join(",", pFloors.Length > 0 ? pFloors : new[] { Floor(0) }) + "],"
            + "\"productsUnlocked\":[{\"key\":0,\"value\":-1},{\"key\":0,\"value\":0}],\"customersUnlocked\":[],\"currentMoney\":\"" + pMoney + "\",\"elevatorLevel\":1}");
        Start(false);
    }

    public static string Floor(int pNumber, int pCashierLevel = 1, int pStockLevel = 1, int pProductLevel = 0)
    {
        // The product is the floor number mod 4 and the segment is the number div 4; floor 5, for
        // example, gives product 1, segment 1.
        return "{\"floorNumber\":" + pNumber + ",\"productID\":" + pNumber % 4 + ",\"segmentID\":" + pNumber / 4 + ",\"cashierLevel\":" + pCashierLevel
            + ",\"stockLevel\":" + pStockLevel + ",\"productLevel\":" + pProductLevel + "}";
    }

    // the first start's tutorial, tapped through as the player does: open the mall, three taps on each tutorial button
    public static void FinishTutorial()
    {
        Do("click TutorialManager.tutorialPanel");
        Do("click TutorialManager.tutorialPanel");
        Do("click FloorManager.openMallButton");
        // Eight seconds let the opened mall settle before the tutorial buttons take taps.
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
        // The output repeats the path followed by three separator characters, and both are cut off
        // here.
        return Do("show " + pPath).Substring(pPath.Length + 3);
    }
}
