// Stand-in for Unity's animation and particle components (Animator, Animation, AnimationClip,
// AnimationCurve, ParticleSystem): they keep their parameters and play for their length in game
// time; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        internal double start;
        internal float offset, stateSpeed, stateLength;
        public bool IsName(string name) => !string.IsNullOrEmpty(stateName) && (name == stateName || name.EndsWith("." + stateName) && !name.StartsWith("."));
        public float length => stateLength;
        public float normalizedTime => stateName == null ? 0f : offset + (float)((Time.timeAsDouble - start) * stateSpeed / stateLength);
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public bool applyRootMotion;
        public float speed = 1f;

        // Runtime state: readonly, so that a copy made by Instantiate starts afresh as in Unity.
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        readonly AnimatorStateInfo[] current = new AnimatorStateInfo[1];
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();

        /// <summary>A stable 32-bit hash of the name (FNV-1a), the id the by-id setters take.</summary>
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name) { h ^= c; h *= 16777619; }
            lock (names) names[(int)h] = name;
            return (int)h;
        }
        static string NameOf(int id) { lock (names) return names.TryGetValue(id, out var n) ? n : id.ToString(); }

        void Log(string what) => Debug.Log("[animator] " + name + ": " + what);

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        /// <summary>
        /// A trigger stays set until ResetTrigger or Rebind, whereas Unity clears it once a
        /// transition consumes it. Any id is also accepted here, where Unity warns that the
        /// controller has no such parameter.
        /// </summary>
        public void SetTrigger(int id) { parameters[id] = true; Log("trigger " + NameOf(id)); }
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => parameters[id] = false;
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => parameters[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => parameters.TryGetValue(id, out var v) && v is bool b && b;
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => parameters[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => parameters.TryGetValue(id, out var v) ? Convert.ToInt32(v) : 0;
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => parameters[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => parameters.TryGetValue(id, out var v) ? Convert.ToSingle(v) : 0f;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);
        /// <summary>
        /// Any name becomes the current state here, with a length of one second when no clip has
        /// that name, and the layer argument is ignored. Unity instead warns that the state could
        /// not be found.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            string state = NameOf(stateNameHash);
            var clip = runtimeAnimatorController?.animationClips?.FirstOrDefault(c => c != null && c.name == state);
            current[0] = new AnimatorStateInfo
            {
                stateName = state,
                start = Time.timeAsDouble,
                offset = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime,
                stateSpeed = speed,
                stateLength = clip != null && clip.length > 0 ? clip.length : 1f,
            };
            Log("play " + state);
        }
        /// <summary>
        /// The transition duration is ignored, so the new state starts at once with no blend. Unity
        /// fades from the old state over that duration.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) =>
            Play(stateName, layer, normalizedTimeOffset);
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) =>
            Play(stateHashName, layer, normalizedTimeOffset);

        /// <summary>The state last started with Play or CrossFade (no state before that).</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => current[0];

        /// <summary>Back to the default state, parameters cleared.</summary>
        public void Rebind() { parameters.Clear(); current[0] = default; }
    }

    public sealed class AnimationClip : Object
    {
        public float length = 1f;
        public WrapMode wrapMode;
    }

    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public sealed class AnimationState
    {
        internal double start = double.NaN;
        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
        public float length => clip.length;
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public bool enabled => Playing;
        public float time => double.IsNaN(start) ? 0f : (float)((Time.timeAsDouble - start) * speed);
        public float normalizedTime => length > 0 ? time / length : 1f;
        internal bool Looping => (wrapMode == WrapMode.Default ? clip.wrapMode : wrapMode) is WrapMode.Loop or WrapMode.PingPong or WrapMode.ClampForever;
        internal bool Playing => !double.IsNaN(start) && (Looping || time < length);
    }

    /// <summary>The legacy animation component: plays its clips for their length in game time.</summary>
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        readonly List<AnimationState> states = new List<AnimationState>();

        void Awake() { if (clip != null && this[clip.name] == null) AddClip(clip, clip.name); }
        void OnEnable() { if (playAutomatically && clip != null) Play(); }

        public AnimationState this[string name] => states.FirstOrDefault(s => s.name == name);
        public void AddClip(AnimationClip clip, string newName)
        {
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState { clip = clip, name = newName, wrapMode = wrapMode });
        }

        public bool isPlaying => states.Any(s => s.Playing);
        public bool IsPlaying(string name) => this[name]?.Playing == true;

        public bool Play() => clip != null && Play(this[clip.name] != null ? clip.name : AddDefault());
        public bool Play(string animation)
        {
            var s = this[animation];
            if (s == null) { Debug.Log("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            foreach (var other in states) other.start = double.NaN;
            s.start = Time.timeAsDouble;
            Debug.Log("[animation] " + name + ": play " + animation);
            return true;
        }
        string AddDefault() { AddClip(clip, clip.name); return clip.name; }
        public void Stop() { foreach (var s in states) s.start = double.NaN; }
        public void Stop(string name) { var s = this[name]; if (s != null) s.start = double.NaN; }
    }

    public struct Keyframe
    {
        internal bool smooth;
        float m_In, m_Out;
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get => m_In; set { m_In = value; smooth = true; } }
        public float outTangent { get => m_Out; set { m_Out = value; smooth = true; } }
        /// <summary>
        /// Keys made with this constructor join their neighbours in straight lines here. In Unity,
        /// this constructor sets both tangents to zero, so the curve flattens at such keys instead.
        /// </summary>
        public Keyframe(float time, float value) { this.time = time; this.value = value; m_In = m_Out = 0; smooth = false; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; m_In = inTangent; m_Out = outTangent; smooth = true; }
    }

    /// <summary>Keys joined by straight lines; a segment whose keys were given tangents follows them
    /// (a cubic Hermite segment), as EaseInOut's do. Before the first key and after the last the
    /// curve holds the end values.</summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
        public AnimationCurve() : this(new Keyframe[0]) { }

        public Keyframe[] keys { get => (Keyframe[])m_Keys.Clone(); set => m_Keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToArray(); }

        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[^1].time) return m_Keys[^1].value;
            int i = 1;
            while (m_Keys[i].time < time) i++;
            Keyframe a = m_Keys[i - 1], b = m_Keys[i];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            float t = (time - a.time) / dt;
            if (!a.smooth && !b.smooth) return a.value + (b.value - a.value) * t;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float t2 = t * t, t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent
                 + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) =>
            new AnimationCurve(new Keyframe(timeStart, value, 0f, 0f), new Keyframe(timeEnd, value, 0f, 0f));
    }

    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystemRenderer : Renderer { }

    /// <summary>Plays for main.duration of game time (scaled by simulationSpeed) unless it loops; emits nothing.</summary>
    public class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constant, constantMin, constantMax;
            public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; this.constant = constant; constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constant = max; constantMin = min; constantMax = max; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color color, colorMin, colorMax;
            public MinMaxGradient(Color color) { mode = ParticleSystemGradientMode.Color; this.color = color; colorMin = colorMax = color; }
            public MinMaxGradient(Color min, Color max) { mode = ParticleSystemGradientMode.TwoColors; color = max; colorMin = min; colorMax = max; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        [Serializable]
        public struct Burst
        {
            public float time;
            public MinMaxCurve count;
            public int cycleCount;
            public float repeatInterval;
            public float probability;
            public Burst(float time, short count) : this(time, (float)count) { }
            public Burst(float time, MinMaxCurve count) { this.time = time; this.count = count; cycleCount = 1; repeatInterval = 0.01f; probability = 1f; }
        }

        /// <summary>A view on the system's main settings: writes through to the system, as in Unity.</summary>
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps.duration; set => ps.duration = Mathf.Max(0.05f, value); }
            public bool loop { get => ps.loop; set => ps.loop = value; }
            public bool playOnAwake { get => ps.playOnAwake; set => ps.playOnAwake = value; }
            public MinMaxCurve startLifetime { get => ps.startLifetime; set => ps.startLifetime = value; }
            public MinMaxCurve startSpeed { get => ps.startSpeed; set => ps.startSpeed = value; }
            public MinMaxCurve startSize { get => ps.startSize; set => ps.startSize = value; }
            public MinMaxGradient startColor { get => ps.startColor; set => ps.startColor = value; }
            public float simulationSpeed { get => ps.simulationSpeed; set => ps.simulationSpeed = value; }
        }

        /// <summary>A view on the system's emission settings and bursts.</summary>
        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.emissionEnabled; set => ps.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => ps.rateOverTime; set => ps.rateOverTime = value; }
            public int burstCount { get => ps.bursts.Count; set { while (ps.bursts.Count > value) ps.bursts.RemoveAt(ps.bursts.Count - 1); while (ps.bursts.Count < value) ps.bursts.Add(new Burst(0f, 30f)); } }
            public Burst GetBurst(int index) => index >= 0 && index < ps.bursts.Count ? ps.bursts[index] : throw new IndexOutOfRangeException("Burst index out of range.");
            public void SetBurst(int index, Burst burst) { if (index < 0 || index >= ps.bursts.Count) throw new IndexOutOfRangeException("Burst index out of range."); ps.bursts[index] = burst; }
            public void SetBursts(Burst[] bursts) { ps.bursts.Clear(); ps.bursts.AddRange(bursts); }
        }

        // Settings (copied by Instantiate); Unity's defaults.
        internal float duration = 5f;
        internal bool loop = true, playOnAwake = true, emissionEnabled = true;
        internal MinMaxCurve startLifetime = 5f, startSpeed = 5f, startSize = 1f, rateOverTime = 10f;
        internal MinMaxGradient startColor = Color.white;
        internal float simulationSpeed = 1f;
        internal List<Burst> bursts = new List<Burst>();

        // Playback, in seconds of the system's own time: what ran before `since` plus what runs after it.
        sealed class Run { public bool playing, paused; public double before, since; }
        readonly Run run = new Run();

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        void Awake() { if (playOnAwake && gameObject.activeInHierarchy) Play(false); }

        double Elapsed => run.before + (run.playing && !run.paused ? (Time.timeAsDouble - run.since) * simulationSpeed : 0);
        bool Alive => run.playing && (loop || Elapsed < duration);

        public bool isPlaying => Alive && !run.paused;
        public bool isPaused => run.paused && Alive;
        public bool isStopped => !Alive;

        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
            {
                var r = ps.run;
                if (ps.isPlaying) continue;
                if (r.paused && ps.Alive) { r.paused = false; r.since = Time.timeAsDouble; continue; }
                r.playing = true; r.paused = false; r.before = 0; r.since = Time.timeAsDouble;
            }
        }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
                if (ps.isPlaying) { ps.run.before = ps.Elapsed; ps.run.paused = true; }
        }
        public void Stop() => Stop(true);
        /// <summary>
        /// The stopBehavior argument is ignored. In Unity, StopEmitting lets live particles finish
        /// while StopEmittingAndClear removes them, but this stub never emits any.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var ps in Systems(withChildren)) { ps.run.playing = false; ps.run.paused = false; ps.run.before = 0; }
        }
        /// <summary>
        /// Empty because this stub holds no particles to remove, whereas Unity's Clear deletes the
        /// live ones.
        /// </summary>
        public void Clear(bool withChildren = true) { }

        /// <summary>Fast-forwards the system by t seconds and leaves it paused there.</summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
        {
            foreach (var ps in Systems(withChildren))
            {
                double at = (restart ? 0 : ps.Elapsed) + t;
                ps.run.playing = true; ps.run.paused = true; ps.run.before = at; ps.run.since = Time.timeAsDouble;
            }
        }
    }
}
