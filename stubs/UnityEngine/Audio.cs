// Stand-in for Unity's audio components (AudioSource, AudioListener, AudioType): nothing is heard; a
// source "plays" for its clip's length on the player's unscaled clock, as Unity's audio ignores
// Time.timeScale.
using System;
using System.Globalization;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }

    public class AudioSource : Behaviour
    {
        float volume_ = 1f;
        bool playing, paused;
        double startAt, pausedPos, oneShotEnd, oneShotLeft;

        public AudioClip clip { get; set; }
        public float volume { get => volume_; set => volume_ = Mathf.Clamp01(value); }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }

        static double Now => Time.realtimeSinceStartupAsDouble;
        double Length => clip != null ? clip.length : 0;
        /// <summary>
        /// The sign of pitch is dropped, so a negative pitch still advances forward here. Unity
        /// plays the clip backward.
        /// </summary>
        double Speed => Math.Abs(pitch);
        double Raw => paused ? pausedPos : Math.Max(0, (Now - startAt) * Speed);
        bool Ended => playing && !loop && Raw >= Length;

        public bool isPlaying => (playing && !paused && !Ended) || (!paused && Now < oneShotEnd);

        public float time
        {
            get
            {
                if (!playing) return (float)pausedPos;
                if (Ended) return 0;
                double p = Raw;
                return (float)(loop && Length > 0 ? p % Length : p);
            }
            set
            {
                double v = Math.Clamp(value, 0, Length);
                if (playing && !paused) startAt = Now - (Speed > 0 ? v / Speed : 0);
                else pausedPos = v;
            }
        }

        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (clip == null) return;
            double from = playing ? 0 : pausedPos;
            playing = true; paused = false;
            startAt = Now - (Speed > 0 ? from / Speed : 0);
            pausedPos = 0;
            Announce(clip);
        }
        public void Play(ulong delay) => PlayDelayed(delay / 44100f);
        public void PlayDelayed(float delay)
        {
            Play();
            if (playing) startAt += Math.Max(0, delay);
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) { Debug.LogWarning("PlayOneShot was called with a null AudioClip."); return; }
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            double end = Speed > 0 ? Now + clip.length / Speed : double.MaxValue;
            if (paused) oneShotLeft = Math.Max(oneShotLeft, end - Now);
            else oneShotEnd = Math.Max(oneShotEnd, end);
            Announce(clip);
        }

        public void Stop()
        {
            playing = paused = false;
            pausedPos = 0;
            oneShotEnd = oneShotLeft = 0;
        }

        public void Pause()
        {
            if (paused || (!playing && Now >= oneShotEnd)) return;
            if (playing && !Ended) pausedPos = Raw; else { playing = false; pausedPos = 0; }
            oneShotLeft = Math.Max(0, oneShotEnd - Now);
            oneShotEnd = 0;
            paused = true;
        }

        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            startAt = Now - (Speed > 0 ? pausedPos / Speed : 0);
            if (playing) pausedPos = 0;
            oneShotEnd = oneShotLeft > 0 ? Now + oneShotLeft : 0;
            oneShotLeft = 0;
        }

        /// <summary>
        /// Every Play and PlayOneShot writes this log line. Unity logs nothing on play.
        /// </summary>
        static void Announce(AudioClip c) =>
            Debug.Log("[audio] play " + c.name + " (" + c.length.ToString("0.##", CultureInfo.InvariantCulture) + " s)");

        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() => Stop();
    }

    public class AudioListener : Behaviour
    {
        static float volume_ = 1f;
        /// <summary>The master volume (kept; nothing is heard).</summary>
        public static float volume { get => volume_; set => volume_ = Mathf.Clamp01(value); }
        /// <summary>Kept only: the stand-in's sources do not halt while it is set.</summary>
        public static bool pause { get; set; }
    }
}
