/*
 * Xunit tests of floors, the cashier, shelf, product, elevator and customer upgrades, starting
 * from saved states. Play.StartSaved takes the cash as a string, then a mega coin count and saved
 * floors, as the 12 − 5 = 7 coin check shows for the coin count. Each test buys an upgrade, checks
 * the shown price, level and remaining cash, and then checks that a purchase it can't afford
 * changes nothing or opens the shop.
 */
using UnityEngine;
using Xunit;

public class UpgradeTests
{
    [Fact]
    public void NewFloorForCashCostsTheShownPriceAndNothingWhenShort()
    {
        Play.StartSaved("100");
        Assert.Equal("\"40\"", Play.Show("GuiManager.newFloorCost"));
        Play.Do("click GuiManager.newFloorButton");
        Assert.Equal("\"2/20\"", Play.Show("FloorManager.totalFloorText"));
        Assert.Equal("\"60\"", Play.Show("GuiManager.currentCash"));
        Assert.Equal("\"120\"", Play.Show("GuiManager.newFloorCost"));
        // with 60 cash against a cost of 120 the buy changes neither the floor count nor the cash.
        Play.Do("call GuiManager.BuyFloor");
        Assert.Equal("\"2/20\"", Play.Show("FloorManager.totalFloorText"));
        Assert.Equal("\"60\"", Play.Show("GuiManager.currentCash"));
    }

    [Fact]
    public void NewFloorForMegaCoinsSpendsThemAndOpensTheShopWhenShort()
    {
        Play.StartSaved("0", 12);
        Assert.Equal("\"5\"", Play.Show("GuiManager.newFloorCostMegaCoins"));
        // 12 coins pay the cost of 5, leaving 7, and the next floor costs 10.
        Play.Do("call GuiManager.BuyFloorCoins");
        Assert.Equal("\"2/20\"", Play.Show("FloorManager.totalFloorText"));
        Assert.Equal("\"7\"", Play.Show("GuiManager.megaCoinsText"));
        Assert.Equal("\"10\"", Play.Show("GuiManager.newFloorCostMegaCoins"));
        Assert.Equal("hidden", Play.Show("GuiManager.shopPopUp"));
        // 7 coins can't cover 10, so the shop opens and the floor count and coins stay as they
        // were.
        Play.Do("call GuiManager.BuyFloorCoins");
        Assert.Equal("shown", Play.Show("GuiManager.shopPopUp"));
        Assert.Equal("\"2/20\"", Play.Show("FloorManager.totalFloorText"));
        Assert.Equal("\"7\"", Play.Show("GuiManager.megaCoinsText"));
    }

    [Fact]
    public void FloorFiveOpensTheNextSegmentWithItsProductAndCustomers()
    {
        // four saved floors, so the next buy makes the fifth floor.
        Play.StartSaved("3000", 0, Play.Floor(0), Play.Floor(1), Play.Floor(2), Play.Floor(3));
        Assert.Equal("2 items", Play.Show("FloorManager.customerPool"));
        Play.Do("call GuiManager.BuyFloor");
        Assert.Equal("\"5/20\"", Play.Show("FloorManager.totalFloorText"));
        Assert.Equal("1", Play.Show("FloorManager.allFloors[4].segmentID"));
        // floor five gets segment 1, and the customer pool grows from 2 to 4.
        Assert.Equal("4 items", Play.Show("FloorManager.customerPool"));
        Host.Run(1.5f);
        Assert.Equal("\"Fashion 1\"", Play.Show("NotificationProduct.productName"));
    }

