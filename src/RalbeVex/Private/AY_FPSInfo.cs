namespace RalbeVex.Private
{
    /// <summary>
    /// The frame-rate readout of debug mode; it is on while debug logging is on.
    /// </summary>
    public class AY_FPSInfo
    {
        private static bool isShowFPS = false;

        public static void ShowFPS(bool isShow)
        {
            isShowFPS = isShow;
        }
    }
}
