// Stand-in for the speech-to-text plugin (SpeechToText, ISpeechToTextListener) and for
// UnityEngine.Windows.Speech's DictationRecognizer: they hear what UnityStub.Speech.Say is given.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Windows.Speech;
using UnityStub;

public interface ISpeechToTextListener
{
    void OnReadyForSpeech();
    void OnBeginningOfSpeech();
    void OnVoiceLevelChanged(float normalizedVoiceLevel);
    void OnPartialResultReceived(string spokenText);
    void OnResultReceived(string spokenText, int? errorCode);
}

public static class SpeechToText
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }
    public delegate void PermissionCallback(Permission permission);

    /// <summary>The recognizer's "no match" error code, given when a session ends having heard nothing.</summary>
    internal const int ErrorNoMatch = 7;
    internal sealed class Session { public ISpeechToTextListener listener; public string partial; }
    static Session session;

    public static string Language { get; private set; } = "en-US";

    public static void Initialize(string preferredLanguage = null)
    {
        if (!string.IsNullOrEmpty(preferredLanguage)) Language = preferredLanguage;
    }
    /// <summary>
    /// Always reports a service in this stub, whatever the preference, unlike the plugin, which
    /// checks whether the device has a speech recognition service.
    /// </summary>
    public static bool IsServiceAvailable(bool preferOfflineRecognition = false) => true;
    public static bool IsBusy() { DictationRecognizer.Sync(); return session != null; }
    /// <summary>
    /// Always Granted in this stub, unlike the plugin, which gives the microphone permission the
    /// platform reports; RequestPermissionAsync below likewise grants without asking the player.
    /// </summary>
    public static Permission CheckPermission() => Permission.Granted;
    public static void RequestPermissionAsync(PermissionCallback callback)
    {
        if (callback != null) Player.Post(() => callback(Permission.Granted));
    }
    /// <summary>
    /// Does nothing in this stub, unlike the plugin, which opens the app's settings so the player
    /// can grant the permission.
    /// </summary>
    public static void OpenSettings() { }

    /// <summary>Starts a session: OnReadyForSpeech and OnBeginningOfSpeech follow on the next frame.</summary>
    public static bool Start(ISpeechToTextListener listener, bool useFreeFormLanguageModel = true, bool preferOfflineRecognition = false)
    {
        // The language-model and offline flags are ignored in this stub; the plugin passes them on
        // to the device's recognizer.
        if (IsBusy() || listener == null) return false;
        var s = session = new Session { listener = listener };
        Player.Post(() =>
        {
            if (session != s) return;
            Call(() => listener.OnReadyForSpeech());
            if (session == s) Call(() => listener.OnBeginningOfSpeech());
        });
        return true;
    }

    /// <summary>Stops listening: the listener gets what was heard so far (or the no-match error).</summary>
    public static void ForceStop()
    {
        var s = End();
        if (s != null) Player.Post(() => Call(() => s.listener.OnResultReceived(s.partial, s.partial == null ? ErrorNoMatch : (int?)null)));
    }

    /// <summary>Drops the session: the listener gets OnResultReceived(null, 0).</summary>
    public static void Cancel()
    {
        var s = End();
        if (s != null) Player.Post(() => Call(() => s.listener.OnResultReceived(null, 0)));
    }

    static Session End() { var s = session; session = null; return s; }

    /// <summary>Hears text (stand-in only): voice level, each word-by-word partial result, then the final result; the session ends.</summary>
    internal static bool Hear(string text)
    {
        var s = session;
        if (s == null) return false;
        var words = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        Call(() => s.listener.OnVoiceLevelChanged(words.Length > 0 ? 0.7f : 0.05f));
        for (int i = 1; i <= words.Length && session == s; i++)
        {
            s.partial = string.Join(" ", words.Take(i));
            Call(() => s.listener.OnPartialResultReceived(s.partial));
        }
        if (session != s) return true;
        Call(() => s.listener.OnVoiceLevelChanged(0f));
        if (session != s) return true;
        End();
        if (words.Length == 0) Call(() => s.listener.OnResultReceived("", ErrorNoMatch));
        else Call(() => s.listener.OnResultReceived(string.Join(" ", words), null));
        return true;
    }

    internal static void Reset() => session = null;

    static void Call(Action a)
    {
        try { a(); } catch (Exception e) { Debug.LogException(e); }
    }
}

namespace UnityEngine.Windows.Speech
{
    public enum ConfidenceLevel { High = 0, Medium = 1, Low = 2, Rejected = 3 }
    public enum SpeechSystemStatus { Stopped = 0, Running = 1, Failed = 2 }
    public enum SpeechError { NoError = 0, TopicLanguageNotSupported = 1, GrammarLanguageMismatch = 2, GrammarCompilationFailure = 3, AudioQualityFailure = 4, PauseLimitExceeded = 5, TimeoutExceeded = 6, NetworkFailure = 7, MicrophoneUnavailable = 8, UnknownError = 9 }
    public enum DictationCompletionCause { Complete = 0, AudioQualityFailure = 1, Canceled = 2, TimeoutExceeded = 3, PauseLimitExceeded = 4, NetworkFailure = 5, MicrophoneUnavailable = 6, UnknownError = 7 }
    public enum DictationTopicConstraint { WebSearch = 0, Form = 1, Dictation = 2 }