    [Fact]
    public void UpgradePopUpsOpenOneByOneAsTheTutorialStepsAllow()
    {
        Play.Start();
        Play.FinishTutorial();
        Play.Do("call GuiManager.SetSpeed25");
        // 20 seconds at speed 25 runs the game on before speed returns to 1 for the clicks.
        Host.Run(20);
        Play.Do("call GuiManager.SetSpeed1");
        Play.Do("click FloorManager.allFloors[0].cashierSign");
        // the cashier sign is the last tutorial step, so clicking it first opens nothing.
        Assert.Equal("hidden", Play.Show("GuiManager.cashierPopUp"));
        string[] _steps = { "FloorManager.allFloors[0].productButton", "FloorManager.allFloors[0].stockButton", "GuiManager.elevatorButton", "FloorManager.allFloors[0].cashierSign" };
        string[] _popUps = { "productLevelPopUp", "shelfPopUp", "elevatorPopUp", "cashierPopUp" };
        for (int i = 0; i < _steps.Length; i++)
        {
            Play.Do("click " + _steps[i]);
            Assert.Equal("shown", Play.Show("GuiManager." + _popUps[i]));
            // each step in order shows its popup and raises the tutorial counter to its 1-based
            // position.
            Assert.Equal((i + 1).ToString(), Play.Show("FloorManager.tutorialCounter"));
            Play.Do("call GuiManager.RemovePopUps");
            // the popups are closed and 5 seconds pass before the next step is tried.
            Host.Run(5);
        }
    }

    [Fact]
    public void CashierSpeedsUpByOneFiveAndAsManyAsTheCashBuys()
    {
        Play.StartSaved("100");
        Host.Run(4.5f);
        Play.Do("click FloorManager.allFloors[0].cashierSign");
        Assert.Equal("\"FLOOR 1\"", Play.Show("PopUpCashier.floorText"));
        Assert.Equal("\"6  SPEED UP\"", Play.Show("PopUpCashier.buttonActiveText"));
        Play.Do("call PopUpCashier.LevelUp");
        Assert.Equal("\"LEVEL 2\"", Play.Show("PopUpCashier.levelText"));
        // the first level costs 6, leaving 94 of the 100 cash.
        Assert.Equal("\"94\"", Play.Show("GuiManager.currentCash"));
        Assert.Equal("297", Play.Show("FloorManager.allFloors[0].cashierDuration"));
        // the sale under way keeps the share it has done: about half of the faster time is left
        Host.Run(0.05f);
        Assert.StartsWith("\"01:", Play.Show("FloorManager.allFloors[0].cashierSign.timeNumber"));
        Play.Do("call MultiLevelContainer.ButtonClickLevel5");
        Play.Do("call PopUpCashier.LevelUp");
        // with level 5 chosen, one LevelUp goes from 2 to 7.
        Assert.Equal("\"LEVEL 7\"", Play.Show("PopUpCashier.levelText"));
        Play.Do("call MultiLevelContainer.ButtonClickLevel25");
        Play.Do("call PopUpCashier.LevelUp");
        // with level 25 chosen, the cash only buys five more levels, so the cashier stops at 12
        // and the button is disabled.
        Assert.Equal("\"LEVEL 12\"", Play.Show("PopUpCashier.levelText"));
        Assert.Equal("shown", Play.Show("PopUpCashier.buttonDisabled"));
        Play.Do("call PopUpCashier.LevelUp");
        // another LevelUp with too little cash leaves the level at 12.
        Assert.Equal("\"LEVEL 12\"", Play.Show("PopUpCashier.levelText"));
    }

    [Fact]
    public void CashierAtItsFastestShowsMaxAndNoButton()
    {
        Play.StartSaved("1e9", 0, Play.Floor(0, 115));
        Play.Do("click FloorManager.allFloors[0].cashierSign");
        Assert.Equal("\"LEVEL MAX\"", Play.Show("PopUpCashier.levelText"));
        Assert.Equal("\"MAX\"", Play.Show("PopUpCashier.levelUpAddText"));
        Assert.Equal("hidden", Play.Show("PopUpCashier.buttonActive"));
        Assert.Equal("hidden", Play.Show("PopUpCashier.buttonDisabled"));
    }

