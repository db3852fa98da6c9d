// Stand-in for the engine's player loop, Time and coroutines (the engine is not on this machine): frames of fixed game time, messages by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        // Kept in double so frames of 0.05 s add up without drift.
        internal static double timeD, unscaledTimeD;

        public static float time { get { return (float)timeD; } }
        public static float unscaledTime { get { return (float)unscaledTimeD; } }
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get { return PlayerLoop.FrameTime * timeScale; } }
        public static float unscaledDeltaTime { get { return PlayerLoop.FrameTime; } }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        bool done, endOfFrame, realtime;
        int yieldFrame;
        double resumeAt;
        Coroutine child;
        readonly List<Coroutine> waiters = new List<Coroutine>();

        Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        // Runs to the first yield at once.
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            running.Add(c);
            c.Step();
            return c;
        }

        internal void Stop()
        {
            done = true;
            running.Remove(this);
        }

        void Step()
        {
            if (done)
                return;
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (done)
                return;
            if (!more)
            {
                Stop();
                foreach (Coroutine waiter in waiters.ToArray())
                    if (waiter.child == this)
                    {
                        waiter.child = null;
                        waiter.Step();
                    }
                return;
            }
            object current = routine.Current;
            yieldFrame = Time.frameCount;
            endOfFrame = current is WaitForEndOfFrame;
            realtime = current is WaitForSecondsRealtime;
            resumeAt = current is WaitForSeconds w ? Time.timeD + w.seconds : current is WaitForSecondsRealtime r ? Time.unscaledTimeD + r.seconds : 0;
            if (current is IEnumerator nested)
                current = owner.StartCoroutine(nested);
            child = current as Coroutine;
            if (child != null && !child.done)
                child.waiters.Add(this);
            else
                child = null;
        }

        // Resumes the coroutines whose wait is over: the frame's own ones, or those waiting for its end.
        internal static void Resume(bool atEndOfFrame)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done || c.child != null || c.endOfFrame != atEndOfFrame)
                    continue;
                if (!atEndOfFrame && (c.yieldFrame == Time.frameCount || (c.realtime ? Time.unscaledTimeD : Time.timeD) < c.resumeAt - 1e-6))
                    continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                    c.Stop();
                else
                    c.Step();
            }
        }
    }

    /// <summary>
    /// The host's player loop (not in the engine): one Frame() runs Start, Update, coroutines, LateUpdate and the
    /// end-of-frame destroys, then advances the game time by FrameTime.
    /// </summary>
    public static class PlayerLoop
    {
        public const float FrameTime = 0.05f;

        public static bool QuitRequested;

        // Behaviours in the order they were last enabled, created ones not yet enabled in creation order (destroyed ones are dropped each frame).
        internal static readonly List<Component> live = new List<Component>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        // Behaviours enabled since the current Update or LateUpdate pass began: they run from the next pass.
        static readonly HashSet<Component> enabledInPass = new HashSet<Component>();

        public static void Frame()
        {
            live.RemoveAll(c => c.destroyed);
            Input.BeginFrame();
            for (bool more = true; more; )
            {
                more = false;
                foreach (Component c in live.ToArray())
                    if (!c.started && c.awoken && Runs(c))
                    {
                        c.started = more = true;
                        object result = Call(c, "Start");
                        if (result is IEnumerator routine)
                            ((MonoBehaviour)c).StartCoroutine(routine);
                    }
            }
            CallAll("Update");
            Coroutine.Resume(false);
            CallAll("LateUpdate");
            Coroutine.Resume(true);
            Object[] doomed = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (Object o in doomed)
                Object.DestroyImmediate(o);
            Input.EndFrame();
            Time.frameCount++;
            Time.timeD += 0.05 * Time.timeScale;
            Time.unscaledTimeD += 0.05;
        }

        // Runs frames for that much game time (unscaled).
        public static void Run(float seconds)
        {
            for (int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4); frames > 0; frames--)
                Frame();
        }

        // Drops every object at once, without messages, and resets time, input and the engine's static state.
        public static void Reset()
        {
            foreach (GameObject root in GameObject.roots.ToArray())
                foreach (Component c in root.GetComponentsInChildren<Component>(true))
                {
                    c.destroyed = true;
                    c.gameObject.destroyed = true;
                }
            GameObject.roots.Clear();
            live.Clear();
            enabledInPass.Clear();
            destroyQueue.Clear();
            Coroutine.running.Clear();
            Time.timeD = Time.unscaledTimeD = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            Input.Reset();
            QuitRequested = false;
            Application.lastOpenedURL = null;
            Screen.SetResolution(1920, 1080, true);
            Debug.errors.Clear();
            ConsoleFront.Reset();
        }

        static bool Runs(Component c) { return !c.destroyed && c.IsEnabled && c.gameObject.activeInHierarchy; }

        static void CallAll(string message)
        {
            enabledInPass.Clear();
            foreach (Component c in live.ToArray())
                if (c.started && Runs(c) && !enabledInPass.Contains(c))
                    Call(c, message);
        }

        // Awake the first time, then OnEnable if the component is enabled.
        internal static void Activate(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (!c.enableCalled && Runs(c))
            {
                c.enableCalled = true;
                // As in the engine, an enabled behaviour joins the end of the update order (a popup after the screen it opens over).
                if (live.Remove(c))
                {
                    live.Add(c);
                    enabledInPass.Add(c);
                }
                Send(c, "OnEnable");
            }
        }

        // The object's hierarchy became active (Awake/OnEnable) or inactive (OnDisable; coroutines stop).
        internal static void ActiveChanged(GameObject go, bool active)
        {
            List<GameObject> objects = new List<GameObject>();
            Collect(go, objects);
            foreach (GameObject o in objects)
                foreach (Component c in o.components.ToArray())
                {
                    if (active)
                    {
                        if (!c.destroyed && o.activeInHierarchy)
                            Activate(c);
                        continue;
                    }
                    if (c is MonoBehaviour mb)
                        mb.StopAllCoroutines();
                    if (c.enableCalled)
                    {
                        c.enableCalled = false;
                        Send(c, "OnDisable");
                    }
                }
        }

        static void Collect(GameObject go, List<GameObject> objects)
        {
            objects.Add(go);
            foreach (Transform child in go.transform.children)
                if (child.gameObject.activeSelf)
                    Collect(child.gameObject, objects);
        }

        #region Messages
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();

        // Methods of that name, most derived first (private ones and those of base types too).
        static MethodInfo[] Find(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo[] found))
            {
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                            list.Add(m);
                methods[(type, name)] = found = list.ToArray();
            }
            return found;
        }

        static object Call(object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
            return m == null ? null : Invoke(target, m, null);
        }

        internal static bool Send(object target, string name) { return Send(target, name, null, false); }

        // Calls the method by name; given an argument, a one-parameter method taking it is preferred. Exceptions are logged.
        internal static bool Send(object target, string name, object value, bool withValue)
        {
            MethodInfo[] found = Find(target.GetType(), name);
            MethodInfo none = found.FirstOrDefault(x => x.GetParameters().Length == 0);
            MethodInfo one = !withValue ? null : found.FirstOrDefault(x => x.GetParameters().Length == 1
                && (value == null ? !x.GetParameters()[0].ParameterType.IsValueType : x.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
            MethodInfo m = value == null ? none ?? one : one ?? none;
            if (m == null)
                return false;
            Invoke(target, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            return true;
        }

        static object Invoke(object target, MethodInfo m, object[] args)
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
        #endregion
    }
}
