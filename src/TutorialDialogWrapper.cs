/*
 * Shows and hides a tutorial dialog; each Show disables the understand button until
 * EnableUnderstandButton is called, and PrepareFadeOut stops the highlight effect.
 */
using System;
using UnityEngine;

public class TutorialDialogWrapper: MonoBehaviour
{
    public ParticleSystem HighlightFX;
    public TouchComponent UnderstandButton;

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void SetUnderstandAction(Action action)
    {
        UnderstandButton.SetOnClick(action);
    }

    public virtual void Show()
    {
        HighlightFX.gameObject.SetActive(true);
        UnderstandButton.Disable(true);
        gameObject.SetActive(true);
    }

    public void EnableUnderstandButton()
    {
        UnderstandButton.Enable();
    }
    
    /// <summary>
    /// Leaves the dialog object active; only Hide deactivates it.
    /// </summary>
    public void PrepareFadeOut()
    {        
        HighlightFX.gameObject.SetActive(false);
        UnderstandButton.Disable(true);
    }
}
