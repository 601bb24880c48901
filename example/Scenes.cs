// Plays Unity's part: builds each scene from the project's own classes, with the values that the
// Unity scene would hold, its serialized fields set the way the inspector sets them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.PlayerLoop;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Scenes
{
    // The buttons and the slider of the scene, and what the scene wires each to.
    public static readonly List<(GameObject ui, Action<float> use)> controls = new List<(GameObject, Action<float>)>();

    /// <summary>
    /// Loop.Reset destroys every object first and controls is emptied after it, so no entry points
    /// at an object of the previous scene. Options are matched as exact words, so "game field
    /// platform" turns both on.
    /// </summary>
    public static void Load(string scene, params string[] options)
    {
        Loop.Reset();
        controls.Clear();
        switch (scene)
        {
            case "game": Game(options.Contains("field"), options.Contains("platform")); break;
            case "fracture": Fracture(); break;
            case "light": Add<LightRead>(Add<Light>(Make("Light", null, 0, 10, 0)).gameObject); break;
            case "serial": Add<UnitySerial>(Make("Serial")); break;
            // An unknown name throws before any frame runs, leaving an empty scene.
            default: throw new ArgumentException("no scene " + scene + ": game [field] [platform], fracture, light, serial");
        }
        // One frame runs so that every active behaviour gets Start before the first command.
        Loop.Run(1);
    }

    static void Game(bool field, bool platform)
    {
        // The Prefabs root is inactive, so the loop never starts or updates the templates parented
        // under it, such as the rock and the radar indicators.
        var prefabs = Make("Prefabs");
        prefabs.SetActive(false);

        var earth = Make("Earth");
        earth.tag = "Earth";
        earth.transform.localScale = Vector3.one * 1000;
        Add<MeshRenderer>(earth);
        Add<SphereCollider>(earth);

        var rock = Make("Rock", prefabs);
        // The child named rock carries the collider and the scale of 10. The RockAI on its parent
        // receives it as _rock, together with the Rigidbody and the targeter, secondary and
        // explosion children.
        var stone = Make("rock", rock);
        stone.transform.localScale = Vector3.one * 10;
        Add<SphereCollider>(stone);
        Add<RockAI>(rock, "_rock", stone.transform, "_rockBody", Add<Rigidbody>(rock), "_rockTargeter", Make("targeter", rock),
            "_rockSecondary", Make("secondary", rock), "_rockSplosion", Make("explosion", rock), "_rockAudioSource", Add<AudioSource>(rock), "_explosionVolume", 1f);

        // Each indicator template gets a RadarPointer whose _myself is the indicator itself and
        // whose other three fields are new children.
        GameObject Indicator(string name)
        {
            var indicator = Make(name, prefabs);
            Add<RadarPointer>(indicator, "_myself", indicator, "_target", Make("target", indicator), "_visible", Make("visible", indicator), "_theRest", Make("rest", indicator));
            return indicator;
        }

        var canvas = Make("Canvas");
        // menus is still null while the menus are built. The button lambdas capture the variable
        // rather than its value, so a click reads it only after the MenuManager is added below.
        MenuManager menus = null;
        GameObject Menu(string name, params (string button, Action click)[] buttons)
        {
            var menu = Make(name, canvas);
            // Each button becomes a controls entry whose float argument is dropped, so Commands
            // may pass any value.
            foreach (var (button, click) in buttons) controls.Add((Make(button, menu), _ => click()));
            return menu;
        }
        var main = Menu("MainMenu", ("easy", () => menus.GameStart(1)), ("normal", () => menus.GameStart(2)), ("hard", () => menus.GameStart(3)),
            ("options", () => menus.OpenOptionsMenu()), ("quit", () => menus.CloseGame()));
        // The MaxRocks slider is a child of MainMenu, so it is on screen, and usable from the
        // console, only while that menu is active.
        var maxRocks = Add<Slider>(Make("MaxRocks", main));
        var maxRocksText = Text("MaxRocksText", main);
        (string, Action)[] ending = { ("again", () => menus.PlayAgain()), ("menu", () => menus.ReturnToMainMenu()), ("quit", () => menus.CloseGame()) };
        var win = Menu("WinMenu", ending);
        var loss = Menu("LossMenu", ending);
        var pause = Menu("PauseMenu", ("resume", () => menus.ResumeGame()), ("options", () => menus.OpenOptionsMenu()),
            ("menu", () => menus.ReturnToMainMenu()), ("quit", () => menus.CloseGame()));
        var options = Menu("OptionsMenu", ("back", () => menus.BackButton()));
        var loading = Make("LoadingScreen", canvas);
        var loadingFill = Make("Fill", loading);
        Add<RectTransform>(loadingFill).sizeDelta = new Vector2(400, 20);
        Add<ProgressBar>(loadingFill);

        var hud = Make("HUD", canvas);
        Add<CounterAndTimerUI>(hud, "_minutesText", Text("Minutes", hud), "_secondsText", Text("Seconds", hud), "_counterMaxText", Text("KillGoal", hud),
            "_counterCurrentText", Text("Kills", hud), "_altimeterText", Text("Altitude", hud));
        // Type 0 builds the kills bar and type 1 the time bar. Each Fill starts at 200 by 20 with
        // a blue Image.
        for (int type = 0; type < 2; type++)
        {
            var bar = Make(type == 0 ? "KillsBar" : "TimeBar", hud);
            var fill = Add<RectTransform>(Make("Fill", bar));
            fill.sizeDelta = new Vector2(200, 20);
            Add<Image>(fill.gameObject).color = new Color(0, 0.5f, 1);
            // _type is given an int, and Add converts it when the field is an enum.
            Add<ShipProgressBars>(bar, "_type", type, "_percentageText", Text("Percent", bar), "_fill", fill);
        }
        // MenuManager is added only after every menu exists, because its fields reference them.
        // _playerHUD gets an array holding just the HUD.
        menus = Add<MenuManager>(canvas, "_mainMenu", main, "_winMenu", win, "_lossMenu", loss, "_pauseMenu", pause, "_optionsMenu", options,
            "_loadingScreen", loading, "_winStatText", Text("WinStats", win), "_lossStatText", Text("LossStats", loss),
            "_volumeSlider", Add<Slider>(Make("Volume", options)), "_playerHUD", new[] { hud });

        // _singleOnly is the inverse of the field option. The two explosion clips last 1 and 1.5
        // seconds.
        var spawner = Add<AsteroidSpawner>(Make("Spawner"), "_explosionClips", new[] { Clip("explosion1", 1), Clip("explosion2", 1.5f) },
            "_maxRocksSlider", maxRocks, "_MaxRocksText", maxRocksText, "_gravityConstant", 1f, "_massBig", 10000f, "_massSmall", 1f,
            "_maxRocks", 30, "_minSpawnRange", 1050f, "_maxSpawnRange", 1500f, "_asteroids", new[] { rock }, "_spawnPoint", earth.transform, "_singleOnly", !field);
        // This entry is added only now because its action is a spawner method. Commands passes the
        // slider value straight to SetMaxRocks.
        controls.Add((maxRocks.gameObject, spawner.SetMaxRocks));

        var ship = Make("Ship", null, 0, 1100, 0);
        Add<Rigidbody>(ship);
        Add<AudioListener>(ship);
        var engine = Add<AudioSource>(Make("Engine", ship));
        engine.clip = Clip("engine", 2);
        Add<PlayerShipController>(ship, "_reEntryFire", Add<ParticleSystem>(Make("ReEntryFire", ship)), "_moveSpeed", 5f, "_turnSpeed", 0.5f, "_controllerAudioSource", engine);

        var turret = Make("Turret", ship, 0, 3, 0);
        var beam = Make("Beam", turret);
        beam.tag = "LazarBeam";
        // The beam is tipped 90 degrees about X under the turret, and its capsule is a trigger.
        beam.transform.localRotation = Quaternion.Euler(90, 0, 0);
        Add<CapsuleCollider>(beam).isTrigger = true;
        var charging = Add<ParticleSystem>(Make("Charging", turret));
        // main is a struct that writes through to its system, so setting duration on this copy
        // makes the charging effect play for 1 second.
        var chargingMain = charging.main;
        chargingMain.duration = 1;
        var gunner = Add<GunnerAI>(turret, "_charging", charging, "_LazarBeam", beam, "_coolDown", 4f, "_proximityRange", 300, "_visionAngle", 30,
            "_gunnerAudioSource", Add<AudioSource>(turret), "_firingOrderVolume", 1f,
            "_firingOrderClips", new[] { Clip("charge", 0.5f), Clip("fire", 1), Clip("cooldown", 1) }, "_PlatformPluggedIn", platform);

        var radar = Make("Radar", ship, 0, 2, 2);
        var indicators = Add<IndicatorManager>(radar, "_earthID", Make("EarthIndicator", radar), "_rockID", Indicator("Indicator"), "_rockIDReMapped", Indicator("IndicatorReMapped"));

        Add<DayNightCycle>(Make("Sun", null, 0, 0, -5000), "_sunSpeed", 2f);
        Add<ISSActions>(Make("Station", null, 0, 1200, 300), "_ISS_Speed", 10f, "_ISS_RotationDirection", Vector3.up);

        // The game manager is made last, once the spawner, gunner, indicator manager and menus
        // exist, and it starts with _isPaused true.
        Add<ShipGameManager>(Make("GameManager"), "_isPaused", true, "_spawner", spawner, "_gunnerAI", gunner, "_indicatorManager", indicators, "_menuManager", menus);
    }

    static void Fracture()
    {
        var prefabs = Make("Prefabs");
        prefabs.SetActive(false);
        var asteroids = new GameObject[3];
        for (int i = 0; i < asteroids.Length; i++)
        {
            var fractured = Make("Fractured" + (i + 1), prefabs);
            // Each fractured template gets three pieces, at local x -1, 0 and 1.
            for (int piece = 0; piece < 3; piece++) Make("piece", fractured, piece - 1, 0, 0);
            // The asteroids are roots 20 apart along x, at 0, 20 and 40, and each one's Fracture
            // points at its own template.
            asteroids[i] = Make("Asteroid" + (i + 1), null, i * 20, 0, 0);
            Add<Fracture>(asteroids[i], "fractured", fractured);
        }
        var chonker = Make("chonker");
        chonker.SetActive(false);
        Add<ExampleFracture>(Make("FractureExample"), "asteroids", asteroids, "chonker", chonker);
    }

    static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
    {
        var g = new GameObject(name);
        // SetParent with false keeps local values, so the position set next is relative to the
        // parent. An object without a parent is placed in world space.
        if (parent != null) g.transform.SetParent(parent.transform, false);
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    // Adds a component and sets its fields by name, as pairs: "_field", value.
    static T Add<T>(GameObject g, params object[] fields) where T : Component, new()
    {
        var c = g.AddComponent<T>();
        for (int i = 0; i < fields.Length; i += 2)
        {
            var f = typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // An enum field takes a number through Enum.ToObject, so "_type", 1 becomes the member
            // whose value is 1.
            f.SetValue(c, f.FieldType.IsEnum ? Enum.ToObject(f.FieldType, fields[i + 1]) : fields[i + 1]);
        }
        return c;
    }

    static TextMeshProUGUI Text(string name, GameObject parent) => Add<TextMeshProUGUI>(Make(name, parent));

    /// <summary>
    /// These are mono clips at 44100 Hz whose sample count is seconds times that rate. For example,
    /// 1.5 s gives 66150 samples, which AudioClip.Create turns back into a length of 1.5 s.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
}
