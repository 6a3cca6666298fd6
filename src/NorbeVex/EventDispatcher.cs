using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace NorbeVex
{
    /// <summary>
    /// Routes events to the listeners registered for the event's exact type. Listeners are called
    /// in the order they were added; adding one that is already there does nothing, so a single
    /// remove takes it away.
    /// </summary>
    public class EventDispatcher
    {
        public delegate void EventDelegate<T>(T e) where T : Event;

        private static EventDispatcher instance;

        public static EventDispatcher Instance
        {
            get
            {
                if (instance == null)
                    instance = new EventDispatcher();
                return instance;
            }
        }

        private readonly Dictionary<Type, Delegate> delegates = new Dictionary<Type, Delegate>();

        public void AddListener<T>(EventDelegate<T> del) where T : Event
        {
            delegates.TryGetValue(typeof(T), out Delegate d);
            if (d != null && Array.IndexOf(d.GetInvocationList(), del) >= 0)
                return;
            delegates[typeof(T)] = Delegate.Combine(d, del);
        }

        public void RemoveListener<T>(EventDelegate<T> del) where T : Event
        {
            if (!delegates.TryGetValue(typeof(T), out Delegate d))
                return;
            d = Delegate.Remove(d, del);
            if (d == null)
                delegates.Remove(typeof(T));
            else
                delegates[typeof(T)] = d;
        }

        /// <summary>
        /// Listeners added or removed while an event is raised take effect from the next raise.
        /// </summary>
        public void Raise(Event e)
        {
            if (!delegates.TryGetValue(e.GetType(), out Delegate d))
                return;
            foreach (Delegate listener in d.GetInvocationList())
            {
                try
                {
                    listener.DynamicInvoke(e);
                }
                catch (TargetInvocationException ex)
                {
                    ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }
        }
    }
}
