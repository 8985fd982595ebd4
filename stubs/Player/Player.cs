// The player of the headless engine stand-in: one thread runs the frames (Start, Update,
// coroutines, invokes, LateUpdate, end-of-frame destroys), with a SynchronizationContext so that
// awaited code resumes on it, as in Unity.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.SceneManagement;

namespace UnityStub
{
    public static partial class Player
    {
        static readonly List<GameObject> all = new List<GameObject>();
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, double at)> destroys = new List<(Object, double)>();
        static List<Component> pending;
        static readonly FrameContext context = new FrameContext();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static int mainThread = -1;

        /// <summary>Seconds a frame lasts when not following the real clock (tests).</summary>
        public static float TimeStep = 0.02f;
        /// <summary>True in the start: Time follows the real clock.</summary>
        public static bool Realtime;
        /// <summary>Called every frame after Update and the coroutines (tweens, timers).</summary>
        public static event Action OnUpdate;
        public static bool QuitRequested;
        /// <summary>Counts the resets, so that libraries hooked on OnUpdate know to hook again.</summary>
        public static int Generation { get; private set; }

        class InvokeEntry { public MonoBehaviour owner; public string method; public double at; public float repeat; }

        internal static IEnumerable<GameObject> AllGameObjects() => all.Where(g => !g.destroyed).ToList();
        internal static IEnumerable<GameObject> Roots() => roots.Where(g => !g.destroyed).ToList();
        internal static void Register(GameObject go) { all.Add(go); roots.Add(go); SceneManager.Adopt(go); }
        internal static void RootChanged(GameObject go, bool isRoot)
        {
            if (isRoot) { if (!roots.Contains(go)) roots.Add(go); SceneManager.Adopt(go); }
            else roots.Remove(go);
        }

        // ---- building: messages wait until the whole hierarchy exists, as on a scene load ----
        public static void Build(Action build, bool fillFields)
        {
            var outer = pending;
            pending = new List<Component>();
            try { build(); }
            finally
            {
                var created = pending;
                pending = outer;
                if (fillFields) SerializedFields.Fill(created);
                if (outer != null) outer.AddRange(created);
                else Wake(created);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (pending != null) { pending.Add(c); return; }
            if (c.gameObject.activeInHierarchy) Wake(new List<Component> { c });
        }

        static void Wake(List<Component> list)
        {
            foreach (var c in list)
                if (!c.destroyed && !c.awoken && c.gameObject.activeInHierarchy)
                {
                    c.awoken = true;
                    Messages.Call(c, "Awake");
                    if (c is Behaviour b && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy) Messages.Call(c, "OnEnable");
                }
        }

        internal static void HierarchyActiveChanged(GameObject go, bool now)
        {
            if (pending != null && now) { foreach (var c in Hierarchy(go, true).SelectMany(g => g.components)) if (!c.awoken && !pending.Contains(c)) pending.Add(c); return; }
            foreach (var g in Hierarchy(go, false))
                foreach (var c in g.components.ToArray())
                {
                    if (c.destroyed) continue;
                    if (now)
                    {
                        if (!c.awoken) { c.awoken = true; Messages.Call(c, "Awake"); }
                        if (c is Behaviour b && b.enabled && g.activeInHierarchy) Messages.Call(c, "OnEnable");
                    }
                    else if (c.awoken && c is Behaviour b && b.enabled)
                    {
                        Messages.Call(c, "OnDisable");
                        if (c is MonoBehaviour mb) StopCoroutines(mb, null);
                    }
                }
        }

        /// <summary>The object and those of its descendants whose own active flag is on.</summary>
        static IEnumerable<GameObject> Hierarchy(GameObject go, bool includeInactive, bool root = true)
        {
            if (!includeInactive && !root && !go.active) yield break;
            yield return go;
            foreach (var ch in go.transform.children.ToArray())
                foreach (var g in Hierarchy(ch.gameObject, includeInactive, false)) yield return g;
        }

        internal static void EnabledChanged(Behaviour b, bool value) => Messages.Call(b, value ? "OnEnable" : "OnDisable");

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float t) => destroys.Add((obj, Time.timeAsDouble + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (var ch in go.transform.children.ToArray()) DestroyNow(ch.gameObject);
                bool active = go.activeInHierarchy;
                foreach (var c in go.components.ToArray()) DestroyComponent(c, active);
                go.destroyed = true;
                go.transform.parent?.children.Remove(go.transform);
                all.Remove(go);
                roots.Remove(go);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform here destroys its whole GameObject, children included;
                // Unity instead logs an error that a Transform cannot be destroyed and leaves the
                // object in place.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed) return;
            if (active && c.awoken && c is Behaviour b && b.enabled) Messages.Call(c, "OnDisable");
            if (c.awoken) Messages.Call(c, "OnDestroy");
            c.destroyed = true;
            if (c is MonoBehaviour mb) { StopCoroutines(mb, null); CancelInvoke(mb, null); }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            // On an inactive object this stub throws; Unity logs this same message as an error and
            // returns null without throwing.
            if (!owner.gameObject.activeInHierarchy)
                throw new InvalidOperationException("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
            var co = new Coroutine { owner = owner, routine = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, object which)
        {
            foreach (var co in coroutines)
                if (co.owner == (object)owner && (which == null || co.routine == which || (which is string s && co.routine.GetType().Name.Contains("<" + s + ">"))))
                    co.stopped = true;
        }

        static bool Waiting(Coroutine co)
        {
            switch (co.waiting)
            {
                case null: return false;
                case WaitForSeconds _: return Time.timeAsDouble < co.resumeAt;
                case Coroutine inner: return !inner.done && !inner.stopped;
                case AsyncOperation op: return !op.isDone;
                // A yielded Task holds the coroutine until the task completes; a Unity coroutine
                // does not recognise a Task and resumes it the next frame, as for any other
                // unrecognised yielded value.
                case Task t: return !t.IsCompleted;
                default: return false;
            }
        }

        static void Step(Coroutine co)
        {
            co.frame = Time.frameCount;
            try
            {
                while (co.stack.Count > 0 && !co.stopped)
                {
                    var top = co.stack.Peek();
                    if (!top.MoveNext()) { co.stack.Pop(); continue; }
                    var y = top.Current;
                    co.waiting = y;
                    switch (y)
                    {
                        case WaitForSeconds w: co.resumeAt = Time.timeAsDouble + w.seconds; return;
                        case WaitForEndOfFrame _: co.endOfFrame = true; return;
                        case IEnumerator e: co.stack.Push(e); co.waiting = null; continue;
                        default: return;
                    }
                }
            }
            catch (Exception e) { Debug.LogException(e); co.stopped = true; }
            if (co.stack.Count == 0) co.done = true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.stopped || co.done) continue;
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.stopped = true; continue; }
                if (co.endOfFrame != endOfFrame) continue;
                if (!endOfFrame && co.frame == Time.frameCount) continue;
                if (Waiting(co)) continue;
                co.endOfFrame = false;
                Step(co);
            }
            coroutines.RemoveAll(c => c.stopped || c.done);
        }

