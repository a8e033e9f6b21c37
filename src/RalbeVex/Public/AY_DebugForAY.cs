/*
 * The SDK's logger: every message starts with its tag ("[ay] ..."). Plain and formatted logs are
 * written only while the sys value debug_log_enable is above 0 (AY_RalbeVex.SetDebug turns it on);
 * warnings and errors are always written.
 */
using UnityEngine;

namespace RalbeVex.Public
{
    public class AY_DebugForAY
    {
        private static bool IsLogEnabled()
        {
            return AY_Data.GetInt("sys", "debug_log_enable") > 0;
        }

        private static string Tagged(string tag, string message)
        {
            return "[" + tag + "] " + message;
        }

        public static void Log(string tag, string message)
        {
            if (IsLogEnabled())
            {
                Debug.Log(Tagged(tag, message));
            }
        }

        public static void LogFormat(string tag, string format, params object[] args)
        {
            if (IsLogEnabled())
            {
                Debug.Log(Tagged(tag, string.Format(format, args)));
            }
        }

        public static void LogWarning(string tag, string message)
        {
            Debug.LogWarning(Tagged(tag, message));
        }

        public static void LogError(string tag, string message)
        {
            Debug.LogError(Tagged(tag, message));
        }

        public static void LogErrorFormat(string tag, string format, params object[] args)
        {
            Debug.LogError(Tagged(tag, string.Format(format, args)));
        }
    }
}
