// Stand-in for UnityEngine.Screen and SystemInfo: a fixed portrait phone screen and a desktop device description.

namespace UnityEngine
{
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static float dpi => 320f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }

    public static class SystemInfo
    {
        public static string deviceModel => "PC";
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
    }
}
