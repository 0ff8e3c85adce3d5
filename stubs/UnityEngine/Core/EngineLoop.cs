// Stand-in for the Unity player loop: the frame loop a start program drives and tests step, the object
// registry, and the MonoBehaviour messages (found by name, any access level, as Unity finds them).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>Seconds a frame lasts when Step() is called without a delta (fixed, so tests are deterministic).</summary>
        public static float DefaultDeltaTime = 1f / 30f;
        /// <summary>Per-frame callbacks of other stand-ins: OnUpdate runs after the MonoBehaviours' Update, OnLateUpdate after LateUpdate.</summary>
        public static event Action OnUpdate, OnLateUpdate;
        /// <summary>What a scene holds, by name: SceneManager.LoadScene runs the builder after clearing the old scene.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static bool QuitRequested { get; internal set; }
        public static bool HasQuit { get; private set; }
        public static bool IsPaused { get; private set; }

        internal static int assetDepth;
        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<ScriptableObject> scriptables = new List<ScriptableObject>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
        internal static string pendingScene;

        // ---- Driving ----
        public static void Step() { Step(DefaultDeltaTime); }

        public static void Step(float deltaSeconds)
        {
            if (HasQuit) return;
            Time.Advance(deltaSeconds);
            if (pendingScene != null) LoadPendingScene();
            Input.NextFrame();
            RunStarts();
            // Physics is stepped once per Step, ahead of Update, and no FixedUpdate message is
            // sent. Unity instead calls FixedUpdate zero or more times a frame on its own fixed
            // timestep.
            Physics2D.Simulate();
            foreach (var b in behaviours.ToArray()) if (b.isLive && b.started && !b.destroyed) Send(b, Msg.Update);
            Hook(OnUpdate);
            Coroutine.RunFrame();
            RunStarts();
            foreach (var b in behaviours.ToArray()) if (b.isLive && b.started && !b.destroyed) Send(b, Msg.LateUpdate);
            Hook(OnLateUpdate);
            Coroutine.RunEndOfFrame();
            ProcessDestroys();
            if (QuitRequested) Quit();
        }

        public static void RunFrames(int frames) { for (int i = 0; i < frames && !HasQuit; i++) Step(); }
        public static void RunFrames(int frames, float deltaSeconds) { for (int i = 0; i < frames && !HasQuit; i++) Step(deltaSeconds); }

        /// <summary>Steps until the condition holds; false when maxFrames pass first.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
        {
            for (int i = 0; i < maxFrames && !HasQuit; i++) { if (condition()) return true; Step(); }
            return condition();
        }

        /// <summary>Runs in real time at Application.targetFrameRate (30 when unset) until Quit or the condition holds.</summary>
        public static void Run(Func<bool> until = null)
        {
            var clock = Stopwatch.StartNew();
            double last = 0;
            while (!HasQuit && (until == null || !until()))
            {
                double frame = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
                double wait = last + frame - clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                double now = clock.Elapsed.TotalSeconds;
                Step((float)Math.Min(now - last, 1.0 / 3));
                last = now;
            }
        }

        /// <summary>A coroutine that belongs to no MonoBehaviour (for other stand-ins, e.g. a tween's WaitForCompletion).</summary>
        public static Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(null, routine, null); }

        /// <summary>Sends OnApplicationPause(paused) to the behaviours of active objects.</summary>
        public static void Pause(bool paused)
        {
            IsPaused = paused;
            foreach (var b in behaviours.ToArray()) if (!b.destroyed && b.go.activeInHierarchy) Send(b, Msg.OnApplicationPause, paused);
        }

        /// <summary>Ends the run as the player does: OnApplicationQuit, PlayerPrefs saved, every object destroyed.</summary>
        public static void Quit()
        {
            if (HasQuit) return;
            foreach (var b in behaviours.ToArray()) if (!b.destroyed && b.go.activeInHierarchy) Send(b, Msg.OnApplicationQuit);
            PlayerPrefs.Save();
            HasQuit = true;
            DestroyAll();
        }

        /// <summary>Back to a fresh start (for tests): every object destroyed, time at zero, PlayerPrefs and Resources reread.</summary>
        public static void Reset()
        {
            DestroyAll();
            Coroutine.all.Clear();
            pendingDestroy.Clear();
            pendingScene = null;
            QuitRequested = HasQuit = IsPaused = false;
            Time.Reset();
            Input.Reset();
            Physics2D.Reset();
            PlayerPrefs.Reload();
            Resources.ClearCache();
            SceneManagement.SceneManager.ResetScenes();
        }

        static void DestroyAll()
        {
            foreach (var g in LiveRoots().ToArray()) DestroyNow(g);
            foreach (var s in scriptables.ToArray()) DestroyNow(s);
        }

        static void Hook(Action hook)
        {
            if (hook == null) return;
            foreach (Action h in hook.GetInvocationList())
            {
                try { h(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (var b in behaviours.ToArray())
                {
                    if (!b.isLive || b.started || b.destroyed) continue;
                    b.started = true;
                    any = true;
                    if (Send(b, Msg.Start) is IEnumerator routine && b.isLive) b.StartCoroutine(routine);
                }
                if (!any) break;
            }
        }

        static void ProcessDestroys()
        {
            double now = Time.timeAsDouble;
            var due = pendingDestroy.Where(p => p.Value <= now).ToList();
            pendingDestroy.RemoveAll(p => p.Value <= now);
            foreach (var p in due) DestroyNow(p.Key);
        }

        static void LoadPendingScene()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (var g in LiveRoots().ToArray()) if (!g.dontDestroyOnLoad) DestroyNow(g);
            var scene = SceneManagement.SceneManager.Activate(name);
            Time.LevelLoaded();
            Action build;
            if (Scenes.TryGetValue(name, out build)) build();
            SceneManagement.SceneManager.RaiseLoaded(scene);
            foreach (var b in behaviours.ToArray()) if (b.isLive) Send(b, Msg.OnLevelWasLoaded, scene.buildIndex);
        }

        // ---- Registry ----
        internal static void AddGameObject(GameObject g) { if (!g.isAsset) gameObjects.Add(g); }
        internal static void AddScriptable(ScriptableObject so)
        {
            scriptables.Add(so);
            Send(so, Msg.Awake);
            Send(so, Msg.OnEnable);
        }
        internal static IEnumerable<GameObject> LiveGameObjects() { return gameObjects.Where(g => !g.destroyed).ToArray(); }
        internal static IEnumerable<GameObject> LiveRoots() { return LiveGameObjects().Where(g => g.tr.parentTr == null); }

        internal static IEnumerable<Object> FindObjects(Type type, bool firstOnly)
        {
            foreach (var g in LiveGameObjects())
            {
                if (!g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.components.ToArray()) if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
            }
            foreach (var s in scriptables.ToArray()) if (type.IsInstanceOfType(s) && !s.destroyed) yield return s;
        }

        internal static List<Transform> Subtree(Transform root)
        {
            var list = new List<Transform>();
            var stack = new Stack<Transform>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                list.Add(t);
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
            return list;
        }

        static IEnumerable<MonoBehaviour> BehavioursIn(List<Transform> tree)
        {
            return tree.SelectMany(t => t.go.components.OfType<MonoBehaviour>()).ToList();
        }

        // ---- Components and activation ----
        internal static Component AddComponent(GameObject g, Type type)
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (Object.IsNull(g)) throw new NullReferenceException("The GameObject has been destroyed.");
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
            {
                Debug.LogError("AddComponent asking for invalid type '" + type.Name + "'");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(g.tr is RectTransform)) ReplaceTransform(g);
                return g.tr;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && g.GetComponent(rt) == null) AddComponent(g, rt);
            var c = (Component)Cloner.NewInstance(type);
            Cloner.FillDefaults(c);
            c.go = g;
            g.components.Add(c);
            if (c is MonoBehaviour b && !g.isAsset)
            {
                behaviours.Add(b);
                Refresh(b);
            }
            return c;
        }

        static void ReplaceTransform(GameObject g)
        {
            var old = g.tr;
            var rt = new RectTransform { go = g };
            rt.localPosition = old.localPosition;
            rt.localRotation = old.localRotation;
            rt.localScale = old.localScale;
            rt.parentTr = old.parentTr;
            if (old.parentTr != null) old.parentTr.children[old.parentTr.children.IndexOf(old)] = rt;
            foreach (var c in old.children) { c.parentTr = rt; rt.children.Add(c); }
            old.children.Clear();
            old.destroyed = true;
            g.components[0] = rt;
            g.tr = rt;
        }

        internal static void RegisterClone(GameObject g)
        {
            gameObjects.Add(g);
            behaviours.AddRange(g.components.OfType<MonoBehaviour>());
        }

        // Brings a behaviour's Awake/OnEnable/OnDisable up to date with its object's state.
        internal static void Refresh(MonoBehaviour b)
        {
            if (b.destroyed || b.go == null || b.go.isAsset || b.go.destroyed) return;
            if (!b.awoken && b.go.activeInHierarchy)
            {
                b.awoken = true;
                Send(b, Msg.Awake);
                if (b.destroyed) return;
            }
            bool on = b.awoken && b.enabled && b.go.activeInHierarchy && !b.go.destroyed;
            if (on && !b.isLive) { b.isLive = true; Send(b, Msg.OnEnable); }
            else if (!on && b.isLive) { b.isLive = false; Send(b, Msg.OnDisable); }
        }

        internal static void ActivationChanged(GameObject g, bool was)
        {
            if (g.isAsset || g.destroyed || was == g.activeInHierarchy) return;
            bool now = !was;
            foreach (var b in BehavioursIn(Subtree(g.tr)))
            {
                Refresh(b);
                if (!now && !b.go.activeInHierarchy) Coroutine.StopWhere(c => c.owner == b);
            }
        }

        internal static void ParentChanged(Transform t)
        {
            if (t.go.isAsset) return;
            foreach (var b in BehavioursIn(Subtree(t))) if (b.isLive) Send(b, Msg.OnTransformParentChanged);
        }

        // ---- Destroying ----
        internal static void QueueDestroy(Object obj, float delay)
        {
            pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + Math.Max(0f, delay)));
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            if (obj is GameObject g) DestroyGameObject(g);
            else if (obj is Transform) Debug.LogError("Destroying the Transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c) DestroyComponent(c);
            else
            {
                if (obj is ScriptableObject so && scriptables.RemoveAll(x => ReferenceEquals(x, so)) > 0) { Send(so, Msg.OnDisable); Send(so, Msg.OnDestroy); }
                obj.destroyed = true;
            }
        }

        static void DestroyGameObject(GameObject g)
        {
            if (g.dying) return;
            var tree = Subtree(g.tr);
            foreach (var t in tree) t.go.dying = true;
            var bs = BehavioursIn(tree).ToList();
            foreach (var b in bs) if (b.isLive) { b.isLive = false; Send(b, Msg.OnDisable); }
            foreach (var b in bs) if (b.awoken && !b.destroyed) Send(b, Msg.OnDestroy);
            foreach (var b in bs) Coroutine.StopWhere(c => c.owner == b);
            if (g.tr.parentTr != null) { g.tr.parentTr.children.RemoveAll(x => ReferenceEquals(x, g.tr)); g.tr.parentTr = null; }
            foreach (var t in tree)
            {
                foreach (var c in t.go.components) c.destroyed = true;
                t.go.destroyed = true;
                gameObjects.RemoveAll(x => ReferenceEquals(x, t.go));
            }
            behaviours.RemoveAll(b => b.destroyed);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (b.isLive) { b.isLive = false; Send(b, Msg.OnDisable); }
                Coroutine.StopWhere(x => x.owner == b);
                if (b.awoken && !b.destroyed) Send(b, Msg.OnDestroy);
                behaviours.RemoveAll(x => ReferenceEquals(x, b));
            }
            c.go.components.RemoveAll(x => ReferenceEquals(x, c));
            c.destroyed = true;
        }

        // ---- Messages ----
        internal enum Msg { Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationPause, OnApplicationQuit, OnTransformParentChanged, OnLevelWasLoaded, OnTriggerEnter2D }
        /// <summary>
        /// Send can deliver only the messages listed in Msg, each with exactly these parameter
        /// types. So FixedUpdate, OnTriggerExit2D, OnTriggerStay2D, OnCollisionEnter2D,
        /// OnApplicationFocus and OnGUI, which Unity sends, have no path through it.
        /// </summary>
        static readonly Type[][] MsgArgs = Enum.GetValues(typeof(Msg)).Cast<Msg>()
            .Select(m => m == Msg.OnApplicationPause ? new[] { typeof(bool) } : m == Msg.OnLevelWasLoaded ? new[] { typeof(int) }
                : m == Msg.OnTriggerEnter2D ? new[] { typeof(Collider2D) } : Type.EmptyTypes).ToArray();
        static readonly Dictionary<Type, MethodInfo[]> messageCache = new Dictionary<Type, MethodInfo[]>();

        static MethodInfo[] Messages(Type type)
        {
            MethodInfo[] found;
            if (messageCache.TryGetValue(type, out found)) return found;
            var names = Enum.GetNames(typeof(Msg));
            found = new MethodInfo[names.Length];
            for (int i = 0; i < names.Length; i++)
                for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                {
                    var m = t.GetMethod(names[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, MsgArgs[i], null);
                    if (m != null) { found[i] = m; break; }
                }
            messageCache[type] = found;
            return found;
        }
        static bool IsEngineBase(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(ScriptableObject) || t == typeof(object);
        }

        internal static object Send(Object target, Msg msg, params object[] args)
        {
            var m = Messages(target.GetType())[(int)msg];
            if (m == null) return null;
            try { return m.Invoke(target, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }
    }
}
