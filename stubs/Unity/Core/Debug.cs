// Stand-in for UnityEngine.Debug: prints to the console (unless PrintToConsole is off) and raises Debug.OnLog so the
// start program and tests can show or capture the log. Drawing calls draw nothing (there is no scene view).
using System;

namespace UnityEngine
{
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static event Action<LogType, string> OnLog;
        public static bool PrintToConsole = true;

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            if (PrintToConsole)
            {
                string prefix = type == LogType.Log ? "" : "[" + type + "] ";
                if (type == LogType.Log || type == LogType.Warning) Console.WriteLine(prefix + text);
                else Console.Error.WriteLine(prefix + text);
            }
            OnLog?.Invoke(type, text);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception);
    }
}
