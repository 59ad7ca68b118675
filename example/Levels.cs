// Plays the engine's part that the stand-in doesn't: builds the levels and prefabs of
// shared/levels.md in code, with only the objects and fields the scripts use. Art is a blank
// placeholder with a name.
using System;
using UnityEngine;

/// <summary>
/// Register must run before any level is loaded or prefab looked up, since the engine finds levels
/// by their position in its list and prefabs by their path.
/// </summary>
public static class Levels
{
    /// <summary>
    /// The order is the level index: AddLevel appends, so menuJump is level 0, which Program loads
    /// first, and the seven race levels follow as 1 to 7.
    /// </summary>
    public static readonly string[] Names = { "menuJump", "oldfactory", "sandstormyroad", "forestroad_day", "oldfactory_night", "sandstormyroad_night", "forestroad_night", "foresthill_day" };

    public static void Register()
    {
        Engine.AddLevel(Names[0], MenuJump);
        for (int i = 1; i < Names.Length; i++)
        {
            // This flag is the only difference between race levels. oldfactory_night gives true,
            // and oldfactory and foresthill_day give false; each level builds the same track
            // through Race.
            bool night = Names[i].EndsWith("_night");
            // night is declared inside the loop body, so each lambda keeps its own value. Race
            // runs later, when the level is loaded, not here.
            Engine.AddLevel(Names[i], () => Race(night));
        }
        // There are seven truck prefabs, cars/car_1 to cars/car_7. AddPrefab calls the builder at
        // once with buildingAsset set, so each truck is built here as an asset outside the scene.
        for (int i = 1; i <= 7; i++)
        {
            int n = i;
            Engine.AddPrefab("cars/car_" + n, () => Car(n));
        }
        foreach (string p in new[] { "fire", "oldfactory", "sandstormy", "forestroad", "night" })
            Engine.AddPrefab("particles/" + p, () => { GameObject go = new GameObject(p); go.AddComponent<ParticleEmitter>(); return go; });
        Engine.AddPrefab("music/track1", () => Music("track1"));
        // The opponent blob carries radarFollow, so each copy can be pointed at one opponent.
        Engine.AddPrefab("mapBlobs/blob_opponent", () => { GameObject go = new GameObject("blob_opponent"); go.AddComponent<radarFollow>(); return go; });
    }

    /// <summary>
    /// Makes a blank asset of any engine type with only its name set, so each reference holds a
    /// distinct object that can be told apart by name.
    /// </summary>
    static T Art<T>(string name) where T : UnityEngine.Object, new() { return new T { name = name }; }

    /// <summary>
    /// With a null parent the object is a root, so its local position is its world position; the
    /// race level places its loose markers this way.
    /// </summary>
    static GameObject Child(GameObject parent, string name, float x = 0, float y = 0, float z = 0)
    {
        GameObject go = new GameObject(name);
        // The parent is set before the position, so the offsets are taken in the parent's space.
        go.transform.parent = parent == null ? null : parent.transform;
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// Returns the collider so that a caller can still move its center.
    /// </summary>
    static BoxCollider Box(GameObject go, Vector3 size, bool trigger)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// Music and Sound differ only in the volume script added beside the AudioSource.
    /// </summary>
    static GameObject Music(string name)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<AudioSource>();
        go.AddComponent<musicVol>();
        return go;
    }

