// Stand-in for UnityEngine.GameObject: active state, tag/layer, components (Add/Get, RequireComponent), Find by name or path, SendMessage by method name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_Live = new List<GameObject>();
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_Asset;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, null) { }
        public GameObject(string name, params Type[] components) : this(name, false, components) { }

        // asset: a prefab's object, never live (no lifecycle, not found by Find) until instantiated.
        internal GameObject(string name, bool asset, Type[] components)
        {
            this.name = name;
            m_Asset = asset;
            bool rect = components != null && components.Contains(typeof(RectTransform));
            Transform t = rect ? new RectTransform() : new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            if (!asset) s_Live.Add(this);
            if (components != null)
                foreach (Type type in components)
                    if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
        }

        public GameObject gameObject => this;
        public Transform transform => (Transform)m_Components[0];
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the tag manager. Any int is likewise kept as a layer, where Unity accepts
        /// only layers 0 to 31.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = value; }

        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveSelf && !m_Asset && !m_Destroyed && (transform.m_Parent == null || transform.m_Parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (activeInHierarchy != was) OnActivated(!was);
        }

        // The object's activeInHierarchy just changed to `active`: tell its components, then its children.
        internal void OnActivated(bool active)
        {
            foreach (Component c in m_Components.ToArray())
            {
                if (activeInHierarchy != active) return;
                if (c.m_Destroyed) continue;
                if (active) c.Activate(); else c.Deactivate();
            }
            foreach (Transform child in transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf && child.m_Parent == transform) child.gameObject.OnActivated(active);
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed) return;
            if (activeInHierarchy) OnActivated(false);
            DestroyTree();
            Transform t = transform;
            t.m_Parent?.m_Children.Remove(t);
            t.m_Parent = null;
        }

        void DestroyTree()
        {
            foreach (Component c in m_Components.ToArray()) c.BeforeDestroy();
            foreach (Transform child in transform.m_Children.ToArray()) child.gameObject.DestroyTree();
            foreach (Component c in m_Components) c.m_Destroyed = true;
            m_Destroyed = true;
            s_Live.Remove(this);
        }

        // ---- components
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            // Asking for a plain Transform hands back the existing one in this stub, unlike Unity,
            // where the call fails with an error and returns null because a GameObject can have
            // only one Transform.
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) ReplaceTransform();
                return transform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null && !req.m_Type0.IsAbstract) AddComponent(req.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour mb) Engine.Register(mb);
            if (activeInHierarchy) c.Activate();
            return c;
        }

        void ReplaceTransform()
        {
            Transform old = transform;
            var rt = new RectTransform { m_GameObject = this, m_Parent = old.m_Parent };
            rt.m_Children.AddRange(old.m_Children);
            foreach (Transform child in rt.m_Children) child.m_Parent = rt;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.localPosition = old.localPosition;
            m_Components[0] = rt;
            old.m_Destroyed = true;
        }

        public Component GetComponent(Type type) => m_Components.FirstOrDefault(c => type.IsInstanceOfType(c));
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(m_Components.OfType<T>()); }

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            result.AddRange(go.m_Components.OfType<T>());
            foreach (Transform child in go.transform.m_Children) Collect(child.gameObject, includeInactive, result);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.m_Parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        // ---- lookup by name
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            bool rooted = name.StartsWith("/");
            foreach (GameObject go in s_Live)
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.transform;
                int i = parts.Length - 2;
                for (; i >= 0; i--)
                {
                    t = t.m_Parent;
                    if (t == null || t.name != parts[i]) break;
                }
                if (i < 0 && (!rooted || t.m_Parent == null)) return go;
            }
            return null;
        }

        // ---- messages
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
                MethodInfo m = Engine.FindMethod(c.GetType(), methodName, value);
                if (m == null) continue;
                received = true;
                Engine.Invoke(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Console.Error.WriteLine("SendMessage " + methodName + " has no receiver! (" + name + ")");
        }
    }
}
