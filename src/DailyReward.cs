/*
 * Daily reward panel that fades its CanvasGroup in on Show and out on FadeOut using iTween. The
 * collect button stays disabled until the fade-in finishes.
 */
using System.Collections.Generic;
using UnityEngine;

public class DailyReward : MonoBehaviour {

    public List<DailyRewardProgressPiece> ProgressPieces;
    public TouchComponent CollectButton;

    private bool m_initialized;
    private CanvasGroup m_canvasGroup;

    public void Show() {
        // The CanvasGroup is looked up only here. If FadeIn or FadeOut runs before any Show,
        // OnFadeCallback finds it null.
        InitializeIfNecessary();
        gameObject.SetActive(true);
        CollectButton.Disable();
        FadeIn();
    }

    private void InitializeIfNecessary() {
        if (!m_initialized) {
            m_canvasGroup = GetComponent<CanvasGroup>();
            m_initialized = true;
        }
    }

    public void FadeIn() {
        iTween.ValueTo(gameObject, iTween.Hash(
                "from", 0f,
                "to", 1f,
                "time", GameConstants.DIALOG_FADE_IN_OUT_TIME,
                "onupdate", "OnFadeCallback",
                "oncomplete", "OnFadeInComplete",
                "easetype", iTween.EaseType.linear));
    }

    public void FadeOut() {
        iTween.ValueTo(gameObject, iTween.Hash(
                "from", 1f,
                "to", 0f,
                "time", GameConstants.DIALOG_FADE_IN_OUT_TIME,
                "onupdate", "OnFadeCallback",
                "oncomplete", "OnFadeOutComplete",
                "easetype", iTween.EaseType.linear));
    }

    /// <summary>
    /// iTween calls this by name on each step of either fade.
    /// </summary>
    private void OnFadeCallback(float value) {
        m_canvasGroup.alpha = value;
    }

    private void OnFadeInComplete() {
        CollectButton.Enable();
    }

    /// <summary>
    /// The collect button is not re-disabled here; Show disables it again on the next opening.
    /// </summary>
    private void OnFadeOutComplete() {
        gameObject.SetActive(false);
    }
}
