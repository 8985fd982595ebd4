// Stand-in for the Spine runtime (Spine, Spine.Unity): skeleton animations that are named clips
// with a duration (the start registers them), played on tracks in game time, with their events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public Animation(string name, float duration) { Name = name; Duration = duration; }
        public string Name { get; }
        public float Duration { get; set; }
        public float duration { get => Duration; set => Duration = value; }
        public override string ToString() => Name;
    }

    public class Skin
    {
        public Skin(string name) { Name = name; }
        public string Name { get; }
        public override string ToString() => Name;
    }

    public class SkeletonData
    {
        readonly List<Animation> animations = new List<Animation>();
        readonly List<Skin> skins = new List<Skin>();
        public string Name { get; set; }
        public List<Animation> Animations => animations;
        public List<Skin> Skins => skins;
        public Skin DefaultSkin { get; set; } = new Skin("default");

        /// <summary>Registers a clip (stand-in only: what the exported skeleton file would hold).</summary>
        public Animation AddAnimation(string name, float duration)
        {
            var a = FindAnimation(name);
            if (a != null) { a.Duration = duration; return a; }
            a = new Animation(name, duration);
            animations.Add(a);
            return a;
        }
        /// <summary>Registers a skin (stand-in only).</summary>
        public Skin AddSkin(string name)
        {
            var s = FindSkin(name);
            if (s == null) skins.Add(s = new Skin(name));
            return s;
        }

        public Animation FindAnimation(string animationName)
        {
            if (animationName == null) throw new ArgumentNullException(nameof(animationName), "animationName cannot be null.");
            return animations.FirstOrDefault(a => a.Name == animationName);
        }
        public Skin FindSkin(string skinName)
        {
            if (skinName == null) throw new ArgumentNullException(nameof(skinName), "skinName cannot be null.");
            return skinName == "default" ? DefaultSkin : skins.FirstOrDefault(s => s.Name == skinName);
        }
    }

    public class Skeleton
    {
        public Skeleton(SkeletonData data) { Data = data ?? throw new ArgumentNullException(nameof(data), "data cannot be null."); }
        public SkeletonData Data { get; }
        public SkeletonData data => Data;
        public Skin Skin { get; set; }
        public float ScaleX { get; set; } = 1f;
        public float ScaleY { get; set; } = 1f;
        public float X { get; set; }
        public float Y { get; set; }
        public float A { get; set; } = 1f;

        public void SetSkin(string skinName)
        {
            var skin = Data.FindSkin(skinName);
            if (skin == null) throw new ArgumentException("Skin not found: " + skinName, nameof(skinName));
            Skin = skin;
        }
        public void SetSkin(Skin newSkin) => Skin = newSkin;
        /// <summary>
        /// These three do nothing in this stub, unlike Spine, which resets the bones and slots to
        /// the setup pose.
        /// </summary>
        public void SetToSetupPose() { }
        public void SetBonesToSetupPose() { }
        public void SetSlotsToSetupPose() { }
    }

    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    public class TrackEntry
    {
        internal AnimationState state;
        internal bool started, ended;
        internal float nextComplete;
        public Animation Animation { get; internal set; }
        public int TrackIndex { get; internal set; }
        public bool Loop { get; set; }
        public float TimeScale { get; set; } = 1f;
        public float Delay { get; set; }
        public float TrackTime { get; set; }
        public float MixDuration { get; set; }
        public TrackEntry Next { get; internal set; }
        /// <summary>True once one play of the animation has ended.</summary>
        public bool IsComplete => TrackTime >= Animation.Duration;
        public float AnimationTime
        {
            get
            {
                float d = Animation.Duration;
                if (Loop) return d > 0 ? TrackTime % d : 0;
                return Math.Min(TrackTime, d);
            }
        }
        public event TrackEntryDelegate Start, Interrupt, End, Complete;

        internal void RaiseStart() { Call(Start); Call(state.start); }
        internal void RaiseInterrupt() { Call(Interrupt); Call(state.interrupt); }
        internal void RaiseEnd() { if (ended) return; ended = true; Call(End); Call(state.end); }
        internal void RaiseComplete() { Call(Complete); Call(state.complete); }
        void Call(TrackEntryDelegate d)
        {
            if (d == null) return;
            try { d(this); } catch (Exception e) { Debug.LogException(e); }
        }
        public override string ToString() => Animation?.Name ?? "<none>";
    }

    public class AnimationState
    {
        readonly List<TrackEntry> tracks = new List<TrackEntry>();
        readonly List<TrackEntry> queued = new List<TrackEntry>();
        internal string owner;
        public AnimationStateData Data { get; }
        public float TimeScale { get; set; } = 1f;
        internal TrackEntryDelegate start, interrupt, end, complete;
        public event TrackEntryDelegate Start { add => start += value; remove => start -= value; }
        public event TrackEntryDelegate Interrupt { add => interrupt += value; remove => interrupt -= value; }
        public event TrackEntryDelegate End { add => end += value; remove => end -= value; }
        public event TrackEntryDelegate Complete { add => complete += value; remove => complete -= value; }

        public AnimationState(AnimationStateData data) { Data = data ?? throw new ArgumentNullException(nameof(data), "data cannot be null."); }

        Animation Find(string animationName)
        {
            var a = Data.SkeletonData.FindAnimation(animationName);
            if (a == null) throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
            return a;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) => SetAnimation(trackIndex, Find(animationName), loop);
        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null) throw new ArgumentNullException(nameof(animation), "animation cannot be null.");
            var old = GetCurrent(trackIndex);
            foreach (var q in queued.Where(q => q.TrackIndex == trackIndex).ToList()) { queued.Remove(q); q.RaiseEnd(); }
            var entry = NewEntry(trackIndex, animation, loop);
            while (tracks.Count <= trackIndex) tracks.Add(null);
            tracks[trackIndex] = entry;
            if (old != null) { old.RaiseInterrupt(); old.RaiseEnd(); }
            Begin(entry);
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay) => AddAnimation(trackIndex, Find(animationName), loop, delay);
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            if (animation == null) throw new ArgumentNullException(nameof(animation), "animation cannot be null.");
            var last = queued.LastOrDefault(q => q.TrackIndex == trackIndex) ?? GetCurrent(trackIndex);
            if (last == null) { var e = SetAnimation(trackIndex, animation, loop); e.Delay = delay; return e; }
            var entry = NewEntry(trackIndex, animation, loop);
            // A delay of 0 or less counts from the end of the previous play.
            entry.Delay = delay <= 0 ? Math.Max(0, last.Animation.Duration + delay) : delay;
            last.Next = entry;
            queued.Add(entry);
            return entry;
        }

        /// <summary>
        /// In this stub this clears the track at once and returns null, unlike Spine, which sets an
        /// empty animation that mixes the track out over mixDuration and returns its entry.
        /// </summary>
        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration) { ClearTrack(trackIndex); return null; }

        public TrackEntry GetCurrent(int trackIndex) => trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;
        public IEnumerable<TrackEntry> Tracks => tracks;

        public void ClearTrack(int trackIndex)
        {
            foreach (var q in queued.Where(q => q.TrackIndex == trackIndex).ToList()) { queued.Remove(q); q.RaiseEnd(); }
            var cur = GetCurrent(trackIndex);
            if (cur == null) return;
            tracks[trackIndex] = null;
            cur.RaiseEnd();
        }
        public void ClearTracks() { for (int i = 0; i < tracks.Count; i++) ClearTrack(i); }

        TrackEntry NewEntry(int track, Animation a, bool loop) =>
            new TrackEntry { state = this, Animation = a, Loop = loop, TrackIndex = track, nextComplete = a.Duration };

        void Begin(TrackEntry entry)
        {
            Debug.Log("[spine] " + (owner ?? "skeleton") + ": " + entry.Animation.Name + (entry.Loop ? " (loop)" : ""));
            entry.started = true;
            entry.RaiseStart();
        }

        /// <summary>Advances every track by delta seconds (scaled by the state's and the entries' time scales).</summary>
        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < tracks.Count; i++)
            {
                var entry = tracks[i];
                if (entry == null) continue;
                float d = delta * entry.TimeScale;
                entry.TrackTime += d;
                float dur = entry.Animation.Duration;
                while (entry == tracks[i] && entry.TrackTime >= entry.nextComplete && (entry.Loop || entry.nextComplete <= dur))
                {
                    entry.nextComplete = entry.Loop && dur > 0 ? entry.nextComplete + dur : float.PositiveInfinity;
                    entry.RaiseComplete();
                }
                var next = entry.Next;
                if (entry == tracks[i] && next != null && queued.Contains(next) && entry.TrackTime >= next.Delay)
                {
                    queued.Remove(next);
                    next.TrackTime = entry.TrackTime - next.Delay;
                    tracks[i] = next;
                    entry.RaiseInterrupt();
                    entry.RaiseEnd();
                    Begin(next);
                }
            }
        }
        /// <summary>
        /// Poses nothing and always returns true in this stub, unlike Spine, which applies each
        /// track's animation to the skeleton's bones and slots and returns whether any was applied.
        /// </summary>
        public bool Apply(Skeleton skeleton) => true;
    }

    public class AnimationStateData
    {
        public AnimationStateData(SkeletonData skeletonData) { SkeletonData = skeletonData ?? throw new ArgumentNullException(nameof(skeletonData), "skeletonData cannot be null."); }
        public SkeletonData SkeletonData { get; }
        public float DefaultMix { get; set; }
        /// <summary>
        /// Ignored in this stub, unlike Spine, which stores the mix duration for crossfades between
        /// the two animations; tracks here switch at once.
        /// </summary>
        public void SetMix(string fromName, string toName, float duration) { }
    }
}