        // ---- invokes ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
            invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.timeAsDouble + time, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.owner == null) { invokes.Remove(i); continue; }
                if (Time.timeAsDouble < i.at) continue;
                if (i.repeat > 0) i.at += i.repeat; else invokes.Remove(i);
                if (i.owner.isActiveAndEnabled || i.repeat <= 0) Messages.Call(i.owner, i.method);
            }
        }

        // ---- the frame ----
        static double lastReal;
        public static void Frame()
        {
            EnsureContext();
            double real = clock.Elapsed.TotalSeconds;
            double dt = Realtime ? Math.Min(real - lastReal, Time.maximumDeltaTime) : TimeStep;
            if (Time.frameCount == 0 && Realtime) dt = 0.0166;
            lastReal = real;
            Time.frameCount++;
            Time.unscaledDeltaTime = (float)dt;
            Time.deltaTime = (float)(dt * Time.timeScale);
            Time.timeAsDouble += dt * Time.timeScale;
            Time.realtimeSinceStartupAsDouble += dt;

            foreach (var mb in Behaviours()) if (!mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    var r = Messages.Call(mb, "Start");
                    if (r is IEnumerator e) StartCoroutine(mb, e);
                }
            foreach (var mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled) Messages.Call(mb, "Update");
            RunCoroutines(false);
            RunInvokes();
            OnUpdate?.Invoke();
            context.Drain();
            foreach (var mb in Behaviours()) if (mb.started && mb.isActiveAndEnabled) Messages.Call(mb, "LateUpdate");
            RunCoroutines(true);
            foreach (var d in destroys.ToArray())
                if (d.at <= Time.timeAsDouble) { destroys.Remove(d); DestroyNow(d.obj); }
            SceneManager.ProcessPending();
            context.Drain();
        }

        static List<MonoBehaviour> Behaviours() =>
            all.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(m => m.awoken && !m.destroyed).ToList();

        static void EnsureContext()
        {
            if (mainThread != Environment.CurrentManagedThreadId || SynchronizationContext.Current != context)
            {
                mainThread = Environment.CurrentManagedThreadId;
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }
        internal static bool OnMainThread => mainThread == Environment.CurrentManagedThreadId;
        /// <summary>Runs an action on the frame thread at the next frame.</summary>
        public static void Post(Action a) => context.Post(_ => a(), null);

        /// <summary>Runs frames until the condition holds or the (game) seconds pass; true if it held.
        /// With time stepped fast, it also waits a quarter of them (plus two) on the wall clock, for
        /// what runs outside the frames (HTTP).</summary>
        public static bool RunUntil(Func<bool> condition, float seconds)
        {
            EnsureContext();
            double end = Time.timeAsDouble + seconds;
            var wall = Stopwatch.StartNew();
            while (!condition())
            {
                if (Time.timeAsDouble >= end && (Realtime || wall.Elapsed.TotalSeconds > seconds / 4 + 2)) return false;
                Frame();
                if (!Realtime) Thread.Sleep(1); else Thread.Sleep(15);
            }
            return true;
        }
        /// <summary>Runs frames for the (game) seconds.</summary>
        public static void Wait(float seconds)
        {
            EnsureContext();
            double end = Time.timeAsDouble + seconds;
            while (Time.timeAsDouble < end - 1e-6)
            {
                Frame();
                Thread.Sleep(Realtime ? 15 : 1);
            }
        }
        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

        /// <summary>Destroys every object and clears the player's state (between tests).</summary>
        public static void Reset()
        {
            EnsureContext();
            foreach (var r in roots.ToArray()) DestroyNow(r);
            all.Clear(); roots.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear();
            OnUpdate = null;
            Generation++;
            QuitRequested = false;
            context.Drain();
            SceneManager.ResetScenes();
        }

        sealed class FrameContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (OnMainThread) { d(state); return; }
                using var done = new ManualResetEventSlim();
                queue.Enqueue((s => { try { d(s); } finally { done.Set(); } }, state));
                done.Wait();
            }
            public override SynchronizationContext CreateCopy() => this;
            public void Drain()
            {
                int n = queue.Count;
                while (n-- > 0 && queue.TryDequeue(out var item))
                {
                    try { item.Item1(item.Item2); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}
