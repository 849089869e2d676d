/*
 * Persists and restores game state in PlayerPrefs. Each mall's Mall record is stored as JSON under
 * "Mall" plus the mall string, while general settings, unlocked malls and the sound and music
 * flags are shared by all malls. Booster and cooldown times are stored as DateTime.ToBinary
 * strings, and the Calculate methods turn them into elapsed and remaining minutes. SaveMall first
 * pulls live values from FloorManager and then writes them. CalculateFloors builds estimated
 * per-floor states from the loaded mall, so LoadMall must run before it, and
 * CalculateIdleBonusTime reads boosterTime, so LoadTimeWarpTime should run before that.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using DarkTonic.MasterAudio;

public class SaveGameManager : Singleton<SaveGameManager>
{

    /// <summary>
    /// Wrapper struct that lets JsonUtility write the list of unlocked mall numbers, since
    /// JsonUtility cannot serialize a bare list at top level.
    /// </summary>
    [System.Serializable]
    public struct UnlockedMalls
    {
        public List<int> malls;
    }

    /// <summary>
    /// Saved state of one mall; money is kept as the string produced by the money value's
    /// GetString.
    /// </summary>
    [System.Serializable]
    public struct Mall
    {

        public List<Floor> allFloors;
        /// <summary>
        /// Key/value pairs stand in for a dictionary because JsonUtility does not serialize
        /// dictionaries.
        /// </summary>
        public List<PseudoDictionaryEntry> productsUnlocked;
        public List<int> customersUnlocked;
        public string currentMoney;
        public int elevatorLevel;

        [System.Serializable]
        public struct Floor
        {
            public int floorNumber;
            public int productID;
            public int segmentID;
            public int cashierLevel;
            public int stockLevel;
            public int productLevel;
        }

        [System.Serializable]
        public struct PseudoDictionaryEntry
        {
            public int key;
            public int value;
        }
    }

    public Mall mall;

    [System.Serializable]
    public struct GeneralSettings
    {
        public int megaCash;
        /// <summary>
        /// Prestige counts indexed by the current mall number minus one; LoadMall makes sure the
        /// list has at least three entries.
        /// </summary>
        public List<int> prestige;
    }

    /// <summary>
    /// Estimated state of one floor, produced by CalculateFloors from the saved levels and
    /// FloorManager timings.
    /// </summary>
    [System.Serializable]
    public struct FakeFloor
    {
        public int elevatorInterval;
        public int timeSinceRestock;
        public float stockFill;
        public float minSizeStockCustomer;
        public int stockLevel;
        public int cashierLevel;
        public int comboMultiplier;
        public float realCashDuration;
        public float netCashDuration;
        public int productLevel;
        public int queueLength;
        public float angrycustomers;
        public float angryqueue;
        public float angrynoproduct;
        public int randomCashStart;
    }

    [Header("NEW MALL")]

    public int mallAvailableAfterFloor = 6;

    public GeneralSettings generalSettings;
    public UnlockedMalls unlockedMalls;
    public BigMoney[] unlockMallCost;

    public DateTime gameStarted;
    public DateTime lastTime;
    public TimeSpan idleTime;
    /// <summary>
    /// Idle minutes covered by the time warp booster, set by CalculateIdleBonusTime.
    /// </summary>
    public double idleBonusMinutes;

    public DateTime timeWarpTime;
    public DateTime megaCoinsTime;
    public DateTime megaCoinsTimeFree;
    public DateTime signSpinnerTime;

    public double minutesSinceTimeWarp;
    public double minutesSinceMegaCoins;
    public double minutesSinceMegaCoinsFree;
    public double minutesSinceSignSpinner;
    /// <summary>
    /// Remaining minutes for each timer; these values go negative once a timer has run out.
    /// </summary>
    public double timeWarpLeft;
    public double megaCoinsLeft;
    public double megaCoinsLeftFree;
    public double signSpinnerLeft;

    public List<FakeFloor> allFakeFloors;

    public bool soundEnabled = true;
    public bool musicEnabled = true;
    public BoosterTime boosterTime;

    public void CalculateFloors()
    {
        // Rebuilt from scratch on each call, with one entry per saved floor in floor order.
        allFakeFloors = new List<FakeFloor>();

        int length = Singleton<SaveGameManager>.Instance.mall.allFloors.Count;

        // One full elevator round trip is every floor's ascent plus descent, divided by 100. With
        // 5 floors and ascent and descent of 20 each: (100 + 100) / 100 = 2.
        float ascCycleDuration = (length * Singleton<FloorManager>.Instance.elevatorAscentDuration + length * Singleton<FloorManager>.Instance.elevatorDescentDuration) / 100f;
        float newCustomerDuration = Singleton<FloorManager>.Instance.newCustomerInterval / 100f;
        // Elevator capacity is shared and used up floor by floor from index 0, so higher floors
        // only get what lower floors leave.
        int elevatorCapacityLeft = Singleton<SaveGameManager>.Instance.mall.elevatorLevel;

        for (int i = 0; i < Singleton<SaveGameManager>.Instance.mall.allFloors.Count; i++)
        {

            int stockLevel = Singleton<SaveGameManager>.Instance.mall.allFloors[i].stockLevel;
            int productID = ToolCollection.GetProductIDbyIndex(Singleton<SaveGameManager>.Instance.mall.allFloors[i].segmentID, Singleton<SaveGameManager>.Instance.mall.allFloors[i].productID) - 1;

            // How long ago the elevator passed this floor within the cycle. In the example above,
            // floor 0 gives 2 - 0.2 = 1.8 and a restockFill of 0.9, while floor 4 gives 1.0 and
            // 0.5.
            float timeSinceArrival = ascCycleDuration - (i + 1) * Singleton<FloorManager>.Instance.elevatorAscentDuration / 100f;
            float restockFill = timeSinceArrival / ascCycleDuration;

            float realCashDuration = Singleton<ValueLibrary>.Instance.GetCashierTime(Singleton<SaveGameManager>.Instance.mall.allFloors[i].cashierLevel, productID);
            // Time to serve one customer: cashier time plus hand-out and queue-move times, scaled
            // by 1/100 like the other durations.
            float cashDuration = (realCashDuration + Singleton<FloorManager>.Instance.handOutProductTime + Singleton<FloorManager>.Instance.queueMoveTime) / 100f;
            // Whichever is slower, serving or arriving, decides how often the queue advances.
            float queueInterval = Mathf.Max(cashDuration, newCustomerDuration);
            float intervalsForFullCycle = ascCycleDuration / queueInterval;

            // Despite its name this is a duration: how long a full shelf lasts when one customer
            // leaves per queueInterval.
            float maxPeopleInStock = queueInterval * stockLevel;
            float overdueStockDuration = Mathf.Max(ascCycleDuration - maxPeopleInStock, 0);
            // This equals min(cycle, maxPeopleInStock), so overdueStockSize is the fraction of the
            // cycle the shelf can cover, between 0 and 1 for a non-negative stock.
            float overdueStockInterval = ascCycleDuration - overdueStockDuration;
            float overdueStockSize = overdueStockInterval / ascCycleDuration;

            float maxPeopleNoFill = ascCycleDuration / newCustomerDuration;

            // Customers served per cycle, limited by shelf size, serving rate, arrival rate and
            // remaining elevator capacity. For example, stock 4, 5 intervals, 10 arrivals and
            // capacity 3 give 3.
            float minSizeStockCustomer = Mathf.Min(stockLevel, intervalsForFullCycle, maxPeopleNoFill, elevatorCapacityLeft);
            // The clamp stops a negative limit, such as a negative capacity, from reaching the
            // later formulas.
            if (minSizeStockCustomer < 0)
            {
                minSizeStockCustomer = 0;
            }

            elevatorCapacityLeft -= Mathf.FloorToInt(minSizeStockCustomer);


            float angryCustomerTimeSaved = 1.5f;
            float angryQueueSize = 0;
            float fullIntervalPeopleInStock = minSizeStockCustomer * cashDuration / newCustomerDuration;
            // Queue overflow: customers who arrive during the served customers' cash time, minus
            // those served, minus the margin 3 - 1.5 = 1.5.
            float angryFullStockQueue = fullIntervalPeopleInStock - minSizeStockCustomer - (3 - angryCustomerTimeSaved);
            // A copy is kept because angryFullStockQueue may be overwritten below, while
            // angryQueueSize needs the original value.
            float angryFullStockQueue2 = angryFullStockQueue;

            // Arrivals in a cycle beyond those served, never below zero.
            float overdueStockIntervals = Mathf.Max(maxPeopleNoFill - minSizeStockCustomer, 0);

            //only if an overdue stock is available other customers are nothappy that there is no stock
            float angryNoProduct = 0;
            // Anger over a missing product counts only when a cycle could serve more customers
            // than the shelf holds.
            if (intervalsForFullCycle > stockLevel)
            {
                angryNoProduct = overdueStockIntervals;
            }
            else
            {
                angryNoProduct = 0;
            }


            //no product no angry customer
            if (angryNoProduct == 0)
            {
                // Without missing-product anger, the overdue arrivals are reported as queue anger
                // instead.
                angryFullStockQueue = overdueStockIntervals;
            }

            float descendCycle = ((i + 2) * Singleton<FloorManager>.Instance.customerAscentDuration) / 100f;
            float angryCustomers = Mathf.Min(overdueStockIntervals * (descendCycle / ascCycleDuration), overdueStockIntervals);

            // Customers left waiting: min(original overflow + 3, 3), minus the idle part of the
            // cycle measured in units of queue-move time plus angry-customer time, floored at
            // zero.
            angryQueueSize = Mathf.Max(Mathf.Min(angryFullStockQueue2 + 3f, 3f) - (ascCycleDuration - (minSizeStockCustomer * cashDuration)) / ((Singleton<FloorManager>.Instance.queueMoveTime / 100f) + Singleton<FloorManager>.Instance.angryCustomerTime), 0);

            float angryCustomers2 = Mathf.Min(minSizeStockCustomer * (Singleton<FloorManager>.Instance.customerAscentDuration / 100f) / ascCycleDuration, minSizeStockCustomer);

            // Whole customers only, capped at three.
            int queueLength = Mathf.Min(Mathf.FloorToInt(angryQueueSize), 3);

            // This value carries into the next iteration. The next floor sees arrivals spaced by
            // this floor's queue interval stretched by its shelf coverage, e.g. 0.5 / 0.5 = 1.0,
            // so customers never reach a higher floor faster than the floor below serves them.
            newCustomerDuration = queueInterval / overdueStockSize;

            FakeFloor fakeFloor = new FakeFloor();
            fakeFloor.minSizeStockCustomer = minSizeStockCustomer;
            // Once elevator capacity is used up, the shelf on this floor is shown empty.
            if (elevatorCapacityLeft <= 0)
            {
                fakeFloor.stockFill = 0;
            }
            else
            {
                // Shelf units left after the customers served since the restock: stock 4, 3
                // customers and a restockFill of 0.9 give 4 - ceil(2.7) = 1.
                fakeFloor.stockFill = stockLevel - Mathf.CeilToInt(minSizeStockCustomer * restockFill);
            }

            fakeFloor.queueLength = queueLength;
            fakeFloor.angrycustomers = overdueStockIntervals;
            fakeFloor.angryqueue = angryFullStockQueue;
            fakeFloor.angrynoproduct = angryNoProduct;
            // realCashDuration holds the queue interval, and netCashDuration holds the raw cashier
            // time.
            fakeFloor.realCashDuration = queueInterval;
            fakeFloor.netCashDuration = realCashDuration;
            fakeFloor.stockLevel = Singleton<SaveGameManager>.Instance.mall.allFloors[i].stockLevel;
            fakeFloor.cashierLevel = Singleton<SaveGameManager>.Instance.mall.allFloors[i].cashierLevel;
            // These durations are multiplied back by 100 so the fields use the same units as
            // FloorManager.
            fakeFloor.elevatorInterval = Mathf.RoundToInt(ascCycleDuration * 100f);
            fakeFloor.timeSinceRestock = Mathf.RoundToInt(timeSinceArrival * 100f);
            fakeFloor.productLevel = Singleton<SaveGameManager>.Instance.mall.allFloors[i].productLevel;

            // Levels are clamped to the FloorManager maximums only here; the calculations above
            // used the raw stockLevel.
            if (fakeFloor.cashierLevel > Singleton<FloorManager>.Instance.maxCashierLevels)
            {
                fakeFloor.cashierLevel = Singleton<FloorManager>.Instance.maxCashierLevels;
            }
            if (fakeFloor.stockLevel > Singleton<FloorManager>.Instance.maxShelfLevels)
            {
                fakeFloor.stockLevel = Singleton<FloorManager>.Instance.maxShelfLevels;
            }

            fakeFloor.randomCashStart = 0;
            allFakeFloors.Add(fakeFloor);
        }
    }

    public string GetJson()
    {
        // Only the mall record is serialized; general settings and unlocked malls are written
        // separately.
        return JsonUtility.ToJson(mall);
    }

    public void SaveMall()
    {
        // GetMallData must run first so the JSON reflects the live FloorManager state, not the
        // state last loaded.
        GetMallData();
        SaveUnlockedMalls();
        // The key is "Mall" followed by the current mall string, so each mall keeps its own save.
        PlayerPrefs.SetString("Mall" + SingletonPermanent<GameManager>.Instance.GetMallString(), GetJson());
        SaveGeneralSettings();
    }

    public void SaveGeneralSettings()
    {
        PlayerPrefs.SetString("GeneralSettings", JsonUtility.ToJson(generalSettings));
    }

    public void SaveUnlockedMalls()
    {
        PlayerPrefs.SetString("MallsUnlocked", JsonUtility.ToJson(unlockedMalls));
    }

    public void LoadSettings()
    {
        // The values are written with bool.ToString as "True" or "False", which bool.Parse reads
        // regardless of case; a missing key defaults to enabled.
        soundEnabled = bool.Parse(PlayerPrefs.GetString("Sound", "true"));
        musicEnabled = bool.Parse(PlayerPrefs.GetString("Music", "true"));
        // The sound flag controls the "SFX" bus, and the music flag controls the playlist.
        if (soundEnabled)
        {
            MasterAudio.UnmuteBus("SFX", true);
        }
        else
        {
            MasterAudio.MuteBus("SFX");
        }
        if (musicEnabled)
        {
            MasterAudio.UnmutePlaylist();
        }
        else
        {
            MasterAudio.MutePlaylist();
        }
    }

    public void SaveSettings()
    {
        PlayerPrefs.SetString("Sound", soundEnabled.ToString());
        PlayerPrefs.SetString("Music", musicEnabled.ToString());
    }

    public void LoadUnlocked()
    {
        if (PlayerPrefs.HasKey("MallsUnlocked"))
        {
            unlockedMalls =
                JsonUtility.FromJson<UnlockedMalls>(PlayerPrefs.GetString("MallsUnlocked"));
        }
        else
        {
            // With nothing stored, only mall 1 is unlocked.
            unlockedMalls = new UnlockedMalls();
            unlockedMalls.malls = new List<int>();
            unlockedMalls.malls.Add(1);
        }
    }

    public void LoadMall()
    {
        if (PlayerPrefs.HasKey("GeneralSettings"))
        {
            generalSettings =
                JsonUtility.FromJson<GeneralSettings>(PlayerPrefs.GetString("GeneralSettings"));

            // Prestige is indexed by currentMall - 1, so at least three entries are needed. A
            // shorter list is replaced by three zeros, which drops its old values.
            if (generalSettings.prestige.Count < 3)
            {
                generalSettings.prestige = new List<int> { 0, 0, 0 };
            }
        }
        else
        {
            generalSettings = new GeneralSettings();
            generalSettings.megaCash = 0;
            generalSettings.prestige = new List<int> { 0, 0, 0 };
        }

        if (PlayerPrefs.HasKey("Mall" + SingletonPermanent<GameManager>.Instance.GetMallString()))
        {
            mall =
                JsonUtility.FromJson<Mall>(PlayerPrefs.GetString("Mall" + SingletonPermanent<GameManager>.Instance.GetMallString()));
        }
        else
        {
            // An unsaved mall starts with money "0"; its lists stay null until GetMallData fills
            // them.
            mall = new Mall();
            mall.currentMoney = "0";
        }
    }

    private void GetMallData()
    {
        mall.currentMoney = Singleton<FloorManager>.Instance.currentMoney.GetString();
        mall.elevatorLevel = Singleton<FloorManager>.Instance.elevatorLevel;
        // Each list is built as a new List here rather than sharing the FloorManager collection.
        mall.productsUnlocked = new List<Mall.PseudoDictionaryEntry>(Singleton<FloorManager>.Instance.productsUnlocked.ToArray());
        mall.customersUnlocked = new List<int>(Singleton<FloorManager>.Instance.customersUnlocked.ToArray());
        mall.allFloors = new List<Mall.Floor>();

        for (int i = 0; i < Singleton<FloorManager>.Instance.allFloors.Count; i++)
        {
            Mall.Floor _mallFloor = new Mall.Floor();
            // floorNumber is simply the floor's index in FloorManager.allFloors.
            _mallFloor.floorNumber = i;
            _mallFloor.productID = Singleton<FloorManager>.Instance.allFloors[i].productID;
            _mallFloor.segmentID = Singleton<FloorManager>.Instance.allFloors[i].segmentID;
            _mallFloor.cashierLevel = Singleton<FloorManager>.Instance.allFloors[i].cashierLevel;
            _mallFloor.stockLevel = Singleton<FloorManager>.Instance.allFloors[i].stockLevel;
            _mallFloor.productLevel = Singleton<FloorManager>.Instance.allFloors[i].productLevel;
            mall.allFloors.Add(_mallFloor);
        }
    }

    void Start()
    {
        // Settings load on Start so the audio bus and playlist are muted or unmuted as the scene
        // begins.
        LoadSettings();

    }

    public void SetMegaCoinsTime()
    {
        megaCoinsTime = System.DateTime.Now;
        // megaCoinsTime always updates in memory, but PlayerPrefs is written only when no value
        // exists yet, so LoadMegaCoinTime returns the first stored time.
        if (!PlayerPrefs.HasKey("megaCoinsTime"))
        {
            PlayerPrefs.SetString("megaCoinsTime", megaCoinsTime.ToBinary().ToString());
        }
    }

    public void SetMegaCoinsTimeFree()
    {
        megaCoinsTimeFree = System.DateTime.Now;
        // Same pattern as SetMegaCoinsTime: the memory value updates, and the stored value is
        // written only once.
        if (!PlayerPrefs.HasKey("megaCoinsTimeFree"))
        {
            PlayerPrefs.SetString("megaCoinsTimeFree", megaCoinsTimeFree.ToBinary().ToString());
        }
    }

    public void SetSignSpinnerTime()
    {
        signSpinnerTime = System.DateTime.Now;
        // Time still left pushes the timestamp forward. With a duration of 60 and 20 minutes left,
        // the time is set 20 minutes ahead, and CalculateSignSpinnerTime then reports 60 + 20 = 80
        // minutes left.
        if (signSpinnerLeft > 0)
        {
            signSpinnerTime = signSpinnerTime.AddMinutes(signSpinnerLeft);
        }
        // Stored per mall, as a ToBinary string.
        PlayerPrefs.SetString("signSpinner" + SingletonPermanent<GameManager>.Instance.GetMallString(), signSpinnerTime.ToBinary().ToString());
    }

    public void SetTimeWarpTime(int pDuration, int pSpeed)
    {
        boosterTime = new BoosterTime();
        boosterTime.timestamp = System.DateTime.Now.ToBinary().ToString();
        boosterTime.duration = pDuration;
        boosterTime.factor = pSpeed;
        timeWarpTime = System.DateTime.Now;
        // A booster started while one is still running begins after the remaining minutes, so
        // durations stack instead of overlapping.
        if (PlayerPrefs.HasKey("BOOSTERTIME" + SingletonPermanent<GameManager>.Instance.GetMallString()) && timeWarpLeft > 0)
        {
            boosterTime.timestamp = System.DateTime.Now.AddMinutes(timeWarpLeft).ToBinary().ToString();
            timeWarpTime = System.DateTime.Now.AddMinutes(timeWarpLeft);
        }
        // Duration and factor are stored with the shifted timestamp as one JSON record per mall.
        PlayerPrefs.SetString("BOOSTERTIME" + SingletonPermanent<GameManager>.Instance.GetMallString(), JsonUtility.ToJson(boosterTime));
    }

    public void CalculateTimeWarpTime()
    {
        System.DateTime now = System.DateTime.Now;
        System.TimeSpan difference = now.Subtract(timeWarpTime);
        minutesSinceTimeWarp = difference.TotalMinutes;
        // Goes negative once the booster has run out.
        timeWarpLeft = boosterTime.duration - difference.TotalMinutes;
    }

    public void LoadTimeWarpTime()
    {
        if (PlayerPrefs.HasKey("BOOSTERTIME" + SingletonPermanent<GameManager>.Instance.GetMallString()))
        {
            boosterTime = JsonUtility.FromJson<BoosterTime>(PlayerPrefs.GetString("BOOSTERTIME" + SingletonPermanent<GameManager>.Instance.GetMallString()));
            // The timestamp is stored as ToBinary text, so it is parsed back to a long and then to
            // a DateTime.
            long temp = Convert.ToInt64(boosterTime.timestamp);
            timeWarpTime = DateTime.FromBinary(temp);
        }
    }

    public void LoadSignSpinnerTime()
    {
        if (PlayerPrefs.HasKey("signSpinner" + SingletonPermanent<GameManager>.Instance.GetMallString()))
        {
            long temp = Convert.ToInt64(PlayerPrefs.GetString("signSpinner" + SingletonPermanent<GameManager>.Instance.GetMallString()));
            signSpinnerTime = DateTime.FromBinary(temp);
        }
    }

    public void LoadMegaCoinTime()
    {
        if (PlayerPrefs.HasKey("megaCoinsTime"))
        {
            long temp = Convert.ToInt64(PlayerPrefs.GetString("megaCoinsTime"));
            megaCoinsTime = DateTime.FromBinary(temp);
        }
    }

    public void CalculateMegaCoinTime()
    {
        System.DateTime now = System.DateTime.Now;
        System.TimeSpan difference = now.Subtract(megaCoinsTime);
        minutesSinceMegaCoins = difference.TotalMinutes;
        // Minutes left of the waitTimeMegaCoinsVideo wait; zero or below means the wait is over.
        megaCoinsLeft = Singleton<ValueLibrary>.Instance.mallLibrary.waitTimeMegaCoinsVideo - difference.TotalMinutes;
    }

    public void CalculateSignSpinnerTime()
    {
        System.DateTime now = System.DateTime.Now;
        System.TimeSpan difference = now.Subtract(signSpinnerTime);
        minutesSinceSignSpinner = difference.TotalMinutes;
        // Measured from signSpinnerTime, which SetSignSpinnerTime may have moved into the future.
        signSpinnerLeft = Singleton<ValueLibrary>.Instance.mallLibrary.signSpinnerDuration - difference.TotalMinutes;
    }

    public void LoadMegaCoinTimeFree()
    {
        if (PlayerPrefs.HasKey("megaCoinsTimeFree"))
        {
            long temp = Convert.ToInt64(PlayerPrefs.GetString("megaCoinsTimeFree"));
            megaCoinsTimeFree = DateTime.FromBinary(temp);
        }
    }

    public void CalculateMegaCoinTimeFree()
    {
        System.DateTime now = System.DateTime.Now;
        System.TimeSpan difference = now.Subtract(megaCoinsTimeFree);
        minutesSinceMegaCoinsFree = difference.TotalMinutes;
        megaCoinsLeftFree = Singleton<ValueLibrary>.Instance.mallLibrary.waitTimeMegaCoins - difference.TotalMinutes;
    }

    public float GetPrestigeMultiplicator()
    {
        // With prestige 2 and a prestigeAdd of 0.5, the multiplier is 1 + 2 × 0.5 = 2.
        return 1 + generalSettings.prestige[SingletonPermanent<GameManager>.Instance.currentMall - 1] * Singleton<ValueLibrary>.Instance.mallLibrary.prestigeAdd;
    }

    public int GetPrestige()
    {
        return generalSettings.prestige[SingletonPermanent<GameManager>.Instance.currentMall - 1];
    }

    public void IncreaseAndSavePrestige()
    {
        // Saved at once, because prestige lives in the shared general settings rather than in the
        // mall record.
        generalSettings.prestige[SingletonPermanent<GameManager>.Instance.currentMall - 1] += 1;
        SaveGeneralSettings();
    }

    public void SaveGame()
    {
        Singleton<SaveGameManager>.Instance.SaveMall();

        //Set sessionLength
        System.DateTime now = System.DateTime.Now;
        System.TimeSpan difference = now.Subtract(gameStarted);
        // Session length is stored as TimeSpan text. The per-mall lastTime is what
        // CalculateIdleTime and CalculateIdleBonusTime read later.
        PlayerPrefs.SetString("sessionLength", difference.ToString());
        PlayerPrefs.SetString("lastTime" + SingletonPermanent<GameManager>.Instance.GetMallString(), System.DateTime.Now.ToBinary().ToString());
    }

    public void CalculateIdleTime()
    {
        // Without a saved lastTime the default is now, so idleTime comes out close to zero.
        long temp = Convert.ToInt64(PlayerPrefs.GetString("lastTime" + SingletonPermanent<GameManager>.Instance.GetMallString(), System.DateTime.Now.ToBinary().ToString()));
        lastTime = DateTime.FromBinary(temp);
        System.DateTime now = System.DateTime.Now;
        idleTime = now.Subtract(lastTime);
    }

    public void CalculateIdleBonusTime()
    {
        // Only a mall that has had a booster gets a bonus; otherwise idleBonusMinutes keeps its
        // previous value.
        if (PlayerPrefs.HasKey("BOOSTERTIME" + SingletonPermanent<GameManager>.Instance.GetMallString()))
        {

            idleBonusMinutes = 0;

            long temp = Convert.ToInt64(PlayerPrefs.GetString("lastTime" + SingletonPermanent<GameManager>.Instance.GetMallString(), System.DateTime.Now.ToBinary().ToString()));
            DateTime lastTimeXXX;
            System.DateTime now = System.DateTime.Now;
            lastTimeXXX = DateTime.FromBinary(temp);

            long temp2 = Convert.ToInt64(boosterTime.timestamp);
            DateTime boosterEnd = DateTime.FromBinary(temp2);
            double simulatedMinutes = Singleton<ValueLibrary>.Instance.mallLibrary.timeWarpDuration;


            // The booster end is its start plus the library timeWarpDuration, not the stored
            // boosterTime.duration.
            boosterEnd = boosterEnd.AddMinutes(simulatedMinutes);
            System.TimeSpan difference = boosterEnd.Subtract(lastTimeXXX);
            System.TimeSpan realDifference = now.Subtract(lastTimeXXX);
            // Only the booster time after the last save counts. A booster ending 30 minutes after
            // the save, with 90 minutes away, gives min(30, 90) = 30, which is then capped at
            // timeWarpDuration. A booster that ended before the save gives a negative value.
            idleBonusMinutes = Math.Min(difference.TotalMinutes, realDifference.TotalMinutes);

            idleBonusMinutes = Math.Min(idleBonusMinutes, Singleton<ValueLibrary>.Instance.mallLibrary.timeWarpDuration);
        }
    }
}
