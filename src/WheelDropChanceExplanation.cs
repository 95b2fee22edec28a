/*
 * On its first Show, localizes a tutorial panel about wheel drop chances. Two labels are built as
 * tables with one row per prize. Each row holds a label, the normal chance and the super chance in
 * percent, taken from GameConstants fractions multiplied by 100. For example, a fraction of 0.125
 * becomes "12.50" under the "0.00" format, which uses the current culture's decimal separator. The
 * other labels are plain translations.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class WheelDropChanceExplanation : TutorialDialogWrapper
{
	public TextMeshProUGUI LeftDropChanceText;

	public TextMeshProUGUI RightDropChanceText;

	public TextMeshProUGUI UnderstandButtonText;

	public TextMeshProUGUI TopText;

	public TextMeshProUGUI BottomText;

	/// <summary>
	/// Set after the first build, so the chance tables are computed once and reused on later shows.
	/// </summary>
	private bool m_initialized;

	public void InitializeIfNecessary()
	{
		if (!m_initialized)
		{
			// Each value is formatted with "0.00", so the first line reads "100 <coins>: 60.00% |
			// 0.00%". Every line ends with "\n", including the last.
			LeftDropChanceText.text = "100 " + LocalizationManager.GetTermTranslation(LocalizationKeys.COINS) + ": " + $"{GameConstants.COINS_100_CHANCE_NORMAL * 100f:0.00}" + "% | " + $"{GameConstants.COINS_100_CHANCE_SUPER * 100f:0.00}" + "%\n" + "200 " + LocalizationManager.GetTermTranslation(LocalizationKeys.COINS) + ": " + $"{GameConstants.COINS_200_CHANCE_NORMAL * 100f:0.00}" + "% | " + $"{GameConstants.COINS_200_CHANCE_SUPER * 100f:0.00}" + "%\n" + "500 " + LocalizationManager.GetTermTranslation(LocalizationKeys.COINS) + ": " + $"{GameConstants.COINS_500_CHANCE_NORMAL * 100f:0.00}" + "% | " + $"{GameConstants.COINS_500_CHANCE_SUPER * 100f:0.00}" + "%\n";
			// Same layout with item names. 6.7 is shown as "6.70" and 6.6 as "6.60".
			RightDropChanceText.text = LocalizationManager.GetTermTranslation(LocalizationKeys.A_FREEZE_ITEM) + ": " + $"{GameConstants.FREEZE_CHANCE_NORMAL * 100f:0.00}" + "% | " + $"{GameConstants.FREEZE_CHANCE_SUPER * 100f:0.00}" + "%\n" + LocalizationManager.GetTermTranslation(LocalizationKeys.A_TELEPORT_ITEM) + ": " + $"{GameConstants.TELEPORT_CHANCE_NORMAL * 100f:0.00}" + "% | " + $"{GameConstants.TELEPORT_CHANCE_SUPER * 100f:0.00}" + "%\n" + LocalizationManager.GetTermTranslation(LocalizationKeys.A_LIGHTNING_ITEM) + ": " + $"{GameConstants.LIGHTNING_CHANCE_NORMAL * 100f:0.00}" + "% | " + $"{GameConstants.LIGHTNING_CHANCE_SUPER * 100f:0.00}" + "%\n";
			// Like the other explanation panels, the button and the top and bottom text come from
			// translation lookups with no formatting.
			UnderstandButtonText.text = LocalizationManager.GetTermTranslation(LocalizationKeys.UNDESRSTAND);
			TopText.text = LocalizationManager.GetTranslation(LocalizationKeys.TUTORIAL_WHEEL_DROP_CHANCE_EXPLANATION_TOP);
			BottomText.text = LocalizationManager.GetTranslation(LocalizationKeys.TUTORIAL_WHEEL_DROP_CHANCE_EXPLANATION_BOTTOM);
			m_initialized = true;
		}
	}

	public override void Show()
	{
		InitializeIfNecessary();
		base.Show();
	}
}
