/*
 * Presents one puzzle cell as a touchable image. It maps token states to sprites, steps through a
 * strip of flip frames one call at a time, drops into place with tweens, and hosts the freeze,
 * unfreeze, teleport and lightning effects. Initialize runs once, lazily from ShowState if needed,
 * and wires the click handler and every effect back to this token as listener. Unity's Update
 * pumps only the effect named by m_animationState. Each effect's completion clears that state and
 * is relayed to the Puzzle set through SetPuzzleView, which must be set before any touch, drop or
 * effect ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Representation of a token.
/// State:
/// 0: solved
/// 1: unsolved
/// 2: block
/// </summary>
public class Token : TouchComponent, ITokenEffectListener, ILightningEffectListener
{    
    public int index { get; set; }
	public TokenState state { get; set; }
    /// <summary>
    /// Particle renderers whose sorting Highlight keeps one step above the token's canvas.
    /// </summary>
    public List<ParticleSystemRenderer> m_effectsRenderer = new List<ParticleSystemRenderer>();
    
    public ParticleSystem blinkingFX;
	public ParticleSystem pointerFX;
    public ParticleSystem hintDeathEffectParticles;
    public ParticleSystem freezeEffectParticles;
    public ParticleSystem unfreezeEffectParticles;
    public ParticleSystem teleportSelectionOutlineParticles;
    public ParticleSystem teleportSelectionBurstParticles;
    public ParticleSystem teleportOutlineParticles;
    public ParticleSystem teleportGrowingLightParticles;
    public ParticleSystem lightningEffectParticles;
    public ParticleSystem lightningAmbientLightParticles;
    public ParticleSystem lightningDustParticles;
    public ParticleSystem touchParticles;

	/// <summary>
	/// Token sprite strip: the first entry is the solved look, the last is the unsolved look, and
	/// any between are flip frames.
	/// </summary>
	private List<Sprite> m_sprites = new List<Sprite>();	

	private Sprite m_blockSprite;
	private Sprite m_frozenTokenSolvedSprite;
	private Sprite m_frozenTokenUnsolvedSprite;
	private Sprite m_transparentSprite;
	private Sprite m_frozenResultSprite;
	
	/// <summary>
	/// Current frame in m_sprites; ShowState, ShowNextState and ShowTeleport move it, while the
	/// block and transparent states leave it alone.
	/// </summary>
	private int m_spriteIndex;

	private int m_solvedIndex;
	private int m_unsolvedIndex;

    private Puzzle m_puzzleView;

    private bool m_initialized = false;

	private Image m_image;
    private Canvas m_canvas;
    
    private AnimationState m_animationState;

    private FreezeEffect m_freezeEffect;
    private FreezeEffect m_unfreezeEffect;
    private TeleportEffect m_teleportEffect;
    private LightningFlipEffect m_lightningFlipEffect;

    /// <summary>
    /// Set per teleport; only a token flagged as origin reports teleport completion to the puzzle.
    /// </summary>
    private bool m_teleportOrigin;

    /// <summary>
    /// Only one effect is advanced per frame, so starting another effect replaces the one being
    /// pumped.
    /// </summary>
    private void Update()
    {
        if (m_animationState != AnimationState.NONE)
        {
            switch (m_animationState)
            {
                case AnimationState.FREEZE:
                    m_freezeEffect.Update();
                    break;

                case AnimationState.UNFREEZE:
                    m_unfreezeEffect.Update();
                    break;

                case AnimationState.TELEPORT:
                    m_teleportEffect.Update();
                    break;

                case AnimationState.LIGHTNING:
                    m_lightningFlipEffect.Update();
                    break;
            }
        }
    }

	public void Initialize()
	{
        if (!m_initialized)
        {
			m_image = GetComponent<Image>();

			m_canvas = GetComponent<Canvas>();
            // Overriding sorting lets this token move between sorting layers independently of its
            // parent canvas.
            m_canvas.overrideSorting = true;

			m_blockSprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.BLOCK);
			m_frozenTokenSolvedSprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.FROZEN_TOKEN_SOLVED);
            m_frozenTokenUnsolvedSprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.FROZEN_TOKEN_UNSOLVED);
			m_transparentSprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.TRANSPARENT);
			
			m_sprites = SpriteManager.GetInstance().GetTokenSprites();
            
            m_solvedIndex = 0;
            // With five token sprites this gives solved 0 and unsolved 4.
            m_unsolvedIndex = m_sprites.Count - 1;

            m_initialized = true;
            
            m_animationState = AnimationState.NONE;

            // The handler reads index when clicked, so a later change of index is honoured.
            SetOnClick(() => 
            {
                m_puzzleView.OnTokenTouched(index);
            });

            m_freezeEffect = new FreezeEffect(freezeEffectParticles, m_image);
            m_freezeEffect.SetTokenEffectListener(this);

            m_unfreezeEffect = new FreezeEffect(unfreezeEffectParticles, m_image);
            m_unfreezeEffect.SetTokenEffectListener(this);

            m_teleportEffect = new TeleportEffect(
                teleportSelectionOutlineParticles, teleportSelectionBurstParticles,
                teleportOutlineParticles, teleportGrowingLightParticles,
                m_image);
            m_teleportEffect.SetTokenEffectListener(this);

            m_lightningFlipEffect = new LightningFlipEffect(
                lightningEffectParticles, lightningAmbientLightParticles,
                lightningDustParticles);
            m_lightningFlipEffect.SetLightningEffectListener(this);

		}
	}

    public void SetPuzzleView(Puzzle view)
    {
        m_puzzleView = view;
    }

    public void Highlight(bool highlight, bool showPointer,  bool showBlink)
    {
		m_canvas.overrideSorting = true;
		m_canvas.sortingLayerName = highlight ? GameConstants.LAYER_NAME_HIGHLIGHT : GameConstants.LAYER_NAME_FOREGROUND;
		m_canvas.sortingOrder = highlight ? 2 : 1;

        int particleSystemsCount = m_effectsRenderer.Count;
        for (int i = 0; i < particleSystemsCount; i++)
        {
            m_effectsRenderer[i].sortingLayerName = highlight 
            ? GameConstants.LAYER_NAME_HIGHLIGHT : GameConstants.LAYER_NAME_FOREGROUND;
            // Effects always draw one order above the token: 3 when highlighted, 2 otherwise.
            m_effectsRenderer[i].sortingOrder = m_canvas.sortingOrder + 1;
        }

        if (showPointer)
		{
			pointerFX.Play();
		}
		else
		{
			// Clear removes particles already emitted, so the effect vanishes at once rather than
			// dying out.
			pointerFX.Clear();
			pointerFX.Stop();
		}

		if (showBlink)
		{
			blinkingFX.Play();
		}
		else
		{
			blinkingFX.Clear();
			blinkingFX.Stop();
		}

    }
    
	/// <summary>
	/// Sets the state and resting sprite immediately, without animation; block and transparent use
	/// their own sprites and keep the current frame index.
	/// </summary>
	public void ShowState(TokenState newState)
	{
		if (!m_initialized)
		{
			Initialize();
		}
    
		if (newState == TokenState.SOLVED)
		{
            state = TokenState.SOLVED;
            m_spriteIndex = m_solvedIndex;
            m_image.sprite = m_sprites[m_spriteIndex];
		}
        else if (newState == TokenState.UNSOLVED)
        {
            state = TokenState.UNSOLVED;
			m_spriteIndex = m_unsolvedIndex;
			m_image.sprite = m_sprites[m_spriteIndex];
        }
		else if (newState == TokenState.BLOCK)
		{
			state = TokenState.BLOCK;
			m_image.sprite = m_blockSprite;
		}
		else if (newState == TokenState.TRANSPARENT)
		{
			state =  TokenState.TRANSPARENT;
			m_image.sprite = m_transparentSprite;
		}
	}

    /// <summary>
    /// Advances the flip animation by one frame per call and returns true on the call that flips
    /// the state. With five sprites starting solved at frame 0, calls show frames 0, 1, 2 and 3.
    /// The fifth call shows frame 4, switches to unsolved and returns true. The next call shows
    /// frame 4 again before heading back toward 0. State keeps its old value during the
    /// intermediate frames.
    /// </summary>
    public bool ShowNextState()
    {
		bool inverted = false;
        
        if (state == TokenState.SOLVED)
        {
			if (m_spriteIndex <= m_unsolvedIndex)
			{
				m_image.sprite = m_sprites[m_spriteIndex];
			}
            
            if (m_spriteIndex == m_unsolvedIndex)
            {
                m_spriteIndex = m_unsolvedIndex;
				InvertState();
				inverted = true;
            }
            
            // The index never passes the last sprite, so the unsolved frame becomes the start of
            // the reverse run.
            if (m_spriteIndex + 1 <= m_unsolvedIndex)
            {
                m_spriteIndex++;
            }
        }
        else
        {
			if (m_spriteIndex >= m_solvedIndex)
			{
				m_image.sprite = m_sprites[m_spriteIndex];
			}
            
            if (m_spriteIndex == m_solvedIndex)
            {
                m_spriteIndex = m_solvedIndex;
                InvertState();
				inverted = true;
            }
            
            if (m_spriteIndex - 1 >= 0)
            {
                m_spriteIndex--;
            }
        }

		return inverted;
    }

    /// <summary>
    /// Block and transparent states are left unchanged.
    /// </summary>
    private void InvertState()
    {
        if (state == TokenState.SOLVED)
		{
			state = TokenState.UNSOLVED;
		}
		else if (state == TokenState.UNSOLVED)
		{
			state = TokenState.SOLVED;
		}
    }

	public void ShowHint()
	{
		// Stop, Clear and Play restart both hint effects from scratch, even when a hint is already
		// showing.
		if (pointerFX != null)
		{
            pointerFX.Stop();
            pointerFX.Clear();
            pointerFX.Play();

			blinkingFX.Stop();
			blinkingFX.Clear();
			blinkingFX.Play();
        }
	}

	public void KillHint()
	{
        if (pointerFX != null)
        {
            pointerFX.Stop();
            pointerFX.Clear();
            
            blinkingFX.Stop();
            blinkingFX.Clear();            
        }
        
        // After removing the hint, a one-off burst plays on this token.
        if (hintDeathEffectParticles != null)
		{
			hintDeathEffectParticles.Stop();
			hintDeathEffectParticles.Play();
		}
	}

    public void ShowTouch()
    {
        if (touchParticles != null)
        {
            touchParticles.Stop();
            touchParticles.Play();
        }
    }

	public void Drop(float delay)
	{
		// Alpha goes to zero before activation, so the token stays invisible through the delay
		// until the fade tween starts.
		m_image.color = new Color(
			m_image.color.r,
			m_image.color.g,
			m_image.color.b,
			0);

		gameObject.SetActive(true);

        // On a 4:3 screen GetScaleHeight gives 0.75, so the token starts 225 units above its
        // place.
        float verticalOffset = 300f * AspectRatioFitter.GetScaleHeight();

        float fallTime = 0.3f;
        
        float fromScale = transform.localScale.x * 5f;
        float toScale = transform.localScale.x;
        float animationTime = 0.25f;

        // The target y is the current anchored y, so the token must already sit at its final
        // position when Drop is called. All three tweens share the delay. Only this one has a
        // completion callback, so the puzzle's drop count falls once per token.
        iTween.ValueTo(gameObject,
        iTween.Hash("from", RectTransform.anchoredPosition.y + verticalOffset, "to", RectTransform.anchoredPosition.y, "time", fallTime,
        "delay", delay,
        "onupdate", "OnPositionCallback", "oncomplete", "OnFallCompleteCallback", 
        "easetype", iTween.EaseType.easeInOutSine));

		// Scale shrinks from five times the current x scale down to it, applied to x and y alike.
		iTween.ValueTo(gameObject,
		iTween.Hash("from", fromScale, "to", toScale, "time", fallTime,
		"delay", delay,
		"onupdate", "OnScalingCalback", 
		"easetype", iTween.EaseType.easeInOutSine));

		iTween.ValueTo(gameObject,
		iTween.Hash("from", 0, "to", 1.0f, "time", animationTime,
		"delay", delay,
		"onupdate", "OnAlphaCallback", 
		"easetype", iTween.EaseType.easeInCubic));
	}

	void OnPositionCallback(float value)
	{
		RectTransform.anchoredPosition = new Vector2(RectTransform.anchoredPosition.x, value);
	}

	void OnFallCompleteCallback()
	{
        m_puzzleView.DecreaseTokenDropCount();
	}

	void OnScalingCalback(float value)
	{
		RectTransform.localScale = new Vector3(value, value, 1);
	}

	void OnAlphaCallback(float value)
	{
		m_image.color = new Color(
			m_image.color.r,
			m_image.color.g,
			m_image.color.b,
			value);
	}

    /// <summary>
    /// Clearing the animation state first stops Update from advancing the finished effect again.
    /// </summary>
    public void OnEffectCompleted(ItemType itemType, bool unfreeze = false)
    {
        m_animationState = AnimationState.NONE;
        if (itemType == ItemType.FREEZE)
        {
            if (unfreeze)
            {
                m_puzzleView.OnUnfreezeEffectCompleted();
            }
            else
            {
                m_puzzleView.OnFreezeEffectCompleted();
            }
        }
        else if (itemType == ItemType.TELEPORT)
        {
            // Only the origin token reports; other tokens in the teleport finish silently.
            if (m_teleportOrigin)
            {
                m_puzzleView.OnTeleportEffectCompleted();
            }
        }
    }

    public void ShowFreeze()
    {
        // The frozen look is chosen from the current state; any state other than solved gets the
        // unsolved frozen sprite.
        m_frozenResultSprite = state == TokenState.SOLVED ? m_frozenTokenSolvedSprite : m_frozenTokenUnsolvedSprite;
        m_freezeEffect.Start(m_frozenResultSprite, false);
        m_animationState = AnimationState.FREEZE;
        AudioManager.instance.Play("Freeze");
    }

    public void ShowUnfreeze()
    {
        // Ends on the resting sprite for the current state; the frame index is not touched.
        m_frozenResultSprite = state == TokenState.SOLVED ? m_sprites[m_solvedIndex] : m_sprites[m_unsolvedIndex];
        m_unfreezeEffect.Start(m_frozenResultSprite, true);
        m_animationState = AnimationState.UNFREEZE;
    }

    public void ShowTeleportSelection()
    {
        m_teleportEffect.ShowSelection();
    }

    public void StopTeleportSelection()
    {
        m_teleportEffect.StopSelection();
    }

    /// <summary>
    /// State and frame index change at once, but the visible sprite only changes when the teleport
    /// effect swaps it after its delay. A target state other than solved or unsolved keeps the
    /// current frame.
    /// </summary>
    public void ShowTeleport(TokenState targetState, bool teleportOrigin)
    {
        if (targetState == TokenState.SOLVED)
        {
            m_spriteIndex = m_solvedIndex;
            state = TokenState.SOLVED;
        }
        else if (targetState == TokenState.UNSOLVED)
        {
            m_spriteIndex = m_unsolvedIndex;
            state = TokenState.UNSOLVED;
        }

        m_teleportOrigin = teleportOrigin;
        m_teleportEffect.ShowTeleport(m_sprites[m_spriteIndex]);
        m_animationState = AnimationState.TELEPORT;
    }

    public void ShowLightningFlip()
    {
        m_lightningFlipEffect.Start();
        m_animationState = AnimationState.LIGHTNING;
    }

    /// <summary>
    /// Called by the lightning effect as its listener; relays this token's index to the puzzle.
    /// </summary>
    public void OnLightningStrike()
    {
        m_puzzleView.LightningFlipDisplayed(index);
    }

    /// <summary>
    /// NONE is declared last, so it is not the enum's default value; the field holds NONE only
    /// after Initialize or a completed effect sets it.
    /// </summary>
    private enum AnimationState
    {
        FREEZE,
        UNFREEZE,
        TELEPORT,
        LIGHTNING,
        NONE
    }
}
