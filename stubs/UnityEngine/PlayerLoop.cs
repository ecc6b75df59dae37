// Stand-in for the Unity engine: the player loop that the host drives, Time, coroutines, Invoke and scenes (headless, simulated time).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// One frame at a time: BeforeFrame, time, Start, FixedUpdate steps, Update, coroutines, Invoke,
    /// LateUpdate, then the pending Destroys and the pending scene load.
    /// </summary>
    public static class PlayerLoop
    {
        /// <summary>
        /// Raised at the start of each frame.
        /// </summary>
        public static event Action BeforeFrame;

        internal static int suspend;
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Tuple<MonoBehaviour, string, double>> invokes = new List<Tuple<MonoBehaviour, string, double>>();
        internal static readonly List<Tuple<Object, double>> destroys = new List<Tuple<Object, double>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        public static void Frame()
        {
            BeforeFrame?.Invoke();
            Time.Advance();
            foreach (var b in behaviours.ToArray())
            {
                if (b.live && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            while (Time.fixedTimeD + Time.fixedDeltaTime <= Time.timeD + 1e-6)
            {
                Time.fixedTimeD += Time.fixedDeltaTime;
                Time.inFixed = true;
                try
                {
                    Each("FixedUpdate");
                }
                finally
                {
                    Time.inFixed = false;
                }
            }
            Each("Update");
            foreach (var c in coroutines.ToArray())
            {
                if (!c.done && c.frame < Time.frameCount && (c.wait is WaitForSeconds ? Time.timeD >= c.until : !(c.wait is Coroutine k) || k.done))
                {
                    Step(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var i in invokes.ToArray())
            {
                if (Time.timeD >= i.Item3 && invokes.RemoveAll(x => x == i) > 0)
                {
                    var m = Method(i.Item1.GetType(), i.Item2, 0);
                    if (m == null)
                    {
                        Debug.LogError("Trying to Invoke method: " + i.Item1.GetType().Name + "." + i.Item2 + " couldn't be called.");
                    }
                    else
                    {
                        Call(i.Item1, m, null);
                    }
                }
            }
            Each("LateUpdate");
            foreach (var d in destroys.ToArray())
            {
                if (Time.timeD >= d.Item2 && destroys.RemoveAll(x => x == d) > 0)
                {
                    Object.DestroyNow(d.Item1);
                }
            }
            behaviours.RemoveAll(b => b.destroyed);
            SceneManager.LoadPending();
        }

        /// <summary>
        /// Frames until that many seconds of unscaled simulated time have passed.
        /// </summary>
        public static void Run(float seconds)
        {
            double end = Time.unscaledD + seconds - 1e-6;
            while (Time.unscaledD < end)
            {
                Frame();
            }
        }

        /// <summary>
        /// Destroys every object (DontDestroyOnLoad ones too) and clears time, input and the loaded prefs;
        /// the registered scenes stay.
        /// </summary>
        public static void Reset()
        {
            foreach (var g in GameObject.all.ToArray())
            {
                if (g.transform.parent == null)
                {
                    Object.DestroyNow(g);
                }
            }
            GameObject.all.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            suspend = 0;
            Time.Reset();
            Input.Reset();
            Random.Reset();
            PlayerPrefs.Reset();
            SceneManager.Reset();
            Application.quitRequested = false;
            Application.lastOpenedURL = null;
        }

        static void Each(string message)
        {
            foreach (var b in behaviours.ToArray())
            {
                if (b.live && b.started)
                {
                    Send(b, message);
                }
            }
        }

        /// <summary>
        /// Sends a lifecycle message; one that returns IEnumerator (Start) runs as a coroutine.
        /// </summary>
        internal static void Send(MonoBehaviour mb, string message)
        {
            var m = Method(mb.GetType(), message, 0);
            if (m != null && Call(mb, m, null) is IEnumerator e)
            {
                StartCoroutine(mb, e);
            }
        }

        /// <summary>
        /// Exceptions are logged and the loop goes on, as in Unity.
        /// </summary>
        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        /// <summary>
        /// The script's method of that name and parameter count, of any access, found in its own class first.
        /// </summary>
        internal static MethodInfo Method(Type type, string name, int args)
        {
            MethodInfo m;
            if (!methods.TryGetValue((type, name, args), out m))
            {
                for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
                }
                methods[(type, name, args)] = m;
            }
            return m;
        }

        /// <summary>
        /// Runs the routine to its first yield; only active objects can start one.
        /// </summary>
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = mb };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour mb)
        {
            foreach (var c in coroutines)
            {
                if (c.owner == mb)
                {
                    c.done = true;
                }
            }
        }

        /// <summary>
        /// Resumes the innermost routine until it yields something to wait for; a yielded IEnumerator runs nested.
        /// </summary>
        static void Step(Coroutine c)
        {
            c.frame = Time.frameCount;
            while (!c.done)
            {
                IEnumerator e = c.stack.Peek();
                bool more;
                try
                {
                    more = e.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    c.done = true;
                    return;
                }
                if (c.done)
                {
                    return;
                }
                if (!more)
                {
                    c.stack.Pop();
                    c.done = c.stack.Count == 0;
                    continue;
                }
                c.wait = e.Current;
                if (c.wait is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                if (c.wait is WaitForSeconds w)
                {
                    c.until = Time.timeD + w.seconds;
                }
                return;
            }
        }
    }

    public class YieldInstruction
    {
    }

    /// <summary>
    /// Waits in scaled simulated time.
    /// </summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal double until;
        internal int frame;
        internal bool done;
    }

    public static class Time
    {
        internal static double timeD, fixedTimeD, unscaledD;
        internal static bool inFixed;
        static float delta;

        public static float time { get { return (float)(inFixed ? fixedTimeD : timeD); } }
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : delta; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;

        /// <summary>
        /// The unscaled length of every frame.
        /// </summary>
        public static float captureDeltaTime { get; set; } = 1 / 30f;

        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            delta = captureDeltaTime * timeScale;
            unscaledD += captureDeltaTime;
            timeD += delta;
        }

        internal static void Reset()
        {
            timeD = fixedTimeD = unscaledD = 0;
            delta = 0;
            frameCount = 0;
            timeScale = 1;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>
    /// Scenes are built by code that the host registers; a load happens at the end of the frame.
    /// </summary>
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string pending, active = string.Empty;

        public static void Register(string name, Action build) { builders[name] = build; }

        public static void LoadScene(string sceneName) { pending = sceneName; }

        public static Scene GetActiveScene() { return new Scene { name = active }; }

        internal static void Reset()
        {
            pending = null;
            active = string.Empty;
        }

        /// <summary>
        /// Destroys the root objects not kept by DontDestroyOnLoad, builds the scene, then wakes its objects,
        /// so Awake sees the fields the builder filled.
        /// </summary>
        internal static void LoadPending()
        {
            if (pending == null)
            {
                return;
            }
            string name = pending;
            pending = null;
            Action build;
            if (!builders.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (var g in GameObject.all.ToArray())
            {
                if (!g.keep && g.transform.parent == null)
                {
                    Object.DestroyNow(g);
                }
            }
            active = name;
            PlayerLoop.suspend++;
            try
            {
                build();
            }
            finally
            {
                PlayerLoop.suspend--;
            }
            foreach (var g in GameObject.all.ToArray())
            {
                if (g.transform.parent == null)
                {
                    g.Refresh();
                }
            }
        }
    }
}
