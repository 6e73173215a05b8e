// Stand-in for the Unity player loop (EngineHost, the host-side API) and for Time, Application, Debug and Resources.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static bool started;

        // never active: prefabs parented here never run and are not found
        public static GameObject PrefabRoot = newPrefabRoot();

        static GameObject newPrefabRoot()
        {
            var g = new GameObject("Prefabs");
            g.SetActive(false);
            return g;
        }

        enum M { Awake, OnEnable, OnDisable, Start, FixedUpdate, Update, LateUpdate, OnDestroy }

        static readonly Dictionary<Type, MethodInfo[]> messages = new Dictionary<Type, MethodInfo[]>();

        // message methods are found by name, private ones too, as Unity does
        static void send(Component c, M m)
        {
            if (c is not MonoBehaviour) return;
            Type type = c.GetType();
            if (!messages.TryGetValue(type, out var ms))
                messages[type] = ms = Enum.GetNames<M>().Select(n =>
                {
                    for (var t = type; t != typeof(MonoBehaviour); t = t.BaseType)
                        if (t.GetMethod(n, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes) is MethodInfo mi)
                            return mi;
                    return null;
                }).ToArray();
            try
            {
                ms[(int)m]?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // Awake for the newly active, then OnEnable/OnDisable where active-and-enabled changed
        internal static void wake(IEnumerable<Component> components)
        {
            if (!started) return;
            var l = components.Where(c => !c.destroyed).ToList();
            foreach (var c in l)
                if (!c.awoken && c.gameObject.activeInHierarchy)
                {
                    c.awoken = true;
                    send(c, M.Awake);
                }
            foreach (var c in l)
            {
                bool on = c.gameObject.activeInHierarchy && (c is not Behaviour b || b.enabled);
                if (on != c.enabledCalled)
                {
                    c.enabledCalled = on;
                    send(c, on ? M.OnEnable : M.OnDisable);
                }
            }
        }

        public static void StartScene()
        {
            started = true;
            wake(all.SelectMany(g => g.comps));
            flush();
        }

        public static void Frame()
        {
            Time.frameCount++;
            // Time advances by fixedDeltaTime on each frame, so frames are a fixed step apart,
            // while Unity's deltaTime is the real time measured since the last frame.
            Time.time += Time.deltaTime;
            var live = all.SelectMany(g => g.comps).OfType<MonoBehaviour>().Where(b => b.enabledCalled).ToList();
            foreach (var b in live)
                if (b.enabledCalled && !b.started)
                {
                    b.started = true;
                    send(b, M.Start);
                }
            // FixedUpdate runs exactly once per frame here, while Unity runs it zero or more times
            // per frame, by how much time has built up against fixedDeltaTime.
            foreach (var m in new[] { M.FixedUpdate, M.Update, M.LateUpdate })
                foreach (var b in live)
                    if (b.enabledCalled && b.started)
                        send(b, m);
            flush();
            Input.endFrame();
        }

        // the deferred Destroy calls: OnDisable, OnDestroy, then gone
        static void flush()
        {
            while (doomed.Count > 0)
            {
                var list = doomed.ToList();
                doomed.Clear();
                foreach (var o in list)
                {
                    if (o.destroyed) continue;
                    var cs = o is GameObject g ? g.tree(true).ToList() : new List<Component> { (Component)o };
                    foreach (var c in cs)
                        if (c.enabledCalled)
                        {
                            c.enabledCalled = false;
                            send(c, M.OnDisable);
                        }
                    foreach (var c in cs)
                        if (c.awoken) send(c, M.OnDestroy);
                    foreach (var c in cs)
                    {
                        c.destroyed = true;
                        if (o is GameObject) c.gameObject.destroyed = true;
                        else c.gameObject.comps.Remove(c);
                    }
                    if (o is GameObject go) go.transform.p?.ch.Remove(go.transform);
                }
                all.RemoveAll(g => g.destroyed);
            }
        }

        // forgets every object (they compare == null from now on), resources, input and log handlers
        public static void Reset()
        {
            foreach (var g in all)
            {
                g.destroyed = true;
                foreach (var c in g.comps) c.destroyed = true;
            }
            all.Clear();
            doomed.Clear();
            started = false;
            Resources.items.Clear();
            Time.time = 0;
            Time.frameCount = 0;
            Input.reset();
            Application.reset();
            PrefabRoot = newPrefabRoot();
        }

        public static void Quit() => Application.exit.Cancel();

        public static void RegisterResource(string path, Object o) => Resources.items[path] = o;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime => fixedDeltaTime;
    }

    public enum LogType { Error, Assert, Exception }

    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public static class Application
    {
        internal static CancellationTokenSource exit = new CancellationTokenSource();

        public static bool isEditor => false;
        public static int targetFrameRate { get; set; } = -1;
        public static CancellationToken exitCancellationToken => exit.Token;
        public static event LogCallback logMessageReceivedThreaded;

        internal static void log(string message, string stackTrace, LogType type)
        {
            Console.Error.WriteLine(message);
            logMessageReceivedThreaded?.Invoke(message, stackTrace, type);
        }

        internal static void reset()
        {
            exit = new CancellationTokenSource();
            logMessageReceivedThreaded = null;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Log only writes to standard output and never raises logMessageReceivedThreaded, while
        /// Unity raises that event for plain log messages too.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Application.log(message?.ToString(), Environment.StackTrace, LogType.Error);
        public static void LogException(Exception exception) => Application.log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> items = new Dictionary<string, Object>();

        // a registered GameObject (or component) answers for its components
        public static T Load<T>(string path) where T : Object
        {
            var o = items.GetValueOrDefault(path);
            var g = o as GameObject ?? (o as Component)?.gameObject;
            return o as T ?? g as T ?? g?.GetComponent<T>();
        }
    }
}
