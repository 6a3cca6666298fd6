// Stand-in for the Unity player loop (host API for the start and the tests): plain stand-in that plays
// the engine's part: steps one frame in Unity's order, runs for a span of simulated time, resets.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        static bool s_InStep;

        // Physics runs here.
        internal static event Action AfterFixedUpdate;
        // Tweens and other per-frame libraries tick here.
        internal static event Action AfterUpdate;
        // Libraries clear their static state here.
        internal static event Action AfterReset;

        // The name of the scene that is active before any load (also after Reset).
        internal const string FirstSceneName = "EmptyScene";

        // True once the game has called Application.Quit (the process is not ended).
        public static bool QuitRequested { get; internal set; }

        public static Vector3 MousePosition
        {
            get { return Input.mousePosition; }
            set { Input.mousePosition = value; }
        }

        // Presses or releases a key; GetKeyDown sees a press during the next frame.
        public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }

        // One frame of the player loop.
        public static void Step(float dt)
        {
            if (s_InStep) throw new InvalidOperationException("EngineHost.Step called from inside a frame.");
            if (dt < 0f) dt = 0f;
            s_InStep = true;
            try
            {
                Time.Advance(dt);
                Input.NewFrame();
                Engine.RunPendingStarts();
                if (Time.timeScale > 0f)
                {
                    Engine.RunUpdate(0);
                    Raise(AfterFixedUpdate);
                }
                Engine.RunPendingStarts();
                Engine.RunUpdate(1);
                Coroutines.Run(0);
                Raise(AfterUpdate);
                Engine.RunUpdate(2);
                Coroutines.Run(1);
                Engine.ProcessDestroys();
                SceneManager.ProcessLoads();
            }
            finally
            {
                s_InStep = false;
            }
        }

        // Steps frames of dt until that much unscaled time has passed.
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            if (dt <= 0f) throw new ArgumentOutOfRangeException(nameof(dt));
            double elapsed = 0;
            while (elapsed < seconds - 1e-6)
            {
                Step(dt);
                elapsed += dt;
            }
        }

        // Steps frames until the condition holds (checked before each frame) or maxSeconds pass.
        public static bool RunUntil(Func<bool> condition, float maxSeconds, float dt = 1f / 60f)
        {
            if (dt <= 0f) throw new ArgumentOutOfRangeException(nameof(dt));
            double elapsed = 0;
            while (true)
            {
                if (condition()) return true;
                if (elapsed >= maxSeconds - 1e-6) return false;
                Step(dt);
                elapsed += dt;
            }
        }

        // Destroys every object (kept ones and prefab assets too) and puts the engine back at its start.
        public static void Reset()
        {
            if (s_InStep) throw new InvalidOperationException("EngineHost.Reset called from inside a frame.");
            Coroutines.Reset();
            Engine.Reset();
            Coroutines.Reset();
            Resources.Reset();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Random.InitState(0x5EED);
            Application.targetFrameRate = -1;
            QualitySettings.vSyncCount = 1;
            QuitRequested = false;
            SceneManager.Init();
            Raise(AfterReset);
        }

        static void Raise(Action a)
        {
            if (a == null) return;
            foreach (Action d in a.GetInvocationList())
            {
                try { d(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
