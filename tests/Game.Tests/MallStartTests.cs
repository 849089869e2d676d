/*
 * Follows a new player through commands: the welcome tutorial, tapping through it with
 * Play.FinishTutorial, the first floor's selling and restocking, and a later start that restores
 * floors, cash and the finished tutorial. Play.Start() clears saved prefs, while Play.Start(false)
 * keeps what the earlier run stored.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MallStartTests
{
    [Fact]
    public void FirstStartWelcomesAndALaterStartRestoresTheSave()
    {
        Play.Start();
        Assert.Equal("\"Welcome boss!\nIt's time to get rich!\"", Play.Show("TutorialManager.tutorialText"));
        Assert.Equal("hidden", Play.Show("FloorManager.openMallButton"));
        Play.FinishTutorial();
        // Running at speed 25 for 30 seconds before BuyFloor gives the save a second floor, which
        // the restart shows as 2/20.
        Play.Do("call GuiManager.SetSpeed25");
        Host.Run(30);
        Play.Do("call GuiManager.BuyFloor");
        string _cash = Play.Show("GuiManager.currentCash");
        Play.Do("quit");
        Assert.True(Host.quitRequested);

        Play.Start(false);
        Assert.Equal("\"2/20\"", Play.Show("FloorManager.totalFloorText"));
        Assert.Equal(_cash, Play.Show("GuiManager.currentCash"));
        Assert.Equal("hidden", Play.Show("TutorialManager.tutorialPanel"));
        Assert.Equal("hidden", Play.Show("FloorManager.openMallButton"));

        // a floor keeps the product its save names
        PlayerPrefs.SetString("Mall", PlayerPrefs.GetString("Mall").Replace("\"productID\":1", "\"productID\":3"));
        // The stored Mall text was changed in memory, "productID":1 to 3, before this restart
        // without clearing prefs, so floor 1 must take its product from the save.
        Play.Start(false);
        Assert.Equal("3", Play.Show("FloorManager.allFloors[1].productID"));
    }

    [Fact]
    public void TutorialTapsHireCashierAndDeliveryMan()
    {
        Play.Start();
        Play.Do("click TutorialManager.tutorialPanel");
        Assert.Equal("\"Let's open your mall!\"", Play.Show("TutorialManager.tutorialText"));
        Play.FinishTutorial();
        Assert.Equal("True", Play.Show("FloorManager.hasCashier"));
        Assert.Equal("True", Play.Show("FloorManager.hasElevatorMan"));
        Assert.True(PlayerPrefs.HasKey("TutorialFinished"));
        Assert.Equal("shown", Play.Show("GuiManager.newFloorButton"));
        Assert.Equal("hidden", Play.Show("FloorManager.tutorialCashierButton"));
    }

    [Fact]
    public void CustomersBuyTheElevatorRestocksAndAnEmptyShelfSendsThemAwayAngry()
    {
        Play.Start();
        Play.FinishTutorial();
        FloorBase _floor = FloorManager.Instance.allFloors[0];
        string _cash = Play.Show("GuiManager.currentCash");
        int _sold = 0;
        bool _restocked = false, _angry = false;
        // Over 600 frames each frame compares the shelf count before and after: a drop counts one
        // sale (one per frame, not per unit), a rise marks a restock, and an empty shelf while any
        // customer shows an angry face marks the angry exit.
        for (int i = 0; i < 600; i++)
        {
            int _quantity = _floor.productQuantity;
            Host.RunFrame();
            _sold += _floor.productQuantity < _quantity ? 1 : 0;
            _restocked |= _floor.productQuantity > _quantity;
            _angry |= _floor.productQuantity == 0 && Object.FindObjectsOfType<CustomerBase>().Any(c => c.angryFace.gameObject.activeSelf);
        }
        Assert.True(_sold > 2);
        Assert.True(_restocked);
        Assert.True(_angry);
        Assert.NotEqual(_cash, Play.Show("GuiManager.currentCash"));
    }
}
