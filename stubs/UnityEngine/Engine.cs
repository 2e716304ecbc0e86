// Stand-in for the Unity engine: the frame loop, time, input, logging, scenes and resources.
// Engine, Input.Press / SetAxis, Application.isPlaying and SceneManager.Register are the host's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using StbImageSharp;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
        internal static readonly List<(Object target, float due)> destroys = new List<(Object, float)>();
        static readonly HashSet<MonoBehaviour> awoken = new HashSet<MonoBehaviour>(), started = new HashSet<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static float time, realTime;
        public static int frameCount;

        // The project's script execution order: behaviours of these types run before all others, in this order.
        public static Type[] executionOrder = new Type[0];

        // Forgets the whole scene and every setting, for the next run.
        public static void Clear()
        {
            objects.Clear(); coroutines.Clear(); destroys.Clear(); awoken.Clear(); started.Clear();
            time = realTime = frameCount = 0;
            Time.timeScale = 1;
            Application.isPlaying = true;
            Application.hasQuit = false;
            // Random is reseeded with 1 on every Clear, so runs repeat exactly. Unity seeds its
            // Random differently at each start.
            Random.generator = new System.Random(1);
            Input.Clear();
            Physics.Clear();
            Resources.Clear();
        }

        // Takes an object out of the scene: an asset that only Instantiate brings in.
        public static GameObject Prefab(GameObject go)
        {
            foreach (GameObject g in go.Tree(false))
                objects.Remove(g);
            return go;
        }

        public static void Frame()
        {
            frameCount++;
            foreach (MonoBehaviour b in Behaviours())
                Awake(b);
            foreach (MonoBehaviour b in Behaviours())
                if (Live(b) && started.Add(b))
                    Send(b, "Start");
            if (Application.isPlaying && Time.timeScale > 0)
            {
                // FixedUpdate and one physics step run exactly once per frame here. Unity runs
                // them zero or more times a frame to keep a fixed timestep.
                Each("FixedUpdate");
                Physics.Step();
            }
            Each("Update");
            foreach (var c in coroutines.ToList())
                if (!c.owner || !c.owner.gameObject.activeInHierarchy || !c.routine.MoveNext())
                    coroutines.Remove(c);
            Each("LateUpdate");
            time += Time.deltaTime;
            realTime += 0.02f;
            foreach (var d in destroys.Where(d => d.due <= time).ToList())
            {
                destroys.Remove(d);
                Kill(d.target);
            }
            Input.EndFrame();
        }

        internal static List<GameObject> Scene() => objects.Where(g => g.activeInHierarchy).ToList();

        static List<MonoBehaviour> Behaviours() => Scene().SelectMany(g => g.components.OfType<MonoBehaviour>())
            .Where(b => Application.isPlaying || b.GetType().IsDefined(typeof(ExecuteInEditMode), false))
            .OrderBy(b => Array.IndexOf(executionOrder, b.GetType()) is int i && i >= 0 ? i : executionOrder.Length).ToList();

        static bool Live(MonoBehaviour b) => b && b.enabled && b.gameObject.activeInHierarchy;

        static void Each(string message)
        {
            foreach (MonoBehaviour b in Behaviours())
                if (Live(b) && started.Contains(b))
                    Send(b, message);
        }

        static void Awake(MonoBehaviour b)
        {
            if (awoken.Add(b))
                Send(b, "Awake");
        }

        internal static void AwakeTree(GameObject go)
        {
            if (go.activeInHierarchy)
                foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>())
                    Awake(b);
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo m))
                methods[(type, name)] = m = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return m;
        }

        // Calls a message by name, private ones too, where the behaviour has it; an exception is logged and the frame goes on.
        internal static void Send(Component c, string message, params object[] args)
        {
            MethodInfo m = Method(c.GetType(), message);
            try
            {
                if (m != null && m.GetParameters().Length == args.Length)
                    m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }

        static void Kill(Object target)
        {
            if (target is GameObject g)
            {
                foreach (GameObject x in g.Tree(false).ToList())
                {
                    objects.Remove(x);
                    x.destroyed = true;
                    x.components.ForEach(c => c.destroyed = true);
                }
                g.transform.parent = null;
            }
            else if (target is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        // Copies the hierarchy with its components and public fields; references into it point at the copies.
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, parent, map);
            copy.name = original.name + "(Clone)";
            // Only public fields are copied across. Unity's Instantiate also copies private fields
            // marked SerializeField.
            foreach (var pair in map)
                foreach (FieldInfo f in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            g.SetActive(original.activeSelf);
            g.transform.parent = parent;
            map[original] = g;
            map[original.transform] = g.transform;
            foreach (Component c in original.components.Where(c => !(c is Transform)))
                map[c] = g.Attach((Component)Activator.CreateInstance(c.GetType()));
            foreach (Transform child in original.transform)
                Copy(child.gameObject, g.transform, map);
            return g;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out Object copy))
                return copy;
            if (value is IList list && (value is Array || value.GetType().IsGenericType))
            {
                IList result = value is Array a ? (IList)a.Clone() : (IList)Activator.CreateInstance(value.GetType());
                for (int i = 0; i < list.Count; i++)
                    if (value is Array) result[i] = Remap(list[i], map); else result.Add(Remap(list[i], map));
                return result;
            }
            return value;
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
        /// <summary>
        /// deltaTime is a fixed 0.02 seconds scaled by timeScale. Unity measures it from each
        /// frame, whereas here every frame advances time by exactly this amount.
        /// </summary>
        public static float deltaTime => 0.02f * timeScale;
    }

    public enum KeyCode { W, S, UpArrow, DownArrow }

    // Buttons and keys pressed in the next frame, and axes held until changed.
    public static class Input
    {
        static readonly HashSet<string> pressed = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static void Press(string name) => pressed.Add(name);
        public static void SetAxis(string name, float value) => axes[name] = value;
        internal static void EndFrame() => pressed.Clear();
        internal static void Clear() { pressed.Clear(); axes.Clear(); }

        public static bool GetButtonDown(string name) => pressed.Contains(name);
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key.ToString());
        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static bool isPlaying = true;
        public static bool hasQuit;
        public static void Quit() => hasQuit = true;
    }

    public class TextAsset : Object
    {
        public string text;
    }

    // Loads from the Resources folder beside the program: text files, PNG textures and prefabs.
    // A prefab is a text file with a component a line and its public fields: "Rigidbody mass=2".
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        internal static void Clear() => loaded.Clear();

        public static Object Load(string path, Type type = null)
        {
            if (!loaded.TryGetValue(path, out Object asset))
                loaded[path] = asset = Read(path);
            return type == null || type.IsInstanceOfType(asset) ? asset : null;
        }

        static Object Read(string path)
        {
            string dir = Path.GetDirectoryName(Path.Combine(AppContext.BaseDirectory, "Resources", path)), name = Path.GetFileName(path);
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault() : null;
            if (file == null)
                return null;
            if (file.EndsWith(".png"))
            {
                ImageResult image = ImageResult.FromMemory(File.ReadAllBytes(file), ColorComponents.RedGreenBlueAlpha);
                Color32[] pixels = new Color32[image.Width * image.Height];
                for (int i = 0; i < pixels.Length; i++)
                {
                    int from = ((image.Height - 1 - i / image.Width) * image.Width + i % image.Width) * 4;
                    pixels[i] = new Color32(image.Data[from], image.Data[from + 1], image.Data[from + 2], image.Data[from + 3]);
                }
                return new Texture2D { name = name, width = image.Width, height = image.Height, pixels = pixels };
            }
            if (!file.EndsWith(".prefab"))
                return new TextAsset { name = name, text = File.ReadAllText(file) };
            GameObject go = new GameObject(name);
            foreach (string[] words in File.ReadAllLines(file).Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).Where(w => w.Length > 0))
            {
                Type type = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => a == typeof(Object).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == "UnityEngine"))
                    .SelectMany(a => a.GetTypes()).First(t => t.Name == words[0] && typeof(Component).IsAssignableFrom(t));
                Component c = go.AddComponent(type);
                foreach (string[] pair in words.Skip(1).Select(w => w.Split('=')))
                {
                    FieldInfo f = type.GetField(pair[0]);
                    f.SetValue(c, Convert.ChangeType(pair[1], f.FieldType, CultureInfo.InvariantCulture));
                }
            }
            return Engine.Prefab(go);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        public static void Register(string name, Action build) => scenes[name] = build;

        // Builds the scene that the host registered under that name; its objects wake in the next frame.
        public static void LoadScene(string name, LoadSceneMode mode) => scenes[name]();
    }
}
