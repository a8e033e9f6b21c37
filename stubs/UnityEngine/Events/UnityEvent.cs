// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent(<T...>) keeping runtime listeners and calling them in order on Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized data: a cloned object starts with none.
        [NonSerialized] List<Delegate> m_Calls;

        List<Delegate> Calls => m_Calls ??= new List<Delegate>();

        protected void AddCall(Delegate call) { if (call != null) Calls.Add(call); }
        protected void RemoveCall(Delegate call) { Calls.RemoveAll(d => d.Equals(call)); }

        // A snapshot, so listeners added or removed while the event runs take effect from the next Invoke.
        protected Delegate[] GetCalls() => Calls.ToArray();

        public void RemoveAllListeners() { Calls.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() { foreach (UnityAction a in GetCalls()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in GetCalls()) a(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in GetCalls()) a(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (UnityAction<T0, T1, T2> a in GetCalls()) a(arg0, arg1, arg2); }
    }
}
