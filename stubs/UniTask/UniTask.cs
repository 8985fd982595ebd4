// Stand-in for UniTask (Cysharp.Threading.Tasks): awaitable structs over System.Threading.Tasks,
// with timers and frame waits that complete on the frame thread in game time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks.CompilerServices;
using UnityEngine;
using UnityEngine.Networking;
using UnityStub;

namespace UnityStub
{
    /// <summary>Keeps the library stand-ins subscribed to Player.OnUpdate, which Player.Reset clears.</summary>
    internal static class LibraryFrameHook
    {
        static readonly Dictionary<Action, int> hooked = new Dictionary<Action, int>();

        /// <summary>Subscribes tick when it is not subscribed. False when a Reset dropped it since the
        /// caller last subscribed: state kept from before the Reset should then be cleared.</summary>
        internal static bool Ensure(Action tick, ref bool subscribed)
        {
            lock (hooked)
            {
                if (subscribed && hooked.TryGetValue(tick, out var g) && g == Player.Generation) return true;
                bool dropped = subscribed;
                Player.OnUpdate += tick;
                hooked[tick] = Player.Generation;
                subscribed = true;
                return !dropped;
            }
        }
    }
}

namespace Cysharp.Threading.Tasks
{
    public enum PlayerLoopTiming
    {
        Initialization = 0, LastInitialization = 1, EarlyUpdate = 2, LastEarlyUpdate = 3, FixedUpdate = 4, LastFixedUpdate = 5,
        PreUpdate = 6, LastPreUpdate = 7, Update = 8, LastUpdate = 9, PreLateUpdate = 10, LastPreLateUpdate = 11,
        PostLateUpdate = 12, LastPostLateUpdate = 13, TimeUpdate = 14, LastTimeUpdate = 15
    }
    public enum DelayType { DeltaTime, UnscaledDeltaTime, Realtime }
    public enum UniTaskStatus { Pending = 0, Succeeded = 1, Faulted = 2, Canceled = 3 }

