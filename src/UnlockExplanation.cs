/*
 * Fills the labels of a tutorial panel about unlocking with localized text on its first Show, then
 * runs the base dialog's Show. The unlock, start and understand labels use term translations. The
 * difficulty names and the top and bottom text use plain translations.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class UnlockExplanation : TutorialDialogWrapper
{
	public TextMeshProUGUI UnlockText;

	public TextMeshProUGUI StartText;

	public TextMeshProUGUI DifficultyNameTextLeft;

	public TextMeshProUGUI DifficultyNameTextRight;

	public TextMeshProUGUI UnderstandButtonText;

	public TextMeshProUGUI TopText;

	public TextMeshProUGUI BottomText;

	/// <summary>
	/// Set after the first fill, so translations are read only once per panel instance.
	/// </summary>
	private bool m_initialized;

	public void InitializeIfNecessary()
	{
		if (!m_initialized)
		{
			UnlockText.text = LocalizationManager.GetTermTranslation(LocalizationKeys.UNLOCK);
			StartText.text = LocalizationManager.GetTermTranslation(LocalizationKeys.START);
			DifficultyNameTextLeft.text = LocalizationManager.GetTranslation(LocalizationKeys.NOVICE);
			DifficultyNameTextRight.text = LocalizationManager.GetTranslation(LocalizationKeys.NOVICE);
			UnderstandButtonText.text = LocalizationManager.GetTermTranslation(LocalizationKeys.UNDESRSTAND);
			TopText.text = LocalizationManager.GetTranslation(LocalizationKeys.TUTORIAL_UNLOCK_EXPLANATION_TOP);
			BottomText.text = LocalizationManager.GetTranslation(LocalizationKeys.TUTORIAL_UNLOCK_EXPLANATION_BOTTOM);
			m_initialized = true;
		}
	}

	public override void Show()
	{
		InitializeIfNecessary();
		base.Show();
	}
}
