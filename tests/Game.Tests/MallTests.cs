/*
 * Drives a running mall through text commands with Play.Do and reads results with Play.Show, which
 * keeps only what show prints after the path. Most tests begin with Play.StartSaved, which writes
 * a finished tutorial, general settings and a one-floor mall 1 with the given cash into
 * PlayerPrefs, then starts without clearing them. Printed captures the console output that some
 * commands report through.
 */
using System;
using System.IO;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

public class MallTests
{
    /// <summary>
    /// Issues one BuyFloor command per count; its callers start from saved cash and check the
    /// floors afterwards.
    /// </summary>
    static void BuyFloors(int pCount)
    {
        for (int i = 0; i < pCount; i++)
        {
            Play.Do("call GuiManager.BuyFloor");
        }
    }

    // what the device prints (URLs, intents, leaderboards) while the commands run
    static string Printed(params string[] pLines)
    {
        // Console.Out is put back in finally, so a throwing command cannot leave later tests
        // writing into this StringWriter.
        TextWriter _out = Console.Out;
        StringWriter _printed = new StringWriter();
        Console.SetOut(_printed);
        try
        {
            foreach (string _line in pLines)
            {
                Play.Do(_line);
            }
            // A tenth of a second of frames after the commands lets output written on the
            // following frames land in the capture too.
            Host.Run(0.1f);
        }
        finally
        {
            Console.SetOut(_out);
        }
        return _printed.ToString();
    }

    [Fact]
    public void SettingsShowTheBuildKeepTheMutesAndOpenTheLinks()
    {
        Play.Start();
        Play.Do("call GuiManager.SettingsPopUp");
        // The build text must be exactly "1.0 ID: ", sixteen upper-case hex digits and "-0",
        // inside quotes.
        Assert.Matches(@"^""1.0 ID: [0-9A-F]{16}-0""$", Play.Show("PopUpSettings.buildText"));
        Play.Do("call PopUpSettings.ToggleMusic");
        Play.Do("call PopUpSettings.ToggleSound");
        Assert.True(MasterAudio.PlaylistsMuted);
        Assert.True(MasterAudio.IsBusMuted("SFX"));
        Assert.Equal("shown", Play.Show("PopUpSettings.musicOff"));
        Assert.Equal("shown", Play.Show("PopUpSettings.soundOff"));
        string _printed = Printed("call PopUpSettings.Facebook", "call PopUpSettings.FeedBackButton", "call PopUpSettings.ShowLeaderboards", "call PopUpSettings.Share");
        Assert.Contains("OpenURL: fb://page/", _printed);
        Assert.Contains("OpenURL: mailto:", _printed);
        Assert.Contains("Leaderboard LEADERBOARD_ID_PLACEHOLDER: 1. Local Player", _printed);
        Assert.Contains("Intent: ACTION_SEND", _printed);

        // the app starts anew with its audio on; the saved choice mutes it again
        MasterAudio.UnmutePlaylist();
        MasterAudio.UnmuteBus("SFX");
        Play.Start(false);
        Assert.True(MasterAudio.PlaylistsMuted);
        Assert.True(MasterAudio.IsBusMuted("SFX"));
    }

