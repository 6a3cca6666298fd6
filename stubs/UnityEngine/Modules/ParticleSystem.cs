// Stand-in for UnityEngine (ParticleSystem): plain stand-in that runs the game headless.
// Keeps the play state and the module settings the code reads and writes; emits no particles.
// A playing non-looping system stops by itself after its start delay plus duration.

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] internal float m_Duration = 5f;
        [SerializeField] internal bool m_Looping = true;
        [SerializeField] internal bool m_PlayOnAwake = true;
        [SerializeField] internal MinMaxCurve m_StartDelay = 0f;
        [SerializeField] internal MinMaxCurve m_StartLifetime = 5f;
        [SerializeField] internal MinMaxGradient m_StartColor = Color.white;
        [SerializeField] internal bool m_EmissionEnabled = true;
        [SerializeField] internal MinMaxCurve m_VelocityY = 0f;

        private enum PlayState { Stopped, Playing, Paused }

        [System.NonSerialized] private PlayState m_State = PlayState.Stopped;
        [System.NonSerialized] private float m_Time;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public VelocityOverLifetimeModule velocityOverLifetime
        {
            get { return new VelocityOverLifetimeModule(this); }
        }

        public bool isPlaying
        {
            get { return m_State == PlayState.Playing; }
        }

        public bool isStopped
        {
            get { return m_State == PlayState.Stopped; }
        }

        public void Play(bool withChildren = true)
        {
            foreach (var ps in Targets(withChildren))
            {
                if (ps.m_State == PlayState.Paused) ps.m_State = PlayState.Playing;
                else if (ps.m_State == PlayState.Stopped)
                {
                    ps.m_State = PlayState.Playing;
                    ps.m_Time = 0f;
                }
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (var ps in Targets(withChildren))
            {
                ps.m_State = PlayState.Stopped;
                ps.m_Time = 0f;
            }
        }

        // There are no live particles to remove.
        public void Clear(bool withChildren = true) { }

        private ParticleSystem[] Targets(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
        }

        // Play on Awake: the system starts when its object becomes active, and stops when it goes.
        private void OnEnable()
        {
            if (m_PlayOnAwake) Play(false);
        }

        private void OnDisable()
        {
            m_State = PlayState.Stopped;
            m_Time = 0f;
        }

        private void Update()
        {
            if (m_State != PlayState.Playing) return;
            m_Time += Time.deltaTime;
            // m_StartDelay.constant reads only the upper constant, so a delay set as a random
            // range always counts as its maximum here, whereas Unity picks a delay within the
            // range each time the system plays.
            if (!m_Looping && m_Time >= m_StartDelay.constant + m_Duration) m_State = PlayState.Stopped;
        }

        public struct MainModule
        {
            private readonly ParticleSystem m_PS;

            internal MainModule(ParticleSystem ps) { m_PS = ps; }

            public float duration
            {
                get { return m_PS.m_Duration; }
                set { m_PS.m_Duration = value; }
            }

            public bool loop
            {
                get { return m_PS.m_Looping; }
                set { m_PS.m_Looping = value; }
            }

            public float startDelayMultiplier
            {
                get { return m_PS.m_StartDelay.multiplier; }
                set { m_PS.m_StartDelay.multiplier = value; }
            }

            public MinMaxCurve startLifetime
            {
                get { return m_PS.m_StartLifetime; }
                set { m_PS.m_StartLifetime = value; }
            }

            public float startLifetimeMultiplier
            {
                get { return m_PS.m_StartLifetime.multiplier; }
                set { m_PS.m_StartLifetime.multiplier = value; }
            }

            public MinMaxGradient startColor
            {
                get { return m_PS.m_StartColor; }
                set { m_PS.m_StartColor = value; }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_PS;

            internal EmissionModule(ParticleSystem ps) { m_PS = ps; }

            public bool enabled
            {
                get { return m_PS.m_EmissionEnabled; }
                set { m_PS.m_EmissionEnabled = value; }
            }
        }

        public struct VelocityOverLifetimeModule
        {
            private readonly ParticleSystem m_PS;

            internal VelocityOverLifetimeModule(ParticleSystem ps) { m_PS = ps; }

            public MinMaxCurve y
            {
                get { return m_PS.m_VelocityY; }
                set { m_PS.m_VelocityY = value; }
            }
        }

        // A constant or a random value between two constants (no curves).
        [System.Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] private float m_ConstantMin;
            [SerializeField] private float m_ConstantMax;

            public MinMaxCurve(float constant)
            {
                m_ConstantMin = constant;
                m_ConstantMax = constant;
            }

            public float constant
            {
                get { return m_ConstantMax; }
                set { m_ConstantMin = value; m_ConstantMax = value; }
            }

            public float constantMin
            {
                get { return m_ConstantMin; }
                set { m_ConstantMin = value; }
            }

            public float constantMax
            {
                get { return m_ConstantMax; }
                set { m_ConstantMax = value; }
            }

            // Scales both constants so that the larger one becomes the value.
            internal float multiplier
            {
                get { return m_ConstantMax; }
                set
                {
                    if (m_ConstantMax != 0f) m_ConstantMin *= value / m_ConstantMax;
                    else m_ConstantMin = value;
                    m_ConstantMax = value;
                }
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        // A colour or a random colour between two colours (no gradients).
        [System.Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] private Color m_ColorMin;
            [SerializeField] private Color m_ColorMax;

            public MinMaxGradient(Color color)
            {
                m_ColorMin = color;
                m_ColorMax = color;
            }

            public Color color
            {
                get { return m_ColorMax; }
                set { m_ColorMin = value; m_ColorMax = value; }
            }

            public Color colorMin
            {
                get { return m_ColorMin; }
                set { m_ColorMin = value; }
            }

            public Color colorMax
            {
                get { return m_ColorMax; }
                set { m_ColorMax = value; }
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }
    }
}
