// Stand-in for DOTween (DG.Tweening): tweens and sequences that move their values over game time,
// driven by UnityStub.Player.OnUpdate.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;
using UnityStub;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash, INTERNAL_Zero, INTERNAL_Custom
    }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum UpdateType { Normal, Late, Fixed, Manual }
    public enum AutoPlay { None, AutoPlaySequences, AutoPlayTweeners, All }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }
    public interface IDOTweenInit { IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity); }

    public abstract class Tween
    {
        public object id;
        public object target;
        public float timeScale = 1f;
        internal TweenCallback onStart, onPlay, onPause, onUpdate, onStepComplete, onComplete, onKill, onRewind;
        internal float duration;                 // one loop
        internal int loops = 1;                  // -1: infinite
        internal LoopType loopType = LoopType.Restart;
        internal float delay;
        internal Ease ease;
        internal AnimationCurve curve;
        internal float overshoot = 1.70158f, period;
        internal bool autoKill = DOTween.defaultAutoKill, independentUpdate, relative;
        internal bool active = true, playing, complete, started, setupDone;
        internal bool locked;                    // it has begun moving: loops, delay and layout are fixed
        internal Sequence parent;
        internal int createdFrame;
        internal float total;                    // played time including the delay (top-level tweens)
        int curLoop;
        float curPos, lastE;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;
        internal float TotalDuration => delay + (loops < 0 ? duration : duration * loops);
        internal int CompletedLoops => complete ? Math.Max(loops, 0) : curLoop;
        internal float LoopPosition => curPos;

        internal abstract void Setup();
        /// <summary>Shows the state at position pos (0..duration, Yoyo already mirrored) of the given loop.</summary>
        internal abstract void Render(int loop, float pos);
        internal virtual void OnLoopStart(int loop) { }
        internal virtual void RenderZero(bool end) { }

        internal float Eased(float t01)
        {
            if (curve != null)
            {
                var keys = curve.keys;
                if (keys.Length > 0)
                {
                    float last = keys[keys.Length - 1].time;
                    return curve.Evaluate(last > 0 ? t01 * last : t01);
                }
            }
            return Easing.Evaluate(ease, t01, overshoot, period);
        }

        void RenderAt(int loop, float pos) => Render(loop, loopType == LoopType.Yoyo && (loop & 1) == 1 ? duration - pos : pos);

        /// <summary>Moves to elapsed time e (delay excluded, 0..FullDuration), crossing loops in order.</summary>
        void Seek(float e)
        {
            if (!setupDone) { if (e <= 0) return; Setup(); setupDone = true; curLoop = 0; curPos = 0; OnLoopStart(0); }
            int k = (int)Math.Floor(e / duration);
            float p = e - k * duration;
            if (loops >= 0 && k >= loops) { k = loops - 1; p = duration; }
            if (k > curLoop)
            {
                if (k - curLoop > 1000) curLoop = k - 1;
                while (curLoop < k)
                {
                    RenderAt(curLoop, duration);
                    Fire(onStepComplete);
                    curLoop++; curPos = 0;
                    OnLoopStart(curLoop);
                }
            }
            else if (k < curLoop)
            {
                RenderAt(curLoop, 0);
                curLoop = k; curPos = duration;
            }
            RenderAt(k, p);
            curPos = p;
        }

        /// <summary>Moves to time t counted from the tween's placement (its delay included); fires
        /// OnUpdate, and OnStepComplete/OnComplete when it reaches its end.</summary>
        internal void SeekTotal(float t)
        {
            float e = t - delay;
            bool wasComplete = complete, moved = false;
            if (duration <= 0)
            {
                if (e >= 0 && !complete)
                {
                    if (!setupDone) { Setup(); setupDone = true; }
                    RenderZero(true); complete = moved = true;
                }
                else if (e < 0 && complete) { RenderZero(false); complete = false; moved = true; }
            }
            else
            {
                if (loops >= 0) e = Math.Min(e, FullDuration);
                e = Math.Max(0, e);
                moved = e != lastE;
                lastE = e;
                if (moved) Seek(e);
                complete = loops >= 0 && e >= FullDuration;
            }
            if (moved) locked = true;
            if (moved && setupDone) Fire(onUpdate);
            if (complete && !wasComplete) { Fire(onStepComplete); Fire(onComplete); }
        }

        internal static void Fire(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); } catch (Exception ex) { Debug.LogException(ex); }
        }

        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        // ---- top-level play control ----
        internal void Update(float dt)
        {
            total += dt;
            if (total < delay) return;
            if (!started) { started = true; Fire(onStart); Fire(onPlay); }
            SeekTotal(loops >= 0 ? Math.Min(total, TotalDuration) : total);
            if (complete) { playing = false; if (autoKill) DoKill(); }
        }

        internal void DoComplete()
        {
            if (!active || loops < 0 || parent != null) return;
            if (!started) { started = true; Fire(onStart); }
            total = TotalDuration;
            if (!complete) SeekTotal(total);
            playing = false;
            if (autoKill) DoKill();
        }

        internal void DoKill()
        {
            if (!active) return;
            active = false; playing = false;
            if (this is Sequence s) s.KillChildren();
            Fire(onKill);
        }

        internal void DoRewind(bool includeDelay)
        {
            if (!active) return;
            if (setupDone) SeekTotal(-1);
            total = includeDelay ? 0 : delay;
            complete = false;
            if (playing) Fire(onPause);
            playing = false;
            Fire(onRewind);
        }

        internal void DoPlay()
        {
            if (!active || playing || complete || parent != null) return;
            playing = true;
            if (started) Fire(onPlay);
        }

        internal void DoPause()
        {
            if (!active || !playing) return;
            playing = false;
            Fire(onPause);
        }
    }

    public abstract class Tweener : Tween
    {
        internal bool isFrom, fromRelative;
    }

    /// <summary>A tweener over a value read and written through a getter and a setter.</summary>
    internal sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add, sub;
        readonly Func<T, int, T> times;
        internal T startValue, endValue, changeValue;
        internal Func<T, T, T> adjustEnd;         // (start, end) -> end, e.g. shortest rotation
        internal Func<T, T> snap;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, T> sub, Func<T, int, T> times)
        {
            this.getter = getter; this.setter = setter; this.endValue = endValue; this.duration = duration;
            this.lerp = lerp; this.add = add; this.sub = sub; this.times = times;
        }

        internal override void Setup()
        {
            var current = getter();
            if (isFrom)
            {
                startValue = fromRelative ? add(current, endValue) : endValue;
                endValue = current;
            }
            else
            {
                startValue = current;
                if (relative) endValue = add(current, endValue);
                if (adjustEnd != null) endValue = adjustEnd(startValue, endValue);
            }
            changeValue = sub(endValue, startValue);
        }

        internal void ApplyFromNow()
        {
            Setup(); setupDone = true;
            Set(startValue);
        }

        void Set(T v)
        {
            if (TargetGone) return;
            setter(snap != null ? snap(v) : v);
        }

        internal override void Render(int loop, float pos)
        {
            var v = lerp(startValue, endValue, duration > 0 ? Eased(pos / duration) : 1f);
            if (loopType == LoopType.Incremental && loop > 0) v = add(v, times(changeValue, loop));
            Set(v);
        }

        internal override void RenderZero(bool end) => Set(end ? endValue : startValue);
    }

    /// <summary>A tweener that adds an offset (a function of the eased time) to the value it found at start.</summary>
    internal sealed class OffsetTweener : Tweener
    {
        readonly Func<Vector3> getter;
        readonly Action<Vector3> setter;
        readonly Func<float, Vector3> offset;
        Vector3 basis;

        internal OffsetTweener(Func<Vector3> getter, Action<Vector3> setter, Func<float, Vector3> offset, float duration)
        {
            this.getter = getter; this.setter = setter; this.offset = offset; this.duration = duration;
        }
        internal override void Setup() => basis = getter();
        internal override void Render(int loop, float pos)
        {
            if (!TargetGone) setter(basis + offset(duration > 0 ? Eased(pos / duration) : 1f));
        }
        internal override void RenderZero(bool end) { if (!TargetGone) setter(basis); }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item { public float start; public Tween tween; public TweenCallback callback; public int order; }
        readonly List<Item> items = new List<Item>();
        float lastStart;
        float seqPos = -1;

        internal Sequence() { ease = Ease.Linear; }

        internal Sequence Add(float at, Tween t, TweenCallback cb)
        {
            if (locked) return this;
            if (t != null)
            {
                if (!t.active || t.parent != null || t == this) return this;
                t.parent = this;
                t.playing = false;
                if (t.loops < 0) t.loops = 1;
                DOTween.Detach(t);
            }
            items.Add(new Item { start = at, tween = t, callback = cb, order = items.Count });
            lastStart = at;
            duration = Math.Max(duration, at + (t?.TotalDuration ?? 0));
            return this;
        }
        internal float End => duration;
        internal float LastStart => lastStart;
        internal void Grow(float interval) { if (!locked) { lastStart = duration; duration += interval; } }

        internal override void Setup() { }

        internal override void OnLoopStart(int loop)
        {
            if (loop == 0 || loopType == LoopType.Yoyo) { if (loop == 0) seqPos = -1; return; }
            foreach (var it in Ordered(false)) it.tween?.SeekTotal(-1);
            seqPos = -1;
        }

        IEnumerable<Item> Ordered(bool forward) =>
            forward ? items.OrderBy(i => i.start).ThenBy(i => i.order) : items.OrderByDescending(i => i.start).ThenByDescending(i => i.order);

        internal override void Render(int loop, float pos)
        {
            float s = duration > 0 ? duration * Mathf.Clamp01(Eased(pos / duration)) : 0;
            bool forward = s >= seqPos;
            foreach (var it in Ordered(forward))
            {
                if (!active) return;
                if (it.callback != null)
                {
                    if (forward && seqPos < it.start && it.start <= s) Fire(it.callback);
                    continue;
                }
                if (it.tween.active) it.tween.SeekTotal(s - it.start);
            }
            seqPos = !forward && s <= 0 ? -1 : s;   // back at the start: callbacks at 0 fire again
        }

        internal override void RenderZero(bool end)
        {
            if (end) foreach (var it in Ordered(true)) { if (it.callback != null) Fire(it.callback); else it.tween.SeekTotal(0); }
            else foreach (var it in Ordered(false)) it.tween?.SeekTotal(-1);
        }

        internal void KillChildren()
        {
            foreach (var it in items) if (it.tween != null) { it.tween.active = false; if (it.tween is Sequence s) s.KillChildren(); }
        }
    }

    public static class DOTween
    {
        public static AutoPlay defaultAutoPlay = AutoPlay.All;
        public static bool defaultAutoKill = true;
        public static Ease defaultEaseType = Ease.OutQuad;
        public static LoopType defaultLoopType = LoopType.Restart;
        public static float defaultEaseOvershootOrAmplitude = 1.70158f;
        public static float defaultEasePeriod;
        public static bool defaultTimeScaleIndependent;
        /// <summary>
        /// Only stored here: the target-gone check in Tick and the exception catch around each
        /// update run whatever this flag says, and nothing else reads it, unlike DOTween, where
        /// safe mode decides whether such errors are caught.
        /// </summary>
        public static bool useSafeMode = true;
        /// <summary>
        /// Only stored in this stub; nothing here reads it to filter log output, unlike DOTween,
        /// where it sets how much the library logs.
        /// </summary>
        public static LogBehaviour logBehaviour = LogBehaviour.ErrorsOnly;
        public static float timeScale = 1f;

        static readonly List<Tween> tweens = new List<Tween>();
        static bool subscribed;

        /// <summary>
        /// SetCapacity ignores both capacities and returns the same object; DOTween uses them to
        /// preallocate its tweener and sequence pools.
        /// </summary>
        sealed class InitResult : IDOTweenInit { public IDOTweenInit SetCapacity(int t, int s) => this; }
        /// <summary>
        /// recycleAllByDefault is ignored here, and no tween is ever pooled; in DOTween it sets
        /// whether tweens are recycled by default.
        /// </summary>
        public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
        {
            if (useSafeMode.HasValue) DOTween.useSafeMode = useSafeMode.Value;
            if (logBehaviour.HasValue) DOTween.logBehaviour = logBehaviour.Value;
            return new InitResult();
        }

        internal static T Register<T>(T t) where T : Tween
        {
            if (!LibraryFrameHook.Ensure(Tick, ref subscribed)) lock (tweens) tweens.Clear();
            t.createdFrame = Time.frameCount;
            t.loopType = defaultLoopType;
            t.independentUpdate = defaultTimeScaleIndependent;
            t.overshoot = defaultEaseOvershootOrAmplitude;
            t.period = defaultEasePeriod;
            if (!(t is Sequence)) t.ease = defaultEaseType;
            t.playing = defaultAutoPlay == AutoPlay.All || (t is Sequence ? defaultAutoPlay == AutoPlay.AutoPlaySequences : defaultAutoPlay == AutoPlay.AutoPlayTweeners);
            lock (tweens) tweens.Add(t);
            return t;
        }

        internal static void Detach(Tween t) { lock (tweens) tweens.Remove(t); }

        static List<Tween> Snapshot() { lock (tweens) return tweens.ToList(); }

        static void Tick()
        {
            foreach (var t in Snapshot())
            {
                if (!t.active || t.parent != null || !t.playing) continue;
                if (t.createdFrame == Time.frameCount) continue;
                if (t.TargetGone) { t.DoKill(); continue; }
                float dt = (t.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * t.timeScale * timeScale;
                try { t.Update(dt); }
                catch (Exception e) { Debug.LogException(e); t.DoKill(); }
            }
            lock (tweens) tweens.RemoveAll(t => !t.active);
        }

        internal static TweenerCore<T> To<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, T> sub, Func<T, int, T> times) =>
            Register(new TweenerCore<T>(getter, setter, endValue, duration, lerp, add, sub, times));

        internal static TweenerCore<float> Float(DOGetter<float> g, DOSetter<float> s, float end, float d) =>
            To(g, s, end, d, (a, b, t) => a + (b - a) * t, (a, b) => a + b, (a, b) => a - b, (a, n) => a * n);
        internal static TweenerCore<Vector2> Vec2(DOGetter<Vector2> g, DOSetter<Vector2> s, Vector2 end, float d) =>
            To(g, s, end, d, Vector2.LerpUnclamped, (a, b) => a + b, (a, b) => a - b, (a, n) => a * n);
        internal static TweenerCore<Vector3> Vec3(DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 end, float d) =>
            To(g, s, end, d, Vector3.LerpUnclamped, (a, b) => a + b, (a, b) => a - b, (a, n) => a * n);

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) => Float(getter, setter, endValue, duration);
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            To(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * (double)t), (a, b) => a + b, (a, b) => a - b, (a, n) => a * n);
        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) => Vec2(getter, setter, endValue, duration);
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) => Vec3(getter, setter, endValue, duration);
        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            To(getter, setter, endValue, duration, Color.LerpUnclamped, (a, b) => a + b, (a, b) => a - b, (a, n) => a * n);

        public static Sequence Sequence() => Register(new Sequence());

        static int KillWhere(Func<Tween, bool> match, bool complete)
        {
            int n = 0;
            foreach (var t in Snapshot())
                if (t.active && t.parent == null && match(t))
                {
                    n++;
                    if (complete) t.DoComplete();
                    t.DoKill();
                }
            lock (tweens) tweens.RemoveAll(t => !t.active);
            return n;
        }
        static bool Is(Tween t, object targetOrId) => targetOrId != null && (ReferenceEquals(t.target, targetOrId) || Equals(t.id, targetOrId));

        public static int Kill(object targetOrId, bool complete = false) => KillWhere(t => Is(t, targetOrId), complete);
        public static int KillAll(bool complete = false) => KillWhere(t => true, complete);
        /// <summary>
        /// The destroy flag is ignored in this stub, unlike DOTween, where true also destroys the
        /// library's own engine object. Tweens are deactivated without firing OnKill.
        /// </summary>
        public static void Clear(bool destroy = false)
        {
            foreach (var t in Snapshot()) { t.active = false; t.playing = false; if (t is Sequence s) s.KillChildren(); }
            lock (tweens) tweens.Clear();
        }
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false) =>
            Snapshot().Any(t => t.active && t.parent == null && Is(t, targetOrId) && (!alsoCheckIfIsPlaying || t.playing));
        public static int TotalPlayingTweens() => Snapshot().Count(t => t.active && t.playing);
        /// <summary>
        /// withCallbacks is ignored here, unlike DOTween, where it decides whether a Sequence's
        /// internal callbacks fire while it jumps to its end.
        /// </summary>
        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            int n = 0;
            foreach (var t in Snapshot()) if (t.active && t.parent == null && Is(t, targetOrId)) { n++; t.DoComplete(); }
            return n;
        }
        public static int Pause(object targetOrId) { int n = 0; foreach (var t in Snapshot()) if (t.active && Is(t, targetOrId)) { n++; t.DoPause(); } return n; }
        public static int Play(object targetOrId) { int n = 0; foreach (var t in Snapshot()) if (t.active && Is(t, targetOrId)) { n++; t.DoPlay(); } return n; }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var s = DOTween.Sequence();
            s.Grow(delay);
            s.independentUpdate = ignoreTimeScale;
            s.onStepComplete = callback;
            return s;
        }
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float v = from;
            return DOTween.Float(() => v, x => { v = x; onVirtualUpdate?.Invoke(x); }, to, duration);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) { t.ease = ease; t.curve = null; }
            return t;
        }
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            if (t != null) { t.ease = ease; t.curve = null; t.overshoot = overshoot; }
            return t;
        }
        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
        {
            if (t != null) { t.ease = ease; t.curve = null; t.overshoot = amplitude; t.period = period; }
            return t;
        }
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t != null && animCurve != null) { t.curve = animCurve; t.ease = Ease.INTERNAL_Custom; }
            return t;
        }
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && !t.locked) t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
            return t;
        }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && !t.locked) { t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops; t.loopType = loopType; }
            return t;
        }
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && !t.locked) t.delay = Math.Max(0, delay);
            return t;
        }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null) t.independentUpdate = isIndependentUpdate;
            return t;
        }
        /// <summary>
        /// The update type is dropped, so every tween still advances in the single per-frame tick;
        /// DOTween moves Late, Fixed and Manual tweens in their own loops.
        /// </summary>
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        {
            if (t != null) t.independentUpdate = isIndependentUpdate;
            return t;
        }
        public static T SetId<T>(this T t, object id) where T : Tween { if (t != null) t.id = id; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { if (t != null) t.target = target; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { if (t != null && !t.locked) t.relative = isRelative; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { if (t != null) t.autoKill = autoKillOnCompletion; return t; }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStart = action; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onPlay = action; return t; }
        public static T OnPause<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onPause = action; return t; }
        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onRewind = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onKill = action; return t; }

        /// <summary>Makes the tween go from the given value to the current one; the target jumps there now.</summary>
        public static T From<T>(this T t, bool isRelative = false) where T : Tweener
        {
            if (t == null || t.setupDone || t.locked) return t;
            t.isFrom = true; t.fromRelative = isRelative;
            switch ((Tween)t)
            {
                case TweenerCore<float> f: f.ApplyFromNow(); break;
                case TweenerCore<int> i: i.ApplyFromNow(); break;
                case TweenerCore<Vector2> v2: v2.ApplyFromNow(); break;
                case TweenerCore<Vector3> v3: v3.ApplyFromNow(); break;
                case TweenerCore<Color> c: c.ApplyFromNow(); break;
            }
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t) => s?.Add(s.End, t, null);
        public static Sequence Join(this Sequence s, Tween t) => s?.Add(s.LastStart, t, null);
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) => s?.Add(atPosition, t, null);
        public static Sequence AppendInterval(this Sequence s, float interval) { s?.Grow(interval); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) => s?.Add(s.End, null, callback);
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) => s?.Add(atPosition, null, callback);
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.parent != null) return;
            if (complete) t.DoComplete();
            t.DoKill();
        }
        public static void Complete(this Tween t) => t?.DoComplete();
        /// <summary>
        /// withCallbacks is ignored, as in the static Complete above.
        /// </summary>
        public static void Complete(this Tween t, bool withCallbacks) => t?.DoComplete();
        public static T Play<T>(this T t) where T : Tween { t?.DoPlay(); return t; }
        public static T Pause<T>(this T t) where T : Tween { t?.DoPause(); return t; }
        public static void TogglePause(this Tween t) { if (t == null) return; if (t.playing) t.DoPause(); else t.DoPlay(); }
        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1)
        {
            if (t == null || !t.active || t.parent != null) return;
            if (changeDelayTo >= 0) t.delay = changeDelayTo;
            t.DoRewind(includeDelay);
            t.playing = true;
            Tween.Fire(t.onPlay);
        }
        public static void Rewind(this Tween t, bool includeDelay = true) { if (t != null && t.parent == null) t.DoRewind(includeDelay); }
        public static bool IsActive(this Tween t) => t != null && t.active;
        public static bool IsPlaying(this Tween t) => t != null && t.active && t.playing;
        public static bool IsComplete(this Tween t) => t != null && t.active && t.complete;
        public static float Duration(this Tween t, bool includeLoops = true) =>
            t == null ? 0 : includeLoops ? (t.loops < 0 ? float.PositiveInfinity : t.duration * t.loops) : t.duration;
        public static float Elapsed(this Tween t, bool includeLoops = true)
        {
            if (t == null) return 0;
            if (t.complete) return includeLoops ? t.FullDuration : t.duration;
            return includeLoops ? t.CompletedLoops * t.duration + t.LoopPosition : t.LoopPosition;
        }
        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
        {
            if (t == null) return 0;
            float d = t.Duration(includeLoops);
            if (float.IsInfinity(d)) d = t.duration;
            return d > 0 ? Mathf.Clamp01(t.Elapsed(includeLoops) / d) : (t.complete ? 1 : 0);
        }
        public static int CompletedLoops(this Tween t) => t?.CompletedLoops ?? 0;
        public static int Loops(this Tween t) => t?.loops ?? 0;

        sealed class WaitCompletion : CustomYieldInstruction
        {
            readonly Tween t;
            public WaitCompletion(Tween t) { this.t = t; }
            public override bool keepWaiting => t != null && t.active && !t.complete;
        }
        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new WaitCompletion(t);
    }

    public static class ShortcutExtensions
    {
        static Func<Vector3, Vector3> Snap3(bool snapping) => snapping ? v => new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : (Func<Vector3, Vector3>)null;
        static Func<float, float> Snap1(bool snapping) => snapping ? v => Mathf.Round(v) : (Func<float, float>)null;

        static T On<T>(T tween, object target) where T : Tween { tween.target = target; return tween; }

        // ---- Transform ----
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            var t = DOTween.Vec3(() => target.position, v => target.position = v, endValue, duration);
            t.snap = Snap3(snapping);
            return On(t, target);
        }
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            var t = DOTween.Vec3(() => target.localPosition, v => target.localPosition = v, endValue, duration);
            t.snap = Snap3(snapping);
            return On(t, target);
        }
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            var t = DOTween.Float(() => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration);
            t.snap = Snap1(snapping);
            return On(t, target);
        }
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            On(DOTween.Vec3(() => target.localScale, v => target.localScale = v, endValue, duration), target);
        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        static Tweener Rotate(Transform target, Vector3 endValue, float duration, RotateMode mode, bool local)
        {
            DOGetter<Vector3> get = local ? () => target.localEulerAngles : () => target.eulerAngles;
            DOSetter<Vector3> set = local ? v => target.localRotation = Quaternion.Euler(v) : v => target.rotation = Quaternion.Euler(v);
            var t = DOTween.Vec3(get, set, endValue, duration);
            switch (mode)
            {
                case RotateMode.Fast:
                    t.adjustEnd = (s, e) => new Vector3(s.x + Mathf.DeltaAngle(s.x, e.x), s.y + Mathf.DeltaAngle(s.y, e.y), s.z + Mathf.DeltaAngle(s.z, e.z));
                    break;
                // Both add modes only make this a relative Euler-angle tween here; DOTween adds
                // the rotation around world or local axes through quaternions. FastBeyond360 gets
                // no end adjustment.
                case RotateMode.WorldAxisAdd:
                case RotateMode.LocalAxisAdd:
                    t.relative = true;
                    break;
            }
            return On(t, target);
        }
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) => Rotate(target, endValue, duration, mode, false);
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) => Rotate(target, endValue, duration, mode, true);

        /// <summary>Offset of a punch at eased time t: `vibrato` swings that fade out; elasticity scales the swings back past the start.</summary>
        static Func<float, Vector3> Punch(Vector3 punch, int vibrato, float elasticity) => t =>
        {
            if (t >= 1f) return Vector3.zero;
            float wave = Mathf.Sin(t * Math.Max(1, vibrato) * Mathf.PI);
            if (wave < 0) wave *= Mathf.Clamp01(elasticity);
            return punch * (wave * (1f - t));
        };
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
        {
            var t = DOTween.Register(new OffsetTweener(() => target.localPosition, v => target.localPosition = snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v, Punch(punch, vibrato, elasticity), duration));
            return On(t, target);
        }
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
            On(DOTween.Register(new OffsetTweener(() => target.localScale, v => target.localScale = v, Punch(punch, vibrato, elasticity), duration)), target);

        /// <summary>Random offsets within `strength`, about `vibrato` per second, fading out, back to zero at the end.</summary>
        static Func<float, Vector3> Shake(float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
        {
            int n = Math.Max(2, (int)Math.Round(Math.Max(1, vibrato) * duration));
            var points = new Vector3[n + 1];   // points[0] and points[n] stay zero
            var dir = UnityEngine.Random.onUnitSphere;
            for (int i = 1; i < n; i++)
            {
                float fade = fadeOut ? 1f - (float)(i - 1) / n : 1f;
                dir = Vector3.LerpUnclamped(-dir, UnityEngine.Random.onUnitSphere, Mathf.Clamp01(randomness / 180f)).normalized;
                points[i] = new Vector3(dir.x * strength.x, dir.y * strength.y, dir.z * strength.z) * fade;
            }
            return t =>
            {
                float x = Mathf.Clamp01(t) * n;
                int i = Math.Min((int)x, n - 1);
                return Vector3.LerpUnclamped(points[i], points[i + 1], x - i);
            };
        }
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            var t = DOTween.Register(new OffsetTweener(() => target.localPosition, v => target.localPosition = snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v, Shake(duration, strength, vibrato, randomness, fadeOut), duration));
            t.ease = Ease.Linear;
            return On(t, target);
        }
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) =>
            DOShakePosition(target, duration, new Vector3(strength, strength, strength), vibrato, randomness, snapping, fadeOut);

        // ---- RectTransform ----
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            var t = DOTween.Vec2(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);
            if (snapping) t.snap = v => new Vector2(Mathf.Round(v.x), Mathf.Round(v.y));
            return On(t, target);
        }
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            var t = DOTween.Float(() => target.anchoredPosition.y, y => { var p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration);
            t.snap = Snap1(snapping);
            return On(t, target);
        }

        // ---- UI ----
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            On(DOTween.Float(() => target.alpha, a => target.alpha = a, endValue, duration), target);
        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            On(DOTween.Float(() => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration), target);
        public static Tweener DOFillAmount(this Image target, float endValue, float duration) =>
            On(DOTween.Float(() => target.fillAmount, f => target.fillAmount = f, Mathf.Clamp01(endValue), duration), target);
        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            var t = DOTween.Float(() => target.value, v => target.value = v, endValue, duration);
            t.snap = Snap1(snapping);
            return On(t, target);
        }

        // ---- killing by target ----
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }

    /// <summary>The easing curves (Robert Penner's equations); t in 0..1.</summary>
    internal static class Easing
    {
        const float HalfPi = Mathf.PI / 2f;

        internal static float Evaluate(Ease ease, float t, float overshoot, float period)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - Mathf.Cos(t * HalfPi);
                case Ease.OutSine: return Mathf.Sin(t * HalfPi);
                case Ease.InOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: { float u = t - 1f; return u * u * u + 1f; }
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f + 4f * (t - 1f) * (t - 1f) * (t - 1f);
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: { float u = t - 1f; return 1f - u * u * u * u; }
                case Ease.InOutQuart: { if (t < 0.5f) return 8f * t * t * t * t; float u = t - 1f; return 1f - 8f * u * u * u * u; }
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: { float u = t - 1f; return 1f + u * u * u * u * u; }
                case Ease.InOutQuint: { if (t < 0.5f) return 16f * t * t * t * t * t; float u = t - 1f; return 1f + 16f * u * u * u * u * u; }
                case Ease.InExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
                case Ease.InOutExpo:
                    if (t <= 0f) return 0f;
                    if (t >= 1f) return 1f;
                    return t < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 1f - 0.5f * Mathf.Pow(2f, -20f * t + 10f);
                case Ease.InCirc: return 1f - Mathf.Sqrt(1f - t * t);
                case Ease.OutCirc: { float u = t - 1f; return Mathf.Sqrt(1f - u * u); }
                case Ease.InOutCirc:
                    return t < 0.5f ? 0.5f * (1f - Mathf.Sqrt(1f - 4f * t * t)) : 0.5f * (Mathf.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
                case Ease.InElastic: return 1f - Elastic(1f - t, overshoot, period);
                case Ease.OutElastic: return Elastic(t, overshoot, period);
                case Ease.InOutElastic:
                    return t < 0.5f ? 0.5f * (1f - Elastic(1f - 2f * t, overshoot, period)) : 0.5f * (1f + Elastic(2f * t - 1f, overshoot, period));
                case Ease.InBack: return t * t * ((overshoot + 1f) * t - overshoot);
                case Ease.OutBack: { float u = t - 1f; return u * u * ((overshoot + 1f) * u + overshoot) + 1f; }
                case Ease.InOutBack:
                    {
                        float s = overshoot * 1.525f;
                        if (t < 0.5f) { float u = 2f * t; return 0.5f * (u * u * ((s + 1f) * u - s)); }
                        float v = 2f * t - 2f; return 0.5f * (v * v * ((s + 1f) * v + s) + 2f);
                    }
                case Ease.InBounce: return 1f - Bounce(1f - t);
                case Ease.OutBounce: return Bounce(t);
                case Ease.InOutBounce: return t < 0.5f ? 0.5f * (1f - Bounce(1f - 2f * t)) : 0.5f * Bounce(2f * t - 1f) + 0.5f;
                case Ease.INTERNAL_Zero: return 1f;
                // The Flash eases fall back to linear in this stub, unlike DOTween, where they
                // make the value flash back and forth.
                case Ease.Flash: case Ease.InFlash: case Ease.OutFlash: case Ease.InOutFlash: return t;
                case Ease.Unset: return Evaluate(DOTween.defaultEaseType == Ease.Unset ? Ease.OutQuad : DOTween.defaultEaseType, t, overshoot, period);
                default: return t;
            }
        }

        /// <summary>Out-elastic; amplitude below 1 counts as 1, a period of 0 as 0.3.</summary>
        static float Elastic(float t, float amplitude, float period)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            float p = period > 0 ? period : 0.3f;
            float a = Math.Max(1f, amplitude);
            float s = p / (2f * Mathf.PI) * Mathf.Asin(1f / a);
            return a * Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - s) * (2f * Mathf.PI) / p) + 1f;
        }

        static float Bounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d; return n * t * t + 0.984375f;
        }
    }
}
