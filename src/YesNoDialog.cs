/*
 * Shows a two-button confirmation dialog that fades in and out through iTween. The caller sets the
 * text and the actions, then calls Show, and both buttons stay disabled until the fade-in ends. A
 * tap stores the chosen action and starts the fade-out. That action runs only after the fade-out
 * completes and the dialog has been deactivated.
 */
using System;
using TMPro;
using UnityEngine;

public class YesNoDialog : MonoBehaviour, IFadeable
{
    public CanvasGroup CanvasGroup;
    public TextMeshProUGUI description;
    public ImageButton negativeButton;
    public ImageButton positiveButton;
    public TextMeshProUGUI negativeButtonText;
    public TextMeshProUGUI positiveButtonText;

    Action m_positiveAction;
    Action m_negativeAction;
    Action m_closeAction;

    private void Start()
    {
        InputController.AddTouchableToDictionary(negativeButton);
        InputController.AddTouchableToDictionary(positiveButton);
    }

    /// <summary>
    /// Buttons are disabled here and re-enabled in OnFadeInComplete, so a tap cannot land while the
    /// dialog is still fading in.
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
        negativeButton.Disable(true);
        positiveButton.Disable(true);
        FadeIn();
    }

    public void SetDescription(string text)
    {
        description.text = text;
    }

    /// <summary>
    /// The click handler only calls Close(true); OnFadeOutComplete runs the stored action later.
    /// </summary>
    public void SetPositiveAction(Action action)
    {
        m_positiveAction = action;

        positiveButton.SetOnClick(() => { Close(true); });
    }

    public void SetPositiveButtonText(string text)
    {
        positiveButtonText.text = text;
    }

    public void SetNegativeAction(Action action)
    {
        m_negativeAction = action;

        negativeButton.SetOnClick(() => { Close(false); });
    }

    public void SetNegativeButtonText(string text)
    {
        negativeButtonText.text = text;
    }

    public void ShowNegativeButton(bool show)
    {
        if (show)
        {
            negativeButton.gameObject.SetActive(true);
        }
        else
        {
            negativeButton.gameObject.SetActive(false);
        }
    }

    public void FadeIn()
    {
        // iTween calls the onupdate and oncomplete methods by name on this GameObject, so
        // OnFadeCallback and the completion methods must keep these names.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", GameConstants.DIALOG_FADE_IN_OUT_TIME, "onupdate", "OnFadeCallback", "oncomplete", "OnFadeInComplete", "easetype", iTween.EaseType.linear));
    }

    public void FadeOut()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", GameConstants.DIALOG_FADE_IN_OUT_TIME, "onupdate", "OnFadeCallback", "oncomplete", "OnFadeOutComplete", "easetype", iTween.EaseType.linear));
    }

    void Close(bool positive)
    {
        // Disabled at once, so a second tap during the fade-out cannot switch or repeat the action.
        negativeButton.Disable(true);
        positiveButton.Disable(true);
        if (positive)
        {
            m_closeAction = m_positiveAction;
        }
        else
        {
            m_closeAction = m_negativeAction;
        }
        FadeOut();
    }

    void OnFadeCallback(float value)
    {
        CanvasGroup.alpha = value;
    }

    void OnFadeInComplete()
    {
        negativeButton.Enable();
        positiveButton.Enable();
    }

    /// <summary>
    /// m_closeAction is invoked with no null check, so the matching Set...Action must have been
    /// called before that button is used.
    /// </summary>
    void OnFadeOutComplete()
    {
        gameObject.SetActive(false);
        m_closeAction();
    }
}
