using System;
using UnityEngine;

// The balance data of a mall and the cost/time curves built on it.
// Times are in simulation steps (100 steps = 1 second), durations of boosts and waits in minutes.
// Products are numbered 0..19 (segment * 4 + product); every cash curve scales with the product's sell price.
public class ValueLibrary : Singleton<ValueLibrary>
{
    [Serializable]
    public class FloorValues
    {
        public string costNextFloor;
        public BigMoney productBuyCostBig;
    }

    [Serializable]
    public class CustomerValues
    {
        public BigMoney customerBuyCostBig;
    }

    [Serializable]
    public class ProductSellCost
    {
        public string[] sellCosts;

        public BigMoney GetBigMoneyValue(int pProduct)
        {
            BigMoney _value = new BigMoney();
            _value.CreateFromString(sellCosts[pProduct]);
            return _value;
        }
    }

    [Serializable]
    public class MallLibrary
    {
        public int productLevelStetchFactor = 75;
        public float productTime = 3f;
        public float timereductionElevator = 0.04f;
        public float prestigeAdd = 0.5f;

        public int idleCashMultiplier = 2;
        public float idleMoneyFraction = 0.25f;

        public int freeMegaCoinsStart = 2;
        public int freeMegaCoinsAdd = 1;
        public int freeMegaCoinsMax = 5;
        public int waitTimeMegaCoins = 120;
        public int waitTimeMegaCoinsVideo = 15;
        public int signSpinnerDuration = 10;
        public int timeWarpDuration = 5;

        // allFloorValues[i]: the next floor's cost while the mall has i + 1 floors; the unlock cost of product i + 1
        public FloorValues[] allFloorValues = new FloorValues[]
        {
            new FloorValues { costNextFloor = "40", productBuyCostBig = Money("80") },
            new FloorValues { costNextFloor = "120", productBuyCostBig = Money("240") },
            new FloorValues { costNextFloor = "350", productBuyCostBig = Money("700") },
            new FloorValues { costNextFloor = "1000", productBuyCostBig = Money("2000") },
            new FloorValues { costNextFloor = "3000", productBuyCostBig = Money("6000") },
            new FloorValues { costNextFloor = "9000", productBuyCostBig = Money("18000") },
            new FloorValues { costNextFloor = "27000", productBuyCostBig = Money("54000") },
            new FloorValues { costNextFloor = "80000", productBuyCostBig = Money("160000") },
            new FloorValues { costNextFloor = "250000", productBuyCostBig = Money("500000") },
            new FloorValues { costNextFloor = "750000", productBuyCostBig = Money("1.5e6") },
            new FloorValues { costNextFloor = "2.2e6", productBuyCostBig = Money("4.4e6") },
            new FloorValues { costNextFloor = "6.5e6", productBuyCostBig = Money("1.3e7") },
            new FloorValues { costNextFloor = "2e7", productBuyCostBig = Money("4e7") },
            new FloorValues { costNextFloor = "6e7", productBuyCostBig = Money("1.2e8") },
            new FloorValues { costNextFloor = "1.8e8", productBuyCostBig = Money("3.6e8") },
            new FloorValues { costNextFloor = "5.5e8", productBuyCostBig = Money("1.1e9") },
            new FloorValues { costNextFloor = "1.6e9", productBuyCostBig = Money("3.2e9") },
            new FloorValues { costNextFloor = "5e9", productBuyCostBig = Money("1e10") },
            new FloorValues { costNextFloor = "1.5e10", productBuyCostBig = Money("3e10") },
            new FloorValues { costNextFloor = "4.5e10", productBuyCostBig = Money("9e10") }
        };

        // one customer group per product segment; the first one is there from the start
        public CustomerValues[] allCustomerValues = new CustomerValues[]
        {
            new CustomerValues { customerBuyCostBig = Money("0") },
            new CustomerValues { customerBuyCostBig = Money("2000") },
            new CustomerValues { customerBuyCostBig = Money("160000") },
            new CustomerValues { customerBuyCostBig = Money("1.3e7") },
            new CustomerValues { customerBuyCostBig = Money("1.1e9") }
        };

