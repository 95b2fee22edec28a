/*
 * Shows one tutorial panel at a time, chosen by tutorial step, and fades the whole dialog in and
 * out through its CanvasGroup alpha. The first Show maps each step to its panel and binds every
 * panel's understand action to the controller's OnUnderstandTouched, so
 * SetTutorialDialogController must be called before it. A fade-in ends by enabling the current
 * panel's understand button. A fade-out ends by deactivating the object and telling the controller
 * the explanation is complete.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialDialog : MonoBehaviour
{
	public UnlockExplanation UnlockExplanation;

	public DifficultyExplanation DifficultyExplanation;

	public UpgradeExplanation UpgradeExplanation;

	public FortunaDustExplanation FortunaDustExplanation;

	public FortunaProgressExplanation FortunaProgressExplanation;

	public WheelModeExplanation WheelModeExplanation;

	public WheelExtraExplanation WheelExtraExplanation;

	public WheelDropChanceExplanation WheelDropChanceExplanation;

	private TutorialDialogController m_tutorialDialogController;

	private bool m_initialized;

	private CanvasGroup m_canvasGroup;

	private TutorialDialogWrapper m_currentDialog;

	/// <summary>
	/// Filled once in InitializeIfNecessary with eight step-to-panel pairs.
	/// </summary>
	private Dictionary<TutorialStep, TutorialDialogWrapper> m_tutorialDialogs;

	public void SetTutorialDialogController(TutorialDialogController controller)
	{
		m_tutorialDialogController = controller;
	}

	public void Show(TutorialStep step, float fadeInTime)
	{
		InitializeIfNecessary();
		// Alpha is set to zero before the object is activated, so the panel does not flash at full
		// opacity before the fade starts.
		m_canvasGroup.alpha = 0f;
		if (m_currentDialog != null)
		{
			// Hides the previous panel, so only the panel for the new step is visible.
			m_currentDialog.Hide();
		}
		try
		{
			m_tutorialDialogs.TryGetValue(step, out m_currentDialog);
		}
		catch (KeyNotFoundException ex)
		{
			Debug.LogWarning(ex + " | Key not found with value: " + step);
		}
		m_currentDialog.Show();
		base.gameObject.SetActive(true);
		FadeIn(fadeInTime);
	}

	private void InitializeIfNecessary()
	{
		if (!m_initialized)
		{
			m_tutorialDialogs = new Dictionary<TutorialStep, TutorialDialogWrapper>();
			m_tutorialDialogs.Add(TutorialStep.PANEL_UNLOCK_EXPLANATION, UnlockExplanation);
			m_tutorialDialogs.Add(TutorialStep.PANEL_DIFFICULTY_EXPLANATION, DifficultyExplanation);
			m_tutorialDialogs.Add(TutorialStep.PANEL_UPGRADE_EXPLANATION, UpgradeExplanation);
			m_tutorialDialogs.Add(TutorialStep.FORTUNA_DUST_EXPLANATION, FortunaDustExplanation);
			m_tutorialDialogs.Add(TutorialStep.FORTUNA_PROGRESS_EXPLANATION, FortunaProgressExplanation);
			m_tutorialDialogs.Add(TutorialStep.WHEEL_MODES_EXPLANATION, WheelModeExplanation);
			m_tutorialDialogs.Add(TutorialStep.WHEEL_EXTRA_EXPLANATION, WheelExtraExplanation);
			m_tutorialDialogs.Add(TutorialStep.WHEEL_DROPCHANGE_EXPLANATION, WheelDropChanceExplanation);
			foreach (KeyValuePair<TutorialStep, TutorialDialogWrapper> tutorialDialog in m_tutorialDialogs)
			{
				tutorialDialog.Value.SetUnderstandAction(m_tutorialDialogController.OnUnderstandTouched);
			}
			m_canvasGroup = GetComponent<CanvasGroup>();
			m_initialized = true;
		}
	}

	public void FadeIn(float fadeInTime)
	{
		// iTween calls OnFadeCallback by name with each eased value from 0 to 1, then
		// OnFadeInComplete, so those private methods must keep their names.
		iTween.ValueTo(base.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", fadeInTime, "onupdate", "OnFadeCallback", "oncomplete", "OnFadeInComplete", "easetype", iTween.EaseType.easeOutQuad));
	}

	public void FadeOut()
	{
		// Uses the fixed fade time from GameConstants instead of a caller-supplied one, and ends
		// in OnFadeOutComplete.
		iTween.ValueTo(base.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", GameConstants.TUTORIAL_DIALOG_FADE_IN_OUT_TIME, "onupdate", "OnFadeCallback", "oncomplete", "OnFadeOutComplete", "easetype", iTween.EaseType.easeOutQuad));
	}

	public void PrepareFadeOut()
	{
		// The controller calls this just before FadeOut, so the current panel can prepare before
		// the alpha starts dropping.
		m_currentDialog.PrepareFadeOut();
	}

	private void OnFadeCallback(float value)
	{
		m_canvasGroup.alpha = value;
	}

	private void OnFadeInComplete()
	{
		// The understand button is enabled only once the fade-in has finished.
		m_currentDialog.EnableUnderstandButton();
	}

	private void OnFadeOutComplete()
	{
		// The object is deactivated before the controller is notified, so the completion action
		// runs with the dialog already hidden.
		base.gameObject.SetActive(false);
		m_tutorialDialogController.OnExplanationComplete();
	}
}
