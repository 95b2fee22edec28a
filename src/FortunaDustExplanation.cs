/*
 * On its first Show, localizes a tutorial panel about fortuna dust: the dust label, the understand
 * button and the top and bottom explanation text. The base dialog's Show runs afterwards.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class FortunaDustExplanation : TutorialDialogWrapper
{
	public TextMeshProUGUI FortunaDustText;

	public TextMeshProUGUI UnderstandButtonText;

	public TextMeshProUGUI TopText;

	public TextMeshProUGUI BottomText;

	/// <summary>
	/// Guards the one-time fill, so the text is not looked up again on later shows.
	/// </summary>
	private bool m_initialized;

	public void InitializeIfNecessary()
	{
		if (!m_initialized)
		{
			FortunaDustText.text = LocalizationManager.GetTermTranslation(LocalizationKeys.FORTUNA_DUST);
			UnderstandButtonText.text = LocalizationManager.GetTermTranslation(LocalizationKeys.UNDESRSTAND);
			TopText.text = LocalizationManager.GetTranslation(LocalizationKeys.TUTORIAL_FORTUNA_DUST_EXPLANATION_TOP);
			BottomText.text = LocalizationManager.GetTranslation(LocalizationKeys.TUTORIAL_FORTUNA_DUST_EXPLANATION_BOTTOM);
			m_initialized = true;
		}
	}

	public override void Show()
	{
		InitializeIfNecessary();
		base.Show();
	}
}
