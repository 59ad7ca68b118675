using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Runs the game as example/ does: its levels and prefabs, frames and typed input. Each test starts
// afresh and checks at its end that the stand-in logged no error.
public class Play : IDisposable
{
    static bool registered;
    protected StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;

    public Play()
    {
        if (!registered) Levels.Register();
        registered = true;
        Engine.Reset();
        Console.SetOut(log);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Assert.True(Engine.Errors == 0, log.ToString());
    }

    protected static void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++) Engine.Step();
    }

    protected static void Press(string button)
    {
        Engine.SetButton(button, true);
        Engine.Step();
        Engine.SetButton(button, false);
        Engine.Step();
    }

    // One step of the stick, back to centre, as mudMenu wants before the next step.
    protected static void Move(int direction)
    {
        Engine.SetAxis("Horizontal", direction);
        Engine.Step();
        Engine.SetAxis("Horizontal", 0);
        Engine.Step();
    }

    protected static List<string> Drawn() { return Engine.Draws.Select(d => d.content).ToList(); }
    protected static GameObject Find(string name) { return Engine.Scene.First(g => g.name == name); }
    protected static T One<T>() where T : Component { return Engine.Scene.Select(g => g.GetComponent<T>()).First(c => c != null); }
    protected static object Get(object o, string field) { return Field(o, field).GetValue(o); }
    protected static void Set(object o, string field, object value) { Field(o, field).SetValue(o, value); }
    static FieldInfo Field(object o, string name) { return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic); }

    // The menus after the splash, on a first run.
    protected static void Menus()
    {
        Engine.LoadLevel(0);
        Wait(4.1f);
    }

    // A race on a level with truck 1 and the given gearbox (1 automatic), up to GO.
    protected static gameController Race(int level = 1, int gearbox = 1)
    {
        PlayerPrefs.SetInt("selectedCarNum", 1);
        PlayerPrefs.SetInt("gearbox1", gearbox);
        PlayerPrefs.SetInt("currentTrack", level - 1);
        PlayerPrefs.SetInt("totalTracks", 6);
        Engine.LoadLevel(level);
        Wait(7.6f);
        return One<gameController>();
    }

    protected static main_car_controller Player(gameController game) { return (main_car_controller)game.thePlayer.GetComponent("main_car_controller"); }

    // Drives the player as a player would: steering toward its next node, and easing off
    // the throttle in the bends, until the given lap is done or the time runs out.
    protected static void Drive(main_car_controller car, int laps, float seconds)
    {
        for (int i = 0; i < seconds / 0.1f && car.getCurrentLap() < laps && !car.raceFinished; i++)
        {
            Vector3 target = Levels.Nodes[car.getNode()];
            Vector3 local = car.transform.InverseTransformPoint(target);
            float angle = Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg;
            Engine.SetAxis("Horizontal", Mathf.Clamp(angle / 200f, -0.2f, 0.2f));
            Engine.SetAxis("Vertical", Mathf.Abs(angle) > 30 ? 0.15f : 0.4f);
            Wait(0.1f);
        }
        Engine.SetAxis("Horizontal", 0);
        Engine.SetAxis("Vertical", 0);
    }
}
