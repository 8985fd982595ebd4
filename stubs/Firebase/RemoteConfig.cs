// Stand-in for Firebase Remote Config (Firebase.RemoteConfig): answers the defaults the app sets, overridden by a local JSON file.
// The file stands for the server's template: remote_config.json in Application.persistentDataPath, or the file named by
// the setting REMOTE_CONFIG_FILE; one object of key -> value. Its values count as the activated ones (as the real SDK
// keeps the last activated values on the device), and a change to the file is seen on the next read; FetchAsync reads it
// and reports the outcome in Info, ActivateAsync reports whether a fetch was waiting.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus { Success, Failure, Pending }

    public enum FetchFailureReason { Invalid, Throttled, Error }

    public enum ValueSource { StaticValue, RemoteValue, DefaultValue }

    public struct ConfigValue
    {
        static readonly Regex BoolTrue = new Regex("^(1|true|t|yes|y|on)$", RegexOptions.IgnoreCase);
        static readonly Regex BoolFalse = new Regex("^(0|false|f|no|n|off|)$", RegexOptions.IgnoreCase);

        internal ConfigValue(string text, ValueSource source) { StringValue = text ?? ""; Source = source; }

        /// <summary>The value as text; "" for a key that has neither a remote nor a default value.</summary>
        public string StringValue { get; }

        public ValueSource Source { get; }

        /// <summary>1/true/t/yes/y/on are true, 0/false/f/no/n/off and "" false (any case); other text throws, as in the SDK.</summary>
        public bool BooleanValue
        {
            get
            {
                var text = StringValue ?? "";
                if (BoolTrue.IsMatch(text)) return true;
                if (BoolFalse.IsMatch(text)) return false;
                throw new FormatException("ConfigValue '" + text + "' is not a boolean value");
            }
        }

        /// <summary>The text read as an invariant-culture number; throws for text that is not one ("" too).</summary>
        public double DoubleValue => Convert.ToDouble(StringValue, CultureInfo.InvariantCulture);
    }

    public class ConfigSettings
    {
        public ulong FetchTimeoutInMilliseconds { get; set; } = 30000;
        public ulong MinimumFetchInternalInMilliseconds { get; set; } = 12 * 60 * 60 * 1000;
    }

    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
        public FetchFailureReason LastFetchFailureReason { get; internal set; } = FetchFailureReason.Invalid;
        /// <summary>When the last successful fetch ended (the Unix epoch before any).</summary>
        public DateTime FetchTime { get; internal set; } = DateTime.UnixEpoch;
        public DateTime ThrottledEndTime { get; internal set; } = DateTime.UnixEpoch;
    }

    public sealed class FirebaseRemoteConfig
    {
        static FirebaseRemoteConfig defaultInstance;

        readonly object gate = new object();
        readonly Dictionary<string, string> defaults = new Dictionary<string, string>();
        ConfigSettings settings = new ConfigSettings();
        readonly ConfigInfo info = new ConfigInfo();
        bool fetchedNotActivated;

        // the file's values, read again when its path, time or size changes
        string cachedPath;
        DateTime cachedTime;
        long cachedLength = -1;
        Dictionary<string, string> cachedValues = new Dictionary<string, string>();

        public static FirebaseRemoteConfig DefaultInstance => defaultInstance ??= new FirebaseRemoteConfig();

        public ConfigSettings ConfigSettings
        {
            get { lock (gate) return new ConfigSettings { FetchTimeoutInMilliseconds = settings.FetchTimeoutInMilliseconds, MinimumFetchInternalInMilliseconds = settings.MinimumFetchInternalInMilliseconds }; }
        }

        public ConfigInfo Info => info;

        /// <summary>The file that stands for the server: REMOTE_CONFIG_FILE, else remote_config.json in the data folder.</summary>
        public static string FilePath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("REMOTE_CONFIG_FILE");
                return string.IsNullOrEmpty(p) ? Path.Combine(Application.persistentDataPath, "remote_config.json") : Path.GetFullPath(p);
            }
        }

        /// <summary>Replaces the in-app defaults; each value is kept as the text the SDK would store
        /// (true/false for booleans, invariant numbers).</summary>
        public Task SetDefaultsAsync(IDictionary<string, object> defaults)
        {
            lock (gate)
            {
                this.defaults.Clear();
                if (defaults != null)
                    foreach (var pair in defaults) this.defaults[pair.Key] = AsText(pair.Value);
            }
            return Task.CompletedTask;
        }

        public Task SetConfigSettingsAsync(ConfigSettings settings)
        {
            lock (gate) this.settings = settings ?? new ConfigSettings();
            return Task.CompletedTask;
        }

        /// <summary>Reads the file. A missing file is a server with no parameters (success); a file that is not a
        /// JSON object fails the fetch (the task faults, Info says Failure/Error).</summary>
        public Task FetchAsync(TimeSpan cacheExpiration)
        {
            lock (gate)
            {
                try
                {
                    ReadFile(force: true);
                    info.LastFetchStatus = LastFetchStatus.Success;
                    info.FetchTime = DateTime.Now;
                    fetchedNotActivated = true;
                    return Task.CompletedTask;
                }
                catch (Exception e)
                {
                    info.LastFetchStatus = LastFetchStatus.Failure;
                    info.LastFetchFailureReason = FetchFailureReason.Error;
                    Debug.LogWarning("[remote config] fetch failed: " + e.Message);
                    return Task.FromException(e);
                }
            }
        }

        /// <summary>True when a fetch was waiting to be activated.</summary>
        public Task<bool> ActivateAsync()
        {
            lock (gate)
            {
                bool any = fetchedNotActivated;
                fetchedNotActivated = false;
                return Task.FromResult(any);
            }
        }

        /// <summary>The file's value for the key, else the default, else "" (static).</summary>
        public ConfigValue GetValue(string key)
        {
            lock (gate)
            {
                try { ReadFile(force: false); }
                catch (Exception e) { Debug.LogWarning("[remote config] " + FilePath + " ignored: " + e.Message); }
                if (key != null && cachedValues.TryGetValue(key, out var remote)) return new ConfigValue(remote, ValueSource.RemoteValue);
                if (key != null && defaults.TryGetValue(key, out var value)) return new ConfigValue(value, ValueSource.DefaultValue);
                return new ConfigValue("", ValueSource.StaticValue);
            }
        }

        void ReadFile(bool force)
        {
            var path = FilePath;
            if (!File.Exists(path))
            {
                cachedPath = path; cachedLength = -1; cachedValues = new Dictionary<string, string>();
                return;
            }
            var fileInfo = new FileInfo(path);
            if (!force && path == cachedPath && fileInfo.LastWriteTimeUtc == cachedTime && fileInfo.Length == cachedLength) return;
            // remember the file even when it is bad, so that it is reported once, not on every read
            cachedPath = path; cachedTime = fileInfo.LastWriteTimeUtc; cachedLength = fileInfo.Length;
            cachedValues = new Dictionary<string, string>();
            var root = JToken.Parse(File.ReadAllText(path, Encoding.UTF8)) as JObject
                ?? throw new FormatException(path + " does not hold a JSON object");
            foreach (var property in root.Properties()) cachedValues[property.Name] = AsText(property.Value);
        }

        static string AsText(object value)
        {
            switch (value)
            {
                case null: return "";
                case JValue v when v.Type == JTokenType.Null: return "";
                case JValue v: return AsText(v.Value);
                case JToken t: return t.ToString(Formatting.None);
                case bool b: return b ? "true" : "false";
                case string s: return s;
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }
    }
}
