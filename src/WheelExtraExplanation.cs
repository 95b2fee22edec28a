/*
 * On its first Show, localizes a tutorial panel about the wheel's extra button: the start label on
 * the left and the extra label on the right, the understand button and the top and bottom
 * explanation text. The base dialog's Show runs afterwards.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class WheelExtraExplanation : TutorialDialogWrapper
{
	public TextMeshProUGUI LeftButtonText;

	public TextMeshProUGUI RightButtonText;

	public TextMeshProUGUI UnderstandButtonText;

	public TextMeshProUGUI TopText;

	public TextMeshProUGUI BottomText;

	/// <summary>
	/// Once true, later Show calls skip the five translation lookups.
	/// </summary>
	private bool m_initialized;

	public void InitializeIfNecessary()
	{
		if (!m_initialized)
		{
			LeftButtonText.text = LocalizationManager.GetTermTranslation(LocalizationKeys.START);
			RightButtonText.text = LocalizationManager.GetTermTranslation(LocalizationKeys.BUTTON_EXTRA);
			UnderstandButtonText.text = LocalizationManager.GetTermTranslation(LocalizationKeys.UNDESRSTAND);
			TopText.text = LocalizationManager.GetTranslation(LocalizationKeys.TUTORIAL_WHEEL_EXTRA_EXPLANATION_TOP);
			BottomText.text = LocalizationManager.GetTranslation(LocalizationKeys.TUTORIAL_WHEEL_EXTRA_EXPLANATION_BOTTOM);
			m_initialized = true;
		}
	}

	public override void Show()
	{
		InitializeIfNecessary();
		base.Show();
	}
}
