/*
 * Builds the game's scene in code, attaching Main, the menus, the garage, the race and the house
 * advert to objects it creates, then turns command lines into game calls and frame steps. The
 * constructor clears any earlier scene, builds each area with the Make, Panel, Button and Text
 * helpers, then runs one frame. Panel, Button and Text also record what they create, and Show
 * prints the active ones. Run splits a line into a verb and an argument, looks up an active object
 * by that name, and then forwards to Main's press handlers, sends a Unity message, sets the tilt
 * or steps frames. The car, coin and sound-effect templates sit under the inactive prefabs root.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RacingGameKit;
using UnityEngine;

/// <summary>
/// The host's part: builds in code the scene a Unity build would load, runs the engine's frame loop, and turns
/// typed commands into the taps, tilts and contacts a phone and the physics would give. Art is blank.
/// </summary>
public class Scene
{
    /// <summary>
    /// Every step the host runs uses this time, so "wait 1" runs 50 steps.
    /// </summary>
    public const float frameTime = 0.02f;

    public Main main;
    public screens menus;
    public GarageHandler garage;
    public GameInterface game;
    public DynamicAds ad;
    public CarObjects prop;
    public DynamicCollider wall;
    public LookAtCam sign;

    /// <summary>
    /// Only objects made through Panel, Button or Text land in these lists. PadButton goes through
    /// Button, so the pad buttons are listed too.
    /// </summary>
    private readonly List<GameObject> panels = new List<GameObject>(), buttons = new List<GameObject>();
    private readonly List<tk2dTextMesh> texts = new List<tk2dTextMesh>();
    private readonly GameObject prefabs;

    /// <summary>
    /// Replaces any earlier scene with a new one and runs its first frame.
    /// </summary>
    public Scene()
    {
        // Kills every root object of an earlier Scene and sets Time.time back to 0. It has to run
        // before any object is made here, or the new objects would be killed too.
        FrameLoop.Reset();
        // The flag is static, so it outlives a scene and is set again on each build.
        Main.showAdvert = true;
        // Prefabs live under an inactive root, so they never run.
        prefabs = new GameObject("prefabs");
        prefabs.SetActive(false);

        main = new GameObject("main").AddComponent<Main>();
        // vehicleCost has one entry for each of carSelection's seven cars.
        main.money = 50;
        main.vehicleCost = new[] { 0, 30, 60, 90, 120, 150, 200 };
        // Seven zeros, one per car.
        main.vehicleSkin = new int[7];
        // Each vehicleN array has three entries, as many as the paints Car gives every car.
        main.vehicle0 = new[] { 0, 10, 20 };
        main.vehicle1 = new[] { 0, 10, 20 };
        main.vehicle2 = new[] { 0, 10, 20 };
        main.vehicle3 = new[] { 0, 10, 20 };
        main.vehicle4 = new[] { 0, 10, 20 };
        main.vehicle5 = new[] { 0, 10, 20 };
        main.vehicle6 = new[] { 0, 10, 20 };
        main.UICam = Make("ui camera", null, Vector3.zero).AddComponent<tk2dCamera>();
        main.raceCam = Make("race camera", null, new Vector3(0, 10, 0)).AddComponent<Race_Camera>();
        // The race camera starts off and sits 10 units above the origin.
        main.raceCam.enabled = false;

        main.soundManager = Make("sounds", null, Vector3.zero).AddComponent<SoundManager>();
        GameObject effect = Make("sound effect", prefabs.transform, Vector3.zero);
        // The AudioSource is added by hand because RequireComponent adds nothing here.
        // AudioObject.init reaches the source through audio, which would be null without it.
        effect.AddComponent<AudioSource>();
        main.soundManager.soundObject = effect.AddComponent<AudioObject>();
        // AudioObject destroys its object after the clip's length, so a coin sound lasts 0.4 s.
        main.soundManager.money = new AudioClip { name = "coin", length = 0.4f };
        main.soundManager.boost = new AudioClip { name = "boost", length = 1f };
        main.soundManager.carCrash = new AudioClip { name = "crash", length = 1f };

        // Each build step fills fields of main that later steps and the game read. The one Step
        // afterwards runs Awake and Start on the active objects only. The garage and race roots
        // are inactive, so their behaviours wait until they are shown.
        BuildMenus();
        BuildGarage();
        BuildRace();
        BuildHouseAd();
        FrameLoop.Step(frameTime);
    }

    void BuildMenus()
    {
        GameObject root = Make("menus", null, Vector3.zero);
        menus = main.otherScreen = root.AddComponent<screens>();
        // The button IDs become child objects with no components. Show lists the active ones by
        // name.
        menus.mainmenu = Panel("main menu", root.transform, "controls", "more games", "quit");
        menus.closePrompt = Panel("quit prompt", root.transform, "quit_app", "mainmenu");
        menus.controls = Panel("controls", root.transform, "set_tilt", "set_keypad", "set_wheel", "mainmenu");
    }

    void BuildGarage()
    {
        // The garage root is itself a panel, so Show lists it while it is active.
        GameObject root = Panel("garage", null, "garage_prev_car", "garage_next_car", "initGame", "mainmenu");
        root.SetActive(false);
        garage = main.garage = root.AddComponent<GarageHandler>();
        // Range gives 0 to 6, which index carNames and the seven-entry arrays set on main.
        garage.carSelection = Enumerable.Range(0, 7).Select(Car).ToArray();
        garage.carName = Text("car name", root.transform);
        garage.skinName = Text("paint name", root.transform);
        garage.priceText = Text("price", root.transform);
        garage.moneyText = Text("money text", root.transform);
        garage.loadingUI = Panel("loading", root.transform);
        garage.spinner = Make("turntable", root.transform, new Vector3(0, 0, 5));
        garage.purchaseBut = Button("purchase", root.transform);
        garage.selectBut = Button("selectCar", root.transform);
        garage.skinNextBut = Panel("paint buttons", root.transform, "garage_prev_paint", "garage_next_paint");
    }

    static readonly string[] carNames = { "Rookie", "Comet", "Viper", "Bison", "Falcon", "Storm", "Phantom" };
    static readonly string[] paintNames = { "White", "Red", "Black" };

    carController Car(int i)
    {
        GameObject g = Make("car " + i, prefabs.transform, Vector3.zero);
        g.tag = "Player";
        // With the stub Rigidbody this multiplies the velocity by 1 - 0.5 × 0.02 = 0.99 each step.
        g.AddComponent<Rigidbody>().drag = 0.5f;
        g.AddComponent<BoxCollider>();
        carController car = g.AddComponent<carController>();
        car.carName = carNames[i];
        // Car 0 gets nothing extra, and car 6 gets 6 × 0.5 = 3 seconds.
        car.extraTime = i * 0.5f;
        car.body = Make("body", g.transform, Vector3.zero).AddComponent<MeshRenderer>();
        // carController.Start writes the paint into this material's mainTexture, so the body needs
        // a material before that Start runs.
        car.body.material = new Material();
        car.cameraAnchor = Make("camera anchor", g.transform, new Vector3(0, 3, -8)).transform;
        car.backWheelL = Make("wheel RL", g.transform, new Vector3(-1, 0, -1.5f)).AddComponent<RGKCar_Wheel>();
        car.backWheelR = Make("wheel RR", g.transform, new Vector3(1, 0, -1.5f)).AddComponent<RGKCar_Wheel>();
        // Textures are named from car and paint, such as "Comet Red", which Show prints as the
        // car's paint. Paint prices stay at 0.
        car.textures = paintNames.Select(p => new carPaint { skinName = p, texture = new Texture2D(64, 64) { name = carNames[i] + " " + p } }).ToArray();
        return car;
    }

    void BuildRace()
    {
        GameObject root = Make("race", null, Vector3.zero);
        root.SetActive(false);
        game = main.gameScreen = root.AddComponent<GameInterface>();
        GameObject ui = game.gameUI = Panel("race ui", root.transform, "restart_top", "prevCp", "nextCp");
        game.failedScreen = Panel("failed", root.transform, "restart", "exit_gamescreen_garage", "exit_gamescreen");
        game.completeScreen = Panel("complete", root.transform, "restart", "exit_gamescreen_garage", "exit_gamescreen");
        game.rateScreen = Panel("rate", root.transform, "sendToRate", "init_end_rate");
        game.endRateScreen = Panel("rated", root.transform, "restart", "exit_gamescreen");
        game.moneyText = Text("money text", ui.transform);
        game.timeText = Text("time", ui.transform);
        game.resultText = Text("result", ui.transform);
        main.timerCP = Text("checkpoint time", ui.transform);
        GameObject result = Make("result icon", ui.transform, Vector3.zero);
        game.resultIcon = result.AddComponent<tk2dSprite>();
        game.resultAnim = result.AddComponent<Animator>();
        game.popup = result.AddComponent<AudioSource>();
        game.popup.clip = new AudioClip { name = "popup", length = 0.5f };

        GameObject pad = Make("pad", ui.transform, Vector3.zero);
        game.gamePad = pad.AddComponent<GamePadControl>();
        // Two pad layouts: "buttons" gets five pad buttons and "wheel" gets four. Each pad button
        // carries a tk2dButton and a GamePadButton whose ID is its name.
        game.gamePad.buttons = Panel("buttons", pad.transform);
        foreach (string id in new[] { "left", "right", "accel", "brake", "handbrake" }) PadButton(id, game.gamePad.buttons.transform);
        game.gamePad.wheel = Panel("wheel", pad.transform);
        foreach (string id in new[] { "left", "right", "accel", "brake" }) PadButton(id, game.gamePad.wheel.transform);

        GameObject coin = Make("coin", prefabs.transform, Vector3.zero);
        coin.AddComponent<BoxCollider>();
        game.coinSource = coin.AddComponent<CoinHandler>();

        // The track runs from the start towards -z: four gates 47 apart, three coins in each of the first two gaps.
        Transform track = Make("track", root.transform, Vector3.zero).transform;
        // Gates stand at z = -40, -87, -134 and -181. Only cp0 and cp1 have generateCoins set.
        game.checkpoints = Enumerable.Range(0, 4).Select(i => Checkpoint(i, track, new Vector3(-40, 7, -40 - 47 * i), i < 2)).ToArray();
        // nitro0 lies between cp0 and cp1 and repeats. nitro1 lies between cp1 and cp2 with
        // isRepeat off.
        Nitro(0, track, new Vector3(-40, 7, -60), true);
        Nitro(1, track, new Vector3(-40, 7, -110), false);
        GameObject barrel = Make("barrel", track, new Vector3(-30, 7, -50));
        // The stub Rigidbody has no gravity or collisions, so the barrel moves only under forces
        // the code adds.
        barrel.AddComponent<Rigidbody>();
        prop = barrel.AddComponent<CarObjects>();
        GameObject wallObject = Make("wall", track, new Vector3(-45, 7, -100));
        Renderer wallMesh = wallObject.AddComponent<MeshRenderer>();
        // Feeds Renderer.bounds: 2 wide, 4 high and 10 long in world axes while the wall is
        // unrotated.
        wallMesh.size = new Vector3(2, 4, 10);
        wallObject.AddComponent<MeshCollider>();
        wall = wallObject.AddComponent<DynamicCollider>();
        sign = Make("sign", track, new Vector3(-50, 10, -80)).AddComponent<LookAtCam>();
    }

    CheckPoint Checkpoint(int i, Transform track, Vector3 pos, bool coins)
    {
        GameObject g = Make("cp" + i, track, pos);
        g.AddComponent<BoxCollider>();
        CheckPoint cp = g.AddComponent<CheckPoint>();
        cp.generateCoins = coins;
        cp.off = new Material { name = "gate off" };
        cp.on = new Material { name = "gate on" };
        cp.gate = Make("gate", g.transform, Vector3.zero).AddComponent<MeshRenderer>();
        cp.text = Text("cp" + i + " clock", g.transform);
        cp.instruction = Make("arrow", g.transform, Vector3.zero).AddComponent<tk2dSprite>();
        return cp;
    }

    void Nitro(int i, Transform track, Vector3 pos, bool repeat)
    {
        GameObject g = Make("nitro" + i, track, pos);
        g.AddComponent<BoxCollider>();
        NitroHandler nitro = g.AddComponent<NitroHandler>();
        nitro.isRepeat = repeat;
        nitro.guide = Make("guide", g.transform, new Vector3(0, 2, 0));
        nitro.icon = Make("icon", g.transform, Vector3.zero);
        nitro.anim = g.AddComponent<Animator>();
        nitro.jumpClip = new AnimationClip { length = 0.5f };
    }

    void BuildHouseAd()
    {
        // A flat mesh turned to face the camera: its depth axis is the advert's height on screen.
        GameObject g = Make("ad", null, new Vector3(0, -3, 0));
        // Turning 270° about x sends local z to world +y and local y to world -z. The size (1, 0,
        // 1) therefore gives bounds of 1 × 1 × 0.
        g.transform.localRotation = Quaternion.Euler(270, 0, 0);
        Renderer mesh = g.AddComponent<MeshRenderer>();
        mesh.size = new Vector3(1, 0, 1);
        mesh.material = new Material();
        // The renderer and collider stay off until an advert is shown. Show prints the house ad
        // only while this renderer is enabled.
        mesh.enabled = false;
        g.AddComponent<BoxCollider>().enabled = false;
        ad = g.AddComponent<DynamicAds>();
        ad.defaultIcon = new Texture2D(128, 128) { name = "default icon" };
        ad.isFullScreen = true;
        ad.autoIncrementAd = true;
        ad.closeButton = Button("ad_close", g.transform);
        ad.closeButton.SetActive(false);
        // Releasing the close button hides the advert.
        ad.closeButton.AddComponent<tk2dButton>().ButtonUpEvent += button => ad.Hide();
    }

    GameObject Make(string name, Transform parent, Vector3 localPosition)
    {
        var g = new GameObject(name);
        // The parent is set first so that the next line's position is taken relative to it.
        g.transform.parent = parent;
        g.transform.localPosition = localPosition;
        return g;
    }

    GameObject Panel(string name, Transform parent, params string[] buttonIDs)
    {
        GameObject g = Make(name, parent, Vector3.zero);
        panels.Add(g);
        foreach (string id in buttonIDs) Button(id, g.transform);
        return g;
    }

    GameObject Button(string id, Transform parent)
    {
        GameObject g = Make(id, parent, Vector3.zero);
        buttons.Add(g);
        return g;
    }

    void PadButton(string id, Transform parent)
    {
        GameObject g = Button(id, parent);
        g.AddComponent<tk2dButton>();
        g.AddComponent<GamePadButton>().ID = id;
    }

    tk2dTextMesh Text(string name, Transform parent)
    {
        tk2dTextMesh t = Make(name, parent, Vector3.zero).AddComponent<tk2dTextMesh>();
        texts.Add(t);
        return t;
    }

    /// <summary>
    /// Runs one typed command; see the README for the list.
    /// </summary>
    public void Run(string line)
    {
        // The count of 2 keeps the rest of the line whole, so "touch main menu" gives the argument
        // "main menu". An empty or blank line gives the verb "".
        string[] words = line.Trim().Split(' ', 2);
        string arg = words.Length > 1 ? words[1] : "";
        // Looked up for every verb. Gives null when no active object has that name.
        GameObject target = GameObject.Find(arg);
        switch (words[0])
        {
            case "press":
                Main.instance.registerPress(arg);
                break;
            case "down":
                Main.instance.registerDown(arg);
                break;
            case "up":
                Main.instance.registerUp(arg);
                break;
            case "touch":
                // A missing object is skipped without a message.
                target?.SendMessage("OnMouseDown");
                break;
            case "release":
                target?.SendMessage("OnMouseUp");
                break;
            case "enter":
                // The collider test skips objects whose collider is off, such as the hidden house
                // ad.
                if (target != null && target.GetComponent<Collider>().enabled)
                {
                    // The result popup shows only briefly, so a changed one is printed at once.
                    string result = game.resultText.text;
                    // The current car's collider is passed as the other body, so this needs
                    // Main.instance.carControl to be set.
                    target.SendMessage("OnTriggerEnter", Main.instance.carControl.collider);
                    if (game.resultText.text != result) Console.WriteLine("popup: " + game.resultText.text);
                }
                break;
            case "tilt":
                // Only x is set, and y and z are zeroed. The invariant culture reads "0.5" the
                // same on any machine, and an unparsable number throws.
                Input.acceleration = new Vector3(float.Parse(arg, CultureInfo.InvariantCulture), 0, 0);
                break;
            case "wait":
                // The seconds are rounded to a count of steps: "wait 1" gives 50 steps, while
                // "wait 0.005" gives 0.25, rounded to 0, and runs nothing. A negative time also
                // runs nothing.
                for (int i = (int)Math.Round(double.Parse(arg, CultureInfo.InvariantCulture) / frameTime); i > 0; i--)
                {
                    FrameLoop.Step(frameTime);
                }
                break;
            case "show":
                Show();
                break;
            case "":
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
    }

    void Show()
    {
        // activeInHierarchy leaves out panels that are on themselves but sit under an inactive
        // root.
        Console.WriteLine("panels: " + string.Join(", ", panels.Where(p => p.activeInHierarchy).Select(p => p.name)));
        Console.WriteLine("buttons: " + string.Join(", ", buttons.Where(b => b.activeInHierarchy).Select(b => b.name)));
        foreach (tk2dTextMesh t in texts.Where(t => t.gameObject.activeInHierarchy))
        {
            Console.WriteLine(t.name + ": " + t.text);
        }
        Console.WriteLine("money: " + main.money);
        if (ad.renderer.enabled)
        {
            // Reads the texture that is on the advert's material while it shows.
            Console.WriteLine("house ad: " + ad.renderer.material.mainTexture.name);
        }
        carController car = main.carControl;
        // Null until main.carControl has been set, and then no car line is printed.
        if (car != null)
        {
            Console.WriteLine("car: " + car.carName + " in " + car.body.material.mainTexture.name + " at " + car.transform.position + ", velocity " + car.rigidbody.velocity);
        }
    }
}
