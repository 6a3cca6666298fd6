// Stand-in for UnityEngine.Events (UnityEvent, UnityAction): working replacement for runtime listeners
// (persistent listeners set in the editor do not exist here).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal List<Delegate> m_Listeners = new List<Delegate>();

        internal void Add(Delegate d) { if (d != null) m_Listeners.Add(d); }

        public void RemoveAllListeners() { m_Listeners.Clear(); }

        internal void InvokeAll(Action<Delegate> call)
        {
            foreach (Delegate d in m_Listeners.ToArray())
            {
                try { call(d); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void Invoke() { InvokeAll(d => ((UnityAction)d)()); }
    }

    /// <summary>
    /// This stub has no Invoke and no RemoveListener, unlike Unity's UnityEvent&lt;T0&gt;, so
    /// listeners added here are never called.
    /// </summary>
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
    }
}
