// The stand-in's own loop (no Unity name): it ticks the live game objects as the engine's player loop
// would, runs coroutines and timers, and carries out deferred destroys. Tests and the example step it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class World
    {
        static readonly List<GameObject> live = new List<GameObject>();
        static readonly HashSet<Component> started = new HashSet<Component>(ReferenceEqualityComparer.Instance);
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(float time, Object obj)> timedDestroys = new List<(float, Object)>();
        static readonly List<(float time, Action action)> timers = new List<(float, Action)>();
        static readonly List<CoroutineRun> coroutines = new List<CoroutineRun>();
        public static string sceneName = "";
        public const float FixedStep = 1f / 60f;

        /// <summary>The live (non-template) game objects.</summary>
        public static IReadOnlyList<GameObject> Live => live.Where(g => g).ToList();
        internal static void Register(GameObject g) { if (!g.isTemplateObject && !live.Contains(g)) live.Add(g); }
        internal static void Unregister(GameObject g) => live.Remove(g);

        public static void DestroyLater(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }
        public static void DestroyAt(Object o, float t) => timedDestroys.Add((t, o));
        /// <summary>Runs the action once the world's time reaches now + delay.</summary>
        public static void After(float delay, Action action) => timers.Add((Time.time + delay, action));

        /// <summary>Empties the world between tests: objects, coroutines, timers, the clock.</summary>
        public static void Reset()
        {
            foreach (GameObject g in live.ToList()) if (g) g.DestroyNow();
            live.Clear(); started.Clear(); destroyQueue.Clear(); timedDestroys.Clear(); timers.Clear(); coroutines.Clear();
            Time.Reset();
            UnityEngine.Random.InitState(1);
            UnityEngine.Networking.NetworkServer.Reset();
        }

        /// <summary>Advances the world by one fixed step.</summary>
        public static void Step() => Step(FixedStep);
        public static void Step(float dt)
        {
            // Time.timeScale is never applied: deltaTime becomes dt as given, unlike Unity, which
            // scales deltaTime by timeScale.
            Time.Advance(dt);
            List<Component> components = live.Where(g => g && g.activeInHierarchy).SelectMany(g => g.GetComponents<Component>()).ToList();
            foreach (Component c in components)
                if (c is Behaviour b && b.enabled && c && started.Add(c)) Messages.Send(c, "Start");
            // FixedUpdate is sent exactly once per step whatever dt is, unlike Unity, which runs
            // it zero or more times a frame by fixedDeltaTime.
            foreach (Component c in components) if (Runs(c)) Messages.Send(c, "FixedUpdate");
            foreach (Component c in components) if (Runs(c)) Messages.Send(c, "Update");
            // A coroutine that yields null, WaitForFixedUpdate or WaitForEndOfFrame resumes here
            // on the next step, after Update. Unity resumes the latter two after physics and at
            // the end of the frame.
            foreach (CoroutineRun run in coroutines.ToList()) run.Tick();
            coroutines.RemoveAll(r => r.done);
            foreach (var t in timers.Where(t => t.time <= Time.time).ToList()) { timers.Remove(t); t.action(); }
            foreach (Component c in components) if (Runs(c)) Messages.Send(c, "LateUpdate");
            foreach (var t in timedDestroys.Where(t => t.time <= Time.time).ToList()) { timedDestroys.Remove(t); DestroyLater(t.obj); }
            foreach (Object o in destroyQueue.ToList()) if (o) o.DestroyNowInternal();
            destroyQueue.Clear();
        }
        static bool Runs(Component c) => c && c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy;

        /// <summary>Steps the world for the given number of seconds.</summary>
        public static void Run(float seconds)
        {
            for (float t = 0f; t < seconds - 1e-5f; t += FixedStep) Step();
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var run = new CoroutineRun { owner = owner, handle = new Coroutine() };
            run.stack.Push(routine);
            run.Tick();
            if (!run.done) coroutines.Add(run);
            return run.handle;
        }
        internal static void StopCoroutine(Coroutine c) => coroutines.RemoveAll(r => r.handle == c);
        internal static void StopCoroutine(IEnumerator e) => coroutines.RemoveAll(r => r.stack.Contains(e));
        internal static void StopAllCoroutines(MonoBehaviour owner) => coroutines.RemoveAll(r => r.owner == (object)owner);

        class CoroutineRun
        {
            public MonoBehaviour owner;
            public Coroutine handle;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public bool done;

            public void Tick()
            {
                if (!owner) { done = true; return; }
                while (stack.Count > 0)
                {
                    IEnumerator top = stack.Peek();
                    if (top is CustomYieldInstruction wait) { if (wait.keepWaiting) return; stack.Pop(); continue; }
                    if (!top.MoveNext()) { stack.Pop(); continue; }
                    object current = top.Current;
                    if (current is IEnumerator nested) { stack.Push(nested); continue; }
                    if (current is Coroutine other) { stack.Push(new WaitUntil(() => !coroutines.Any(r => r.handle == other && !r.done))); return; }
                    return;
                }
                done = true;
            }
        }
    }

    /// <summary>Calls Unity's message methods (Awake, Start, Update...) by name, public or not.</summary>
    public static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
        public static void Send(object target, string method)
        {
            Type type = target.GetType();
            if (!cache.TryGetValue((type, method), out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                cache[(type, method)] = m;
            }
            if (m == null) return;
            // The return value is dropped, and calling an iterator method does not run its body,
            // so a Start that returns IEnumerator never runs here, unlike Unity, which starts it
            // as a coroutine.
            try { m.Invoke(target, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }
    }
}

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float fixedTime => time;
        public static float unscaledTime => time;
        public static float deltaTime { get; private set; } = StandIn.World.FixedStep;
        /// <summary>
        /// World.Step ignores fixedDeltaTime and always steps by FixedStep. Both default to 1/60
        /// here, unlike Unity's default of 0.02.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = StandIn.World.FixedStep;
        public static float unscaledDeltaTime => deltaTime;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        internal static void Advance(float dt) { time += dt; deltaTime = dt; frameCount++; }
        internal static void Reset() { time = 0f; deltaTime = StandIn.World.FixedStep; frameCount = 0; }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitForSeconds : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSeconds(float seconds) { until = Time.time + seconds; }
        public override bool keepWaiting => Time.time < until - 1e-5f;
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float seconds) { until = Time.time + seconds; }
        public override bool keepWaiting => Time.time < until - 1e-5f;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public static class Debug
    {
        public static readonly List<string> logged = new List<string>();
        public static void Log(object message) { logged.Add(message?.ToString()); Console.WriteLine(message); }
        public static void LogWarning(object message) => Log("[Warning] " + message);
        public static void LogError(object message) => Log("[Error] " + message);
        public static void LogException(Exception e) => Log("[Exception] " + e);
        public static void DrawLine(Vector3 a, Vector3 b, Color c, float d) { }
        public static void DrawRay(Vector3 a, Vector3 b, Color c, float d) { }
    }
}
