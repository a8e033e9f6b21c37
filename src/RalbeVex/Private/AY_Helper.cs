/*
 * The SDK's helper object: a MonoBehaviour on a GameObject of its own that GetInstance creates on
 * first use and keeps across scenes. It runs the SDK's coroutines: network requests that hand back
 * the WWW when it is done (or, with a timeout, when the time is up and it is not done yet), and
 * actions delayed by seconds, real seconds, frames or to the end of the frame. It also calls the
 * actions added with AddOnSystem when the application pauses (true) or resumes (false), in order
 * (lower order first, then the order they were added; an action added under a tag replaces the
 * earlier one of that tag), and on the back key (Escape) the most recently added AddOnAnyKey action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace RalbeVex.Private
{
    public class AY_Helper : MonoBehaviour
    {
        private class SystemAction
        {
            public string tag;
            public int order;
            public Action<bool> action;
        }

        private class AnyKeyAction
        {
            public int id;
            public Action action;
        }

        private static AY_Helper instance;

        private List<SystemAction> systemActions = new List<SystemAction>();
        private List<AnyKeyAction> anyKeyActions = new List<AnyKeyAction>();
        private int lastAnyKeyId = 0;

        public static AY_Helper GetInstance()
        {
            if (instance == null)
            {
                GameObject helperObject = new GameObject("AY_Helper");
                DontDestroyOnLoad(helperObject);
                instance = helperObject.AddComponent<AY_Helper>();
            }
            return instance;
        }

        #region Network

        public static void NetworkHelper(string url, WWWForm form, Action<WWW> callback)
        {
            GetInstance().StartCoroutine(WaitForRequest(new WWW(url, form), 0, callback));
        }

        /// <summary>
        /// Hands the request back when it is done, or after timeout seconds when it is not.
        /// </summary>
        public static void NetworkHelper(string url, int timeout, WWWForm form, Action<WWW> callback)
        {
            GetInstance().StartCoroutine(WaitForRequest(new WWW(url, form), timeout, callback));
        }

        /// <summary>
        /// Posts the text as the raw request body.
        /// </summary>
        public static void NetworkHelper(string url, string body, Action<WWW> callback)
        {
            GetInstance().StartCoroutine(WaitForRequest(new WWW(url, Encoding.UTF8.GetBytes(body)), 0, callback));
        }

        // A timeout of 0 or less waits until the request is done.
        private static IEnumerator WaitForRequest(WWW www, float timeout, Action<WWW> callback)
        {
            float startTime = Time.unscaledTime;
            do
            {
                yield return null;
            }
            while (!www.isDone && (timeout <= 0 || Time.unscaledTime - startTime < timeout));

            if (callback != null)
            {
                callback(www);
            }
        }

        #endregion

        #region Delayed actions

        /// <summary>
        /// Calls the action every sec seconds of game time, times times (for ever when times is
        /// below 0).
        /// </summary>
        public static void PerformWithDelay(float sec, Action action, int times = 1)
        {
            GetInstance().StartCoroutine(DelayEnumerator(sec, action, times, false));
        }

        /// <summary>
        /// PerformWithDelay in real seconds, which go on while the game time is scaled or paused.
        /// </summary>
        public static void PerformWithDelayRealtime(float sec, Action action, int times = 1)
        {
            GetInstance().StartCoroutine(DelayEnumerator(sec, action, times, true));
        }

        public static void PerformWithDelayFrame(int frames, Action action)
        {
            GetInstance().StartCoroutine(DelayFrameEnumerator(frames, action));
        }

        public static void PerformWithEndOfFrame(Action action)
        {
            GetInstance().StartCoroutine(EndOfFrameEnumerator(action));
        }

        private static IEnumerator DelayEnumerator(float sec, Action action, int times, bool realtime)
        {
            for (int i = 0; times < 0 || i < times; i++)
            {
                if (realtime)
                    yield return new WaitForSecondsRealtime(sec);
                else
                    yield return new WaitForSeconds(sec);

                if (action != null)
                {
                    action();
                }
            }
        }

        private static IEnumerator DelayFrameEnumerator(int frames, Action action)
        {
            for (int i = 0; i < frames; i++)
            {
                yield return null;
            }
            if (action != null)
            {
                action();
            }
        }

        private static IEnumerator EndOfFrameEnumerator(Action action)
        {
            yield return new WaitForEndOfFrame();
            if (action != null)
            {
                action();
            }
        }

        #endregion

        #region Pause and resume

        public static void AddOnSystem(Action<bool> action)
        {
            AddOnSystem(null, action);
        }

        public static void AddOnSystem(string tag, Action<bool> action, int order = 0)
        {
            if (action == null)
                return;

            List<SystemAction> actions = GetInstance().systemActions;
            if (tag != null)
            {
                actions.RemoveAll(a => a.tag == tag);
            }

            // Kept sorted by order; an action goes after those of the same order.
            int index = actions.FindIndex(a => a.order > order);
            SystemAction systemAction = new SystemAction { tag = tag, order = order, action = action };
            if (index < 0)
                actions.Add(systemAction);
            else
                actions.Insert(index, systemAction);
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            foreach (SystemAction systemAction in systemActions.ToArray())
            {
                systemAction.action(pauseStatus);
            }
        }

        #endregion

        #region Back key

        /// <summary>
        /// Adds an action for the back key and returns its id for RemoveOnAnyKey.
        /// </summary>
        public static int AddOnAnyKey(Action action)
        {
            AY_Helper helper = GetInstance();
            helper.lastAnyKeyId++;
            helper.anyKeyActions.Add(new AnyKeyAction { id = helper.lastAnyKeyId, action = action });
            return helper.lastAnyKeyId;
        }

        public static void RemoveOnAnyKey(int id)
        {
            GetInstance().anyKeyActions.RemoveAll(a => a.id == id);
        }

        private void Update()
        {
            if (anyKeyActions.Count > 0 && Input.GetKeyDown(KeyCode.Escape))
            {
                Action action = anyKeyActions[anyKeyActions.Count - 1].action;
                if (action != null)
                {
                    action();
                }
            }
        }

        #endregion
    }
}