    [Fact]
    public void MallTwoUnlocksAtFloorSixAndEachMallKeepsItsOwnSave()
    {
        Play.StartSaved("1e12");
        Play.Do("call GuiManager.MallSelectPopUp");
        Assert.Equal("shown", Play.Show("PopUpMallSelection.miniPopUps[1].lockedContainer"));
        Assert.Contains("FLOOR 6", Play.Show("PopUpMallSelection.miniPopUps[1].lockedText"));
        // While mall 2 is locked its select button cannot be pressed, and Do returns that error
        // text instead of acting.
        Assert.Equal("error: nothing to press there", Play.Do("click PopUpMallSelection.miniPopUps[1].buttonSelect"));
        Play.Do("call GuiManager.RemovePopUps");
        // Five more floors make six, the count the locked text names; the pop-ups are removed
        // before reopening the selection, which then shows mall 2 unlocked.
        BuyFloors(5);
        Play.Do("call GuiManager.RemovePopUps");
        Play.Do("call GuiManager.MallSelectPopUp");
        Assert.Equal("shown", Play.Show("PopUpMallSelection.miniPopUps[1].unlockedContainer"));
        Assert.Contains("6/20", Play.Show("PopUpMallSelection.miniPopUps[0].numbers"));
        string _cash = Play.Show("GuiManager.currentCash");
        // Counted here, before either mall switch, to compare after both.
        int _appStarts = Analytics.events.Count(e => e.name == "main_appStart");

        Assert.Equal("error: nothing to press there", Play.Do("click PopUpMallSelection.miniPopUps[0].buttonSelect"));
        Play.Do("click PopUpMallSelection.miniPopUps[1].buttonSelect");
        Host.Run(1);
        Assert.Equal("\"Mall 2\"", Play.Show("FloorManager.mallNumber"));
        Assert.Equal("\"1/20\"", Play.Show("FloorManager.totalFloorText"));
        Assert.Contains("_2_", Play.Show("CustomerBase.name"));

        Play.Do("call GuiManager.MallSelectPopUp");
        Play.Do("click PopUpMallSelection.miniPopUps[0].buttonSelect");
        Host.Run(1);
        // Switching back restores mall 1's six floors and the same cash, so each mall's state is
        // saved and loaded separately.
        Assert.Equal("\"6/20\"", Play.Show("FloorManager.totalFloorText"));
        Assert.Equal(_cash, Play.Show("GuiManager.currentCash"));
        // the app's start is told once, not on each mall's load
        Assert.Equal(_appStarts, Analytics.events.Count(e => e.name == "main_appStart"));
    }

    [Fact]
    public void TheTopFloorRaisesThePrestigeAndAResetMakesFloorsDearer()
    {
        Play.StartSaved("1e30");
        // With prestige 0 the next floor costs 40; nineteen purchases take the one saved floor to
        // the top, 20/20.
        Assert.Equal("\"40\"", Play.Show("GuiManager.newFloorCost"));
        BuyFloors(19);
        Assert.Equal("\"20/20\"", Play.Show("FloorManager.totalFloorText"));
        // At 20/20 the star shows prestige 1, the prestige button replaces the new floor button,
        // and allNotifications[2], the one TopFloor shows in the notification test, appears.
        Assert.Equal("shown", Play.Show("FloorManager.prestigeStar"));
        Assert.Equal("\"1\"", Play.Show("FloorManager.prestigeNumber"));
        Assert.Equal("shown", Play.Show("GuiManager.prestigeButton"));
        Assert.Equal("hidden", Play.Show("GuiManager.newFloorButton"));
        Assert.Equal("shown", Play.Show("NotificationManager.allNotifications[2]"));

        Play.Do("click GuiManager.prestigeButton");
        Assert.Equal("shown", Play.Show("GuiManager.prestigePopUp"));
        Play.Do("call PopUpPrestige.PrestigeReset");
        // One second of frames lets the reset take effect: back to 1/20 with no cash, while
        // prestige stays 1.
        Host.Run(1);
        Assert.Equal("\"1/20\"", Play.Show("FloorManager.totalFloorText"));
        Assert.Equal("\"0\"", Play.Show("GuiManager.currentCash"));
        Assert.Equal("\"1\"", Play.Show("FloorManager.prestigeNumber"));
        // 40 times the multiplicator 1 + 1 * prestigeAdd (0.5)
        Assert.Equal("\"60\"", Play.Show("GuiManager.newFloorCost"));
    }

    [Fact]
    public void NotificationsQueueAndCloseAfterThreeSeconds()
    {
        Play.StartSaved("0");
        // NewMall shows allNotifications[1] at once; TopFloor, made while it is open, waits hidden
        // behind it.
        Play.Do("call NotificationManager.MakeNotification NewMall");
        Play.Do("call NotificationManager.MakeNotification TopFloor");
        Assert.Equal("shown", Play.Show("NotificationManager.allNotifications[1]"));
        Assert.Equal("hidden", Play.Show("NotificationManager.allNotifications[2]"));
        // At 2.7 seconds the first is still up and by 3.1 it has closed and the queued one shows,
        // so the close lands between.
        Host.Run(2.7f);
        Assert.Equal("shown", Play.Show("NotificationManager.allNotifications[1]"));
        Host.Run(0.4f);
        Assert.Equal("hidden", Play.Show("NotificationManager.allNotifications[1]"));
        Assert.Equal("shown", Play.Show("NotificationManager.allNotifications[2]"));
        // Cancelling the last one hides the background too, as nothing is left queued.
        Play.Do("call NotificationManager.CancelNotification");
        Assert.Equal("hidden", Play.Show("NotificationManager.allNotifications[2]"));
        Assert.Equal("hidden", Play.Show("NotificationManager.background"));
    }

