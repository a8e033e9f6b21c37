// Stand-in for UnityEngine.Object: names, the engine's null semantics (a destroyed object == null), Instantiate (clones a GameObject tree), Destroy and FindObjectOfType.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        int m_InstanceID = ++s_NextId;
        string m_Name = "";
        internal bool m_Destroyed;

        public virtual string name { get => m_Name; set => m_Name = value ?? ""; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => m_InstanceID;
        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

        // Cloning: a GameObject or Component clones its whole GameObject tree; other objects are copied field by field.
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null)
            {
                Object copy = (Object)original.MemberwiseClone();
                copy.m_InstanceID = ++s_NextId;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = Serialization.CloneTree(go);
            GameObject clone = (GameObject)map[go];
            clone.name = go.name + "(Clone)";
            if (clone.activeInHierarchy) clone.OnActivated(true);
            return map[original];
        }

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }
        public static void DestroyObject(Object obj) => Destroy(obj, 0f);
        public static void DestroyObject(Object obj, float t) => Destroy(obj, t);
        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            obj.DestroyNow();
        }

        // Called once by DestroyImmediate and by the end-of-frame pass.
        internal virtual void DestroyNow() { m_Destroyed = true; }

        /// <summary>
        /// This body is empty in this stub, unlike Unity, which keeps the object alive when a new
        /// scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static Object FindObjectOfType(Type type) => FindAll(type).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => FindAll(typeof(T)).Cast<T>().ToArray();
        static Object[] FindAll(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in GameObject.s_Live.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.m_Components)
                    if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }
    }
}
