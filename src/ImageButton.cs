/*
 * Gives a touch-driven UI button colour feedback. On touch it tints the background Image and the
 * TextMeshPro label, and it restores the captured default colours when the touch ends inside or
 * outside. Enable and Disable add the same recolouring on top of TouchComponent's own enable and
 * disable, and IsLocked from the base suppresses the touch feedback. The default colours are
 * captured lazily once, so any entry point may run first.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

[RequireComponent(typeof(Image))]
[RequireComponent(typeof(BoxCollider2D))]
public class ImageButton : TouchComponent
{
    public ParticleSystem pointerFX;

    public TextMeshProUGUI buttonText;
    public Color pressedColorButton;
    public Color disabledColorButton;
    public Color pressedColorText;
    public Color pressedColorOutline;
    public Color disabledColorVertex;

    /// <summary>
    /// Captured once by InitializeIfNecessary and used to undo every tint.
    /// </summary>
    private Color m_defaultImageColor;
    private Color m_defaultColorVertex;
    protected Image backgroundImage;
    private Color m_defaultFaceColor;
    private Color m_defaultOutlineColor;

    private bool m_initialized;

    public override void Awake()
    {
        base.Awake();
        if (!m_initialized)
        {
            InitializeIfNecessary();
        }
    }

    /// <summary>
    /// Reads the current colours as defaults, so it must run before any tint is applied; later
    /// calls do nothing.
    /// </summary>
    private void InitializeIfNecessary()
    {
        if (!m_initialized)
        {
            backgroundImage = GetComponent<Image>();
            if (buttonText != null)
            {
                m_defaultFaceColor = buttonText.faceColor;
                m_defaultOutlineColor = buttonText.outlineColor;
                m_defaultColorVertex = buttonText.color;
            }
            m_defaultImageColor = backgroundImage.color;

            m_initialized = true;
        }
    }

    public override void OnTouchBegan()
    {
        base.OnTouchBegan();
        InitializeIfNecessary();

        // While locked the button keeps its colours, and OnTouchEnded likewise skips restoring
        // them.
        if (!IsLocked())
        {
            backgroundImage.color = pressedColorButton;
            if (buttonText != null)
            {
                buttonText.faceColor = pressedColorText;
                buttonText.outlineColor = pressedColorOutline;
            }
        }
    }

    public override void OnTouchEnded()
    {
        base.OnTouchEnded();

        if (!IsLocked())
        {
            backgroundImage.color = m_defaultImageColor;
            if (buttonText != null)
            {
                buttonText.faceColor = m_defaultFaceColor;
                buttonText.outlineColor = m_defaultOutlineColor;
            }
        }

    }

    /// <summary>
    /// Unlike OnTouchEnded, this does not call the base method; it only restores the colours.
    /// </summary>
    public override void OnTouchEndedOutside()
    {
        if (!IsLocked())
        {
            backgroundImage.color = m_defaultImageColor;
            if (buttonText != null)
            {
                buttonText.faceColor = m_defaultFaceColor;
                buttonText.outlineColor = m_defaultOutlineColor;
            }
        }
    }

    public override void Enable()
    {
        base.Enable();
        
        if (!m_initialized)
        {
            InitializeIfNecessary();
        }

        // Enable also restores the label's vertex colour, which only Disable changes.
        backgroundImage.color = m_defaultImageColor;
        if (buttonText != null)
        {
            buttonText.color = m_defaultColorVertex;
            buttonText.faceColor = m_defaultFaceColor;
            buttonText.outlineColor = m_defaultOutlineColor;
        }
    }

    public override void Disable(bool showDisabledState = true)
    {
        base.Disable();
        
        if (!m_initialized)
        {
            InitializeIfNecessary();
        }

        // With showDisabledState false, the button keeps its current colours.
        if (showDisabledState)
        {
            backgroundImage.color = disabledColorButton;
            if (buttonText != null)
            {
                buttonText.color = disabledColorVertex;
            }
        }
    }

    public void ShowHideState(bool hide)
    {
        if (hide)
        {
            backgroundImage.enabled = false;
        }
        else
        {
            backgroundImage.enabled = true;
        }
    }

    /// <summary>
    /// Does nothing when no pointer effect is assigned.
    /// </summary>
    public void ShowPointer(bool show)
    {
        if(pointerFX != null)
        {
            pointerFX.gameObject.SetActive(show);
        }
    }
}
