// Stand-in for UnityEngine.Input: key and mouse state that the host sets (PressKey, SetMouseButton); no touches.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        static readonly bool[] s_Buttons = new bool[3];
        static readonly bool[] s_ButtonsUp = new bool[3];

        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount => 0;

        public static bool GetKeyDown(KeyCode key) => s_KeysDown.Contains(key);
        public static bool GetMouseButton(int button) => s_Buttons[button];
        public static bool GetMouseButtonUp(int button) => s_ButtonsUp[button];

        /// <summary>Host control: the key reads as pressed (GetKeyDown true) until the end of the next frame.</summary>
        public static void PressKey(KeyCode key) => s_KeysDown.Add(key);

        /// <summary>Host control: holds or releases a mouse button; a release reads as Up until the end of the next frame.</summary>
        public static void SetMouseButton(int button, bool down)
        {
            if (s_Buttons[button] == down) return;
            s_Buttons[button] = down;
            if (!down) s_ButtonsUp[button] = true;
        }

        /// <summary>Called by Engine.RunFrame at the end of each frame: one-frame presses and changes expire.</summary>
        internal static void EndFrame()
        {
            s_KeysDown.Clear();
            for (int i = 0; i < s_Buttons.Length; i++) s_ButtonsUp[i] = false;
        }
    }
}
