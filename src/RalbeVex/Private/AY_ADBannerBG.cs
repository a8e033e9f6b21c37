using RalbeVex.Public;

namespace RalbeVex.Private
{
    /// <summary>
    /// The background strip behind the ad banner: shown while a banner is up, in the style of the
    /// current view.
    /// </summary>
    public class AY_ADBannerBG
    {
        private static bool isShow = false;
        private static AY_AdBannerBGStyle style;

        public static void Show()
        {
            if (isShow) {
                return;
            }
            isShow = true;
            AY_DebugForAY.Log("ads", "AY_ADBannerBG Show: " + style);
        }

        public static void Hide()
        {
            if (!isShow) {
                return;
            }
            isShow = false;
            AY_DebugForAY.Log("ads", "AY_ADBannerBG Hide");
        }

        public static void SetStyle(AY_AdBannerBGStyle bgStyle)
        {
            style = bgStyle;
        }
    }
}
