/*
 * Runs one shop floor: a product shelf, a customer queue and a cashier that sells one product to
 * each customer at the head of the line. InitFloor sets the levels and the product, builds this
 * floor's UI buttons, lays out the shelf and its empty compartments, derives costs and timings,
 * and then seeds the queue. Customers join through EnqueueCustomer and walk to their slots through
 * PositionCustomer. StartCashier runs a Stepper for each sale that hands out a product, earns
 * money through FloorManager, and then sends the customer up to nextFloor or back down. Restock
 * draws units from the elevator capacity held in FloorManager. Prices, timings and limits come
 * from the FloorManager and ValueLibrary singletons, so the Calculate methods must run again
 * whenever a level or the product changes.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;
using DarkTonic.MasterAudio;

public class FloorBase : MonoBehaviour
{

	[Header("Properies")]
	public int floorNumber;
	/// <summary>
	/// Zero-based global product number, derived as GetProductIDbyIndex(segmentID, productID) - 1;
	/// all ValueLibrary cost and time lookups are keyed on it.
	/// </summary>
	public int productNumber;

	[Header("Graphics")]
	public TMPro.TextMeshPro productQuantityText;
	public TMPro.TextMeshPro priceText;
	public TMPro.TextMeshPro cashierLevelCostText;
	public TMPro.TextMeshPro shelfLevelCostText;
	public TMPro.TextMeshPro shelfDebugText;
	public TMPro.TextMeshPro cashierDebugText;
	public TMPro.TextMeshPro stockSoldDebugText;
	public TMPro.TextMeshPro comboMultiText;
	public GameObject cashierSprite;
	public GameObject cashierSpriteWoman;
	public GameObject cashierOutlineSprite;
	public GameObject cashRegisterOutline;
	public GameObject comboImage;
	public GameObject closedSign;

	[Header ("FloorSets")]
	public FloorSet[] floorSets;

	[Header("WayPoints")]
	public PolyLine customerAscentPath;
	public PolyLine customerSkipPath;
	/// <summary>
	/// Slot i is where the i-th customer in line stands. The angry-customer paths read index
	/// maxCustomersInLine, so the array needs at least maxCustomersInLine + 1 entries.
	/// </summary>
	public Transform[] queuePositions;
	public Transform moneyToPoint;
	public Transform shelfPosition;
	public Transform escalatorUpPoint;
	public Transform escalatorDownPoint;
	public Transform chashierSignAnchor;
	public Transform chashierButtonAnchor;
	public Transform stockButtonAnchor;
	public Transform productButtonAnchor;
	public Transform elevatorPoint;
	public ElevatorDoors elevatorDoors;
	public GameObject shelfLevelSign;
	public GameObject cashierLevelSign;

	[Header("Cashier Level")]
	public float productCost;
	public int cashierDurationMax;
	/// <summary>
	/// Number of Stepper steps one sale takes, from ValueLibrary.GetCashierTime for cashierLevel
	/// and productNumber.
	/// </summary>
	public int cashierDuration;
	public int productID;
	public int segmentID;
	public int realProductID;
	public int productLevel;
	/// <summary>
	/// Derived as floor((productLevel - 1) / productLevelStetchFactor), clamped at 0; for example,
	/// with a factor of 10, level 25 gives 2. It selects the product sprite variant and feeds into
	/// the price.
	/// </summary>
	public int megaUpgrade;

	[HideInInspector]
	public FloorBase previousFloor;
	[HideInInspector]
	public FloorBase nextFloor;
	[HideInInspector]
	public bool cashierBuisy;
	

	public float floorHeight = 265;
	[HideInInspector]
	public SignCashier cashierSign;
	[HideInInspector]
	public ButtonShelf stockButton;
	public ButtonProduct productButton;
	public ButtonSwap swapButton;
	/// <summary>
	/// Index 0 is the customer being served; the rest wait in queuePositions order.
	/// </summary>
	public List<CustomerBase> customersInQueue;
	/// <summary>
	/// cashierStepper is kept so CalculateCashierLevel can retime a sale that is already running.
	/// customerAngryNoProductStepper is kept so its own tick callback can cancel it.
	/// </summary>
	private Stepper cashierStepper, customerAngryStepper, customerAngryNoProductStepper, productStepper, payStepper;
	ProgressBar cashierProgressBar;
	Product currentProduct;
	/// <summary>
	/// Visual cap on the shelf: at most this many products and compartments are drawn, even when
	/// stock or capacity is higher.
	/// </summary>
	public int maxProductsInShelf = 15;

	public BigMoney basePrice;
	public BigMoney currentPrice;
	public int cashierLevel = 1;

	[Header("Stock Level")]
	public int productQuantity = 1;
	/// <summary>
	/// Shelf capacity. Restock fills productQuantity up to this value.
	/// </summary>
	public int stockLevel = 1;
	public List<Product> productShelf;
	/// <summary>
	/// Empty-compartment markers drawn behind the products, one per unit of capacity up to
	/// maxProductsInShelf.
	/// </summary>
	public List<Transform> productShelfGhost;

	public BigMoney cashierLevelCost;
	public BigMoney shelfLevelCost;
	public BigMoney productLevelCost;
	public int debugShelfProducts;
	public int debugCustomerQueue;
	public int debugStockSold;
    /// <summary>
    /// Passed to the first sale's sign progress, payment and hand-out stepper, then reset to 0 once
    /// that hand-out completes.
    /// </summary>
    private int cashierAdvance;
    /// <summary>
    /// Chooses the cashier sprite: 0 uses cashierSprite and 1 uses cashierSpriteWoman. InitFloor
    /// sets it from the parity of floorNumber.
    /// </summary>
    public int cashierType;
    [HideInInspector]
    public int currentMultiLevelProduct;
    [HideInInspector]
    public int currentMultiLevelCashier;
    [HideInInspector]
    public int currentMultiLevelStock;

    public GameObject ElevatorAlert;

    void OnEnable(){
		// Paired with the removal in OnDisable, so a disabled floor stops reacting to elevator
		// capacity changes.
		FloorManager.ElevatorCapacityUpdated += ElevatorCapacityAlert;
	}
	void OnDisable(){
		FloorManager.ElevatorCapacityUpdated -= ElevatorCapacityAlert;
	}

	/// <summary>
	/// Shows the alert instead of the small floor number only when the alert is on and this floor
	/// is at or above elevatorAlertFloor. In every other case it restores the number. It reads
	/// floorSets[segmentID], so segmentID must already be valid.
	/// </summary>
	public void ElevatorCapacityAlert(bool pAlert){
		if (floorNumber >= Singleton<FloorManager>.Instance.elevatorAlertFloor && pAlert) {
			floorSets[segmentID].floorNumberSmall.gameObject.SetActive (false);
			ElevatorAlert.SetActive (true);
		} else {
			floorSets[segmentID].floorNumberSmall.gameObject.SetActive (true);
			ElevatorAlert.SetActive (false);
		}

	}

	/// <summary>
	/// Must run before any other method here, because it creates the lists and the buttons that the
	/// Calculate and Update methods use. Callers pass saved progress through the parameters;
	/// pProductID -1 means the product is derived from the floor number.
	/// </summary>
	public void InitFloor(int pNumber, int pCustomerNum = 0, int pStockLevel = 1, int pCashierLevel = 1, int pProductLevel = 0, int pStockFill = 1, int pCashierAdvance = 0, int pProductID = -1, int pSegmentID = -1){
		floorNumber = pNumber;
		cashierLevel = pCashierLevel;
		stockLevel = pStockLevel;
        productLevel = pProductLevel;
        // Saved product levels above the current maximum are clamped down to it.
        if (productLevel > Singleton<FloorManager>.Instance.maxProductLevels)
        {
            productLevel = Singleton<FloorManager>.Instance.maxProductLevels;
        }
		productQuantity = pStockFill;
        cashierAdvance = pCashierAdvance;
		// A productLevel of 0 gives floor(-1 / factor) = -1, which the next check clamps to 0.
		megaUpgrade = Mathf.FloorToInt((float)(productLevel-1)/(float)Singleton<ValueLibrary>.Instance.mallLibrary.productLevelStetchFactor);
        if (megaUpgrade < 0)
        {
            megaUpgrade = 0;
        }
		if (pProductID == -1) {
			// The default product is global ID floorNumber + 1, so floor 0 sells product 1.
			segmentID = ToolCollection.GetProductSegmentByID (pNumber + 1);
			productID = ToolCollection.GetProductIndexByID (segmentID, pNumber + 1);
		} else {
			productID = pProductID;
			segmentID = pSegmentID;
		}

		// Converts the segment and index to a global ID and back, so segmentID and productID
		// always describe the same product as productNumber.
		productNumber = ToolCollection.GetProductIDbyIndex (segmentID, productID) - 1;
		segmentID = ToolCollection.GetProductSegmentByID (productNumber + 1);
		productID = ToolCollection.GetProductIndexByID (segmentID, productNumber + 1);
		gameObject.name = "Floor_" + floorNumber;

        // SET GRAPHIC SET
        SetFloorSet (segmentID);

		customerAscentPath.SetPoints();
		customerSkipPath.SetPoints();

		// The lists must exist before UpdateShelf and UpdateShelfGhost fill them and before the
		// Calculate methods read customersInQueue.
		customersInQueue = new List<CustomerBase>();
		productShelf = new List<Product>();
		productShelfGhost = new List<Transform>();
		// Creates cashierSign and productButton, which CalculateCashierLevel and
		// CalculateProductLevel write to, so it has to come first.
		CreateButtons();
        UpdateShelf();
        UpdateShelfGhost();
        
		CalculateCashierLevel();
        CalculateProductLevel();
        CalculateShelfLevel();

        // Even floors get cashier type 0 and odd floors get type 1, so neighbouring floors
        // alternate sprites.
        if (floorNumber % 2 == 0)
        {
            cashierType = 0;
        }
        else
        {
            cashierType = 1;
        }
        

		if (Singleton<FloorManager> .Instance.hasCashier) {
                SetCashier (true);
		} else {
            SetCashier(false);
        }

		// Seeded customers skip the walk-in; AddCustomerToQueueStatic refuses any beyond the
		// fourth.
		for (int i = 0; i < pCustomerNum; i++) {
			AddCustomerToQueueStatic ();
		}

    }

	/// <summary>
	/// Exchanges this floor's levels, stock, cashier type and mega tier with the floor above, then
	/// gives each floor the other's product. It relies on allFloors being indexed by floorNumber,
	/// and it does nothing on the topmost floor.
	/// </summary>
	public void SwapWithTopFloor(){
		if (floorNumber < Singleton<FloorManager> .Instance.allFloors.Count -1) {
			// SAVE TOP FLOOR DATA TO TEMP VAR
			int _tempPID =  ToolCollection.GetProductIDbyIndex(Singleton<FloorManager>.Instance.allFloors [floorNumber+1].segmentID , 	Singleton<FloorManager>.Instance.allFloors [floorNumber+1].productID);
			int _tempPL =  Singleton<FloorManager>.Instance.allFloors [floorNumber+1].productLevel;
			int _tempCL =  Singleton<FloorManager>.Instance.allFloors [floorNumber+1].cashierLevel;
			int _tempSL =  Singleton<FloorManager>.Instance.allFloors [floorNumber+1].stockLevel;
			int _tempQ =  Singleton<FloorManager>.Instance.allFloors [floorNumber+1].productQuantity;
			int _tempCT =  Singleton<FloorManager>.Instance.allFloors [floorNumber+1].cashierType;
			int _tempMU =  Singleton<FloorManager>.Instance.allFloors [floorNumber+1].megaUpgrade;

			// This floor's global product ID is captured before ChangeProduct overwrites segmentID
			// and productID.
			int _thisPID = ToolCollection.GetProductIDbyIndex (segmentID, productID);
			int _thisPL = productLevel;
			int _thisCL = cashierLevel;
			int _thisSL = stockLevel;
			int _thisQ = productQuantity;
			int _thisCT = cashierType;
			int _thisMU = megaUpgrade;

			// WRITE: THIS FLOORS -> TOP FLOOR

			productLevel = _tempPL;
			// Every field is written here before ChangeProduct runs, so that the costs and sprites
			// it recalculates use the swapped levels.
			Singleton<FloorManager> .Instance.allFloors [floorNumber+1].productLevel = _thisPL;
			cashierLevel = _tempCL;
			Singleton<FloorManager> .Instance.allFloors [floorNumber+1].cashierLevel = _thisCL;
			stockLevel = _tempSL;
			Singleton<FloorManager> .Instance.allFloors [floorNumber+1].stockLevel = _thisSL;
			productQuantity = _tempQ;
			Singleton<FloorManager> .Instance.allFloors [floorNumber+1].productQuantity = _thisQ;
			cashierType = _tempCT;
			Singleton<FloorManager> .Instance.allFloors [floorNumber+1].cashierType = _thisCT;
			megaUpgrade = _tempMU;
			Singleton<FloorManager> .Instance.allFloors [floorNumber+1].megaUpgrade = _thisMU;

			ChangeProduct(_tempPID);
			Singleton<FloorManager> .Instance.allFloors [floorNumber+1].ChangeProduct(_thisPID);
			// Idle income and the money display are recalculated because the prices and cashier
			// speeds on both floors have changed.
			Singleton<FloorManager>.Instance.CalculateIdleMoney ();
			Singleton<FloorManager>.Instance.UpdateMoney ();
		}

	}

	/// <summary>
	/// Redraws the products already on the shelf after a product or mega-tier change; newly spawned
	/// products set their own sprite.
	/// </summary>
	public void UpdateShelfProductSprites(){
		for (int i = 0; i < productShelf.Count; i++) {
            productShelf [i].SetProductSprite (segmentID, productID, megaUpgrade);
		}

	}

	/// <summary>
	/// pNumber is a one-based global product ID. This recomputes segmentID, productID and
	/// productNumber from it, refreshes every dependent graphic and value, and makes this floor's
	/// cashier sprite visible.
	/// </summary>
	public void ChangeProduct(int pNumber){
		// RECALC THINGS

		segmentID = ToolCollection.GetProductSegmentByID (pNumber);
		productID = ToolCollection.GetProductIndexByID (segmentID, pNumber);
		productNumber = ToolCollection.GetProductIDbyIndex (segmentID, productID) - 1;

		// Uses megaUpgrade as it currently stands, so callers that change the tier must set it
		// before calling.
		productButton.SetProductPicture (segmentID, productID, megaUpgrade);

        // SET GRAPHIC SET
        SetFloorSet(segmentID);

        UpdateShelfProductSprites ();

        UpdateShelf();
        UpdateShelfGhost();

        CalculateCashierLevel();
        CalculateProductLevel();
        CalculateShelfLevel();
        SetCashier(true);
        UpdateSwapButton ();
	}

	public void UpdateSwapButton(){
		// Floors whose one-based number is a multiple of 4 never get the button. For example,
		// floorNumber 3 gives 4 % 4 == 0, so its button is hidden.
		if (SingletonPermanent<GameManager>.Instance.swapEnabled && (floorNumber +1) % 4 != 0) {
			// The top floor has nobody to swap with.
			if (floorNumber < Singleton<FloorManager> .Instance.allFloors.Count-1) {
				swapButton.gameObject.SetActive (true);
			}else{
				swapButton.gameObject.SetActive (false);
			}
		} else {
			swapButton.gameObject.SetActive (false);
		}
	}

    void SetFloorSet(int pSegment)
    {
        for (int i = 0; i < floorSets.Length; i++)
        {
            if (i == pSegment)
            {
                floorSets[i].gameObject.SetActive(true);
				// The displayed floor number is one-based.
				floorSets [i].floorNumberSmall.text = (floorNumber + 1).ToString();
				floorSets [i].floorNumberBig.text = (floorNumber + 1).ToString();
            }
            else
            {
                floorSets[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Only cashier types 0 and 1 have sprites; any other type leaves both sprites as they are.
    /// </summary>
    public void SetCashier(bool pActive)
    {
        switch (cashierType)
        {
            case 0:
                cashierSprite.SetActive(pActive);
                cashierSpriteWoman.SetActive(false);
                break;

            case 1:
                cashierSpriteWoman.SetActive(pActive);
                cashierSprite.SetActive(false);
                break;

            default:

            break;
        }
    }

    public void SetCashierOutline(bool pActive)
    {
        cashierOutlineSprite.SetActive(pActive);
    }

	void AddCustomerToQueueStatic(){
		// Four slots at most: indexes 0 to 3.
		if (customersInQueue.Count > 3) {
			Debug.LogError ("LINE FULL");
			return;
		}
		Transform _customerTransform = PoolManager.Pools["Assets"].Spawn(Singleton<FloorManager> .Instance.GetRandomCustomerName ());
		CustomerBase _tempCustomer = _customerTransform.gameObject.GetComponent<CustomerBase> ();
		_tempCustomer.SetMood (CUSTOMERMOOD.HAPPY); 
		_tempCustomer.SetWalkDirection (false);
		// The customer is placed directly on the next free slot rather than walking there, and is
		// marked ready so StartCashier can serve at once.
		_tempCustomer.transform.position = queuePositions[customersInQueue.Count].position;
		_tempCustomer.customerReady = true;
		// Sorting order is (floorNumber + 1) * 10 - slot. Floor 2, slot 1 gives 29, so customers
		// nearer the front draw over those behind, and higher floors draw over lower ones.
		_tempCustomer.SetSortingOrder ((floorNumber+1)*10-customersInQueue.Count);
		customersInQueue.Add (_tempCustomer);
		StartCashier ();
	}

	/// <summary>
	/// Spawns a customer who walks this floor's ascent path to nextFloor. On the top floor the
	/// customer walks down instead.
	/// </summary>
	public void AddAscendingCustomer(int pSteps){
		Transform _customerTransform = PoolManager.Pools["Assets"].Spawn(Singleton<FloorManager> .Instance.GetRandomCustomerName ());
		CustomerBase _tempCustomer = _customerTransform.gameObject.GetComponent<CustomerBase> ();
		_tempCustomer.SetMood (CUSTOMERMOOD.HAPPY);
		if (nextFloor != null) {
			_tempCustomer.AscentCustomer (Singleton<FloorManager> .Instance.customerAscentDuration, customerAscentPath, nextFloor, pSteps);
		} else {
			// Descent time grows with height: (floorNumber + 2) ascent durations, so floor 0 takes
			// two.
			_tempCustomer.DescentCustomer ((floorNumber + 2) * Singleton<FloorManager> .Instance.customerAscentDuration, Singleton<FloorManager> .Instance.GetDescentPath (queuePositions [0].position, this), pSteps);
		}
	}

	/// <summary>
	/// Angry customer leaving from the front slot with the given step offset.
	/// </summary>
	public void AddDescendingCustomerProduct(int pSteps){
		Transform _customerTransform = PoolManager.Pools["Assets"].Spawn(Singleton<FloorManager> .Instance.GetRandomCustomerName ());
		CustomerBase _tempCustomer = _customerTransform.gameObject.GetComponent<CustomerBase> ();
		_tempCustomer.SetMood (CUSTOMERMOOD.ANGRY);
		_tempCustomer.SetAngryFace ();
		_tempCustomer.DescentCustomer ((floorNumber + 2) * Singleton<FloorManager> .Instance.customerAscentDuration, Singleton<FloorManager> .Instance.GetDescentPath (queuePositions [0].position, this), pSteps);
	}

	/// <summary>
	/// Angry customer leaving from the overflow slot at index maxCustomersInLine, always starting
	/// from step 0.
	/// </summary>
	public void AddDescendingCustomerQueue(int pSteps){
		Transform _customerTransform = PoolManager.Pools["Assets"].Spawn(Singleton<FloorManager> .Instance.GetRandomCustomerName ());
		CustomerBase _tempCustomer = _customerTransform.gameObject.GetComponent<CustomerBase> ();
		_tempCustomer.SetMood (CUSTOMERMOOD.ANGRY);
		_tempCustomer.SetAngryFace ();
		_tempCustomer.DescentCustomer ((floorNumber + 2) * Singleton<FloorManager> .Instance.customerAscentDuration, Singleton<FloorManager> .Instance.GetDescentPath (queuePositions [Singleton<FloorManager> .Instance.maxCustomersInLine].position, this), 0);
	}

    /// <summary>
    /// Switches the small floor number between the highlight colour and the normal colour of the
    /// active floor set.
    /// </summary>
    public void SetFloorTextColor(bool pActive)
    {
        if (pActive)
        {
					floorSets [segmentID].floorNumberSmall.color = floorSets [segmentID].textColorHighlight;
        }
        else
        {
				floorSets [segmentID].floorNumberSmall.color = floorSets [segmentID].textColor;
        }
    }

    /// <summary>
    /// Instantiates the cashier sign, stock button, product button and swap button under
    /// GuiManager's button container. Each one is anchored to a world transform on this floor so it
    /// follows the floor on screen.
    /// </summary>
    void CreateButtons(){
		Transform _buttonCashier = Instantiate (Singleton<FloorManager> .Instance.cashSign, Singleton<GuiManager>.Instance.buttonContainer);
        cashierSign = _buttonCashier.gameObject.GetComponent<SignCashier>();
		cashierSign.InitButton (delegate {
			// The upgrade pop-up opens in any mall after the first. In the first mall it also
			// needs a cashier, an elevator operator and tutorial step 3.
			if(SingletonPermanent<GameManager>.Instance.currentMall > 1 || (Singleton<FloorManager>.Instance.hasCashier && Singleton<FloorManager>.Instance.hasElevatorMan && Singleton<FloorManager>.Instance.allFloors.Count >= 1 && Singleton<FloorManager>.Instance.tutorialCounter >= 3) ){
				Singleton<GuiManager>.Instance.CashierPopUp(this, UpgradeCashierButton);
			}
		}, this);
		UIElementAnchor _cashierAnchor = _buttonCashier.gameObject.GetComponent<UIElementAnchor>();
		_cashierAnchor.GameAnchorObject = chashierSignAnchor.gameObject;

		Transform _buttonStock = Instantiate (Singleton<FloorManager> .Instance.shelfButton, Singleton<GuiManager>.Instance.buttonContainer);
        stockButton = _buttonStock.gameObject.GetComponent<ButtonShelf>();
        stockButton.button.onClick.AddListener(delegate
        {
			// The stock pop-up needs tutorial step 1 in the first mall.
			if(SingletonPermanent<GameManager>.Instance.currentMall > 1 || (Singleton<FloorManager>.Instance.hasCashier && Singleton<FloorManager>.Instance.hasElevatorMan && Singleton<FloorManager>.Instance.allFloors.Count >= 1 && Singleton<FloorManager>.Instance.tutorialCounter >= 1) ){
				Singleton<GuiManager>.Instance.ShelfPopUp(this, UpgradeStockButton);
			}
        });
        stockButton.Init(this);
		stockButton.elementAnchor.GameAnchorObject = stockButtonAnchor.gameObject;

        Transform _buttonProduct = Instantiate(Singleton<FloorManager> .Instance.productButton, Singleton<GuiManager>.Instance.buttonContainer);
        productButton = _buttonProduct.gameObject.GetComponent<ButtonProduct>();
		productButton.InitButton(delegate {
			// The product pop-up needs only tutorial step 0, so it unlocks before the other two.
			if(SingletonPermanent<GameManager> .Instance.currentMall >1 || (Singleton<FloorManager>.Instance.hasCashier && Singleton<FloorManager>.Instance.hasElevatorMan &&  Singleton<FloorManager>.Instance.allFloors.Count >= 1 && Singleton<FloorManager>.Instance.tutorialCounter >= 0) ){
				Singleton<GuiManager>.Instance.ProductLevelPopUp(this, UpgradeProductLevelButton);
			}
		}, segmentID, productID, this);
		productButton.gameObject.GetComponent<UIElementAnchor>().GameAnchorObject = productButtonAnchor.gameObject;

		Transform _productSwap = Instantiate (Singleton<FloorManager> .Instance.productSwap, Singleton<GuiManager>.Instance.buttonContainer);
		swapButton = _productSwap.gameObject.GetComponent<ButtonSwap> ();
		// The swap button is not gated by mall or tutorial; its visibility is handled by
		// UpdateSwapButton.
		swapButton.InitButton (delegate {
			SwapWithTopFloor();
		}, segmentID, productID, this);
		swapButton.gameObject.GetComponent<UIElementAnchor>().GameAnchorObject = productButtonAnchor.gameObject;

    }


	// BUTTONS
	public void UpgradeCashierButton(){
		// The price and the number of levels come from the open PopUpCashier. At least one level
		// is added and the result is capped; for example, level 48 with multiAdd 5 and a maximum
		// of 50 ends at 50.
		if (Singleton<FloorManager>.Instance.hasCashier && Singleton<FloorManager>.Instance.currentMoney.IsGreaterOrEqual(Singleton<PopUpCashier>.Instance.price)  && cashierLevel < Singleton<FloorManager>.Instance.maxCashierLevels) {
			Singleton<FloorManager>.Instance.currentMoney.Sub (Singleton<PopUpCashier>.Instance.price);
			cashierSign.MakeTimeEffect ("SPEED UP!");
            cashierLevel += Mathf.Max(Singleton<PopUpCashier>.Instance.multiAdd, 1);
            cashierLevel = Mathf.Min(cashierLevel, Singleton<FloorManager>.Instance.maxCashierLevels);
            CalculateCashierLevel();
			// All three costs are recalculated because each one is keyed on the levels together.
			CalculateShelfLevel ();
			CalculateProductLevel ();
			Singleton<GuiManager>.Instance.UpdateCash();
			Singleton<FloorManager>.Instance.UpdateMoney();
			Singleton<FloorManager>.Instance.CalculateIdleMoney ();
			MasterAudio.PlaySound("CelestaUp");
			Singleton<PopUpCashier>.Instance.UpdateButtons ();
		}
	}

	public void UpgradeProductLevelButton(){
		// Paid in megaCash rather than regular money. The cost is looked up at the current
		// productLevel, before the increment.
		if (Singleton<FloorManager>.Instance.hasCashier && Singleton<SaveGameManager>.Instance.generalSettings.megaCash >= Singleton<ValueLibrary>.Instance.GetProductMegaUpgrade(productLevel, productNumber)) {
			var _megaCost = Singleton<ValueLibrary>.Instance.GetProductMegaUpgrade(productLevel, productNumber);
			Singleton<SaveGameManager>.Instance.generalSettings.megaCash -= Singleton<ValueLibrary>.Instance.GetProductMegaUpgrade(productLevel, productNumber);
			// The spend is saved right away, separately from floor progress.
			Singleton<SaveGameManager>.Instance.SaveGeneralSettings ();

            productLevel++;
            productLevel = Mathf.Min(productLevel, Singleton<FloorManager>.Instance.maxProductLevels);
            // Same tier formula as in InitFloor. Crossing a multiple of the stretch factor moves
            // the floor to the next sprite variant.
            megaUpgrade = Mathf.Max(0, Mathf.FloorToInt((float)(productLevel-1)/(float)Singleton<ValueLibrary>.Instance.mallLibrary.productLevelStetchFactor));
            CalculateCashierLevel();
            CalculateShelfLevel();
            CalculateProductLevel();
            productButton.SetProductPicture (segmentID, productID, megaUpgrade);
            UpdateShelfProductSprites ();
            Singleton<GuiManager>.Instance.UpdateCash();
            Singleton<FloorManager>.Instance.UpdateMegaCoins ();
            Singleton<FloorManager>.Instance.CalculateIdleMoney ();
            MasterAudio.PlaySound("CelestaUp");
            Singleton<PopUpProductLevel>.Instance.UpdateButtons();
			// Logs _megaCost, which was taken before productLevel rose, so the logged amount
			// matches what was charged.
			Singleton<FloorManager>.Instance.LogSpendMegaCoins (_megaCost, "PRODUCTUPGRADE");
		}
	}

    public void UpgradeStockButton()
    {
		// Nothing happens without an elevator operator.
		if (Singleton<FloorManager> .Instance.hasElevatorMan) {
			if (Singleton<FloorManager>.Instance.currentMoney.IsGreaterOrEqual (Singleton<PopUpShelf>.Instance.price)) {
				Singleton<FloorManager>.Instance.currentMoney.Sub (Singleton<PopUpShelf>.Instance.price);
				// Only capacity rises here; the new slots stay empty until Restock fills them.
				stockLevel +=  Mathf.Max(Singleton<PopUpShelf>.Instance.multiAdd, 1);
                stockLevel = Mathf.Min(stockLevel, Singleton<FloorManager>.Instance.maxShelfLevels);
				UpdateShelf ();
				// Passing true plays the stock effect on the last compartment.
				UpdateShelfGhost (true);
				CalculateShelfLevel ();
				CalculateCashierLevel ();
				CalculateProductLevel ();

				Singleton<GuiManager> .Instance.UpdateCash ();
				Singleton<FloorManager> .Instance.UpdateMoney ();
				MasterAudio.PlaySound("CelestaUp");
			}
			// These run even when the purchase was not affordable, so the pop-up buttons always
			// reflect current funds.
			Singleton<FloorManager>.Instance.CalculateIdleMoney ();
			Singleton<PopUpShelf>.Instance.UpdateButtons ();
		}
    }

    public void CalculateShelfLevel()
    {
		// Costs are looked up with stockLevel - 1, so the first stock level maps to index 0.
		shelfLevelCost = Singleton<ValueLibrary>.Instance.GetStockLevelCost (stockLevel-1, productNumber);
    }

    public void CalculateCashierLevel()
    {
		// Rerunning this mid-sale shortens or lengthens the running cashier stepper and the front
		// customer's pay stepper, so an upgrade takes effect on the current sale.
		cashierDuration = Singleton<ValueLibrary>.Instance.GetCashierTime (cashierLevel, productNumber);
		if (cashierStepper != null && cashierStepper.running == true) {
			cashierStepper.UpdateSteps (cashierDuration);
		}

		if (customersInQueue.Count > 0) {
			customersInQueue[0].UpdatePayStepper (cashierDuration);
		}
		cashierLevelCost = Singleton<ValueLibrary>.Instance.GetCashierLevelCost (cashierLevel, productNumber);
		UpdateCashierSign ();
    }

    public void CalculateProductLevel()
    {
		// The price includes megaUpgrade, so this must run after the tier is updated.
		currentPrice = Singleton<ValueLibrary>.Instance.GetProductCost (productLevel, productNumber, megaUpgrade);
		productLevelCost = Singleton<ValueLibrary>.Instance.GetProductLevelCost (productLevel, productNumber);
		productButton.SetMoney (currentPrice.GetNumberString ());
		UpdateCashierSign ();
	}

    public void UpdateCashierSign()
    {

        cashierSign.UpdateStepper(cashierDuration);
        cashierSign.SetLevel(cashierLevel);
        cashierSign.SetTime(cashierDuration);
		// The bar is cashierDuration divided by round(productTime * 100). For example, a
		// productTime of 2.5 gives 250, and a duration of 125 shows 0.5.
		cashierSign.SetCashierPercent (cashierDuration/(float)Mathf.RoundToInt(Singleton<ValueLibrary>.Instance.mallLibrary.productTime*100) );
		cashierSign.SetPercent (0);
    }

    // SHELF

    void UpdateShelfText(){
        // The counter appears only when capacity exceeds what the shelf can draw. With 20 capacity
        // and 12 in stock it reads "12/20".
        if(stockLevel > maxProductsInShelf){
			productQuantityText.gameObject.SetActive(true);
			productQuantityText.text = productQuantity.ToString()  + "/" + stockLevel.ToString();
        }else{
			productQuantityText.gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// Makes the drawn products match productQuantity, capped at maxProductsInShelf. Extras are
	/// despawned from the front, missing ones are spawned, and everything is laid out again.
	/// </summary>
	void UpdateShelf(int pQuanity = 0){
		float _x = 6;
		float _y = -6;
		int _rows = 0;
		int _cols = 0;
		if (productShelf.Count > productQuantity) {
			int _removeProductCount = productShelf.Count - productQuantity;
			for (int i = 0; i < _removeProductCount; i++) {
				if (productShelf.Count > 0) {
					PoolManager.Pools ["Assets"].Despawn (productShelf [0].transform);
					productShelf.RemoveAt (0);
				}
			}
		} 
		// Clamped to the shelf size, so stock beyond maxProductsInShelf draws nothing extra.
		int _addProductCount = Mathf.Clamp(productQuantity, 0, maxProductsInShelf) - productShelf.Count;
		for (int i = 0; i < _addProductCount; i++) {
			Transform _tempProductTransform = PoolManager.Pools["Assets"].Spawn("Product");
            _tempProductTransform.GetComponent<Product>().SetProductSprite(segmentID, productID, megaUpgrade);
			productShelf.Add (_tempProductTransform.GetComponent<Product> ());
		}

		// Grid of 3 columns, 6 units apart rightwards and downwards. Item 4 lands at column 1, row
		// 1, which is (6, -6). Sorting order rises with the index.
		for (int i = 0; i < productShelf.Count; i++) {
			productShelf [i].transform.parent = shelfPosition;
			productShelf [i].GetComponent<Product>().SetSortingOrder (i+1);
			productShelf [i].transform.localPosition = new Vector3 (_cols * _x, _rows * _y);
			_cols++;
			if (_cols >= 3) {
				_cols = 0;
				_rows++;
			}
		}
		UpdateShelfText ();
	}

	void UpdateShelfGhost(bool pUpdate = false){
		float _x = 6;
		float _y = -6;
		int _rows = 0;
		int _cols = 0;
		// Counted before any removal. When compartments are removed this is negative, and the
		// spawn loop below is skipped.
		int _shelfCount = Mathf.Clamp(stockLevel, 0, maxProductsInShelf) - productShelfGhost.Count;

		if (productShelfGhost.Count > stockLevel) {
			int _removeCount = productShelfGhost.Count - stockLevel;
			for (int i = 0; i < _removeCount; i++) {
				PoolManager.Pools ["Assets"].Despawn (productShelfGhost [0].transform);
				productShelfGhost.RemoveAt (0);
			}
		} 
		for (int i = 0; i < _shelfCount; i++) {
			Transform _tempProductTransform = PoolManager.Pools["Assets"].Spawn("ShelfCompartment");
			productShelfGhost.Add (_tempProductTransform);
		}
		for (int i = 0; i < productShelfGhost.Count; i++) {
			productShelfGhost [i].transform.parent = shelfPosition;
			productShelfGhost [i].transform.localPosition = new Vector3 (_cols * _x, _rows * _y);
			_cols++;
			if (_cols >= 3) {
				_cols = 0;
				_rows++;
			}
		}
		// The effect compartment is spawned on top of the last slot and is not added to
		// productShelfGhost.
		if (pUpdate) {
			Transform _newGhost = PoolManager.Pools ["Assets"].Spawn ("ShelfCompartment");
			_newGhost.parent = shelfPosition;
			_newGhost.localPosition = productShelfGhost [productShelfGhost.Count - 1].localPosition;
			_newGhost.GetComponent<ShelfCompartment> ().MakeStockEffect ();
		}
	}

    /// <summary>
    /// Walks the grid as far as the current stock to find where the next unit lands. With
    /// productQuantity 4 that is column 1, row 1. The count is capped at maxProductsInShelf - 1, so
    /// a full shelf targets the last slot.
    /// </summary>
    Vector3 GetEmptyShelfPosition(){
		float _x = 6;
		float _y = -6;
		int _rows = 0;
		int _cols = 0;
		for (int i = 0; i < Mathf.Clamp(productQuantity, 0, maxProductsInShelf-1); i++) {
			
			_cols++;
			if (_cols >= 3) {
				_cols = 0;
				_rows++;
			}
		}
		return shelfPosition.position + new Vector3 (_cols * _x, _rows * _y);
    }


    // LOOSE END CUSTOMERS
    public void EnqueueCustomer(CustomerBase pCustomer){
        // When the line is full, the customer turns angry and waits with a progress bar instead of
        // joining.
        if (customersInQueue.Count >= Singleton<FloorManager> .Instance.maxCustomersInLine)
        {
            pCustomer.SetProgressBar(Singleton<FloorManager> .Instance.angryCustomerTime);
            pCustomer.SetMood(CUSTOMERMOOD.ANGRY);
            Stepper _customerAngryStepper = null;
            // If the wait runs out, the customer walks down from the overflow slot. On each tick,
            // once a slot frees up, the wait is cancelled and the customer joins the line happy.
            _customerAngryStepper = new Stepper(Singleton<FloorManager> .Instance.angryCustomerTime, false, delegate {
                pCustomer.DescentCustomer((floorNumber + 2) * Singleton<FloorManager> .Instance.customerAscentDuration, Singleton<FloorManager> .Instance.GetDescentPath(queuePositions[Singleton<FloorManager> .Instance.maxCustomersInLine].position, this), 0);
            }, delegate {
                if (customersInQueue.Count < Singleton<FloorManager> .Instance.maxCustomersInLine)
                {
                    _customerAngryStepper.CancelStepper();
                    pCustomer.SetMood(CUSTOMERMOOD.HAPPY);
                    pCustomer.CancelProgressBar();
					customersInQueue.Add (pCustomer);
					PositionCustomer (customersInQueue.IndexOf (pCustomer));
                }
            }
			);
		}else{
			pCustomer.SetMood(CUSTOMERMOOD.HAPPY);
			// A customer who walks in is not ready, so StartCashier will not serve them until
			// customerReady is true.
			pCustomer.customerReady = false;
			customersInQueue.Add (pCustomer);
			PositionCustomer (customersInQueue.IndexOf (pCustomer));
		}
	}

	void PositionCustomer(int pPosition){

		// A two-point path from where the customer stands to their slot, walked over
		// queueMoveTime.
		PolyLine _tempLine = new PolyLine ();
		_tempLine._points = new Vector3[2];
		_tempLine._points [0] = customersInQueue [pPosition].transform.position;
		_tempLine._points [1] = queuePositions [pPosition].position;

		customersInQueue [pPosition].MoveCustomer (Singleton<FloorManager> .Instance.queueMoveTime, _tempLine);
		customersInQueue [pPosition].SetSortingOrder ((floorNumber+1)*10-pPosition);

		// Only the front customer triggers the cashier once the walk time has passed. Without a
		// cashier, FloorManager.UpdateCashier is told instead.
		if (pPosition == 0) {
			Stepper _queueMoveCompleteStepper = new Stepper(Singleton<FloorManager> .Instance.queueMoveTime, false, delegate {
				if(Singleton<FloorManager> .Instance.hasCashier){
					StartCashier();
				}else{
					Singleton<FloorManager> .Instance.UpdateCashier();
				}
			});
		}
	}

	void RemoveFirstCustomer(){
		// Shifts every customer one slot forward, clearing customerReady on each entry before it
		// is overwritten. The last entry is then removed and everyone walks to their new slot.
		for (int i = 0; i < customersInQueue.Count-1; i++) {
			customersInQueue[i].customerReady = false;
			customersInQueue [i] = customersInQueue [i+1];
		}
		customersInQueue.RemoveAt (customersInQueue.Count -1);
		for (int i = 0; i < customersInQueue.Count; i++) {
			PositionCustomer (i);
		}
	}

	// CASHIER
	public void StartCashier(){
		// Serving needs a customer at the front who is ready and a cashier who is idle.
		if (customersInQueue.Count == 0 || cashierBuisy == true || customersInQueue[0].customerReady == false) {
			return;
		}
		cashierBuisy = true;
		// FloorManager is notified as soon as the cashier becomes busy.
		Singleton<FloorManager> .Instance.UpdateCashier ();

	    if (productQuantity > 0)
	    {
            // The same fraction as the sign's cashier percent, passed to the sign's progress
            // display.
            float _workTime = cashierDuration/(float)Mathf.RoundToInt(Singleton<ValueLibrary>.Instance.mallLibrary.productTime*100);

            cashierSign.StartProgress (cashierDuration, false, cashierAdvance, _workTime);
            customersInQueue[0].Pay(moneyToPoint, cashierDuration, null, cashierAdvance);
            cashierStepper = new Stepper(cashierDuration, false, delegate
            {
				// The product is handed out before productQuantity is decremented, because
				// HandOutProduct compares the stock with the shelf size.
				HandOutProduct(Singleton<FloorManager> .Instance.handOutProductTime, customersInQueue[0].productPosition);
                cashierSign.SetPercent(0);
                cashierSign.SetTime(cashierDuration);
                productButton.MakeMoneyEffect();
                productQuantity--;
                UpdateShelfText();

                // The price is copied through its string form, so the multipliers below do not
                // change currentPrice.
                BigMoney _new = new BigMoney();
                _new.CreateFromString(currentPrice.GetString());

                if(SingletonPermanent<GameManager> .Instance.premiumLive){
                    // Premium doubles every sale, and a spinner multiplier above 1 stacks on top
                    // of that.
                    _new.Multiply(2);
                }

                if (Singleton<FloorManager>.Instance.spinnerMultiplicator > 1)
                {
					_new.Multiply(Singleton<FloorManager>.Instance.spinnerMultiplicator);
                }

				Singleton<FloorManager>.Instance.EarnMoney(_new);
				Singleton<FloorManager> .Instance.UpdateElevator ();

                // After the hand-out animation the customer leaves: up the ascent path to
                // nextFloor, or down from the top floor. The line then shifts and the cashier is
                // freed.
                Stepper _handoutComplete = new Stepper(Singleton<FloorManager> .Instance.handOutProductTime, false, delegate {
                    // The advance applies only to the first sale.
                    cashierAdvance = 0;
                    customersInQueue[0].SetMood(CUSTOMERMOOD.HAPPY);
                    if (nextFloor != null)
                    {
                        customersInQueue[0].AscentCustomer(Singleton<FloorManager> .Instance.customerAscentDuration, customerAscentPath, nextFloor, 0);
                    }else{
						customersInQueue[0].DescentCustomer ((floorNumber + 2) * Singleton<FloorManager> .Instance.customerAscentDuration, Singleton<FloorManager> .Instance.GetDescentPath (queuePositions [0].position, this), 0);
                    }
                    RemoveFirstCustomer();
					cashierBuisy = false;
                }, null, 0, cashierAdvance);

            }, delegate
            {
                // Shows the remaining time as the steps left divided by stepFactor, rounded down.
                cashierSign.SetTime(Mathf.FloorToInt((cashierStepper.GetStepsLeft() / Singleton<StepManager>.Instance.stepFactor)));
            }
			);
	    }else{
			// Out of stock: the front customer waits angrily. If stock arrives during the wait,
			// the customer turns happy and the sale restarts; otherwise they leave and the line
			// moves up.
			customersInQueue[0].SetProgressBar(Singleton<FloorManager> .Instance.angryCustomerTime);
			customersInQueue[0].SetMood(CUSTOMERMOOD.ANGRY);
			customerAngryNoProductStepper = new Stepper(Singleton<FloorManager> .Instance.angryCustomerTime, false, delegate {
				customersInQueue[0].DescentCustomer((floorNumber + 2) * Singleton<FloorManager> .Instance.customerAscentDuration, Singleton<FloorManager> .Instance.GetDescentPath(queuePositions[0].position, this), 0);
				RemoveFirstCustomer();
				cashierBuisy = false;
			}, delegate {
				if (productQuantity > 0)
				{
					customersInQueue[0].SetMood(CUSTOMERMOOD.HAPPY);
					customersInQueue[0].CancelProgressBar();
					customerAngryNoProductStepper.CancelStepper();
					// Cleared before calling StartCashier, which would otherwise return at its
					// busy check.
					cashierBuisy = false;
					StartCashier();
				}
			}
			);
		}


	}

	void HandOutProduct(int pSteps, Transform pTarget){
		// When stock exceeds the drawn shelf, or nothing is drawn, a fresh product is spawned so
		// the visible shelf stays full. With a maximum of 15 and 16 in stock, the 15 drawn items
		// stay and the count drops to 15.
		if (productQuantity > maxProductsInShelf || productShelf.Count == 0) {
			Transform _newSpawn = PoolManager.Pools["Assets"].Spawn("Product");
			_newSpawn.position = shelfPosition.position;
			currentProduct = _newSpawn.gameObject.GetComponent<Product>();
            currentProduct.SetProductSprite(segmentID, productID, megaUpgrade);
		} else {
			currentProduct = productShelf [productShelf.Count - 1];
			productShelf.Remove (currentProduct);
		}
        // Drawn above every shelf slot while it moves.
        currentProduct.SetSortingOrder(maxProductsInShelf + 1);
        currentProduct.Init(pSteps, pTarget.position, null);
    }

    /// <summary>
    /// Spawns a product at the elevator's product point, aimed at the next empty shelf slot.
    /// pCallBack is handed to Product.Init, and Restock depends on it to add the units.
    /// </summary>
    public void RefillProduct(int pSteps, System.Action pCallBack)
    {
        Transform _newSpawn = PoolManager.Pools["Assets"].Spawn("Product");
        _newSpawn.position = Singleton<FloorManager> .Instance.elevator.productPoint.position;
        _newSpawn.GetComponent<Product>().SetProductSprite(segmentID, productID, megaUpgrade);
        _newSpawn.gameObject.GetComponent<Product>().Init(pSteps, GetEmptyShelfPosition(), pCallBack);
        _newSpawn.gameObject.GetComponent<Product>().SetSortingOrder(maxProductsInShelf + 1);
    }

	/// <summary>
	/// Requests the missing units, limited by the shared elevator capacity. Capacity is deducted at
	/// once, but productQuantity grows only in the callback. With capacity 10, stock 3 and an
	/// elevator capacity of 4, four units are taken, the elevator capacity drops to 0, and the
	/// stock later becomes 7.
	/// </summary>
	public void Restock(){
		if (productQuantity < stockLevel) {
			int _restockCount = stockLevel - productQuantity;
			int _realAdd = 0;
            if (Singleton<FloorManager>.Instance.elevatorCapacity > 0)
            {
                _realAdd = Mathf.Min(_restockCount, Singleton<FloorManager>.Instance.elevatorCapacity);
                Singleton<FloorManager>.Instance.elevatorCapacity -= _realAdd;


                // A single animated product stands for the whole batch of _realAdd units.
                RefillProduct(Singleton<FloorManager>.Instance.restockTime, delegate {
                    productQuantity += _realAdd;
                    UpdateShelf();
                    Singleton<FloorManager>.Instance.UpdateCashier();
                    if (Singleton<FloorManager>.Instance.hasElevatorMan)
                    {
                        // Serving resumes only when an elevator operator is present.
                        StartCashier();
                    }
                });
            }
		}
    }

	/// <summary>
	/// Editor-only helper that draws the ascent path once it has at least two points.
	/// </summary>
	public void OnDrawGizmos(){
		if(customerAscentPath != null && customerAscentPath._points.Length > 1){
			customerAscentPath.DrawHelperLine();
		}
	}
}
