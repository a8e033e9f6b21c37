// Stand-in for the engine's coroutine handle and yield instructions; Engine runs and resumes them.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal bool m_Done;
        internal object m_Wait;        // what the last yield returned
        internal int m_ResumeFrame;     // earliest frame to look at m_Wait again
        internal double m_ResumeTime;   // for WaitForSeconds: game time to resume at
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly double m_WaitUntil;
        public WaitForSecondsRealtime(float time) { m_WaitUntil = Engine.UnscaledNow + time; }
        public override bool keepWaiting => Engine.UnscaledNow + Engine.Eps < m_WaitUntil;
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }
}
