// The host's scenes: what Unity's scene files hold for the intro (scene 0) and the mall (scene 1), in their
// plainest form. Only what the game's code looks up is built here; Blank fills the other references.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PathologicalGames;

public static class Scenes
{
    /// <summary>
    /// The product segment count; segmentNames, customerNames and each floor's FloorSet array are
    /// all indexed by it, so both name arrays need at least this many entries.
    /// </summary>
    const int Segments = 5;
    static readonly string[] segmentNames = { "Food", "Fashion", "Toys", "Tech", "Luxury" };
    static readonly string[] customerNames = { "Students", "Families", "Kids", "Geeks", "Stars" };

    /// <summary>
    /// Root objects made since the last Done call; Done passes each one to Blank.Fill and then
    /// empties the list. Children are not listed, because Fill already walks every descendant of a
    /// root.
    /// </summary>
    static List<GameObject> _built = new List<GameObject>();

    /// <summary>
    /// Host calls these builders by scene index, so scene 0 builds the intro managers and scene 1
    /// builds the mall.
    /// </summary>
    public static void Register()
    {
        Host.RegisterScene(0, BuildIntro);
        Host.RegisterScene(1, BuildMall);
    }

    public static GameObject Make(string pName, Transform pParent = null)
    {
        // Every object starts with a RectTransform in place of a plain Transform, so RectTransform
        // lookups work on any of them.
        GameObject _gameObject = new GameObject(pName, typeof(RectTransform));
        if (pParent != null)
        {
            // Passing false keeps the child's local position, rotation and scale at their defaults
            // under the parent instead of keeping a world position.
            _gameObject.transform.SetParent(pParent, false);
        }
        else
        {
            // Only parentless objects are recorded; Done reaches every other object through these
            // roots.
            _built.Add(_gameObject);
        }
        return _gameObject;
    }

    static T Add<T>(string pName, Transform pParent = null) where T : Component
    {
        return Make(pName, pParent).AddComponent<T>();
    }

    /// <summary>
    /// Objects from Host.Prefab get a RectTransform if they lack one, matching Make, and are
    /// tracked as roots so Done fills their references too.
    /// </summary>
    static GameObject PrefabObject(string pName)
    {
        GameObject _gameObject = Host.Prefab(pName);
        if (_gameObject.GetComponent<RectTransform>() == null)
        {
            _gameObject.AddComponent<RectTransform>();
        }
        _built.Add(_gameObject);
        return _gameObject;
    }

    static T Prefab<T>(string pName) where T : Component
    {
        return PrefabObject(pName).AddComponent<T>();
    }

    /// <summary>
    /// Places a new child at a local point: At("moneyToPoint", floor, 5, 5) sits 5 units right of
    /// and 5 units above the floor's origin.
    /// </summary>
    static Transform At(string pName, Transform pParent, float pX, float pY)
    {
        Transform _transform = Make(pName, pParent).transform;
        _transform.localPosition = new Vector3(pX, pY, 0);
        return _transform;
    }

    /// <summary>
    /// Children are numbered from 0, so Blanks("mall1Floor", t, 19) makes mall1Floor0 through
    /// mall1Floor18.
    /// </summary>
    static Transform[] Blanks(string pName, Transform pParent, int pCount)
    {
        Transform[] _transforms = new Transform[pCount];
        for (int i = 0; i < pCount; i++)
        {
            _transforms[i] = Make(pName + i, pParent).transform;
        }
        return _transforms;
    }

    /// <summary>
    /// Coordinates come in x, y pairs, so six numbers make three points named pName0 to pName2; an
    /// odd last number is dropped by the integer division.
    /// </summary>
    static PolyLine Path(string pName, Transform pParent, params float[] pXY)
    {
        Transform[] _points = new Transform[pXY.Length / 2];
        for (int i = 0; i < _points.Length; i++)
        {
            _points[i] = At(pName + i, pParent, pXY[i * 2], pXY[i * 2 + 1]);
        }
        return new PolyLine(_points);
    }

