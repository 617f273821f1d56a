// Stand-in for the Unity engine (UnityEngine): calling a behaviour's methods by name (life cycle, SendMessage, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Finds behaviour methods by name through reflection, walking from the runtime type up to but
    /// not including MonoBehaviour and caching each result, misses included. Call, Send and
    /// Invokes.Run invoke them, log exceptions instead of throwing, and start any returned
    /// IEnumerator as a coroutine if the object is active. Invokes keeps delayed calls in one
    /// static list and fires each once when Time.time reaches its due time.
    /// </summary>
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>The method of that name with argCount parameters (-1: none or one), in the type or its bases, private ones too.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (s_Cache.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == argCount || argCount == -1 && n <= 1) { found = m; break; }
                }
                if (found != null) break;
            }
            s_Cache[key] = found;
            return found;
        }

        /// <summary>Calls a life-cycle method if the behaviour has it; an IEnumerator it returns runs as a coroutine.</summary>
        internal static void Call(MonoBehaviour b, string name, params object[] args)
        {
            MethodInfo m = FindMethod(b.GetType(), name, args.Length);
            if (m == null) return;
            object r = Invoke(b, m, args.Length == 0 ? null : args);
            if (r is IEnumerator e && Object.IsAlive(b) && b.gameObject.activeInHierarchy) b.StartCoroutine(e);
        }

        internal static object Invoke(Object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
            catch (ArgumentException e) { Debug.LogException(e, target); }
            return null;
        }

        /// <summary>SendMessage to one GameObject: every behaviour with the method gets it. True if any had it.</summary>
        internal static bool Send(GameObject go, string name, object value)
        {
            bool any = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour b) || !Object.IsAlive(b)) continue;
                MethodInfo m = FindMethod(b.GetType(), name, -1);
                if (m == null) continue;
                any = true;
                object r = Invoke(b, m, m.GetParameters().Length == 0 ? null : new[] { value });
                if (r is IEnumerator e && go.activeInHierarchy) b.StartCoroutine(e);
            }
            return any;
        }
    }

    internal static class Invokes
    {
        private sealed class Entry
        {
            public MonoBehaviour Owner;
            public string Name;
            public float Due;
            public bool Done;
        }

        private static readonly List<Entry> s_All = new List<Entry>();

        internal static void Clear() { s_All.Clear(); }

        internal static void Add(MonoBehaviour owner, string name, float time)
        {
            if (Messages.FindMethod(owner.GetType(), name, 0) == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            s_All.Add(new Entry { Owner = owner, Name = name, Due = Time.time + time });
        }

        internal static void Cancel(MonoBehaviour owner)
        {
            foreach (Entry e in s_All)
                if (e.Owner == (object)owner) e.Done = true;
            s_All.RemoveAll(e => e.Done);
        }

        internal static void Run()
        {
            foreach (Entry e in s_All.ToArray())
            {
                if (e.Done) continue;
                if (!Object.IsAlive(e.Owner)) { e.Done = true; continue; }
                if (Time.time < e.Due) continue;
                e.Done = true;
                Messages.Call(e.Owner, e.Name);
            }
            s_All.RemoveAll(e => e.Done);
        }
    }
}
