// Stand-in for UnityEngine.SceneManagement (SceneManager, Scene) and AsyncOperation: plain stand-in;
// scenes have no content: a load (at the end of the frame, as in Unity) destroys the objects not kept
// by DontDestroyOnLoad and raises the scene events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_Progress;

        public bool isDone { get { return m_IsDone; } }
        public float progress { get { return m_Progress; } }
        public bool allowSceneActivation { get; set; } = true;

        internal void Complete()
        {
            m_Progress = 1f;
            m_IsDone = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only Single exists here, while Unity's LoadSceneMode also offers Additive.
    /// </summary>
    public enum LoadSceneMode
    {
        Single = 0
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        public string name { get { return SceneManager.NameOf(m_Handle); } }

        public bool Equals(Scene other) { return m_Handle == other.m_Handle; }
        public override bool Equals(object other) { return other is Scene s && Equals(s); }
        public override int GetHashCode() { return m_Handle; }
    }

    public static class SceneManager
    {
        internal const int DontDestroyHandle = -1;
        internal static int s_ActiveHandle = 1;
        static int s_NextHandle = 2;
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();

        sealed class Request
        {
            public string name;
            public LoadSceneMode mode;
            public AsyncOperation op;
        }

        static readonly List<Request> s_Requests = new List<Request>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager() { Init(); }

        internal static void Init()
        {
            s_Names.Clear();
            s_Requests.Clear();
            s_ActiveHandle = 1;
            s_NextHandle = 2;
            s_Names[DontDestroyHandle] = "DontDestroyOnLoad";
            s_Names[1] = EngineHost.FirstSceneName;
        }

        internal static string NameOf(int handle)
        {
            string n;
            return s_Names.TryGetValue(handle, out n) ? n : "";
        }

        public static Scene GetActiveScene() { return new Scene(s_ActiveHandle); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // Any name is queued and later loads as an empty scene with that name, unlike Unity,
            // which logs an error and loads nothing for a scene not in the build settings.
            s_Requests.Add(new Request { name = sceneName, mode = mode });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            s_Requests.Add(new Request { name = sceneName, mode = mode, op = op });
            return op;
        }

        // End of frame: performs the queued loads in order; an async load whose activation is held
        // stops at progress 0.9 and blocks the loads queued after it.
        internal static void ProcessLoads()
        {
            int count = s_Requests.Count;
            while (count-- > 0 && s_Requests.Count > 0)
            {
                Request r = s_Requests[0];
                if (r.op != null)
                {
                    if (r.op.m_Progress < 0.9f) r.op.m_Progress = 0.9f;
                    if (!r.op.allowSceneActivation) return;
                }
                s_Requests.RemoveAt(0);
                Perform(r.name, r.mode);
                if (r.op != null) r.op.Complete();
            }
        }

        static void Perform(string name, LoadSceneMode mode)
        {
            int handle = s_NextHandle++;
            s_Names[handle] = name;
            Engine.DestroySceneObjects(false);
            s_ActiveHandle = handle;
            // sceneLoaded is the only event raised here, while Unity also raises sceneUnloaded and
            // activeSceneChanged when a single-mode load replaces the scene.
            Raise(sceneLoaded, new Scene(handle), mode);
        }

        // Each listener is called on its own, so one faulty listener does not stop the others.
        static void Raise(Delegate d, params object[] args)
        {
            if (d == null) return;
            foreach (Delegate one in d.GetInvocationList())
            {
                try { one.DynamicInvoke(args); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }
    }
}