    static GameObject Sound(string name)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<AudioSource>();
        go.AddComponent<soundVol>();
        return go;
    }

    /// <summary>
    /// Gives a mudMenu its skin and two sound objects. The menu level and each race's results menu
    /// both get their mudMenu this way.
    /// </summary>
    static mudMenu Menu(GameObject go)
    {
        mudMenu menu = go.AddComponent<mudMenu>();
        menu.gSkin = Art<GUISkin>("menuSkin");
        menu.menuMoveSound = Sound("menuMoveSound");
        menu.menuHitSound = Sound("menuHitSound");
        return menu;
    }

    static void MenuJump()
    {
        // A single mudMenu serves the main, car and track menus, which megaMenu holds in its list.
        mudMenu menu = Menu(new GameObject("mudMenu"));
        GameObject music = Music("menuMusic");

        GameObject main = new GameObject("mainMenu");
        mainMenuController mainC = main.AddComponent<mainMenuController>();
        mainC.menuBase = menu;
        mainC.credits = Child(main, "credits");
        mainC.controls = Child(main, "controls");
        mainC.parrotLogo = Art<Texture2D>("parrotLogo");
        mainC.musicGO = music;

        GameObject cars = new GameObject("carSelect");
        carSelectMenuController carC = cars.AddComponent<carSelectMenuController>();
        carC.menuBase = menu;
        // basePlace sits 10 m ahead, along z, of the car select object.
        carC.basePlace = Child(cars, "basePlace", 0, 0, 10);
        carC.lockedGraphic = Art<Texture2D>("lockedGraphic");
        carC.gSkin = Art<GUISkin>("menuSkin");

        GameObject loader = new GameObject("sceneLoader");
        sceneLoader load = loader.AddComponent<sceneLoader>();
        load.progressText = Child(loader, "progressText").AddComponent<GUIText>();
        load.loadingScreen = Child(loader, "loadingScreen");

        GameObject tracks = new GameObject("trackSelect");
        trackSelectMenuController trackC = tracks.AddComponent<trackSelectMenuController>();
        trackC.menuBase = menu;
        trackC.levelLoader = load;
        trackC.lockedGraphic = Art<Texture2D>("lockedGraphic");
        // There are seven track slots, as many as the race levels after menuJump in Names. They
        // are named track1 to track7 and assigned by hand to the seven fields.
        GameObject[] t = new GameObject[7];
        for (int i = 0; i < 7; i++) t[i] = Child(tracks, "track" + (i + 1));
        trackC.track1 = t[0]; trackC.track2 = t[1]; trackC.track3 = t[2]; trackC.track4 = t[3];
        trackC.track5 = t[4]; trackC.track6 = t[5]; trackC.track7 = t[6];
        trackC.comingSoon = Child(tracks, "comingSoon");
        trackC.goldCup = Art<Texture>("goldCup");
        trackC.silverCup = Art<Texture>("silverCup");
        trackC.bronzeCup = Art<Texture>("bronzeCup");

        megaMenu mega = new GameObject("megaMenu").AddComponent<megaMenu>();
        mega.splashScreen = new GameObject("splashScreen");
        // The array order gives each menu its index, so startMenu 0 is the main menu.
        mega.menus = new[] { main, cars, tracks };
        mega.startMenu = 0;
        mega.menuControls = Art<Texture>("menuControls");
        mega.mudMenuControl = menu;
        // The menus are switched off last, after all their fields are set. LoadLevel wakes only
        // behaviours on active objects, and the engine's Live check skips inactive ones, so these
        // controllers get no Awake, Start or Update until they are turned on.
        main.SetActiveRecursively(false);
        cars.SetActiveRecursively(false);
        tracks.SetActiveRecursively(false);
    }

    // The track is a small stadium run anticlockwise seen from above: north along the east
    // straight, where the start line is, round the north bend, south along the west straight and
    // round the south bend. The trucks come facing north, so the grid needs no turn.
    public static readonly Vector3[] Nodes = {
        new Vector3(30, 0, 20), new Vector3(21, 0, 61), new Vector3(-21, 0, 61), new Vector3(-30, 0, 20),
        new Vector3(-30, 0, -20), new Vector3(-21, 0, -61), new Vector3(21, 0, -61), new Vector3(30, 0, -20) };
    /// <summary>
    /// The start line lies on the east straight at z 0, midway between node 7 at z -20 and node 0
    /// at z 20, and 1 m up.
    /// </summary>
    public static readonly Vector3 StartLine = new Vector3(30, 1, 0);

    /// <summary>
    /// Every race level gets this same layout. night only decides whether dayProps starts active
    /// and what gameController is told.
    /// </summary>
    static void Race(bool night)
    {
        GameObject ground = new GameObject("ground");
        // Layer 8 is the layer the wheel raycasts look for, which is how the trucks' wheels find
        // this ground.
        ground.layer = 8;
        // A 400 m square slab, 1 m thick and centred 0.5 m below the origin, so its top face lies
        // at y 0.
        Box(ground, new Vector3(400, 1, 400), false).center = new Vector3(0, -0.5f, 0);
        GameObject nodes = new GameObject("waypoints");
        // World positions are set after parenting, so the waypoints object, left at the origin,
        // changes nothing.
        for (int i = 0; i < Nodes.Length; i++) Child(nodes, "node" + i).transform.position = Nodes[i];
        GameObject line = Child(null, "startLineTrigger", StartLine.x, StartLine.y, StartLine.z);
        // The box is 60 m wide in x around x 30, so it spans the east straight from x 0 to 60, and
        // it is 2 m deep along the driving direction.
        Box(line, new Vector3(60, 6, 2), true);
        // Six grid spots sit 4 m apart in a row 8 m south of the line, which puts them behind it
        // for trucks driving north. i from 0 to 5 gives x = 30 + (i - 2.5) * 4, so 20, 24, 28, 32,
        // 36 and 40.
        for (int i = 0; i < 6; i++) Child(null, "start" + (i + 1), StartLine.x + (i - 2.5f) * 4f, 0, StartLine.z - 8);
        // A solid slab centred 30 m below, 2000 m square and 10 m thick, so it spans y -35 to -25.
        // It is far wider than the ground, so it lies under anything that falls off.
        GameObject reset = Child(null, "resetCube", 0, -30, 0);
        Box(reset, new Vector3(2000, 10, 2000), false);
        reset.AddComponent<Renderer>();
        reset.AddComponent<resetCube>();
        new GameObject("Skidmarks").AddComponent<Skidmarks>();
        GameObject radar = new GameObject("radar");
        radar.tag = "radar_parent";
        radar.AddComponent<radarFollow>();
        // This is the same gravity that Engine.Reset sets.
        new GameObject("gravity").AddComponent<setGravity>().gravityValue = new Vector3(0, -9.81f, 0);
        new GameObject("dayProps").AddComponent<setActiveStateDefault>().activeStateAtLoad = !night;
        // The toggle sign stands at node 2 on the north bend, 1 m up, with a 20 m by 20 m trigger
        // around it.
        GameObject toggle = Child(null, "toggleSign", Nodes[2].x, 1, Nodes[2].z);
        toggle.AddComponent<Renderer>();
        Box(toggle, new Vector3(20, 4, 20), true);
        toggle.AddComponent<ToggleObjectTrigger>();
        RotatableGuiItem gauge = new GameObject("speedoGauge").AddComponent<RotatableGuiItem>();
        gauge.speedoTexture = Art<Texture2D>("speedoDial");
        gauge.texture = Art<Texture2D>("speedoNeedle");

        // Two cameras are made: the main one carries the chase CarCamera and the intro one carries
        // introCamera, and both can fade from black. gameController gets the chase script and the
        // intro camera.
        GameObject mainCam = new GameObject("Main Camera");
        mainCam.tag = "MainCamera";
        mainCam.AddComponent<Camera>();
        CarCamera chase = mainCam.AddComponent<CarCamera>();
        mainCam.AddComponent<cameraFade>().fadeTexture = Art<Texture2D>("black");
        GameObject introCam = new GameObject("introCamera");
        introCam.AddComponent<Camera>();
        introCam.AddComponent<cameraFade>().fadeTexture = Art<Texture2D>("black");
        introCam.AddComponent<introCamera>();

        GameObject results = new GameObject("resultsMenu");
        resultsScreenMenuController resultsC = results.AddComponent<resultsScreenMenuController>();
        // The results menu has its own mudMenu on the same object, built like the menu level's.
        resultsC.menuBase = Menu(results);
        resultsC.menuControls = Art<Texture>("menuControls");

        GameObject uiGo = new GameObject("inGameUI");
        inGameUI ui = uiGo.AddComponent<inGameUI>();
        ui.miniMap = new GameObject("miniMap");
        ui.resultsMenu = results;
        ui.theNeedle = new GameObject("needle");
        ui.speedoCam = new GameObject("speedoCam");
        ui.gSkin = Art<GUISkin>("hudSkin");
        ui.bigSkin = Art<GUISkin>("bigSkin");
        ui.bigMessageSkin = Art<GUISkin>("bigMessageSkin");
        ui.resultsSkin = Art<GUISkin>("resultsSkin");
        // Each name is both the art's name and a public field of inGameUI. GetField gives null for
        // a name that is not such a field, and the SetValue call then throws.
        foreach (string n in new[] { "positionTitleTexture", "timeTitleTexture", "lapTitleTexture", "vignette", "wrongWay", "raceCompleteBG", "newCar", "newTrack" })
            typeof(inGameUI).GetField(n).SetValue(ui, Art<Texture>(n));

        gameController game = new GameObject("gameController").AddComponent<gameController>();
        game.theCamScript = chase;
        game.theCam = introCam;
        game.gameUI = ui;
        game._isNightLevel = night;
        // gameController and inGameUI point at each other, so both links are set before LoadLevel
        // wakes the level.
        ui.gameControl = game;
    }

    static GameObject Car(int n)
    {
        GameObject car = new GameObject("car_" + n);
        // Layer 10 keeps the truck out of the wheel raycasts, which look only at layer 8, so a
        // wheel never hits its own truck.
        car.layer = 10;
        car.AddComponent<Rigidbody>();
        // The body box is 1.8 by 0.8 by 3.8 m and raised 0.8 m, so it spans y 0.4 to 1.2.
        BoxCollider body = Box(car, new Vector3(1.8f, 0.8f, 3.8f), false);
        body.center = new Vector3(0, 0.8f, 0);
        car.AddComponent<AudioSource>();
        main_car_controller c = car.AddComponent<main_car_controller>();
        c.car_body = Child(car, "car_body", 0, 0.8f, 0);
        c.car_body.AddComponent<Renderer>().material = Art<Material>("car_" + n);
        // The front wheels are nested under parents placed 0.8 m to each side and 1.3 m forward,
        // each wheel at its parent's origin. The rear wheels are direct children 1.3 m back.
        c.car_wheel_FL_parent = Child(car, "car_wheel_FL_parent", -0.8f, 0, 1.3f).transform;
        c.car_wheel_FR_parent = Child(car, "car_wheel_FR_parent", 0.8f, 0, 1.3f).transform;
        c.car_wheel_FL = Child(c.car_wheel_FL_parent.gameObject, "car_wheel_FL");
        c.car_wheel_FR = Child(c.car_wheel_FR_parent.gameObject, "car_wheel_FR");
        c.car_wheel_BL = Child(car, "car_wheel_BL", -0.8f, 0, -1.3f);
        c.car_wheel_BR = Child(car, "car_wheel_BR", 0.8f, 0, -1.3f);
        c.rollCube = Child(car, "rollCube", 0, 0.5f, 0);
        // rollCube gets a Rigidbody of its own, apart from the truck's.
        c.rollCube.AddComponent<Rigidbody>();
        c.screecher = Child(car, "screecher").AddComponent<AudioSource>();
        c.blowoff = Child(car, "blowoff").AddComponent<AudioSource>();
        c.gearChangeSound = Art<AudioClip>("gearChange");
        c.headlampLightL = Child(car, "headlampLightL", -0.6f, 0.8f, 1.9f);
        c.headlampLightR = Child(car, "headlampLightR", 0.6f, 0.8f, 1.9f);
        c.respawnMaterial = Art<Material>("respawn");
        // Only the body box is listed; the truck is given no other collider.
        c.myColliders = new Collider[] { body };
        // These two nodes are kept by name only; no field here holds them.
        Child(car, "behindCarNode1", 0, 1f, -1f);
        Child(car, "inCarNode", -0.4f, 1.4f, 0.2f);
        return car;
    }
}
