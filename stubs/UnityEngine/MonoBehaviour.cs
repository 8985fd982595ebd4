// Stand-in for UnityEngine.MonoBehaviour, coroutines and the yield instructions (headless engine
// stand-in). The frame loop that drives them is UnityStub.Player.
using System;
using System.Collections;
using UnityStub;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        public bool useGUILayout { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine) => routine == null ? throw new NullReferenceException("routine is null") : Player.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Messages.Call(this, methodName));
        public Coroutine StartCoroutine(string methodName, object value) => StartCoroutine((IEnumerator)Messages.Call(this, methodName, value));
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.stopped = true; }
        public void StopCoroutine(IEnumerator routine) => Player.StopCoroutines(this, routine);
        public void StopCoroutine(string methodName) => Player.StopCoroutines(this, methodName);
        public void StopAllCoroutines() => Player.StopCoroutines(this, null);

        public void Invoke(string methodName, float time) => Player.AddInvoke(this, methodName, time, -1);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Player.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Player.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => Player.CancelInvoke(this, methodName);
        public bool IsInvoking() => Player.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => Player.IsInvoking(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal System.Collections.Generic.Stack<IEnumerator> stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal IEnumerator routine;
        internal object waiting;
        internal double resumeAt;
        internal int frame;
        internal bool stopped, done, endOfFrame;
        internal string methodName;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double until;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; until = Time.realtimeSinceStartupAsDouble + time; }
        public override bool keepWaiting => Time.realtimeSinceStartupAsDouble < until;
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

    public class AsyncOperation : YieldInstruction
    {
        bool isFinished;
        public bool isDone => isFinished;
        /// <summary>
        /// Progress here is only 0 or 1 and jumps when FinishOperation runs, whereas Unity reports
        /// values in between while the operation runs.
        /// </summary>
        public virtual float progress => isFinished ? 1f : 0f;
        /// <summary>
        /// Nothing here reads allowSceneActivation, so setting it to false holds nothing back; in
        /// Unity it keeps a scene load waiting at 0.9 progress.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        Action<AsyncOperation> onCompleted;
        public event Action<AsyncOperation> completed
        {
            add { if (isFinished) value(this); else onCompleted += value; }
            remove { onCompleted -= value; }
        }
        /// <summary>Marks the operation done (stand-in only); called on the frame thread.</summary>
        public void FinishOperation()
        {
            if (isFinished) return;
            isFinished = true;
            onCompleted?.Invoke(this);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Gives the raw deltaTime, unlike Unity, which smooths it over recent frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float time => (float)timeAsDouble;
        public static double timeAsDouble { get; internal set; }
        public static float unscaledTime => (float)realtimeSinceStartupAsDouble;
        /// <summary>
        /// Equal to time here, even during fixed steps, while Unity reports the time at which the
        /// latest fixed step started.
        /// </summary>
        public static float fixedTime => time;
        public static float timeSinceLevelLoad => (float)(timeAsDouble - levelLoadTime);
        internal static double levelLoadTime;
        public static float realtimeSinceStartup => (float)realtimeSinceStartupAsDouble;
        public static double realtimeSinceStartupAsDouble { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
    }
}
