// Stand-in for UnityEngine (engine core, Component/Behaviour/MonoBehaviour): plain stand-in that runs
// the game headless (messages by reflection, enabled state, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Components reach their GameObject through m_GameObject and pass lookups on to it, giving
    /// default or empty results when it is unset. Behaviour tells the engine when its flag changes,
    /// and MonoBehaviour hands its coroutines to Coroutines.
    /// </summary>
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;
        // Lifecycle state, kept by the engine.
        [NonSerialized] internal bool m_Awoken;
        [NonSerialized] internal bool m_EnableCalled;
        [NonSerialized] internal bool m_Started;
        [NonSerialized] internal bool m_StartQueued;
        // The frame in which OnEnable ran after that frame's Update pass had begun.
        [NonSerialized] internal int m_EnabledLateInFrame;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject != null ? m_GameObject.m_Transform : null; } }

        public override string name
        {
            get { return m_GameObject != null ? m_GameObject.name : base.name; }
            set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; }
        }

        public bool CompareTag(string tag) { return m_GameObject != null && m_GameObject.CompareTag(tag); }

        // Enabled as far as messages go: Behaviours have a flag, other components are always on.
        internal virtual bool IsEnabledFlag { get { return true; } }

        public T GetComponent<T>() { return m_GameObject != null ? m_GameObject.GetComponent<T>() : default(T); }
        public T[] GetComponents<T>() { return m_GameObject != null ? m_GameObject.GetComponents<T>() : new T[0]; }
        public T GetComponentInChildren<T>() { return m_GameObject != null ? m_GameObject.GetComponentInChildren<T>(false) : default(T); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject != null ? m_GameObject.GetComponentInChildren<T>(includeInactive) : default(T); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject != null ? m_GameObject.GetComponentsInChildren<T>(false) : new T[0]; }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject != null ? m_GameObject.GetComponentsInChildren<T>(includeInactive) : new T[0]; }
        public T GetComponentInParent<T>() { return m_GameObject != null ? m_GameObject.GetComponentInParent<T>(false) : default(T); }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.OnEnabledChanged(this);
            }
        }

        internal override bool IsEnabledFlag { get { return m_Enabled; } }

        public bool isActiveAndEnabled
        {
            get { return !m_Destroyed && m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy && m_EnableCalled; }
        }
    }

    public class MonoBehaviour : Behaviour
    {

        /// <summary>
        /// Unity can also start coroutines by method name and has Invoke; this one takes only an
        /// IEnumerator.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, routine); }
        public void StopAllCoroutines() { Coroutines.StopAll(this); }


    }
}
