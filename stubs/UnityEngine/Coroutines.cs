// Stand-in for the Unity engine (UnityEngine): yield instructions and the running of coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal Coroutines.Wait m_Wait;
        internal int m_WaitFrame;
        internal float m_ResumeTime;
        internal AsyncOperation m_WaitOp;
        internal bool m_Done;
        internal List<Coroutine> m_Waiters;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    /// <summary>An operation that a coroutine can wait for; it is done when isDone says so.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done = true;
        public virtual bool isDone { get { return m_Done; } }
    }

    /// <summary>Runs coroutines: each yields on, and resumes in the frame phase its yield asks for.</summary>
    internal static class Coroutines
    {
        internal enum Wait { Frame, Seconds, EndOfFrame, FixedUpdate, Operation, Coroutine }

        private static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static void Clear() { foreach (Coroutine c in s_All) c.m_Done = true; s_All.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { m_Owner = owner, m_MethodName = methodName };
            c.m_Stack.Push(routine);
            s_All.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_All.ToArray())
            {
                if (c.m_Owner == (object)owner && !c.m_Done && match(c)) { c.m_Done = true; s_All.Remove(c); }
            }
        }

        private static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                if (!Object.IsAlive(c.m_Owner)) { End(c); return; }
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e, c.m_Owner);
                    End(c);
                    return;
                }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { Complete(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
                c.m_WaitFrame = Time.frameCount;
                c.m_Wait = Wait.Frame;
                if (y is WaitForSeconds w) { c.m_Wait = Wait.Seconds; c.m_ResumeTime = Time.time + w.m_Seconds; }
                else if (y is WaitForEndOfFrame) c.m_Wait = Wait.EndOfFrame;
                else if (y is WaitForFixedUpdate) c.m_Wait = Wait.FixedUpdate;
                else if (y is AsyncOperation op) { c.m_Wait = Wait.Operation; c.m_WaitOp = op; }
                else if (y is Coroutine other && !other.m_Done)
                {
                    c.m_Wait = Wait.Coroutine;
                    (other.m_Waiters ??= new List<Coroutine>()).Add(c);
                }
                return;
            }
        }

        private static void End(Coroutine c)
        {
            c.m_Done = true;
            s_All.Remove(c);
        }

        private static void Complete(Coroutine c)
        {
            End(c);
            if (c.m_Waiters == null) return;
            foreach (Coroutine w in c.m_Waiters) if (!w.m_Done) Advance(w);
        }

        /// <summary>Resumes, in start order, the coroutines whose wait ends in this phase of the frame.</summary>
        internal static void Resume(Wait phase)
        {
            int frame = Time.frameCount;
            foreach (Coroutine c in s_All.ToArray())
            {
                if (c.m_Done) continue;
                bool go;
                switch (c.m_Wait)
                {
                    case Wait.Frame: go = phase == Wait.Frame && frame > c.m_WaitFrame; break;
                    case Wait.Seconds: go = phase == Wait.Frame && frame > c.m_WaitFrame && Time.time >= c.m_ResumeTime; break;
                    case Wait.Operation: go = phase == Wait.Frame && frame > c.m_WaitFrame && c.m_WaitOp.isDone; break;
                    case Wait.EndOfFrame: go = phase == Wait.EndOfFrame; break;
                    case Wait.FixedUpdate: go = phase == Wait.FixedUpdate && frame > c.m_WaitFrame; break;
                    default: go = false; break;
                }
                if (go) Advance(c);
            }
        }
    }
}
