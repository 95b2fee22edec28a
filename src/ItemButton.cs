/*
 * Item button that tints its image and particle start color when disabled, shows selection and
 * pointer effects, and moves its effects onto a highlight sorting layer. The normal image and
 * particle colors are read from the components the first time Enable or Disable runs, and Enable
 * restores them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(Image))]
public class ItemButton : TouchComponent
{
    public Canvas canvas;
    public ItemType itemType;
    public ParticleSystem distinctEffect;
    public ParticleSystem selection;
    public ParticleSystem pointerFX;
    public Image image;
    public List<ParticleSystemRenderer> m_effectsRenderers;

    public Color disabledColorImage;
    public Color disabledColorParticles;

    private Color m_defaultColorImage;
    /// <summary>
    /// A ParticleSystem.MainModule is a handle onto the particle system, so assigning startColor
    /// through this cached copy changes the live system.
    /// </summary>
    private ParticleSystem.MainModule m_distinctEffectMainmodule;
    private ParticleSystem.MinMaxGradient m_defaultColorParticles;
    private bool m_initialized = false;

    //--------------------------------------------------------------

    private void InitializeIfNecessary()
    {
        // Runs before either color is changed in Enable or Disable, so the saved defaults are the
        // colors the components had before the first call.
        if (!m_initialized)
        {
            m_defaultColorImage = image.color;
            m_distinctEffectMainmodule = distinctEffect.main;
            m_defaultColorParticles = m_distinctEffectMainmodule.startColor;
            m_initialized = true;
        }
    }


    //--------------------------------------------------------------

    public override void Enable()
    {
        base.Enable();
        InitializeIfNecessary();
        image.color = m_defaultColorImage;
        m_distinctEffectMainmodule.startColor = m_defaultColorParticles;
    }

    //--------------------------------------------------------------

    public void Disable(bool showDisabledState = true)
    {
        // The base button is always disabled with true; showDisabledState only decides whether the
        // disabled colors are applied.
        base.Disable(true);
        InitializeIfNecessary();
        if (showDisabledState)
        {
            image.color = disabledColorImage;
            m_distinctEffectMainmodule.startColor = disabledColorParticles;
        }
    }

    //--------------------------------------------------------------

    public void Select()
    {
        if (selection != null)
        {
            selection.gameObject.SetActive(true);
            selection.Play();
        }
    }

    //--------------------------------------------------------------

    public void Deselect()
    {
        // Stop and then Clear remove the particles already emitted, so none remain when the
        // selection is shown again.
        if (selection != null)
        {
            selection.gameObject.SetActive(false);
            selection.Stop();
            selection.Clear();
        }
    }

    //--------------------------------------------------------------

    public void Highlight(bool highlight, bool showPointer)
    {
        int renderCount = m_effectsRenderers.Count;
        for(int i = 0; i < renderCount; i++)
        {
            m_effectsRenderers[i].sortingLayerName = highlight ? GameConstants.LAYER_NAME_HIGHLIGHT : GameConstants.LAYER_NAME_FOREGROUND;
            // The canvas layer is set inside the loop, so with an empty renderer list it keeps its
            // current layer while the pointer is still toggled.
            canvas.sortingLayerName = highlight ? GameConstants.LAYER_NAME_HIGHLIGHT : GameConstants.LAYER_NAME_FOREGROUND;
        }

        if (showPointer)
        {
            pointerFX.gameObject.SetActive(true);
        }
        else
        {
            pointerFX.gameObject.SetActive(false);
        }
    }
}
