// Stand-in for the Unity engine (UnityEngine): Debug and StackTraceUtility (logs to the console and to Application.logMessageReceived).
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { LogException(exception, null); }

        /// <summary>
        /// The context object is ignored. In Unity it only picks the object that the editor
        /// highlights for the message.
        /// </summary>
        public static void LogException(Exception exception, Object context)
        {
            string condition = exception.GetType().FullName + ": " + exception.Message;
            Emit(LogType.Exception, condition, exception.StackTrace ?? "");
        }

        /// <summary>Pauses the editor; a player has none, so it does nothing.</summary>
        public static void Break() { }

        private static void Write(LogType type, object message)
        {
            Emit(type, message == null ? "Null" : message.ToString(), type == LogType.Log ? "" : Environment.StackTrace);
        }

        private static void Emit(LogType type, string condition, string stackTrace)
        {
            string line = type == LogType.Log ? condition : type + ": " + condition;
            if (type == LogType.Exception) line += Environment.NewLine + stackTrace;
            Console.WriteLine(line);
            Application.RaiseLog(condition, stackTrace, type);
        }
    }

    public static class StackTraceUtility
    {
        /// <summary>
        /// Gives .NET's own stack trace format rather than Unity's, and the trace includes the
        /// frames of this call itself.
        /// </summary>
        public static string ExtractStackTrace() { return Environment.StackTrace; }
    }
}
