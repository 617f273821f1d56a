// Stand-in for the Unity engine (UnityEngine): the scene's objects, activation, destruction and Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class World
    {
        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<(Object obj, float due)> s_PendingDestroy = new List<(Object, float)>();

        internal static void Register(GameObject go) { s_Objects.Add(go); }

        internal static GameObject[] AllObjects() { return s_Objects.ToArray(); }
        internal static MonoBehaviour[] Behaviours() { return s_Behaviours.ToArray(); }

        /// <summary>The object and every object below it, parents before children.</summary>
        internal static List<GameObject> Subtree(GameObject root)
        {
            var list = new List<GameObject>();
            void Walk(Transform t)
            {
                list.Add(t.m_GameObject);
                foreach (Transform c in t.m_Children) Walk(c);
            }
            Walk(root.m_Transform);
            return list;
        }

        /// <summary>"name" or "name/child/...": the first active match; "/name/...": the same, from root objects only.</summary>
        internal static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name[0] == '/';
            string path = rooted ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string head = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject go in s_Objects)
            {
                if ((rooted && go.m_Transform.m_Parent != null) || go.name != head) continue;
                Transform t = slash < 0 ? go.m_Transform : go.m_Transform.Find(path.Substring(slash + 1));
                if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
            }
            return null;
        }

        internal static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in s_Objects)
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) return go;
                foreach (Component c in go.m_Components) if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        internal static List<Object> FindObjectsOfType(Type type)
        {
            var list = new List<Object>();
            foreach (GameObject go in s_Objects)
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (Component c in go.m_Components) if (type.IsInstanceOfType(c)) list.Add(c);
            }
            return list;
        }

        // ---- life cycle ----
        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour b)) return;
            s_Behaviours.Add(b);
            if (c.m_GameObject.activeInHierarchy) Wake(b);
        }

        /// <summary>Awake once, then OnEnable if enabled: what Unity does when a behaviour's object becomes active.</summary>
        private static void Wake(MonoBehaviour b)
        {
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Messages.Call(b, "Awake");
            }
            if (b.m_Destroyed || !b.m_GameObject.activeInHierarchy) return;
            if (b.m_Enabled && !b.m_OnEnableDone)
            {
                b.m_OnEnableDone = true;
                Messages.Call(b, "OnEnable");
            }
        }

        private static void Disable(MonoBehaviour b)
        {
            if (!b.m_OnEnableDone) return;
            b.m_OnEnableDone = false;
            Messages.Call(b, "OnDisable");
        }

        internal static void Activate(GameObject root)
        {
            foreach (GameObject go in Subtree(root))
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components.ToArray())
                    if (c is MonoBehaviour b && !b.m_Destroyed && go.activeInHierarchy) Wake(b);
            }
        }

        internal static void Deactivate(GameObject root)
        {
            foreach (GameObject go in Subtree(root))
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour b) || b.m_Destroyed) continue;
                    Disable(b);
                    b.StopAllCoroutines();
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (!(behaviour is MonoBehaviour b) || b.m_Destroyed || b.m_GameObject == null || !b.m_GameObject.activeInHierarchy) return;
            if (b.m_Enabled) Wake(b);
            else Disable(b);
        }

        /// <summary>Start for every behaviour that is enabled on an active object and has not started yet.</summary>
        internal static void RunStarts()
        {
            for (int pass = 0; pass < 8; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour b in Behaviours())
                {
                    if (b.m_Started || b.m_Destroyed || !b.m_Awoken || !b.isActiveAndEnabled) continue;
                    b.m_Started = true;
                    any = true;
                    Messages.Call(b, "Start");
                }
                if (!any) return;
            }
        }

        /// <summary>Calls method on each behaviour of a snapshot taken after RunStarts that has started and is still alive, active and enabled (only RunStarts starts behaviours, so the snapshot misses none).</summary>
        internal static void RunUpdate(MonoBehaviour[] behaviours, string method)
        {
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.m_Started && !b.m_Destroyed && b.isActiveAndEnabled) Messages.Call(b, method);
            }
        }

        internal static void SendToAll(string method)
        {
            foreach (MonoBehaviour b in Behaviours())
                if (!b.m_Destroyed && b.m_Awoken) Messages.Call(b, method);
        }

        // ---- destruction ----
        internal static void Destroy(Object obj, float t)
        {
            if (!Object.IsAlive(obj)) return;
            s_PendingDestroy.Add((obj, t > 0f ? Time.time + t : float.NegativeInfinity));
        }

        /// <summary>End of frame: destroys what Destroy asked for (at once, or once its delay is over).</summary>
        internal static void RunDestroys()
        {
            for (int pass = 0; pass < 8 && s_PendingDestroy.Count > 0; pass++)
            {
                var due = s_PendingDestroy.FindAll(p => p.due <= Time.time);
                if (due.Count == 0) return;
                s_PendingDestroy.RemoveAll(p => p.due <= Time.time);
                foreach (var p in due) DestroyNow(p.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj)) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c) DestroyComponent(c);
            else obj.m_Destroyed = true;
        }

        private static void DestroyGameObject(GameObject root)
        {
            List<GameObject> tree = Subtree(root);
            foreach (GameObject go in tree)
                foreach (Component c in go.m_Components.ToArray())
                    if (c is MonoBehaviour b && !b.m_Destroyed) Disable(b);
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (c is MonoBehaviour b && !b.m_Destroyed) Teardown(b);
                    c.m_Destroyed = true;
                }
                go.m_Destroyed = true;
                s_Objects.Remove(go);
            }
            Transform parent = root.m_Transform.m_Parent;
            if (parent != null) parent.m_Children.Remove(root.m_Transform);
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                Disable(b);
                Teardown(b);
            }
            c.m_Destroyed = true;
            c.m_GameObject?.m_Components.Remove(c);
        }

        /// <summary>Stops a dying behaviour's coroutines and Invokes, sends OnDestroy if it woke, and drops it from the loop.</summary>
        private static void Teardown(MonoBehaviour b)
        {
            b.StopAllCoroutines();
            Invokes.Cancel(b);
            if (b.m_Awoken) Messages.Call(b, "OnDestroy");
            s_Behaviours.Remove(b);
        }

        /// <summary>Forgets every object at once, with no callbacks (EngineLoop.Reset).</summary>
        internal static void Clear()
        {
            foreach (GameObject go in s_Objects)
            {
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
                go.m_Destroyed = true;
            }
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_PendingDestroy.Clear();
        }

        // ---- Instantiate ----
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.m_GameObject;
            if (srcRoot == null)
            {
                Object copy = original.CloneLoose();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(srcRoot, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component src && !(src is Transform)) Serialization.CopyFields(src, (Component)pair.Value, map);
            }
            root.name = srcRoot.name + "(Clone)";
            Transform t = root.m_Transform, st = srcRoot.m_Transform;
            if (parent != null && Object.IsAlive(parent))
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
                if (worldStays && position == null) { t.position = st.position; t.rotation = st.rotation; }
            }
            if (position != null) { t.position = position.Value; t.rotation = rotation.Value; }
            if (root.activeInHierarchy) Activate(root);
            return original is GameObject ? root : map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { layer = src.layer, tag = src.tag };
            go.m_ActiveSelf = src.m_ActiveSelf;
            if (src.m_Transform.GetType() != typeof(Transform)) go.ReplaceTransform(src.m_Transform.GetType());
            Transform t = go.m_Transform, st = src.m_Transform;
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            map[src] = go;
            map[st] = t;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                go.m_Components.Add(copy);
                if (copy is MonoBehaviour mb) s_Behaviours.Add(mb);
                map[c] = copy;
            }
            foreach (Transform child in st.m_Children)
            {
                GameObject cc = CloneTree(child.m_GameObject, map);
                cc.m_Transform.m_Parent = t;
                t.m_Children.Add(cc.m_Transform);
            }
            return go;
        }
    }
}
