/*
 * Play-through tests that drive the game as a player would, by typing console lines through
 * Commands.Run, and then check the scene by object names, text components and fields of the game
 * manager. Run feeds each line in turn and reports false once any line ends the game. Play seeds
 * Random so rock placement repeats, loads the game scene, starts an easy round, runs three frames
 * and returns the first rock. Because GameObject.Find sees only active objects, Shown treats an
 * inactive menu as not shown. Tests run one at a time since engine state is static.
 */
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine is static, like Unity's: one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    static ShipGameManager game => ShipGameManager.instance;

    // Console lines, as a player types them; true while the game has not quit.
    internal static bool Run(params string[] lines)
    {
        bool running = true;
        // The &= does not short-circuit, so every line still runs after one reports a quit;
        // command output goes to TextWriter.Null.
        foreach (var line in lines) running &= Commands.Run(line, TextWriter.Null);
        return running;
    }

    static bool Shown(string name) => GameObject.Find(name) != null;
    /// <summary>
    /// Throws when no active object has the name, since Find then gives null.
    /// </summary>
    static Transform Find(string name) => GameObject.Find(name).transform;
    static string Text(string name) => Find(name).GetComponent<TextMeshProUGUI>().text;
    static Color Colour(string name) => Find(name).GetComponent<TextMeshProUGUI>().color;

    static GameObject Play(params string[] options)
    {
        // Seed 1 puts the first rock straight ahead of the ship at about (0, 1100, 50), which
        // later tests rely on.
        Random.InitState(1);
        Scenes.Load("game", options);
        Run("click easy", "frames 3");
        return game._spawner.existingRocks[0];
    }

    [Theory]
    [InlineData("easy", 10, 60)]
    [InlineData("normal", 30, 300)]
    [InlineData("hard", 150, 1200)]
    public void StartingSetsTheGoalsAndShowsTheHudBehindOneSecondOfLoading(string difficulty, int kills, int seconds)
    {
        Scenes.Load("game");
        Assert.True(Shown("MainMenu") && !Shown("HUD") && game._isPaused);
        // Two frames are enough for the goals and the HUD; the loading bar's fill must widen by
        // frame 12 and the screen must be gone by frame 52.
        Run("click " + difficulty, "frames 2");
        Assert.Equal((kills, seconds), (game.maxKillCount, game.maxPlayTime));
        Assert.True(!Shown("MainMenu") && Shown("HUD") && !game._isPaused && Time.timeScale == 1);
        var fill = Find("LoadingScreen").GetChild(0).GetComponent<RectTransform>();
        float width = fill.sizeDelta.x;
        Run("frames 10");
        Assert.True(fill.sizeDelta.x > width);
        Run("frames 40");
        Assert.False(Shown("LoadingScreen"));
        Assert.Single(game._spawner.existingRocks);
    }

    [Fact]
    public void TheShipThrustsTurnsReorientsAndRetargets()
    {
        Play();
        var ship = Find("Ship");
        var body = ship.GetComponent<Rigidbody>();
        var engine = Find("Engine").GetComponent<AudioSource>();
        // After ten frames of full throttle and stick input, the ship must move forward at more
        // than 0.5, be turning, and play its engine sound; releasing the throttle stops the sound
        // after one frame.
        Run("set <Joystick>/throttle 1", "set <Joystick>/stick 0 1 0", "frames 10");
        Assert.True(Vector3.Dot(body.velocity, ship.forward) > 0.5f && body.angularVelocity.magnitude > 0 && engine.isPlaying);
        Run("set <Joystick>/throttle 0", "frames 1");
        Assert.False(engine.isPlaying);
        // R must stop the spin and turn the ship's up to point away from the world origin, within
        // 0.1°; T must drop the gunner's target.
        Run("press <Keyboard>/r");
        Assert.Equal(Vector3.zero, body.angularVelocity);
        Assert.True(Vector3.Angle(ship.up, ship.position) < 0.1f);
        Assert.NotNull(game._gunnerAI.currentTarget);
        Run("press <Keyboard>/t");
        Assert.Null(game._gunnerAI.currentTarget);
    }

    [Fact]
    public void PauseFreezesTheGameAndResumeGoesOn()
    {
        var rock = Play().transform;
        Run("press <Keyboard>/escape", "frames 1");
        var at = rock.position;
        Run("frames 10");
        // With the time scale at 0 the rock must not move over ten frames; after resume it must
        // move again.
        Assert.True(Shown("PauseMenu") && !Shown("HUD") && Time.timeScale == 0 && rock.position == at);
        Run("click resume", "frames 10");
        Assert.True(!Shown("PauseMenu") && Shown("HUD") && rock.position != at);
    }

    [Fact]
    public void OptionsGoBackToTheMenuTheyCameFrom()
    {
        Scenes.Load("game");
        Run("click options", "frames 1");
        Assert.True(Shown("OptionsMenu") && !Shown("MainMenu"));
        Run("click back", "frames 1");
        Assert.True(Shown("MainMenu") && !Shown("OptionsMenu"));
        // Opening options from the pause menu must lead back to the pause menu, not to the main
        // menu.
        Run("click easy", "frames 1", "press <Keyboard>/escape", "frames 1", "click options", "frames 1");
        Assert.True(Shown("OptionsMenu") && !Shown("PauseMenu"));
        Run("click back");
        Assert.True(Shown("PauseMenu") && !Shown("MainMenu"));
    }

    [Fact]
    public void TheSingleRockOrbitsSpinsAndIsRemovedOutsideTheBand()
    {
        var rock = Play();
        Assert.True(Vector3.Distance(rock.transform.position, new Vector3(0, 1100, 50)) < 0.5f);
        var body = rock.transform.GetChild(0);
        var spin = body.localRotation;
        var start = rock.transform.position;
        Run("frames 30");
        // A change in the quaternion's w component shows that child 0, the rock's body, has spun.
        Assert.True(Vector3.Distance(rock.transform.position, start) > 0.5f && body.localRotation.w != spin.w);
        // The orbit must keep the rock within 5 units of a radius of 1100 from the origin.
        Assert.InRange(rock.transform.position.magnitude, 1095, 1105);
        rock.transform.position = new Vector3(0, 1800, 0);
        Run("frames 2");
        // Comparing with == relies on a destroyed object equalling null; at 1800 the rock is
        // outside the band, and it must also leave the spawner's list and the indicator manager's
        // map.
        Assert.True(rock == null);
        Assert.Empty(game._spawner.existingRocks);
        Assert.Empty(game._indicatorManager.rocksToWatch);
    }

    [Fact]
    public void TheFieldFillsUpToTheSlidersMaximum()
    {
        // With seed 2 the field option starts with 30 rocks; sliding the maximum to 40 must show
        // "40" and fill the field to 40 within 30 frames, each rock between 540 and 1700 from the
        // origin.
        Random.InitState(2);
        Scenes.Load("game", "field");
        Assert.Equal(30, game._spawner.existingRocks.Count);
        Run("slide 40");
        Assert.Equal("40", Text("MaxRocksText"));
        Run("click easy", "frames 30");
        Assert.Equal(40, game._spawner.existingRocks.Count);
        foreach (var rock in game._spawner.existingRocks)
            Assert.InRange(rock.transform.position.magnitude, 540, 1700);
    }

    [Fact]
    public void TheGunnerLasersTheRockWhichExplodesAndIsCounted()
    {
        var rock = Play();
        // A radius-5 sphere for the gunner's raycast, which only tests sphere colliders.
        rock.AddComponent<SphereCollider>().radius = 5; // a collider that stays while the rock explodes
        bool beam = false;
        // beam records whether the Beam object was ever shown during the up to 100 frames before
        // the first kill.
        for (int i = 0; i < 100 && game.currentKillCount == 0; i++) beam |= Run("frames 1") && Shown("Beam");
        Assert.True(beam);
        Assert.Equal(1, game.currentKillCount);
        // After the kill, child 3 must be switched on and child 0, the body, switched off.
        Assert.True(rock.transform.GetChild(3).gameObject.activeSelf && !rock.transform.GetChild(0).gameObject.activeSelf);
        rock.transform.position += Vector3.right * 20; // the beam leaves the rock
        Run("frames 300");
        // After the rock is gone, the firing coroutine must have ended and the count must still be
        // 1, so an exploding rock is counted once.
        Assert.True(rock == null && game._gunnerAI.fireCoroutine == null);
        Assert.Equal(1, game.currentKillCount);
        Assert.Empty(game._spawner.existingRocks);
        Assert.Empty(game._gunnerAI.nearProximityRocks);
        Assert.Empty(game._indicatorManager.rocksToWatch);
        // The turret must be back at its rest offset of (0, 3, 0).
        Assert.Equal(new Vector3(0, 3, 0), Find("Turret").localPosition);
    }

    [Fact]
    public void TheBeamStopsAtEarth()
    {
        Play();
        Find("Ship").rotation = Quaternion.LookRotation(-Vector3.up, Vector3.forward);
        Find("Turret").rotation = Find("Ship").rotation;
        Run("frames 1");
        // With ship and turret facing straight down, the beam, child 0 of the turret, must be
        // scaled to 1100 − 500 = 600, the gap from the ship's height down to Earth's surface.
        Assert.Equal(1100 - 500, Find("Turret").GetChild(0).localScale.y, 0);
    }

    [Fact]
    public void TheNearestToForwardIsTargetedAndMarkersAndRadarShowEachState()
    {
        // The two clones are inserted ahead of the target in the list and the current target is
        // cleared, so the test shows that the choice goes by direction, not by list order.
        var target = Play(); // straight ahead of the ship
        var visible = Object.Instantiate(target, new Vector3(20, 1100, 50), Quaternion.identity);
        var behind = Object.Instantiate(target, new Vector3(0, 1100, -100), Quaternion.identity);
        game._gunnerAI.currentTarget = null;
        game._spawner.existingRocks.InsertRange(0, new[] { visible, behind });
        Run("frames 3");
        Assert.Equal(target, game._gunnerAI.currentTarget);
        // Child 1 marks the current target and child 2 a rock that is visible but not targeted; a
        // rock behind the ship shows neither.
        bool[] Markers(GameObject rock) => new[] { rock.transform.GetChild(1).gameObject.activeSelf, rock.transform.GetChild(2).gameObject.activeSelf };
        bool[] Radar(GameObject rock)
        {
            var indicator = game._indicatorManager.rocksToWatch[rock].transform;
            // Each radar indicator must point at its rock within 0.1°, and its three children show
            // target, visible and behind.
            Assert.True(Vector3.Angle(indicator.forward, rock.transform.position - indicator.position) < 0.1f);
            return new[] { indicator.GetChild(0).gameObject.activeSelf, indicator.GetChild(1).gameObject.activeSelf, indicator.GetChild(2).gameObject.activeSelf };
        }
        Assert.Equal(new[] { true, false }, Markers(target));
        Assert.Equal(new[] { false, true }, Markers(visible));
        Assert.Equal(new[] { false, false }, Markers(behind));
        Assert.Equal(new[] { true, false, false }, Radar(target));
        Assert.Equal(new[] { false, true, false }, Radar(visible));
        Assert.Equal(new[] { false, false, true }, Radar(behind));
        var earth = Find("EarthIndicator");
        // The Earth indicator must point toward the world origin.
        Assert.True(Vector3.Angle(earth.forward, -earth.position) < 0.1f);
    }

    [Fact]
    public void TheRemappedRadarPlacesIndicatorsByDistance()
    {
        Scenes.Load("game");
        // The private flag is set through reflection before the round starts, so the indicators
        // are created in the remapped form.
        typeof(IndicatorManager).GetField("_betterVersion", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(game._indicatorManager, true);
        Run("click easy", "frames 3");
        var rock = game._spawner.existingRocks[0].transform;
        var indicator = game._indicatorManager.rocksToWatch[rock.gameObject].transform;
        float distance = Vector3.Distance(rock.position, Find("Radar").position);
        Assert.StartsWith("IndicatorReMapped", indicator.name);
        // Distances from 5 to 300 map to local radii from 0.01 to 0.5: a rock at 152.5 gives 0.01
        // + 147.5 / 295 × 0.49 = 0.255, checked to 3 decimals.
        Assert.Equal(0.01f + (distance - 5) / 295 * 0.49f, indicator.localPosition.magnitude, 3);
    }

    [Fact]
    public void TheHudShowsTimeKillsGoalAltitudeAndBars()
    {
        Play();
        Run("frames 100");
        // After 103 frames the HUD must read 0 minutes, 2.0 seconds, 1 kill, goal 10 and altitude
        // 563.0.
        Assert.Equal(new[] { "0", "2.0", "1", "10", "563.0" }, new[] { Text("Minutes"), Text("Seconds"), Text("Kills"), Text("KillGoal"), Text("Altitude") });
        var kills = Find("KillsBar");
        Assert.Equal("10.0%", kills.GetChild(1).GetComponent<TextMeshProUGUI>().text);
        // One kill of ten gives 10.0%, and 10% of the full 200-unit bar width gives 20.
        Assert.Equal(20, kills.GetChild(0).GetComponent<RectTransform>().sizeDelta.x, 3);
        Assert.Equal("3.4%", Find("TimeBar").GetChild(1).GetComponent<TextMeshProUGUI>().text);
    }

    [Fact]
    public void TheAltimeterColoursTheReentryFireAndTheKillsBarOverflow()
    {
        Play();
        var fire = Find("ReEntryFire").GetComponent<ParticleSystem>();
        (Color, bool) At(float height)
        {
            Find("Ship").position = new Vector3(0, height, 0);
            Run("frames 2");
            return (Colour("Altitude"), fire.isPlaying);
        }
        // Altitude text and re-entry fire by height: 1600 white with no fire, 700 red with fire,
        // 1100 green with no fire.
        Assert.Equal((Color.white, false), At(1600));
        Assert.Equal((Color.red, true), At(700));
        Assert.Equal((Color.green, false), At(1100));
        // 15 kills against a goal of 10 must turn the fill red and clamp it at the full 200 width,
        // and turn the percentage text yellow.
        game.currentKillCount = 15;
        Run("frames 1");
        var bar = Find("KillsBar");
        Assert.Equal(Color.red, bar.GetChild(0).GetComponent<Image>().color);
        Assert.Equal(200, bar.GetChild(0).GetComponent<RectTransform>().sizeDelta.x);
        Assert.Equal(Color.yellow, bar.GetChild(1).GetComponent<TextMeshProUGUI>().color);
    }

    [Fact]
    public void RunningOutOfTimeLosesAndPlayAgainStartsANewRound()
    {
        Play();
        // 3000 frames outlast the 60-second easy limit, so the round must be lost at 1:00 with the
        // game paused and the volume at 0.
        Run("frames 3000");
        Assert.True(Shown("LossMenu") && !Shown("HUD") && game._isPaused && AudioListener.volume == 0);
        Assert.StartsWith("You Ran Out Of Time\n1:00", Text("LossStats"));
        // Play again must restore the volume, clear the kills and time, and spawn a single rock.
        Run("click again", "frames 5");
        Assert.True(!Shown("LossMenu") && Shown("HUD") && !game._isPaused && AudioListener.volume == 1);
        Assert.True(game.currentKillCount == 0 && game.currentPlayTime < 0.1f);
        Assert.Single(game._spawner.existingRocks);
    }

    [Theory]
    [InlineData(530, "You Crashed into Earth")]
    [InlineData(1800, "You Flew Too Far From Earth")]
    public void CrashingOrFlyingTooFarLoses(float height, string reason)
    {
        Play();
        Find("Ship").position = new Vector3(0, height, 0);
        Run("frames 2");
        Assert.True(Shown("LossMenu") && game._isPaused);
        Assert.StartsWith(reason + "\n0:00", Text("LossStats"));
    }

    [Fact]
    public void ReturningToTheMainMenuAfterALossShowsItAndEasyStartsANewRound()
    {
        Play();
        Find("Ship").position = new Vector3(0, 1800, 0);
        Run("frames 2", "click menu");
        Assert.True(Shown("MainMenu") && !Shown("LossMenu") && game._isPaused);
        // Moving the ship back to a safe height must not unpause the game while the main menu is
        // shown.
        Find("Ship").position = new Vector3(0, 1100, 0);
        Run("frames 5");
        Assert.True(game._isPaused);
        Run("click easy", "frames 5");
        Assert.True(!Shown("MainMenu") && Shown("HUD") && !game._isPaused && !Shown("LossMenu"));
    }

    [Fact]
    public void ReachingTheGoalWinsOnceTheFiringIsOverAndCloseQuits()
    {
        Play();
        // Starting at 9 kills, the loop runs until the tenth; the win menu must wait until the
        // firing coroutine ends.
        game.currentKillCount = 9;
        for (int i = 0; i < 100 && game.currentKillCount < 10; i++) Run("frames 1");
        Run("frames 1");
        Assert.True(game._gunnerAI.fireCoroutine != null && !Shown("WinMenu"));
        Run("frames 300");
        Assert.True(Shown("WinMenu") && game._isPaused && !Shown("HUD"));
        Assert.EndsWith("10 -- 100.0%", Text("WinStats"));
        Assert.True(Run("click menu") && Shown("MainMenu"));
        // Quit is the only line here that ends the game, so Run reports false.
        Assert.False(Run("click quit"));
    }

    [Fact]
    public void TheSunAndTheStationTurn()
    {
        Scenes.Load("game");
        var sun = Find("Sun").rotation;
        var station = Find("Station").rotation;
        Run("click easy", "frames 10");
        // A change in w shows that each rotation has turned over ten frames.
        Assert.True(Find("Sun").rotation.w != sun.w && Find("Station").rotation.w != station.w);
    }

    [Fact]
    public void SpaceFracturesTheAsteroidsInOrderAndIShowsTheChonker()
    {
        Scenes.Load("fracture");
        Run("key space");
        Assert.True(!Shown("Asteroid1") && Shown("Asteroid2") && Find("Fractured1(Clone)").position == Vector3.zero);
        Run("key space");
        Assert.True(!Shown("Asteroid2") && Find("Fractured2(Clone)").position == new Vector3(20, 0, 0));
        Assert.False(Shown("chonker"));
        Run("key i");
        Assert.True(Shown("chonker"));
    }
}