    /// <summary>Dictation: while running it hears what UnityStub.Speech.Say is given. It stops by itself
    /// after InitialSilenceTimeoutSeconds without speech from its start, or AutoSilenceTimeoutSeconds
    /// after the last speech (game time), raising DictationComplete(TimeoutExceeded).</summary>
    public sealed class DictationRecognizer : IDisposable
    {
        public delegate void DictationHypothesisDelegate(string text);
        public delegate void DictationResultDelegate(string text, ConfidenceLevel confidence);
        public delegate void DictationCompletedDelegate(DictationCompletionCause cause);
        public delegate void DictationErrorHandler(string error, int hresult);

        public event DictationHypothesisDelegate DictationHypothesis;
        public event DictationResultDelegate DictationResult;
        public event DictationCompletedDelegate DictationComplete;
        /// <summary>
        /// Never raised in this stub, unlike Unity, which reports recognizer failures through this
        /// event.
        /// </summary>
        public event DictationErrorHandler DictationError;

        static readonly List<DictationRecognizer> running = new List<DictationRecognizer>();
        static bool subscribed;
        bool disposed, heardSomething;
        double lastSound;

        /// <summary>
        /// Stored but never consulted in this stub: Hear reports every result as High, where Unity
        /// only accepts phrases at or above this level.
        /// </summary>
        public ConfidenceLevel MinimumConfidence { get; }
        public DictationTopicConstraint Topic { get; }
        public SpeechSystemStatus Status { get; private set; } = SpeechSystemStatus.Stopped;
        public float AutoSilenceTimeoutSeconds { get; set; } = 20f;
        public float InitialSilenceTimeoutSeconds { get; set; } = 5f;

        public DictationRecognizer() : this(ConfidenceLevel.Medium, DictationTopicConstraint.Dictation) { }
        public DictationRecognizer(ConfidenceLevel minimumConfidence) : this(minimumConfidence, DictationTopicConstraint.Dictation) { }
        public DictationRecognizer(DictationTopicConstraint topic) : this(ConfidenceLevel.Medium, topic) { }
        public DictationRecognizer(ConfidenceLevel minimumConfidence, DictationTopicConstraint topic) { MinimumConfidence = minimumConfidence; Topic = topic; }

        public void Start()
        {
            if (disposed) throw new ObjectDisposedException(nameof(DictationRecognizer));
            if (Status == SpeechSystemStatus.Running) return;
            Sync();
            Status = SpeechSystemStatus.Running;
            heardSomething = false;
            lastSound = Time.timeAsDouble;
            running.Add(this);
        }

        public void Stop() => Finish(DictationCompletionCause.Complete, true);

        public void Dispose()
        {
            if (disposed) return;
            Finish(DictationCompletionCause.Canceled, false);
            disposed = true;
        }

        void Finish(DictationCompletionCause cause, bool raise)
        {
            if (Status != SpeechSystemStatus.Running) return;
            Status = SpeechSystemStatus.Stopped;
            running.Remove(this);
            if (raise) Player.Post(() => Raise(() => DictationComplete?.Invoke(cause)));
        }

        static void Tick()
        {
            foreach (var r in running.ToArray())
            {
                double limit = r.heardSomething ? r.AutoSilenceTimeoutSeconds : r.InitialSilenceTimeoutSeconds;
                if (limit > 0 && Time.timeAsDouble - r.lastSound >= limit)
                {
                    r.Status = SpeechSystemStatus.Stopped;
                    running.Remove(r);
                    Raise(() => r.DictationComplete?.Invoke(DictationCompletionCause.TimeoutExceeded));
                }
            }
        }

        internal static DictationRecognizer[] Running => running.ToArray();

        /// <summary>Subscribes the silence timers; after a Player.Reset, drops the recognizers and the
        /// speech-to-text session left from before it.</summary>
        internal static void Sync()
        {
            if (LibraryFrameHook.Ensure(Tick, ref subscribed)) return;
            foreach (var r in running) r.Status = SpeechSystemStatus.Stopped;
            running.Clear();
            SpeechToText.Reset();
        }

        /// <summary>Hears text (stand-in only): a hypothesis for each word-by-word prefix, then the result.</summary>
        internal void Hear(string text)
        {
            if (Status != SpeechSystemStatus.Running) return;
            var words = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            heardSomething = true;
            lastSound = Time.timeAsDouble;
            for (int i = 1; i <= words.Length && Status == SpeechSystemStatus.Running; i++)
            {
                var prefix = string.Join(" ", words.Take(i));
                Raise(() => DictationHypothesis?.Invoke(prefix));
            }
            if (Status == SpeechSystemStatus.Running)
                Raise(() => DictationResult?.Invoke(string.Join(" ", words), ConfidenceLevel.High));
        }

        static void Raise(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}
