/*
 * Xunit tests that drive the game through Play commands and check the shop, time warps, the sign
 * spinner, idle cash after time away and the analytics and PlayFab event lists. Play.Show reports
 * a widget as "shown" or "hidden", a text field as a quoted string and a number as bare text, so
 * the assertions compare against exactly these forms. The helpers read mega coins and BigMoney
 * values, fake time away by rewriting "lastTime" in PlayerPrefs, and check what a popup's collect
 * button pays out.
 */
using System;
using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// returns the mega coin label as Play.Show gives it, quotes included, so callers compare
    /// against strings such as "\"2\"".
    /// </summary>
    static string Coins()
    {
        return Play.Show("GuiManager.megaCoinsText");
    }

    /// <summary>
    /// turns the BigMoney at pPath into a double as mantissa times ten to the exponent: mantissa
    /// 1.5 with exponent 3 gives 1500.
    /// </summary>
    static double Money(string pPath)
    {
        BigMoney _money = (BigMoney)Program.Resolve(pPath);
        return _money.mantissa * Math.Pow(10, _money.exponent);
    }

    // the player is away for 90 minutes: the app goes to the background, the clock moves on, it comes back
    static void AwayAndBack()
    {
        Play.Do("pause");
        // the timestamp is written while paused, so resume finds it and counts a 90 minute gap.
        PlayerPrefs.SetString("lastTime", DateTime.Now.AddMinutes(-90).ToBinary().ToString());
        Play.Do("resume");
    }

    // the popup's button adds pShare of the idle sum (a sale may land in the same frame)
    static void Collect(string pButton, string pSum, double pShare)
    {
        Assert.Equal("shown", Play.Show("GuiManager.idlePopUp"));
        double _cash = Money("FloorManager.currentMoney");
        // the expected gain is the shown sum times pShare: a double sum of 100 with pShare 2
        // expects 200.
        double _sum = Money("PopUpIdle." + pSum) * pShare;
        Play.Do("call PopUpIdle." + pButton);
        // the range allows a little rounding below and up to 5 above for a sale landing in the
        // same frame.
        Assert.InRange(Money("FloorManager.currentMoney") - _cash - _sum, -0.01, 5);
        Assert.Equal("hidden", Play.Show("GuiManager.idlePopUp"));
    }

    [Fact]
    public void SpeedPopUpWarpsForAnAdSpinsTheSignAndTheWarpOutlastsARestart()
    {
        Play.Start();
        Play.FinishTutorial();
        Play.Do("call GuiManager.DoublePopUp");
        Play.Do("call PopUpDoubleSpeed.SetDoubleWarpButton");
        // one second of play lets the warp start, so the timer reads 04:5x, just under five
        // minutes.
        Host.Run(1);
        Assert.Equal("2", Play.Show("FloorManager.stepLength"));
        Assert.Equal("\"x2\"", Play.Show("GuiManager.timeWarpFactorText"));
        Assert.Matches("^\"04:5\\d\"$", Play.Show("GuiManager.timeWarpLeftText"));
        Play.Do("call GuiManager.DoublePopUp");
        Play.Do("call PopUpDoubleSpeed.ActivateSignSpinner");
        Host.Run(1);
        Assert.Equal("1.25", Play.Show("FloorManager.spinnerMultiplicator"));
        Assert.Matches("^\"09:5\\d\"$", Play.Show("GuiManager.spinnerTime"));
        Play.Do("quit");

        // after quit the game starts again, and both the step length and the spinner multiplier
        // must still be in force.
        Play.Start(false);
        Assert.Equal("2", Play.Show("FloorManager.stepLength"));
        Assert.Equal("1.25", Play.Show("FloorManager.spinnerMultiplicator"));
    }

    [Fact]
    public void ShopGivesFreeCoinsThenWaitsAndCoinsPayForWarpsAndTheSpinner()
    {
        Play.Start();
        Play.FinishTutorial();
        // counts taken here, so later checks look only at events raised by this test.
        int _recorded = Analytics.events.Count, _served = PlayFabClientAPI.playerEvents.Count;
        Play.Do("call GuiManager.DoublePopUp");
        // with no coins, asking for the triple warp opens the shop.
        Play.Do("call PopUpDoubleSpeed.SetTimeWarpTripple");
        Assert.Equal("shown", Play.Show("GuiManager.shopPopUp"));
        Play.Do("call PopUpShop.GetFreeMegaCoins");
        // two claims in a row leave 2 coins, hide the free button and start a wait of about two
        // hours.
        Play.Do("call PopUpShop.GetFreeMegaCoins");
        Assert.Equal("\"2\"", Coins());
        Assert.Equal("hidden", Play.Show("PopUpShop.getFreeButton"));
        Assert.StartsWith("\"FREE IN\n1h 59m", Play.Show("PopUpShop.megaCoinsFreeTime"));
        Play.Do("call PopUpShop.GetFreeMegaCoinsVideo");
        Host.Run(1);
        // between them the two video claims add one coin, taking the count from 2 to 3.
        Play.Do("call PopUpShop.GetFreeMegaCoinsVideo");
        Host.Run(1);
        Assert.Equal("\"3\"", Coins());

        Play.Do("call GuiManager.DoublePopUp");
        Play.Do("call PopUpDoubleSpeed.SetTimeWarpTripple");
        Assert.Equal("3", Play.Show("FloorManager.stepLength"));
        Play.Do("call GuiManager.DoublePopUp");
        Play.Do("call PopUpDoubleSpeed.SetSpinnerCoins");
        Assert.Equal("1.25", Play.Show("FloorManager.spinnerMultiplicator"));
        // the triple warp and the coin spinner together spend all 3 coins.
        Assert.Equal("\"0\"", Coins());
        Play.Do("call GuiManager.DoublePopUp");
        Play.Do("call PopUpDoubleSpeed.SetTimeWarpMega");
        Assert.Equal("shown", Play.Show("GuiManager.shopPopUp"));
        // with 0 coins the mega warp only opens the shop and the step length stays 3.
        Assert.Equal("3", Play.Show("FloorManager.stepLength"));
        Assert.Equal(2, Analytics.events.Skip(_recorded).Count(e => e.name == "spend_megacoins"));
        // without the PLAYFAB_LOGEVENTS switch none of these events reach the PlayFab list.
        Assert.Equal(_served, PlayFabClientAPI.playerEvents.Count);
    }

    [Fact]
    public void StoreShowsItsPricesAndAnswersUnpaidOnlyAPaidPurchaseGrants()
    {
        Play.Start();
        Play.FinishTutorial();
        Play.Do("call GuiManager.ShopPopUp");
        Assert.Matches(@"^""\$\d+\.\d\d""$", Play.Show("PopUpShop.idlePrice"));
        Assert.Matches(@"^""\$\d+\.\d\d""$", Play.Show("PopUpShop.mega6Price"));
        double _rate = Money("FloorManager.idleMoney");
        // each Buy call only starts a purchase; nothing is granted until a purchase is answered as
        // paid.
        foreach (string _product in new[] { "Sell", "Mega1", "Mega2", "Mega3", "Mega4", "Mega5", "Mega6", "Idle" })
        {
            Play.Do("call PopUpShop.Buy" + _product);
        }
        Host.Run(1);
        Assert.Equal("\"0\"", Coins());
        Assert.Equal("False", Play.Show("GameManager.premiumLive"));
        Assert.Equal("shown", Play.Show("PopUpShop.idleButton"));

        StandardPurchasingModule.TestPurchasePaid("premiumidle");
        // the paid premium idle purchase doubles the idle rate, compared to six decimal places.
        Assert.Equal(2 * _rate, Money("FloorManager.idleMoney"), 6);
        Assert.Equal("hidden", Play.Show("PopUpShop.idleButton"));
        Play.Do("call PopUpShop.BuyMega3");
        // a paid megacoins3 purchase grants 180 coins.
        StandardPurchasingModule.TestPurchasePaid("megacoins3");
        Assert.Equal("\"180\"", Coins());
    }

    [Fact]
    public void IdleCashAfterAwayIsCollectedPlainDoubledForAnAdOrQuadrupledForCoins()
    {
        Play.Start();
        Play.FinishTutorial();
        Play.Do("call GuiManager.SetSpeed25");
        Host.Run(30);
        Play.Do("call GuiManager.BuyFloor");
        Play.Do("quit");
        // the saved time and settings are rewritten after quit, so the restart sees 90 minutes
        // away and 5 mega coins.
        PlayerPrefs.SetString("lastTime", DateTime.Now.AddMinutes(-90).ToBinary().ToString());
        PlayerPrefs.SetString("GeneralSettings", "{\"megaCash\":5,\"prestige\":[0,0,0]}");

        Play.Start(false);
        Assert.Equal("shown", Play.Show("GuiManager.idlePopUp"));
        Assert.StartsWith("\"Time Offline:  1h 30m", Play.Show("PopUpIdle.timeText"));
        Assert.Equal(2 * Money("PopUpIdle._idleBigMoney"), Money("PopUpIdle._doubleBigMoney"), 6);
        Play.Do("call PopUpIdle.CollectDouble");
        Host.Run(1);
        Assert.Equal("shown", Play.Show("PopUpIdle.doublePopUp"));
        Collect("ReturnDouble", "_doubleBigMoney", 1);
        Play.Do("pause");
        // a pause and resume with no time gap must not bring the idle popup back.
        Play.Do("resume");
        Assert.Equal("hidden", Play.Show("GuiManager.idlePopUp"));

        // an ad watched and a purchase tried in between still let a later return show the popup
        Play.Do("call GuiManager.DoublePopUp");
        Play.Do("call PopUpDoubleSpeed.SetDoubleWarpButton");
        Host.Run(1);
        Play.Do("call GuiManager.ShopPopUp");
        Play.Do("call PopUpShop.BuyMega1");
        AwayAndBack();
        Collect("Collect", "_idleBigMoney", 1);
        AwayAndBack();
        Play.Do("call PopUpIdle.CollectTriple");
        Assert.Equal("\"0\"", Coins());
        // CollectTriple spends the 5 coins and then pays twice the doubled sum, which is four
        // times the plain idle sum.
        Collect("ReturnDouble", "_doubleBigMoney", 2);
    }

    [Fact]
    public void WithTheSwitchOnTheEventsReachTheServer()
    {
        int _served = PlayFabClientAPI.playerEvents.Count;
        // the switch is set only around Play.Start, and finally clears it so later tests run
        // without it.
        Environment.SetEnvironmentVariable("PLAYFAB_LOGEVENTS", "1");
        try
        {
            Play.Start();
        }
        finally
        {
            Environment.SetEnvironmentVariable("PLAYFAB_LOGEVENTS", null);
        }
        Play.FinishTutorial();
        Play.Do("call GuiManager.ShopPopUp");
        Play.Do("call PopUpShop.GetFreeMegaCoins");
        Play.Do("call GuiManager.DoublePopUp");
        Play.Do("call PopUpDoubleSpeed.SetTimeWarpTripple");
        Play.Do("call GuiManager.DoublePopUp");
        Play.Do("call PopUpDoubleSpeed.ActivateSignSpinner");
        Host.Run(1);
        string[] _names = PlayFabClientAPI.playerEvents.Skip(_served).Select(e => e.EventName).ToArray();
        // Subset here requires all five names to appear among the events sent to the server.
        Assert.Subset(_names.ToHashSet(), new[] { "main_appStart", "TutorialFinished", "adWatched_megacoins", "spend_megacoins", "adWatched_spinner" }.ToHashSet());
        Assert.Contains(Analytics.events, e => e.name == "adWatched_spinner");
    }
}
