/*
 * Plays firework sounds by watching the particle count of the ParticleSystem on the same object.
 * After each frame's update it compares the live count with the last one seen. A rise plays the
 * launch sounds and a fall plays the explosion. Awake copies the emission bursts into arrays, and
 * enabling the object or pressing M resets the stored count.
 */
using UnityEngine;

public class FireworksParticleManager : MonoBehaviour
{
    //##############################################################################################################
    //# INSTANCES
    //##############################################################################################################

    private ParticleSystem ps;
    private ParticleSystem.Burst[] m_bursts;

    private float[] m_startTimers;

    private bool[] m_firstBursts;
    private int[] m_cyclesLefts;

    private int m_particleCount;

    //##############################################################################################################
    //# UNITY FUNCTIONS
    //##############################################################################################################

    void Awake()
    {
        // Expects a ParticleSystem on this object; the burst arrays are sized from its burst
        // count.
        ps = GetComponent<ParticleSystem>();
        m_bursts = new ParticleSystem.Burst[ps.emission.burstCount];
        ps.emission.GetBursts(m_bursts);

        m_startTimers = new float[ps.emission.burstCount];
        m_firstBursts = new bool[ps.emission.burstCount];
        m_cyclesLefts = new int[ps.emission.burstCount];


        for (int i = 0; i < ps.emission.burstCount; i++)
        {
            m_startTimers[i] = Time.time;
            m_firstBursts[i] = true;
            // Timers, first-burst flags and cycles are filled here and on the M key, but nothing
            // reads them.
            m_cyclesLefts[i] = m_bursts[i].cycleCount;
        }
    }

    private void OnEnable()
    {
        // Starting from zero makes the first particles emitted after enabling play the launch
        // sounds.
        m_particleCount = 0;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.M))
        {
            for (int i = 0; i < ps.emission.burstCount; i++)
            {
                m_startTimers[i] = Time.time;
                m_firstBursts[i] = true;
                m_cyclesLefts[i] = m_bursts[i].cycleCount;
                m_particleCount = 0;
            }
        }
    }

    void LateUpdate()
    {
        // Each sound plays at most once per frame, however many particles changed. Going from 0 to
        // 12 plays FireworkStart and FireworkConjure once, 12 to 8 plays FireworkExplosion once,
        // and equal counts play nothing.
        if(m_particleCount < ps.particleCount)
        {
            m_particleCount = ps.particleCount;
            AudioManager.instance.Play("FireworkStart");
            AudioManager.instance.Play("FireworkConjure");
        }
        else if (m_particleCount > ps.particleCount)
        {
            m_particleCount = ps.particleCount;
            AudioManager.instance.Play("FireworkExplosion");
        }
    }
}
