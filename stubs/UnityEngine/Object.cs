// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object (names, ids, Unity's null, Instantiate, Destroy).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextId;
        internal int m_InstanceID = --s_NextId;
        internal bool m_Destroyed;
        private string m_Name = "";

        public string name { get { return GetName(); } set { SetName(value); } }

        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string value) { m_Name = value ?? ""; }

        public int GetInstanceID() { return m_InstanceID; }

        internal static bool IsAlive(Object o) { return (object)o != null && !o.m_Destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = !IsAlive(x), yNull = !IsAlive(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object o) { return IsAlive(o); }

        public override bool Equals(object other)
        {
            if (other == null) return m_Destroyed;
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode() { return m_InstanceID; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        /// <summary>A copy of a loose object (not a GameObject or component); the kinds that hold arrays copy them.</summary>
        internal virtual Object CloneLoose()
        {
            var copy = (Object)MemberwiseClone();
            copy.m_InstanceID = --s_NextId;
            return copy;
        }

        public static Object Instantiate(Object original) { return World.Instantiate(original, null, false, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return World.Instantiate(original, null, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)World.Instantiate(original, null, false, null, null); }

        public static void Destroy(Object obj) { World.Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { World.Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { World.DestroyNow(obj); }
        /// <summary>The old name of Destroy, kept as the code calls it.</summary>
        public static void DestroyObject(Object obj) { World.Destroy(obj, 0f); }

        /// <summary>Nothing: no scene is ever unloaded here, so every object already outlives loads.</summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static Object FindObjectOfType(Type type) { return World.FindObjectOfType(type); }
        public static T FindObjectOfType<T>() where T : Object { return (T)World.FindObjectOfType(typeof(T)); }
        public static T[] FindObjectsOfType<T>() where T : Object { return World.FindObjectsOfType(typeof(T)).ConvertAll(o => (T)o).ToArray(); }
    }

}
