/*
 * Plays the freeze particle burst and reports its end: Start restarts the particles, puts the
 * token sprite on the image and stores the unfreeze flag. After that, each Update the owner runs
 * reports FREEZE and that flag to the listener once the particles have stopped emitting.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreezeEffect
{
    private ITokenEffectListener m_tokenEffectListener;
    private ParticleSystem m_effect;
    private Image m_image;
    private Sprite m_tokenSprite;
    private bool m_animationStarted = false;
    private float m_delay = 0f;
    private bool m_unfreeze = false;

    public FreezeEffect(ParticleSystem effectParticles, Image image)
    {
        m_effect = effectParticles;
        m_image = image;
    }

    public void Update()
    {
        if(m_animationStarted && m_effect.isEmitting == false)
        {
            m_tokenEffectListener.OnEffectCompleted(ItemType.FREEZE, m_unfreeze);
        }
    }

    public void SetTokenEffectListener(ITokenEffectListener listener)
    {
        m_tokenEffectListener = listener;
    }

    public void Start(Sprite tokenSprite, bool unfreeze = false)
    {
        // With no particle system nothing is set, so Update never reports.
        if(m_effect != null)
        {
            m_effect.Stop();
            m_effect.Play();
            m_image.sprite = tokenSprite;
            m_unfreeze = unfreeze;
            m_animationStarted = true;
        }
    }
}
