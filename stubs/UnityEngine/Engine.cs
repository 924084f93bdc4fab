// Part of the stand-in for the Unity engine: the frame loop and the host-facing API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static int pendingScene = -1;
        static int building;

        // ---- host-facing API ----

        public static Action<int> SceneBuilder { get; set; }
        public static List<string> AndroidCalls { get; } = new List<string>();
        public static Action<string, object[]> AndroidHandler { get; set; }

        // Fresh lists, in creation order.
        public static List<GameObject> Objects => objects.Where(o => o.inScene).ToList();

        public static List<Camera> Cameras =>
            objects.Where(o => o.inScene).SelectMany(o => o.components.OfType<Camera>())
                   .Where(c => !c.destroyed).ToList();

        public static string GuiText => GuiRecord.lastText;

        // An HTTP request (WWW) is on its way.
        public static bool RequestsPending => WWW.AnyRunning;

        // Ends the running game: behaviours get OnApplicationQuit, then everything is dropped.
        // The host's SceneBuilder and the screen size are kept.
        public static void Reset()
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.awoken && IsActive(b)) Call(b, Callbacks.For(b.GetType()).onApplicationQuit);
            foreach (GameObject go in objects) MarkDestroyed(go);
            foreach (GameObject go in prefabs.Values) MarkDestroyed(go);
            objects.Clear();
            behaviours.Clear();
            prefabs.Clear();
            destroyQueue.Clear();
            WWW.CancelAll();
            pendingScene = -1;
            building = 0;
            foreach (Coroutine c in Scheduler.running) c.done = true;
            Scheduler.running.Clear();
            Input.touches = new Touch[0];
            Input.keysDown.Clear();
            GuiRecord.Reset();
            TouchScreenKeyboard.open = null;
            AndroidCalls.Clear();
            AndroidHandler = null;
            Time.timeExact = 0;
            Time.deltaTime = 0f;
            Time.unscaledDeltaTime = 0f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            AudioListener.volume = 1f;
            Screen.orientation = ScreenOrientation.Portrait;
        }

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        // Destroys every scene root not marked DontDestroyOnLoad, then builds scene i now.
        public static void LoadScene(int i)
        {
            if (SceneBuilder == null) throw new InvalidOperationException("Engine.SceneBuilder is not set");
            foreach (GameObject go in objects.ToArray())
                if (go.inScene && go.transform.parent == null && !go.dontDestroyOnLoad) DestroyNow(go);
            Compact();
            BuildScene(() => SceneBuilder(i));
        }

        // Runs build with Awake deferred; then awakes, in creation order, what is active.
        public static void BuildScene(Action build)
        {
            building++;
            try { build(); }
            finally { building--; }
            if (building > 0) return;
            for (int i = 0; i < behaviours.Count; i++)
                if (!behaviours[i].awoken && IsActive(behaviours[i])) Awake(behaviours[i]);
        }

        // The tree leaves the scene and becomes an asset that Resources.Load returns.
        public static void RegisterPrefab(string path, GameObject root)
        {
            root.transform.SetParentRaw(null);
            MarkPrefab(root.transform);
            objects.RemoveAll(o => o.prefab);
            behaviours.RemoveAll(b => b.gameObject.prefab);
            Scheduler.StopInactive();
            prefabs[path] = root;
        }

        // One frame.
        public static void Step(float dt)
        {
            if (pendingScene >= 0)
            {
                int scene = pendingScene;
                pendingScene = -1;
                if (SceneBuilder == null) LogError("SceneManager.LoadScene(" + scene + "): no Engine.SceneBuilder");
                else LoadScene(scene);
            }

            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            // The step length is used as given. Unity caps deltaTime at Time.maximumDeltaTime, so
            // a long step here moves time and WaitForSeconds further than one Unity frame could.
            Time.deltaTime = dt * Time.timeScale;
            Time.timeExact += (double)dt * Time.timeScale;

            MonoBehaviour[] frame = behaviours.ToArray();
            foreach (MonoBehaviour b in frame)
                if (!b.started && b.awoken && b.enabled && IsActive(b))
                {
                    b.started = true;
                    Call(b, Callbacks.For(b.GetType()).start);
                }
            foreach (MonoBehaviour b in frame)
                if (b.started && b.enabled && IsActive(b)) Call(b, Callbacks.For(b.GetType()).update);

            Scheduler.RunFrame();

            GuiRecord.BeginPass();
            // OnGUI runs once per step. Unity calls it several times each frame, at least once for
            // layout and once for repaint, so code that counts its calls sees fewer here.
            foreach (MonoBehaviour b in frame)
            {
                MethodInfo onGUI = Callbacks.For(b.GetType()).onGUI;
                if (onGUI == null || !b.started || !b.enabled || !IsActive(b)) continue;
                GuiRecord.BeginCall();
                Call(b, onGUI);
                GuiRecord.EndCall();
            }
            GuiRecord.EndPass();

            while (destroyQueue.Count > 0)
            {
                Object[] queued = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in queued) DestroyNow(o);
            }
            Compact();

            // Touches and key presses last for one step only, so the host must set a held touch
            // again before each step. In Unity a touch is reported every frame until the finger
            // lifts.
            Input.touches = new Touch[0];
            Input.keysDown.Clear();
        }

        // Steps until that much unscaled time has passed (at least one step).
        public static void Run(float seconds, float dt = 1f / 30f)
        {
            if (dt <= 0f) throw new ArgumentOutOfRangeException(nameof(dt));
            double passed = 0;
            do
            {
                Step(dt);
                passed += dt;
            } while (passed < seconds - 1e-6);
        }

        public static void SetTouches(params Touch[] touches) { Input.touches = touches ?? new Touch[0]; }

        public static void PressKey(KeyCode key) { Input.keysDown.Add(key); }

        public static void Click(string label, int index = 0) { GuiRecord.clicks.Add((label ?? "", index)); }

        // The first TextField of the next OnGUI pass gets the text; an open keyboard gets it now.
        public static void Type(string text)
        {
            GuiRecord.typed = text ?? "";
            TouchScreenKeyboard k = TouchScreenKeyboard.open;
            if (k != null && !k.done && !k.wasCanceled)
            {
                k.text = text ?? "";
                k.done = true;
            }
        }

        // ---- engine internals ----

        internal static void AddObject(GameObject go) { objects.Add(go); }

        internal static void AddBehaviour(MonoBehaviour b, bool awake)
        {
            behaviours.Add(b);
            if (awake && building == 0 && b.gameObject.activeInHierarchy) Awake(b);
        }

        internal static bool IsActive(MonoBehaviour b) =>
            !ReferenceEquals(b, null) && !b.destroyed && b.gameObject != null &&
            b.gameObject.inScene && b.gameObject.activeInHierarchy;

        // After SetActive or a parent change: coroutines of what went inactive stop, and what
        // became active gets its Awake.
        internal static void HierarchyChanged(GameObject go)
        {
            if (!go.inScene) return;
            Scheduler.StopInactive();
            if (building == 0) AwakeTree(go.transform);
        }

        internal static void AwakeInstantiated(GameObject root)
        {
            if (building == 0) AwakeTree(root.transform);
        }

        static void AwakeTree(Transform t)
        {
            GameObject go = t.gameObject;
            if (!go.inScene || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour b && !b.awoken && IsActive(b)) Awake(b);
            foreach (Transform child in t.children.ToArray()) AwakeTree(child);
        }

        static void Awake(MonoBehaviour b)
        {
            b.awoken = true;
            Call(b, Callbacks.For(b.GetType()).awake);
        }

        internal static void QueueDestroy(Object o)
        {
            if (!ReferenceEquals(o, null) && !o.destroyed) destroyQueue.Add(o);
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            switch (o)
            {
                case GameObject go:
                    if (go.prefab)
                    {
                        LogError("Destroying assets is not permitted to avoid data loss.");
                        return;
                    }
                    go.transform.SetParentRaw(null);
                    MarkDestroyed(go);
                    break;
                case Transform t:
                    LogError("Destroying the transform component of '" + t.name + "' is not permitted. Destroy the GameObject instead.");
                    return;
                case Component c:
                    c.destroyed = true;
                    if (c.gameObject != null) c.gameObject.components.Remove(c);
                    break;
                default:
                    o.destroyed = true;
                    break;
            }
            Scheduler.StopInactive();
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        static void MarkPrefab(Transform t)
        {
            t.gameObject.prefab = true;
            foreach (Transform child in t.children) MarkPrefab(child);
        }

        static void Compact()
        {
            objects.RemoveAll(o => !o.inScene);
            behaviours.RemoveAll(b => b.destroyed || !b.gameObject.inScene);
        }

        static void Call(MonoBehaviour b, MethodInfo m)
        {
            if (m == null) return;
            try
            {
                object result = m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
                if (result is IEnumerator routine && m.Name == "Start") b.StartCoroutine(routine);
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        internal static void LogError(string message) => Console.Error.WriteLine(message);

        internal static void LogException(Exception e) => Console.Error.WriteLine("[exception] " + e);

        // The message methods of a behaviour type, looked up once (private ones of base classes too).
        sealed class Callbacks
        {
            static readonly Dictionary<System.Type, Callbacks> cache = new Dictionary<System.Type, Callbacks>();
            /// <summary>
            /// Only these five messages are ever sent. LateUpdate, FixedUpdate, OnEnable, OnDisable
            /// and OnDestroy, which Unity also calls, are never found or invoked.
            /// </summary>
            internal MethodInfo awake, start, update, onGUI, onApplicationQuit;

            internal static Callbacks For(System.Type type)
            {
                if (cache.TryGetValue(type, out Callbacks found)) return found;
                return cache[type] = new Callbacks
                {
                    awake = Find(type, "Awake"),
                    start = Find(type, "Start"),
                    update = Find(type, "Update"),
                    onGUI = Find(type, "OnGUI"),
                    onApplicationQuit = Find(type, "OnApplicationQuit"),
                };
            }

            static MethodInfo Find(System.Type type, string name)
            {
                for (System.Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public |
                        BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
                    if (m != null) return m;
                }
                return null;
            }
        }
    }
}