    /// <summary>
    /// Every game button gets an Image, a Button and a UIElementAnchor; when T is UIElementAnchor,
    /// the anchor just added is returned instead of adding another.
    /// </summary>
    static T Button<T>(GameObject pObject) where T : Component
    {
        GameObject _gameObject = pObject;
        _gameObject.AddComponent<Image>();
        _gameObject.AddComponent<Button>();
        _gameObject.AddComponent<UIElementAnchor>();
        return typeof(T) == typeof(UIElementAnchor) ? _gameObject.GetComponent<T>() : _gameObject.AddComponent<T>();
    }

    /// <summary>
    /// Pop-ups start inactive; Blank.Fill still reaches them because it also collects components on
    /// inactive children.
    /// </summary>
    static T PopUp<T>(string pName, Transform pParent) where T : Component
    {
        T _popUp = Add<T>(pName, pParent);
        _popUp.gameObject.SetActive(false);
        return _popUp;
    }

    /// <summary>
    /// Must stay the last step of each builder: Fill only creates blanks for references that are
    /// still null, so everything the builder assigns must already be in place.
    /// </summary>
    static void Done()
    {
        // Fill only adds children under existing components, never new roots, so the list does not
        // grow while this loop runs.
        for (int i = 0; i < _built.Count; i++)
        {
            Blank.Fill(_built[i]);
        }
        _built.Clear();
    }

    static void BuildIntro()
    {
        // Each intro manager sits on its own root object named after its type.
        Add<GameManager>("GameManager");
        // the scene's "log events to PlayFab" switch
        Add<PlayFabManager>("PlayFabManager").logEventToPlayFab = System.Environment.GetEnvironmentVariable("PLAYFAB_LOGEVENTS") == "1";
        Add<AdsManager>("AdsManager");
        Add<PurchaseManager>("PurchaseManager");
        Add<GooglePlayManager>("GooglePlayManager");
        Add<FBManager>("FBManager");
        Add<IntroManager>("IntroManager");
        Add<LoginManager>("LoginManager");
        Done();
    }

    static void BuildMall()
    {
        Camera _camera = Add<Camera>("Main Camera");
        // Orthographic size is half the view height, so the camera sees 120 world units from top
        // to bottom.
        _camera.orthographic = true;
        _camera.orthographicSize = 60;
        MallManager _mallManager = Add<MallManager>("MallManager");
        // One content set per mall, numbered 1 to 3 for BuildMallContent.
        _mallManager.mallContent = new MallContent[3];
        for (int i = 0; i < 3; i++)
        {
            _mallManager.mallContent[i] = BuildMallContent(i + 1);
        }
        Add<StepManager>("StepManager");
        Add<SaveGameManager>("SaveGameManager");
        Add<GameStateManager>("GameStateManager");
        Add<CameraManager>("CameraManager").targetY = -10;
        Add<ElevatorButtonHelper>("ElevatorButtonHelper");
        BuildGui();
        BuildNotifications();
        TutorialManager _tutorial = Add<TutorialManager>("TutorialManager");
        // The panel is a child of the manager and holds the tutorial text; its Button sends every
        // click to NextStep, so tapping the panel advances the tutorial.
        _tutorial.tutorialPanel = Make("TutorialPanel", _tutorial.transform);
        _tutorial.tutorialPanel.AddComponent<Button>().onClick.AddListener(_tutorial.NextStep);
        _tutorial.tutorialText = Add<TextMeshProUGUI>("TutorialText", _tutorial.tutorialPanel.transform);
        BuildFloorManager();
        Done();
    }

