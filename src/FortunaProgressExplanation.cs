/*
 * On its first Show, localizes the understand button and the top and bottom text of a tutorial
 * panel about fortuna progress, then runs the base dialog's Show.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class FortunaProgressExplanation : TutorialDialogWrapper
{
	public TextMeshProUGUI UnderstandButtonText;

	public TextMeshProUGUI TopText;

	public TextMeshProUGUI BottomText;

	/// <summary>
	/// Once true, Show skips the three translation lookups.
	/// </summary>
	private bool m_initialized;

	public void InitializeIfNecessary()
	{
		if (!m_initialized)
		{
			UnderstandButtonText.text = LocalizationManager.GetTermTranslation(LocalizationKeys.UNDESRSTAND);
			TopText.text = LocalizationManager.GetTranslation(LocalizationKeys.TUTORIAL_FORTUNA_PROGRESS_EXPLANATION_TOP);
			BottomText.text = LocalizationManager.GetTranslation(LocalizationKeys.TUTORIAL_FORTUNA_PROGRESS_EXPLANATION_BOTTOM);
			m_initialized = true;
		}
	}

	public override void Show()
	{
		InitializeIfNecessary();
		base.Show();
	}
}
