/*
 * Runs one mall level. On Start it loads the saved mall or builds a fresh one, instantiates the
 * floor prefabs, rebuilds customers who were on the way from the saved simulation, and starts two
 * loops that reschedule themselves: customer spawning and the elevator. Money, elevator level,
 * unlocked products and the customer name pool live on this singleton, and floors, GUI and save
 * code read them through Singleton<FloorManager>.Instance. The elevator climbs one floor per tween
 * through StartElevator, restocking each floor it reaches, then walks back down through
 * DescentElevator. CalculateIdleMoney derives an hourly offline income from floor stats and the
 * elevator round trip, and CreateIdlePop pays it out for elapsed minutes. Update polls the
 * PlayerPrefs timers, and FixedUpdate advances StepManager by stepLength.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using PathologicalGames;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.Analytics;
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;
/// <summary>
/// Code inside the class often reaches its own members through
/// Singleton&lt;FloorManager&gt;.Instance instead of this, so a change to that singleton changes
/// what these methods read.
/// </summary>
public class FloorManager : Singleton<FloorManager> {
    public delegate void UpdateAction();
    public delegate void UpdateActionBool(bool pActive);
    public delegate void UpdateActionFloat(float pFloat);

    /// <summary>
    /// Static events, raised only through the Update* helpers below, which check for null first, so
    /// an event with no subscribers is simply skipped.
    /// </summary>
    public static event UpdateAction MoneyUpdated;
    public static event UpdateAction MegaCoinsUpdated;
    /// <summary>
    /// ElevatorUpdated and CashierUpdated fire only while the tutorial key is absent. The bool is
    /// false when the manual action can be taken right now and true otherwise.
    /// </summary>
    public static event UpdateActionBool ElevatorUpdated;
    /// <summary>
    /// Fired by UpdateElevatorCapacity only when the alert value differs from
    /// elevatorCapacityAlert.
    /// </summary>
    public static event UpdateActionBool ElevatorCapacityUpdated;
    public static event UpdateActionBool CashierUpdated;
    /// <summary>
    /// Fed by the ping-pong LeanTween started in Start, so subscribers get a value that swings 0 to
    /// 1 and back once per second each way.
    /// </summary>
    public static event UpdateActionFloat GlobalPulse;

    /// <summary>
    /// Replaced with a new BigMoney in Start before LoadMall runs, then filled from the saved
    /// string in CreateFloors when a save exists.
    /// </summary>
    public BigMoney currentMoney;
    [HideInInspector]
    public List<FloorBase> allFloors;

    [Header("Prestige")]
    public GameObject prestigeStar;
    public TextMeshPro prestigeNumber;

    [Header("Buttons")]
    public Button openMallButton;
    public TutorialCashierButton tutorialCashierButton;
    public TutorialDeliveryButton tutorialDeliveryButton;

    [Header("PreFabs")]
    public Transform floorPrefab;
    public Transform levelButton;
    public Transform cashButton;
    public Transform cashSign;
    public Transform shelfButton;
    public Transform productButton;
    public Transform productSwap;
    public Transform arrowButton;

    [Header("Anchors")]
    public Transform newFloorButtonAnchor;
    public Transform elevatorButtonAnchor;

    [Header("Graphics")]
    public GameObject signSpinner;
    public GroundFloor groundFloor;
    public Transform topFloor;
    public Transform newFloor;
    public GameObject newCustomerBanner;
    public Transform elevatorPoint;
    public Elevator elevator;
    public DeliveryTruck truck;
    private Stepper floorTextStepper;
    /// <summary>
    /// While climbing, this is the allFloors index of the floor the cab moves to next, with 0
    /// meaning it leaves from the ground. While descending, it is the index of the floor the cab is
    /// at, and -1 means it has reached the ground.
    /// </summary>
    public int currentElevatorFloor;

    /// <summary>
    /// Steps handed to StepManager.MakeStep every FixedUpdate. CheckTimeWarp sets it to the booster
    /// factor while a time warp runs and back to StepManager's normal length otherwise.
    /// </summary>
    public int stepLength = 1;
    /// <summary>
    /// When allFloors.Count reaches this, AddFloor hides both buy buttons and the new-floor
    /// placeholder, and BuyFloor raises prestige if it is enabled.
    /// </summary>
    public int maxFloors = 20;
    /// <summary>
    /// Floor index i sits at local Y (i + 1) * floorHeight, so with 33 the third floor (index 2) is
    /// at 99 and the ground floor at 0.
    /// </summary>
    public float floorHeight = 33f;
    public Material escalatorMaterial, escalatorMaterialBack;
    public Material comboArrowMaterial;


    public TextMeshPro totalFloorText, mallNumber;

    //currency
    public BigMoney newFloorCost;
    public int newFloorCostMegaCoins;

    [Header("Mall Variables")]
    public int newCustomerInterval = 1;
    /// <summary>
    /// Base step count for customer movement. The street walk uses 45% of it, a walk-by 55%, and
    /// the climb to the first floor all of it.
    /// </summary>
    public int customerAscentDuration = 5;
    public int maxCustomersInLine = 10;

    //Elevator
    public int elevatorAscentDurationStart = 350;
    /// <summary>
    /// Steps for one floor-to-floor leg. CalculateElevatorTime overwrites this and
    /// elevatorDescentDuration from ValueLibrary for the current elevatorLevel.
    /// </summary>
    public int elevatorAscentDuration = 1;
    public int elevatorDescentDurationStart = 275;
    public int elevatorDescentDuration = 1;
    /// <summary>
    /// The last alert value sent through ElevatorCapacityUpdated. It is compared against so the
    /// event only fires on a change.
    /// </summary>
    public bool elevatorCapacityAlert = false;
    /// <summary>
    /// Index of the first floor at which the idle-money capacity pool in CalculateIdleMoney was
    /// already used up.
    /// </summary>
    public int elevatorAlertFloor;
    public float elevatorYOffset = 6.1f;
    public int floorCount = 1;

    //Product & Cashier
    public int restockQuanityStart = 1;
    public int maxCashierLevels = 120;
    public int maxShelfLevels = 120;
    public int maxProductLevels = 351;

    //Advances
    public int minCashierTime = 100;

    public int maxElevatorLevels = 100;
    public int handOutProductTime = 50;
    public int queueMoveTime = 75;
    public int angryCustomerTime = 50;
    public int restockTime = 50;
    public int elevatorDoorTime = 50;

    //Upgradeable (idle money)
    public int elevatorLevel = 1;
    /// <summary>
    /// Reset to elevatorLevel when a save loads and whenever the cab is sent back down toward the
    /// ground.
    /// </summary>
    public int elevatorCapacity = 10;
    /// <summary>
    /// CreateIdlePop treats this as an hourly amount. It multiplies by 1/60 and by the whole idle
    /// minutes.
    /// </summary>
    public BigMoney idleMoney;
    public int customerCount;
    public int elevatorCycleCount;
    /// <summary>
    /// True from StartElevator until DescentElevator brings the cab back to the ground. The
    /// tutorial delivery button ignores taps while it is true.
    /// </summary>
    public bool elevatorBuisy;

    //Start-Config
    public bool hasAdvertizement = true;
    public bool hasElevatorMan = true;
    public bool hasCashier = true;
    /// <summary>
    /// Reassigned in StartCustomerLoop with Random.Range(1, customerMax). The int overload excludes
    /// the maximum, so a customerMax of 4 yields 1, 2 or 3.
    /// </summary>
    public int customerNumber = 1;
    public int customerMax = 4;
    public string customerSegment = "A";

    /// <summary>
    /// 1.25 while a sign-spinner boost is running, 1 otherwise. Set by CheckSignSpinner and
    /// CancelSpinner.
    /// </summary>
    public float spinnerMultiplicator = 1f;
    private Stepper escalatorStepper, arrowStepper;
    /// <summary>
    /// Pairs of (segment, product). An entry with product -1 marks a whole segment as unlocked, and
    /// UpdateCustomerPool reads those entries.
    /// </summary>
    public List<SaveGameManager.Mall.PseudoDictionaryEntry> productsUnlocked;      //(category, product)
    public List<int> customersUnlocked;
    [HideInInspector]
    public int tutorialCashCount;
    [HideInInspector]
    public int tutorialStockCount;
    /// <summary>
    /// Set to 6 in Awake once the tutorial key exists. The elevator upgrade popup in mall 1 needs
    /// at least 2.
    /// </summary>
    public int tutorialCounter = 0;

    /// <summary>
    /// Pool object names that can be spawned. Filled from unlocked segments and must hold at least
    /// one name before GetRandomCustomerName is called.
    /// </summary>
    public List<string> customerPool;


    public int comboCount;

    public DateTime installDate;
    /// <summary>
    /// Price of the next elevator level, refreshed by CalculateElevatorTime from ValueLibrary.
    /// </summary>
    public BigMoney currentElevatorCost;
    [HideInInspector]
    public int currentMultiLevelElevator = 0;
    public ParticleSystem buildParticle;

    /// <summary>
    /// Runs before Start, so the GUI buttons are anchored to scene objects before any floor exists.
    /// </summary>
    private void Awake()
    {
        Singleton<GuiManager>.Instance.newFloorButton.GetComponent<UIElementAnchor>().GameAnchorObject = newFloorButtonAnchor.gameObject;
        Singleton<GuiManager>.Instance.newFloorButtonMegaCoins.GetComponent<UIElementAnchor>().GameAnchorObject = newFloorButtonAnchor.gameObject;

        Singleton<GuiManager>.Instance.prestigeButton.GetComponent<UIElementAnchor>().GameAnchorObject = prestigeStar.gameObject;
        Singleton<GuiManager>.Instance.elevatorButton.GetComponent<UIElementAnchor>().GameAnchorObject = elevatorButtonAnchor.gameObject;
        Singleton<GuiManager>.Instance.elevatorButton.GetComponent<ButtonElevator>().InitButton(delegate
        {
            // && binds tighter than ||, so this is "any mall after the first" OR "mall 1 with
            // cashier and elevator man hired, at least one floor, and tutorialCounter at 2 or
            // more".
            if (SingletonPermanent<GameManager>.Instance.currentMall > 1 ||
                Singleton<FloorManager>.Instance.hasCashier && Singleton<FloorManager>.Instance.hasElevatorMan && Singleton<FloorManager>.Instance.allFloors.Count >= 1 && Singleton<FloorManager>.Instance.tutorialCounter >= 2)
            {
                Singleton<GuiManager>.Instance.ElevatorPopUp(delegate
                {
                    LevelUpElevator();
                });
            }
        });

        // Only the presence of the key matters here; its stored value is never read.
        if (PlayerPrefs.HasKey("TutorialFinished"))
        {
            tutorialCounter = 6;
        }
    }

    public void UpdateSwapButtons()
    {
        for(int i = 0; i < allFloors.Count; i++)
        {
             allFloors[i].UpdateSwapButton();
        }
    }
    /// <summary>
    /// Levels up only when there is enough money and the level is below maxElevatorLevels. The
    /// Mathf.Min keeps the level at the cap.
    /// </summary>
    public void LevelUpElevator()
    {
        if (Singleton<FloorManager>.Instance.currentMoney.IsGreaterOrEqual(currentElevatorCost) && Singleton<FloorManager>.Instance.elevatorLevel < Singleton<FloorManager>.Instance.maxElevatorLevels)
        {
            elevatorLevel += 1;
            elevatorCapacity += 1;
            elevatorLevel = Mathf.Min(elevatorLevel, Singleton<FloorManager>.Instance.maxElevatorLevels);
            Singleton<FloorManager>.Instance.currentMoney.Sub(currentElevatorCost);

            // Must run before CalculateIdleMoney, which reads the elevator durations and level
            // that this refreshes. It also sets the price of the following level.
            CalculateElevatorTime();
            Singleton<GuiManager>.Instance.UpdateCash();
            Singleton<FloorManager>.Instance.UpdateMoney();
            CalculateIdleMoney();
            MasterAudio.PlaySound("CelestaUp");
        }
    }

    /// <summary>
    /// Per-frame callback of the pulse tween, forwarding the current value to GlobalPulse
    /// subscribers if there are any.
    /// </summary>
    private void CallGlobalPulse(float pValue)
    {
        if(GlobalPulse != null)
        GlobalPulse(pValue);
    }
    /// <summary>
    /// Booster keys are per mall through the GetMallString suffix. Within the booster's duration,
    /// for example 12 minutes since start of a 30-minute booster, stepLength becomes the booster
    /// factor. Past it, the booster is cancelled and its key removed.
    /// </summary>
    public void CheckTimeWarp()
    {
        if (PlayerPrefs.HasKey("BOOSTERTIME" + SingletonPermanent<GameManager>.Instance.GetMallString()))
        {
            Singleton<SaveGameManager>.Instance.LoadTimeWarpTime();
            Singleton<SaveGameManager>.Instance.CalculateTimeWarpTime();

            if (Singleton<SaveGameManager>.Instance.minutesSinceTimeWarp < Singleton<SaveGameManager>.Instance.boosterTime.duration)
            {
                Singleton<FloorManager>.Instance.stepLength = Singleton<SaveGameManager>.Instance.boosterTime.factor;
            }
            else
            {
                CancelTimeWarp();
            }
        }
        else
        {
            Singleton<FloorManager>.Instance.stepLength = Singleton<StepManager>.Instance.normalStepLength;
        }
    }
    /// <summary>
    /// Same pattern as CheckTimeWarp for the sign spinner, using the library duration and switching
    /// the multiplier between 1.25 and 1.
    /// </summary>
    public void CheckSignSpinner()
    {
        if (PlayerPrefs.HasKey("signSpinner" + SingletonPermanent<GameManager>.Instance.GetMallString()))
        {
            Singleton<SaveGameManager>.Instance.LoadSignSpinnerTime();
            Singleton<SaveGameManager>.Instance.CalculateSignSpinnerTime();

            if (Singleton<SaveGameManager>.Instance.minutesSinceSignSpinner < Singleton<ValueLibrary>.Instance.mallLibrary.signSpinnerDuration)
            {
                this.spinnerMultiplicator = 1.25f;
            }
            else
            {
                CancelSpinner();
            }
        }
        else
        {
            this.spinnerMultiplicator = 1f;
        }
    }
    private void CancelSpinner()
    {
        this.spinnerMultiplicator = 1f;
        // Removing the key is what makes Update hide the spinner UI from the next frame on.
        PlayerPrefs.DeleteKey("signSpinner" + SingletonPermanent<GameManager>.Instance.GetMallString());
    }

    /// <summary>
    /// Hides the countdown, restores the fast-forward outline, drops stepLength back to normal and
    /// deletes the per-mall key, so Update stops showing the booster.
    /// </summary>
    private void CancelTimeWarp()
    {
        Singleton<GuiManager>.Instance.timeWarpLeftText.gameObject.SetActive(false);
        Singleton<GuiManager>.Instance.fastForeWard.gameObject.SetActive(false);
        Singleton<GuiManager>.Instance.ffOutline.gameObject.SetActive(true);
        Singleton<FloorManager>.Instance.stepLength = Singleton<StepManager>.Instance.normalStepLength;
        PlayerPrefs.DeleteKey("BOOSTERTIME" + SingletonPermanent<GameManager>.Instance.GetMallString());
    }

    /// <summary>
    /// Runs the manual tutorial only in mall 1, with first prestige entry 0, and while the tutorial
    /// key is absent. Start calls it after CreateFloors because it uses allFloors[0].
    /// </summary>
    void CheckTutorial()
    {
        if (!PlayerPrefs.HasKey("TutorialFinished") && SingletonPermanent<GameManager>.Instance.currentMall == 1 && Singleton<SaveGameManager>.Instance.generalSettings.prestige[0] == 0)
        {
            Singleton<TutorialManager>.Instance.MakeTutorial(new string[2] { "Welcome boss!\nIt's time to get rich!", "Let's open your mall!"}, delegate 
            {
                groundFloor.entranceDoor.doorOutline.SetActive(true);
                openMallButton.gameObject.SetActive(true);
            });
            Singleton<GuiManager>.Instance.newFloorButton.SetActive(false);


            allFloors[0].SetCashierOutline(false);
            allFloors[0].cashRegisterOutline.SetActive(false);

            elevator.SetDeliveryGuyOutline(false);
            elevator.deliveryBoxOutline.SetActive(false);

            // A tap counts only when a ready customer waits, the cashier is idle and the floor has
            // product. Tap 1 serves. Tap 2 also moves the button onto the cashier outline and
            // relabels it to hire. Tap 3 hires through BuyCashier, hides the button, and still
            // starts that serve.
            tutorialCashierButton.InitButton(delegate 
            {
                if (this.allFloors[0].customersInQueue.Count > 0 && !this.allFloors[0].cashierBuisy && this.allFloors[0].customersInQueue[0].customerReady && this.allFloors[0].productQuantity > 0)
                {
                    tutorialCashCount++;
                    if (tutorialCashCount == 2)
                    {
                        allFloors[0].cashRegisterOutline.SetActive(false);
                        tutorialCashierButton.GetComponent<UIElementAnchor>().GameAnchorObject = allFloors[0].cashierOutlineSprite;
                        tutorialCashierButton.GetComponent<UIElementAnchor>().offset = new Vector3(0, 10, 0);
                        tutorialCashierButton.signText.text = "HIRE<br>CASHIER";
                    }
                    if (tutorialCashCount > 2)
                    {
                        BuyCashier();
                        tutorialCashierButton.gameObject.SetActive(false);
                    }
                    allFloors[0].StartCashier();
                }
            });

            // Same three-tap pattern for deliveries. The third tap calls BuyElevator, which also
            // finishes the tutorial, before StartElevator runs the delivery.
            tutorialDeliveryButton.InitButton(delegate 
            {
                if (!Singleton<FloorManager>.Instance.elevatorBuisy)
                {
                    tutorialStockCount++;
                    if (tutorialStockCount == 2)
                    {
                        elevator.deliveryBoxOutline.SetActive(false);
                        tutorialDeliveryButton.GetComponent<UIElementAnchor>().GameAnchorObject = elevator.deliveryGuyOutline;
                        tutorialDeliveryButton.GetComponent<UIElementAnchor>().offset = new Vector3(-2, 0, 0);
                        tutorialDeliveryButton.signText.text = "HIRE<br>DELIVERY<br>MAN";
                    }
                    if (tutorialStockCount > 2)
                    {
                        BuyElevator();
                        tutorialDeliveryButton.gameObject.SetActive(false);
                    }
                    StartElevator();
                }
            });
        }
    }

    /// <summary>
    /// For each customer group index i, adds its names when segment i is unlocked, meaning the (i,
    /// -1) entry exists. The Contains check means repeated calls never add a name twice.
    /// </summary>
    public void UpdateCustomerPool()
    {
        for(int i = 0; i < ContentManager.Instance.customers.Count; i++)
        {
            if (ToolCollection.ContainsKeyValue(productsUnlocked, i, -1))
            {
                for(int j = 0; j < ContentManager.Instance.customers[i].customers.Count; j++)
                {
                    if (!customerPool.Contains(ContentManager.Instance.customers[i].customers[j].name))
                    {
                        customerPool.Add(ContentManager.Instance.customers[i].customers[j].name);
                    }
                }
            }
        }
    }
    public string GetRandomCustomerName()
    {
        // The int overload of Random.Range excludes the upper bound, so every index 0..Count-1 can
        // be picked.
        return customerPool[UnityEngine.Random.Range(0, customerPool.Count)];
    }
    
    /// <summary>
    /// Order matters here: currentMoney and customerPool must exist before CreateFloors fills them,
    /// and floors must exist before CheckTutorial, InitPopUps and StartCustomerLoop, which use
    /// allFloors[0] or the pool.
    /// </summary>
    private void Start()
    {
        SingletonPermanent<GameManager>.Instance.switchMalls = false;
        mallNumber.text = "Mall " + SingletonPermanent<GameManager>.Instance.currentMall.ToString();
        currentMoney = new BigMoney();
        Singleton<SaveGameManager>.Instance.LoadMall();

        Singleton<SaveGameManager>.Instance.LoadUnlocked();
        SingletonPermanent<GameManager>.Instance.LoadPremium();

        customerPool = new List<string>();
        // Cancels any tween already on this object before starting the pulse, so only one pulse
        // tween drives GlobalPulse.
        LeanTween.cancel(gameObject);
		LeanTween.value (gameObject, CallGlobalPulse, 0f, 1f, 1f).setLoopPingPong().setEase(LeanTweenType.linear);
        SingletonPermanent<GameManager>.Instance.appStartUp = false;
        if (PlayerPrefs.HasKey("TutorialFinished"))
        {
            hasAdvertizement = true;
            hasElevatorMan = true;
            hasCashier = true;
            groundFloor.entranceDoor.OpenDirect();
            openMallButton.gameObject.SetActive(false);
            tutorialCashierButton.gameObject.SetActive(false);
            tutorialDeliveryButton.gameObject.SetActive(false);
            groundFloor.entranceDoor.doorOutline.SetActive(false);
        }
        // A 225-step stepper that scrolls the escalator texture horizontally by its linear
        // completion fraction, so the offset runs from 0 to 1 across each 225 steps.
        escalatorStepper = new Stepper(225, true, null, delegate
        {
            escalatorMaterial.SetTextureOffset("_MainTex", new Vector2(escalatorStepper.GetPercentComplete(LeanTweenType.linear), 0));
        },0,0);
        CreateFloors();
        CheckTutorial();
        InitPopUps();
        StartCustomerLoop();
        // Replaced before CalculateElevatorTime assigns the real price for the loaded
        // elevatorLevel.
        currentElevatorCost = new BigMoney();
        CalculateElevatorTime();
        elevator.SetOnStart(elevatorPoint);
        UpdateMoney();
        UpdateMegaCoins();
        UpdateElevator();
        UpdateCashier();
        Singleton<GuiManager>.Instance.UpdateCash();
        // The open-mall listener is attached only while advertising is off. Its tap turns it on,
        // opens the door and hides the button, and from then on new customers enter instead of
        // walking by.
        if (!hasAdvertizement)
        {
            openMallButton.onClick.AddListener(delegate
            {
                groundFloor.entranceDoor.doorOutline.SetActive(false);
                hasAdvertizement = true;
                groundFloor.entranceDoor.Init(50, false);
                openMallButton.gameObject.SetActive(false);
            });
        }
        // With a hired elevator man the automatic delivery loop starts at once. Otherwise the
        // ground doors are opened and deliveries wait for the tutorial button.
        if (hasElevatorMan)
        {
            StartElevator();
            elevator.SetDeliveryGuy(true);
        }
        else
        {
            groundFloor.elevatorDoors.OpenDirect();
            elevator.SetDeliveryGuy(false);
        }
        Singleton<GuiManager>.Instance.UpdateGuiButtons();
        CreateIdlePop();
        UpdateSwapButtons();

        // Fired only while GameManager's mainAppStartFired flag is false, and the flag is then
        // set, so later Starts skip it.
        if (!SingletonPermanent<GameManager>.Instance.mainAppStartFired)
        {
            Singleton<GameStateManager>.Instance.MainAppStart();
            SingletonPermanent<GameManager>.Instance.mainAppStartFired = true;
        }
        // The prestige star shows only when prestige is enabled and the saved prestige count is
        // above zero.
        if (Singleton<SaveGameManager>.Instance.GetPrestige() == 0 || !SingletonPermanent<GameManager>.Instance.prestigeEnabled)
        {
            prestigeStar.gameObject.SetActive(false);
        }
        else
        {
            prestigeStar.gameObject.SetActive(true);
            prestigeNumber.text = Singleton<SaveGameManager>.Instance.GetPrestige().ToString();
        }
    }

    /// <summary>
    /// Joins the global product ID of each floor with commas, bottom floor first. For example,
    /// three floors give "a,b,c". With no floors it returns an empty string.
    /// </summary>
    public string GetFloorConfig()
    {
        string result = string.Empty;
        for (int i = 0; i < allFloors.Count; i++)
        {
            int productID = ToolCollection.GetProductIDbyIndex(allFloors[i].segmentID, allFloors[i].productID);   
            result += productID;
            if (i < allFloors.Count -1)
            {
                result += ",";
            }
        }
        return result;
    }
    /// <summary>
    /// Sums stockLevel over all floors. GetProductCount and GetCashierCount do the same for their
    /// levels, and each returns 0 with no floors.
    /// </summary>
    public int GetShelfCount()
    {
        int result = 0;
        for (int i = 0; i < allFloors.Count; i++)
        {
            result += allFloors[i].stockLevel;
        }
        return result;
    }
    public int GetProductCount()
    {
        int result = 0;
        for (int i = 0; i < allFloors.Count; i++)
        {
            result += allFloors[i].productLevel;
        }
        return result;
    }
    public int GetCashierCount()
    {
        int result = 0;
        for (int i = 0; i < allFloors.Count; i++)
        {
            result += allFloors[i].cashierLevel;
        }
        return result;
    }
    /// <summary>
    /// Only the first floor's cashier is switched on, because the tutorial runs on that floor
    /// alone.
    /// </summary>
    public void BuyCashier()
    {
        this.hasCashier = true;
        allFloors[0].SetCashier(true);
        allFloors[0].SetCashierOutline(false);
        this.UpdateMoney();
    }
    /// <summary>
    /// Hiring the delivery man is the tutorial's last step, so this also calls FinishTutorials.
    /// </summary>
    public void BuyElevator()
    {
        this.hasElevatorMan = true;
        elevator.SetDeliveryGuy(true);
        elevator.SetDeliveryGuyOutline(false);
        FinishTutorials();
        this.UpdateMoney();
    }
    
    /// <summary>
    /// Sends a PlayFab event only when logging is enabled, and its result is only logged. Setting
    /// the PlayerPrefs key is what Start, Awake and the Update* helpers check from then on.
    /// </summary>
    public void FinishTutorials()
    {
        if (SingletonPermanent<PlayFabManager>.Instance.logEventToPlayFab)
        {
            WriteClientPlayerEventRequest r = new WriteClientPlayerEventRequest();
            r.EventName = "TutorialFinished";

            PlayFabClientAPI.WritePlayerEvent(r, result =>
            {
                Debug.Log("Success");
            }, error => { Debug.LogError(error.GenerateErrorReport()); }, null, null);
        }
        PlayerPrefs.SetString("TutorialFinished", "true");
        Singleton<GuiManager>.Instance.newFloorButton.SetActive(true);
        Analytics.CustomEvent("TutorialFinished");
        this.UpdateMoney();
        Singleton<GuiManager>.Instance.UpdateGuiButtons();
        CalculateIdleMoney();
    }
    /// <summary>
    /// The idle popup appears only when a per-mall lastTime exists, the tutorial is done, no ad is
    /// showing, the mall has more than one floor and over one minute has passed. Booster and
    /// spinner states are rechecked either way.
    /// </summary>
    public void CreateIdlePop()
    {
        Singleton<SaveGameManager>.Instance.CalculateIdleTime();
        Singleton<SaveGameManager>.Instance.LoadTimeWarpTime();
        Singleton<SaveGameManager>.Instance.LoadMegaCoinTime();
        Singleton<SaveGameManager>.Instance.LoadMegaCoinTimeFree();

        if (PlayerPrefs.HasKey("lastTime" + SingletonPermanent<GameManager>.Instance.GetMallString())
            && PlayerPrefs.HasKey("TutorialFinished") && !SingletonPermanent<AdsManager>.Instance.isShowingAds && Singleton<FloorManager>.Instance.allFloors.Count > 1 && Singleton<SaveGameManager>.Instance.idleTime.TotalMinutes > 1)
        {   
            Singleton<GuiManager>.Instance.RemovePopUps();
            // Recomputed first so the payout uses the current floors and elevator, not a stale
            // rate.
            CalculateIdleMoney();
            BigMoney bonusModifier = new BigMoney();
            string idleTimeString = ToolCollection.ToReadableString(Singleton<SaveGameManager>.Instance.idleTime);
            BigMoney idleAmount = new BigMoney();
            // Copied through its string form so the multiplications below change only the copy and
            // leave idleMoney as it is.
            idleAmount.CreateFromString(this.idleMoney.GetString());
            // Hourly rate divided by 60 times whole idle minutes. For example, 600 per hour over
            // 95.4 minutes gives 10 times 95, which is 950.
            idleAmount.Multiply(0.016666666666666666);
            idleAmount.Multiply(Math.Round(Singleton<SaveGameManager>.Instance.idleTime.TotalMinutes));
            
            if (PlayerPrefs.HasKey("BOOSTERTIME" + SingletonPermanent<GameManager>.Instance.GetMallString()))
            {
                // While a booster key exists, the booster minutes within the idle span earn a
                // second share at the same per-minute rate. Otherwise bonusModifier stays as
                // constructed.
                Singleton<SaveGameManager>.Instance.CalculateIdleBonusTime();
                bonusModifier.CreateFromString(this.idleMoney.GetString());
                bonusModifier.Multiply(0.016666666666666666);
                bonusModifier.Multiply(Math.Round(Singleton<SaveGameManager>.Instance.idleBonusMinutes));
            }
            BigMoney idleBonusModifier = new BigMoney();
            idleBonusModifier.CreateFromString(idleAmount.GetString());
            idleBonusModifier.Add(bonusModifier);

            // The base-plus-bonus total times the library's idle cash multiplier. The popup gets
            // the plain amount and this multiplied one as its two payout choices.
            BigMoney idleBonusSubscription = new BigMoney();
            idleBonusSubscription.CreateFromString(idleBonusModifier.GetString());
            idleBonusSubscription.Multiply(Singleton<ValueLibrary>.Instance.mallLibrary.idleCashMultiplier);
            
            Singleton<GuiManager>.Instance.IdlePopUp(idleTimeString, "<sprite=0>" + idleAmount.GetNumberString(), "<sprite=0>" + bonusModifier.GetNumberString(), "<sprite=0>" + idleBonusModifier.GetNumberString(), "<sprite=0>" + idleBonusSubscription.GetNumberString(), idleAmount, idleBonusSubscription);
        }
        CheckTimeWarp();
        CheckSignSpinner();
    }

    /// <summary>
    /// Binds the product popup to the first floor, so CreateFloors must have built at least one
    /// floor before this runs.
    /// </summary>
    void InitPopUps()
    {
        Singleton<GuiManager>.Instance.productPopUp.GetComponent<PopUpProduct>()._floor = allFloors[0];
        Singleton<GuiManager>.Instance.productPopUp.GetComponent<PopUpProduct>().CreatePopUp();
        Singleton<GuiManager>.Instance.productPopUp.GetComponent<PopUpProduct>().UpdatePopUp();
        Singleton<GuiManager>.Instance.customerPopUp.GetComponent<CustomerPopUp>().CreatePopUp();
        Singleton<GuiManager>.Instance.customerPopUp.GetComponent<CustomerPopUp>().UpdatePopUp();
    }
    /// <summary>
    /// With a saved mall and a finished tutorial it restores the saved state. Otherwise it starts
    /// fresh with segment 0 and product 0 unlocked and floorCount default floors. Both paths end by
    /// recomputing levels, elevator times and idle money.
    /// </summary>
    void CreateFloors()
    {
        if (PlayerPrefs.HasKey("Mall" + SingletonPermanent<GameManager>.Instance.GetMallString()) && PlayerPrefs.HasKey("TutorialFinished"))
        {
            this.productsUnlocked = new List<SaveGameManager.Mall.PseudoDictionaryEntry>(Singleton<SaveGameManager>.Instance.mall.productsUnlocked.ToArray());
            this.customersUnlocked = new List<int>(Singleton<SaveGameManager>.Instance.mall.customersUnlocked.ToArray());
            UpdateCustomerPool();
            // Fills allFakeFloors, the simulated per-floor state used below. Its indices line up
            // with mall.allFloors.
            Singleton<SaveGameManager>.Instance.CalculateFloors();
            currentMoney.CreateFromString(Singleton<SaveGameManager>.Instance.mall.currentMoney);
            this.elevatorLevel = Mathf.Max(1, Singleton<SaveGameManager>.Instance.mall.elevatorLevel);
            // Capacity is reset to the level, not read from the save.
            this.elevatorCapacity = this.elevatorLevel;
            for (int i = 0; i < Singleton<SaveGameManager>.Instance.mall.allFloors.Count; i++)
            {
                this.AddFloor(Singleton<SaveGameManager>.Instance.allFakeFloors[i].queueLength, Singleton<SaveGameManager>.Instance.allFakeFloors[i].stockLevel, Singleton<SaveGameManager>.Instance.allFakeFloors[i].cashierLevel, Singleton<SaveGameManager>.Instance.allFakeFloors[i].productLevel, Mathf.CeilToInt(Singleton<SaveGameManager>.Instance.allFakeFloors[i].stockFill), Singleton<SaveGameManager>.Instance.allFakeFloors[i].randomCashStart, Singleton<SaveGameManager>.Instance.mall.allFloors[i].productID, Singleton<SaveGameManager>.Instance.mall.allFloors[i].segmentID);
            }
            for (int i = 0; i < Singleton<SaveGameManager>.Instance.mall.allFloors.Count; i++)
            {
                // Rebuilds customers still climbing. They are spaced cashInterval steps apart from
                // cashStart, and only those starting before the ascent ends are kept. For example,
                // cashStart 1, interval 2, ascent 5 and 4 customers give starts 1 and 3; 5 is not
                // below 5.
                int ascentDuration = this.customerAscentDuration;
                int customerAmount = Mathf.RoundToInt(Singleton<SaveGameManager>.Instance.allFakeFloors[i].minSizeStockCustomer);
                int cashInterval = Mathf.RoundToInt(Singleton<SaveGameManager>.Instance.allFakeFloors[i].netCashDuration * 100);
                int cashStart = Singleton<SaveGameManager>.Instance.allFakeFloors[i].randomCashStart;
                for (int j = 0; j < customerAmount; j++)
                {
                    int tempNumber = cashStart + (j) * cashInterval;
                    if (tempNumber < ascentDuration)
                    {
                        this.allFloors[i].AddAscendingCustomer(tempNumber);
                    }
                }
            }

            for (int i = 0; i < Singleton<SaveGameManager>.Instance.mall.allFloors.Count; i++)
            {
                if (Singleton<SaveGameManager>.Instance.allFakeFloors[i].angrycustomers > 0)
                {
                    // Rebuilds angry customers going down. The window is (i+2) ascents, and the
                    // spacing is the time since restock over angry+1. For i 0, ascent 5, time 9
                    // and 2 angry: window 10, interval 3, and the int division 10/3 gives 3
                    // customers at steps 3, 6 and 9.
                    int descentWindow = (i + 2) * Singleton<FloorManager>.Instance.customerAscentDuration;
                    int descentInterval = Mathf.RoundToInt(Singleton<SaveGameManager>.Instance.allFakeFloors[i].timeSinceRestock / (Singleton<SaveGameManager>.Instance.allFakeFloors[i].angrycustomers + 1));
                    int descentCount = Mathf.RoundToInt(descentWindow / descentInterval);
                    for (int j = 0; j < descentCount; j++)
                    {
                        this.allFloors[i].AddDescendingCustomerProduct((j + 1) * descentInterval);
                    }
                }
            }
            // Refills the street. For ascent 5 and interval 1, round(7.25) gives 7 customers and
            // walkDuration is floor(2.25), so 2. Starts 1 and 2 are still walking; 3 to 7 are
            // already climbing, offset by startStep minus 2.
            int streetDuration = Mathf.RoundToInt(Singleton<FloorManager>.Instance.customerAscentDuration * 1.45f);
            int spawnInterval = Singleton<FloorManager>.Instance.newCustomerInterval;
            int streetCustomers = Mathf.FloorToInt(streetDuration / spawnInterval);
            for (int i = 0; i < streetCustomers; i++)
            {
                Transform newObject = PoolManager.Pools["Assets"].Spawn(GetRandomCustomerName());
                CustomerBase cus = newObject.gameObject.GetComponent<CustomerBase>();
                cus.SetMood(CUSTOMERMOOD.HAPPY);
                int startStep = (i + 1) * spawnInterval;
                int walkDuration = Mathf.FloorToInt(Singleton<FloorManager>.Instance.customerAscentDuration * 0.45f);
                if (startStep <= walkDuration)
                {
                    cus.SetSortingLayer("Street");
                    cus.Walk(walkDuration, groundFloor.walkingPath01, delegate
                    {
                        if (hasAdvertizement)
                        {
                            CustomerEnter(cus);
                        }
                        else
                        {
                            CustomerWalkBy(cus);
                        }

                    }, startStep);
                }
                else { 
                    cus.AscentCustomer(Mathf.FloorToInt(Singleton<FloorManager>.Instance.customerAscentDuration), groundFloor.customerEntryPath, allFloors[0], startStep - walkDuration);
                    cus.SetSortingLayer("Customer");
                }          
            }
        }
        else
        {
            // A fresh mall unlocks segment 0 as a whole, through the -1 entry, and its first
            // product before the floors are built.
            this.productsUnlocked = new List<SaveGameManager.Mall.PseudoDictionaryEntry>();
            ToolCollection.Add(productsUnlocked, 0, -1);
            ToolCollection.Add(productsUnlocked, 0, 0);
            UpdateCustomerPool();
            for (int i = 0; i < this.floorCount; i++)
            {
                this.AddFloor();
            }
        }
        // Runs for both paths so each floor's cashier, shelf and product values match its levels.
        for (int i = 0; i < allFloors.Count; i++)
        {
            allFloors[i].CalculateCashierLevel();
            allFloors[i].CalculateShelfLevel();
            allFloors[i].CalculateProductLevel();
        }
        this.CalculateElevatorTime();
        // Forcing true first makes the call below a change, so subscribers receive false on load.
        this.elevatorCapacityAlert = true;
        this.UpdateElevatorCapacity(false);
        UpdateSwapButtons();
        this.CalculateIdleMoney();
        this.UpdateMoney();
    }
    public void UpdateAllCashiers()
    {
        for (int i = 0; i < this.allFloors.Count; i++)
        {
            this.allFloors[i].CalculateCashierLevel();
            this.allFloors[i].UpdateCashierSign();
        }
    }

    private void Update()
    {
        // Escape opens the quit popup only when no other popup is showing.
        if(Input.GetKeyDown(KeyCode.Escape) && !Singleton<GuiManager>.Instance.showingPopUp)
        {
            Singleton<GuiManager>.Instance.QuitPopUp();
        }
        Singleton<GuiManager>.Instance.SetPremiumIdle(SingletonPermanent<GameManager>.Instance.premiumIdle);
        Singleton<GuiManager>.Instance.SetPremiumLive(SingletonPermanent<GameManager>.Instance.premiumLive);
        // Polled every frame. While the per-mall spinner key exists the spinner and its mm:ss
        // countdown show. Once the elapsed minutes pass the library duration, the key is deleted
        // and the next frame hides them.
        if (PlayerPrefs.HasKey("signSpinner" + SingletonPermanent<GameManager>.Instance.GetMallString()))
        {
            Singleton<SaveGameManager>.Instance.LoadSignSpinnerTime();
            Singleton<SaveGameManager>.Instance.CalculateSignSpinnerTime();
            Singleton<FloorManager>.Instance.signSpinner.gameObject.SetActive(true);
            Singleton<GuiManager>.Instance.spinnerContainer.gameObject.SetActive(true);
            Singleton<GuiManager>.Instance.spinnerTime.gameObject.SetActive(true);
            TimeSpan timeLeft = TimeSpan.FromMinutes(Singleton<SaveGameManager>.Instance.signSpinnerLeft);
            Singleton<GuiManager>.Instance.spinnerTime.text = string.Format("{0:D2}:{1:D2}", timeLeft.Minutes, timeLeft.Seconds);
            if (Singleton<SaveGameManager>.Instance.minutesSinceSignSpinner > Singleton<ValueLibrary>.Instance.mallLibrary.signSpinnerDuration)
            {
                CancelSpinner();
            }
        }
        else
        {
            Singleton<FloorManager>.Instance.signSpinner.gameObject.SetActive(false);
            Singleton<GuiManager>.Instance.spinnerContainer.gameObject.SetActive(false);
            Singleton<GuiManager>.Instance.spinnerTime.gameObject.SetActive(false);
        }
        // Same per-frame polling for the time-warp booster. It shows the factor and the remaining
        // time, and CancelTimeWarp runs once the duration has passed.
        if (PlayerPrefs.HasKey("BOOSTERTIME" + SingletonPermanent<GameManager>.Instance.GetMallString()))
        {
            Singleton<SaveGameManager>.Instance.LoadTimeWarpTime();
            Singleton<SaveGameManager>.Instance.CalculateTimeWarpTime();
            Singleton<GuiManager>.Instance.timeWarpLeftText.gameObject.SetActive(true);
            Singleton<GuiManager>.Instance.fastForeWard.gameObject.SetActive(true);
            Singleton<GuiManager>.Instance.timeWarpFactorText.text = "x" + Singleton<SaveGameManager>.Instance.boosterTime.factor;
            Singleton<GuiManager>.Instance.ffOutline.gameObject.SetActive(false);
            TimeSpan timeLeft = TimeSpan.FromMinutes(Singleton<SaveGameManager>.Instance.timeWarpLeft);
            Singleton<GuiManager>.Instance.timeWarpLeftText.text = string.Format("{0:D2}:{1:D2}", timeLeft.Minutes, timeLeft.Seconds);

            if (Singleton<SaveGameManager>.Instance.minutesSinceTimeWarp > Singleton<SaveGameManager>.Instance.boosterTime.duration)
            {
                CancelTimeWarp();
            }
        }
        // With no free-coin timer stored the shop is highlighted. While it runs, CheckFree shows
        // the wait and deletes the key at zero, so the highlight returns on the next frame.
        if (!PlayerPrefs.HasKey("megaCoinsTimeFree"))
        {
            SetShopButtonActive();
        }
        else
        {
            CheckFree();
        }
    }

    void SetShopButtonActive()
    {
        Singleton<GuiManager>.Instance.shopOutline.SetActive(true);
        Singleton<GuiManager>.Instance.shopFlare.SetActive(true);
        Singleton<GuiManager>.Instance.shopWaitTimeContainer.SetActive(false);
    }
    void CheckFree()
    {
        Singleton<GuiManager>.Instance.shopOutline.SetActive(false);
        Singleton<GuiManager>.Instance.shopFlare.SetActive(false);
        Singleton<GuiManager>.Instance.shopWaitTimeContainer.SetActive(true);
        Singleton<SaveGameManager>.Instance.CalculateMegaCoinTimeFree();
        TimeSpan timeLeft = TimeSpan.FromMinutes(Singleton<SaveGameManager>.Instance.megaCoinsLeftFree);

        Singleton<GuiManager>.Instance.shopWaitTime.text = ToolCollection.ToReadableString(timeLeft, false);
        if (Singleton<SaveGameManager>.Instance.megaCoinsLeftFree <= 0)
        {
            PlayerPrefs.DeleteKey("megaCoinsTimeFree");
        }
    }

    /// <summary>
    /// Same countdown as CheckFree, but for the megaCoinsTime timer and its key.
    /// </summary>
    void CheckVideo()
    {
        Singleton<GuiManager>.Instance.shopOutline.SetActive(false);
        Singleton<GuiManager>.Instance.shopFlare.SetActive(false);
        Singleton<GuiManager>.Instance.shopWaitTimeContainer.SetActive(true);
        Singleton<SaveGameManager>.Instance.CalculateMegaCoinTime();
        TimeSpan timeLeft = TimeSpan.FromMinutes(Singleton<SaveGameManager>.Instance.megaCoinsLeft);

        Singleton<GuiManager>.Instance.shopWaitTime.text = ToolCollection.ToReadableString(timeLeft);

        if (Singleton<SaveGameManager>.Instance.megaCoinsLeft <= 0)
        {
            PlayerPrefs.DeleteKey("megaCoinsTime");
        }
    }

    private void FixedUpdate()
    {
        // Game time moves stepLength steps per physics tick, so a booster factor of 2 runs every
        // Stepper-driven timer twice as fast.
        Singleton<StepManager>.Instance.MakeStep(this.stepLength);
    }

    /// <summary>
    /// Refreshes the upgrade price and both per-floor travel times for the current elevatorLevel,
    /// and updates the level label.
    /// </summary>
    public void CalculateElevatorTime()
    {
         currentElevatorCost = Singleton<ValueLibrary>.Instance.GetElevatorLevelCost(Singleton<FloorManager>.Instance.elevatorLevel);
         elevatorAscentDuration = Singleton<ValueLibrary>.Instance.GetElevatorAscentDuration(Singleton<FloorManager>.Instance.elevatorLevel);
         elevatorDescentDuration = Singleton<ValueLibrary>.Instance.GetElevatorDescentDuration(Singleton<FloorManager>.Instance.elevatorLevel);
        Singleton<ElevatorButtonHelper>.Instance.levelText.text = "LEVEL " + elevatorLevel;
    }
    /// <summary>
    /// A round trip takes floors times (ascent + descent) / 100. Each floor sells the least of its
    /// stock, what its cashier can serve in that time, what arrives, and the remaining capacity.
    /// Income is price times that, per round trip, scaled to an hour.
    /// </summary>
    public void CalculateIdleMoney()
    {
        int floorsToIterate = this.allFloors.Count;
        float networkDuration = ((float)floorsToIterate * this.elevatorAscentDuration) / 100;
        networkDuration += ((float)floorsToIterate * this.elevatorDescentDuration) / 100;
        BigMoney oldIdle = new BigMoney();
        if (this.idleMoney != null)
        {
            oldIdle.CreateFromString(this.idleMoney.GetString());
        }
        this.idleMoney = new BigMoney();
        this.idleMoney.CreateFromString("0");
        // Capacity pool shared by all floors, bottom first. Each floor's sales are taken from it,
        // so upper floors get what is left.
        float pool = (float)this.elevatorLevel;
        float newCustomerIntervalTemp = ((float)this.newCustomerInterval / 100);
        bool capacityAlert = false;
        
        for (int i = 0; i < floorsToIterate; i++)
        {
            // Records the first floor reached with the pool already empty. capacityAlert then
            // stays true for the rest of the loop.
            if (pool <= 0 && !capacityAlert)
            {
                this.elevatorAlertFloor = i;
            }
            if (pool <= 0)
            {
                capacityAlert = true;
            }
            //Cash in
            int stock = this.allFloors[i].stockLevel;
            float cashTempDuration = this.allFloors[i].cashierDuration;

            // Per-customer service time in the /100 unit. For example, cashier 100, hand-out 50
            // and queue 75 give 2.25. The arrival gap is used instead when it is longer.
            float tempDuration = (cashTempDuration + this.handOutProductTime + this.queueMoveTime) / 100;
            float actualCustTime = Mathf.Max(tempDuration, newCustomerIntervalTemp);
            float floorCustomers = networkDuration / actualCustTime;
            float costDuration = actualCustTime * stock;
            float sellCost = Mathf.Max(networkDuration - costDuration, 0);
            float sellCost2 = networkDuration - sellCost;
            float percentFull = sellCost2 / networkDuration;
            float newIdle = networkDuration / newCustomerIntervalTemp;
            // For example, with a round trip of 4, service 2.25, stock 3, a gap of 0.01 and pool
            // 5: min(3, 1.78, 400, 5) is 1.78 sold, and the pool drops to 3.22.
            float newProduction = Mathf.Min(new float[4] { stock, floorCustomers, newIdle, pool });
            if (newProduction < 0)
            {
                newProduction = 0;
            }
            pool -= newProduction;
            if (newProduction == 0)
            {
                newCustomerIntervalTemp = 0;
            }
            else
            {
                // The next floor up can only receive customers at this floor's sell rate: 4 / 1.78
                // gives a gap of 2.25.
                newCustomerIntervalTemp = networkDuration / newProduction;
            }
            BigMoney tempCash = new BigMoney();
            tempCash.CreateFromString(this.allFloors[i].currentPrice.GetString());
            tempCash.Multiply(newProduction);
            // Income counts only once both the cashier and the elevator man are hired. Before that
            // idleMoney stays 0.
            if (this.hasCashier && this.hasElevatorMan)
                this.idleMoney.Add(tempCash);

        }
        this.UpdateElevatorCapacity(capacityAlert);
        if (SingletonPermanent<GameManager>.Instance.premiumIdle)
        {
            // Scales per-round-trip income to 7200 with premium idle or 3600 otherwise, times the
            // library fraction, then divides by the round-trip time.
            this.idleMoney.Multiply(7200 * (double)Singleton<ValueLibrary>.Instance.mallLibrary.idleMoneyFraction);
        }
        else
        {
            this.idleMoney.Multiply(3600 * (double)Singleton<ValueLibrary>.Instance.mallLibrary.idleMoneyFraction);
        }
        this.idleMoney.Multiply(1 / networkDuration);
        // Compares with the previous rate so the GUI can show a higher, lower or same trend. On
        // the first call the old value is a fresh BigMoney.
        IDLETREND idleTrend = IDLETREND.SAME;
        if (this.idleMoney.IsGreater(oldIdle))
        {
            idleTrend = IDLETREND.HIGHER;
        }
        else if (oldIdle.IsGreater(this.idleMoney))
        {
            idleTrend = IDLETREND.LOWER;
        }
        Singleton<GuiManager>.Instance.UpdateIdleCash(idleTrend);
    }
    public void UpdateMoney()
    {
        if(MoneyUpdated != null)
        {
            MoneyUpdated();
        }
    }
    public void UpdateMegaCoins()
    {
        if(MegaCoinsUpdated != null)
        {
            MegaCoinsUpdated();
        }
    }
    public void UpdateCashier()
    {
        // Tutorial-only. Active is false exactly when floor 0 has a waiting customer, an idle
        // cashier and product on the shelf, meaning a manual serve is possible.
        if(CashierUpdated != null &&!PlayerPrefs.HasKey("TutorialFinished"))
        {
            bool active;
            if (this.allFloors[0].customersInQueue.Count > 0 && !this.allFloors[0].cashierBuisy && this.allFloors[0].productShelf.Count > 0)
                active = false;
            else
                active = true;
            CashierUpdated(active);
        }
    }
    public void UpdateElevator()
    {
        if(ElevatorUpdated != null && !PlayerPrefs.HasKey("TutorialFinished"))
        {
            bool active;
            // False when floor 0's shelf is below its stock level and the elevator is idle,
            // meaning a manual delivery makes sense.
            if (this.allFloors[0].productShelf.Count < this.allFloors[0].stockLevel && !this.elevatorBuisy)
                active = false;
            else
                active = true;
            ElevatorUpdated(active);
        }
    }
    public void UpdateElevatorCapacity(bool pAlert)
    {
        // Fires only on a change and only with a subscriber. Without one the stored flag is left
        // unchanged too.
        if(ElevatorCapacityUpdated != null && pAlert != this.elevatorCapacityAlert)
        {
            this.elevatorCapacityAlert = pAlert;
            ElevatorCapacityUpdated(pAlert);
        }
    }
    /// <summary>
    /// Adds income, then refreshes the cash display and notifies MoneyUpdated subscribers.
    /// </summary>
    public void EarnMoney(BigMoney pValue)
    {
        currentMoney.Add(pValue);
        Singleton<GuiManager>.Instance.UpdateCash();
        UpdateMoney();
    }
    /// <summary>
    /// Does nothing when money is short. Otherwise the cost is taken before BuyFloor replaces
    /// newFloorCost with the next price.
    /// </summary>
    public void BuyFloorMoney()
    {
        if(currentMoney.IsGreaterOrEqual(newFloorCost))
        {
            currentMoney.Sub(newFloorCost);
            BuyFloor();
        }
    }
    public void BuyFloorCoins()
    {
        // Coins are deducted and saved before building. The log afterwards reports the new floor
        // count and the balance after spending. With too few coins the shop opens instead.
        if (Singleton<SaveGameManager>.Instance.generalSettings.megaCash >= newFloorCostMegaCoins)
        {
            Singleton<SaveGameManager>.Instance.generalSettings.megaCash -= newFloorCostMegaCoins;
            Singleton<SaveGameManager>.Instance.SaveGeneralSettings();
            BuyFloor();
            UpdateMegaCoins();
            Singleton<GuiManager>.Instance.UpdateCash();
            LogSpendMegaCoins(newFloorCostMegaCoins, "NEWFLOOR");
        }
        else
        {
            Singleton<GuiManager>.Instance.ShopPopUp();
        }
    }
    /// <summary>
    /// The same payload goes to PlayFab, only when logging is enabled, and always to Unity
    /// Analytics. The PlayFab result is only logged.
    /// </summary>
    public void LogSpendMegaCoins(int pAmount, string pOccasion)
    {
        if (SingletonPermanent<PlayFabManager>.Instance.logEventToPlayFab)
        {
            WriteClientPlayerEventRequest request = new WriteClientPlayerEventRequest()
            {
                Body = new Dictionary<string, object>() { 
            { "floorNumber", Singleton<FloorManager>.Instance.allFloors.Count },
            { "megaCoinsTotal",  Singleton<SaveGameManager>.Instance.generalSettings.megaCash },
            { "megaCoinsSpent", pAmount},
            { "occasion",  pOccasion},
            { "sessionCount", SingletonPermanent<GameManager>.Instance.sessionNumber },
            { "mallNumber", SingletonPermanent<GameManager>.Instance.currentMall } },
                EventName = "spend_megacoins"
            };
            PlayFabClientAPI.WritePlayerEvent(request, result =>
            {
                Debug.Log("Success");
            }, error =>
            {
                Debug.LogError(error.GenerateErrorReport());
            }, null, null);
        }
        Analytics.CustomEvent("spend_megacoins", new Dictionary<string, object>
            {
                { "floorNumber", Singleton<FloorManager>.Instance.allFloors.Count },
                { "megaCoinsTotal",  Singleton<SaveGameManager>.Instance.generalSettings.megaCash },
                { "megaCoinsSpent", pAmount},
                { "occasion",  pOccasion},
                    { "sessionCount", SingletonPermanent<GameManager>.Instance.sessionNumber },
            { "mallNumber", SingletonPermanent<GameManager>.Instance.currentMall}
            }
                );
 
    }
    /// <summary>
    /// Adds the floor, then reads the new top floor's segment and product for the unlock check.
    /// </summary>
    private void BuyFloor()
    {
        MasterAudio.PlaySound("BellComplete");
        buildParticle.Play();
        this.AddFloor();
        int thisSegmentID = allFloors[allFloors.Count - 1].segmentID;
        int thisProductID = allFloors[allFloors.Count - 1].productID;
        // Only one of these fires per purchase: the rate popup at 6 floors in mall 1 or 4 in mall
        // 2, else the new-mall notice, else a new-product notice. The new-product unlock is
        // recorded inside the one-second delayed call.
        if ((SingletonPermanent<GameManager>.Instance.currentMall == 1 && allFloors.Count == 6) || (SingletonPermanent<GameManager>.Instance.currentMall == 2 && allFloors.Count == 4))
        {
            Singleton<GuiManager>.Instance.RatePopUp();
        }
        else if (allFloors.Count == Singleton<SaveGameManager>.Instance.mallAvailableAfterFloor)
        {
            Singleton<NotificationManager>.Instance.MakeNotification("NewMall");
        }
        else if (!ToolCollection.ContainsKeyValue(Singleton<FloorManager>.Instance.productsUnlocked, thisSegmentID, thisProductID))
        {
            LeanTween.delayedCall(1f, delegate
            {
                Singleton<NotificationManager>.Instance.MakeNotification("NewProduct");
                ToolCollection.Add(Singleton<FloorManager>.Instance.productsUnlocked, thisSegmentID, thisProductID);
            });
        }
        // Reaching maxFloors raises and saves prestige when enabled, and announces the top floor.
        if (this.allFloors.Count >= this.maxFloors)
        {
            if (SingletonPermanent<GameManager>.Instance.prestigeEnabled)
            {
                Singleton<SaveGameManager>.Instance.IncreaseAndSavePrestige();
                prestigeStar.SetActive(true);
                prestigeNumber.text = Singleton<SaveGameManager>.instance.GetPrestige().ToString();
            }
            Singleton<NotificationManager>.Instance.MakeNotification("TopFloor");
        }
        this.allFloors[this.allFloors.Count - 1].CalculateCashierLevel();
        this.allFloors[this.allFloors.Count - 1].CalculateShelfLevel();
        this.allFloors[this.allFloors.Count - 1].CalculateProductLevel();
        Singleton<GuiManager>.Instance.UpdateCash();
        UpdateMoney();
        CalculateIdleMoney();
        Singleton<GuiManager>.Instance.UpdateGuiButtons();

        // In mall 1, each arrow shows only at its exact floor count (2, 3 or 4), so the next
        // purchase hides it.
        if (SingletonPermanent<GameManager>.Instance.currentMall == 1)
        {
            if (Singleton<FloorManager>.Instance.allFloors.Count == 2)
            {
                Singleton<GuiManager>.Instance.speedTutorialArrow.SetActive(true);
            }
            else
            {
                Singleton<GuiManager>.Instance.speedTutorialArrow.SetActive(false);
            }
            if (Singleton<FloorManager>.Instance.allFloors.Count == 3)
            {
                Singleton<GuiManager>.Instance.megaCoinsTutorialArrow.SetActive(true);
            }
            else
            {
                Singleton<GuiManager>.Instance.megaCoinsTutorialArrow.SetActive(false);
            }
            if (Singleton<FloorManager>.Instance.allFloors.Count == 4)
            {
                Singleton<GuiManager>.Instance.mallTutorialArrow.SetActive(true);
            }
            else
            {
                Singleton<GuiManager>.Instance.mallTutorialArrow.SetActive(false);
            }
        }
        UpdateSwapButtons();
        // Saves after every purchase and posts the total floor count when signed in to Google
        // Play.
        Singleton<SaveGameManager>.Instance.SaveMall();
        if(SingletonPermanent<GooglePlayManager>.Instance.loggedIn)
        {
            SingletonPermanent<GooglePlayManager>.Instance.PostScoreTotalFloors(SingletonPermanent<GameManager>.Instance.GetFloorCount());
        }
    }
    /// <summary>
    /// The defaults describe a brand-new floor. CreateFloors passes saved levels instead. The index
    /// is read before Add, so it equals the new floor's position in allFloors.
    /// </summary>
    public void AddFloor(int pCustomerNum = 0, int pStockLevel = 1, int pCashierLevel = 1, int pProductLevel = 0, int pStockFill = 1, int pCashierAdvance = 0, int pProductID = -1, int pSegmentID = -1)
    {
        int thisIndex = this.allFloors.Count;
        Transform newFloorTransform = Instantiate(this.floorPrefab, this.gameObject.transform);
        FloorBase newFloorScript = newFloorTransform.gameObject.GetComponent<FloorBase>();
        this.allFloors.Add(newFloorScript);
        newFloorTransform.localPosition = new Vector3(0, (thisIndex + 1) * this.floorHeight, 0);
        int segment = ToolCollection.GetProductSegmentByID(thisIndex + 1);
        // The banner reflects only the newest floor. For example, index 3, the fourth floor, turns
        // it on, and index 4 turns it off.
        if ((thisIndex + 1) % 4 == 0)
        {
            newCustomerBanner.SetActive(true);
        }
        else
        {
            newCustomerBanner.SetActive(false);
        }
        // The first floor in a new segment unlocks that segment and adds its customer names to the
        // pool.
        if (!ToolCollection.ContainsKeyValue(Singleton<FloorManager>.Instance.productsUnlocked, segment, -1))
        {
            ToolCollection.Add(Singleton<FloorManager>.Instance.productsUnlocked, segment, -1);
            UpdateCustomerPool();
        }
        newFloorScript.InitFloor(thisIndex, pCustomerNum, pStockLevel, pCashierLevel, pProductLevel, pStockFill, pCashierAdvance, pProductID, pSegmentID);

        // Links the new floor to the one below. This runs after InitFloor, so the neighbours are
        // not yet set during init.
        if (this.allFloors.Count > 1)
        {
            this.allFloors[this.allFloors.Count - 2].nextFloor = newFloorScript;
            this.allFloors[this.allFloors.Count - 1].previousFloor = this.allFloors[this.allFloors.Count - 2];
        }

        // At the cap the roof goes half a floor above the last floor. Otherwise it goes 1.5 floors
        // above, leaving room for the new-floor placeholder at half a floor.
        if (this.allFloors.Count >= this.maxFloors)
        {
            topFloor.localPosition = newFloorTransform.localPosition + Vector3.up * floorHeight / 2;
            Singleton<GuiManager>.Instance.newFloorButton.SetActive(false);
            Singleton<GuiManager>.Instance.newFloorButtonMegaCoins.SetActive(false);
            newFloor.gameObject.SetActive(false);
            if (SingletonPermanent<GameManager>.Instance.prestigeEnabled)
            {
                Singleton<GuiManager>.Instance.prestigeButton.SetActive(true);
            }
        }
        else
        {
            topFloor.localPosition = newFloorTransform.localPosition + Vector3.up * (floorHeight * 1.5f);
            newFloor.localPosition = newFloorTransform.localPosition + Vector3.up * floorHeight / 2;
            Singleton<GuiManager>.Instance.prestigeButton.SetActive(false);
        }

        int floor = this.allFloors.Count - 1;
        int maxFloorsPerWrapping = Mathf.FloorToInt(floor / 4);      //0,1,2,3 = 0   4,5,6,7 = 1  8,9,10,11 = 2 12,13,14,15 = 3
        int diffMaxFloors = (thisIndex) - maxFloorsPerWrapping*4;

        // Index count-1 means the table needs an entry for every floor count up to maxFloors.
        newFloorCost.CreateFromString(Singleton<ValueLibrary>.Instance.mallLibrary.allFloorValues[this.allFloors.Count-1].costNextFloor);

        if (SingletonPermanent<GameManager>.Instance.prestigeEnabled)
        {
            newFloorCost.Multiply(Singleton<SaveGameManager>.Instance.GetPrestigeMultiplicator());
        }

        Singleton<GuiManager>.Instance.newFloorCost.text = "<sprite=0>" + newFloorCost.GetNumberString();
        // Lets the camera scroll up to 100 units above the newest floor.
        Singleton<CameraManager>.Instance.maxY = this.allFloors[this.allFloors.Count -1].gameObject.transform.position.y + 100;
        newFloorCostMegaCoins = Singleton<ValueLibrary>.Instance.GetNewFloorCostMegaCoins(allFloors.Count);
        Singleton<GuiManager>.Instance.newFloorCostMegaCoins.text = "<sprite=1>" + newFloorCostMegaCoins;
        totalFloorText.text = this.allFloors.Count + "/20";
    }

    /// <summary>
    /// Schedules its own next call first, so a new customer appears every newCustomerInterval steps
    /// without end.
    /// </summary>
    public void StartCustomerLoop()
    {
        //spawn a new customer and move him up
        new Stepper(this.newCustomerInterval, false, this.StartCustomerLoop);
        this.customerNumber = UnityEngine.Random.Range(1, this.customerMax);
        Transform newObject = PoolManager.Pools["Assets"].Spawn(Singleton<FloorManager>.Instance.GetRandomCustomerName());
        CustomerBase cus = newObject.gameObject.GetComponent<CustomerBase>();
        cus.SetMood(CUSTOMERMOOD.HAPPY);
        cus.SetSortingLayer("Street");
        // When the street walk ends, the customer enters if advertising is on and otherwise walks
        // past.
        cus.Walk(Mathf.RoundToInt(Singleton<FloorManager>.Instance.customerAscentDuration * 0.45f), groundFloor.walkingPath01, delegate
        {
            if (hasAdvertizement)
            {
                CustomerEnter(cus);
            }
            else
            {
                CustomerWalkBy(cus);
            }

        });
        cus.SetMood(CUSTOMERMOOD.HAPPY);
    }
    public void CustomerEnter(CustomerBase pCustomer)
    {
        pCustomer.SetSortingLayer("Customer");
        pCustomer.AscentCustomer(Mathf.RoundToInt(Singleton<FloorManager>.Instance.customerAscentDuration), groundFloor.customerEntryPath, this.allFloors[0]);
    }
    /// <summary>
    /// A walk-by customer turns angry, shows a progress bar of angryCustomerTime and despawns at
    /// the end of the second street path.
    /// </summary>
    public void CustomerWalkBy(CustomerBase pCustomer)
    {
        pCustomer.SetProgressBar(this.angryCustomerTime);
        pCustomer.SetMood(CUSTOMERMOOD.ANGRY);
        pCustomer.Walk(Mathf.RoundToInt(Singleton<FloorManager>.Instance.customerAscentDuration * 0.55f), groundFloor.walkingPath02, pCustomer.DespawnCustomer);
    }

    /// <summary>
    /// Each call runs one upward leg. From the ground it goes to floor 0; from floor n-1 to floor
    /// n. The arrival callback calls this again before restocking. Once the index passes the top
    /// floor, descent begins instead.
    /// </summary>
    public void StartElevator()
    {
        this.elevatorBuisy = true;
        this.UpdateElevator();
        if (this.currentElevatorFloor == 0)
        {
            new Stepper(0, false, delegate
            {
                this.allFloors[0].SetFloorTextColor(true);
            }, null, this.elevatorDoorTime);
            // The doors open after elevatorDoorTime and stay open for the ascent minus that time.
            // Their callback then runs the next door animation and clears the floor text colour
            // after another door time.
            this.allFloors[0].elevatorDoors.Init(this.elevatorDoorTime, false, this.elevatorAscentDuration - this.elevatorDoorTime, delegate
            {
                this.allFloors[0].elevatorDoors.Init(this.elevatorDoorTime);
                new Stepper(0, false, delegate
                {
                    this.allFloors[0].SetFloorTextColor(false);
                }, null, this.elevatorDoorTime);

            });

            this.groundFloor.elevatorDoors.Init(this.elevatorDoorTime);

            this.elevator.Init(this.elevatorAscentDuration, new PolyLine(new Transform[] { this.elevatorPoint, this.allFloors[0].elevatorPoint }), delegate
            {
                this.StartElevator();
                this.allFloors[0].Restock();
            }, LeanTweenType.easeInOutSine);
            this.currentElevatorFloor++;
        }
        else if (this.currentElevatorFloor == this.allFloors.Count)
        {
            // Steps back to the top floor's index, where the cab already is, so DescentElevator
            // starts from there.
            this.currentElevatorFloor = this.allFloors.Count - 1;
            this.DescentElevator();
        }
        else
        {
            // Captured in a local because currentElevatorFloor is incremented before these
            // callbacks run.
            int newCurrentFloorTemp = this.currentElevatorFloor;
            new Stepper(0, false, delegate
            {
                this.allFloors[newCurrentFloorTemp].SetFloorTextColor(true);
            }, null, this.elevatorDoorTime);
            this.allFloors[newCurrentFloorTemp].elevatorDoors.Init(this.elevatorDoorTime, false, this.elevatorAscentDuration - this.elevatorDoorTime, delegate
            {
                this.allFloors[newCurrentFloorTemp].elevatorDoors.Init(this.elevatorDoorTime);
                new Stepper(0, false, delegate
                {
                    this.allFloors[newCurrentFloorTemp].SetFloorTextColor(false);
                }, null, this.elevatorDoorTime);

            });
            this.elevator.Init(this.elevatorAscentDuration, new PolyLine(new Transform[] { this.allFloors[this.currentElevatorFloor - 1].elevatorPoint, this.allFloors[this.currentElevatorFloor].elevatorPoint }), delegate
            {
                this.StartElevator();
                this.allFloors[newCurrentFloorTemp].Restock();
            }, LeanTweenType.easeInOutSine);
            this.currentElevatorFloor++;
        }
    }
    /// <summary>
    /// Walks down one floor per tween. The first and last legs ease in and out, the legs between
    /// are linear. At -1 the trip ends and the counters reset.
    /// </summary>
    private void DescentElevator()
    {
        if (this.currentElevatorFloor == -1)
        {
            this.currentElevatorFloor = 0;
            this.elevatorBuisy = false;
            this.elevatorCapacity = this.elevatorLevel;
            truck.MakeBoxAnimation();
            this.UpdateElevator();
            // Without a hired elevator man the cab waits at the ground until the tutorial button
            // calls StartElevator.
            if (this.hasElevatorMan)
            {
                this.StartElevator();
            }
        }
        else if (this.currentElevatorFloor == 0)
        {
            // Capacity refills as the cab leaves floor 0, while the truck arrives and the ground
            // doors open.
            this.elevatorCapacity = this.elevatorLevel;
            truck.EnterAnimation();
            groundFloor.elevatorDoors.Init(this.elevatorDoorTime, false);

            new Stepper(0, false, delegate
            {
                this.allFloors[0].SetFloorTextColor(false);
            }, null, this.elevatorDoorTime);

            this.elevator.Init(this.elevatorDescentDuration, new PolyLine(new Transform[] { this.allFloors[this.currentElevatorFloor].elevatorPoint, this.elevatorPoint }), delegate
            {
                this.currentElevatorFloor--;
                this.DescentElevator();
            }, LeanTweenType.easeInOutSine);
        }
        else
        {
            // Copied so the delayed callbacks colour the floor the cab left and the one it is
            // heading to, even after the index changes.
            int thisFloor = this.currentElevatorFloor;
            new Stepper(0, false, delegate
            {
                this.allFloors[thisFloor].SetFloorTextColor(false);
            }, null, this.elevatorDoorTime);
            new Stepper(0, false, delegate
            {
                this.allFloors[thisFloor - 1].SetFloorTextColor(true);
            }, null, this.elevatorDoorTime);
            this.elevator.Init(this.elevatorDescentDuration, new PolyLine(new Transform[] { this.allFloors[this.currentElevatorFloor].elevatorPoint, this.allFloors[this.currentElevatorFloor - 1].elevatorPoint }), delegate
            {
                this.currentElevatorFloor--;
                this.DescentElevator();
            }, LeanTweenType.linear);
        }
    }

    /// <summary>
    /// Builds the leaving customer's path from the start point down each escalator, then along the
    /// ground exit. For floor 2: start, down 2, up 1, down 1, up 0, down 0, exit points. A floor
    /// not in the list gives -1 from IndexOf, so the path is just the start and the exit.
    /// </summary>
    public PolyLine GetDescentPath(Vector3 pStartPosition, FloorBase pFloor)
    {
        PolyLine newPath = new PolyLine();
        List<Vector3> tempList = new List<Vector3>();
        int tempIndex = this.allFloors.IndexOf(pFloor);
        tempList.Add(pStartPosition);

        for (int i = tempIndex; i >= 0; i--)
        {
            tempList.Add(this.allFloors[i].escalatorDownPoint.position);
            if (i > 0)
            {
                tempList.Add(this.allFloors[i-1].escalatorUpPoint.position);
            }
        }


        for (int i = 0; i < this.groundFloor.customerExitPath._points.Length; i++)
        {
            tempList.Add(this.groundFloor.customerExitPath._points[i]);
        }
        newPath._points = tempList.ToArray();
        return newPath;
    }
}