    /// <summary>
    /// Each mall gets a ContentManager and a SpawnPool from prefabs. Five segments of four products
    /// give 20 small sprites and 20 sprites in each of the five big sets, and two customers per
    /// segment give ten customer prefabs. The pool gets those ten plus Product, ShelfCompartment,
    /// DollarSmall and an arrow, 14 prefabs in all.
    /// </summary>
    static MallContent BuildMallContent(int pMall)
    {
        MallContent _content = new MallContent();
        ContentManager _contentManager = Prefab<ContentManager>("ContentManager");
        SpawnPool _pool = Prefab<SpawnPool>("Pool");
        _pool.poolName = "Assets";
        // one set of big product pictures per mega upgrade: basic, bronze, silver, gold, diamond
        _contentManager.bigSprites = new List<ContentManager.SpriteContainer>();
        for (int i = 0; i < 5; i++)
        {
            _contentManager.bigSprites.Add(new ContentManager.SpriteContainer { sprites = new List<Sprite>() });
        }
        _contentManager.smallsprites = new List<Sprite>();
        _contentManager.productSegments = new List<ContentManager.ProductSegment>();
        _contentManager.customers = new List<ContentManager.BuyMoreCustomers>();
        for (int i = 0; i < Segments; i++)
        {
            ContentManager.ProductSegment _segment = new ContentManager.ProductSegment();
            _segment.name = segmentNames[i];
            _segment.myProducts = new List<ContentManager.BuyMoreProduct>();
            ContentManager.BuyMoreCustomers _customers = new ContentManager.BuyMoreCustomers();
            _customers.name = customerNames[i];
            _customers.customers = new List<Transform>();
            _customers.customerImage = new Texture2D[2];
            // Each product adds one small sprite and one sprite to every big set, so product j of
            // segment i sits at index i * 4 + j in all of these lists.
            for (int j = 0; j < 4; j++)
            {
                ContentManager.BuyMoreProduct _product = new ContentManager.BuyMoreProduct();
                // Names read "Food 1" to "Food 4", and so on for each segment.
                _product.productName = segmentNames[i] + " " + (j + 1);
                _product.id = ToolCollection.GetProductIDbyIndex(i, j);
                _segment.myProducts.Add(_product);
                _contentManager.smallsprites.Add(new Sprite());
                foreach (ContentManager.SpriteContainer _sprites in _contentManager.bigSprites)
                {
                    _sprites.sprites.Add(new Sprite());
                }
            }
            // Two customer types per segment, each with a 138 by 232 image and a prefab named like
            // "Students_1_0" for segment 0, mall 1, type 0.
            for (int j = 0; j < 2; j++)
            {
                _customers.customerImage[j] = new Texture2D(138, 232);
                Transform _customer = CustomerPrefab(customerNames[i] + "_" + pMall + "_" + j);
                _customers.customers.Add(_customer);
                // The same customer transform goes both into the segment's list and into the pool.
                _pool.prefabs.Add(_customer);
            }
            _contentManager.productSegments.Add(_segment);
            _contentManager.customers.Add(_customers);
        }
        _pool.prefabs.Add(Prefab<Product>("Product").transform);
        _pool.prefabs.Add(Prefab<ShelfCompartment>("ShelfCompartment").transform);
        _pool.prefabs.Add(Prefab<DollarSmall>("DollarSmall").transform);
        _pool.prefabs.Add(ArrowPrefab());
        _content.contentManager = _contentManager.gameObject;
        _content.valueLibraries = Prefab<ValueLibrary>("ValueLibrary").gameObject;
        _content.pool = _pool.gameObject;
        // The mall root has no parent, so Done fills it as well, and it starts hidden.
        _content.mall = Make("Mall " + pMall).transform;
        _content.mall.gameObject.SetActive(false);
        return _content;
    }

    static Transform CustomerPrefab(string pName)
    {
        CustomerBase _customer = Prefab<CustomerBase>(pName);
        // Each customer carries an angryFace sprite child sized 2 by 2 units.
        _customer.angryFace = Add<SpriteRenderer>("angryFace", _customer.transform);
        _customer.angryFace.size = new Vector2(2, 2);
        return _customer.transform;
    }

    static Transform ArrowPrefab()
    {
        // Each call makes a separate arrow prefab whose anchor field holds its own
        // UIElementAnchor; BuildGui and every mall pool get one each.
        ArrowButton _arrow = Prefab<ArrowButton>("ArrowButton");
        _arrow.anchor = _arrow.gameObject.AddComponent<UIElementAnchor>();
        return _arrow.transform;
    }

