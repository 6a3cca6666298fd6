// Stand-in for UnityEngine (engine core, coroutines and yield instructions): plain stand-in that runs
// the game's coroutines on the simulated player loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Runs coroutines on the simulated frame. Start advances a routine at once until it yields;
    /// nested enumerators go on the coroutine's stack, and SetWait records what the yield waits
    /// for. Run, after Update and at end of frame, resumes those whose wait is met, and a finished
    /// coroutine wakes any waiting on it.
    /// </summary>
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly List<IEnumerator> m_Stack = new List<IEnumerator>();
        internal bool m_Done;
        internal object m_Wait;
        internal int m_WaitKind;
        internal int m_WaitFrame;
        internal float m_WaitTime;
        internal List<Coroutine> m_Waiters;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
        public WaitForEndOfFrame() { }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntil = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0f) m_WaitUntil = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < m_WaitUntil;
                if (!wait) m_WaitUntil = -1f;
                return wait;
            }
        }

        public override void Reset() { m_WaitUntil = -1f; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    internal static class Coroutines
    {
        const int KindFrame = 0, KindSeconds = 1, KindEndOfFrame = 2, KindCoroutine = 3, KindAsync = 4, KindUntil = 5;

        static readonly List<Coroutine> s_All = new List<Coroutine>();

        /// <summary>
        /// Unity refuses to start a coroutine on an inactive GameObject and logs an error; here the
        /// first step runs anyway, and the next Run finishes it because OwnerAlive fails.
        /// </summary>
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            Coroutine c = new Coroutine();
            c.m_Owner = owner;
            c.m_Stack.Add(routine);
            s_All.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack[c.m_Stack.Count - 1];
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.RemoveAt(c.m_Stack.Count - 1);
                    if (c.m_Stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is WaitUntil))
                {
                    c.m_Stack.Add(nested);
                    continue;
                }
                SetWait(c, y);
                return;
            }
        }

        static void SetWait(Coroutine c, object y)
        {
            c.m_Wait = y;
            c.m_WaitFrame = Time.frameCount;
            if (y is WaitForSeconds w)
            {
                c.m_WaitKind = KindSeconds;
                c.m_WaitTime = Time.time + w.m_Seconds;
            }
            else if (y is WaitForEndOfFrame) c.m_WaitKind = KindEndOfFrame;
            else if (y is Coroutine other && !other.m_Done)
            {
                c.m_WaitKind = KindCoroutine;
                if (other.m_Waiters == null) other.m_Waiters = new List<Coroutine>();
                other.m_Waiters.Add(c);
            }
            else if (y is AsyncOperation) c.m_WaitKind = KindAsync;
            else if (y is WaitUntil) c.m_WaitKind = KindUntil;
            else c.m_WaitKind = KindFrame;
        }

        static void Finish(Coroutine c)
        {
            if (c.m_Done) return;
            c.m_Done = true;
            c.m_Stack.Clear();
            if (c.m_Waiters != null)
            {
                List<Coroutine> waiters = c.m_Waiters;
                c.m_Waiters = null;
                foreach (Coroutine w in waiters)
                {
                    if (w.m_Done || !ReferenceEquals(w.m_Wait, c)) continue;
                    if (!OwnerAlive(w)) { Finish(w); continue; }
                    w.m_Wait = null;
                    Advance(w);
                }
            }
        }

        static bool OwnerAlive(Coroutine c)
        {
            MonoBehaviour o = c.m_Owner;
            return !o.m_Destroyed && o.m_GameObject != null && !o.m_GameObject.m_Destroyed && o.m_GameObject.activeInHierarchy;
        }

        // Runs the coroutines whose wait is over. phase 0: after Update; 1: end of frame.
        internal static void Run(int phase)
        {
            int n = s_All.Count;
            for (int i = 0; i < n && i < s_All.Count; i++)
            {
                Coroutine c = s_All[i];
                if (c.m_Done) continue;
                if (!OwnerAlive(c)) { Finish(c); continue; }
                bool ready;
                switch (c.m_WaitKind)
                {
                    case KindEndOfFrame: ready = phase == 1; break;
                    case KindFrame: ready = phase == 0 && Time.frameCount > c.m_WaitFrame; break;
                    case KindSeconds: ready = phase == 0 && Time.frameCount > c.m_WaitFrame && Time.time >= c.m_WaitTime; break;
                    case KindAsync: ready = phase == 0 && Time.frameCount > c.m_WaitFrame && ((AsyncOperation)c.m_Wait).isDone; break;
                    // The predicate is first asked on the frame after the yield, after Update.
                    case KindUntil: ready = phase == 0 && Time.frameCount > c.m_WaitFrame && !((WaitUntil)c.m_Wait).keepWaiting; break;
                    default: ready = false; break;
                }
                if (ready)
                {
                    c.m_Wait = null;
                    Advance(c);
                }
            }
            if (phase == 1) s_All.RemoveAll(x => x.m_Done);
        }

        /// <summary>
        /// The owner is ignored: Unity's StopCoroutine called on another MonoBehaviour than the one
        /// that started the coroutine has no effect, while this stops it.
        /// </summary>
        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine == null) return;
            Finish(routine);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            for (int i = 0; i < s_All.Count; i++)
            {
                Coroutine c = s_All[i];
                if (!c.m_Done && ReferenceEquals(c.m_Owner, owner)) Finish(c);
            }
        }

        internal static void Reset()
        {
            foreach (Coroutine c in s_All) { c.m_Done = true; c.m_Waiters = null; }
            s_All.Clear();
        }
    }
}
