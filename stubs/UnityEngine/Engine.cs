// Stand-in for the engine's player loop: the host calls RunFrame; it runs Start/Update/LateUpdate/OnGUI, coroutines, InvokeRepeating and deferred Destroy, with time moving by FrameStep.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Each frame advances time by exactly this step times timeScale, unlike Unity, where the
        /// frame time follows the real clock; a WaitForSeconds of 0.1 at timeScale 1 thus resumes
        /// two frames later.
        /// </summary>
        public const float FrameStep = 0.05f;
        internal const double Eps = 1e-5;   // tolerance of time comparisons (steps of 0.05 are not exact)

        class Invocation { public MonoBehaviour owner; public string method; public double due; public float rate; }

        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly List<(Object obj, double due)> s_Destroys = new List<(Object, double)>();
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Methods = new Dictionary<(Type, string), MethodInfo[]>();
        static double s_Time, s_Unscaled;
        static bool s_InEndOfFrame;

        internal static double UnscaledNow => s_Unscaled;

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) RunFrame();
        }

        public static void RunFrame()
        {
            Time.frameCount++;
            double dt = FrameStep * Time.timeScale;
            s_Time += dt;
            s_Unscaled += FrameStep;
            Time.deltaTime = (float)dt;
            Time.time = (float)s_Time;
            Time.unscaledDeltaTime = FrameStep;
            Time.unscaledTime = (float)s_Unscaled;

            MonoBehaviour[] list = s_Behaviours.ToArray();
            foreach (MonoBehaviour b in list)
                if (Live(b) && !b.m_Started) { b.m_Started = true; CallMessage(b, "Start"); }
            // FixedUpdate runs exactly once per frame, just before Update, unlike Unity, which
            // runs it zero or more times per frame on its own fixed timestep.
            foreach (string message in new[] { "FixedUpdate", "Update" })
                foreach (MonoBehaviour b in list)
                    if (Live(b) && b.m_Started) CallMessage(b, message);

            foreach (Coroutine co in s_Coroutines.ToArray())
                if (!co.m_Done && !(co.m_Wait is WaitForEndOfFrame) && Ready(co)) Step(co);

            foreach (Invocation inv in s_Invokes.ToArray())
            {
                if (s_Time + Eps < inv.due || !s_Invokes.Contains(inv)) continue;
                inv.due += inv.rate;
                MethodInfo m = FindMethod(inv.owner.GetType(), inv.method, null);
                if (m == null || m.GetParameters().Length != 0)
                    Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
                else Invoke(inv.owner, m, null);
            }

            // OnGUI is called once per frame here, unlike Unity, which calls it at least twice per
            // frame, once for layout and once for repaint, plus once for each input event.
            foreach (string message in new[] { "LateUpdate", "OnGUI" })
                foreach (MonoBehaviour b in list)
                    if (Live(b) && b.m_Started) CallMessage(b, message);

            s_InEndOfFrame = true;
            foreach (Coroutine co in s_Coroutines.ToArray())
                if (!co.m_Done && co.m_Wait is WaitForEndOfFrame && Time.frameCount >= co.m_ResumeFrame) Step(co);
            s_InEndOfFrame = false;
            s_Coroutines.RemoveAll(c => c.m_Done);
            Input.EndFrame();

            var due = s_Destroys.Where(d => d.due <= s_Time + Eps).ToList();
            s_Destroys.RemoveAll(d => d.due <= s_Time + Eps);
            foreach (var d in due)
                if (d.obj) d.obj.DestroyNow();
        }

        /// <summary>Destroys every live object and clears the engine's state; time starts again at 0.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.s_Live.ToArray())
                if (go && go.transform.m_Parent == null) go.DestroyNow();
            GameObject.s_Live.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Destroys.Clear();
            Resources.ClearCache();
            s_Time = s_Unscaled = 0;
            Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Input.EndFrame();
        }

        public static void SendApplicationPause(bool paused) => SendApplication("OnApplicationPause", paused);
        public static void SendApplicationFocus(bool focused) => SendApplication("OnApplicationFocus", focused);

        static void SendApplication(string message, object arg)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (b.m_Destroyed || !b.m_Awoken || !b.gameObject.activeInHierarchy) continue;
                MethodInfo m = FindMethod(b.GetType(), message, arg);
                if (m != null) Invoke(b, m, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
        }

        static bool Live(MonoBehaviour b) => !b.m_Destroyed && b.m_EnabledCalled;

        internal static void Register(MonoBehaviour b) => s_Behaviours.Add(b);

        internal static void Unregister(MonoBehaviour b)
        {
            s_Behaviours.Remove(b);
            StopCoroutines(b, null);
            s_Invokes.RemoveAll(i => i.owner == (object)b);
        }

        internal static void ScheduleDestroy(Object obj, float delay) => s_Destroys.Add((obj, s_Time + delay));

        // ---- methods by name (private ones too; the most derived class first; none of MonoBehaviour's own)
        internal static MethodInfo FindMethod(Type type, string name, object arg)
        {
            if (!s_Methods.TryGetValue((type, name), out MethodInfo[] found))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition));
                s_Methods[(type, name)] = found = list.ToArray();
            }
            foreach (MethodInfo m in found)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (arg == null ? ps.Length == 0 : ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(arg)) return m;
            }
            foreach (MethodInfo m in found)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0 || arg == null && !ps[0].ParameterType.IsValueType) return m;
            }
            return null;
        }

        internal static void CallMessage(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name, null);
            if (m != null && m.GetParameters().Length == 0) Invoke(b, m, null);
        }

        // Calls a script method as the engine does: an exception is logged and the frame goes on.
        internal static void Invoke(object target, MethodInfo m, object[] args)
        {
            if (args != null && m.GetParameters().Length == 0) args = null;
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        // ---- coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, object which)
        {
            foreach (Coroutine co in s_Coroutines)
                if (co.m_Owner == (object)owner && (which == null || which == co || which == co.m_Routine)) co.m_Done = true;
        }

        // Runs the routine to its next yield and notes what it waits for.
        static void Step(Coroutine co)
        {
            bool more;
            try { more = co.m_Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (co.m_Done) return;
            if (!more)
            {
                co.m_Done = true;
                foreach (Coroutine waiter in s_Coroutines.ToArray())
                    if (waiter.m_Wait == co && !waiter.m_Done) Step(waiter);
                return;
            }
            object wait = co.m_Routine.Current;
            co.m_ResumeFrame = Time.frameCount + 1;
            if (wait is WaitForSeconds ws) co.m_ResumeTime = s_Time + ws.m_Seconds;
            else if (wait is WaitForEndOfFrame && !s_InEndOfFrame) co.m_ResumeFrame = Time.frameCount;
            else if (wait is IEnumerator e && !(wait is CustomYieldInstruction)) wait = StartCoroutine(co.m_Owner, e);
            co.m_Wait = wait;
        }

        static bool Ready(Coroutine co)
        {
            if (Time.frameCount < co.m_ResumeFrame) return false;
            switch (co.m_Wait)
            {
                case WaitForSeconds _: return s_Time + Eps >= co.m_ResumeTime;
                case Coroutine c: return c.m_Done;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case null: return true;
            }
            PropertyInfo isDone = co.m_Wait.GetType().GetProperty("isDone", typeof(bool));
            return isDone == null || (bool)isDone.GetValue(co.m_Wait);
        }

        // ---- InvokeRepeating
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate) =>
            s_Invokes.Add(new Invocation { owner = owner, method = method, due = s_Time + time, rate = rate });
    }
}
