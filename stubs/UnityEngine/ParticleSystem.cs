// Stand-in for UnityEngine.ParticleSystem, its main and emission modules and bursts, and
// ParticleSystemRenderer: nothing is drawn; a played system emits for main.duration seconds of game
// time (forever when main.loop), and its particle count is the burst counts reached in the current
// cycle while it emits. A system set to play on awake starts again each time its object becomes
// active. Defaults here: duration 1 s, not looping, not playing on awake, not playing until Play.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private float m_duration = 1f;
        private bool m_loop;
        private bool m_playOnAwake;
        private MinMaxGradient m_startColor = new MinMaxGradient(new Color(1f, 1f, 1f, 1f));
        [SerializeField] private Burst[] m_bursts = new Burst[0];
        private bool m_playing;
        private float m_playStart;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public void Play()
        {
            if (!m_playing)
            {
                m_playing = true;
                m_playStart = Time.time;
            }
        }

        /// <summary>
        /// Stop drops particleCount to 0 at once here; in Unity, particles already emitted live out
        /// their lifetime after Stop.
        /// </summary>
        public void Stop()
        {
            m_playing = false;
        }

        /// <summary>
        /// Clear does nothing here, unlike Unity, where it removes all live particles.
        /// </summary>
        public void Clear()
        {
        }

        public bool isEmitting
        {
            get { return m_playing && (m_loop || Time.time - m_playStart < m_duration); }
        }

        public bool isPlaying
        {
            get { return isEmitting; }
        }

        /// <summary>
        /// Particles never expire here: each burst reached adds its minCount and stays counted
        /// until emission ends, ignoring maxCount, cycleCount and repeatInterval, unlike Unity,
        /// where each particle dies after its lifetime.
        /// </summary>
        public int particleCount
        {
            get
            {
                if (!isEmitting)
                {
                    return 0;
                }
                float elapsed = Time.time - m_playStart;
                if (m_loop && m_duration > 0f)
                {
                    elapsed %= m_duration;
                }
                int count = 0;
                foreach (Burst burst in m_bursts)
                {
                    if (burst.time <= elapsed)
                    {
                        count += burst.minCount;
                    }
                }
                return count;
            }
        }

        // A handle into the system: setting a property on a copy changes the system.
        public struct MainModule
        {
            private readonly ParticleSystem m_system;

            internal MainModule(ParticleSystem system)
            {
                m_system = system;
            }

            public float duration
            {
                get { return m_system.m_duration; }
                set { m_system.m_duration = value; }
            }

            public bool loop
            {
                get { return m_system.m_loop; }
                set { m_system.m_loop = value; }
            }

            public bool playOnAwake
            {
                get { return m_system.m_playOnAwake; }
                set { m_system.m_playOnAwake = value; }
            }

            public MinMaxGradient startColor
            {
                get { return m_system.m_startColor; }
                set { m_system.m_startColor = value; }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_system;

            internal EmissionModule(ParticleSystem system)
            {
                m_system = system;
            }

            public int burstCount
            {
                get { return m_system.m_bursts.Length; }
            }

            public int GetBursts(Burst[] bursts)
            {
                int count = System.Math.Min(bursts.Length, m_system.m_bursts.Length);
                System.Array.Copy(m_system.m_bursts, bursts, count);
                return count;
            }

            public void SetBursts(Burst[] bursts)
            {
                m_system.m_bursts = (Burst[])bursts.Clone();
            }
        }

        public struct Burst
        {
            public float time;
            public short minCount;
            public short maxCount;
            public int cycleCount;
            public float repeatInterval;

            public Burst(float time, short count)
            {
                this.time = time;
                minCount = count;
                maxCount = count;
                cycleCount = 1;
                repeatInterval = 0.01f;
            }
        }

        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }
    }

    public class Renderer : Component
    {
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class ParticleSystemRenderer : Renderer
    {
    }
}
