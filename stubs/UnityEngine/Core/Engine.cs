// Stand-in for UnityEngine (engine core, player loop internals): plain stand-in that runs the game headless
// (object registry, Awake/OnEnable/Start/OnDisable/OnDestroy, Update loops, deferred Destroy).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        // Scene objects (not prefab assets), in creation order; destroyed ones are removed at frame end.
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Component> s_Update = new List<Component>();
        static readonly List<Component> s_LateUpdate = new List<Component>();
        static readonly List<Component> s_FixedUpdate = new List<Component>();
        static readonly List<Component> s_PendingStart = new List<Component>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        // The frame whose Update pass has begun: what is enabled from then on is updated from the next frame.
        static int s_UpdateFrame = -1;

        internal static void Register(GameObject go)
        {
            s_Objects.Add(go);
        }

        internal static void RegisterComponent(Component c)
        {
            MessageSet m = Messages.For(c.GetType());
            if (m.Update != null) s_Update.Add(c);
            if (m.LateUpdate != null) s_LateUpdate.Add(c);
            if (m.FixedUpdate != null) s_FixedUpdate.Add(c);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            for (int i = 0; i < s_Objects.Count; i++)
            {
                GameObject go = s_Objects[i];
                if (!go.m_Destroyed && !go.m_IsAsset) yield return go;
            }
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            bool wantGo = type == typeof(GameObject) || type == typeof(Object);
            foreach (GameObject go in LiveObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (wantGo) { yield return go; if (type == typeof(GameObject)) continue; }
                for (int i = 0; i < go.m_Components.Count; i++)
                {
                    Component c = go.m_Components[i];
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
                }
            }
        }

        internal static void SetSceneHandle(GameObject go, int handle)
        {
            foreach (Transform t in go.m_Transform.Snapshot(true)) t.m_GameObject.m_SceneHandle = handle;
        }

        /// <summary>
        /// A child object is moved here along with its own subtree while its parent stays in the
        /// scene; Unity applies DontDestroyOnLoad only to root objects and logs a warning for any
        /// other object.
        /// </summary>
        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component c) go = c.m_GameObject;
            if ((object)go == null || go.m_Destroyed || go.m_IsAsset) return;
            SetSceneHandle(go, SceneManager.DontDestroyHandle);
        }

        // ---- components and activation ----
        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform)) return go.m_Transform;
            if (type == typeof(RectTransform))
            {
                MakeRectTransform(go);
                return go.m_Transform;
            }
            foreach (Type req in RequiredComponents(type))
                if (go.GetComponent(req) == null) AddComponent(go, req);

            Component c = (Component)CreateInstance(type);
            if (c == null) return null;
            Attach(go, c);
            SerialRules.Normalize(c);
            if (go.IsLive && go.activeInHierarchy) AwakeAndEnable(c);
            return c;
        }

        internal static object CreateInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            catch (MissingMethodException)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (go.IsLive) RegisterComponent(c);
        }

        static readonly Dictionary<Type, Type[]> s_Required = new Dictionary<Type, Type[]>();

        internal static Type[] RequiredComponents(Type type)
        {
            Type[] r;
            if (s_Required.TryGetValue(type, out r)) return r;
            List<Type> list = new List<Type>();
            foreach (RequireComponent a in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!a.m_Type.IsAbstract) list.Add(a.m_Type);
            r = list.ToArray();
            s_Required[type] = r;
            return r;
        }

        internal static void MakeRectTransform(GameObject go)
        {
            Transform old = go.m_Transform;
            if (old is RectTransform) return;
            RectTransform rt = new RectTransform();
            rt.m_GameObject = go;
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null)
            {
                int i = old.m_Parent.m_Children.IndexOf(old);
                old.m_Parent.m_Children[i] = rt;
            }
            foreach (Transform c in old.m_Children) { c.m_Parent = rt; rt.m_Children.Add(c); }
            old.m_Children.Clear();
            old.m_Destroyed = true;
            go.m_Components[go.m_Components.IndexOf(old)] = rt;
            go.m_Transform = rt;
        }

        internal static void AwakeAndEnable(Component c)
        {
            GameObject go = c.m_GameObject;
            if (c.m_Destroyed || go == null || !go.IsLive || !go.activeInHierarchy) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Messages.Call(c, Messages.For(c.GetType()).Awake);
                if (c.m_Destroyed || !go.activeInHierarchy) return;
            }
            if (c.IsEnabledFlag && !c.m_EnableCalled)
            {
                c.m_EnableCalled = true;
                if (s_UpdateFrame == Time.frameCount) c.m_EnabledLateInFrame = s_UpdateFrame;
                Messages.Call(c, Messages.For(c.GetType()).OnEnable);
                QueueStart(c);
            }
        }

        static void QueueStart(Component c)
        {
            if (c.m_Started || c.m_StartQueued) return;
            c.m_StartQueued = true;
            s_PendingStart.Add(c);
        }

        internal static void Activate(GameObject root)
        {
            foreach (Transform t in root.m_Transform.Snapshot(true))
            {
                GameObject go = t.m_GameObject;
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components.ToArray()) AwakeAndEnable(c);
            }
        }

        internal static void Deactivate(GameObject root)
        {
            foreach (Transform t in root.m_Transform.Snapshot(true))
            {
                foreach (Component c in t.m_GameObject.m_Components.ToArray()) DisableComponent(c, true);
            }
        }

        static void DisableComponent(Component c, bool stopCoroutines)
        {
            if (stopCoroutines && c is MonoBehaviour mb) Coroutines.StopAll(mb);
            if (c.m_EnableCalled)
            {
                c.m_EnableCalled = false;
                Messages.Call(c, Messages.For(c.GetType()).OnDisable);
            }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            GameObject go = b.m_GameObject;
            if (b.m_Destroyed || go == null || !go.IsLive || !go.activeInHierarchy) return;
            if (b.m_Enabled) AwakeAndEnable(b);
            else DisableComponent(b, false);
        }

        // ---- player loop phases ----
        internal static void RunPendingStarts()
        {
            if (s_PendingStart.Count == 0) return;
            Component[] list = s_PendingStart.ToArray();
            s_PendingStart.Clear();
            foreach (Component c in list)
            {
                c.m_StartQueued = false;
                if (c.m_Destroyed || c.m_Started) continue;
                GameObject go = c.m_GameObject;
                if (!c.m_EnableCalled || !c.IsEnabledFlag || !go.IsLive || !go.activeInHierarchy) continue;
                c.m_Started = true;
                object r = Messages.Call(c, Messages.For(c.GetType()).Start);
                if (r is System.Collections.IEnumerator e && c is MonoBehaviour mb && !mb.m_Destroyed && go.activeInHierarchy)
                    Coroutines.Start(mb, e);
            }
        }

        internal static void RunUpdate(int which)
        {
            List<Component> list = which == 0 ? s_FixedUpdate : which == 1 ? s_Update : s_LateUpdate;
            if (which == 1) s_UpdateFrame = Time.frameCount;
            int n = list.Count;
            for (int i = 0; i < n && i < list.Count; i++)
            {
                Component c = list[i];
                if (c.m_Destroyed || !c.m_Started || !c.m_EnableCalled || !c.IsEnabledFlag) continue;
                if (which != 0 && c.m_EnabledLateInFrame == Time.frameCount) continue;
                GameObject go = c.m_GameObject;
                if (!go.IsLive || !go.activeInHierarchy) continue;
                MessageSet m = Messages.For(c.GetType());
                Messages.Call(c, which == 0 ? m.FixedUpdate : which == 1 ? m.Update : m.LateUpdate);
            }
        }

        // ---- destruction ----
        internal static void Destroy(Object obj, bool immediate)
        {
            if ((object)obj == null || obj.m_Destroyed) return;
            if (!immediate)
            {
                if (obj.m_DestroyPending) return;
                obj.m_DestroyPending = true;
                s_PendingDestroy.Add(obj);
                return;
            }
            DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                List<Transform> all = go.m_Transform.Snapshot(true);
                foreach (Transform t in all)
                    foreach (Component c in t.m_GameObject.m_Components.ToArray()) DisableComponent(c, true);
                foreach (Transform t in all)
                {
                    foreach (Component c in t.m_GameObject.m_Components.ToArray())
                    {
                        if (c.m_Destroyed) continue;
                        if (c.m_Awoken && t.m_GameObject.IsLive) Messages.Call(c, Messages.For(c.GetType()).OnDestroy);
                    }
                }
                // Children created under the object by OnDestroy code go as well.
                all = go.m_Transform.Snapshot(true);
                foreach (Transform t in all)
                {
                    foreach (Component c in t.m_GameObject.m_Components) c.m_Destroyed = true;
                    t.m_GameObject.m_Destroyed = true;
                }
                Transform p = go.m_Transform.m_Parent;
                if (p != null) p.m_Children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
            }
            else if (obj is Component c)
            {
                // A Transform goes through this branch like any other component and is removed
                // from its object's list; Unity refuses to destroy a Transform and logs an error
                // instead.
                DisableComponent(c, true);
                if (c.m_Awoken && c.m_GameObject != null && c.m_GameObject.IsLive) Messages.Call(c, Messages.For(c.GetType()).OnDestroy);
                c.m_Destroyed = true;
                if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
            }
            else
            {
                MessageSet m = Messages.For(obj.GetType());
                if (obj is ScriptableObject)
                {
                    Messages.CallObject(obj, m.OnDisable);
                    Messages.CallObject(obj, m.OnDestroy);
                }
                obj.m_Destroyed = true;
            }
        }

        internal static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100 && s_PendingDestroy.Count > 0; guard++)
            {
                Object[] list = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
            Compact();
        }

        static void Compact()
        {
            s_Objects.RemoveAll(g => g.m_Destroyed);
            s_Update.RemoveAll(c => c.m_Destroyed);
            s_LateUpdate.RemoveAll(c => c.m_Destroyed);
            s_FixedUpdate.RemoveAll(c => c.m_Destroyed);
        }

        // Destroys every root object that is not kept by DontDestroyOnLoad (a single-mode scene load).
        internal static void DestroySceneObjects(bool includeKept)
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in LiveObjects())
                if (go.m_Transform.m_Parent == null && (includeKept || go.m_SceneHandle != SceneManager.DontDestroyHandle)) roots.Add(go);
            foreach (GameObject go in roots) DestroyNow(go);
            Compact();
        }

        internal static void SendMessage(GameObject go, string methodName, object value, bool hasValue)
        {
            if ((object)go == null || go.m_Destroyed) return;
            if (go.activeInHierarchy)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!c.m_Destroyed) Messages.Send(c, methodName, value, hasValue);
                }
            }
        }

        internal static void Reset()
        {
            for (int pass = 0; pass < 5 && s_Objects.Exists(g => !g.m_Destroyed); pass++) DestroySceneObjects(true);
            foreach (GameObject go in s_Objects)
            {
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
                go.m_Destroyed = true;
            }
            s_Objects.Clear();
            s_Update.Clear();
            s_LateUpdate.Clear();
            s_FixedUpdate.Clear();
            s_PendingStart.Clear();
            s_PendingDestroy.Clear();
        }
    }
}
