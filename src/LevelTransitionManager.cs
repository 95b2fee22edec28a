/*
 * Plays the end-of-level overlays and raises the static TransitionComplete event when they finish.
 * For the complete types it fades out the white text and then the complete text. For GAME_OVER it
 * fades the game-over text in and back out while dimming and then restoring the black fill. Each
 * step is chained through iTween callbacks named as strings, so those names must match the methods
 * here. Any other TransitionType plays nothing and never raises the event.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LevelTransitionManager : MonoBehaviour
{
    public GameObject CompleteTransition;
    public TextMeshProUGUI CompleteText;
    public TextMeshProUGUI CompleteWhiteText;
    public ParticleSystem BackgroundLights;
    public TextMeshProUGUI GameOverText;
    public Image BlackFill;

    private TransitionType m_transitionType;
    /// <summary>
    /// White text alpha saved at the start, so it can be restored after the fade and the next
    /// transition starts from the same value.
    /// </summary>
    private float m_whiteTextAlpha;

    public static event System.Action<TransitionType> TransitionComplete;

    /// <summary>
    /// Stops and clears the background lights so none are left when the object is shown again.
    /// </summary>
    void OnDisable()
    {
        BackgroundLights.Stop();
        BackgroundLights.Clear();
    }

    public void StartTransition(TransitionType transitionType)
    {
        m_transitionType = transitionType;
        m_whiteTextAlpha = CompleteWhiteText.color.a;

        if (transitionType == TransitionType.LEVEL_COMPLETE ||
            transitionType == TransitionType.TUTORIAL_BASICS_COMPLETE ||
            transitionType == TransitionType.TUTORIAL_CATEGORY_COMPLETE)
        {
            // Only a finished level dims the background; tutorial completions leave it undimmed.
            if (transitionType == TransitionType.LEVEL_COMPLETE)
            {
                FadeInBlackFill();
            }
            AudioManager.instance.Play("Win1");
            AudioManager.instance.Play("Win2");
            AudioManager.instance.Play("Win3");
            CompleteTransition.SetActive(true);
            BackgroundLights.Play();
            // The tween runs on CompleteTransition, which OnCompleteWhiteFadeCallback later stops
            // with iTween.Stop.
            iTween.ValueTo(CompleteTransition, iTween.Hash(
                "from", CompleteWhiteText.color.a,
                "to", 0,
                "time", 1.5f,
                "onupdate", "OnCompleteWhiteFadeCallback",
                "onupdatetarget", gameObject,
                "easetype", iTween.EaseType.easeOutQuart));
        }
        else if (transitionType == TransitionType.GAME_OVER)
        {
            FadeInBlackFill();
            AudioManager.instance.Play("Lose");
            // Alpha is set to 0 before activation so the text starts invisible and the fade-in
            // begins from nothing.
            GameOverText.color = new Color(GameOverText.color.r, GameOverText.color.g, GameOverText.color.b, 0f);
            GameOverText.gameObject.SetActive(true);
            iTween.ValueTo(GameOverText.gameObject, iTween.Hash(
                "from", 0,
                "to", 1,
                "time", GameConstants.TRY_AGAIN_TEXT_FADE_IN_TIME,
                "onupdate", "OnGameOverFadeCallback",
                "onupdatetarget", gameObject,
                "oncomplete", "OnGameOverFadeInComplete",
                "oncompletetarget", gameObject,
                "easetype", iTween.EaseType.easeOutQuart));
        }
    }

    private void OnGameOverFadeCallback(float value)
    {
        GameOverText.color = new Color(GameOverText.color.r, GameOverText.color.g, GameOverText.color.b, value);
    }

    /// <summary>
    /// Runs once the game-over text is fully visible. The black fill fades back from 0.75 to 0
    /// while the text fades out, and OnAnimationCompleteCallback then hides the text and raises the
    /// event.
    /// </summary>
    private void OnGameOverFadeInComplete()
    {
        FadeOutBlackFill();
        iTween.ValueTo(GameOverText.gameObject, iTween.Hash(
                    "from", 1,
                    "to", 0,
                    "time", GameConstants.TRY_AGAIN_TEXT_FADE_OUT_TIME,
                    "onupdate", "OnGameOverFadeCallback",
                    "onupdatetarget", gameObject,
                    "oncomplete", "OnAnimationCompleteCallback",
                    "oncompletetarget", gameObject,
                    "easetype", iTween.EaseType.easeOutQuart));
    }


    private void OnAnimationCompleteCallback()
    {
        GameOverText.gameObject.SetActive(false);
        TransitionComplete(m_transitionType);
    }

    private void CompleteFadeOut()
    {
        iTween.ValueTo(CompleteTransition, iTween.Hash(
                "from", CompleteText.color.a,
                "to", 0,
                "delay", 0.25f,
                "time", 0.75f,
                "onupdate", "OnCompleteFadeCallback",
                "onupdatetarget", gameObject,
                "easetype", iTween.EaseType.easeOutQuart));
    }

    private void OnCompleteWhiteFadeCallback(float value)
    {
        // The ease-out curve gets close to 0 before the tween ends. So once alpha reaches 0.01 or
        // less, the text is made fully transparent, the tween is stopped and the second fade
        // starts at once.
        if (value <= 0.01f)
        {
            CompleteWhiteText.color = new Color(1f, 1f, 1f, 0f);
            iTween.Stop(CompleteTransition);
            CompleteFadeOut();
        }
        else
        {
            CompleteWhiteText.color = new Color(1f, 1f, 1f, value);
        }
    }

    private void OnCompleteFadeCallback(float value)
    {
        // Same early cut-off as the white fade. Here the overlay is hidden and both texts get
        // their starting alpha back before the event is raised, so a later transition starts from
        // the same state.
        if (value <= 0.01f)
        {
            CompleteTransition.SetActive(false);
            CompleteWhiteText.color = new Color(1f, 1f, 1f, m_whiteTextAlpha);
            CompleteText.color = new Color(CompleteText.color.r, CompleteText.color.g, CompleteText.color.b, 1f);
            iTween.Stop(CompleteTransition);
            if (TransitionComplete != null)
            {
                TransitionComplete(m_transitionType);
            }
        }
        else
        {
            CompleteText.color = new Color(1f, 1f, 1f, value);
        }
    }

    public void FadeInBlackFill()
    {
        // No onupdatetarget is given, so the callback goes to this gameObject, which is also the
        // tween target; the fill stops at 0.75 alpha rather than full black.
        iTween.ValueTo(gameObject, iTween.Hash(
                "from", 0f,
                "to", 0.75f,
                "time", GameConstants.BACKGROUND_BLACK_FILL_FADE_IN_OUT_TIME,
                "onupdate", "BlackFillAlphaCallback",
                "easetype", iTween.EaseType.easeOutQuad));
    }

    public void FadeOutBlackFill()
    {
        iTween.ValueTo(gameObject, iTween.Hash(
                "from", 0.75f,
                "to", 0f,
                "time", GameConstants.BACKGROUND_BLACK_FILL_FADE_IN_OUT_TIME,
                "onupdate", "BlackFillAlphaCallback",
                "easetype", iTween.EaseType.easeOutQuad));
    }

    void BlackFillAlphaCallback(float value)
    {
        BlackFill.color = new Color(BlackFill.color.r, BlackFill.color.g, BlackFill.color.b, value);
    }
}
