// Stand-in for the Unity engine: the player loop (scenes, messages, coroutines, frames) and the
// static services the game calls (Time, Input, Application, PlayerPrefs, Resources, Debug).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>What the engine's player does: builds a registered scene and runs frames.</summary>
    public static class Engine
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static List<GameObject> objects = new List<GameObject>();
        static List<Component> components = new List<Component>();
        static List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        static bool building;
        static string pendingScene;
        internal static double now;
        internal static int frame;

        public static void Register(string scene, Action builder) { builders[scene] = builder; }

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static void Attach(GameObject go, Component c)
        {
            c.gameObject = go;
            go.components.Add(c);
            components.Add(c);
        }

        /// <summary>Serialized lists, arrays and [Serializable] classes start empty, as read from a scene.</summary>
        internal static void Deserialize(Component c)
        {
            for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    bool empty = ft.IsArray || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) || (ft.IsClass && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft) && ft != typeof(string));
                    if (serialized && empty && f.GetValue(c) == null)
                        f.SetValue(c, ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft));
                }
        }

        internal static IEnumerable<GameObject> Objects() { return objects.Where(g => !g.destroyed).ToList(); }

        internal static IEnumerable<Component> ActiveComponents()
        {
            return components.Where(c => !c.destroyed && c.gameObject.activeInHierarchy).ToList();
        }

        internal static void LoadLevel(string scene) { pendingScene = scene; }

        static void Load(string scene)
        {
            foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToList())
                DestroyNow(go);
            objects = new List<GameObject>();
            components = new List<Component>();
            coroutines = new List<Coroutine>();
            Physics2D.Clear();
            building = true;
            try
            {
                builders[scene]();
            }
            finally
            {
                building = false;
            }
            foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToList())
                Activate(go);
        }

        /// <summary>One frame: Start, FixedUpdate and physics, Update, coroutines, destroys, a pending load.</summary>
        public static void Frame()
        {
            frame++;
            now += Time.deltaTime;
            foreach (MonoBehaviour b in Behaviours())
                if (!b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            // FixedUpdate is sent exactly once per frame here, unlike Unity, which runs it as many
            // times as its fixed time step fits into the elapsed time, possibly none.
            SendAll("FixedUpdate");
            Physics2D.Step();
            SendAll("Update");
            foreach (Coroutine c in coroutines.ToList())
                if (!c.done && c.lastFrame != frame && Ready(c))
                    Step(c);
            foreach (Coroutine c in coroutines.ToList())
                if (!c.done && c.wait is WaitForEndOfFrame)
                    Step(c);
            foreach (Object o in toDestroy.ToList())
                DestroyNow(o);
            toDestroy.Clear();
            Input.EndFrame();
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                Load(scene);
            }
        }

        static IEnumerable<MonoBehaviour> Behaviours() { return components.OfType<MonoBehaviour>().ToList(); }

        static void SendAll(string message)
        {
            foreach (MonoBehaviour b in Behaviours())
                if (b.started && b.isActiveAndEnabled)
                    Send(b, message);
        }

        internal static void Send(MonoBehaviour b, string message, object argument = null)
        {
            string key = b.GetType().FullName + "." + message;
            MethodInfo method;
            if (!messages.TryGetValue(key, out method))
            {
                for (Type t = b.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
                messages[key] = method;
            }
            if (method == null)
                return;
            try
            {
                method.Invoke(b, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        static void LogException(Exception e)
        {
            string at = (e.StackTrace ?? string.Empty).Split('\n').FirstOrDefault(l => l.Contains(" in ")) ?? string.Empty;
            Debug.LogError(e.GetType().Name + ": " + e.Message + " " + at.Trim());
        }

        /// <summary>Awake, then OnEnable, for the behaviours that have become active under go.</summary>
        internal static void Activate(GameObject go)
        {
            if (building)
                return;
            foreach (Component c in go.components.ToList())
            {
                var b = c as MonoBehaviour;
                if (b == null || !go.activeInHierarchy || b.destroyed)
                    continue;
                if (!b.awoken)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }
                if (b.enabled && !b.onEnabled && go.activeInHierarchy)
                {
                    b.onEnabled = true;
                    Send(b, "OnEnable");
                }
            }
            foreach (Transform child in go.transform)
                if (child.gameObject.activeInHierarchy)
                    Activate(child.gameObject);
        }

        /// <summary>OnDisable for the behaviours under go, whose coroutines stop.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
            {
                StopCoroutines(b);
                if (b.onEnabled)
                {
                    b.onEnabled = false;
                    Send(b, "OnDisable");
                }
            }
            foreach (Transform child in go.transform)
                Deactivate(child.gameObject);
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (b.enabled)
                Activate(b.gameObject);
            else if (b.onEnabled)
            {
                b.onEnabled = false;
                Send(b, "OnDisable");
            }
        }

        internal static void Destroy(Object o)
        {
            if (o != null && !toDestroy.Contains(o))
                toDestroy.Add(o);
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed)
                return;
            var go = o as GameObject;
            // Destroying anything other than a GameObject, such as a single component, does
            // nothing in this stub, unlike Unity, which removes that component.
            if (go == null)
                return;
            Deactivate(go);
            if (go.transform.parent != null)
                go.transform.parent.Children.Remove(go.transform);
            MarkDestroyed(go);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour && ((MonoBehaviour)c).awoken)
                    Send((MonoBehaviour)c, "OnDestroy");
                c.destroyed = true;
            }
            foreach (Transform child in go.transform.Children)
                MarkDestroyed(child.gameObject);
        }

        /// <summary>Copies go with its children and components; references into the copied tree
        /// point at the copies. The copy is active.</summary>
        internal static GameObject Instantiate(GameObject original, Action<GameObject> place)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            bool wasBuilding = building;
            building = true;
            GameObject copy = Copy(original, map, pairs);
            foreach (var pair in pairs)
                CopyFields(pair.Key, pair.Value, map);
            if (place != null)
                place(copy);
            building = wasBuilding;
            copy.activeFlag = false;
            copy.SetActive(true);
            return copy;
        }

        static GameObject Copy(GameObject original, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(original.name, original.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go.tag = original.tag;
            go.layer = original.layer;
            go.activeFlag = original.activeFlag;
            go.transform.localPosition = original.transform.localPosition;
            go.transform.rotation = original.transform.rotation;
            go.transform.localScale = original.transform.localScale;
            map[original] = go;
            map[original.transform] = go.transform;
            foreach (Component c in original.components.Where(c => !(c is Transform)))
            {
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(go, n);
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform child in original.transform)
            {
                GameObject childCopy = Copy(child.gameObject, map, pairs);
                childCopy.transform.SetParent(go.transform);
                childCopy.transform.localPosition = child.localPosition;
            }
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            var o = value as Object;
            if (o != null)
                return map.ContainsKey(o) ? map[o] : o;
            var list = value as IList;
            if (list == null)
                return value;
            IList copy = value is Array ? (IList)((Array)value).Clone() : (IList)Activator.CreateInstance(value.GetType());
            for (int i = 0; i < list.Count; i++)
            {
                if (copy.Count > i)
                    copy[i] = Remap(list[i], map);
                else
                    copy.Add(Remap(list[i], map));
            }
            return copy;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Coroutine only = null)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == (object)owner && (only == null || c == only)).ToList())
            {
                c.done = true;
                coroutines.Remove(c);
            }
        }

        static bool Ready(Coroutine c)
        {
            var wait = c.wait as WaitForSeconds;
            if (wait != null)
                return now >= c.resumeAt - 1e-6;
            return !(c.wait is WaitForEndOfFrame) && !(c.wait is Coroutine);
        }

        static void Step(Coroutine c)
        {
            while (true)
            {
                c.lastFrame = frame;
                bool more;
                try
                {
                    more = c.routine.MoveNext();
                }
                catch (Exception e)
                {
                    LogException(e);
                    more = false;
                }
                if (c.done)
                    return;
                if (!more)
                {
                    c.done = true;
                    coroutines.Remove(c);
                    foreach (Coroutine waiter in coroutines.Where(w => w.wait == c).ToList())
                        Step(waiter);
                    return;
                }
                c.wait = c.routine.Current;
                var inner = c.wait as Coroutine;
                if (inner != null && inner.done)
                    continue;
                var wait = c.wait as WaitForSeconds;
                if (wait != null)
                    c.resumeAt = now + wait.seconds;
                return;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal double resumeAt;
        internal int lastFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts exactly one sixtieth of a second here, unlike Unity, where deltaTime
        /// is the measured time of the last frame.
        /// </summary>
        public static float deltaTime { get { return 1f / 60f; } }
        public static float time { get { return (float)Engine.now; } }
    }

    /// <summary>
    /// Only these four keys exist in this stub. Unity's KeyCode has a value for every key and mouse
    /// button.
    /// </summary>
    public enum KeyCode { Return, Space, R, S }

    /// <summary>Set by the player for one frame (keys, clicks) or until changed (axes).</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static bool mouseDown;

        public static Vector3 mousePosition { get; private set; }
        public static bool anyKeyDown { get { return keysDown.Count > 0 || mouseDown; } }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        /// <summary>
        /// Only button 0 can report a press here, unlike Unity, which also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }

        public static float GetAxisRaw(string axis)
        {
            float v;
            return axes.TryGetValue(axis, out v) ? v : 0;
        }

        public static void PressKey(KeyCode key) { keysDown.Add(key); }

        public static void Click(Vector3 position)
        {
            mousePosition = position;
            mouseDown = true;
        }

        public static void SetAxis(string axis, float value) { axes[axis] = value; }

        internal static void EndFrame()
        {
            keysDown.Clear();
            mouseDown = false;
        }
    }

    public static class Application
    {
        public static bool isWebPlayer { get { return false; } }
        public static bool quitting { get; private set; }

        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadLevel(string scene) { Engine.LoadLevel(scene); }

        /// <summary>
        /// Quit only raises the quitting flag and the program keeps running, unlike a Unity build,
        /// which closes.
        /// </summary>
        public static void Quit() { quitting = true; }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Only ints are kept, and only in memory, so they are lost when the program ends. Unity
        /// saves PlayerPrefs between runs and also stores floats and strings.
        /// </summary>
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key)
        {
            int v;
            return ints.TryGetValue(key, out v) ? v : 0;
        }

        public static void SetInt(string key, int value) { ints[key] = value; }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        /// <summary>Reads Resources/path.txt beside the program; null when there is none.</summary>
        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } : null;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("ERROR: " + message); }
        /// <summary>
        /// Draws nothing here. Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadScene(string scene) { Engine.LoadLevel(scene); }
    }
}

namespace FunkyCode
{
    // The lighting package that NestedRoom.cs imports; the game uses nothing of it.
    internal class Lighting { }
}
