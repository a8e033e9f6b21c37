// Stand-in for the engine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin): draws nothing; it records the labels,
// buttons, toggles and sliders of each frame's GUI pass in GUI.drawn; a button reports a press and a toggle flips when the
// host has pressed its label (GUI.Press), and a slider takes the value the host slid it to (GUI.Slide).

using System.Collections.Generic;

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

        static readonly List<string> s_Drawn = new List<string>();
        /// <summary>What this frame's GUI pass drew: "label: text" and "button: text", in order.</summary>
        public static List<string> drawn => s_Frame == Time.frameCount ? s_Drawn : new List<string>();
        static int s_Frame = -1;
        static string s_Pressed;
        static readonly Dictionary<int, float> s_Slid = new Dictionary<int, float>();

        /// <summary>The host presses the button or toggle of that label: the next one drawn with it reports the press.</summary>
        public static void Press(string label) { s_Pressed = label; }

        /// <summary>The host slides slider N (from 0, in the order of the pass) to the value.</summary>
        public static void Slide(int index, float value) { s_Slid[index] = value; }

        internal static void Draw(string kind, string text)
        {
            if (s_Frame != Time.frameCount) { s_Drawn.Clear(); s_Frame = Time.frameCount; }
            drawn.Add(kind + ": " + text);
        }

        internal static bool Pressed(string text, string kind = "button")
        {
            if (kind != null) Draw(kind, text);
            if (s_Pressed != text) return false;
            s_Pressed = null;
            return true;
        }

        internal static bool Toggle(bool value, string text)
        {
            if (Pressed(text, null)) value = !value;
            Draw("toggle", text + (value ? " [on]" : " [off]"));
            return value;
        }

        internal static float Slider(float value, float leftValue, float rightValue)
        {
            int index = drawn.FindAll(d => d.StartsWith("slider")).Count;
            if (s_Slid.Remove(index, out float slid)) value = System.Math.Clamp(slid, leftValue, rightValue);
            Draw("slider " + index, value.ToString());
            return value;
        }

        public static void Box(Rect position, string text) { }
        public static bool Button(Rect position, string text) => Pressed(text);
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
        public static void Label(string text, params GUILayoutOption[] options) { GUI.Draw("label", text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Draw("label", text); }
        public static bool Button(string text, params GUILayoutOption[] options) => GUI.Pressed(text);
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => GUI.Toggle(value, text);
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) => GUI.Slider(value, leftValue, rightValue);
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }
}
