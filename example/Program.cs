// Starts the game: registers the levels and prefabs, keeps the prefs in prefs.json in the folder
// it is started from, loads menuJump and runs frames on the commands typed on standard input, one
// a line (see README.md).
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Levels.Register();
        // Prefs are read before the menu level loads, so its scripts see the saved values in Awake
        // and Start.
        Engine.KeepPrefs("prefs.json");
        Engine.LoadLevel(0);
        // One frame runs before the first command, so each active behaviour's Start has run by
        // then.
        Engine.Step();
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            // Runs of spaces are dropped, and empty lines and lines starting with # are skipped.
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) continue;
            try
            {
                Run(w);
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
            {
                // A missing argument raises IndexOutOfRangeException, and a bad number or an
                // unknown word raises FormatException. Only these print the usage, and then the
                // loop goes on.
                Console.WriteLine("bad command: " + line + " (" + Usage + ")");
            }
        }
    }

    const string Usage = "wait SECONDS, axis NAME VALUE, hold NAME, release NAME, press NAME, show";

    static void Run(string[] w)
    {
        switch (w[0])
        {
            case "wait":
                // Seconds become whole frames: with a deltaTime of 0.02, wait 1.5 gives 75 frames.
                // A quit stops the loop early.
                int frames = (int)Math.Round(float.Parse(w[1], CultureInfo.InvariantCulture) / Time.deltaTime);
                for (int i = 0; i < frames && !Engine.quit; i++) Engine.Step();
                break;
            case "axis":
                Engine.SetAxis(w[1], float.Parse(w[2], CultureInfo.InvariantCulture));
                break;
            case "hold":
            case "release":
                Engine.SetButton(w[1], w[0] == "hold");
                break;
            // A press holds the button for one frame and releases it for the next, so scripts see
            // the button go down and then up.
            case "press":
                Engine.SetButton(w[1], true);
                Engine.Step();
                Engine.SetButton(w[1], false);
                Engine.Step();
                break;
            case "show":
                Console.WriteLine("-- frame at " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s in " + Application.loadedLevelName);
                // These are the draws of the last frame's OnGUI, since Step clears the list just
                // before calling it.
                foreach (GUI.Draw d in Engine.Draws) Console.WriteLine("   " + d);
                break;
            default:
                throw new FormatException();
        }
    }
}
