// Stand-in for UnityEngine.Video (VideoPlayer, VideoClip): a player with no picture that prepares
// a URL, file or clip a few frames after being asked (an http URL once it has been fetched: one that
// fails prepares with an error), plays from `time` (settable), and reaches the end at its length
// (an MP4's own duration, else 2 s).
using System;
using System.Collections.Generic;
using System.IO;
using UnityStub;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }
    public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }
    public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }

    public sealed class VideoClip : Object
    {
        public double length = 2;
        public double frameRate = 30;
        public ulong frameCount => (ulong)(length * frameRate);
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        /// <summary>Game seconds from the start of playback to the end of the video.</summary>
        public const float PlaySeconds = 2f;
        const int PrepareFrames = 3;
        const double FrameRate = 30;

        // Settings (copied by Instantiate).
        VideoSource src = VideoSource.VideoClip;
        string urlValue = "";
        VideoClip clipValue;
        public bool playOnAwake = true;
        public bool isLooping;
        public float playbackSpeed = 1f;
        public VideoRenderMode renderMode = VideoRenderMode.RenderTexture;
        public RenderTexture targetTexture;
        public VideoAudioOutputMode audioOutputMode = VideoAudioOutputMode.Direct;

        // Runtime state and subscribers: readonly, so that a copy made by Instantiate starts afresh.
        sealed class State
        {
            public bool preparing, prepared, playing, paused, playWhenPrepared;
            public int readyAtFrame;
            public double position;     // video time at `since`
            public double played;       // game seconds played before `since`
            public double since;        // game time the current stretch of playback began
            public string error;
            public bool fetching;       // an http URL being fetched (Prepare waits for it)
            public int fetchId;
            public double duration;     // the fetched MP4's duration; 0 when unknown
            public EventHandler prepareCompleted, loopPointReached, started;
            public ErrorEventHandler errorReceived;
            public readonly Dictionary<ushort, (float volume, bool mute)> audio = new Dictionary<ushort, (float, bool)>();
        }
        readonly State st = new State();

        public event EventHandler prepareCompleted { add => st.prepareCompleted += value; remove => st.prepareCompleted -= value; }
        public event EventHandler loopPointReached { add => st.loopPointReached += value; remove => st.loopPointReached -= value; }
        public event EventHandler started { add => st.started += value; remove => st.started -= value; }
        public event ErrorEventHandler errorReceived { add => st.errorReceived += value; remove => st.errorReceived -= value; }

        public VideoSource source { get => src; set => src = value; }
        public string url { get => urlValue; set { urlValue = value ?? ""; src = VideoSource.Url; Unload(); } }
        public VideoClip clip { get => clipValue; set { clipValue = value; src = VideoSource.VideoClip; Unload(); } }

        public bool isPrepared => st.prepared;
        public bool isPlaying => st.playing && !st.paused;
        public bool isPaused => st.paused;
        public double length => !st.prepared ? 0 : src == VideoSource.VideoClip && clipValue != null ? clipValue.length : st.duration > 0 ? st.duration : PlaySeconds;
        public double frameRate => src == VideoSource.VideoClip && clipValue != null ? clipValue.frameRate : FrameRate;
        public ulong frameCount => (ulong)(length * frameRate);
        public double time
        {
            get => st.position + (isPlaying ? (Time.timeAsDouble - st.since) * playbackSpeed : 0);
            set => Seek(Math.Max(0, value));
        }
        public long frame { get => (long)(time * frameRate); set => time = value / frameRate; }

        string Name => src == VideoSource.Url ? urlValue : clipValue != null ? clipValue.name : "(no clip)";
        bool HasSource => src == VideoSource.Url ? !string.IsNullOrEmpty(urlValue) : clipValue != null;

        void OnEnable() { if (playOnAwake && HasSource) Play(); }
        void OnDisable() => Stop();

        public void Prepare()
        {
            if (st.preparing || st.prepared) return;
            st.error = Check();
            st.preparing = true;
            st.readyAtFrame = Time.frameCount + PrepareFrames;
            if (st.error == null) Debug.Log("[video] prepare " + Name);
            if (st.error == null && src == VideoSource.Url && urlValue.StartsWith("http", StringComparison.OrdinalIgnoreCase)) Fetch();
            Watch();
        }

        public void Play()
        {
            if (!st.prepared) { st.playWhenPrepared = true; Prepare(); return; }
            if (isPlaying) return;
            if (!st.playing) st.played = 0;
            st.playing = true; st.paused = false; st.since = Time.timeAsDouble;
            Debug.Log("[video] play " + Name);
            Watch();
            Raise(st.started);
        }

        public void Pause()
        {
            if (!st.prepared) { st.playWhenPrepared = false; Prepare(); st.paused = true; return; }
            if (!isPlaying) { st.paused = true; return; }
            Hold();
            st.paused = true;
        }

        /// <summary>Stops playback, goes back to the start and drops the prepared video.</summary>
        public void Stop()
        {
            st.playing = st.paused = st.preparing = st.prepared = st.playWhenPrepared = st.fetching = false;
            st.position = 0; st.played = 0; st.fetchId++;
        }

        public void SetDirectAudioVolume(ushort trackIndex, float volume) => st.audio[trackIndex] = (Mathf.Clamp01(volume), GetDirectAudioMute(trackIndex));
        public float GetDirectAudioVolume(ushort trackIndex) => st.audio.TryGetValue(trackIndex, out var a) ? a.volume : 1f;
        public void SetDirectAudioMute(ushort trackIndex, bool mute) => st.audio[trackIndex] = (GetDirectAudioVolume(trackIndex), mute);
        public bool GetDirectAudioMute(ushort trackIndex) => st.audio.TryGetValue(trackIndex, out var a) && a.mute;

        // Banks the playback so far, so that position and played time are current at `since`.
        void Hold()
        {
            double now = Time.timeAsDouble;
            if (isPlaying) { st.position += (now - st.since) * playbackSpeed; st.played += now - st.since; }
            st.since = now;
        }

        void Seek(double t) { Hold(); st.position = t; }

        void Unload()
        {
            if (st.prepared || st.preparing) { bool play = st.playing || st.playWhenPrepared; Stop(); st.playWhenPrepared = play; }
        }

        /// <summary>Fetches the URL: a failure becomes the preparation's error; an MP4 gives its duration.</summary>
        void Fetch()
        {
            int id = ++st.fetchId;
            st.fetching = true;
            var www = Networking.UnityWebRequest.Get(urlValue);
            www.SendWebRequest().completed += _ =>
            {
                if (id == st.fetchId)
                {
                    if (www.result != Networking.UnityWebRequest.Result.Success) st.error = "Cannot open " + urlValue + ": " + www.error;
                    else st.duration = Mp4Seconds(www.downloadHandler.data);
                    st.fetching = false;
                }
                www.Dispose();
            };
        }

        /// <summary>The duration in an MP4's movie header (mvhd), or 0.</summary>
        static double Mp4Seconds(byte[] b)
        {
            for (int i = 0; b != null && i + 32 <= b.Length; i++)
            {
                if (b[i] != 'm' || b[i + 1] != 'v' || b[i + 2] != 'h' || b[i + 3] != 'd') continue;
                ulong Read(int at, int n) { ulong v = 0; for (int k = 0; k < n; k++) v = v << 8 | b[at + k]; return v; }
                bool v1 = b[i + 4] == 1;
                ulong scale = Read(i + (v1 ? 24 : 16), 4), units = Read(i + (v1 ? 28 : 20), v1 ? 8 : 4);
                return scale == 0 ? 0 : (double)units / scale;
            }
            return 0;
        }

        /// <summary>Why the source can't be opened, or null.</summary>
        string Check()
        {
            if (src == VideoSource.VideoClip) return clipValue == null ? "No video clip set" : null;
            string u = urlValue;
            if (string.IsNullOrEmpty(u)) return "No URL set";
            if (Path.IsPathRooted(u)) return File.Exists(u) ? null : "Cannot read file " + u;
            if (!Uri.TryCreate(u, UriKind.Absolute, out var uri)) return File.Exists(u) ? null : "Cannot read file " + u;
            if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) return null;
            if (uri.IsFile) return File.Exists(uri.LocalPath) ? null : "Cannot read file " + uri.LocalPath;
            return "Unsupported URL scheme: " + u;
        }

        void Raise(EventHandler handler)
        {
            try { handler?.Invoke(this); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- the clock: every frame after Update, for the players that prepare or play ----
        static readonly List<VideoPlayer> watched = new List<VideoPlayer>();

        void Watch()
        {
            if (!watched.Contains(this)) watched.Add(this);
            // Player.Reset drops OnUpdate's subscribers: subscribe again (once) whenever needed.
            Player.OnUpdate -= Tick;
            Player.OnUpdate += Tick;
        }

        static void Tick()
        {
            foreach (var vp in watched.ToArray())
            {
                if (vp == null) { watched.Remove(vp); continue; }
                if (!vp.Step()) watched.Remove(vp);
            }
        }

        /// <summary>Advances preparation and playback; false once there is nothing left to watch.</summary>
        bool Step()
        {
            if (st.preparing)
            {
                if (Time.frameCount < st.readyAtFrame || st.fetching) return true;
                st.preparing = false;
                if (st.error != null)
                {
                    string message = st.error;
                    st.error = null; st.playWhenPrepared = false;
                    Debug.Log("[video] error " + Name + ": " + message);
                    try { st.errorReceived?.Invoke(this, message); } catch (Exception e) { Debug.LogException(e); }
                    return false;
                }
                st.prepared = true;
                Raise(st.prepareCompleted);
                if (st.playWhenPrepared && st.prepared && !st.playing && !st.paused) { st.playWhenPrepared = false; Play(); }
            }
            if (!isPlaying) return st.preparing;
            if (time < length) return true;
            Hold();
            Debug.Log("[video] end " + Name);
            if (isLooping) { st.position = 0; st.played = 0; }
            else { st.playing = false; }
            Raise(st.loopPointReached);
            return isPlaying || st.preparing;
        }
    }
}