    static void BuildGui()
    {
        GuiManager _gui = Add<GuiManager>("GuiManager");
        Transform _parent = _gui.transform;
        _gui.canvas = Add<Canvas>("Canvas", _parent);
        // The canvas is 1080 by 1920 units, a portrait phone layout.
        _gui.canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, 1920);
        _gui.arrowPreFab = ArrowPrefab();
        // Button<T> returns the added script, so .gameObject is what gets stored; the two
        // new-floor buttons send clicks straight to the matching GuiManager methods.
        _gui.newFloorButton = Button<ButtonNewFloor>(Make("NewFloorButton", _parent)).gameObject;
        _gui.newFloorButtonMegaCoins = Button<ButtonNewFloorMegaCoins>(Make("NewFloorButtonMegaCoins", _parent)).gameObject;
        _gui.newFloorButton.GetComponent<Button>().onClick.AddListener(_gui.BuyFloor);
        _gui.newFloorButtonMegaCoins.GetComponent<Button>().onClick.AddListener(_gui.BuyFloorCoins);
        // The prestige button has no script of its own, so Button<UIElementAnchor> hands back the
        // anchor it already added.
        _gui.prestigeButton = Button<UIElementAnchor>(Make("PrestigeButton", _parent)).gameObject;
        _gui.prestigeButton.GetComponent<Button>().onClick.AddListener(_gui.PrestigePopUp);
        _gui.elevatorButton = Button<ButtonElevator>(Make("ElevatorButton", _parent)).gameObject;
        _gui.idleTrendUp = Add<Image>("IdleTrendUp", _parent).GetComponent<RectTransform>();

        // Each of these pop-ups is stored by its RectTransform and starts hidden.
        _gui.idlePopUp = PopUp<PopUpIdle>("IdlePopUp", _parent).GetComponent<RectTransform>();
        _gui.settingsPopUp = PopUp<PopUpSettings>("SettingsPopUp", _parent).GetComponent<RectTransform>();
        _gui.shopPopUp = PopUp<PopUpShop>("ShopPopUp", _parent).GetComponent<RectTransform>();
        _gui.ratePopUp = PopUp<PopUpRate>("RatePopUp", _parent).GetComponent<RectTransform>();
        _gui.prestigePopUp = PopUp<PopUpPrestige>("PrestigePopUp", _parent).GetComponent<RectTransform>();
        _gui.quitPopUp = PopUp<PopUpQuit>("QuitPopUp", _parent).GetComponent<RectTransform>();
        _gui.productLevelPopUp = PopUp<PopUpProductLevel>("ProductLevelPopUp", _parent).GetComponent<RectTransform>();
        // The cashier, shelf and elevator pop-ups each get a level selector that refers back to
        // the pop-up.
        PopUpCashier _cashier = PopUp<PopUpCashier>("CashierPopUp", _parent);
        _cashier.multiLevelContainer = MultiLevel(_cashier.gameObject);
        _gui.cashierPopUp = _cashier.GetComponent<RectTransform>();
        PopUpShelf _shelf = PopUp<PopUpShelf>("ShelfPopUp", _parent);
        _shelf.multiLevelContainer = MultiLevel(_shelf.gameObject);
        _gui.shelfPopUp = _shelf.GetComponent<RectTransform>();
        PopUpElevator _elevator = PopUp<PopUpElevator>("ElevatorPopUp", _parent);
        _elevator.multiLevelContainer = MultiLevel(_elevator.gameObject);
        _gui.elevatorPopUp = _elevator.GetComponent<RectTransform>();

        PopUpDoubleSpeed _double = PopUp<PopUpDoubleSpeed>("DoublePopUp", _parent);
        // The double-speed pop-up gets exactly two super-cash slots, at index 0 and 1.
        _double.superCashContainer = new GameObject[] { Make("superCash0", _double.transform), Make("superCash1", _double.transform) };
        _gui.doublePopUp = _double.GetComponent<RectTransform>();

        PopUpMallSelection _malls = PopUp<PopUpMallSelection>("MallSelectionPopUp", _parent);
        // Nineteen floor markers per mall for the mall-selection pop-up.
        _malls.mall1Floors = Blanks("mall1Floor", _malls.transform, 19);
        _malls.mall2Floors = Blanks("mall2Floor", _malls.transform, 19);
        _malls.mall3Floors = Blanks("mall3Floor", _malls.transform, 19);
        _malls.miniPopUps = new MiniPopUpMallSelect[3];
        for (int i = 0; i < 3; i++)
        {
            MiniPopUpMallSelect _mini = Add<MiniPopUpMallSelect>("MiniPopUp" + i, _malls.transform);
            // the mall's select button sits in its unlocked panel
            int _mall = i + 1;
            _mini.unlockedContainer = Make("unlockedContainer", _mini.transform);
            _mini.buttonSelect = Make("buttonSelect", _mini.unlockedContainer.transform);
            _mini.buttonSelect.AddComponent<Button>().onClick.AddListener(() => _malls.SelectMall(_mall));
            _malls.miniPopUps[i] = _mini;
        }
        _gui.mallSelectionPopUp = _malls.GetComponent<RectTransform>();

