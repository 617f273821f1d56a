// Stand-in for the Unity engine (UnityEngine): Unity's rules for which fields are serialized (Instantiate and JsonUtility use them).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serialization
    {
        private const BindingFlags Flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        private static readonly Assembly s_Engine = typeof(Object).Assembly;

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, readonly or [NonSerialized], of a serializable type.
        /// Stand-in classes (this assembly) are plain holders: all their own fields count.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (s_Fields.TryGetValue(type, out FieldInfo[] found)) return found;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (f.IsInitOnly || f.IsLiteral || list.Exists(g => g.Name == f.Name)) continue;
                    if (t.Assembly == s_Engine && typeof(Object).IsAssignableFrom(type)) { list.Add(f); continue; }
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    if (IsSerializable(f.FieldType, true)) list.Add(f);
                }
            }
            found = list.ToArray();
            s_Fields[type] = found;
            return found;
        }

        internal static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return allowCollection && IsSerializable(t.GetGenericArguments()[0], false);
            if (t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Assembly == s_Engine && t.IsValueType) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;
        }

        /// <summary>Copies a component's serialized fields into its copy; references to objects that were copied with it point at their copies.</summary>
        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), map, 0));
        }

        private static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object n) ? n : o;
                case string _: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                    return arr;
            }
            Type t = v.GetType();
            // A boxed struct is returned as is, so arrays or lists inside a serialized struct stay
            // shared with the source, where Unity's Instantiate gives the copy its own.
            if (t.IsValueType) return v;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) list.Add(Copy(e, map, depth + 1));
                return list;
            }
            // Beyond seven levels of nesting a plain object is shared with the source instead of
            // rebuilt, where Unity's serializer goes to ten levels.
            if (t.Assembly != s_Engine && IsSerializable(t, false) && depth < 7)
            {
                object copy = RuntimeHelpers.GetUninitializedObject(t);
                ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (ctor != null) copy = ctor.Invoke(null);
                foreach (FieldInfo f in SerializedFields(t)) f.SetValue(copy, Copy(f.GetValue(v), map, depth + 1));
                return copy;
            }
            return v;
        }
    }
}