namespace Spine.Unity
{
    public interface ISkeletonComponent { SkeletonDataAsset SkeletonDataAsset { get; } Skeleton Skeleton { get; } }
    public interface IAnimationStateComponent { Spine.AnimationState AnimationState { get; } }

    /// <summary>The exported skeleton: here, the list of its clips (name and duration) that the start registers.</summary>
    public class SkeletonDataAsset : ScriptableObject
    {
        readonly SkeletonData data = new SkeletonData();
        public SkeletonDataAsset() { name = "SkeletonData"; }
        public float scale = 0.01f;
        public float defaultMix = 0.2f;

        public SkeletonData GetSkeletonData(bool quiet) => data;
        public AnimationStateData GetAnimationStateData() => new AnimationStateData(data);
        /// <summary>Registers a clip (stand-in only).</summary>
        public SkeletonDataAsset AddAnimation(string animationName, float duration) { data.AddAnimation(animationName, duration); return this; }
        /// <summary>
        /// Does nothing in this stub, unlike Spine, which drops the cached skeleton and state data
        /// so they are loaded again.
        /// </summary>
        public void Clear() { }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class SkeletonRenderer : MonoBehaviour, ISkeletonComponent
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName;
        public bool initialFlipX, initialFlipY;
        [NonSerialized] public bool valid;
        [NonSerialized] public Skeleton skeleton;
        int builtFor;   // the instance the skeleton was built for (an Instantiate copy builds its own)