        CustomerPopUp _customers = PopUp<CustomerPopUp>("CustomerPopUp", _parent);
        // The customer and product list pop-ups take their item prefabs from Host.Prefab, and
        // spacerSmall is requested separately for each of them.
        _customers.customerPreFab = Prefab<CustomerItem>("CustomerItem").transform;
        _customers.spacerSmallPreFab = PrefabObject("spacerSmall").transform;
        _gui.customerPopUp = _customers.GetComponent<RectTransform>();

        PopUpProduct _products = PopUp<PopUpProduct>("ProductPopUp", _parent);
        _products.categoryPreFab = Prefab<CategoryItem>("CategoryItem").transform;
        _products.productPreFab = Prefab<ProductItem>("ProductItem").transform;
        _products.segmentLockedPreFab = Prefab<SegmentLockedItem>("SegmentLockedItem").transform;
        _products.spacerSmallPreFab = PrefabObject("spacerSmall").transform;
        _gui.productPopUp = _products.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Three level buttons, each a Button child with an Image on the same object and a child text
    /// named Text; multiLevelReceiver refers back to the pop-up that owns the container.
    /// </summary>
    static MultiLevelContainer MultiLevel(GameObject pReceiver)
    {
        MultiLevelContainer _container = Add<MultiLevelContainer>("MultiLevelContainer", pReceiver.transform);
        _container.multiLevelReceiver = pReceiver;
        _container.levelButtons = new MultiLevelContainer.MultiButton[3];
        for (int i = 0; i < 3; i++)
        {
            _container.levelButtons[i].button = Add<Button>("LevelButton" + i, _container.transform);
            _container.levelButtons[i].buttonBackground = _container.levelButtons[i].button.gameObject.AddComponent<Image>();
            _container.levelButtons[i].buttonText = Add<TextMeshProUGUI>("Text", _container.levelButtons[i].button.transform);
        }
        return _container;
    }

    static void BuildNotifications()
    {
        NotificationManager _notifications = Add<NotificationManager>("NotificationManager");
        Transform _parent = _notifications.transform;
        // Five notifications in a fixed order; only the product and mega-coin ones have their own
        // scripts, and the others are plain objects.
        _notifications.allNotifications = new GameObject[]
        {
            Add<NotificationProduct>("NewProduct", _parent).gameObject,
            Make("NewMall", _parent),
            Make("TopFloor", _parent),
            Add<NotificationMegaCoins>("NewMegaCoins", _parent).gameObject,
            Make("NoInternet", _parent)
        };
    }