        // the price of each product at level 0, per segment
        public ProductSellCost[] productSellCost = new ProductSellCost[]
        {
            new ProductSellCost { sellCosts = new string[] { "1", "2", "4", "8" } },
            new ProductSellCost { sellCosts = new string[] { "16", "32", "64", "128" } },
            new ProductSellCost { sellCosts = new string[] { "250", "500", "1000", "2000" } },
            new ProductSellCost { sellCosts = new string[] { "4000", "8000", "16000", "32000" } },
            new ProductSellCost { sellCosts = new string[] { "65000", "130000", "260000", "520000" } }
        };
    }

    public MallLibrary mallLibrary = new MallLibrary();

    private const double megaUpgradePriceFactor = 3;
    private const double productLevelCostFactor = 4;
    private const double productLevelCostGrowth = 1.07;
    private const double cashierTimeFactor = 0.99;
    private const double cashierLevelCostFactor = 6;
    private const double cashierLevelCostGrowth = 1.08;
    private const double stockLevelCostFactor = 5;
    private const double stockLevelCostGrowth = 1.1;
    private const double elevatorLevelCostStart = 8;
    private const double elevatorLevelCostGrowth = 1.2;
    private const int megaCoinsPerMegaUpgrade = 5;
    private const int megaCoinsPerFloor = 5;

    // PRODUCT

    // sell price: level 0 sells for the product's sell cost, every level adds that much again, every mega upgrade triples it
    public BigMoney GetProductCost(int pLevel, int pProductNumber, int pMegaUpgrade)
    {
        return GetSellCost(pProductNumber, (pLevel + 1) * Math.Pow(megaUpgradePriceFactor, pMegaUpgrade));
    }

    // cost of going from pLevel to pLevel + 1
    public BigMoney GetProductLevelCost(int pLevel, int pProductNumber)
    {
        return GetSellCost(pProductNumber, productLevelCostFactor * Math.Pow(productLevelCostGrowth, pLevel));
    }

    // mega coins for the mega upgrade due at the next multiple of productLevelStetchFactor
    public int GetProductMegaUpgrade(int pLevel, int pProductNumber)
    {
        int _tier = Mathf.Max(1, Mathf.CeilToInt(pLevel / (float)mallLibrary.productLevelStetchFactor));
        return megaCoinsPerMegaUpgrade * _tier;
    }

    // CASHIER

    // steps a sale takes: productTime at level 1, 1% less each level, never below FloorManager.minCashierTime
    public int GetCashierTime(int pLevel, int pProductNumber)
    {
        int _time = Mathf.RoundToInt((float)(mallLibrary.productTime * 100 * Math.Pow(cashierTimeFactor, pLevel - 1)));
        return Mathf.Max(_time, Singleton<FloorManager>.Instance.minCashierTime);
    }

    // cost of going from pLevel to pLevel + 1
    public BigMoney GetCashierLevelCost(int pLevel, int pProductNumber)
    {
        return GetSellCost(pProductNumber, CashierFactor(pLevel));
    }

    // cost of the next pCount levels (levels past the maximum cost nothing)
    public BigMoney GetCashierLevelCostMulti(int pLevel, int pProductNumber, int pCount)
    {
        double _factor = 0;
        for (int i = pLevel; i < pLevel + pCount && i < Singleton<FloorManager>.Instance.maxCashierLevels; i++)
        {
            _factor += CashierFactor(i);
        }
        return GetSellCost(pProductNumber, _factor);
    }

    // as many levels as the cash buys while the cashier still gets faster; pCount gets their number
    // (0 when not even one is affordable: then the cost of one level is returned)
    public BigMoney GetCashierLevelCostMax(int pLevel, int pProductNumber, ref int pCount)
    {
        BigMoney _money = Singleton<FloorManager>.Instance.currentMoney;
        double _factor = 0;
        pCount = 0;
        for (int i = pLevel; i < Singleton<FloorManager>.Instance.maxCashierLevels; i++)
        {
            if (GetCashierTime(i, pProductNumber) <= Singleton<FloorManager>.Instance.minCashierTime)
            {
                break;
            }
            if (!_money.IsGreaterOrEqual(GetSellCost(pProductNumber, _factor + CashierFactor(i))))
            {
                break;
            }
            _factor += CashierFactor(i);
            pCount++;
        }
        if (pCount == 0)
        {
            return GetCashierLevelCost(pLevel, pProductNumber);
        }
        return GetSellCost(pProductNumber, _factor);
    }

