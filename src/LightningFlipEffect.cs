/*
 * Time-driven lightning effect: Start restarts each assigned particle system and records the start
 * time. The owner's per-frame Update plays the thunder sound and a camera shake after
 * LIGHTNING_STRIKE_DELAY seconds. After LIGHTNING_FLIP_TURN_DELAY seconds it ends the sequence and
 * calls the listener's OnLightningStrike.
 */
using UnityEngine;

public class LightningFlipEffect
{
    private ILightningEffectListener m_lightningEffectListener;
    private ParticleSystem m_lightningParticles;
    private ParticleSystem m_ambientLightParticles;
    private ParticleSystem m_dustParticles;
    private bool m_animationStarted = false;
    private float m_startTime = 0;
    private bool m_lightningShake = false;

    public LightningFlipEffect(ParticleSystem lightningParticles, ParticleSystem ambientLightParticles, ParticleSystem dustParticles)
    {
        m_lightningParticles = lightningParticles;
        m_ambientLightParticles = ambientLightParticles;
        m_dustParticles = dustParticles;
    }

    public void Update()
    {
        if(m_animationStarted)
        {
            // m_lightningShake lets the sound and shake fire one time per Start; if the flip delay
            // were the shorter one, the sequence would end before they fire.
            if(Time.time - m_startTime > GameConstants.LIGHTNING_STRIKE_DELAY && m_lightningShake == true)
            {
                m_lightningShake = false;
                AudioManager.instance.Play("Lightning");
                EZCameraShake.CameraShaker.Instance.ShakeOnce(3.0f, 15.0f, 0.1f, 1.0f);
            }
            if(Time.time - m_startTime > GameConstants.LIGHTNING_FLIP_TURN_DELAY)
            {
                m_animationStarted = false;
                m_lightningEffectListener.OnLightningStrike();
            }
        }
    }

    public void SetLightningEffectListener(ILightningEffectListener listener)
    {
        m_lightningEffectListener = listener;
    }

    public void Start()
    {
        // Stop then Play restarts a system that is still playing from an earlier Start; null
        // systems are skipped.
        if(m_lightningParticles != null)
        {
            m_lightningParticles.Stop();
            m_lightningParticles.Play();
        }
        if(m_ambientLightParticles != null)
        {
            m_ambientLightParticles.Stop();
            m_ambientLightParticles.Play();
        }
        if(m_dustParticles != null)
        {
            m_dustParticles.Stop();
            m_dustParticles.Play();
        }
        m_animationStarted = true;
        m_lightningShake = true;
        m_startTime = Time.time;
    }
}
