// Stand-in for UnityEngine.Debug: the log goes to standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object s_Lock = new object();

        public static void Log(object message) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("WARNING: ", message);
        public static void LogError(object message) => Write("ERROR: ", message);
        public static void LogException(Exception exception) => Write("ERROR: ", exception);

        /// <summary>
        /// Levels differ only by their prefix here, while Unity also records each entry's log type
        /// and stack trace.
        /// </summary>
        static void Write(string prefix, object message)
        {
            lock (s_Lock) Console.Out.WriteLine(prefix + (message?.ToString() ?? "Null"));
        }
    }
}
