// Stand-in for UnityEngine's coroutine and yield types (YieldInstruction, WaitForSeconds, WaitUntil, AsyncOperation,
// Coroutine ...) and the scheduler behind StartCoroutine and Invoke, stepped by Host.Frame in simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    // Subclasses report completion by overriding isDone or by calling SetDone().
    public class AsyncOperation : YieldInstruction
    {
        bool m_Done;

        public AsyncOperation() { }
        internal AsyncOperation(bool done) { m_Done = done; }

        public virtual bool isDone { get { return m_Done; } }
        /// <summary>
        /// Progress here only jumps from 0 to 1 at completion, while Unity's AsyncOperation reports
        /// values in between as the operation runs.
        /// </summary>
        public virtual float progress { get { return isDone ? 1f : 0f; } }
        protected internal void SetDone() { m_Done = true; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        internal readonly string m_Name;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done, m_EndOfFrame;
        internal object m_Wait;       // CustomYieldInstruction, AsyncOperation or Coroutine being waited on
        internal float m_Until;       // WaitForSeconds deadline (Time.time)
        internal int m_Frame;         // frame in which the last step ran

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string name)
        {
            m_Owner = owner;
            m_Root = root;
            m_Name = name;
            m_Stack.Push(root);
        }
    }

    internal static class Scheduler
    {
        internal static readonly List<Coroutine> s_Routines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

        internal sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due, Rate;
            public bool Cancelled;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner?.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine, name);
            s_Routines.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_Routines)
            {
                if (c.m_Owner == (object)owner && match(c)) c.m_Done = true;
            }
        }

        // Runs the coroutine until its next yield and records what it waits for.
        static void Step(Coroutine c)
        {
            c.m_Wait = null;
            c.m_Until = 0f;
            c.m_Frame = Time.frameCount;
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c.m_Owner);
                    c.m_Done = true;
                    return;
                }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) c.m_Done = true;
                    continue;
                }
                object y = top.Current;
                if (y is WaitForSeconds ws) c.m_Until = Time.time + ws.m_Seconds;
                else if (y is WaitForEndOfFrame) c.m_EndOfFrame = true;
                else if (y is CustomYieldInstruction || y is AsyncOperation || y is Coroutine) c.m_Wait = y;
                else if (y is IEnumerator nested)
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                return;
            }
        }

        static bool Ready(Coroutine c)
        {
            if (c.m_Frame >= Time.frameCount) return false;
            if (c.m_Until > 0f && Time.time + 0.0001f < c.m_Until) return false;
            switch (c.m_Wait)
            {
                case CustomYieldInstruction cy:
                    try
                    {
                        return !cy.keepWaiting;
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e, c.m_Owner);
                        c.m_Done = true;
                        return false;
                    }
                case AsyncOperation op: return op.isDone;
                case Coroutine other: return other.m_Done;
            }
            return true;
        }

        internal static void RunFrame()
        {
            foreach (Coroutine c in s_Routines.ToArray())
            {
                // A step runs here without checking whether the owner is still active or
                // destroyed, while in Unity deactivating or destroying the GameObject ends its
                // coroutines.
                if (!c.m_Done && !c.m_EndOfFrame && Ready(c) && !c.m_Done) Step(c);
            }
            s_Routines.RemoveAll(c => c.m_Done);
        }

        internal static void RunEndOfFrame()
        {
            foreach (Coroutine c in s_Routines.ToArray())
            {
                if (c.m_Done || !c.m_EndOfFrame) continue;
                c.m_EndOfFrame = false;
                Step(c);
                c.m_Frame = Time.frameCount;
            }
            s_Routines.RemoveAll(c => c.m_Done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = Time.time + time, Rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in s_Invokes)
            {
                if (e.Owner == (object)owner && (method == null || e.Method == method)) e.Cancelled = true;
            }
            s_Invokes.RemoveAll(e => e.Cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Exists(e => !e.Cancelled && e.Owner == (object)owner && (method == null || e.Method == method));
        }

        internal static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.Cancelled || e.Due > Time.time + 0.0001f) continue;
                if (e.Owner.m_Destroyed)
                {
                    e.Cancelled = true;
                    continue;
                }
                if (e.Rate > 0f) e.Due += e.Rate;
                else e.Cancelled = true;
                MethodInfo m = FindInvokeTarget(e.Owner.GetType(), e.Method);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
                else Lifecycle.Call(e.Owner, m);
            }
            s_Invokes.RemoveAll(e => e.Cancelled);
        }

        static MethodInfo FindInvokeTarget(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }
    }
}