    public readonly struct AsyncUnit : IEquatable<AsyncUnit>
    {
        public static readonly AsyncUnit Default = new AsyncUnit();
        public bool Equals(AsyncUnit other) => true;
        public override int GetHashCode() => 0;
        public override string ToString() => "()";
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly partial struct UniTask
    {
        internal readonly Task task;   // null: completed

        public UniTask(Task task) { this.task = task; }

        public UniTaskStatus Status => Frames.StatusOf(task);
        public Task AsTask() => task ?? Task.CompletedTask;
        public Awaiter GetAwaiter() => new Awaiter(task);

        /// <summary>Runs on; a failure is logged (cancellation is not).</summary>
        public void Forget() => Frames.Forget(task);

        public IEnumerator ToCoroutine(Action<Exception> exceptionHandler = null) => Frames.ToCoroutine(AsTask(), exceptionHandler);
        public override string ToString() => Status.ToString();

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Task task;
            public Awaiter(Task task) { this.task = task; }
            public bool IsCompleted => task == null || task.IsCompleted;
            public void GetResult() { task?.GetAwaiter().GetResult(); }
            public void OnCompleted(Action continuation) => AwaitOn(continuation);
            public void UnsafeOnCompleted(Action continuation) => AwaitOn(continuation);
            void AwaitOn(Action continuation) { if (task == null) continuation(); else task.GetAwaiter().UnsafeOnCompleted(continuation); }
        }

        // ---- factories ----
        public static readonly UniTask CompletedTask = default;
        public static UniTask<T> FromResult<T>(T value) => new UniTask<T>(value);
        public static UniTask FromException(Exception ex) => new UniTask(Task.FromException(ex));
        public static UniTask<T> FromException<T>(Exception ex) => new UniTask<T>(Task.FromException<T>(ex));
        public static UniTask FromCanceled(CancellationToken cancellationToken = default) => new UniTask(Task.FromCanceled(Canceled(cancellationToken)));
        public static UniTask<T> FromCanceled<T>(CancellationToken cancellationToken = default) => new UniTask<T>(Task.FromCanceled<T>(Canceled(cancellationToken)));
        static CancellationToken Canceled(CancellationToken ct) => ct.IsCancellationRequested ? ct : new CancellationToken(true);

        public static UniTask Create(Func<UniTask> factory) => factory();
        public static UniTask<T> Create<T>(Func<UniTask<T>> factory) => factory();
        public static void Void(Func<UniTaskVoid> asyncAction) => asyncAction().Forget();
        public static void Void<T>(Func<T, UniTaskVoid> asyncAction, T state) => asyncAction(state).Forget();

        // ---- time and frames (game time, polled every frame on the frame thread) ----
        public static UniTask Delay(int millisecondsDelay, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false) =>
            Delay(TimeSpan.FromMilliseconds(millisecondsDelay), ignoreTimeScale ? DelayType.UnscaledDeltaTime : DelayType.DeltaTime, delayTiming, cancellationToken, cancelImmediately);
        public static UniTask Delay(int millisecondsDelay, PlayerLoopTiming delayTiming, CancellationToken cancellationToken = default, bool cancelImmediately = false) =>
            Delay(TimeSpan.FromMilliseconds(millisecondsDelay), DelayType.DeltaTime, delayTiming, cancellationToken, cancelImmediately);
        public static UniTask Delay(TimeSpan delayTimeSpan, bool ignoreTimeScale = false, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false) =>
            Delay(delayTimeSpan, ignoreTimeScale ? DelayType.UnscaledDeltaTime : DelayType.DeltaTime, delayTiming, cancellationToken, cancelImmediately);
        public static UniTask Delay(int millisecondsDelay, DelayType delayType, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false) =>
            Delay(TimeSpan.FromMilliseconds(millisecondsDelay), delayType, delayTiming, cancellationToken, cancelImmediately);
        /// <summary>
        /// The delayTiming argument, like the timing of the other waits below, is ignored in this
        /// stub: each wait is polled once per frame from Player.OnUpdate. UniTask instead checks it
        /// at the given player loop timing.
        /// </summary>
        public static UniTask Delay(TimeSpan delayTimeSpan, DelayType delayType, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            if (delayTimeSpan < TimeSpan.Zero) throw new ArgumentOutOfRangeException(nameof(delayTimeSpan), "Delay does not allow minus delayTimeSpan. delayTimeSpan:" + delayTimeSpan);
            Func<double> clock = delayType == DelayType.DeltaTime ? () => Time.timeAsDouble : () => Time.realtimeSinceStartupAsDouble;
            double until = clock() + delayTimeSpan.TotalSeconds;
            int frame = Time.frameCount;
            return new UniTask(Frames.Wait(() => Time.frameCount > frame && clock() >= until, cancellationToken, cancelImmediately));
        }

        public static UniTask DelayFrame(int delayFrameCount, PlayerLoopTiming delayTiming = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            if (delayFrameCount < 0) throw new ArgumentOutOfRangeException(nameof(delayFrameCount), "Delay does not allow minus delayFrameCount. delayFrameCount:" + delayFrameCount);
            int until = Time.frameCount + delayFrameCount;
            return new UniTask(Frames.Wait(() => Time.frameCount >= until, cancellationToken, cancelImmediately));
        }
        /// <summary>
        /// In this stub, Yield always waits for a later frame, the same as NextFrame. UniTask's
        /// Yield can resume within the same frame at the next player loop run.
        /// </summary>
        public static UniTask Yield() => NextFrame();
        public static UniTask Yield(PlayerLoopTiming timing) => NextFrame();
        public static UniTask Yield(CancellationToken cancellationToken, bool cancelImmediately = false) => NextFrame(cancellationToken, cancelImmediately);
        public static UniTask Yield(PlayerLoopTiming timing, CancellationToken cancellationToken, bool cancelImmediately = false) => NextFrame(cancellationToken, cancelImmediately);
        public static UniTask NextFrame(PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false) =>
            NextFrame(cancellationToken, cancelImmediately);
        public static UniTask NextFrame(CancellationToken cancellationToken, bool cancelImmediately = false)
        {
            int frame = Time.frameCount;
            return new UniTask(Frames.Wait(() => Time.frameCount > frame, cancellationToken, cancelImmediately));
        }
        public static UniTask WaitUntil(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false) =>
            new UniTask(Frames.Wait(predicate, cancellationToken, cancelImmediately));
        public static UniTask WaitWhile(Func<bool> predicate, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false) =>
            new UniTask(Frames.Wait(() => !predicate(), cancellationToken, cancelImmediately));

        // ---- combinators ----
        public static UniTask WhenAll(params UniTask[] tasks) => new UniTask(Task.WhenAll(tasks.Select(t => t.AsTask())));
        public static UniTask WhenAll(IEnumerable<UniTask> tasks) => new UniTask(Task.WhenAll(tasks.Select(t => t.AsTask())));
        public static UniTask<T[]> WhenAll<T>(params UniTask<T>[] tasks) => new UniTask<T[]>(Task.WhenAll(tasks.Select(t => t.AsTask())));
        public static UniTask<T[]> WhenAll<T>(IEnumerable<UniTask<T>> tasks) => new UniTask<T[]>(Task.WhenAll(tasks.Select(t => t.AsTask())));
        public static UniTask<int> WhenAny(params UniTask[] tasks)
        {
            var all = tasks.Select(t => t.AsTask()).ToArray();
            return new UniTask<int>(Task.WhenAny(all).ContinueWith(w => { w.Result.GetAwaiter().GetResult(); return Array.IndexOf(all, w.Result); }, TaskContinuationOptions.ExecuteSynchronously));
        }
        public static UniTask<(int winArgumentIndex, T result)> WhenAny<T>(params UniTask<T>[] tasks)
        {
            var all = tasks.Select(t => t.AsTask()).ToArray();
            return new UniTask<(int, T)>(Task.WhenAny(all).ContinueWith(w => (Array.IndexOf(all, w.Result), w.Result.GetAwaiter().GetResult()), TaskContinuationOptions.ExecuteSynchronously));
        }

        // ---- threads ----
        public static UniTask RunOnThreadPool(Action action, bool configureAwait = true, CancellationToken cancellationToken = default) => new UniTask(Task.Run(action, cancellationToken));
        /// <summary>
        /// These RunOnThreadPool and Run overloads ignore configureAwait in this stub. In UniTask,
        /// true switches back to the main thread after the work ends.
        /// </summary>
        public static UniTask RunOnThreadPool(Func<UniTask> action, bool configureAwait = true, CancellationToken cancellationToken = default) => new UniTask(Task.Run(() => action().AsTask(), cancellationToken));
        public static UniTask<T> RunOnThreadPool<T>(Func<T> func, bool configureAwait = true, CancellationToken cancellationToken = default) => new UniTask<T>(Task.Run(func, cancellationToken));
        public static UniTask<T> RunOnThreadPool<T>(Func<UniTask<T>> func, bool configureAwait = true, CancellationToken cancellationToken = default) => new UniTask<T>(Task.Run(() => func().AsTask(), cancellationToken));
        public static UniTask Run(Action action, bool configureAwait = true) => RunOnThreadPool(action, configureAwait);
        public static UniTask Run(Func<UniTask> action, bool configureAwait = true) => RunOnThreadPool(action, configureAwait);
        public static UniTask<T> Run<T>(Func<T> func, bool configureAwait = true) => RunOnThreadPool(func, configureAwait);
        public static UniTask<T> Run<T>(Func<UniTask<T>> func, bool configureAwait = true) => RunOnThreadPool(func, configureAwait);
        public static SwitchToMainThreadAwaitable SwitchToMainThread(CancellationToken cancellationToken = default) => new SwitchToMainThreadAwaitable(cancellationToken);
        public static SwitchToMainThreadAwaitable SwitchToMainThread(PlayerLoopTiming timing, CancellationToken cancellationToken = default) => new SwitchToMainThreadAwaitable(cancellationToken);
        public static SwitchToThreadPoolAwaitable SwitchToThreadPool() => new SwitchToThreadPoolAwaitable();
    }

    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        readonly Task<T> task;   // null: completed with `result`
        readonly T result;

