// Stand-in for UnityEngine.TouchScreenKeyboard: an on-screen keyboard whose text and state the host sets; nothing is shown.

namespace UnityEngine
{
    public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1 }

    public class TouchScreenKeyboard
    {
        public string text { get; set; }
        public bool active { get; set; }
        public bool done { get; set; }
        public bool wasCanceled { get; set; }

        public static bool hideInput { get; set; }
        public static Rect area => new Rect(0f, 0f, 0f, 0f);

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection,
            bool multiline, bool secure, bool alert)
        {
            return new TouchScreenKeyboard { text = text, active = true };
        }
    }
}
