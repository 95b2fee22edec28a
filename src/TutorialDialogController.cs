/*
 * Starts a tutorial explanation on the view and stores a completion action. Pressing understand
 * prepares the view and fades it out. When the fade-out ends, the view calls
 * OnExplanationComplete, which runs that action.
 */
using System;

public class TutorialDialogController
{
	private TutorialDialog m_tutorialDialogView;

	private TutorialStep m_tutorialStep;

	private Action m_completeAction;

	public void SetTutorialDialogView(TutorialDialog view)
	{
		m_tutorialDialogView = view;
	}

	public void Show(TutorialStep step, Action completeAction, float fadeInTime)
	{
		m_tutorialStep = step;
		m_completeAction = completeAction;
		m_tutorialDialogView.Show(m_tutorialStep, fadeInTime);
	}

	public void OnUnderstandTouched()
	{
		m_tutorialDialogView.PrepareFadeOut();
		m_tutorialDialogView.FadeOut();
	}

	public void OnExplanationComplete()
	{
		// A null completion action is allowed, and the explanation then ends with no callback.
		if (m_completeAction != null)
		{
			m_completeAction();
		}
	}
}
