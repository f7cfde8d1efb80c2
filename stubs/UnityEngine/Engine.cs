// Stand-in for the Unity engine's player loop: virtual time, the frame loop, coroutines, timers, levels and object destruction.
// The host or a test drives it with Engine.Step / Engine.Run; nothing here runs by itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        private static readonly List<Routine> routinesList = new List<Routine>();
        private static readonly List<Timer> timers = new List<Timer>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly Dictionary<string, Action> levels = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static string pendingLevel;
        private static AsyncOperation pendingOperation;

        public static float Time { get; private set; }
        public static float DeltaTime { get; private set; }
        public static int FrameCount { get; private set; }
        /// <summary>The frame length Run uses: 30 frames a second.</summary>
        public const float FrameLength = 1f / 30f;
        public static string LoadedLevel { get; private set; } = string.Empty;

        /// <summary>Forgets every object, script, coroutine and level builder (a new start of the game).</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            objects.Clear(); scripts.Clear(); routinesList.Clear(); timers.Clear(); destroyQueue.Clear(); levels.Clear();
            pendingLevel = null; pendingOperation = null;
            Time = 0; DeltaTime = 0; FrameCount = 0; LoadedLevel = string.Empty;
            Application.QuitRequested = false;
            Input.Clear();
            Resetting?.Invoke();
        }

        /// <summary>Raised by Reset: the outside SDKs' stand-ins forget their state too, as at a new start of the game.</summary>
        internal static event Action Resetting;

        /// <summary>The host's part of a level: builds the level's objects when the level is loaded.</summary>
        public static void RegisterLevel(string name, Action builder) { levels[name] = builder; }

        /// <summary>Builds the first level at once, as the engine does when the game starts.</summary>
        public static void StartLevel(string name) { LoadLevelNow(name); }

        internal static void Register(GameObject go) { objects.Add(go); }
        internal static IEnumerable<GameObject> AllObjects() { return objects.Where(o => !o.destroyed).ToArray(); }
        internal static void Track(MonoBehaviour mb) { if (!scripts.Contains(mb)) scripts.Add(mb); }

        /// <summary>Runs frames for the given virtual seconds.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameLength));
            for (int i = 0; i < frames; i++) Step(FrameLength);
        }


        /// <summary>One frame: level load, Start, Update, timers and coroutines, LateUpdate, OnGUI, then destruction.</summary>
        public static void Step(float deltaTime)
        {
            // This loop has no FixedUpdate and no physics step, whereas Unity's player loop calls
            // FixedUpdate at a fixed timestep ahead of Update.
            FrameCount++;
            DeltaTime = deltaTime;
            Time += deltaTime;
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                AsyncOperation op = pendingOperation;
                pendingLevel = null; pendingOperation = null;
                LoadLevelNow(level);
                if (op != null) { op.progress = 1f; op.isDone = true; }
            }
            foreach (MonoBehaviour mb in Live())
            {
                if (!mb.started && Running(mb)) { mb.started = true; Call(mb, "Start"); }
            }
            foreach (MonoBehaviour mb in Live()) if (mb.started && Running(mb)) Call(mb, "Update");
            foreach (Timer t in timers.ToArray())
            {
                if (t.due <= Time && timers.Remove(t)) t.action();
            }
            foreach (Routine r in routinesList.ToArray()) r.Resume();
            foreach (MonoBehaviour mb in Live()) if (mb.started && Running(mb)) Call(mb, "LateUpdate");
            GUI.BeginFrame();
            foreach (MonoBehaviour mb in Live()) if (mb.started && Running(mb)) Call(mb, "OnGUI");
            Input.EndFrame();
            FlushDestroyed();
        }

        /// <summary>The player leaves the game (paused) or comes back: OnApplicationPause to the running scripts that have it.</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour mb in Live()) if (Running(mb)) Call(mb, "OnApplicationPause", paused);
        }

        private static MonoBehaviour[] Live() { return scripts.Where(s => !s.destroyed).ToArray(); }
        private static bool Running(MonoBehaviour mb) { return !mb.destroyed && mb.gameObject.activeInHierarchy; }

        internal static void RequestLevel(string name, AsyncOperation op)
        {
            pendingLevel = name;
            pendingOperation = op;
        }

        /// <summary>Destroys what was not kept with DontDestroyOnLoad, then has the level's builder build it.</summary>
        private static void LoadLevelNow(string name)
        {
            if (!levels.TryGetValue(name, out Action builder))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (GameObject go in AllObjects())
            {
                if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            }
            LoadedLevel = name;
            builder();
        }

        internal static void QueueDestroy(Object obj) { if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj); }

        private static void FlushDestroyed()
        {
            while (destroyQueue.Count > 0)
            {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                if (go.activeInHierarchy) foreach (Component c in go.components.ToArray()) c.GoToSleep();
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                go.destroyed = true;
                go.transform.AttachParent(null);
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform here destroys its whole GameObject, whereas Unity refuses
                // to destroy a Transform, logs an error and leaves the object in place.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c.gameObject.activeInHierarchy) c.GoToSleep();
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                CancelTimers(mb, null);
                if (mb.awoken) Call(mb, "OnDestroy");
                scripts.Remove(mb);
            }
            c.destroyed = true;
        }

        /// <summary>Calls a message method (Awake, Start, Update, OnApplicationPause, …) of a script by name, whatever its access, with its argument if it takes one.</summary>
        internal static void Call(MonoBehaviour mb, string name, object argument = null)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return;
            try
            {
                object result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { argument });
                // Any message method that returns an IEnumerator is started as a coroutine here,
                // whatever its name; Unity does this for Start but does not run Update or
                // LateUpdate as coroutines.
                if (result is IEnumerator e) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= 1)
                        .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                }
                methods[key] = m;
            }
            return m;
        }

        // ---- timers (Invoke, Destroy with a delay) ----
        private class Timer
        {
            public float due;
            public Action action;
            public MonoBehaviour owner;
            public string name;
        }

        internal static void After(float seconds, Action action, MonoBehaviour owner = null, string name = null)
        {
            timers.Add(new Timer { due = Time + seconds, action = action, owner = owner, name = name });
        }
        internal static void CancelTimers(MonoBehaviour owner, string name)
        {
            timers.RemoveAll(t => t.owner == (object)owner && (name == null || t.name == name));
        }

        // ---- coroutines ----
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator e)
        {
            if (e == null) throw new NullReferenceException("routine is null");
            var r = new Routine(owner, e);
            owner.routines.Add(r);
            routinesList.Add(r);
            r.Resume();
            return r.handle;
        }

        /// <summary>A running coroutine: a stack of nested IEnumerators and what the top one waits for.</summary>
        internal class Routine
        {
            private readonly MonoBehaviour owner;
            private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            private object waitingFor;
            public readonly Coroutine handle = new Coroutine();
            public IEnumerator Root { get; }

            public Routine(MonoBehaviour owner, IEnumerator e)
            {
                this.owner = owner;
                Root = e;
                stack.Push(e);
                handle.routine = this;
            }

            public void Stop()
            {
                if (handle.done) return;
                handle.done = true;
                stack.Clear();
                owner.routines.Remove(this);
                routinesList.Remove(this);
            }

            private bool Waiting()
            {
                switch (waitingFor)
                {
                    case null: return false;
                    case WaitForSeconds w: return Time < w.until;
                    case Coroutine c: return !c.done;
                    case WWW www: return !www.isDone;
                    case AsyncOperation op: return !op.isDone;
                    default: return false;
                }
            }

            public void Resume()
            {
                if (handle.done) return;
                if (owner.destroyed) { Stop(); return; }
                if (Waiting()) return;
                waitingFor = null;
                while (stack.Count > 0)
                {
                    IEnumerator top = stack.Peek();
                    bool more;
                    try { more = top.MoveNext(); }
                    catch (Exception ex) { Debug.LogException(ex); Stop(); return; }
                    if (handle.done) return;
                    if (!more) { stack.Pop(); continue; }
                    object y = top.Current;
                    if (y is IEnumerator nested) { stack.Push(nested); continue; }
                    if (y is WaitForSeconds w) { w.until = Time + w.seconds; waitingFor = w; return; }
                    if (y is Coroutine || y is WWW || y is AsyncOperation)
                    {
                        waitingFor = y;
                        if (Waiting()) return;
                        waitingFor = null;
                        continue;
                    }
                    // null and any other value: go on next frame.
                    return;
                }
                Stop();
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal Engine.Routine routine;
        internal bool done;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }
}
