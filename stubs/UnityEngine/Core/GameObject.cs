// Stand-in for UnityEngine (engine core, GameObject): plain stand-in that runs the game headless
// (components, activation with parents, tags and layers, SendMessage, Find).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal Transform m_Transform;
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal bool m_IsAsset;
        [NonSerialized] internal int m_SceneHandle;
        [NonSerialized] internal string m_Tag = "Untagged";
        [NonSerialized] internal int m_Layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false, false) { }

        public GameObject(string name, params Type[] components) : this(name, false, false)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool asset, bool rectTransform)
        {
            m_Name = name;
            m_IsAsset = asset;
            m_Transform = rectTransform ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (!asset)
            {
                m_SceneHandle = SceneManager.s_ActiveHandle;
                Engine.Register(this);
            }
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        // Whether this object is in a scene and alive (messages run only then).
        internal bool IsLive { get { return !m_Destroyed && !m_IsAsset; } }

        /// <summary>
        /// Any int is stored here; Unity rejects a layer outside 0 to 31 with an error.
        /// </summary>
        public int layer { get { return m_Layer; } set { m_Layer = value; } }

        /// <summary>
        /// Any string is accepted and null becomes "Untagged", and CompareTag is a plain string
        /// comparison; Unity throws when a tag that is not defined is set, and logs an error when
        /// one is compared.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }

        public bool CompareTag(string tag) { return m_Tag == tag; }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was != now && IsLive)
            {
                if (now) Engine.Activate(this);
                else Engine.Deactivate(this);
            }
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            // On a destroyed object this stub returns default; Unity throws a
            // MissingReferenceException.
            if (m_Destroyed) return default(T);
            for (int i = 0; i < m_Components.Count; i++)
                if (m_Components[i] is T t && !m_Components[i].m_Destroyed) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            if (m_Destroyed || type == null) return null;
            for (int i = 0; i < m_Components.Count; i++)
                if (type.IsInstanceOfType(m_Components[i]) && !m_Components[i].m_Destroyed) return m_Components[i];
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            GetComponents(list);
            return list.ToArray();
        }

        internal void GetComponents<T>(List<T> results)
        {
            results.Clear();
            if (m_Destroyed) return;
            for (int i = 0; i < m_Components.Count; i++)
                if (m_Components[i] is T t && !m_Components[i].m_Destroyed) results.Add(t);
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (m_Destroyed) return default(T);
            return FindInChildren<T>(this, includeInactive);
        }

        static T FindInChildren<T>(GameObject go, bool includeInactive)
        {
            if (includeInactive || go.activeInHierarchy)
            {
                T t = go.GetComponent<T>();
                if (t != null) return t;
            }
            List<Transform> children = go.m_Transform.m_Children;
            for (int i = 0; i < children.Count; i++)
            {
                GameObject c = children[i].m_GameObject;
                if (!includeInactive && !c.m_ActiveSelf) continue;
                T t = FindInChildren<T>(c, includeInactive);
                if (t != null) return t;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        internal void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            if (m_Destroyed) return;
            CollectInChildren(this, includeInactive, results);
        }

        static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> results)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            for (int i = 0; i < go.m_Components.Count; i++)
                if (go.m_Components[i] is T t && !go.m_Components[i].m_Destroyed) results.Add(t);
            List<Transform> children = go.m_Transform.m_Children;
            for (int i = 0; i < children.Count; i++)
                CollectInChildren(children[i].m_GameObject, includeInactive, results);
        }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            if (m_Destroyed) return default(T);
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                GameObject go = t.m_GameObject;
                if (!includeInactive && !go.activeInHierarchy) continue;
                T c = go.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        // ---- messages ----
        public void SendMessage(string methodName) { Engine.SendMessage(this, methodName, null, false); }
        /// <summary>
        /// The options argument is ignored in this stub; with Unity's RequireReceiver, an error is
        /// logged when no component has the method.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.SendMessage(this, methodName, value, true); }
        public void SendMessage(string methodName, SendMessageOptions options) { Engine.SendMessage(this, methodName, null, false); }

        // ---- find ----
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in Engine.LiveObjects())
                {
                    if (go.m_Transform.m_Parent != null || go.name != rootName || !go.activeInHierarchy) continue;
                    if (slash < 0) return go;
                    Transform t = go.m_Transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in Engine.LiveObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.LiveObjects())
                if (go.m_Tag == tag && go.activeInHierarchy) return go;
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Engine.LiveObjects())
                if (go.m_Tag == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }
    }

    /// <summary>
    /// Only DontRequireReceiver exists in this stub; Unity also defines RequireReceiver as 0.
    /// </summary>
    public enum SendMessageOptions
    {
        DontRequireReceiver = 1
    }
}
