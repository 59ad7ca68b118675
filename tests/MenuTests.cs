/*
 * Drives the front-end menus frame by frame with Play's helpers: Menus loads level 0 and waits
 * past the splash, and Move and Press each release their input on a second frame so the next
 * action starts from a centred stick. Each test then checks what is drawn, which menu objects are
 * active and what PlayerPrefs hold. Tests with a second scenario call Engine.Reset and load the
 * level again.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
    /// <summary>
    /// Takes the first drawn string with six spaces in a row as the menu strip, or null when none
    /// is drawn, as during the splash.
    /// </summary>
    static string Strip() { return Drawn().FirstOrDefault(s => s != null && s.Contains("      ")); }

    [Fact]
    public void SplashShowsThenMainMenuAndHintUntilHideAll()
    {
        Engine.LoadLevel(0);
        // At 3.9 seconds the splash is still up; the check 0.2 seconds later (4.1 in all) expects
        // the main menu, so the switch falls between the two.
        Wait(3.9f);
        Assert.True(Find("splashScreen").active);
        Assert.False(Find("mainMenu").active);
        Assert.DoesNotContain("parrotLogo", Drawn());
        Assert.Null(Strip());
        Wait(0.2f);
        Assert.False(Find("splashScreen").active);
        Assert.StartsWith("GO RACE", Strip());
        Assert.Contains("menuControls", Drawn());
        One<megaMenu>().hideAll();
        Engine.Step();
        Assert.DoesNotContain("menuControls", Drawn());
        Assert.Null(Strip());
        Assert.False(Find("mainMenu").active);

        Engine.Reset();
        Engine.LoadLevel(0);
        // Setting startMenu to 1 before the splash ends makes two Selects reach track select
        // without car select being left open.
        One<megaMenu>().startMenu = 1;
        Wait(4.1f);
        Press("Select");
        Press("Select");
        Assert.True(Find("trackSelect").active);
        Assert.False(Find("carSelect").active);
    }

    [Fact]
    public void MainMenuStripSlidesShowsPopupsAndOpensTruckSelect()
    {
        Menus();
        Wait(2);
        // The first item puts the strip at 340 - 15 = 325, within a pixel; two steps right put it
        // at 340 - 650 = -310, so each item is expected 325 pixels apart.
        Assert.InRange(Engine.Draws.First(d => d.content == Strip()).rect.x, 340 - 15 - 1, 340 - 15 + 1);
        Move(1);
        Move(1);
        Wait(2);
        Assert.InRange(Engine.Draws.First(d => d.content == Strip()).rect.x, 340 - 650 - 1, 340 - 650 + 1);
        Assert.True(Find("controls").active);
        Move(1);
        Assert.True(Find("credits").active);
        Assert.False(Find("controls").active);
        // Five steps right in all wrap past the last item back to the first, so Select here opens
        // truck select.
        Move(1);
        Move(1);
        Assert.False(Find("credits").active);
        Press("Select");
        Assert.True(Find("carSelect").active);
        Assert.False(Find("mainMenu").active);
        Assert.StartsWith("4x4 WANDER", Strip());
    }

    [Fact]
    public void LeftFromTheFirstItemWrapsToExitWhichQuits_OrClampsWithoutLooping()
    {
        Menus();
        Move(-1);
        Press("Select");
        Assert.True(Engine.quit);

        Engine.Reset();
        Menus();
        // With looping off, a step left from the first item stays on it, so Select starts a race
        // instead of quitting.
        One<mudMenu>().loopAroundMenu = false;
        Move(-1);
        Press("Select");
        Assert.False(Engine.quit);
        Assert.True(Find("carSelect").active);
    }

    [Fact]
    public void FirstRunWritesDefaultPrefs_LaterRunsKeepThem()
    {
        // A stored doneFirstRun of 3 still counts as a first run: defaults overwrite trackLock3
        // and MUSICVOL and the flag becomes 4.
        PlayerPrefs.SetInt("doneFirstRun", 3);
        PlayerPrefs.SetInt("trackLock3", 1);
        PlayerPrefs.SetInt("MUSICVOL", 0);
        Menus();
        Assert.Equal(0, PlayerPrefs.GetInt("trackLock3"));
        Assert.Equal(1, PlayerPrefs.GetInt("MUSICVOL"));
        Assert.Equal(1, PlayerPrefs.GetInt("SFXVOL"));
        Assert.Equal(4, PlayerPrefs.GetInt("doneFirstRun"));

        Engine.Reset();
        PlayerPrefs.SetInt("doneFirstRun", 4);
        PlayerPrefs.SetInt("trackLock3", 1);
        // With the flag already 4, stored unlocks survive, and trackLock5 with a top position of 1
        // on track 5 is expected to leave trackLock6 set.
        PlayerPrefs.SetInt("trackLock5", 1);
        PlayerPrefs.SetInt("trackTopPos5", 1);
        Menus();
        Assert.Equal(1, PlayerPrefs.GetInt("trackLock3"));
        Assert.Equal(1, PlayerPrefs.GetInt("trackLock6"));
    }

    [Fact]
    public void GameOptionsSetEffectsMusicAndQuality()
    {
        Menus();
        Move(1);
        Press("Select");
        Assert.StartsWith("AUDIO", Strip());
        Press("Select");
        Press("Select");
        Assert.StartsWith("EFFECTS ON", Strip());
        Move(1);
        Press("Select");
        Assert.Equal(0, PlayerPrefs.GetInt("SFXVOL"));
        Move(1);
        Press("Select");
        Move(1);
        Press("Select");
        Assert.Equal(0, PlayerPrefs.GetInt("MUSICVOL"));
        Assert.Equal(0f, Find("menuMusic").audio.volume);
        Move(1);
        Move(1);
        Press("Select");
        Assert.StartsWith("AUDIO", Strip());
        Move(1);
        Press("Select");
        Assert.StartsWith("AUTO QUALITY", Strip());
        // A FORCEQUALITY of 3 is expected to select QualityLevel.Fastest.
        Move(-1);
        Press("Select");
        Assert.Equal(3, PlayerPrefs.GetInt("FORCEQUALITY"));
        Assert.Equal(QualityLevel.Fastest, QualitySettings.currentLevel);
        Move(-1);
        Press("Select");
        Assert.StartsWith("GO RACE", Strip());
    }

    [Fact]
    public void TruckSelectShowsTrucksKeepsLocksAndSavesGearbox()
    {
        Menus();
        Press("Select");
        // Left from the first truck lands on the back item, so Select returns to the main menu.
        Move(-1);
        Press("Select");
        Assert.True(Find("mainMenu").active);
        Press("Select");
        Transform basePlace = Find("basePlace").transform;
        Assert.Equal("car_1", basePlace.Cast<Transform>().Single().name);
        // The truck on basePlace is only shown: it has no main_car_controller attached.
        Assert.Null(basePlace.Cast<Transform>().Single().gameObject.GetComponent("main_car_controller"));
        Move(1);
        Assert.Equal("car_2", basePlace.Cast<Transform>().Single().name);
        Assert.Equal(2, PlayerPrefs.GetInt("selectedCarNum"));
        Assert.Contains("lockedGraphic", Drawn());
        // Selecting locked truck 2 keeps the truck list up instead of moving on.
        Press("Select");
        Assert.StartsWith("4x4 WANDER", Strip());
        Move(-1);
        Press("Select");
        // Going back to truck 1 and selecting opens the gearbox choice, which starts on AUTOMATIC.
        Assert.StartsWith("AUTOMATIC", Strip());
        Assert.Equal(1, PlayerPrefs.GetInt("selectedCarNum"));
        Move(1);
        Press("Select");
        Assert.Equal(0, PlayerPrefs.GetInt("gearbox1"));
        Assert.True(Find("trackSelect").active);
    }

    [Fact]
    public void TrackSelectShowsCupAndLockAndLoadsTheChosenTrack()
    {
        Menus();
        // A best place of 2 on track 0 is expected to show the silver cup.
        PlayerPrefs.SetInt("trackTopPos0", 2);
        Press("Select");
        Press("Select");
        Press("Select");
        Engine.Step();
        Assert.Contains("silverCup", Drawn());
        Move(1);
        Assert.Contains("lockedGraphic", Drawn());
        Assert.DoesNotContain("silverCup", Drawn());
        // Selecting the locked second track leaves the menu level loaded.
        Press("Select");
        Wait(0.5f);
        Assert.Equal("menuJump", Application.loadedLevelName);
        Move(-1);
        Move(-1);
        Press("Select");
        Assert.True(Find("carSelect").active);
        // Truck, then automatic gearbox, then track 0: the choice is saved as currentTrack 0 and
        // oldfactory loads.
        Press("Select");
        Press("Select");
        Press("Select");
        Assert.Equal(0, PlayerPrefs.GetInt("currentTrack"));
        Assert.False(Find("trackSelect").active);
        Wait(0.5f);
        Assert.Equal("oldfactory", Application.loadedLevelName);
    }

    [Fact]
    public void LoaderShowsProgressAndIgnoresASecondRequest()
    {
        Menus();
        sceneLoader loader = One<sceneLoader>();
        GUIText progress = loader.progressText;
        loader.LoadLevel("sandstormyroad");
        Wait(0.1f);
        Assert.True(Find("loadingScreen").active);
        // A second request while sandstormyroad is loading is ignored, so that level is what ends
        // up loaded.
        loader.LoadLevel("foresthill_day");
        Engine.Step();
        Assert.Equal("100%", progress.text);
        Assert.Equal("sandstormyroad", Application.loadedLevelName);
    }

    [Fact]
    public void VolumesAreTheStoredSettingPlusTheOffset()
    {
        Menus();
        musicVol music = Find("menuMusic").GetComponent<musicVol>();
        music.offsetVol = -0.25f;
        music.gameObject.SendMessage("updateVol");
        // The stored MUSICVOL of 1 plus the offset -0.25 gives 0.75.
        Assert.Equal(0.75f, music.audio.volume);
        PlayerPrefs.SetInt("SFXVOL", 0);
        One<mudMenu>().menuMoveSound.GetComponent<soundVol>().offsetVol = 0.5f;
        Move(1);
        Engine.Step();
        // SFXVOL 0 plus offset 0.5 gives 0.5; a step creates a new menuMoveSound object, so Last
        // takes the newest one.
        Assert.Equal(0.5f, Engine.Scene.Last(g => g.name == "menuMoveSound").audio.volume);
    }
}
