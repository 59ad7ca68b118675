// Stands in for the game engine's player loop (shared/engine.md, part Frames and messages): it
// holds the scene, runs the frames and delivers messages, and lets the host (example/) register
// levels and prefabs, set the input and read what a frame drew and the errors logged.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> scene = new List<GameObject>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static bool buildingAsset, loading;
        internal static List<KeyValuePair<string, Action>> levels = new List<KeyValuePair<string, Action>>();
        internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static object levelToLoad;
        public static bool quit;
        static Dictionary<string, Type> types = new Dictionary<string, Type>();

        public static void AddLevel(string name, Action build) { levels.Add(new KeyValuePair<string, Action>(name, build)); }

        // Objects made while build runs are assets: they are not in the scene and get no messages.
        public static void AddPrefab(string path, Func<GameObject> build)
        {
            buildingAsset = true;
            try { prefabs[path] = build(); }
            finally { buildingAsset = false; }
        }

        public static void LoadLevel(object level)
        {
            // Every object is dropped at once and none survives the load, unlike Unity, which
            // sends OnDestroy and keeps objects marked DontDestroyOnLoad.
            foreach (GameObject go in scene) go.destroyed = true;
            scene.Clear();
            destroyQueue.Clear();
            int index = level is int ? (int)level : levels.FindIndex(l => l.Key == (string)level);
            Application.loadedLevel = index;
            Application.loadedLevelName = levels[index].Key;
            loading = true;
            try { levels[index].Value(); }
            finally { loading = false; }
            foreach (MonoBehaviour b in Behaviours()) if (b.gameObject.active) Awake(b);
        }

        // Starts afresh: no scene, prefs, input, time or errors left from an earlier run.
        public static void Reset()
        {
            scene.Clear();
            destroyQueue.Clear();
            levelToLoad = null;
            quit = false;
            Time.frameCount = 0;
            Debug.errorCount = 0;
            Physics.gravity = new Vector3(0, -9.81f, 0);
            Physics.contacts.Clear();
            PlayerPrefs.values.Clear();
            Input.axes.Clear();
            Input.held.Clear();
            Input.heldBefore.Clear();
        }

        // Keeps the prefs between starts in that file: read now, written on each change.
        public static void KeepPrefs(string path)
        {
            PlayerPrefs.file = path;
            PlayerPrefs.Load();
        }

        public static void SetAxis(string name, float value) { Input.axes[name] = value; }
        public static void SetButton(string name, bool down) { if (down) Input.held.Add(name); else Input.held.Remove(name); }
        public static List<GUI.Draw> Draws { get { return GUI.draws; } }
        public static int Errors { get { return Debug.errorCount; } }
        public static IEnumerable<GameObject> Scene { get { return scene.Where(g => !g.destroyed); } }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return scene.ToArray().SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>();
        }

        static bool Live(MonoBehaviour b) { return !b.destroyed && !b.gameObject.destroyed && b.gameObject.active && b.enabled; }

        static void Each(string message)
        {
            foreach (MonoBehaviour b in Behaviours())
                if (Live(b) && b.started) Call(b, message, null);
        }

        public static void Step()
        {
            Time.frameCount++;
            bool more = true;
            while (more)
            {
                more = false;
                foreach (MonoBehaviour b in Behaviours())
                {
                    if (!Live(b) || b.started) continue;
                    Awake(b);
                    b.started = more = true;
                    Call(b, "Start", null);
                }
            }
            // Exactly one FixedUpdate runs per frame, unlike Unity, which runs as many fixed steps
            // as the elapsed time calls for, whether zero or several.
            Each("FixedUpdate");
            Physics.Step();
            Each("Update");
            foreach (MonoBehaviour b in Behaviours())
            {
                if (!Live(b)) continue;
                foreach (KeyValuePair<string, float> due in b.invokes.Where(i => i.Value <= Time.time + 0.0001f).ToArray())
                {
                    b.invokes.Remove(due);
                    if (Live(b)) Call(b, due.Key, null);
                }
            }
            Each("LateUpdate");
            GUI.draws.Clear();
            // OnGUI is called once a frame, unlike Unity, which calls it once per GUI event, with
            // at least a layout and a repaint pass.
            Each("OnGUI");
            // Objects and components are removed without any OnDestroy or OnDisable call, unlike
            // Unity.
            foreach (Object o in destroyQueue.ToArray())
            {
                if (o is GameObject) Remove(((GameObject)o).transform);
                else if (o is Component) { o.destroyed = true; ((Component)o).gameObject.components.Remove((Component)o); }
            }
            destroyQueue.Clear();
            Input.heldBefore = new HashSet<string>(Input.held);
            if (levelToLoad != null)
            {
                object level = levelToLoad;
                levelToLoad = null;
                LoadLevel(level);
            }
        }

        static void Remove(Transform t)
        {
            foreach (Transform child in t.children.ToArray()) Remove(child);
            t.gameObject.destroyed = true;
            foreach (Component c in t.gameObject.components) c.destroyed = true;
            scene.Remove(t.gameObject);
            if (t.parentT != null) t.parentT.children.Remove(t);
        }

        internal static void Awake(MonoBehaviour b)
        {
            if (b.awoken) return;
            b.awoken = true;
            Call(b, "Awake", null);
        }

        internal static Type FindType(string name)
        {
            Type t;
            if (!types.TryGetValue(name, out t))
                types[name] = t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).First(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
            return t;
        }

        static Dictionary<Tuple<Type, string>, MethodInfo[]> methods = new Dictionary<Tuple<Type, string>, MethodInfo[]>();

        // The methods of that name that a script type declares, looked up once per type and name.
        static MethodInfo[] Methods(Type type, string name)
        {
            Tuple<Type, string> key = Tuple.Create(type, name);
            MethodInfo[] found;
            if (!methods.TryGetValue(key, out found))
            {
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name));
                methods[key] = found = list.ToArray();
            }
            return found;
        }

        // Calls the named method of a behaviour, private ones too: the one that takes the value, or
        // else the parameterless one. An exception in it is logged as an error.
        internal static bool Call(Component target, string name, object value)
        {
            MethodInfo best = null;
            foreach (MethodInfo m in Methods(target.GetType(), name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && (value == null || ps[0].ParameterType.IsInstanceOfType(value))) { best = m; break; }
                if (ps.Length == 0 && best == null) best = m;
            }
            if (best == null) return false;
            try { best.Invoke(target, best.GetParameters().Length == 1 ? new object[] { value } : null); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " in " + target.GetType().Name + "." + name + "\n" + e.InnerException.StackTrace); }
            return true;
        }

        // Copies a whole hierarchy with its components, and points every reference to an object or
        // component inside it at the copy.
        internal static Object Clone(Object original)
        {
            GameObject root = original is GameObject ? (GameObject)original : ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            bool asset = buildingAsset;
            buildingAsset = false;
            GameObject copy = CopyObjects(root.transform, null, map).gameObject;
            buildingAsset = asset;
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            foreach (MonoBehaviour b in copy.GetComponentsInChildren<MonoBehaviour>())
                if (b.gameObject.active && !loading) Awake(b);
            return map[original];
        }

        static Transform CopyObjects(Transform t, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject src = t.gameObject, dst = new GameObject(src.name);
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.active = src.active;
            map[src] = dst;
            map[t] = dst.transform;
            dst.transform.localPosition = t.localPosition;
            dst.transform.localRotation = t.localRotation;
            if (parent != null) { dst.transform.parentT = parent; parent.children.Add(dst.transform); }
            foreach (Component c in src.components)
                if (!(c is Transform) && !c.destroyed)
                {
                    Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                    dst.Attach(n);
                    map[c] = n;
                }
            foreach (Transform child in t.children) CopyObjects(child, dst.transform, map);
            return dst.transform;
        }

        // The engine's own components copy their whole state; scripts copy their public fields.
        static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only the public fields of scripts are copied, while Unity also copies
                    // private fields marked SerializeField. A public list is shared by reference
                    // with the copy, where Unity would give the copy a list of its own.
                    if (f.IsNotSerialized || (t.Assembly != typeof(Engine).Assembly && !f.IsPublic)) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object, mapped;
            if (!ReferenceEquals(o, null)) return map.TryGetValue(o, out mapped) ? mapped : value;
            Array a = value as Array;
            if (a == null) return value;
            Array c = (Array)a.Clone();
            for (int i = 0; i < c.Length; i++) c.SetValue(Remap(c.GetValue(i), map), i);
            return c;
        }
    }
}
