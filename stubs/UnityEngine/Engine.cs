// Stand-in for the Unity engine's player loop, driven by the host (the example or a test):
// object lifecycle messages, coroutines, the async SynchronizationContext, scene loading, Time,
// Debug, PlayerPrefs, Screen, Cursor and the legacy mouse Input.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The host side of the engine: runs frames, registers scene builders and prefabs.</summary>
    public static class EngineHost
    {
        internal static int building;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();
        static string pendingScene;
        static readonly LoopContext context = new LoopContext();

        internal static IEnumerable<GameObject> Objects => objects.ToList();

        /// <summary>Registers the code that builds a scene, as a scene file in the build settings would.</summary>
        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>Turns a built hierarchy into a prefab asset: out of the scene, never awakened.</summary>
        public static GameObject AsPrefab(GameObject root)
        {
            foreach (Transform t in root.transform.Walk())
            {
                t.gameObject.isAsset = true;
                objects.Remove(t.gameObject);
                behaviours.RemoveAll(b => b.gameObject == t.gameObject);
            }
            return root;
        }

        /// <summary>A fresh machine: the game quits and its PlayerPrefs are cleared.</summary>
        public static void Reset()
        {
            Quit();
            PlayerPrefs.DeleteAll();
        }

        /// <summary>The game quits: destroys everything, clears time and input (PlayerPrefs stay), and installs the loop's SynchronizationContext on this thread.</summary>
        public static void Quit()
        {
            foreach (GameObject go in objects.ToList()) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            pendingScene = null;
            building = 0;
            context.Clear();
            Time.Reset();
            clock.Reset();
            Input.Reset();
            Screen.SetResolution(1920, 1080, true);
            Cursor.lockState = CursorLockMode.None;
            SceneManager.activeScene = default;
            SynchronizationContext.SetSynchronizationContext(context);
        }

        /// <summary>Runs one frame: scene load, Start, FixedUpdate and physics, Update, coroutines, async continuations, destroys.</summary>
        public static void Frame()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Time.frameCount++;
            if (pendingScene != null) LoadNow();
            foreach (MonoBehaviour b in behaviours.ToList())
                if (b.live && !b.started && !b.destroyed)
                {
                    b.started = true;
                    object r = Send(b, "Start");
                    if (r is IEnumerator routine) StartCoroutine(b, routine);
                }
            // Without captureDeltaTime each frame lasts exactly fixedDeltaTime, not the real time
            // that has passed as in Unity, so at 0.02 Time.time reads 1.0 after 50 frames.
            float frameTime = Time.captureDeltaTime > 0 ? Time.captureDeltaTime : Time.fixedDeltaTime;
            Time.deltaTime = Time.fixedDeltaTime;
            // Time.time already holds the frame's end during FixedUpdate, while Unity reports
            // fixedTime there.
            Time.time += frameTime;
            // Fixed steps catch up with the frame's time: one each frame, unless captureDeltaTime
            // makes frames shorter, when some frames run none.
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-4f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
            }
            Time.deltaTime = frameTime;
            Broadcast("Update");
            StepCoroutines();
            context.Run();
            Broadcast("LateUpdate");
            foreach (var d in pendingDestroy.Where(d => d.at <= Time.time).ToList())
            {
                pendingDestroy.Remove(d);
                DestroyNow(d.obj);
            }
            // With a target frame rate, frames keep pace with the clock; without, they run at once.
            if (Application.targetFrameRate > 0)
            {
                clock.Start();
                Thread.Sleep(Math.Max(0, (int)(Time.frameCount * 1000L / Application.targetFrameRate - clock.ElapsedMilliseconds)));
            }
        }

        static readonly System.Diagnostics.Stopwatch clock = new System.Diagnostics.Stopwatch();

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        public static void RunSeconds(float seconds)
        {
            float end = Time.time + seconds - Time.fixedDeltaTime / 2;
            while (Time.time < end) Frame();
        }

        /// <summary>Runs frames until the condition holds; each frame also gives real time to socket threads.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds = 10f)
        {
            float end = Time.time + seconds;
            while (!condition())
            {
                if (Time.time >= end) return false;
                Frame();
                Thread.Sleep(1);
            }
            return true;
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToList())
                if (b.live && b.started && !b.destroyed) Send(b, message);
        }

        internal static object Send(MonoBehaviour b, string message, params object[] args)
        {
            MethodInfo m = Message(b.GetType(), message, args.Length);
            if (m == null) return null;
            try { return m.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return null;
        }

        /// <summary>Sends a message to every behaviour on the object, as physics callbacks are sent.</summary>
        internal static void SendToObject(GameObject go, string message, object arg)
        {
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
                if (b.live) Send(b, message, arg);
        }

        /// <summary>
        /// The parameter count must match exactly, so a parameterless OnCollisionEnter, which Unity
        /// allows, is never called.
        /// </summary>
        static MethodInfo Message(Type type, string name, int argCount)
        {
            if (messages.TryGetValue((type, name, argCount), out MethodInfo found)) return found;
            MethodInfo m = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == argCount);
            return messages[(type, name, argCount)] = m;
        }

        internal static void Register(GameObject go) => objects.Add(go);

        internal static void Added(Component c)
        {
            if (c.gameObject.isAsset || !(c is MonoBehaviour b)) return;
            behaviours.Add(b);
            if (building == 0) Update(b);
        }

        internal static void Refresh(GameObject go)
        {
            if (building > 0 || go.isAsset) return;
            foreach (Transform t in go.transform.Walk())
                foreach (MonoBehaviour b in t.gameObject.GetComponents<MonoBehaviour>()) Update(b);
        }

        internal static void Refresh(MonoBehaviour b)
        {
            if (building == 0 && !b.gameObject.isAsset) Update(b);
        }

        /// <summary>Awake on first activation, then OnEnable / OnDisable as the behaviour goes live or not.</summary>
        static void Update(MonoBehaviour b)
        {
            if (b.destroyed || !behaviours.Contains(b)) return;
            bool active = b.gameObject.activeInHierarchy;
            if (active && !b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
                if (b.destroyed) return;
            }
            bool live = active && b.enabled;
            if (live == b.live) return;
            b.live = live;
            Send(b, live ? "OnEnable" : "OnDisable");
        }

        internal static void KeepOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go == null) return;
            if (go.transform.parent != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            else go.keepOnLoad = true;
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj is null) return;
            pendingDestroy.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                List<Transform> tree = go.transform.Walk().ToList();
                foreach (Transform t in tree)
                    foreach (MonoBehaviour b in t.gameObject.GetComponents<MonoBehaviour>())
                        if (b.live) { b.live = false; Send(b, "OnDisable"); }
                foreach (Transform t in tree)
                {
                    foreach (Component c in t.gameObject.components.ToList())
                    {
                        if (c is MonoBehaviour b && b.awoken) Send(b, "OnDestroy");
                        Forget(c);
                    }
                    t.gameObject.destroyed = true;
                    objects.Remove(t.gameObject);
                }
                go.transform.Detach();
            }
            else if (obj is Component c)
            {
                // A Transform is skipped silently, while Unity logs an error and does not destroy
                // it.
                if (c is Transform) return;
                if (c is MonoBehaviour b)
                {
                    if (b.live) { b.live = false; Send(b, "OnDisable"); }
                    if (b.awoken) Send(b, "OnDestroy");
                }
                c.gameObject.Remove(c);
                Forget(c);
            }
            else obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour b)
            {
                behaviours.Remove(b);
                coroutines.RemoveAll(r => r.owner == b);
            }
            if (c is Rigidbody || c is Collider) Physics.Forget(c);
        }

        internal static void RequestScene(string name)
        {
            // Unknown names throw here, while Unity only logs an error and loads nothing.
            if (!scenes.ContainsKey(name))
                throw new ArgumentException($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
            pendingScene = name;
        }

        static void LoadNow()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject go in objects.Where(o => o.transform.parent == null && !o.keepOnLoad).ToList()) DestroyNow(go);
            SceneManager.activeScene = new Scene(name);
            building++;
            try { scenes[name](); }
            finally { building--; }
            foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToList()) Refresh(go);
            // This log line has no Unity counterpart, so log listeners see it on every load.
            Debug.Log($"[SceneManager] Loaded scene {name}");
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutine(Coroutine c) { if (c != null) c.done = true; coroutines.Remove(c); }

        static void StepCoroutines()
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!coroutines.Contains(c) || c.steppedFrame == Time.frameCount) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); continue; }
                // Only these waits are understood. Any other yielded value, such as a nested
                // IEnumerator or WaitForFixedUpdate, resumes the coroutine the next frame instead
                // of running or waiting as in Unity.
                bool ready = c.waitingOn switch
                {
                    WaitForSeconds w => Time.time >= c.resumeAt,
                    CustomYieldInstruction y => !y.keepWaiting,
                    Coroutine other => other.done,
                    _ => true,
                };
                if (ready) Step(c);
            }
        }

        static void Step(Coroutine c)
        {
            c.steppedFrame = Time.frameCount;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more)
            {
                c.done = true;
                coroutines.Remove(c);
                return;
            }
            c.waitingOn = c.routine.Current;
            if (c.waitingOn is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
        }

        /// <summary>Runs async continuations on the frame loop, as Unity's SynchronizationContext does.</summary>
        sealed class LoopContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            /// <summary>
            /// Send runs the callback at once on the calling thread, while Unity's context hands it
            /// to the main thread and waits when called from another thread.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;

            internal void Clear() { while (queue.TryDequeue(out _)) { } }

            internal void Run()
            {
                for (int n = queue.Count; n > 0 && queue.TryDequeue(out var item); n--)
                {
                    try { item.Item1(item.Item2); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitingOn;
        internal float resumeAt;
        internal int steppedFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        /// <summary>Frames advance time by this much when above 0, else by fixedDeltaTime.</summary>
        public static float captureDeltaTime { get; set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            time = fixedTime = captureDeltaTime = 0;
            frameCount = 0;
            deltaTime = fixedDeltaTime;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static int targetFrameRate { get; set; } = -1;
        internal static void Log(string message, string stack, LogType type) => logMessageReceived?.Invoke(message, stack, type);
    }

    public static class Debug
    {
        public static void Log(object message) => Application.Log(message?.ToString() ?? "Null", "", LogType.Log);
        public static void LogWarning(object message) => Application.Log(message?.ToString() ?? "Null", "", LogType.Warning);
        public static void LogError(object message) => Application.Log(message?.ToString() ?? "Null", "", LogType.Error);
        public static void LogException(Exception exception) => Application.Log($"{exception.GetType().Name}: {exception.Message}", exception.StackTrace ?? "", LogType.Exception);
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in this process and are cleared by Reset, while Unity writes them to
        /// disk.
        /// </summary>
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static float GetFloat(string key, float defaultValue = 0f) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetFloat(string key, float value) => values[key] = value;
        public static void SetInt(string key, int value) => values[key] = value;
        public static void SetString(string key, string value) => values[key] = value;
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteAll() => values.Clear();
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; set; }

        /// <summary>
        /// The new size shows at once, while Unity applies it when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
    }

    /// <summary>The legacy mouse input; the host sets the pointer state that the next frame reads.</summary>
    public static class Input
    {
        static readonly Dictionary<int, (bool held, int changedFrame)> buttons = new Dictionary<int, (bool, int)>();
        static Vector2 scroll;
        static int scrollFrame = -1;

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta => scrollFrame == Time.frameCount ? scroll : Vector2.zero;

        public static bool GetMouseButtonDown(int button) => buttons.TryGetValue(button, out var b) && b.held && b.changedFrame == Time.frameCount;
        public static bool GetMouseButtonUp(int button) => buttons.TryGetValue(button, out var b) && !b.held && b.changedFrame == Time.frameCount;

        /// <summary>Host: presses or releases a mouse button for the next frame.</summary>
        public static void SetMouseButton(int button, bool held) => buttons[button] = (held, Time.frameCount + 1);

        /// <summary>Host: scrolls the wheel during the next frame.</summary>
        public static void Scroll(Vector2 delta)
        {
            scroll = delta;
            scrollFrame = Time.frameCount + 1;
        }

        internal static void Reset()
        {
            buttons.Clear();
            scrollFrame = -1;
            mousePosition = Vector3.zero;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; }
        public Scene(string name) { this.name = name; }
    }

    public static class SceneManager
    {
        internal static Scene activeScene;
        public static Scene GetActiveScene() => activeScene;
        /// <summary>Loads on the next frame: what is not kept with DontDestroyOnLoad is destroyed, then the scene is built.</summary>
        public static void LoadScene(string sceneName) => EngineHost.RequestScene(sceneName);
        /// <summary>
        /// The mode is ignored, so Additive also destroys the current scene's objects, unlike
        /// Unity, which keeps them.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => EngineHost.RequestScene(sceneName);
    }
}

namespace UnityEngine.Profiling
{
    public static class Profiler { }
}

namespace UnityEngine.PlayerLoop
{
    public struct Update { }
}