    static void BuildFloorManager()
    {
        FloorManager _floorManager = Add<FloorManager>("FloorManager");
        Transform _parent = _floorManager.transform;
        // The mall starts without advertising, a cashier or an elevator man.
        _floorManager.hasAdvertizement = false;
        _floorManager.hasCashier = false;
        _floorManager.hasElevatorMan = false;
        _floorManager.newCustomerInterval = 150;
        _floorManager.customerAscentDuration = 300;
        // Must be set before FloorPrefab below, which makes one more queue position than this
        // value: 4 gives 5.
        _floorManager.maxCustomersInLine = 4;

        // The open-mall button exists from the start but stays hidden.
        _floorManager.openMallButton = Add<Button>("OpenMallButton", _parent);
        _floorManager.openMallButton.gameObject.SetActive(false);
        _floorManager.tutorialCashierButton = Button<TutorialCashierButton>(Make("TutorialCashierButton", _parent));
        _floorManager.tutorialDeliveryButton = Button<TutorialDeliveryButton>(Make("TutorialDeliveryButton", _parent));

        _floorManager.floorPrefab = FloorPrefab(_floorManager.maxCustomersInLine + 1);
        // The sign, shelf, product and swap buttons are prefab roots rather than children of
        // FloorManager.
        _floorManager.cashSign = Button<SignCashier>(PrefabObject("CashSign")).transform;
        _floorManager.shelfButton = ShelfButtonPrefab();
        _floorManager.productButton = Button<ButtonProduct>(PrefabObject("ProductButton")).transform;
        _floorManager.productSwap = Button<ButtonSwap>(PrefabObject("ProductSwap")).transform;

        _floorManager.signSpinner = Add<SignSpinner>("SignSpinner", _parent).gameObject;
        // The elevator point at x 40 matches the elevatorPoint on each floor.
        _floorManager.elevatorPoint = At("ElevatorPoint", _parent, 40, 0);
        _floorManager.newFloorButtonAnchor = At("NewFloorButtonAnchor", _parent, 0, 50);
        _floorManager.elevatorButtonAnchor = At("ElevatorButtonAnchor", _parent, 40, 10);

        GroundFloor _ground = Add<GroundFloor>("GroundFloor", _parent);
        Transform _groundTransform = _ground.transform;
        // All ground paths lie along y 0. Walkers cross from x -100 to -45 and on to 100.
        // Customers enter at -45, walk to -30 and rise to y 33, where the floors' ascent path also
        // ends, and they leave from -35 back to -100.
        _ground.walkingPath01 = Path("walkingPath01_", _groundTransform, -100, 0, -45, 0);
        _ground.walkingPath02 = Path("walkingPath02_", _groundTransform, -45, 0, 100, 0);
        _ground.customerEntryPath = Path("customerEntryPath", _groundTransform, -45, 0, -30, 0, -30, 33);
        _ground.customerExitPath = Path("customerExitPath", _groundTransform, -35, 0, -100, 0);
        _ground.entranceDoor = Add<ElevatorDoors>("EntranceDoor", _groundTransform);
        _ground.elevatorDoors = Add<ElevatorDoors>("ElevatorDoors", _groundTransform);
        _floorManager.groundFloor = _ground;

        _floorManager.elevator = Add<Elevator>("Elevator", _parent);
        _floorManager.truck = Add<DeliveryTruck>("Truck", _parent);
        _floorManager.truck.deliveryBox = Add<DeliveryBox>("DeliveryBox", _floorManager.truck.transform);
        _floorManager.truck.deliveryBox.boxNumber = Add<TextMeshPro>("BoxNumber", _floorManager.truck.deliveryBox.transform);
        _floorManager.truck.deliveryBox.boxNumber.gameObject.AddComponent<MeshRenderer>();
    }

    static Transform FloorPrefab(int pQueueLength)
    {
        // A floor prefab with one FloorSet child per segment.
        FloorBase _floor = Prefab<FloorBase>("Floor");
        Transform _transform = _floor.transform;
        _floor.floorSets = new FloorSet[Segments];
        for (int i = 0; i < Segments; i++)
        {
            _floor.floorSets[i] = Add<FloorSet>("FloorSet" + i, _transform);
        }
        // The ascent and skip paths both run from (-30, 0) to (-30, 33), the same x as
        // escalatorUpPoint.
        _floor.customerAscentPath = Path("customerAscentPath", _transform, -30, 0, -30, 33);
        _floor.customerSkipPath = Path("customerSkipPath", _transform, -30, 0, -30, 33);
        _floor.queuePositions = new Transform[pQueueLength];
        for (int i = 0; i < pQueueLength; i++)
        {
            // Queue positions step 6 units right from x 10, so five of them sit at 10, 16, 22, 28
            // and 34.
            _floor.queuePositions[i] = At("queuePosition" + i, _transform, 10 + 6 * i, 0);
        }
        _floor.moneyToPoint = At("moneyToPoint", _transform, 5, 5);
        _floor.shelfPosition = At("shelfPosition", _transform, -15, 12);
        _floor.escalatorUpPoint = At("escalatorUpPoint", _transform, -30, 0);
        _floor.escalatorDownPoint = At("escalatorDownPoint", _transform, -35, 0);
        _floor.elevatorPoint = At("elevatorPoint", _transform, 40, 0);
        _floor.elevatorDoors = Add<ElevatorDoors>("ElevatorDoors", _transform);
        return _transform;
    }

    static Transform ShelfButtonPrefab()
    {
        // button and elementAnchor point at the Button and the UIElementAnchor that Button<T>
        // added to the same object.
        ButtonShelf _shelf = Button<ButtonShelf>(PrefabObject("ShelfButton"));
        _shelf.button = _shelf.GetComponent<Button>();
        _shelf.elementAnchor = _shelf.GetComponent<UIElementAnchor>();
        return _shelf.transform;
    }
}
