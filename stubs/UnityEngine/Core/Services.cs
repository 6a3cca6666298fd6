// Stand-in for UnityEngine (engine core, runtime services: Time, Debug, Random, Application, Screen,
// QualitySettings, Input): plain stand-in with simulated time, log to standard output and host-set input.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }

        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            // realtimeSinceStartup grows by the simulated frame step in this stub, unlike Unity,
            // where it follows the wall clock and ignores the frames.
            realtimeSinceStartup += dt;
            // Each frame overwrites fixedDeltaTime with the scaled frame delta, so a value the
            // game sets lasts only until the next frame, unlike Unity, where it is a setting that
            // frames never change.
            fixedDeltaTime = deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public static class Debug
    {

        static void Write(string kind, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine("[" + kind + "] " + text.Replace("\r", "").Replace("\n", " | "));
        }

        public static void Log(object message) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }

        public static void LogException(Exception exception) { LogException(exception, null); }

        public static void LogException(Exception exception, Object context)
        {
            if (exception == null) { Write("Exception", "null"); return; }
            string text = exception.GetType().FullName + ": " + exception.Message;
            string trace = exception.StackTrace;
            if (!string.IsNullOrEmpty(trace))
            {
                int n = 0;
                foreach (string line in trace.Split('\n'))
                {
                    string l = line.Trim();
                    if (l.StartsWith("at System.", StringComparison.Ordinal) || l.StartsWith("at InvokeStub_", StringComparison.Ordinal)) continue;
                    text += " | " + l;
                    // Stack frames from System and InvokeStub_ are skipped, and at most four
                    // frames are kept, unlike Unity, which logs the whole trace.
                    if (++n == 4) break;
                }
            }
            Write("Exception", text);
        }

    }

    public static class Random
    {
        // Xorshift128, seeded like Unity's InitState.
        static uint s0, s1, s2, s3;

        // Seeded anew at each launch; EngineHost.Reset seeds it with a fixed value.
        static Random() { InitState(Environment.TickCount); }

        public static void InitState(int seed)
        {
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
        }

        static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1; s1 = s2; s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        // A float in [0, 1], both ends included.
        public static float value { get { return (Next() & 0x7FFFFFu) / 8388607f; } }

        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive)
                return (int)(minInclusive + (long)(Next() % (uint)((long)maxExclusive - minInclusive)));
            return (int)(minInclusive - (long)(Next() % (uint)((long)minInclusive - maxExclusive)));
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        PS4 = 25,
        Switch = 32
    }

    public static class Application
    {
        /// <summary>
        /// A fixed value whatever the host runs on, unlike Unity, which reports the platform that
        /// is really running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isPlaying { get { return true; } }
        public static string version { get { return "1.0"; } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            get
            {
                // The path comes from GAME_DATA_DIR, or else a folder under the user's
                // .local/share, and the folder is created on every read, unlike Unity's own
                // per-product path.
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    dir = Path.Combine(home, ".local", "share", "NorbeVex");
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>
        /// Only a flag is set for the host to read, while Unity's Quit closes the player.
        /// </summary>
        public static void Quit() { EngineHost.QuitRequested = true; }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
        public static bool fullScreen { get; set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            width = 1920;
            height = 1080;
            fullScreen = true;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Prev = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool anyKeyDown { get { return s_Down.Count > 0; } }

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down) s_Held.Add(key);
            else s_Held.Remove(key);
        }

        // Called at the start of each frame: presses since the last frame become edges.
        internal static void NewFrame()
        {
            s_Down.Clear();
            foreach (KeyCode k in s_Held) if (!s_Prev.Contains(k)) s_Down.Add(k);
            s_Prev.Clear();
            s_Prev.UnionWith(s_Held);
        }

        internal static void Reset()
        {
            s_Held.Clear();
            s_Prev.Clear();
            s_Down.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public enum KeyCode
    {
        None = 0,
        F1 = 282, F5 = 286, F7 = 288, F8 = 289,
        F9 = 290, F10 = 291, F11 = 292, F12 = 293
    }
}