        public UniTask(T result) { this.result = result; task = null; }
        public UniTask(Task<T> task) { this.task = task; result = default; }

        public UniTaskStatus Status => Frames.StatusOf(task);
        public Task<T> AsTask() => task ?? Task.FromResult(result);
        public Awaiter GetAwaiter() => new Awaiter(task, result);
        public void Forget() => Frames.Forget(task);
        public IEnumerator ToCoroutine(Action<T> resultHandler = null, Action<Exception> exceptionHandler = null)
        {
            var t = AsTask();
            return Frames.ToCoroutine(t, exceptionHandler, () => resultHandler?.Invoke(t.Result));
        }
        public static implicit operator UniTask(UniTask<T> self) => new UniTask(self.task);
        public override string ToString() => task == null ? "(" + result + ")" : Status.ToString();

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly Task<T> task;
            readonly T result;
            public Awaiter(Task<T> task, T result) { this.task = task; this.result = result; }
            public bool IsCompleted => task == null || task.IsCompleted;
            public T GetResult() => task == null ? result : task.GetAwaiter().GetResult();
            public void OnCompleted(Action continuation) => AwaitOn(continuation);
            public void UnsafeOnCompleted(Action continuation) => AwaitOn(continuation);
            void AwaitOn(Action continuation) { if (task == null) continuation(); else task.GetAwaiter().UnsafeOnCompleted(continuation); }
        }
    }

    /// <summary>The return type of fire-and-forget async methods; their failures are logged.</summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
        public void Forget() { }
    }

    public class UniTaskCompletionSource
    {
        readonly TaskCompletionSource<AsyncUnit> tcs = new TaskCompletionSource<AsyncUnit>();
        public UniTask Task => new UniTask(tcs.Task);
        public bool TrySetResult() => tcs.TrySetResult(AsyncUnit.Default);
        public bool TrySetException(Exception exception) => tcs.TrySetException(exception);
        public bool TrySetCanceled(CancellationToken cancellationToken = default) => tcs.TrySetCanceled(cancellationToken);
        public UniTaskStatus UnsafeGetStatus() => Frames.StatusOf(tcs.Task);
    }

    public class UniTaskCompletionSource<T>
    {
        readonly TaskCompletionSource<T> tcs = new TaskCompletionSource<T>();
        public UniTask<T> Task => new UniTask<T>(tcs.Task);
        public bool TrySetResult(T result) => tcs.TrySetResult(result);
        public bool TrySetException(Exception exception) => tcs.TrySetException(exception);
        public bool TrySetCanceled(CancellationToken cancellationToken = default) => tcs.TrySetCanceled(cancellationToken);
        public UniTaskStatus UnsafeGetStatus() => Frames.StatusOf(tcs.Task);
    }

    public readonly struct SwitchToMainThreadAwaitable
    {
        readonly CancellationToken cancellationToken;
        public SwitchToMainThreadAwaitable(CancellationToken cancellationToken) { this.cancellationToken = cancellationToken; }
        public Awaiter GetAwaiter() => new Awaiter(cancellationToken);
        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            readonly CancellationToken cancellationToken;
            public Awaiter(CancellationToken cancellationToken) { this.cancellationToken = cancellationToken; }
            public bool IsCompleted => Player.OnMainThread;
            public void GetResult() => cancellationToken.ThrowIfCancellationRequested();
            public void OnCompleted(Action continuation) => Player.Post(continuation);
            public void UnsafeOnCompleted(Action continuation) => Player.Post(continuation);
        }
    }

    public readonly struct SwitchToThreadPoolAwaitable
    {
        public Awaiter GetAwaiter() => new Awaiter();
        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            public bool IsCompleted => false;
            public void GetResult() { }
            public void OnCompleted(Action continuation) => ThreadPool.QueueUserWorkItem(_ => continuation());
            public void UnsafeOnCompleted(Action continuation) => ThreadPool.UnsafeQueueUserWorkItem(_ => continuation(), null);
        }
    }

    public readonly struct AsyncOperationAwaiter : ICriticalNotifyCompletion
    {
        readonly AsyncOperation op;
        public AsyncOperationAwaiter(AsyncOperation op) { this.op = op; }
        public bool IsCompleted => op == null || op.isDone;
        public void GetResult() { }
        public void OnCompleted(Action continuation) => UnsafeOnCompleted(continuation);
        public void UnsafeOnCompleted(Action continuation) => op.completed += _ => Frames.OnFrameThread(continuation);
    }

    public static class UniTaskExtensions
    {
        /// <summary>
        /// useCurrentSynchronizationContext is ignored in this stub. UniTask uses it to choose
        /// whether the continuation is posted to the caller's synchronization context.
        /// </summary>
        public static UniTask AsUniTask(this Task task, bool useCurrentSynchronizationContext = true) => new UniTask(task);
        public static UniTask<T> AsUniTask<T>(this Task<T> task, bool useCurrentSynchronizationContext = true) => new UniTask<T>(task);
        public static UniTask AsUniTask<T>(this UniTask<T> task) => task;

        public static UniTask AttachExternalCancellation(this UniTask task, CancellationToken cancellationToken) =>
            new UniTask(Frames.WithCancellation(task.AsTask().ContinueWith(t => { t.GetAwaiter().GetResult(); return AsyncUnit.Default; }, TaskContinuationOptions.ExecuteSynchronously), cancellationToken));
        public static UniTask<T> AttachExternalCancellation<T>(this UniTask<T> task, CancellationToken cancellationToken) =>
            cancellationToken.CanBeCanceled ? new UniTask<T>(Frames.WithCancellation(task.AsTask(), cancellationToken)) : task;
    }

    public static class UnityAsyncExtensions
    {
        public static AsyncOperationAwaiter GetAwaiter(this AsyncOperation asyncOperation) => new AsyncOperationAwaiter(asyncOperation);
        /// <summary>
        /// In this stub, progress gets a single report of 1 when the operation ends, and timing and
        /// cancelImmediately are ignored. UniTask reports the operation's progress on each frame
        /// while it runs.
        /// </summary>
        public static UniTask ToUniTask(this AsyncOperation asyncOperation, IProgress<float> progress = null, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            if (asyncOperation == null || asyncOperation.isDone) return UniTask.CompletedTask;
            var tcs = new TaskCompletionSource<AsyncUnit>();
            asyncOperation.completed += _ => { progress?.Report(1f); tcs.TrySetResult(AsyncUnit.Default); };
            return new UniTask(Frames.WithCancellation(tcs.Task, cancellationToken));
        }
        public static UniTask WithCancellation(this AsyncOperation asyncOperation, CancellationToken cancellationToken) => ToUniTask(asyncOperation, cancellationToken: cancellationToken);

        /// <summary>`await request.SendWebRequest()`: the request, or a UnityWebRequestException when its result is an error.</summary>
        public static UniTask<UnityWebRequest>.Awaiter GetAwaiter(this UnityWebRequestAsyncOperation asyncOperation) => ToUniTask(asyncOperation).GetAwaiter();
        /// <summary>
        /// As with the other ToUniTask, progress gets only a final report of 1 here, and timing and
        /// cancelImmediately are ignored. UniTask reports the request's progress every frame.
        /// </summary>
        public static UniTask<UnityWebRequest> ToUniTask(this UnityWebRequestAsyncOperation asyncOperation, IProgress<float> progress = null, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default, bool cancelImmediately = false)
        {
            if (asyncOperation == null) throw new ArgumentNullException(nameof(asyncOperation));
            var tcs = new TaskCompletionSource<UnityWebRequest>();
            asyncOperation.completed += _ =>
            {
                var req = asyncOperation.webRequest;
                progress?.Report(1f);
                if (req.result == UnityWebRequest.Result.Success) tcs.TrySetResult(req);
                else tcs.TrySetException(new UnityWebRequestException(req));
            };
            if (cancellationToken.CanBeCanceled && !tcs.Task.IsCompleted)
                cancellationToken.Register(() => { if (!asyncOperation.isDone) asyncOperation.webRequest?.Abort(); });
            return new UniTask<UnityWebRequest>(Frames.WithCancellation(tcs.Task, cancellationToken));
        }
        public static UniTask<UnityWebRequest> WithCancellation(this UnityWebRequestAsyncOperation asyncOperation, CancellationToken cancellationToken) => ToUniTask(asyncOperation, cancellationToken: cancellationToken);

        /// <summary>Runs the coroutine on the given behaviour.</summary>
        public static UniTask ToUniTask(this IEnumerator enumerator, MonoBehaviour coroutineRunner) => Frames.RunCoroutine(enumerator, coroutineRunner, default);
        /// <summary>Runs the coroutine on a hidden runner object.</summary>
        public static UniTask ToUniTask(this IEnumerator enumerator, PlayerLoopTiming timing = PlayerLoopTiming.Update, CancellationToken cancellationToken = default) =>
            Frames.RunCoroutine(enumerator, null, cancellationToken);
    }

    /// <summary>An awaited web request whose result is an error (connection, HTTP status, data processing).</summary>
    public class UnityWebRequestException : Exception
    {
        public UnityWebRequest UnityWebRequest { get; }
        public UnityWebRequest.Result Result { get; }
        public string Error { get; }
        public string Text { get; }
        public long ResponseCode { get; }
        public Dictionary<string, string> ResponseHeaders { get; }

        public UnityWebRequestException(UnityWebRequest unityWebRequest)
        {
            UnityWebRequest = unityWebRequest;
            Result = unityWebRequest.result;
            Error = unityWebRequest.error;
            ResponseCode = unityWebRequest.responseCode;
            ResponseHeaders = unityWebRequest.GetResponseHeaders();
            if (unityWebRequest.downloadHandler is DownloadHandlerBuffer buffer)
            {
                try { Text = buffer.text; } catch (Exception) { Text = null; }
            }
        }
        public override string Message => string.IsNullOrEmpty(Text) ? Error : Error + Environment.NewLine + Text;
    }

    public static class UniTaskCancellationExtensions
    {
        /// <summary>A token cancelled when the object is destroyed.</summary>
        public static CancellationToken GetCancellationTokenOnDestroy(this GameObject gameObject) => Frames.TokenOnDestroy(gameObject);
        /// <summary>
        /// Both overloads cancel the token only when a frame poll finds the object destroyed, so
        /// cancellation arrives on a later frame. UniTask cancels the token from the object's
        /// OnDestroy.
        /// </summary>
        public static CancellationToken GetCancellationTokenOnDestroy(this Component component) => Frames.TokenOnDestroy(component == null ? null : component.gameObject);
    }

    /// <summary>The frame-driven machinery behind the stand-in (polled in Player.OnUpdate).</summary>
    internal static class Frames
    {
        sealed class Waiter { public Func<bool> done; public TaskCompletionSource<AsyncUnit> tcs; public CancellationToken ct; }
        static readonly List<Waiter> waiters = new List<Waiter>();
        static readonly List<(GameObject go, CancellationTokenSource cts)> watched = new List<(GameObject, CancellationTokenSource)>();
        static bool subscribed;

        static void Ensure()
        {
            if (LibraryFrameHook.Ensure(Tick, ref subscribed)) return;
            lock (waiters) waiters.Clear();
            PollDestroyed();
        }

        internal static Task Wait(Func<bool> done, CancellationToken ct, bool cancelImmediately)
        {
            if (ct.IsCancellationRequested) return Task.FromCanceled(ct);
            var w = new Waiter { done = done, tcs = new TaskCompletionSource<AsyncUnit>(), ct = ct };
            if (cancelImmediately && ct.CanBeCanceled) ct.Register(() => w.tcs.TrySetCanceled(ct));
            Ensure();
            lock (waiters) waiters.Add(w);
            return w.tcs.Task;
        }

        static void Tick()
        {
            Waiter[] now;
            lock (waiters) now = waiters.ToArray();
            foreach (var w in now)
            {
                bool finished;
                if (w.tcs.Task.IsCompleted) finished = true;
                else if (w.ct.IsCancellationRequested) finished = w.tcs.TrySetCanceled(w.ct) || true;
                else
                {
                    try { finished = w.done(); if (finished) w.tcs.TrySetResult(AsyncUnit.Default); }
                    catch (Exception e) { finished = true; w.tcs.TrySetException(e); }
                }
                if (finished) lock (waiters) waiters.Remove(w);
            }
            PollDestroyed();
        }

        static void PollDestroyed()
        {
            (GameObject go, CancellationTokenSource cts)[] gone;
            lock (watched) { gone = watched.Where(w => w.go == null).ToArray(); watched.RemoveAll(w => w.go == null); }
            foreach (var g in gone) { try { g.cts.Cancel(); } catch (Exception e) { Debug.LogException(e); } }
        }

        internal static CancellationToken TokenOnDestroy(GameObject go)
        {
            if (go == null) return new CancellationToken(true);
            lock (watched)
                foreach (var w in watched) if (ReferenceEquals(w.go, go)) return w.cts.Token;
            var cts = new CancellationTokenSource();
            lock (watched) watched.Add((go, cts));
            Ensure();
            return cts.Token;
        }

        internal static Task<T> WithCancellation<T>(Task<T> task, CancellationToken ct)
        {
            if (!ct.CanBeCanceled || task.IsCompleted) return task;
            if (ct.IsCancellationRequested) return Task.FromCanceled<T>(ct);
            var tcs = new TaskCompletionSource<T>();
            var reg = ct.Register(() => tcs.TrySetCanceled(ct));
            task.ContinueWith(t =>
            {
                reg.Dispose();
                if (t.IsCanceled) tcs.TrySetCanceled();
                else if (t.IsFaulted) tcs.TrySetException(t.Exception.InnerExceptions);
                else tcs.TrySetResult(t.Result);
            }, TaskContinuationOptions.ExecuteSynchronously);
            return tcs.Task;
        }

        internal static void OnFrameThread(Action a)
        {
            if (Player.OnMainThread) a(); else Player.Post(a);
        }

        internal static UniTaskStatus StatusOf(Task t) =>
            t == null || t.Status == TaskStatus.RanToCompletion ? UniTaskStatus.Succeeded :
            t.IsCanceled ? UniTaskStatus.Canceled : t.IsFaulted ? UniTaskStatus.Faulted : UniTaskStatus.Pending;

        internal static void Log(Exception e)
        {
            if (e is AggregateException a && a.InnerExceptions.Count == 1) e = a.InnerException;
            if (e is OperationCanceledException) return;
            Debug.LogException(e);
        }

        internal static void Forget(Task task)
        {
            if (task == null) return;
            if (task.IsCompleted) { if (task.IsFaulted) Log(task.Exception); return; }
            task.ContinueWith(t => Log(t.Exception), CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        internal static IEnumerator ToCoroutine(Task task, Action<Exception> exceptionHandler, Action onResult = null)
        {
            while (!task.IsCompleted) yield return null;
            if (task.IsFaulted || task.IsCanceled)
            {
                Exception e = task.IsCanceled ? new OperationCanceledException() : task.Exception.InnerException;
                if (exceptionHandler != null) exceptionHandler(e);
                else ExceptionDispatchInfo.Capture(e).Throw();
                yield break;
            }
            onResult?.Invoke();
        }

        // ---- coroutines as tasks ----
        sealed class CoroutineRunner : MonoBehaviour { }
        static MonoBehaviour hiddenRunner;

        internal static UniTask RunCoroutine(IEnumerator enumerator, MonoBehaviour runner, CancellationToken ct)
        {
            if (runner == null)
            {
                if (hiddenRunner == null)
                {
                    var go = new GameObject("UniTaskCoroutineRunner") { hideFlags = HideFlags.HideAndDontSave };
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    hiddenRunner = go.AddComponent<CoroutineRunner>();
                }
                runner = hiddenRunner;
            }
            var tcs = new TaskCompletionSource<AsyncUnit>();
            var co = runner.StartCoroutine(Drive(enumerator, tcs));
            Wait(() => co.done || co.stopped, ct, false).ContinueWith(t =>
            {
                if (t.IsCanceled) { runner.StopCoroutine(co); tcs.TrySetCanceled(ct); }
                else tcs.TrySetCanceled();   // stopped before its end (runner disabled or destroyed)
            }, TaskContinuationOptions.ExecuteSynchronously);
            return new UniTask(tcs.Task);
        }

        static IEnumerator Drive(IEnumerator e, TaskCompletionSource<AsyncUnit> tcs)
        {
            while (true)
            {
                object current;
                try
                {
                    if (!e.MoveNext()) break;
                    current = e.Current;
                }
                catch (Exception ex) { tcs.TrySetException(ex); yield break; }
                yield return current;
            }
            tcs.TrySetResult(AsyncUnit.Default);
        }
    }
}

namespace Cysharp.Threading.Tasks.CompilerServices
{
    public struct AsyncUniTaskMethodBuilder
    {
        AsyncTaskMethodBuilder inner;
        public static AsyncUniTaskMethodBuilder Create() => new AsyncUniTaskMethodBuilder { inner = AsyncTaskMethodBuilder.Create() };
        public UniTask Task => new UniTask(inner.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => inner.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => inner.SetStateMachine(stateMachine);
        public void SetResult() => inner.SetResult();
        public void SetException(Exception exception) => inner.SetException(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    public struct AsyncUniTaskMethodBuilder<T>
    {
        AsyncTaskMethodBuilder<T> inner;
        public static AsyncUniTaskMethodBuilder<T> Create() => new AsyncUniTaskMethodBuilder<T> { inner = AsyncTaskMethodBuilder<T>.Create() };
        public UniTask<T> Task => new UniTask<T>(inner.Task);
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => inner.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => inner.SetStateMachine(stateMachine);
        public void SetResult(T result) => inner.SetResult(result);
        public void SetException(Exception exception) => inner.SetException(exception);
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }

    /// <summary>Builder of `async UniTaskVoid` methods: an exception is logged with Debug.LogException.</summary>
    public struct AsyncUniTaskVoidMethodBuilder
    {
        AsyncTaskMethodBuilder inner;
        public static AsyncUniTaskVoidMethodBuilder Create() => new AsyncUniTaskVoidMethodBuilder { inner = AsyncTaskMethodBuilder.Create() };
        public UniTaskVoid Task => default;
        public void Start<TStateMachine>(ref TStateMachine stateMachine) where TStateMachine : IAsyncStateMachine => inner.Start(ref stateMachine);
        public void SetStateMachine(IAsyncStateMachine stateMachine) => inner.SetStateMachine(stateMachine);
        public void SetResult() => inner.SetResult();
        public void SetException(Exception exception)
        {
            Frames.Log(exception);
            inner.SetResult();
        }
        public void AwaitOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : INotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitOnCompleted(ref awaiter, ref stateMachine);
        public void AwaitUnsafeOnCompleted<TAwaiter, TStateMachine>(ref TAwaiter awaiter, ref TStateMachine stateMachine)
            where TAwaiter : ICriticalNotifyCompletion where TStateMachine : IAsyncStateMachine => inner.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
    }
}
