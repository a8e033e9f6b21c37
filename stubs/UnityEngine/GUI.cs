// Stand-in for the engine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin): draws nothing and reports no press; controls return their input value.

namespace UnityEngine
{
    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
    }

    public class GUISkin
    {
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle button { get; set; } = new GUIStyle();
        public GUIStyle box { get; set; } = new GUIStyle();

        public GUIStyle GetStyle(string styleName)
        {
            switch (styleName.ToLowerInvariant())
            {
                case "label": return label;
                case "button": return button;
                case "box": return box;
                default: return new GUIStyle();
            }
        }
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static int depth { get; set; }
        public static GUISkin skin { get; set; } = new GUISkin();

        public static void Box(Rect position, string text) { }
        public static bool Button(Rect position, string text) => false;
    }

    public static class GUILayout
    {
        public static GUILayoutOption Height(float height) => new GUILayoutOption();

        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void Space(float pixels) { }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) => false;
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => value;
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) => value;
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }
}
