/*
 * Fills a tutorial panel's labels with localized text the first time it is shown, then hands over
 * to the base dialog's Show. The unlock and start labels use term translations. The two difficulty
 * names read novice on the left and expert on the right. The top and bottom text come from the
 * difficulty explanation keys.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class DifficultyExplanation : TutorialDialogWrapper
{
	public TextMeshProUGUI UnlockText;

	public TextMeshProUGUI StartText;

	public TextMeshProUGUI DifficultyNameTextLeft;

	public TextMeshProUGUI DifficultyNameTextRight;

	public TextMeshProUGUI UnderstandButtonText;

	public TextMeshProUGUI TopText;

	public TextMeshProUGUI BottomText;

	/// <summary>
	/// Set after the first fill, so later Show calls skip all seven lookups and the labels keep the
	/// language that was active then.
	/// </summary>
	private bool m_initialized;

	public void InitializeIfNecessary()
	{
		if (!m_initialized)
		{
			UnlockText.text = LocalizationManager.GetTermTranslation(LocalizationKeys.UNLOCK);
			StartText.text = LocalizationManager.GetTermTranslation(LocalizationKeys.START);
			DifficultyNameTextLeft.text = LocalizationManager.GetTranslation(LocalizationKeys.NOVICE);
			DifficultyNameTextRight.text = LocalizationManager.GetTranslation(LocalizationKeys.EXPERT);
			UnderstandButtonText.text = LocalizationManager.GetTermTranslation(LocalizationKeys.UNDESRSTAND);
			TopText.text = LocalizationManager.GetTranslation(LocalizationKeys.TUTORIAL_DIFFICULTY_EXPLANATION_TOP);
			BottomText.text = LocalizationManager.GetTranslation(LocalizationKeys.TUTORIAL_DIFFICULTY_EXPLANATION_BOTTOM);
			m_initialized = true;
		}
	}

	public override void Show()
	{
		// The labels are filled before base.Show, so they already hold translations when the base
		// dialog shows the panel.
		InitializeIfNecessary();
		base.Show();
	}
}