        public SkeletonDataAsset SkeletonDataAsset => skeletonDataAsset;
        public Skeleton Skeleton { get { Initialize(false); return skeleton; } }

        /// <summary>Builds the skeleton from skeletonDataAsset (an empty one when none is set).</summary>
        public virtual void Initialize(bool overwrite, bool quiet = false)
        {
            if (valid && !overwrite && IsBuilt) return;
            builtFor = GetInstanceID();
            if (skeletonDataAsset == null) skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
            skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(quiet));
            if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default") skeleton.SetSkin(initialSkinName);
            valid = true;
            var r = GetComponent<MeshRenderer>();
            if (r != null && r.sharedMaterial != null && r.sharedMaterial.shader != null && r.sharedMaterial.shader.name == "Standard")
                r.sharedMaterial = new Material(Shader.Find("Spine/Skeleton"));
        }

        internal bool IsBuilt => builtFor == GetInstanceID();
        public virtual void Awake() => Initialize(false);
    }

    public class SkeletonAnimation : SkeletonRenderer, IAnimationStateComponent
    {
        [NonSerialized] public Spine.AnimationState state;
        [SerializeField] protected string _animationName;
        public bool loop;
        public float timeScale = 1f;

        public Spine.AnimationState AnimationState { get { Initialize(false); return state; } }

        public string AnimationName
        {
            get
            {
                if (!valid) return _animationName;
                return state.GetCurrent(0)?.Animation.Name;
            }
            set
            {
                _animationName = value;
                if (!valid) return;
                if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
                else if (state.GetCurrent(0)?.Animation.Name != value || state.GetCurrent(0)?.Loop != loop) state.SetAnimation(0, value, loop);
            }
        }

        public override void Initialize(bool overwrite, bool quiet = false)
        {
            if (valid && !overwrite && IsBuilt) return;
            base.Initialize(overwrite, quiet);
            state = new Spine.AnimationState(skeletonDataAsset.GetAnimationStateData()) { owner = name };
            if (!string.IsNullOrEmpty(_animationName)) state.SetAnimation(0, _animationName, loop);
        }

        public virtual void Update()
        {
            if (!valid) return;
            state.owner = name;
            state.Update(Time.deltaTime * timeScale);
            state.Apply(skeleton);
        }
    }

    /// <summary>Coroutine wait for a track entry's Complete event (or End, if asked).</summary>
    public class WaitForSpineAnimationComplete : IEnumerator
    {
        bool done;
        public WaitForSpineAnimationComplete(TrackEntry trackEntry, bool includeEndEvent = false)
        {
            if (trackEntry == null) { done = true; return; }
            trackEntry.Complete += _ => done = true;
            if (includeEndEvent) trackEntry.End += _ => done = true;
        }
        public bool MoveNext() => !done;
        public object Current => null;
        public void Reset() { }
    }
}
