/*
 * Checks game classes directly rather than through commands: BigMoney's arithmetic and short
 * strings, ValueLibrary's multi-level and maximum costs against single levels, PolyLine positions,
 * and which singletons survive a scene reload. The tests that need the running game call
 * Play.Start first, which resets Host, clears saved prefs and runs scene 0 for seven seconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The rules of the game's own classes that were missing: money, the balance curves, paths, singletons.
public class CoreTests
{
    static BigMoney Money(string pValue)
    {
        BigMoney _money = new BigMoney();
        _money.CreateFromString(pValue);
        return _money;
    }

    [Fact]
    public void BigMoneyAddsSubtractsComparesAndSavesLargeAmounts()
    {
        BigMoney _cash = Money("999");
        _cash.Add(Money("2"));
        // 999 + 2 = 1001, which the short form gives with three significant digits as 1.00K; times
        // 1e12 it is 1.001e15, written 1.00aa.
        Assert.Equal("1.00K", _cash.GetNumberString());
        _cash.Multiply(1e12);
        Assert.Equal("1.00aa", _cash.GetNumberString());
        Assert.Equal(_cash.GetString(), Money(_cash.GetString()).GetString());
        Assert.True(_cash.IsGreater(Money("1e14")) && !Money("1e14").IsGreaterOrEqual(_cash));
        _cash.Sub(Money("1e20"));
        Assert.Equal("0", _cash.GetNumberString());
        Assert.Equal("12.5", Money("12.5").GetNumberString());
        Assert.Equal("12", Money("12.5").GetNumberString(false));
    }

    [Fact]
    public void MultiAndMaxCostsAgreeWithSingleLevelsAndCashierTimeStopsAtTheMinimum()
    {
        Play.Start();
        ValueLibrary _values = ValueLibrary.Instance;
        // Five single costs, levels 3 to 7 with the second argument held at 2, must add up to the
        // multi cost of five levels from level 3.
        BigMoney _sum = _values.GetCashierLevelCost(3, 2);
        for (int i = 4; i < 8; i++)
        {
            _sum.Add(_values.GetCashierLevelCost(i, 2));
        }
        Assert.Equal(_sum.GetNumberString(), _values.GetCashierLevelCostMulti(3, 2, 5).GetNumberString());

        FloorManager.Instance.currentMoney = Money(_sum.GetString());
        int _count = 0;
        Assert.Equal(_sum.GetNumberString(), _values.GetCashierLevelCostMax(3, 2, ref _count).GetNumberString());
        Assert.Equal(5, _count);
        int _stockCount = 0;
        BigMoney _stock = _values.GetStockLevelCostMax(0, 2, ref _stockCount);
        Assert.Equal(_stock.GetNumberString(), _values.GetStockLevelCostMulti(0, 2, _stockCount).GetNumberString());

        Assert.True(_values.GetCashierTime(2, 0) < _values.GetCashierTime(1, 0));
        Assert.Equal(FloorManager.Instance.minCashierTime, _values.GetCashierTime(FloorManager.Instance.maxCashierLevels, 0));
        Assert.True(_values.GetElevatorAscentDuration(10) < _values.GetElevatorAscentDuration(1));
    }

    [Fact]
    public void PathGivesThePointAtAShareOfItsLength()
    {
        PolyLine _path = new PolyLine();
        _path._points = new Vector3[] { new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(10, 30, 0) };
        // The path is 10 + 30 = 40 long, so half is 20: the whole first segment and 10 up the
        // second, giving (10, 10, 0); a share above 1 stays at the last point.
        Assert.Equal(new Vector3(10, 10, 0), _path.GetPointOnPathPercent(0.5f));
        Assert.Equal(new Vector3(10, 30, 0), _path.GetPointOnPathPercent(1.5f));
    }

    [Fact]
    public void SingletonsFindTheNewSceneAfterAReload()
    {
        Play.Start();
        GuiManager _old = GuiManager.Instance;
        GameManager _game = GameManager.Instance;
        // LoadScene only hands the request to Host.RequestScene, so a frame is run before the old
        // GuiManager can count as gone while GameManager stays the same object.
        SceneManager.LoadScene(1);
        Host.RunFrame();
        Assert.True(_old == null);
        Assert.NotNull(GuiManager.Instance);
        Assert.Same(_game, GameManager.Instance);
    }
}
