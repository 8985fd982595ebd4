// Stand-in for the Firebase app core (Firebase.FirebaseApp) and its main-thread task extension (Firebase.Extensions).
// The dependency check always finds everything available; continuations run on the frame thread.
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityStub;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableDisabled,
        UnavailableInvalid,
        UnavilableMissing,
        UnavailablePermission,
        UnavailableUpdaterequired,
        UnavailableUpdating,
        UnavailableOther,
    }

    public enum LogLevel { Verbose, Debug, Info, Warning, Error, Assert }

    public sealed class FirebaseApp
    {
        static FirebaseApp defaultInstance;

        FirebaseApp(string name) { Name = name; }

        public string Name { get; }

        /// <summary>How much the SDK itself logs; kept, the stand-in logs nothing of its own beyond its events.</summary>
        public static LogLevel LogLevel { get; set; } = LogLevel.Info;

        /// <summary>The app named "[DEFAULT]", created on first use.</summary>
        public static FirebaseApp DefaultInstance => defaultInstance ??= new FirebaseApp("[DEFAULT]");

        /// <summary>Nothing needs installing here: the task completes at once with Available.</summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}

namespace Firebase.Extensions
{
    public static class TaskExtension
    {
        /// <summary>Runs the continuation on the frame thread once the task ends (whatever its outcome);
        /// the returned task ends when the continuation has run, faulted with its exception if it threw.</summary>
        public static Task ContinueWithOnMainThread(this Task task, Action<Task> continuation)
        {
            var done = new TaskCompletionSource<bool>();
            task.ContinueWith(t => Player.Post(() => Run(() => continuation(t), done)), TaskScheduler.Default);
            return done.Task;
        }

        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation)
        {
            var done = new TaskCompletionSource<bool>();
            task.ContinueWith(t => Player.Post(() => Run(() => continuation(t), done)), TaskScheduler.Default);
            return done.Task;
        }

        static void Run(Action action, TaskCompletionSource<bool> done)
        {
            try
            {
                action();
                done.SetResult(true);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                done.SetException(e);
            }
        }
    }
}
