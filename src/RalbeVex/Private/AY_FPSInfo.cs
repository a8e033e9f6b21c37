namespace RalbeVex.Private
{
    /// <summary>
    /// The frame-rate readout of debug mode; it is on while debug logging is on.
    /// </summary>
    public class AY_FPSInfo
    {
        public static void ShowFPS(bool isShow)
        {
        }
    }
}
