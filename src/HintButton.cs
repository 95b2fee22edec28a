/*
 * Hint button with a spinning particle effect: ShowSpinner turns the spinner on and disables the
 * button, and Enable clears and hides the spinner before re-enabling the button.
 */
using UnityEngine;

public class HintButton : ImageButton
{
    public ParticleSystem spinnerFX;

    //---------------------------------------------------------------------------------

    public void ShowSpinner()
    {
        if (spinnerFX.gameObject.activeSelf == false)
        {
            spinnerFX.gameObject.SetActive(true);
            spinnerFX.Play();
        }
        Disable();
    }

    //---------------------------------------------------------------------------------

    public override void Enable()
    {
        if (spinnerFX.gameObject.activeSelf)
        {
            spinnerFX.Clear();
            spinnerFX.gameObject.SetActive(false);
        }
        base.Enable();
    }
}
