// Stand-in for UnityEngine (audio module, UnityEngine and UnityEngine.Audio): plain stand-in that
// runs the game headless. Sources keep their settings and play state; clips are silent and last
// zero seconds, so a source stops at once unless it loops. Mixers keep the values set on them.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        // Blank placeholder (Resources): a silent clip of zero length.
        internal AudioClip() { }

        public float length
        {
            get { return 0f; }
        }
    }

    public class AudioBehaviour : Behaviour
    {
    }

    public class AudioSource : AudioBehaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private float m_MinDistance = 1f;

        [System.NonSerialized] private bool m_Playing;
        [System.NonSerialized] private bool m_Paused;
        [System.NonSerialized] private float m_Time;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return m_Pitch; }
            set { m_Pitch = value; }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public float minDistance
        {
            get { return m_MinDistance; }
            set { m_MinDistance = value; }
        }

        // Playing a clip that has not reached its end (or loops), and not paused.
        public bool isPlaying
        {
            get
            {
                if (!m_Playing || m_Paused || m_Clip == null) return false;
                return m_Loop || m_Time < m_Clip.length;
            }
        }

        public void Play()
        {
            if (!enabled || gameObject == null || !gameObject.activeInHierarchy) return;
            m_Playing = m_Clip != null;
            m_Paused = false;
            m_Time = 0f;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_Time = 0f;
        }

        public void Pause()
        {
            if (m_Playing) m_Paused = true;
        }

        private void OnEnable()
        {
            if (m_PlayOnAwake && m_Clip != null) Play();
        }

        private void OnDisable()
        {
            Stop();
        }

        // Audio runs on real time at the source's pitch.
        private void Update()
        {
            if (!m_Playing || m_Paused || m_Clip == null) return;
            m_Time += Time.unscaledDeltaTime * Mathf.Abs(m_Pitch);
            if (!m_Loop && m_Time >= m_Clip.length) m_Playing = false;
            else if (m_Loop && m_Clip.length > 0f && m_Time >= m_Clip.length) m_Time %= m_Clip.length;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();

        // Blank placeholder (Resources).
        internal AudioMixer() { }

        public bool SetFloat(string name, float value)
        {
            m_Values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return m_Values.TryGetValue(name, out value);
        }
    }
}
