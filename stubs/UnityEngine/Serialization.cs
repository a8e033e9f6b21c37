// Stand-in for the engine's serializer: copies serialized fields when Instantiate clones a GameObject tree (references into the tree point at the clones) and fills blank prefab placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serialization
    {
        /// <summary>
        /// Plain classes nest at most 7 levels here, while Unity's serialization depth limit is 10.
        /// </summary>
        const int MaxDepth = 7;        // nesting of plain [Serializable] classes
        const int MaxObjectDepth = 3;  // nesting of placeholder child objects

        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        static bool IsEngineType(Type t) => t.Namespace != null && t.Namespace.StartsWith("UnityEngine");

        // The fields the engine serializes: a script's public or [SerializeField] fields, an engine type's stored fields.
        static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out FieldInfo[] found)) return found;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
                 && t != typeof(MonoBehaviour) && t != typeof(Transform) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !CanSerialize(f.FieldType, true)) continue;
                    if (f.IsPublic || IsEngineType(t) || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
                }
            return s_Fields[type] = list.ToArray();
        }

        static bool CanSerialize(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer) return false;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && CanSerialize(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return allowCollection && CanSerialize(t.GetGenericArguments()[0], false);
            if (t.IsGenericType || t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return IsEngineType(t) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool IsPlain(Type t) => !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
            && !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));

        static object New(Type t) => t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

        // What the deserializer puts in an unset field of a script: "" for a string, an empty array or list, a new plain object.
        static object Default(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (!IsPlain(t) || t.IsValueType || depth >= MaxDepth) return null;
            object o = New(t);
            FillDefaults(o, depth + 1);
            return o;
        }

        static void FillDefaults(object target, int depth)
        {
            if (IsEngineType(target.GetType())) return;
            foreach (FieldInfo f in Fields(target.GetType()))
                if (f.GetValue(target) == null) f.SetValue(target, Default(f.FieldType, depth));
        }

        // ---- cloning
        static object Copy(object v, Type declared, Dictionary<Object, Object> map, int depth, bool script)
        {
            if (v == null) return script ? Default(declared, depth) : null;
            if (v is Object o) return map.TryGetValue(o, out Object clone) ? clone : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType && IsEngineType(t)) return v;
            if (v is Array a)
            {
                Type et = t.GetElementType();
                Array r = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), et, map, depth, script), i);
                return r;
            }
            if (v is IList list)
            {
                Type et = t.GetGenericArguments()[0];
                var r = (IList)Activator.CreateInstance(t);
                foreach (object item in list) r.Add(Copy(item, et, map, depth, script));
                return r;
            }
            if (depth >= MaxDepth) return null;
            object copy = New(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(src.GetType()))
                f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map, depth, !IsEngineType(f.DeclaringType)));
        }

        // Clones the tree of `root` (not yet live), copies the serialized fields, then makes the clones live; returns original -> clone.
        internal static Dictionary<Object, Object> CloneTree(GameObject root)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component src, Component dst)>();
            var clones = new List<GameObject>();
            CloneObject(root, null, map, pairs, clones);
            foreach (var (src, dst) in pairs)
            {
                if (src is Transform st)
                {
                    var dt = (Transform)dst;
                    dt.m_LocalPosition = st.m_LocalPosition;
                    dt.m_LocalRotation = st.m_LocalRotation;
                    dt.m_LocalScale = st.m_LocalScale;
                }
                if (src is Behaviour sb) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
                CopyFields(src, dst, map, 0);
            }
            foreach (GameObject go in clones)
            {
                go.m_Asset = false;
                GameObject.s_Live.Add(go);
                foreach (Component c in go.m_Components)
                    if (c is MonoBehaviour mb) Engine.Register(mb);
            }
            return map;
        }

        static void CloneObject(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs, List<GameObject> clones)
        {
            var go = new GameObject(src.name, true, src.transform is RectTransform ? new[] { typeof(RectTransform) } : null);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            clones.Add(go);
            go.transform.m_Parent = parent;
            parent?.m_Children.Add(go.transform);
            foreach (Component c in src.m_Components)
            {
                Component d = c is Transform ? go.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform)) { d.m_GameObject = go; go.m_Components.Add(d); }
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (Transform child in src.transform.m_Children) CloneObject(child.gameObject, go.transform, map, pairs, clones);
        }

        // ---- blank prefab placeholders (asset objects, never live)
        internal static GameObject Placeholder(string name, Type script, GameObject parent, int depth)
        {
            var go = new GameObject(name, true, new[] { typeof(RectTransform) });
            if (parent != null)
            {
                go.transform.m_Parent = parent.transform;
                parent.transform.m_Children.Add(go.transform);
            }
            if (script != null)
            {
                Component c = go.GetComponent(script) ?? go.AddComponent(script);
                FillPlaceholder(c, go, depth);
            }
            return go;
        }

        static void FillPlaceholder(object target, GameObject owner, int depth)
        {
            if (IsEngineType(target.GetType())) return;
            foreach (FieldInfo f in Fields(target.GetType()))
                if (f.GetValue(target) == null) f.SetValue(target, Blank(f.FieldType, f.Name, owner, depth));
        }

        static object Blank(Type t, string name, GameObject owner, int depth)
        {
            if (typeof(Component).IsAssignableFrom(t))
            {
                if (t.IsAbstract || depth >= MaxObjectDepth) return null;
                return Placeholder(name, t, owner, depth + 1).GetComponent(t);
            }
            if (t == typeof(GameObject))
                return name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 ? Placeholder(name, null, null, depth + 1) : Placeholder(name, null, owner, depth + 1);
            if (t == typeof(Sprite)) return Resources.BlankSprite(name);
            if (t == typeof(Texture2D) || t == typeof(Texture)) return Resources.BlankSprite(name).texture;
            if (!IsPlain(t) || t.IsValueType) return Default(t, 0);
            if (depth >= MaxDepth) return null;
            object o = New(t);
            FillPlaceholder(o, owner, depth + 1);
            return o;
        }

        internal static Type FindScript(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } })
                .FirstOrDefault(t => t.Name == name && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract);
    }
}
