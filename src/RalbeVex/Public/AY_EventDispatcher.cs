/*
 * The SDK's event bus. Listeners are kept per event key (any object, usually a string) in the
 * order they were added; a handler is added once. Dispatch calls every listener of the key:
 * AY_EventHandler listeners get an AY_Event carrying the data, AY_EmptyHandler listeners are
 * called without it.
 */
using System;
using System.Collections.Generic;

namespace RalbeVex.Public
{
    public class AY_EventDispatcher
    {
        private static AY_EventDispatcher instance;

        public static AY_EventDispatcher Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AY_EventDispatcher();
                }
                return instance;
            }
        }

        private Dictionary<object, List<Delegate>> listeners = new Dictionary<object, List<Delegate>>();

        public void AddListener(object eventType, AY_EventHandler handler)
        {
            Add(eventType, handler);
        }

        public void AddListener(object eventType, AY_EmptyHandler handler)
        {
            Add(eventType, handler);
        }

        public void RemoveListener(object eventType, AY_EventHandler handler)
        {
            Remove(eventType, handler);
        }

        public void RemoveListener(object eventType, AY_EmptyHandler handler)
        {
            Remove(eventType, handler);
        }

        public bool HasListener(object eventType, AY_EventHandler handler)
        {
            return Has(eventType, handler);
        }

        public bool HasListener(object eventType, AY_EmptyHandler handler)
        {
            return Has(eventType, handler);
        }

        public void UpdateListener(bool toAdd, object eventType, AY_EventHandler handler)
        {
            if (toAdd)
                Add(eventType, handler);
            else
                Remove(eventType, handler);
        }

        public void UpdateListener(bool toAdd, object eventType, AY_EmptyHandler handler)
        {
            if (toAdd)
                Add(eventType, handler);
            else
                Remove(eventType, handler);
        }

        /// <summary>
        /// Removes every listener, under any key, whose method belongs to obj.
        /// </summary>
        public void RemoveListenerOfObject(object obj)
        {
            foreach (List<Delegate> list in listeners.Values)
            {
                list.RemoveAll(d => ReferenceEquals(d.Target, obj));
            }
        }

        public void Dispatch(object eventType, object data = null)
        {
            List<Delegate> list;
            if (eventType == null || !listeners.TryGetValue(eventType, out list))
                return;

            // A listener may add or remove listeners while the event runs: one removed before
            // its turn is not called, one added is called from the next event on.
            AY_Event evt = new AY_Event(data);
            foreach (Delegate d in list.ToArray())
            {
                if (!list.Contains(d))
                    continue;

                AY_EventHandler eventHandler = d as AY_EventHandler;
                if (eventHandler != null)
                {
                    eventHandler(evt);
                }
                else
                {
                    ((AY_EmptyHandler)d)();
                }
            }
        }

        private void Add(object eventType, Delegate handler)
        {
            if (eventType == null || handler == null)
                return;

            List<Delegate> list;
            if (!listeners.TryGetValue(eventType, out list))
            {
                list = new List<Delegate>();
                listeners[eventType] = list;
            }
            if (!list.Contains(handler))
            {
                list.Add(handler);
            }
        }

        private void Remove(object eventType, Delegate handler)
        {
            List<Delegate> list;
            if (eventType != null && handler != null && listeners.TryGetValue(eventType, out list))
            {
                list.Remove(handler);
            }
        }

        private bool Has(object eventType, Delegate handler)
        {
            List<Delegate> list;
            return eventType != null && handler != null && listeners.TryGetValue(eventType, out list) && list.Contains(handler);
        }
    }
}
