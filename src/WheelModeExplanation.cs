/*
 * Fills the wheel-modes tutorial dialog's five labels with localized text on the first Show only,
 * then lets the base dialog display itself.
 */
using UnityEngine;
using TMPro;

public class WheelModeExplanation : TutorialDialogWrapper
{
    public TextMeshProUGUI LeftButtonText = null;
    public TextMeshProUGUI RightButtonTexrt = null;
    public TextMeshProUGUI UnderstandButtonText = null;
    public TextMeshProUGUI TopText = null;
    public TextMeshProUGUI BottomText = null;

    private bool m_initialized = false;

    public void InitializeIfNecessary()
    {
        if (m_initialized == false)
        {
            LeftButtonText.text = I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.START);
            // Both side buttons read the same START term; the right label copies the left label's
            // text instead of doing a second lookup.
            RightButtonTexrt.text = LeftButtonText.text;
            UnderstandButtonText.text = I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.UNDESRSTAND);
            TopText.text = I2.Loc.LocalizationManager.GetTranslation(LocalizationKeys.TUTORIAL_WHEEL_MODE_EXPLANATION_TOP);
            BottomText.text = I2.Loc.LocalizationManager.GetTranslation(LocalizationKeys.TUTORIAL_WHEEL_MODE_EXPLANATION_BOTTOM);
            m_initialized = true;
        }
    }

    public override void Show()
    {
        // Runs before base.Show so the labels already hold text when the dialog appears.
        InitializeIfNecessary();
        base.Show();
    }
}
