namespace RalbeVex.Public
{
    /// <summary>
    /// The support page. Only a device build has an in-app web view; everywhere else the support
    /// contact opens outside the app (the support mail through Application.OpenURL), so no web view
    /// is ever shown over the game.
    /// </summary>
    public class AY_WebView
    {
        private const string logTag = "webview";

        private static bool isWebViewShown = false;

        public static void Init()
        {
            isWebViewShown = false;
        }

        public static void ShowSupport()
        {
            AY_DebugForAY.Log(logTag, "ShowSupport");
            AY_RalbeVex.SendSupportMail();
        }

        public static void HideSupport()
        {
            isWebViewShown = false;
        }

        public static bool IsWebViewShown()
        {
            return isWebViewShown;
        }
    }
}
