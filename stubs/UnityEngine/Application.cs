// Stand-in for UnityEngine.Application: the game runs as in the editor on a desktop; paths are settable by the host.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
        Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        static string s_PersistentDataPath;

        public static RuntimePlatform platform => RuntimePlatform.WindowsEditor;
        public static bool isEditor => true;

        /// <summary>The project's asset folder (the game's src/ folder); the start and the tests set it.</summary>
        public static string dataPath { get; set; } = Environment.CurrentDirectory;

        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath != null) return s_PersistentDataPath;
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                return string.IsNullOrEmpty(dir) ? Path.Combine(Path.GetTempPath(), "wordgame-data") : dir;
            }
            set { s_PersistentDataPath = value; }
        }

        public static string streamingAssetsPath => dataPath + "/StreamingAssets";

        /// <summary>
        /// This is always LAN here, whatever the connection, whereas Unity reports the device's
        /// actual state, including NotReachable when offline.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// This is always English here, whereas Unity returns the device's language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The last URL given to OpenURL (nothing is opened).</summary>
        public static string lastOpenedURL { get; private set; }

        public static void OpenURL(string url)
        {
            lastOpenedURL = url;
            Console.Error.WriteLine("OpenURL: " + url);
        }
    }
}
