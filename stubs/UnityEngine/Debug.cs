// Stand-in for UnityEngine.Debug: the log goes to standard output; errors are also counted for the host and tests.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object s_Lock = new object();

        /// <summary>Number of errors and exceptions logged so far.</summary>
        public static int ErrorCount { get; private set; }

        /// <summary>The most recent errors and exceptions (up to 50).</summary>
        public static readonly List<string> LastErrors = new List<string>();

        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("WARNING: ", message);
        public static void LogWarning(object message, Object context) => Write("WARNING: ", message);
        public static void LogError(object message) => Error(message?.ToString() ?? "Null");
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Error(exception.ToString());

        static void Error(string text)
        {
            lock (s_Lock)
            {
                ErrorCount++;
                LastErrors.Add(text);
                if (LastErrors.Count > 50) LastErrors.RemoveAt(0);
            }
            Write("ERROR: ", text);
        }

        static void Write(string prefix, object message)
        {
            lock (s_Lock) Console.Out.WriteLine(prefix + (message?.ToString() ?? "Null"));
        }

        /// <summary>Forgets the counted errors.</summary>
        public static void ClearErrors()
        {
            lock (s_Lock) { ErrorCount = 0; LastErrors.Clear(); }
        }
    }
}
