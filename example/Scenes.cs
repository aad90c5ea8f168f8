/*
 * Builds the game's content in code for FarmHost.Start. MakeAssetsAndPrefabs fills the assets and
 * prefabs dictionaries, and RegisterScenes gives EngineHost one builder per scene index to run
 * when that scene loads. Builders make objects with Obj, attach components with Add and fill their
 * members by name from anonymous objects through Set and Coerce, so every property name there must
 * match a member of the script. The scenes after the menu share one canvas holding a GUIThings:
 * BuildMain creates it only if none is found. The Animals, Auction, Fields and Store builders look
 * it up with FindObjectOfType and use it with no null check, so it must already exist when they
 * run. The layer constants serve both as object layers and, shifted as 1 << n, as the masks handed
 * to scripts.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part of loading: makes the assets and prefabs once and registers one builder
/// per scene, with the objects, components and field values that the scenes hold.
/// </summary>
public static partial class FarmHost
{
    /// <summary>
    /// Layer indices; for example Barn is layer 6, so its mask is 1 &lt;&lt; 6 = 64.
    /// </summary>
    const int Ground = 3, Barn = 6, Insert = 7, Exit = 8;
    /// <summary>
    /// Keyed by name. Wheat and Corn are stored first as InventoryItems and then replaced by their
    /// Crops assets, so lookups made after MakeAssetsAndPrefabs return the crop.
    /// </summary>
    static readonly Dictionary<string, Item> assets = new Dictionary<string, Item>();
    static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    // Helpers: make an object, add a text, set serialized fields by name as the engine's loader does.
    static GameObject Obj(string name, Transform parent = null, Vector3 at = default, Vector3? scale = null,
        string tag = null, int layer = 0, bool active = true, bool box = false, float yaw = 0)
    {
        // Objects with no tag get "Untagged".
        var go = new GameObject(name) { tag = tag ?? "Untagged", layer = layer };
        if (parent != null) go.transform.SetParent(parent);
        // Position, rotation and scale are set after parenting, so they are local to the parent;
        // the rotation is a turn about y only.
        go.transform.localPosition = at;
        go.transform.localRotation = Quaternion.Euler(0, yaw, 0);
        go.transform.localScale = scale ?? new Vector3(1, 1, 1);
        if (box) go.AddComponent<Collider>();
        // Deactivated last, after everything else is set up.
        if (!active) go.SetActive(false);
        return go;
    }

    static T Add<T>(GameObject go, object fields = null) where T : Component
    {
        T component = go.AddComponent<T>();
        // Members are filled after the component is added, through the same reflection setter the
        // command line uses.
        if (fields != null) Set(component, fields);
        return component;
    }

    static TextMeshProUGUI Text(string name, Transform parent, string text = "") =>
        Add<TextMeshProUGUI>(Obj(name, parent), new { text });

    /// <summary>
    /// Searches depth-first: a direct child is tried before descending, and each child's subtree is
    /// searched in order. Returns null when nothing matches.
    /// </summary>
    static Transform Under(Transform root, string name) =>
        root.Find(name) ?? root.Cast<Transform>().Select(t => Under(t, name)).FirstOrDefault(t => t != null);

    static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);
    /// <summary>
    /// Throws if the name is missing, or if the asset stored under it is of another kind.
    /// </summary>
    static T A<T>(string name) where T : Item => (T)assets[name];

    static T Asset<T>(string name, object fields) where T : Item, new()
    {
        // Name and icon default to the asset name; the fields passed in can still override them.
        var item = new T { name = name, Name = name, Icon = new Sprite { name = name } };
        Set(item, fields);
        assets[name] = item;
        return item;
    }

    static void MakeAssetsAndPrefabs()
    {
        // Clearing both dictionaries means each Start rebuilds every asset and prefab from
        // scratch.
        assets.Clear();
        prefabs.Clear();
        // Prefabs live under this inactive holder, which is kept across scene loads, so they are
        // never active in the hierarchy. Named therefore prefers a live scene object over a prefab
        // with the same name.
        var holder = Obj("Prefabs", active: false);
        Object.DontDestroyOnLoad(holder);
        GameObject Prefab(string name, string tag = null, Vector3? scale = null, int layer = 0, bool box = false) =>
            prefabs[name] = Obj(name, holder.transform, scale: scale, tag: tag, layer: layer, box: box);

        var hay = Asset<Food>("Hay", new { cost = 10f });
        var grain = Asset<Food>("Grain", new { cost = 15f });
        foreach ((string name, float amount) in new[] { ("Milk", 25f), ("Wool", 40f), ("Egg", 10f), ("Wheat", 5f), ("Corn", 6f) })
            Asset<InventoryItems>(name, new { SellAmount = amount });
        foreach ((string name, float cost) in new[] { ("Wheat", 50f), ("Corn", 60f) })
        {
            // Four growth-stage prefabs per crop, named Wheat0 to Wheat3 and Corn0 to Corn3.
            var stages = Enumerable.Range(0, 4).Select(i => Prefab(name + i)).ToArray();
            // sellItem reads assets[name] before Asset stores the crop under the same key, so each
            // crop sells the InventoryItems of its name.
            Asset<Crops>(name, new { cost, GrowTime = 5f, tag = name, sellItem = assets[name], Prefabs = stages });
        }
        // Three barn levels share one prefab setup: tag BarnFirst, scale 6x4x6, Barn layer and a
        // collider. Barn3 costs 100000 and has a build time of 0.
        foreach ((int level, float cost, float time) in new[] { (1, 100f, 2f), (2, 300f, 3f), (3, 100000f, 0f) })
            Asset<Objects>("Barn" + level, new { cost, BuildTime = time, Prefab = Prefab("Barn" + level, "BarnFirst", V(6, 4, 6), Barn, true) });
        // Each tuple gives an animal's name, cost, level, produced item, food and prompt verb; for
        // Sheep the prompts become "Shear: E" and "Shearing".
        foreach ((string name, float cost, Level level, string item, Food food, string work) in new[]
            { ("Cow", 100f, Level.One, "Milk", hay, "Milk"), ("Sheep", 80f, Level.Two, "Wool", hay, "Shear"), ("Chicken", 40f, Level.One, "Egg", grain, "Collect") })
        {
            GameObject animal = Prefab(name);
            // The clickable part is the Body child: a collider on the Insert layer tagged "Animal"
            // plus the name, such as "AnimalCow".
            var body = Obj("Body", animal.transform, V(0, 1, 0), V(3, 2, 3), "Animal" + name, Insert, box: true);
            var timer = Add<TextMeshPro>(Obj("Timer", animal.transform, V(0, 2.5f, 0)));
            Add<AnimalScript>(animal, new { wanderRadius = 1f, wanderTimer = 4f, textMesh = timer, Parts = new[] { body } });
            Add<UnityEngine.AI.NavMeshAgent>(animal, new { speed = 1f });
            Asset<Animals>(name, new
            {
                tag = name, cost, Level = level, ReadyTime = 20f, WorkTime = 2f, feedBuffLength = 10, WorkItem = assets[item],
                PossibleFoods = new[] { food }, Prefab = animal, AuctionPrefab = Prefab(name + "Lot", "Auction"),
                BeforeWorkMessage = work + ": E", WorkMessage = work + "ing", BeforeFeedMessage = "Feed: Q", FeedMessage = "Feeding"
            });
        }
        // Crop prefab tagged Dirt, with a half-size collider; the Fields machines receive it as
        // ObjectParent.
        Add<CropMain>(Prefab("Crop", "Dirt", V(0.5f, 0.5f, 0.5f), box: true));
        // The Tile prefab holds two texts and an icon; both Select and GUIThings receive it as
        // Prefab.
        var tile = Prefab("Tile");
        Text("Text (TMP)", tile.transform);
        Text("Text (TMP) (1)", tile.transform);
        Add<Image>(Obj("Icon", tile.transform));
    }

    static void RegisterScenes()
    {
        // These indices are the numbers that Start and the "load" command take; for example "load
        // 4" builds Fields.
        UnityEngine.EngineHost.RegisterScene(0, "Menu", BuildMenu);
        UnityEngine.EngineHost.RegisterScene(1, "Main", BuildMain);
        UnityEngine.EngineHost.RegisterScene(2, "Animals", BuildAnimals);
        // Auction and Store scenes hold only a camera and a Select-only player, made by Seat.
        UnityEngine.EngineHost.RegisterScene(3, "Auction", () => Seat(V(0, 1.5f, -5)));
        UnityEngine.EngineHost.RegisterScene(4, "Fields", BuildFields);
        UnityEngine.EngineHost.RegisterScene(5, "Store", () => Seat(V(0, 0, 0)));
        UnityEngine.EngineHost.RegisterScene(6, "Tutorial", BuildTutorial);
    }

    static void BuildMenu()
    {
        var menu = Obj("Menu");
        var options = Obj("OptionsMenu", menu.transform, active: false);
        // The options page starts hidden and the sensitivity slider starts at 100.
        Add<WorkMenu>(menu, new { MainMenu = Obj("MainMenu", menu.transform), OptionsMenu = options, sensSlider = Add<Slider>(Obj("SensSlider", options.transform), new { value = 100f }) });
        var dropdowns = Obj("Dropdowns");
        Add<DropdownSample>(dropdowns, new
        {
            text = Text("Selection", dropdowns.transform),
            dropdownWithoutPlaceholder = Add<TMP_Dropdown>(Obj("Dropdown", dropdowns.transform), new { value = 0 }),
            dropdownWithPlaceholder = Add<TMP_Dropdown>(Obj("DropdownPlaceholder", dropdowns.transform), new { value = -1 })
        });
        Add<Camera>(Obj("Camera", tag: "MainCamera"));
    }

    /// <summary>Ground, the two spots (MainBarn and ResetPOV) and the exit door.</summary>
    static (GameObject, GameObject) Area(Vector3 door, Vector3 doorScale)
    {
        // The ground is 200 by 200 and one unit thick, centred at y = -0.5, so its top surface
        // lies at y = 0.
        Obj("Ground", at: V(0, -0.5f, 0), scale: V(200, 1, 200), layer: Ground, box: true);
        Obj("ExitDoor", at: door, scale: doorScale, layer: Exit, box: true);
        return Spots();
    }

    /// <summary>
    /// MainBarn sits 10 units ahead and turned 180 degrees; ResetPOV is at the origin.
    /// </summary>
    static (GameObject, GameObject) Spots() => (Obj("MainBarn", at: V(0, 0, 10), yaw: 180), Obj("ResetPOV"));

    /// <summary>
    /// A scene seen through one camera: the player is Select only, as in Fields, since Select
    /// clears the prompt in these scenes and GUIThings takes the scene's Select on every trip.
    /// </summary>
    static void Seat(Vector3 cameraAt)
    {
        // This player has no tag, no Rigidbody and no movement scripts, unlike the one Rig builds.
        var camera = Add<Camera>(Obj("Camera", at: cameraAt, tag: "MainCamera"));
        Selector(Obj("Player"), camera, Object.FindObjectOfType<GUIThings>(), Spots());
    }

    static Select Rig(int scene, GUIThings gui, (GameObject, GameObject) spots)
    {
        // The walking player: tagged Main, with gravity turned off and the ground mask 1 << 3 = 8
        // given to Movement.
        var player = Obj("Player", tag: "Main");
        Add<Rigidbody>(player, new { useGravity = false });
        Add<Movement>(player, new { MoveSpeed = 5f, Ground = 1 << Ground, groundDrag = 5f });
        Add<StopGravity>(player, new { Scene = scene });
        Add<WorkPlacing>(player);
        var orientation = Obj("Orientation", player.transform);
        var cameraPos = Obj("CameraPos", player.transform, V(0, 1.6f, 0));
        // The camera holder is a separate root that MoveCamera keeps at CameraPos, 1.6 units above
        // the player; CamLook on the camera is given the player's Orientation child.
        var holder = Obj("CameraHolder");
        Add<MoveCamera>(holder, new { camPosition = cameraPos.transform });
        var camera = Obj("Camera", holder.transform, tag: "MainCamera");
        Add<CamLook>(camera, new { orientation = orientation.transform });
        return Selector(player, Add<Camera>(camera), gui, spots);
    }

    static Select Selector(GameObject player, Camera cam, GUIThings gui, (GameObject mainBarn, GameObject resetPov) spots)
    {
        // All UI parts are found under the canvas by name, so they must match the names
        // BuildCanvas uses.
        Transform canvas = gui.transform;
        var hold = Under(canvas, "HoldSlider");
        return Add<Select>(player, new
        {
            cam, pickupRange = 12f, SelectBarnLayer = 1 << Barn, InsertLayer = 1 << Insert, MoveSceneLayer = 1 << Exit,
            HoverText = Under(canvas, "HoverText").GetComponent<TextMeshProUGUI>(), holdSlider = hold.gameObject,
            slider = hold.GetComponent<Slider>(), holdTimeRequired = 1f, CameraObj = cam.gameObject,
            ResetPOVPosition = spots.resetPov.transform, MainObject = player, Prefab = prefabs["Tile"],
            PlaceUI = Under(canvas, "PlaceUI").gameObject, Inventory = Under(canvas, "Inventory").gameObject,
            CurrentBarn = new[] { A<Objects>("Barn1"), A<Objects>("Barn2"), A<Objects>("Barn3") },
            CurrentBarnObject = A<Objects>("Barn1"), MainBarn = spots.mainBarn, gui
        });
    }

    static GUIThings BuildCanvas()
    {
        var canvas = Obj("Canvas", tag: "Canvas");
        Transform c = canvas.transform;
        Text("MoneyCounter", c);
        Text("HoverText", c);
        Add<Slider>(Obj("HoldSlider", c, active: false));
        // PlaceUI sits under Inventory, so it stays hidden while Inventory is inactive.
        Obj("PlaceUI", Obj("Inventory", c, active: false).transform);
        Obj("MoveScenes", c, active: false);
        Add<CanvasGroup>(Obj("FadeStart", c));
        // The black screen starts fully transparent.
        Add<CanvasGroup>(Obj("BlackScreen", c), new { alpha = 0f });
        Obj("ExitButton", c, active: false);
        var pause = Obj("PauseMenu", c, active: false);
        Obj("PauseButtons", pause.transform);
        Add<Slider>(Obj("PauseSensSlider", Obj("PauseOptions", pause.transform, active: false).transform));
        var auctionUI = Obj("AuctionUI", c, active: false);
        foreach (string name in new[] { "LotName", "LotIcon", "LotLevel", "LotCost", "LotCountdown", "SpeedText" })
            if (name == "LotIcon") Add<Image>(Obj(name, auctionUI.transform)); else Text(name, auctionUI.transform);
        Obj("HaveBet", auctionUI.transform, active: false);
        var storeUI = Obj("StoreUI", c, active: false);
        Text("BackExitText", storeUI.transform);
        // Only StoreHome, the first page, starts active.
        var pages = new[] { "StoreHome", "SellPage", "FoodPage", "SeedPage" }.Select((n, i) => Obj(n, storeUI.transform, active: i == 0)).ToArray();
        Text("SellText", pages[1].transform);
        Text("SellButtonText", pages[1].transform);

        // An unknown name throws here, because Under returns null.
        GameObject Find(string name) => Under(c, name).gameObject;
        T Child<T>(string name) where T : Component => Find(name).GetComponent<T>();
        var view = Add<Canvas>(canvas);
        // GUIThings is created before the store and auction exist, so those two members are filled
        // in afterwards by the Set call further down.
        var gui = Add<GUIThings>(canvas, new
        {
            SetMoney = 1000f, MoneyCounter = Child<TextMeshProUGUI>("MoneyCounter"), MoveScenesGUI = Find("MoveScenes"),
            FadeStartObjects = Find("FadeStart"), InventoryBackground = Find("Inventory"), PlaceUI = Find("PlaceUI").transform,
            Prefab = prefabs["Tile"], BlackScreen = Find("BlackScreen"), canvas = view, ExitButtonObject = Find("ExitButton"),
            AuctionActiveObject = auctionUI, StoreActiveObject = storeUI
        });
        // A second WorkMenu on the canvas drives the pause menu, separate from the one in the Menu
        // scene.
        Add<WorkMenu>(canvas, new { Menu = pause, OptionsOptionsMenu = Find("PauseOptions"), StopStopMenu = Find("PauseButtons"), sensSlider = Child<Slider>("PauseSensSlider") });
        var store = Add<StoreUI>(canvas, new
        {
            ActivateObjects = pages, ActiveBools = new bool[4], MoveScenesGUI = Find("MoveScenes"), StoreGUI = storeUI,
            MoneyCounter = Child<TextMeshProUGUI>("MoneyCounter"), SellText = Child<TextMeshProUGUI>("SellText"),
            SellButtonText = Child<TextMeshProUGUI>("SellButtonText"), BackExitButtonText = Child<TextMeshProUGUI>("BackExitText")
        });
        // The same three animals serve as both the current and the possible auction roster, capped
        // at 3.
        Animals[] roster = { A<Animals>("Cow"), A<Animals>("Sheep"), A<Animals>("Chicken") };
        var auction = Add<Auction>(canvas, new
        {
            auctionRoster = roster, possibleAuctionRoster = roster, maxAuctionRosterSize = 3, animalRotateSpeed = 1f,
            HaveBetImage = Find("HaveBet"), nameText = Child<TextMeshProUGUI>("LotName"), icon = Child<Image>("LotIcon"),
            levelText = Child<TextMeshProUGUI>("LotLevel"), costText = Child<TextMeshProUGUI>("LotCost"),
            lastText = Child<TextMeshProUGUI>("LotCountdown"), FFText = Child<TextMeshProUGUI>("SpeedText"), MoveScenesGUI = Find("MoveScenes")
        });
        // Store and auction components start disabled.
        store.enabled = false;
        auction.enabled = false;
        Add<ExtraUIStuff>(canvas);
        Add<WorkCanvas>(canvas);
        Set(gui, new { auction, store });
        return gui;
    }

    static void BuildMain()
    {
        var spots = Area(V(-6, 1.5f, 0), V(1, 3, 3));
        // An existing canvas is reused, and gui.select is assigned only when the canvas is new. A
        // later visit to Main therefore leaves it pointing at whatever it held before.
        GUIThings gui = Object.FindObjectOfType<GUIThings>();
        bool newCanvas = gui == null;
        if (newCanvas) gui = BuildCanvas();
        Select select = Rig(1, gui, spots);
        if (newCanvas) gui.select = select;
        var sun = Obj("Sun");
        // A 120-second day lasts 6000 frames at 0.02 seconds each.
        Add<Cycle>(sun, new { dayDuration = 120f, sun = Add<Light>(sun), sunTransform = sun.transform });
        Add<WorkResetStuff>(Obj("Resetter"), new { objectsToReset = new[] { select.transform } });
    }

    static void BuildAnimals()
    {
        Rig(2, Object.FindObjectOfType<GUIThings>(), Area(V(-6, 1.5f, 0), V(1, 3, 3)));
        // For each animal: a pen on the Insert layer tagged with the animal's name, and five spawn
        // points 0.4 apart around its spawn spot; for example the cow pen is at (0, 1, 10) with
        // spawns around (0, 0, 6).
        foreach ((string name, float x, float z, float spawnX, float spawnZ) in new[] { ("Cow", 0f, 10f, 0f, 6f), ("Sheep", 7f, 7f, 4f, 4f), ("Chicken", -7f, 7f, -4f, 4f) })
        {
            Obj(name + "Pen", at: V(x, 1, z), scale: V(4, 2, 1), tag: name, layer: Insert, box: true);
            var offsets = new[] { V(0, 0, 0), V(0.4f, 0, 0), V(-0.4f, 0, 0), V(0, 0, 0.4f), V(0, 0, -0.4f) };
            // This replaces PossiblePens on the shared asset each time the scene is built.
            A<Animals>(name).PossiblePens = offsets.Select((o, i) => Obj(name + "Spawn" + i, at: V(spawnX, 0, spawnZ) + o)).ToList();
        }
    }

    static void BuildFields()
    {
        // The exit door here is a thin panel 8 units ahead and raised 2.5 units.
        var spots = Area(V(0, 2.5f, 8), V(3, 1, 0.2f));
        var planter = Obj("Planter");
        var combine = Obj("Combine", at: V(0, 0, -20));
        // The field camera rides on the planter's seat, so it moves with the planter.
        var seat = Obj("PlanterSeat", planter.transform, V(0, 2.5f, -3), tag: "Respawn");
        var camera = Add<Camera>(Obj("FieldCamera", seat.transform, tag: "MainCamera"));
        Selector(Obj("Player"), camera, Object.FindObjectOfType<GUIThings>(), spots);
        var panel = Obj("SeedPanel");
        // One seed panel, slider and pair of header texts are shared by both machines and copied
        // onto each by the Set call inside the loop.
        var shared = new
        {
            slider = Add<Slider>(Obj("SeedSlider", panel.transform)), seedName = Text("SeedName", panel.transform),
            HeaderText = Text("HeaderText", null), HeaderTextPickup = Text("HeaderPickupText", null)
        };
        foreach ((GameObject machine, string role, string part) in new[] { (planter, "Planter", "Seeder"), (combine, "Combine", "Reel") })
        {
            // FieldD sits on the driver's seat: the planter's existing seat, or a new seat made on
            // the combine.
            Add<FieldD>(role == "Planter" ? seat : Obj("CombineSeat", combine.transform, V(0, 3, -3), tag: "Respawn"), new { tags = role });
            var work = Add<WorkFieldStuff>(machine, new
            {
                workString = role, moveSpeed = 5f, rotationSpeed = 45f, drivingThreshold = 0.1f, spawnInterval = 0.2f, checkRadius = 0.6f,
                groundLayer = 1 << Ground, ObjectParent = prefabs["Crop"], PickUpHeaderRadius = 2f, cam = camera,
                MachineObj = Obj(part, machine.transform), OnText = Text(role + "OnText", null), UsingText = Text(role + "UsingText", null),
                SeedActivate = panel
            });
            Set(work, shared);
        }
        // Three planter parts, Part1 to Part3, sit at x = -1, 0 and 1 behind the planter.
        for (int i = 0; i < 3; i++) Add<Tags>(Obj("Part" + (i + 1), planter.transform, V(i - 1, 0.5f, -2)), new { tagString = "Planter" });
        Set(combine.GetComponent<WorkFieldStuff>(), new { CombineAttachPoint = Obj("AttachPoint", combine.transform, V(0, 0, 3)) });
        // The combine is at z = -20 and its attach point is 3 units ahead, so the header starts
        // exactly at the attach point, z = -17.
        var header = Obj("WheatHeader", at: V(0, 0, -17), tag: "Attach");
        Add<Tags>(header, new { tagStringSecondary = "Wheat" });
        Add<Rigidbody>(header);
        // Grab is the header's small collider, tagged GrabTheAttach.
        Obj("Grab", header.transform, V(0, 0.5f, 0), V(0.5f, 0.5f, 0.5f), "GrabTheAttach", box: true);
        var body = Obj("HeaderBody", header.transform, V(0, 2, 0), tag: "Header");
        body.AddComponent<MeshCollider>();
        Add<Tags>(body, new { tagStringSecondary = "Wheat" });
        // Three cutters at x = -1, 0 and 1, each tagged both Combine and Wheat.
        for (int i = 0; i < 3; i++) Add<Tags>(Obj("Cutter" + (i + 1), header.transform, V(i - 1, 0.5f, 1)), new { tagString = "Combine", tagStringSecondary = "Wheat" });
    }

    static void BuildTutorial()
    {
        var tutorial = Obj("Tutorial");
        Add<WorkTutorial>(tutorial, new
        {
            Actives = new bool[4], CameraStages = Enumerable.Range(0, 4).Select(i => Obj("Stage" + i, tutorial.transform, V(i * 10, 2, -5), yaw: i * 90)).ToArray(),
            TextStages = new[] { "Look around the farm", "This is the planter", "This is the combine", "Now go and farm" },
            text = Text("TutorialText", null, "Welcome to the farm"), MinStages = 0, MaxStages = 3,
            cam = Add<Camera>(Obj("Camera", tag: "MainCamera")), Tractor = Obj("Tractor"), Combine = Obj("Combine"), Menu = Obj("TutorialMenu", active: false)
        });
    }
}
