/*
 * Native share calls report their result later, by an id. AddAction keeps the action and returns
 * its id; InvokeAction calls the action of an id once with the result and forgets it.
 */
using System;
using System.Collections.Generic;

namespace RalbeVex.Private
{
    public class AY_ShareHelper
    {
        private static int lastId = 0;
        private static Dictionary<int, Action<int>> actions = new Dictionary<int, Action<int>>();

        public static int AddAction(Action<int> action)
        {
            lastId++;
            actions[lastId] = action;
            return lastId;
        }

        public static void InvokeAction(string id, int result)
        {
            int actionId;
            Action<int> action;
            if (!int.TryParse(id, out actionId) || !actions.TryGetValue(actionId, out action))
                return;

            actions.Remove(actionId);
            if (action != null)
            {
                action(result);
            }
        }
    }
}
