// Part of the stand-in of the Unity engine (Instantiate's copying of objects), not the engine itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Copies an object with its children and components the way Instantiate does: serialized fields
    /// (public or [SerializeField]) are copied, references into the copied hierarchy are pointed at
    /// the copy's matching parts, runtime event listeners and non-serialized state are not copied.
    /// </summary>
    internal static class Cloner
    {
        static readonly object Skip = new object();

        internal static Object Clone(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = original.ShallowCopy();
                copy.m_Destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            Engine.s_Suspend++;
            try
            {
                root = Build(source, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map, 0);
                root.name = source.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, false);
                else root.transform.m_LocalPosition = source.transform.position;
            }
            finally
            {
                Engine.s_Suspend--;
            }
            if (Engine.s_Suspend == 0) Engine.Refresh(root);
            if (original is GameObject) return root;
            return map.TryGetValue(original, out Object mapped) ? mapped : null;
        }

        static GameObject Build(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.m_Tag = src.m_Tag;
            map[src] = dst;
            foreach (Component c in src.m_Components.ToArray())
            {
                if (c.m_Destroyed) continue;
                map[c] = dst.AddComponent(c.GetType());
            }
            foreach (Transform child in src.m_Transform.m_Children.ToArray())
            {
                if (child.m_Destroyed) continue;
                GameObject cc = Build(child.m_GameObject, map);
                cc.transform.SetParent(dst.transform, false);
            }
            return dst;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type, bool includeEngine)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                if (!includeEngine && t.Assembly == typeof(Object).Assembly) yield break;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) yield return f;
                }
            }
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType(), true))
            {
                object v = CopyValue(f.GetValue(src), f.FieldType, map, depth);
                if (v != Skip) f.SetValue(dst, v);
            }
        }

        static object CopyValue(object v, Type declared, Dictionary<Object, Object> map, int depth)
        {
            // An event field is left as the new component built it, so not even its persistent
            // calls are copied, while Unity's Instantiate keeps those and drops only runtime
            // listeners.
            if (typeof(UnityEventBase).IsAssignableFrom(declared) || typeof(Delegate).IsAssignableFrom(declared)) return Skip;
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            // A struct is returned whole, so a reference it holds into the copied hierarchy still
            // points at the original, while Unity points such references at the copy too.
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (depth > 6) return Skip;
            if (v is Array arr)
            {
                Type et = t.GetElementType();
                Array copy = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    object e = CopyValue(arr.GetValue(i), et, map, depth + 1);
                    copy.SetValue(e == Skip ? arr.GetValue(i) : e, i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v)
                {
                    object e = CopyValue(item, et, map, depth + 1);
                    list.Add(e == Skip ? item : e);
                }
                return list;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null)
            {
                object copy = Activator.CreateInstance(t);
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            return Skip;
        }
    }
}
