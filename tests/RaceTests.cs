/*
 * Runs races through Play's Race helper, which sets prefs for truck 1, the gearbox and the track,
 * loads the level and waits out the countdown, then checks driving, gears, respawning, laps,
 * ranking, finishing, cameras and level helpers. Trucks are found by their main_car_controller
 * component, and private fields are read or set by reflection with Get and Set. Drive steers the
 * player toward Levels.Nodes for whole laps. Tests with a second scenario call Engine.Reset and
 * race again.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class RaceTests : Play
{
    /// <summary>
    /// Every truck in scene order, the player's included.
    /// </summary>
    static main_car_controller[] Trucks() { return Engine.Scene.Select(g => (main_car_controller)g.GetComponent("main_car_controller")).Where(c => c != null).ToArray(); }
    /// <summary>
    /// Drops height so positions compare on the ground plane.
    /// </summary>
    static Vector3 Flat(Vector3 v) { return new Vector3(v.x, 0, v.z); }

    [Fact]
    public void RaceStartsWithGridOpponentsRadarAndCountdown()
    {
        PlayerPrefs.SetInt("selectedCarNum", 3);
        PlayerPrefs.SetInt("gearbox1", 0);
        Engine.LoadLevel(1);
        // The start points are turned to yaw 10 before the first frame, so every truck is expected
        // to spawn facing that way.
        for (int i = 1; i <= 6; i++) Find("start" + i).transform.rotation = Quaternion.Euler(0, 10, 0);
        Engine.Step();
        gameController game = One<gameController>();
        Assert.All(Trucks(), c => Assert.Equal(10, c.transform.eulerAngles.y, 1));
        main_car_controller player = Player(game);
        Assert.Equal("car_3", player.name);
        Assert.Equal(Flat(Find("start5").transform.position), Flat(player.transform.position));
        Assert.False((bool)Get(player, "automaticGearbox"));
        main_car_controller[] ai = Trucks().Where(c => c.isAI()).ToArray();
        // The player takes start5, grid index 4, so the AI names run 0 to 5 without player_4.
        Assert.Equal(new[] { "player_0", "player_1", "player_2", "player_3", "player_5" }, ai.Select(c => c.name));
        Assert.Equal(5, ai.Select(c => (string)Get(c, "driverName")).Distinct().Count());
        Assert.Equal(new[] { 1, 2, 1, 2, 2 }, ai.Select(c => (int)Get(c, "waypointTrack")));
        // One radar blob is expected per opponent, five in all.
        Assert.Equal(5, Engine.Scene.Count(g => g.name == "blob_opponent"));
        Assert.NotNull(Find("track1").GetComponent<musicVol>());
        // Countdown timeline from load: GET READY over a fading black screen at 1 second, 3 at
        // 2.5, 2 at 5, 1 at 7, GO at 8.5.
        Wait(1);
        Assert.Contains("GET READY", Drawn());
        Assert.Contains(Engine.Draws, d => d.content == "black" && d.alpha < 1);
        Wait(1.5f);
        Assert.Contains("3", Drawn());
        GameObject intro = Find("introCamera");
        Vector3 target = (Vector3)Get(game, "targPos");
        float before = Vector3.Distance(intro.transform.position, target);
        Wait(0.5f);
        // During the countdown the intro camera is expected to close in on targPos.
        Assert.True(Vector3.Distance(intro.transform.position, target) < before);
        Wait(2);
        Assert.Contains("2", Drawn());
        Wait(2);
        Assert.Contains("1", Drawn());
        Assert.DoesNotContain(Trucks(), c => c.readyToRace);
        Wait(1.5f);
        Assert.Contains("GO!", Drawn());
        // Only at GO are all trucks released and the intro camera turned off.
        Assert.All(Trucks(), c => Assert.True(c.readyToRace));
        Assert.False(intro.active);
    }

    [Fact]
    public void PlayerDrivesWithHudSpeedGearAndTime()
    {
        main_car_controller car = Player(Race());
        Engine.SetAxis("Vertical", 1);
        Wait(3);
        Assert.True(car.rigidbody.velocity.magnitude > 15);
        Assert.True(car.grounded);
        Assert.True(Find("needle").transform.eulerAngles.z > 0);
        Assert.Contains(Drawn(), s => s == "2" || s == "3");
        // After three seconds of full throttle the HUD shows gear 2 or 3 and a lap time of 0:02 or
        // 0:03.
        Assert.Contains(Drawn(), s => s != null && s.StartsWith("0:02.") || s.StartsWith("0:03."));
        Engine.SetAxis("Vertical", 0);
        Engine.SetAxis("Horizontal", -1);
        float heading = car.transform.eulerAngles.y;
        Wait(0.5f);
        // A negative DeltaAngle means the heading turned left by over 10 degrees in half a second.
        Assert.True(Mathf.DeltaAngle(heading, car.transform.eulerAngles.y) < -10);
        Engine.SetAxis("Horizontal", 0);
        Engine.SetButton("Handbrake", true);
        Wait(3);
        Assert.True(car.rigidbody.velocity.magnitude < 3);
    }

    [Fact]
    public void GearboxShiftsAutomaticallyOrOnGearInputOnce()
    {
        main_car_controller car = Player(Race());
        Engine.SetAxis("Vertical", 1);
        Wait(4);
        Assert.True((int)Get(car, "gear") >= 2);
        Engine.SetAxis("Vertical", -1);
        Wait(4);
        // Full reverse input is expected to bring the automatic box back to first.
        Assert.Equal(1, (int)Get(car, "gear"));
        Engine.SetAxis("Vertical", 0);
        car.rigidbody.velocity = car.transform.forward * 45;
        Engine.Step();
        float coasting = car.rigidbody.velocity.magnitude;
        Wait(0.2f);
        // With no input, a truck pushed to 45 is expected to lose speed.
        Assert.True(car.rigidbody.velocity.magnitude < coasting);

        Engine.Reset();
        car = Player(Race(1, 0));
        Engine.SetAxis("Vertical", 1);
        Wait(2);
        Assert.Equal(1, (int)Get(car, "gear"));
        // Holding the gear input shifts only once: gear 2 after 1.5 seconds, not higher.
        Engine.SetAxis("Gear", 1);
        Wait(1.5f);
        Assert.Equal(2, (int)Get(car, "gear"));
        Engine.SetAxis("Gear", 0);
        Engine.Step();
        // One centred frame rearms the shift, so holding up again gives gear 3.
        Engine.SetAxis("Gear", 1);
        Wait(0.6f);
        Assert.Equal(3, (int)Get(car, "gear"));
        // Going from +1 straight to -1 without a centred frame is expected not to shift.
        Engine.SetAxis("Gear", -1);
        Engine.Step();
        Assert.Equal(3, (int)Get(car, "gear"));
        Engine.SetAxis("Gear", 0);
        Engine.Step();
        // After a centred frame, -1 shifts down once, and holding it another second keeps gear 2.
        Engine.SetAxis("Gear", -1);
        Wait(0.04f);
        Assert.Equal(2, (int)Get(car, "gear"));
        Wait(1);
        Assert.Equal(2, (int)Get(car, "gear"));
    }

    [Fact]
    public void RespawnOnButtonAfterThreeSecondsUpsideDownOrInResetCube()
    {
        main_car_controller car = Player(Race());
        Engine.SetAxis("Vertical", 0.4f);
        Wait(3);
        // (node + 7) % 8 is the previous of the 8 nodes, so node 0 gives 7.
        Vector3 previous = Levels.Nodes[(car.getNode() + 7) % 8];
        Press("Respawn");
        Assert.True(Vector3.Distance(Flat(car.transform.position), Flat(previous)) < 2);
        // The respawn material is expected to show for a while and be back to car_1 within five
        // seconds.
        Assert.Equal("respawn", car.car_body.renderer.material.name);
        Wait(5);
        Assert.Equal("car_1", car.car_body.renderer.material.name);

        car.transform.rotation = Quaternion.Euler(0, 0, 180);
        Wait(2.9f);
        // Still upside down at 2.9 seconds; by 3.2 the truck is expected to have been put upright.
        Assert.InRange(car.transform.eulerAngles.z, 90, 270);
        Wait(0.3f);
        Assert.True(car.transform.eulerAngles.z < 1 || car.transform.eulerAngles.z > 359);

        Wait(3);
        car.transform.position = new Vector3(0, -30, 0);
        Wait(0.1f);
        // Dropping to y -30 is expected to respawn the truck above ground within 0.1 seconds.
        Assert.True(car.transform.position.y > 0);
    }

    [Fact]
    public void WrongWayWarningAndCrashDamageSetsFireOn()
    {
        main_car_controller car = Player(Race());
        Wait(0.5f);
        Assert.DoesNotContain("wrongWay", Drawn());
        car.transform.rotation = Quaternion.Euler(0, 180, 0);
        Wait(0.5f);
        Assert.Contains("wrongWay", Drawn());
        // Of the objects named fire, this one starts without a parent.
        GameObject fire = Engine.Scene.First(g => g.name == "fire" && g.transform.parent == null);
        // One hit at 600 is not enough, but after a hit at 30 another at 600 is expected to light
        // the fire and attach it to the truck, so damage builds across hits.
        car.gameObject.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = new Vector3(0, 0, 600) });
        Assert.False(fire.active);
        car.gameObject.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = new Vector3(0, 0, 30) });
        car.gameObject.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = new Vector3(0, 0, 600) });
        Assert.True(fire.active);
        Assert.Equal(car.transform, fire.transform.parent);
    }

    [Fact]
    public void AiTrucksLapAndReverseThenRespawnWhenStuck()
    {
        Race();
        main_car_controller[] ai = Trucks().Where(c => c.isAI()).ToArray();
        main_car_controller stuck = ai[0];
        // Freezing X and Z leaves this truck unable to advance, which is expected to trigger
        // reversing within two seconds and a respawn more than 5 away within 14 more.
        stuck.rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
        Wait(2);
        Assert.True((bool)Get(stuck, "forceReverse"));
        Vector3 at = stuck.transform.position;
        Wait(14);
        Assert.True(Vector3.Distance(at, stuck.transform.position) > 5);
        Wait(24);
        // The free AI trucks are expected to finish a lap within 40 seconds of the start.
        Assert.All(ai.Skip(1), c => Assert.True(c.getCurrentLap() >= 1));
    }

    [Fact]
    public void PlayerLapCountsAtTheLineOnceEveryNodeWasPassed()
    {
        gameController game = Race();
        main_car_controller car = Player(game);
        Engine.SetAxis("Vertical", 0.4f);
        Wait(3);
        Assert.Equal(0, car.getCurrentLap());
        // The lap counts only after Drive has taken the player past every node to the line, and
        // logs a lap time.
        Drive(car, 1, 60);
        Assert.Equal(1, car.getCurrentLap());
        Assert.Contains("STAT lapTime", log.ToString());
        Engine.Step();
        // The HUD then shows lap 2 and the player's race position.
        Assert.Contains("2", Drawn());
        Assert.Contains(game.getLocalPlayerRacePosition().ToString(), Drawn());
    }

    [Fact]
    public void LapTimerRunsResetsStopsAndFormats()
    {
        timer lap = Player(Race()).gameObject.GetComponent<timer>();
        Wait(2);
        Assert.Equal(2080, lap.GetTime());
        Assert.Equal("0:02.080", lap.GetFormattedTime(3));
        Assert.Equal("0:02.1", lap.GetFormattedTime(1));
        lap.ResetTimer();
        Wait(1);
        Assert.Equal(1000, lap.GetTime());
        lap.StopTimer();
        Wait(1);
        Assert.Equal("0:01.000", lap.GetFormattedTime(3));
        lap.StartTimer();
        Wait(65.24f);
        Assert.Equal("1:05.240", lap.GetFormattedTime(3));
    }

    [Fact]
    public void RankingIsByLapThenNodeThenDistanceAndLapDone()
    {
        gameController game = Race();
        main_car_controller player = Player(game);
        main_car_controller[] all = game.playerList.Cast<main_car_controller>().ToArray();
        foreach (main_car_controller c in all)
        {
            c.lapsComplete = 1;
            Set(c, "currentNodeNum", 3);
            Set(c, "curDistance", 100f);
            c.lapDone = false;
        }
        // With lap, node and distance tied, the player ranks last, sixth.
        Assert.Equal(6, game.getRacePosition(player));
        player.lapsComplete = 2;
        Assert.Equal(1, game.getRacePosition(player));
        player.lapsComplete = 1;
        Set(all[1], "currentNodeNum", 2);
        // all[1] on an earlier node falls behind the player: fifth.
        Assert.Equal(5, game.getRacePosition(player));
        Set(all[2], "curDistance", 200f);
        // A larger curDistance ranks all[2] behind the player too, so a larger value means less
        // progress: fourth.
        Assert.Equal(4, game.getRacePosition(player));
        Set(all[3], "currentNodeNum", 5);
        all[3].lapDone = true;
        Set(player, "currentNodeNum", 0);
        player.lapDone = true;
        // A truck with lapDone on node 0 is expected to rank past those that have not done their
        // lap, lifting the player to second.
        Assert.Equal(2, game.getRacePosition(player));
        Engine.Step();
        Assert.Contains("2", Drawn());
    }

    [Fact]
    public void RaceFinishesWithResultsAndRetry()
    {
        gameController game = Race();
        main_car_controller car = Player(game);
        // Four laps finish the race; the player's truck is then driven as AI and the camera
        // switches to type 5.
        Drive(car, 4, 150);
        Assert.True(car.raceFinished);
        Assert.True(car.isAI());
        Assert.Equal(5, (int)Get(game.theCamScript, "camType"));
        int place = game.getLocalPlayerRacePosition();
        // The finishing place is saved as the best on track 0 and logged.
        Assert.Equal(place, PlayerPrefs.GetInt("trackTopPos0"));
        Assert.Contains("STAT finishedPlace " + place, log.ToString());
        // After 6.5 seconds the results list the player as place followed by ". ", and show
        // FINISHED.
        Wait(6.5f);
        Assert.Contains("raceCompleteBG", Drawn());
        Assert.Contains(Drawn(), s => s != null && s.StartsWith(place + ". "));
        Assert.Contains(Drawn(), s => s != null && s.StartsWith("FINISHED"));
        Move(1);
        // One step right then Select retries, loading oldfactory again with raceDone cleared.
        Press("Select");
        Engine.Step();
        Assert.Equal("oldfactory", Application.loadedLevelName);
        Assert.False(One<gameController>().raceDone);
    }

    [Fact]
    public void FinishKeepsBestPlaceAndUnlocksNextTrackOnTop3AndTruckOnAWin()
    {
        PlayerPrefs.SetInt("trackTopPos0", 2);
        gameController game = Race();
        // raceComplete is called per finisher in order, so the player here finishes third, behind
        // A and B.
        game.raceComplete("A", true);
        game.raceComplete("B", true);
        game.raceComplete("DRIVER", false);
        // Third is worse than the stored 2, so the best stays 2; a top-three place still unlocks
        // the next track but not a truck.
        Assert.Equal(2, PlayerPrefs.GetInt("trackTopPos0"));
        Assert.Equal(1, PlayerPrefs.GetInt("trackLock1"));
        Assert.Equal(0, PlayerPrefs.GetInt("carLock1"));
        Wait(6.5f);
        Assert.Contains("newTrack", Drawn());
        Assert.DoesNotContain("newCar", Drawn());
        // Select on the results returns to the menu level.
        Press("Select");
        Assert.Equal("menuJump", Application.loadedLevelName);

        Engine.Reset();
        PlayerPrefs.SetInt("trackTopPos2", 2);
        game = Race(3);
        game.raceComplete("DRIVER", false);
        // A win on track 3 stores 1 and unlocks both trackLock3 and carLock3.
        Assert.Equal(1, PlayerPrefs.GetInt("trackTopPos2"));
        Assert.Equal(1, PlayerPrefs.GetInt("trackLock3"));
        Assert.Equal(1, PlayerPrefs.GetInt("carLock3"));

        Engine.Reset();
        game = Race(2);
        for (int i = 0; i < 3; i++) game.raceComplete("AI" + i, true);
        game.raceComplete("DRIVER", false);
        // Fourth is stored as the best when no earlier best exists, but unlocks nothing.
        Assert.Equal(4, PlayerPrefs.GetInt("trackTopPos1"));
        Assert.Equal(0, PlayerPrefs.GetInt("trackLock2"));
    }

    [Fact]
    public void ChaseCameraViewsCycleAtMostEveryHalfSecond()
    {
        gameController game = Race();
        main_car_controller car = Player(game);
        Transform cam = Camera.main.transform;
        Assert.Equal(0, (int)Get(game.theCamScript, "camType"));
        Wait(0.5f);
        Assert.True(car.transform.InverseTransformPoint(cam.position).z < -3);
        Press("CameraSwitch");
        // Two presses in quick succession change the view only once, from 0 to 1.
        Press("CameraSwitch");
        Assert.Equal(1, (int)Get(game.theCamScript, "camType"));
        Wait(0.5f);
        Press("CameraSwitch");
        // The in-car view parents the camera to the truck's inCarNode, and the next press frees it
        // again at view 0.
        Assert.Equal("inCarNode", cam.parent.name);
        Wait(0.5f);
        Press("CameraSwitch");
        Assert.Null(cam.parent);
        Assert.Equal(0, (int)Get(game.theCamScript, "camType"));
        main_car_controller rival = (main_car_controller)game.playerList[1];
        game.theCamScript.setTarget(rival.transform);
        Wait(0.5f);
        Press("CameraSwitch");
        Wait(0.5f);
        Press("CameraSwitch");
        // After setTarget, the in-car view parents the camera under the rival's node instead.
        Assert.Equal(rival.transform, cam.parent.parent);
    }

    [Fact]
    public void SpeedGaugeTurnsTheNeedleByAngleLess95()
    {
        Race();
        One<RotatableGuiItem>().angle = 50;
        Engine.Step();
        Assert.Contains(Engine.Draws, d => d.content == "speedoDial" && d.rotation == 0);
        // The needle is turned by angle less 95, so 50 gives -45, while the dial stays unrotated.
        Assert.Contains(Engine.Draws, d => d.content == "speedoNeedle" && d.rotation == -45);
    }

    [Fact]
    public void LevelHelpersSetTriggersActiveStateAndGravity()
    {
        main_car_controller car = Player(Race(4));
        GameObject reset = Find("resetCube");
        Assert.True(reset.collider.isTrigger);
        Assert.False(reset.renderer.enabled);
        // On level 4 the reset cube is an invisible trigger on layer 9, dayProps are off and
        // gravity is -9.81.
        Assert.Equal(9, reset.layer);
        Assert.False(Find("dayProps").active);
        Assert.Equal(-9.81f, Physics.gravity.y);
        GameObject sign = Find("toggleSign");
        Assert.False(sign.renderer.enabled);
        car.transform.position = sign.transform.position;
        Wait(0.1f);
        // The sign shows only while the truck is inside its trigger and hides again once it
        // leaves.
        Assert.True(sign.renderer.enabled);
        car.transform.position = new Vector3(30, 1, 30);
        Wait(0.1f);
        Assert.False(sign.renderer.enabled);
    }

    [Fact]
    public void SkidMarksAndSmokeWhereTheLevelHasThem()
    {
        main_car_controller car = Player(Race(1));
        Engine.SetAxis("Vertical", 1);
        Wait(1);
        wheel[] wheels = (wheel[])Get(car, "_wheel");
        // Level 1 lays tread marks under every wheel, and a sideways speed of 12 emits tyre smoke.
        Assert.All(wheels, w => Assert.True(w.lastTreadIndex >= 0));
        car.rigidbody.velocity = car.transform.right * 12;
        Engine.Step();
        Assert.True(car.tireSmoke.emit);

        Engine.Reset();
        car = Player(Race(3));
        Engine.SetAxis("Vertical", 1);
        Wait(1);
        // Level 3 has no tread marks, so every wheel keeps the index -1.
        Assert.All((wheel[])Get(car, "_wheel"), w => Assert.Equal(-1, w.lastTreadIndex));
    }

    [Fact]
    public void TruckRestsOnItsWheelsAndHangsWhenLifted()
    {
        main_car_controller car = Player(Race());
        wheel[] wheels = (wheel[])Get(car, "_wheel");
        float y = car.transform.position.y;
        Wait(1);
        // At rest the height holds to two decimal places with all wheels down; lifted 5 units, no
        // wheel touches.
        Assert.Equal(y, car.transform.position.y, 2);
        Assert.True(car.grounded);
        Assert.All(wheels, w => Assert.True(w.isDown()));
        car.transform.position = car.transform.position + Vector3.up * 5;
        Engine.Step();
        Assert.All(wheels, w => Assert.False(w.isDown()));
    }

    [Fact]
    public void StatsAreReportedAndThePlayerIsNamed()
    {
        Race(2);
        Assert.Contains("STAT carSelect 1", log.ToString());
        Assert.Contains("STAT trackSelect 2", log.ToString());
        // The player's name comes back as DRIVER, and the player's truck carries it as driverName
        // on level 2.
        Assert.Equal("DRIVER", statReporter.server_getPlayerName());
        Engine.LoadLevel(2);
        Engine.Step();
        Assert.Equal("DRIVER", Get(Player(One<gameController>()), "driverName"));
    }

    [Fact]
    public void RadarFollowsThePlayerAndBlobsTheirTrucks()
    {
        main_car_controller car = Player(Race());
        Engine.SetAxis("Vertical", 0.5f);
        Wait(2);
        // The radar is expected to sit over the player on the ground plane.
        Assert.Equal(Flat(car.transform.position), Flat(Find("radar").transform.position));
        Vector3[] ai = Trucks().Where(c => c.isAI()).Select(c => Flat(c.transform.position)).ToArray();
        // Each blob is expected at the ground position of some AI truck.
        Assert.All(Engine.Scene.Where(g => g.name == "blob_opponent"), b => Assert.Contains(Flat(b.transform.position), ai));
    }
}
