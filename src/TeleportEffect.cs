/*
 * Plays a token's teleport animation. Selection particles show while a token is picked. On
 * ShowTeleport it plays a sound and the outline and growing-light particles, swaps the sprite
 * after a fixed delay, and then calls the listener on completion. As a plain class, it advances
 * only when its owner calls Update each frame. SetTokenEffectListener must be called before the
 * effect can complete.
 */
using UnityEngine;
using UnityEngine.UI;

public class TeleportEffect 
{
    private ITokenEffectListener m_tokenEffectListener;

    private ParticleSystem m_selectionOutlineParticles;
    private ParticleSystem m_selectionBurstParticles;
    private ParticleSystem m_teleportOutlineParticles;
    private ParticleSystem m_growingLightParticles;

    private Image m_image;
    private Sprite m_targetSprite;

    /// <summary>
    /// Time.time when ShowTeleport ran; the swap delay and the sound delay are both measured from
    /// it.
    /// </summary>
    private float m_startTime;
    private bool m_animationStarted = false;
    private bool m_spriteSwapped = false;
    private float m_teleportSoundDelay = 2f;
    private bool m_teleportSoundPlayed = false;

    public TeleportEffect(
        ParticleSystem selectionOutline,
        ParticleSystem selectionBurst,
        ParticleSystem teleportOutline,
        ParticleSystem growingLight,
        Image image)
    {
        m_selectionOutlineParticles = selectionOutline;
        m_selectionBurstParticles = selectionBurst;
        m_teleportOutlineParticles = teleportOutline;
        m_growingLightParticles = growingLight;
        m_image = image;
    }

    public void Update()
    {
        if (m_animationStarted)
        {
            // The swap happens once per teleport; the flag stops the second sound and the sprite
            // assignment from repeating on later frames.
            if (Time.time - m_startTime > GameConstants.TELEPORT_ANIMATION_SWAP_DELAY
                && !m_spriteSwapped)
            {
                AudioManager.instance.Play("Teleport2");
                m_image.sprite = m_targetSprite;
                m_spriteSwapped = true;
            }

            // Keeps reporting every frame once the outline particles have stopped, so the owner
            // must stop calling Update after the first report.
            if (m_spriteSwapped
                && !m_teleportOutlineParticles.isEmitting)
            {
                m_tokenEffectListener.OnEffectCompleted(ItemType.TELEPORT);
            }

            if(Time.time - m_startTime > m_teleportSoundDelay
                && !m_teleportSoundPlayed)
            {
                m_teleportSoundPlayed = true;
            }
        }
    }

    public void SetTokenEffectListener(ITokenEffectListener listener)
    {
        m_tokenEffectListener = listener;
    }

    /// <summary>
    /// Stop then Play restarts each system from its beginning even if it was already playing;
    /// missing systems are skipped.
    /// </summary>
    public void ShowSelection()
    {
        if (m_selectionOutlineParticles != null)
        {
            m_selectionOutlineParticles.Stop();
            m_selectionOutlineParticles.Play();
        }

        if (m_selectionBurstParticles != null)
        {
            m_selectionBurstParticles.Stop();
            m_selectionBurstParticles.Play();
        }
    }

    public void StopSelection()
    {
        if (m_selectionOutlineParticles != null)
        {            
            m_selectionOutlineParticles.Stop();
        }

        if (m_selectionBurstParticles != null)
        {
            m_selectionBurstParticles.Stop();
        }
    }

    /// <summary>
    /// Resets the flags and start time so the effect can be replayed on the same token.
    /// </summary>
    public void ShowTeleport(Sprite targetSprite)
    {
        AudioManager.instance.Play("Teleport1");
        
        m_targetSprite = targetSprite;
        m_animationStarted = true;
        m_spriteSwapped = false;
        m_startTime = Time.time;
        m_teleportSoundPlayed = false;

        if (m_teleportOutlineParticles != null)
        {
            m_teleportOutlineParticles.Stop();
            m_teleportOutlineParticles.Play();
        }

        if (m_growingLightParticles != null)
        {
            m_growingLightParticles.Stop();
            m_growingLightParticles.Play();
        }

    }
}
