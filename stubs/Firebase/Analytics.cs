// Stand-in for Firebase Analytics (Firebase.Analytics): each event is printed as one line `[analytics] name {param=value, ...}`.
// Names that the real SDK would reject (empty, too long, not a letter then letters, digits or _) are dropped with a warning.
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, double parameterValue) { Name = parameterName; Value = parameterValue; }

        internal string Name { get; }
        internal object Value { get; }

        internal string Text => Value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : Value?.ToString() ?? "";
    }

    public static class FirebaseAnalytics
    {
        static readonly Regex ValidName = new Regex("^[A-Za-z][A-Za-z0-9_]{0,39}$");

        public static void LogEvent(string name) => LogEvent(name, new Parameter[0]);

        public static void LogEvent(string name, string parameterName, string parameterValue) =>
            LogEvent(name, new Parameter(parameterName, parameterValue));

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            if (name == null || !ValidName.IsMatch(name))
            {
                Debug.LogWarning("[analytics] event dropped: invalid name \"" + name + "\"");
                return;
            }
            var list = (parameters ?? new Parameter[0]).Where(p => p != null).Select(p => p.Name + "=" + p.Text);
            Debug.Log("[analytics] " + name + " {" + string.Join(", ", list) + "}");
        }
    }
}