    // STOCK (pLevel is the stock level - 1)

    // cost of going from stock level pLevel + 1 to pLevel + 2
    public BigMoney GetStockLevelCost(int pLevel, int pProductNumber)
    {
        return GetSellCost(pProductNumber, StockFactor(pLevel));
    }

    // cost of the next pCount levels (levels past the maximum cost nothing)
    public BigMoney GetStockLevelCostMulti(int pLevel, int pProductNumber, int pCount)
    {
        double _factor = 0;
        for (int i = pLevel; i < pLevel + pCount && i + 1 < Singleton<FloorManager>.Instance.maxShelfLevels; i++)
        {
            _factor += StockFactor(i);
        }
        return GetSellCost(pProductNumber, _factor);
    }

    // as many levels as the cash buys up to the maximum; pCount gets their number
    // (0 when not even one is affordable: then the cost of one level is returned, or nothing at the maximum)
    public BigMoney GetStockLevelCostMax(int pLevel, int pProductNumber, ref int pCount)
    {
        BigMoney _money = Singleton<FloorManager>.Instance.currentMoney;
        double _factor = 0;
        pCount = 0;
        for (int i = pLevel; i + 1 < Singleton<FloorManager>.Instance.maxShelfLevels; i++)
        {
            if (!_money.IsGreaterOrEqual(GetSellCost(pProductNumber, _factor + StockFactor(i))))
            {
                break;
            }
            _factor += StockFactor(i);
            pCount++;
        }
        if (pCount == 0)
        {
            return GetStockLevelCostMulti(pLevel, pProductNumber, 1);
        }
        return GetSellCost(pProductNumber, _factor);
    }

    // ELEVATOR (its level is also its capacity)

    public BigMoney GetElevatorLevelCost(int pLevel)
    {
        BigMoney _cost = new BigMoney();
        _cost.CreateFromString("1");
        _cost.Multiply(elevatorLevelCostStart * Math.Pow(elevatorLevelCostGrowth, pLevel - 1));
        return _cost;
    }

    // steps for one floor up; ascent and descent together get timereductionElevator seconds faster each level (at most 350 steps)
    public int GetElevatorAscentDuration(int pLevel)
    {
        int _start = Singleton<FloorManager>.Instance.elevatorAscentDurationStart;
        int _total = _start + Singleton<FloorManager>.Instance.elevatorDescentDurationStart;
        return _start - Mathf.RoundToInt(ElevatorReduction(pLevel) * _start / (float)_total);
    }

    // steps for one floor down
    public int GetElevatorDescentDuration(int pLevel)
    {
        int _start = Singleton<FloorManager>.Instance.elevatorAscentDurationStart;
        int _reduction = ElevatorReduction(pLevel) - (_start - GetElevatorAscentDuration(pLevel));
        return Singleton<FloorManager>.Instance.elevatorDescentDurationStart - _reduction;
    }

    // FLOORS

    // mega coins for the next floor while the mall has pFloorCount floors
    public int GetNewFloorCostMegaCoins(int pFloorCount)
    {
        return megaCoinsPerFloor * pFloorCount;
    }

    private int ElevatorReduction(int pLevel)
    {
        return Mathf.Min((pLevel - 1) * Mathf.RoundToInt(mallLibrary.timereductionElevator * 100f), 350);
    }

    private double CashierFactor(int pLevel)
    {
        return cashierLevelCostFactor * Math.Pow(cashierLevelCostGrowth, pLevel - 1);
    }

    private double StockFactor(int pLevel)
    {
        return stockLevelCostFactor * Math.Pow(stockLevelCostGrowth, pLevel);
    }

    private BigMoney GetSellCost(int pProductNumber, double pFactor)
    {
        BigMoney _cost = mallLibrary.productSellCost[pProductNumber / 4].GetBigMoneyValue(pProductNumber % 4);
        _cost.Multiply(pFactor);
        return _cost;
    }

    private static BigMoney Money(string pValue)
    {
        BigMoney _money = new BigMoney();
        _money.CreateFromString(pValue);
        return _money;
    }
}
