/*
 * Starts every test the way the app starts: scenes registered and persistent objects created, in a
 * new temporary data folder. The data-path environment variable is set before PlayerPrefs are
 * reloaded, so every saved value starts empty. Game time is stepped instead of waited in real
 * time. Log lines are captured so Do and Logged can see what calls printed. Parallel runs are
 * switched off for the assembly, since PlayerPrefs, the environment, Player and the scenes are
 * shared across the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStub;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>
    /// Each test starts the app as the start does (scenes registered, persistent objects made), in
    /// a fresh data folder, with game time stepped fast; commands are the player's typed ones.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        /// <summary>
        /// Appended from the log event and read by the helpers, always under a lock on the list.
        /// </summary>
        protected readonly List<string> Logs = new List<string>();
        readonly string data = Path.Combine(Path.GetTempPath(), "program-tests-" + Guid.NewGuid().ToString("N"));

        protected SceneTest()
        {
            // Has to come before Reload so that PlayerPrefs are read from the new, empty folder.
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", data);
            PlayerPrefs.Reload();
            Player.Reset();
            InputState.Clear();
            // With real time off, Wait and RunUntil step game time instead of sleeping.
            Player.Realtime = false;
            Debug.Logged += OnLog;
            Scenes.Register();
            Scenes.CreatePersistent();
        }

        void OnLog(LogType type, string text) { lock (Logs) Logs.Add(text); }

        protected void Load(string scene)
        {
            SceneManager.LoadScene(scene);
            // The pending load is applied at once, and the extra frame lets the new scene's
            // objects run before the test acts.
            SceneManager.ProcessPending();
            Player.Frames(1);
        }

        protected void Run(params string[] commands)
        {
            foreach (var c in commands) Commands.Execute(c);
        }

        protected static GameObject Obj(string path) => Commands.Find(path);
        protected static T Get<T>(string path) => Commands.Find(path).GetComponent<T>();
        protected bool Logged(string text) { lock (Logs) return Logs.Any(l => l.Contains(text)); }
        /// <summary>
        /// Fails with "timed out" when the condition is still false after the given seconds of game
        /// time (20 by default).
        /// </summary>
        protected void WaitFor(Func<bool> condition, float seconds = 20) => Assert.True(Player.RunUntil(condition, seconds), "timed out");

        /// <summary>Runs a `call` command and waits for its coroutine or task to end; returns what it printed last.</summary>
        protected string Do(string command)
        {
            // The label is the method part of the command: "call APIRequest
            // APIRequest.ApiProfileUser" gives "APIRequest.ApiProfileUser".
            string label = Regex.Match(command, @"^call \S+ (\S+)").Groups[1].Value;
            bool Ended(string l) => l.StartsWith("[coroutine] " + label + " done") || l.StartsWith("[task] " + label + " ");
            int before;
            // End lines already logged for this label are counted first, so an earlier run of the
            // same method cannot end the wait.
            lock (Logs) before = Logs.Count(Ended);
            Run(command);
            WaitFor(() => { lock (Logs) return Logs.Count(Ended) > before; });
            // Returns the last callback or task line for the label, or null when none was printed.
            lock (Logs) return Logs.LastOrDefault(l => l.StartsWith("[callback] " + label + "(") || l.StartsWith("[task] " + label + " "));
        }

        public virtual void Dispose()
        {
            Debug.Logged -= OnLog;
            Player.Reset();
            // A folder that is still held open is left behind rather than failing the test.
            try { Directory.Delete(data, true); } catch (IOException) { }
        }
    }
}
