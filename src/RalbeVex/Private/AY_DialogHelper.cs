/*
 * Native alert dialogs report the pressed button later, by the id the dialog was opened with.
 * AddAction keeps the action to call with the button (ACTION_OK, ACTION_CANCEL or ACTION_NEUTRAL);
 * unityReceiver names the GameObject the native side reports to.
 */
using System;
using System.Collections.Generic;

namespace RalbeVex.Private
{
    public class AY_DialogHelper
    {
        public const int ACTION_OK = 0;
        public const int ACTION_CANCEL = 1;
        public const int ACTION_NEUTRAL = 2;

        public static string unityReceiver = "AY_Helper";

        private static Dictionary<string, Action<int>> actions = new Dictionary<string, Action<int>>();

        public static void AddAction(string id, Action<int> action)
        {
            actions[id] = action;
        }
    }
}
