// Part of the stand-in for the Unity engine: Object.Instantiate (deep copy of a GameObject tree).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original)
        {
            // A null original gets no explicit check here; Unity throws an ArgumentException.
            if (original is GameObject go) return CloneTree(go, out _);
            if (original is Component c)
            {
                CloneTree(c.gameObject, out Dictionary<object, object> map);
                return (Object)map[c];
            }
            Object copy = original.ShallowCopy();
            copy.destroyed = false;
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneTree(GameObject source, out Dictionary<object, object> map)
        {
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<(Component from, Component to)> pairs = new List<(Component, Component)>();
            GameObject root = CopyObjects(source, null, map, pairs);
            root.name = source.name + "(Clone)";
            Transform st = source.transform;
            if (st.parent != null)
            {
                root.transform.position = st.position;
                root.transform.rotation = st.rotation;
                root.transform.localScale = st.lossyScale;
            }
            foreach ((Component from, Component to) in pairs)
            {
                to.CopyFrom(from);
                foreach (FieldInfo f in SerializedFields(from.GetType()))
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
            }
            Engine.AwakeInstantiated(root);
            return root;
        }

        static GameObject CopyObjects(GameObject s, Transform parent, Dictionary<object, object> map,
            List<(Component, Component)> pairs)
        {
            GameObject d = new GameObject(s.name) { tag = s.tag };
            d.SetActiveRaw(s.activeSelf);
            d.transform.CopyLocal(s.transform);
            if (parent != null) d.transform.SetParentRaw(parent);
            map[s] = d;
            map[s.transform] = d.transform;
            foreach (Component c in s.components.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                d.Attach(copy, false);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in s.transform.children.ToArray())
                CopyObjects(child.gameObject, d.transform, map, pairs);
            return d;
        }

        // Fields Unity would serialise: public or [SerializeField], not readonly or [NonSerialized],
        // declared in the game's own classes, of a type that Unity serialises (other than nested classes).
        static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public |
                                                    BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (Serialisable(f.FieldType)) list.Add(f);
                }
            return fieldCache[type] = list.ToArray();
        }

        static bool Serialisable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Leaf(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Leaf(t.GetGenericArguments()[0]);
            return Leaf(t);
        }

        /// <summary>
        /// Unity also copies other engine value types such as Vector4, Color32 and Bounds, and
        /// custom serialisable structs; here only these listed types count.
        /// </summary>
        static bool Leaf(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(Vector2) || t == typeof(Vector3) ||
            t == typeof(Color) || t == typeof(Rect) || t == typeof(Quaternion) || typeof(Object).IsAssignableFrom(t);

        // References into the copied tree point to the copy; containers are new.
        static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                // A null field stays null here, whereas Unity's serialisation gives a copied null
                // array or list field an empty one.
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out object copy) ? copy : o;
                case Array a:
                    Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                    return na;
                case IList l:
                    IList nl = (IList)Activator.CreateInstance(l.GetType());
                    foreach (object e in l) nl.Add(CopyValue(e, map));
                    return nl;
                default:
                    return value;
            }
        }
    }
}