    [Fact]
    public void ShelfGetsMoreSpaceForCash()
    {
        Play.StartSaved("100");
        Play.Do("click FloorManager.allFloors[0].stockButton");
        Assert.Equal("\"5  STOCK UP\"", Play.Show("PopUpShelf.buttonActiveText"));
        Play.Do("call PopUpShelf.LevelUp");
        Assert.Equal("\"STOCK SIZE 2\"", Play.Show("PopUpShelf.shelfSpaceText"));
        // the first stock level costs 5, leaving 95.
        Assert.Equal("\"95\"", Play.Show("GuiManager.currentCash"));
        Assert.Equal("2 items", Play.Show("FloorManager.allFloors[0].productShelfGhost"));
        Play.Do("call MultiLevelContainer.ButtonClickLevel25");
        Play.Do("call PopUpShelf.LevelUp");
        // the 25 level choice stops at size 12, where the cash runs out.
        Assert.Equal("\"STOCK SIZE 12\"", Play.Show("PopUpShelf.shelfSpaceText"));
        Assert.Equal("shown", Play.Show("PopUpShelf.buttonDisabled"));
    }

    [Fact]
    public void ProductRisesForCashAndTakesMegaCoinsAtTheMegaLevel()
    {
        Play.StartSaved("1000", 7, Play.Floor(0, 1, 1, 74));
        Play.Do("click FloorManager.allFloors[0].productButton");
        Assert.Equal("\"LEVEL 74 (BASIC)\"", Play.Show("PopUpProductLevel.levelText"));
        Play.Do("call PopUpProductLevel.LevelUpCash");
        Assert.Equal("\"LEVEL 75 (BASIC)\"", Play.Show("PopUpProductLevel.levelText"));
        Assert.Equal("\"76\"", Play.Show("PopUpProductLevel.costText"));
        // the cash level costs 597.67, taking 1000 down to 402.33.
        Assert.Equal("\"402.33\"", Play.Show("GuiManager.currentCash"));
        // at level 75 the coin container appears, since the next level costs mega coins.
        Assert.Equal("shown", Play.Show("PopUpProductLevel.coinContainer"));
        Play.Do("call PopUpProductLevel.LevelUpCoins");
        Assert.Equal("\"LEVEL 76 (BRONZE)\"", Play.Show("PopUpProductLevel.levelText"));
        Assert.Equal("\"231\"", Play.Show("PopUpProductLevel.costText"));
        // the bronze level costs 5 of the 7 coins.
        Assert.Equal("\"2\"", Play.Show("GuiManager.megaCoinsText"));
        Play.Do("call PopUpProductLevel.LevelUpCoins");
        // 2 coins can't pay for the next level, so the shop opens.
        Assert.Equal("shown", Play.Show("GuiManager.shopPopUp"));
    }

    [Fact]
    public void ElevatorGetsMoreCapacityAndSpeedForCash()
    {
        Play.StartSaved("100");
        Play.Do("click GuiManager.elevatorButton");
        Assert.Equal("\"8  LEVEL UP\"", Play.Show("PopUpElevator.buttonActiveText"));
        Play.Do("call PopUpElevator.LevelUp");
        Assert.Equal("\"2x\"", Play.Show("PopUpElevator.capacityText"));
        Assert.Equal("\"92\"", Play.Show("GuiManager.currentCash"));
        // one level changes the ascent and descent times to 348 and 273.
        Assert.Equal("348", Play.Show("FloorManager.elevatorAscentDuration"));
        Assert.Equal("273", Play.Show("FloorManager.elevatorDescentDuration"));
    }

    [Fact]
    public void UnlockedCustomersComeToTheMall()
    {
        Play.StartSaved("5000");
        Play.Do("call GuiManager.CustomerPopUp");
        Assert.Equal("\"Families\"", Play.Show("CustomerItem[1].customer"));
        Play.Do("call CustomerItem[1].BuyButton");
        // Families cost 2000, leaving 3.00K.
        Assert.Equal("\"3.00K\"", Play.Show("GuiManager.currentCash"));
        Assert.Equal("hidden", Play.Show("CustomerItem[1].buyButton"));
        Play.Do("call CustomerItem[2].BuyButton");
        // the second customer's button stays shown after the call, so no purchase went through.
        Assert.Equal("shown", Play.Show("CustomerItem[2].buyButton"));
        Play.Do("call GuiManager.RemovePopUps");
        Host.Run(30);
        // after 30 seconds a customer whose name starts with "Families" has appeared in the mall.
        Assert.Contains(Object.FindObjectsOfType<CustomerBase>(), c => c.name.StartsWith("Families"));
    }
}
