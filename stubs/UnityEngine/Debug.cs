// Stand-in for UnityEngine.Debug: writes log messages to standard error (stdout stays for the start's own output).
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static string Text(object message) => message == null ? "Null" : message.ToString();

        public static void Log(object message) => Console.Error.WriteLine(Text(message));
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + Text(message));
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + Text(message));
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }
}
