// Stand-in for Unity's player loop: the frame loop (Engine hooks), virtual Time, messages by reflection, object registry.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Every value here is simulated. Time advances by a fixed 1/30 s (Engine.FrameTime) for each
    /// Engine.Step call, whereas Unity measures the real time that elapses between frames.
    /// </summary>
    public static class Time
    {
        public static float time { get { return Engine.s_InFixed ? (float)Engine.s_FixedTime : (float)Engine.s_Time; } }
        /// <summary>
        /// Outside FixedUpdate this is always FrameTime times timeScale, so with timeScale 0.5 it
        /// is 1/30 × 0.5 ≈ 0.0167 s. Unity instead reports the measured length of the last frame.
        /// </summary>
        public static float deltaTime { get { return Engine.s_InFixed ? fixedDeltaTime : (float)(Engine.FrameTime * timeScale); } }
        public static float unscaledTime { get { return (float)Engine.s_Unscaled; } }
        public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
        public static float fixedTime { get { return (float)Engine.s_FixedTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// In Unity this follows the wall clock. Here it is the same simulated counter as
        /// unscaledTime, so it grows only by FrameTime per Step and stands still between Step
        /// calls.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)Engine.s_Unscaled; } }
        public static float timeSinceLevelLoad { get { return (float)(Engine.s_Time - Engine.s_LevelLoadTime); } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get { return Engine.s_Frame; } }
    }

    public static class Engine
    {
        public const float FrameTime = 1f / 30f;

        internal static double s_Time, s_Unscaled, s_FixedTime, s_LevelLoadTime;
        internal static int s_Frame;
        internal static long s_Tick;
        internal static bool s_InFixed;

        static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<Behaviour> s_All = new List<Behaviour>();
        static readonly List<Behaviour> s_Update = new List<Behaviour>();
        static readonly List<Behaviour> s_Fixed = new List<Behaviour>();
        static readonly List<Behaviour> s_Late = new List<Behaviour>();
        static readonly List<Behaviour> s_PendingStart = new List<Behaviour>();
        static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static bool s_QuitSent;
        static string s_AssetsPath;

        public static string AssetsPath
        {
            get
            {
                if (s_AssetsPath == null) s_AssetsPath = FindAssets();
                return s_AssetsPath;
            }
            set { s_AssetsPath = value; }
        }

        static string FindAssets()
        {
            string env = Environment.GetEnvironmentVariable("PROGRAM_ASSETS");
            if (!string.IsNullOrEmpty(env)) return Path.GetFullPath(env);
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    string a = Path.Combine(d.FullName, "Assets");
                    if (Directory.Exists(Path.Combine(a, "Resources"))) return a;
                }
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        }

        public static void Step()
        {
            s_Frame++;
            s_Tick++;
            SceneManager.UpdateAsync();
            s_Tick++;
            RunStarts();
            if (Time.timeScale > 0f)
            {
                while (s_FixedTime <= s_Time + 1e-6)
                {
                    s_InFixed = true;
                    s_Tick++;
                    RunMessage(s_Fixed, "FixedUpdate");
                    s_Tick++;
                    CoroutineRunner.Pass(Coroutine.Wait.Fixed);
                    s_InFixed = false;
                    s_FixedTime += Math.Max(Time.fixedDeltaTime, 1e-3f);
                }
            }
            Input.BeginFrame();
            s_Tick++;
            RunMessage(s_Update, "Update");
            s_Tick++;
            CoroutineRunner.RunInvokes();
            CoroutineRunner.Pass(Coroutine.Wait.Frame);
            CoroutineRunner.Pass(Coroutine.Wait.Seconds);
            CoroutineRunner.Pass(Coroutine.Wait.Custom);
            CoroutineRunner.Pass(Coroutine.Wait.Async);
            s_Tick++;
            RunMessage(s_Late, "LateUpdate");
            s_Tick++;
            CoroutineRunner.Pass(Coroutine.Wait.EndOfFrame);
            ProcessDestroyQueue();
            if (Application.QuitRequested && !s_QuitSent)
            {
                s_QuitSent = true;
                Broadcast("OnApplicationQuit", null);
                PlayerPrefs.Save();
            }
            Input.EndFrame();
            Compact();
            s_Time += FrameTime * Time.timeScale;
            s_Unscaled += FrameTime;
        }

        public static void Run(float seconds)
        {
            double target = s_Unscaled + seconds;
            while (s_Unscaled + 1e-6 < target) Step();
        }

        public static void Reset()
        {
            for (int guard = 0; guard < 5 && s_Roots.Count > 0; guard++)
                foreach (var r in s_Roots.ToArray()) DestroyNow(r);
            foreach (var r in s_Roots)
            {
                var rest = new List<GameObject>();
                Collect(r, rest);
                foreach (var g in rest) MarkDestroyed(g);
            }
            s_Roots.Clear();
            foreach (var b in s_All) b.m_Destroyed = true;
            s_All.Clear();
            s_Update.Clear();
            s_Fixed.Clear();
            s_Late.Clear();
            s_PendingStart.Clear();
            s_DestroyQueue.Clear();
            CoroutineRunner.Clear();
            s_Time = s_Unscaled = s_FixedTime = s_LevelLoadTime = 0;
            s_Frame = 0;
            s_InFixed = false;
            s_QuitSent = false;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            Input.ResetState();
            Resources.ClearCache();
            SceneManager.ResetState();
            Application.ResetState();
            PlayerPrefs.Unload();
        }

        public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }

        public static GameObject Build(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, parent, true, false, false);
            foreach (var t in components) go.AddComponent(t);
            FillPlaceholders(go);
            go.SetActive(true);
            return go;
        }

        public static void FillPlaceholders(GameObject go) { Placeholders.Fill(go, 0); }

        public static GameObject FindActive(string name, int k = 1)
        {
            foreach (var g in Hierarchy())
                if (g.name == name && g.activeInHierarchy && --k == 0) return g;
            return null;
        }

        // ---- registry ----

        internal static void AddRoot(GameObject go) { if (!s_Roots.Contains(go)) s_Roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { s_Roots.Remove(go); }
        internal static int RootIndex(GameObject go) { return s_Roots.IndexOf(go); }

        internal static void SetRootIndex(GameObject go, int index)
        {
            if (!s_Roots.Remove(go)) return;
            s_Roots.Insert(Math.Max(0, Math.Min(index, s_Roots.Count)), go);
        }

        internal static GameObject[] Roots() { return s_Roots.ToArray(); }

        internal static List<GameObject> Hierarchy()
        {
            var list = new List<GameObject>();
            foreach (var r in s_Roots) Collect(r, list);
            return list;
        }

        internal static void Collect(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (var c in go.m_Transform.m_Children) Collect(c.m_GameObject, list);
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (var g in Hierarchy())
            {
                if (!g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.m_Components.ToArray()) if (type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static void Register(Behaviour b)
        {
            s_All.Add(b);
            var t = b.GetType();
            if (FindMessage(t, "Update") != null) s_Update.Add(b);
            if (FindMessage(t, "FixedUpdate") != null) s_Fixed.Add(b);
            if (FindMessage(t, "LateUpdate") != null) s_Late.Add(b);
        }

        static void Compact()
        {
            if (s_DestroyedSinceCompact)
            {
                Predicate<Behaviour> dead = b => b.m_Destroyed;
                s_All.RemoveAll(dead);
                s_Update.RemoveAll(dead);
                s_Fixed.RemoveAll(dead);
                s_Late.RemoveAll(dead);
                s_DestroyedSinceCompact = false;
            }
            CoroutineRunner.Compact();
        }

        static bool s_DestroyedSinceCompact;

        // ---- lifecycle ----

        internal static void UpdateState(Behaviour b)
        {
            if (b.m_Destroyed || b.m_GameObject == null) return;
            bool active = b.m_GameObject.activeInHierarchy;
            if (active && !b.m_Awoken)
            {
                b.m_Awoken = true;
                CallMessage(b, "Awake", null);
                if (b.m_Destroyed) return;
                active = b.m_GameObject.activeInHierarchy;
            }
            bool enable = active && b.m_Enabled;
            if (enable && !b.m_EnabledState)
            {
                b.m_EnabledState = true;
                b.m_EnableTick = s_Tick;
                if (!b.m_Started) s_PendingStart.Add(b);
                CallMessage(b, "OnEnable", null);
            }
            else if (!enable && b.m_EnabledState)
            {
                b.m_EnabledState = false;
                CallMessage(b, "OnDisable", null);
            }
        }

        internal static void Refresh(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (var c in go.m_Components.ToArray())
            {
                var b = c as Behaviour;
                if (b == null || b.m_Destroyed || !ReferenceEquals(b.m_GameObject, go)) continue;
                UpdateState(b);
            }
            if (!go.activeInHierarchy)
                foreach (var c in go.m_Components)
                    if (c is MonoBehaviour) CoroutineRunner.StopAll((MonoBehaviour)c);
            foreach (var ch in go.m_Transform.m_Children.ToArray()) Refresh(ch.m_GameObject);
        }

        static void RunStarts()
        {
            for (int guard = 0; guard < 100 && s_PendingStart.Count > 0; guard++)
            {
                var list = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (var b in list)
                {
                    if (b.m_Started || b.m_Destroyed || !b.m_EnabledState || !b.isActiveAndEnabled) continue;
                    b.m_Started = true;
                    var e = CallMessage(b, "Start", null) as System.Collections.IEnumerator;
                    var mb = b as MonoBehaviour;
                    if (e != null && mb != null) mb.StartCoroutine(e);
                }
            }
        }

        static void RunMessage(List<Behaviour> list, string message)
        {
            if (list.Count == 0) return;
            // As in Unity, a behaviour enabled during this pass gets the message from the next pass on.
            foreach (var b in list.ToArray())
                if (b.m_Started && !b.m_Destroyed && b.m_EnabledState && b.m_EnableTick != s_Tick) CallMessage(b, message, null);
        }

        static void Broadcast(string message, object arg)
        {
            foreach (var b in s_All.ToArray())
                if (!b.m_Destroyed && b.m_EnabledState) CallMessage(b, message, arg);
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float delay)
        {
            s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, s_Time + Math.Max(0f, delay)));
        }

        static void ProcessDestroyQueue()
        {
            for (int guard = 0; guard < 20; guard++)
            {
                var due = s_DestroyQueue.FindAll(p => p.Value <= s_Time + 1e-4);
                if (due.Count == 0) return;
                s_DestroyQueue.RemoveAll(p => p.Value <= s_Time + 1e-4);
                foreach (var p in due) DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_Destroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                var all = new List<GameObject>();
                Collect(go, all);
                foreach (var g in all)
                    foreach (var c in g.m_Components.ToArray())
                    {
                        var b = c as Behaviour;
                        if (b != null && b.m_EnabledState)
                        {
                            b.m_EnabledState = false;
                            CallMessage(b, "OnDisable", null);
                        }
                        if (c is MonoBehaviour) CoroutineRunner.StopAll((MonoBehaviour)c);
                    }
                foreach (var g in all)
                    foreach (var c in g.m_Components.ToArray())
                    {
                        var b = c as Behaviour;
                        if (b != null && b.m_Awoken && !b.m_Destroyed) CallMessage(b, "OnDestroy", null);
                        if (c is MonoBehaviour) CoroutineRunner.StopAll((MonoBehaviour)c);
                    }
                if (!go.m_Destroyed) go.m_Transform.Detach();
                foreach (var g in all) MarkDestroyed(g);
                return;
            }
            var comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Destroying the transform component is not allowed.");
                    return;
                }
                var b = comp as Behaviour;
                if (b != null)
                {
                    if (b.m_EnabledState)
                    {
                        b.m_EnabledState = false;
                        CallMessage(b, "OnDisable", null);
                    }
                    if (b is MonoBehaviour) CoroutineRunner.StopAll((MonoBehaviour)b);
                    if (b.m_Awoken && !b.m_Destroyed) CallMessage(b, "OnDestroy", null);
                    if (b is MonoBehaviour) CoroutineRunner.StopAll((MonoBehaviour)b);
                }
                comp.m_Destroyed = true;
                if (comp.m_GameObject != null) comp.m_GameObject.m_Components.Remove(comp);
                s_DestroyedSinceCompact = true;
                return;
            }
            obj.m_Destroyed = true;
        }

        static void MarkDestroyed(GameObject g)
        {
            g.m_Destroyed = true;
            foreach (var c in g.m_Components)
            {
                c.m_Destroyed = true;
                var b = c as Behaviour;
                if (b != null) b.m_EnabledState = false;
            }
            s_DestroyedSinceCompact = true;
        }

        // ---- scenes ----

        internal static void DestroySceneObjects()
        {
            foreach (var r in s_Roots.ToArray()) if (!r.m_DontDestroy) DestroyNow(r);
            s_LevelLoadTime = s_Time;
        }

        // ---- messages by reflection ----

        static bool IsCoreType(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            MethodInfo found;
            lock (s_Methods)
                if (s_Methods.TryGetValue(key, out found)) return found;
            for (var t = type; t != null && !IsCoreType(t) && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.GetParameters().Length > 1) continue;
                    if (found == null || m.GetParameters().Length > found.GetParameters().Length) found = m;
                }
            lock (s_Methods) s_Methods[key] = found;
            return found;
        }

        static MethodInfo FindMessage(Type type, string name) { return FindMethod(type, name); }

        static object CallMessage(Behaviour b, string message, object arg)
        {
            var m = FindMethod(b.GetType(), message);
            return m == null ? null : Invoke(b, m, arg);
        }

        internal static object Invoke(object target, MethodInfo m, object arg)
        {
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1) args = new[] { ConvertArg(arg, ps[0].ParameterType) };
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogError("Failed to call function " + m.Name + " of class " + m.DeclaringType.Name + ": " + e.Message);
            }
            return null;
        }

        static object ConvertArg(object arg, Type type)
        {
            if (arg == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(arg)) return arg;
            if (typeof(Component).IsAssignableFrom(type) && arg is GameObject) return ((GameObject)arg).GetComponent(type);
            if (type == typeof(GameObject) && arg is Component) return ((Component)arg).gameObject;
            try
            {
                if (type.IsEnum) return arg is string ? Enum.Parse(type, (string)arg, true) : Enum.ToObject(type, arg);
                if (type == typeof(string)) return arg.ToString();
                return Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return arg;
            }
        }

        internal static bool Send(GameObject go, string methodName, object arg)
        {
            bool received = false;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
                var m = FindMethod(c.GetType(), methodName);
                if (m == null) continue;
                received = true;
                Invoke(c, m, arg);
            }
            return received;
        }
    }
}
