// Stands in for the game engine's input, GUI, levels, settings, assets, audio and cameras
// (shared/engine.md, part Input, GUI, levels, settings). Art and sound are names only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        internal static int frameCount;
        /// <summary>
        /// Every frame lasts a fixed 0.02 seconds here, so time is frameCount times 0.02; in Unity
        /// deltaTime is the measured length of the last frame.
        /// </summary>
        public static float deltaTime { get { return 0.02f; } }
        public static float time { get { return (float)(frameCount * 0.02); } }
    }

    public static class Input
    {
        internal static Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static HashSet<string> held = new HashSet<string>(), heldBefore = new HashSet<string>();
        public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
        public static bool GetButton(string name) { return held.Contains(name); }
        public static bool GetButtonUp(string name) { return heldBefore.Contains(name) && !held.Contains(name); }
    }

    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class GUISkin : Object { }
    public class Material : Object { }
    public class AudioClip : Object { }

    public static class GUI
    {
        public struct Draw
        {
            public string kind, content;
            public Rect rect;
            public float rotation, alpha;
            public override string ToString() { return kind + " " + rect + " " + content + (rotation != 0 ? " turned " + rotation.ToString("0.#") : "") + (alpha < 1 ? " alpha " + alpha.ToString("0.##") : ""); }
        }

        internal static List<Draw> draws = new List<Draw>();
        public static Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one);
        public static GUISkin skin;
        public static int depth;
        public static Color color = Color.white;

        static void Add(string kind, Rect r, string content) { draws.Add(new Draw { kind = kind, rect = r, content = content, rotation = matrix.angle, alpha = color.a }); }
        public static void Label(Rect r, string text) { Add("Label", r, text); }
        public static void DrawTexture(Rect r, Texture t) { Add("Texture", r, t ? t.name : "none"); }
        /// <summary>
        /// This always returns false, so no click is ever reported; Unity returns true on the frame
        /// the button is clicked.
        /// </summary>
        public static bool Button(Rect r, string text) { Add("Button", r, text); return false; }
    }

    public static class GUIUtility
    {
        /// <summary>
        /// The pivot is ignored and only the angle is added to the matrix; Unity rotates the GUI
        /// around the given pivot point.
        /// </summary>
        public static void RotateAroundPivot(float angle, Vector2 pivot)
        {
            Matrix4x4 m = GUI.matrix;
            m.angle += angle;
            GUI.matrix = m;
        }
    }

    public class GUIText : Component
    {
        public string text = "";
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float[] layerCullDistances = new float[32];
        public static Camera main { get { GameObject go = GameObject.FindWithTag("MainCamera"); return go ? go.camera : null; } }
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Component
    {
        float vol = 1f;
        public float pitch = 1f;
        public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }
        public void Play() { }
        public void PlayOneShot(AudioClip c) { }
    }

    public class ParticleEmitter : Component
    {
        public bool emit;
        public float minEmission;
    }

    // Kept in memory, and in the host's file when it names one (Engine.KeepPrefs), as JSON.
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> values = new Dictionary<string, object>();
        internal static string file;
        public static int GetInt(string key) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : 0; }
        public static void SetInt(string key, int value) { values[key] = value; Save(); }
        public static string GetString(string key) { object v; return values.TryGetValue(key, out v) && v is string ? (string)v : ""; }
        public static void SetString(string key, string value) { values[key] = value; Save(); }

        internal static void Load()
        {
            if (!File.Exists(file)) return;
            foreach (KeyValuePair<string, JsonElement> p in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)))
                values[p.Key] = p.Value.ValueKind == JsonValueKind.Number ? (object)p.Value.GetInt32() : p.Value.GetString();
        }

        static void Save() { if (file != null) File.WriteAllText(file, JsonSerializer.Serialize(values)); }
    }

    public static class Application
    {
        public static int loadedLevel { get; internal set; }
        public static string loadedLevelName { get; internal set; }
        public static bool isEditor { get { return false; } }
        public static void LoadLevel(string name) { Engine.levelToLoad = name; }
        public static void LoadLevel(int index) { Engine.levelToLoad = index; }
        public static bool CanStreamedLevelBeLoaded(string name) { return Engine.levels.Exists(l => l.Key == name); }
        public static float GetStreamProgressForLevel(string name) { return CanStreamedLevelBeLoaded(name) ? 1f : 0f; }
        public static void Quit() { Engine.quit = true; }
    }

    public static class Resources
    {
        public static Object Load(string path) { GameObject p; return Engine.prefabs.TryGetValue(path, out p) ? p : null; }
    }

    public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }

    public static class QualitySettings
    {
        public static QualityLevel currentLevel = QualityLevel.Good;
    }

    public static class Screen
    {
        public static int width = 1024, height = 768;
        public static bool showCursor = true;
    }

    public static class Debug
    {
        internal static int errorCount;
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { errorCount++; Console.WriteLine("ERROR: " + message); }
        public static void Break() { }
    }
}

namespace UnityEngine
{
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
    }
}
