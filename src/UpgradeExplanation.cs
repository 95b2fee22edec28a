/*
 * Fills the labels of a tutorial panel about upgrades with localized text on its first Show, then
 * runs the base dialog's Show. It covers two start labels, two difficulty names, the understand
 * button and the top and bottom explanation text.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class UpgradeExplanation : TutorialDialogWrapper
{
	public TextMeshProUGUI StartTextLeft;

	public TextMeshProUGUI StartTextRight;

	public TextMeshProUGUI DifficultyNameTextLeft;

	public TextMeshProUGUI DifficultyNameTextRight;

	public TextMeshProUGUI UnderstandButtonText;

	public TextMeshProUGUI TopText;

	public TextMeshProUGUI BottomText;

	/// <summary>
	/// Once true, later Show calls leave the labels as they are.
	/// </summary>
	private bool m_initialized;

	public void InitializeIfNecessary()
	{
		if (!m_initialized)
		{
			StartTextLeft.text = LocalizationManager.GetTermTranslation(LocalizationKeys.START);
			// The right start label copies the left one, so both show the same translation from a
			// single lookup.
			StartTextRight.text = StartTextLeft.text;
			DifficultyNameTextLeft.text = LocalizationManager.GetTranslation(LocalizationKeys.NOVICE);
			DifficultyNameTextRight.text = LocalizationManager.GetTranslation(LocalizationKeys.NOVICE);
			UnderstandButtonText.text = LocalizationManager.GetTermTranslation(LocalizationKeys.UNDESRSTAND);
			TopText.text = LocalizationManager.GetTranslation(LocalizationKeys.TUTORIAL_UPGRADE_EXPLANATION_TOP);
			BottomText.text = LocalizationManager.GetTranslation(LocalizationKeys.TUTORIAL_UPGRADE_EXPLANATION_BOTTOM);
			m_initialized = true;
		}
	}

	public override void Show()
	{
		InitializeIfNecessary();
		base.Show();
	}
}
