// Stand-in for Unity's coroutines: YieldInstruction and its kinds, Coroutine, CustomYieldInstruction,
// AsyncOperation; the scheduler that EngineLoop steps each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntil;

        public WaitForSecondsRealtime(float time) { m_WaitUntil = Time.realtimeSinceStartup + time; }

        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_WaitUntil; } }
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

    // A running operation; subclasses say when they are done through Poll, and EngineLoop raises completed.
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal float m_Progress;
        bool m_Raised;
        Action<AsyncOperation> m_Completed;

        public bool isDone { get { return m_Done || Poll(); } }
        public virtual float progress { get { return isDone ? 1f : m_Progress; } }
        /// <summary>
        /// Only stored in this stub and read by nothing shown here, whereas Unity uses it to order
        /// pending asynchronous operations.
        /// </summary>
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; }

        public AsyncOperation()
        {
            allowSceneActivation = true;
        }

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_Raised) value(this);
                else m_Completed += value;
            }
            remove { m_Completed -= value; }
        }

        // Whether the work has finished; the base operation is finished when m_Done is set.
        internal virtual bool Poll() { return m_Done; }

        internal void Complete()
        {
            m_Done = true;
            RaiseIfDone();
        }

        internal bool RaiseIfDone()
        {
            if (m_Raised || !isDone) return m_Raised;
            m_Done = true;
            m_Raised = true;
            Action<AsyncOperation> c = m_Completed;
            m_Completed = null;
            if (c != null)
            {
                try
                {
                    c(this);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return true;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_WaitFrame;
        internal float m_ResumeTime;
        internal bool m_Done;
        internal List<Coroutine> m_Waiters;

        internal Coroutine() { }
    }

    internal enum CoroutinePhase
    {
        Update,
        FixedUpdate,
        EndOfFrame
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> s_Running = new List<Coroutine>();
        static readonly object s_NextFrame = new object();   // the wait of "yield return null"

        internal static void Reset() { s_Running.Clear(); }

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy || owner.m_Destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine();
            c.m_Owner = owner;
            c.m_Routine = routine;
            c.m_MethodName = methodName;
            c.m_Stack.Push(routine);
            s_Running.Add(c);
            Step(c);
            return c;
        }

        // Runs the coroutine until it yields something that must be waited for, or ends.
        static void Step(Coroutine c)
        {
            c.m_Wait = null;
            while (!c.m_Done)
            {
                if (c.m_Stack.Count == 0)
                {
                    Finish(c);
                    return;
                }
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.m_Done) return;
                if (!more)
                {
                    c.m_Stack.Pop();
                    continue;
                }
                object y = top.Current;
                CustomYieldInstruction custom = y as CustomYieldInstruction;
                if (custom != null)
                {
                    if (!custom.keepWaiting) continue;
                }
                else if (y is IEnumerator)
                {
                    c.m_Stack.Push((IEnumerator)y);
                    continue;
                }
                Coroutine other = y as Coroutine;
                if (other != null)
                {
                    if (other.m_Done) continue;
                    if (other.m_Waiters == null) other.m_Waiters = new List<Coroutine>();
                    other.m_Waiters.Add(c);
                }
                WaitForSeconds seconds = y as WaitForSeconds;
                if (seconds != null) c.m_ResumeTime = Time.time + seconds.m_Seconds;
                c.m_Wait = y ?? s_NextFrame;
                c.m_WaitFrame = Time.frameCount;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            if (c.m_Done) return;
            c.m_Done = true;
            c.m_Stack.Clear();
            s_Running.Remove(c);
            if (c.m_Waiters == null) return;
            List<Coroutine> waiters = c.m_Waiters;
            c.m_Waiters = null;
            foreach (Coroutine w in waiters)
            {
                if (!w.m_Done && w.m_Wait == c) Step(w);
            }
        }

        // Resumes the coroutines whose wait is over in this phase of the frame.
        public static void Resume(CoroutinePhase phase)
        {
            if (s_Running.Count == 0) return;
            Coroutine[] running = s_Running.ToArray();
            int frame = Time.frameCount;
            foreach (Coroutine c in running)
            {
                if (c.m_Done) continue;
                if (c.m_Owner.m_Destroyed)
                {
                    Finish(c);
                    continue;
                }
                object w = c.m_Wait;
                bool ready;
                if (w is WaitForEndOfFrame) ready = phase == CoroutinePhase.EndOfFrame;
                else if (w is WaitForFixedUpdate) ready = phase == CoroutinePhase.FixedUpdate;
                else if (phase != CoroutinePhase.Update || w is Coroutine) ready = false;
                else if (w is CustomYieldInstruction) ready = !((CustomYieldInstruction)w).keepWaiting;
                else if (w is AsyncOperation) ready = ((AsyncOperation)w).isDone;
                else if (w is WaitForSeconds) ready = c.m_WaitFrame < frame && Time.time >= c.m_ResumeTime;
                else ready = c.m_WaitFrame < frame;
                if (ready && (c.m_WaitFrame < frame || phase != CoroutinePhase.Update)) Step(c);
            }
        }

        public static void Stop(MonoBehaviour owner, IEnumerator routine, Coroutine coroutine, string methodName)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (!ReferenceEquals(c.m_Owner, owner)) continue;
                if ((routine != null && c.m_Routine == routine) || (coroutine != null && c == coroutine)
                    || (methodName != null && c.m_MethodName == methodName))
                {
                    Finish(c);
                }
            }
        }

        public static void StopAll(MonoBehaviour owner)
        {
            if (s_Running.Count == 0) return;
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (ReferenceEquals(c.m_Owner, owner)) Finish(c);
            }
        }
    }
}
