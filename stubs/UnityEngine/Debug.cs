// Stand-in for UnityEngine.Debug: logs to stdout (warnings/errors prefixed) and through Application.logMessageReceived.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Assert (1) is absent here; Unity defines it between Error and Warning.
    /// </summary>
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        // Host switch: false keeps logs off the console (logMessageReceived still fires).
        public static bool ConsoleOutput = true;

        /// <summary>
        /// The stack trace given to logMessageReceived is always empty here; Unity passes the
        /// caller's stack by default.
        /// </summary>
        public static void Log(object message) => Write(message, LogType.Log, "");
        public static void LogWarning(object message) => Write(message, LogType.Warning, "");
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Write(message, LogType.Error, "");
        public static void LogException(Exception exception)
        {
            if (ConsoleOutput) Console.WriteLine("[Exception] " + exception);
            Application.RaiseLog(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

        static void Write(object message, LogType type, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            if (ConsoleOutput)
            {
                string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "[Warning] " : "[" + type + "] ";
                Console.WriteLine(prefix + text);
            }
            Application.RaiseLog(text, stackTrace, type);
        }
    }
}