    [Fact]
    public void RateOpensTheStoreAndTheBackKeyLeadsToQuit()
    {
        Play.StartSaved("0");
        Assert.Contains("OpenURL: market://details?id=", Printed("call GuiManager.RatePopUp", "call GuiManager.RateButton"));
        Assert.Equal("hidden", Play.Show("GuiManager.ratePopUp"));
        // Escape, with the rate pop-up already closed, brings up the quit pop-up; QuitGame must
        // both request quit and store lastTime.
        Play.Do("key Escape");
        Assert.Equal("shown", Play.Show("GuiManager.quitPopUp"));
        Play.Do("call PopUpQuit.QuitGame");
        Assert.True(Host.quitRequested);
        Assert.True(PlayerPrefs.HasKey("lastTime"));
    }

    [Fact]
    public void PauseSavesAndResumeShowsTheIdlePopUpWhenDue()
    {
        Play.StartSaved("100");
        BuyFloors(1);
        Play.Do("pause");
        // Pausing writes the Mall save at once; it now holds the saved floor plus the one bought.
        Assert.Equal(2, JsonUtility.FromJson<SaveGameManager.Mall>(PlayerPrefs.GetString("Mall")).allFloors.Count);
        Assert.True(PlayerPrefs.HasKey("lastTime"));
        Play.Do("resume");
        Assert.Equal("main_appResume", Analytics.events.Last().name);
        Assert.Equal("hidden", Play.Show("GuiManager.idlePopUp"));

        Play.Do("pause");
        // Sets lastTime, as the text of DateTime.ToBinary, ten minutes back while paused, so the
        // resume counts that as time away and shows the idle pop-up.
        PlayerPrefs.SetString("lastTime", DateTime.Now.AddMinutes(-10).ToBinary().ToString());
        Play.Do("resume");
        Assert.Equal("shown", Play.Show("GuiManager.idlePopUp"));
    }

    [Fact]
    public void DraggingStaysBetweenTheGroundAndTheTopFloor()
    {
        Play.StartSaved("1e30");
        Assert.Equal("(0.0, 50.0, -10.0)", Play.Show("Camera.transform.position"));
        // A drag of -500 lifts the camera from 50 to 90.6, and the later +5000 is stopped at the
        // ground height 50 rather than going lower.
        Play.Do("drag -500");
        Host.Run(1);
        Assert.Equal("(0.0, 90.6, -10.0)", Play.Show("Camera.transform.position"));
        Play.Do("drag 5000");
        Host.Run(1);
        Assert.Equal("(0.0, 50.0, -10.0)", Play.Show("Camera.transform.position"));
        // With three more floors a drag of -9000 must stop exactly at CameraManager.maxY; the
        // expected text assumes maxY shows as a whole number without quotes.
        BuyFloors(3);
        Play.Do("drag -9000");
        Host.Run(1);
        Assert.Equal("(0.0, " + Play.Show("CameraManager.maxY") + ".0, -10.0)", Play.Show("Camera.transform.position"));
    }

    [Fact]
    public void SpeedButtonsLengthenTheStepAndSalesComeFaster()
    {
        Play.StartSaved("0");
        Host.Run(60);
        // Cash after 60 seconds at normal speed is the baseline; Trim removes the quotes Show
        // prints around it.
        double _slow = double.Parse(Play.Show("GuiManager.currentCash").Trim('"'));
        Play.Do("call GuiManager.SetSpeed10");
        Assert.Equal("10", Play.Show("FloorManager.stepLength"));
        Host.Run(60);
        // At speed 10 the next 60 seconds must earn more than three times that baseline.
        Assert.True(double.Parse(Play.Show("GuiManager.currentCash").Trim('"')) - _slow > 3 * _slow);
        Play.Do("call GuiManager.SetSpeed1");
        Assert.Equal("1", Play.Show("FloorManager.stepLength"));
    }
}
