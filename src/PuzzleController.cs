/*
 * Mediates between a puzzle view and a puzzle model. Input handlers forward touches to the model,
 * and the model reports computed results back through the output handlers, which start view
 * animations and switch controls on or off. Controls are usually disabled before a computation or
 * animation and re-enabled when the matching result or display callback arrives. A rewinding flag,
 * set when the player chooses to rewind after the puzzle becomes unsolvable, sends display
 * callbacks to the model's rewind check until OnRewindCompleted clears it. The Set methods supply
 * every collaborator used later, so they need to run before StartPuzzle or StartTutorial.
 */
using Fabric.Answers;
using System.Collections.Generic;
using UnityEngine;

public class PuzzleController
{
	private Puzzle m_puzzleView;
	private PuzzleModel m_puzzleModel;
	private AnalysisController m_analysisController;
	private DialogController m_dialogController;
	private PlayerPanelController m_playerPanelController;
	/// <summary>
	/// Guards one-time token pool creation shared by StartPuzzle and StartTutorial.
	/// </summary>
	private bool m_tokenPoolInitialized;
	/// <summary>
	/// Set by Rewind and cleared by OnRewindCompleted; passed to PlayTurn and checked by the
	/// display callbacks.
	/// </summary>
	private bool m_rewinding;
	/// <summary>
	/// Taken from the last level build; any value other than NONE makes the callbacks send tutorial
	/// events to the model.
	/// </summary>
	private TutorialStep m_tutorialStep;
	private LevelTransitionManager m_levelTransitionManager;

	#region Input Events
	public void SetPuzzleView(Puzzle view)
	{
		m_puzzleView = view;
		m_levelTransitionManager = m_puzzleView.GetComponent<LevelTransitionManager>();
		// The event is static, so this handler receives transitions raised by any manager, not
		// only the one fetched above.
		LevelTransitionManager.TransitionComplete += OnTransitionCompleteHandler;
	}

	public void SetPlayerPanelController(PlayerPanelController controller)
	{
		m_playerPanelController = controller;
	}

	/// <summary>
	/// Maps each finished transition to the next step. A finished tutorial category starts the next
	/// one, finished basics return to the player panel, game over resets the puzzle and a completed
	/// level shows the analysis.
	/// </summary>
	private void OnTransitionCompleteHandler(TransitionType type)
	{
		switch(type)
		{
			case TransitionType.TUTORIAL_CATEGORY_COMPLETE:
				StartTutorial();
				break;
			case TransitionType.TUTORIAL_BASICS_COMPLETE:
				Close();
				m_playerPanelController.Show();
				break;
			case TransitionType.GAME_OVER:
				// Game over restarts through the same path as the reset button, Reset(true).
				OnResetTouched();
				break;
			case TransitionType.LEVEL_COMPLETE:
				Close();
				m_analysisController.Show();
				break;
		}
	}

	public void SetPuzzleModel(PuzzleModel model)
	{
		m_puzzleModel = model;
	}

	public void SetAnalysisController(AnalysisController controller)
	{
		m_analysisController = controller;
	}

	public void SetDialogController(DialogController controller)
	{
		m_dialogController = controller;
	}

	/// <summary>
	/// When sameLevel is false, new level data is built for the difficulty; when true, the previous
	/// playfield is rebuilt instead. The analysis mode is set to match either way.
	/// </summary>
	public void StartPuzzle(Difficulty difficulty, bool sameLevel = false)
	{
		if(!m_tokenPoolInitialized)
		{
			m_puzzleModel.CreateTokenPool(m_puzzleView.tokenPoolTransform);
			m_tokenPoolInitialized = true;
		}

		m_puzzleView.Show();
		// Controls stay disabled here until a later callback, such as OnResetDisplayed after the
		// drop animation and reset, enables them.
		m_puzzleView.DisableAllControls(true);

		if(!sameLevel)
		{
			m_analysisController.SetMode(AnalysisController.Mode.NEW_PUZZLE);
			m_puzzleModel.CreateLevelData(difficulty);
			m_puzzleModel.BuildLevel(m_puzzleView.tokenParentTransform);
		}
		else
		{
			m_analysisController.SetMode(AnalysisController.Mode.REPLAYED_PUZZLE);
			m_puzzleModel.RecreateOldPlayfield();
		}
	}

	public void TransmitStarLimits(int threeStarLimit, int twoStarLimit, int oneStarLimit, int maxAvailableTurns)
	{
		m_puzzleView.SetStarLimits(threeStarLimit, twoStarLimit, oneStarLimit, maxAvailableTurns);
	}

	public void EnableControls()
	{
		m_puzzleView.EnableAllControls();
	}

	public void Close()
	{
		m_puzzleView.Close();
	}

	public void OnTokenTouched(int index)
	{
		m_puzzleView.DisableAllControls(false);
		// The current rewinding flag goes with the turn to the model.
		m_puzzleModel.PlayTurn(index, m_rewinding);
	}

	public void OnBlockTouched()
	{
		m_puzzleView.EnableAllControls();
	}

	public void OnHintTouched()
	{
		// Analytics are logged only when the stored toggle equals 1; an unset key reads as 0, so
		// nothing is logged.
		if (PlayerPrefs.GetInt(GameConstants.PRIVACY_ANALYTICS_TOGGLE) == 1)
		{
			Answers.LogContentView("Hint");
		}

		m_puzzleView.DisableAllControls(true);
		// ComputeHints is handed to the dialog as the action to run, and its result arrives in
		// OnHintsComputed, which re-enables controls. The closing lambda re-enables them on the
		// other path.
		m_dialogController.ShowAdOptions(AdOptionsController.AdOptionsMode.HINT, m_puzzleModel.ComputeHints, ()=>
		{
			m_puzzleView.EnableAllControls();
		});
	}

	public void OnResetTouched()
	{
		m_puzzleView.DisableAllControls(true);
		m_puzzleModel.Reset(true);
	}

	public void OnBackgroundTouched()
	{
		m_puzzleModel.DeselectItem();
	}

	public void OnItemButtonTouched(ItemType itemType)
	{
		m_puzzleModel.ActivateItem(itemType);
	}

	public void OnBackTouched()
	{
		m_puzzleView.DisableAllControls(true);
		// Controls stay disabled while the dialog is open. One callback re-enables them and keeps
		// the puzzle. The other plays the back sound, closes the puzzle and shows the player
		// panel.
		m_dialogController.ShowYesNoDialog(DialogController.DialogType.YES_NO, I2.Loc.LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_BACK_TO_MENU), ()=>
		{
			m_puzzleView.EnableAllControls();
		},
		I2.Loc.LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_NO_BUTTON), ()=>{
			AudioManager.instance.Play("Back");
			Close();
			m_playerPanelController.Show();

			if (PlayerPrefs.GetInt(GameConstants.PRIVACY_ANALYTICS_TOGGLE) == 1)
			{
				Answers.LogCustom ("Player left active Puzzle");
			}
		}, 
		I2.Loc.LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_YES_BUTTON));
	}

	public void OnTokenDropAnimationFinished()
	{
		m_puzzleView.DisableAllControls(true);
		// Runs after the drop animation started in OnLevelBuildComplete; the reset result comes
		// back through OnResetComputed.
		m_puzzleModel.Reset(false);
	}

	/// <summary>
	/// Counted turns re-enable controls and check the field. Uncounted turns outside a rewind clear
	/// frozen tokens and recheck solvability. During a rewind, control passes back to the model's
	/// rewind check.
	/// </summary>
	public void OnFlipDisplayed(bool countedTurn)
	{
		if(countedTurn)
		{
			m_puzzleView.EnableAllControls();
			m_puzzleModel.CheckField();
		}
		else if(!m_rewinding) 
		{
			m_puzzleModel.ClearFieldFromFrozenTokens();
			// The answer arrives in OnSolvabilityCheckComputed, which re-enables controls in every
			// branch except the newly unsolvable one, where a dialog opens instead.
			m_puzzleModel.CheckSolvability();

			if(m_tutorialStep != TutorialStep.NONE)
			{
				m_puzzleModel.SendTutorialEvent(TutorialEvent.DEFAULT_ITEM_TURN_COMPLETED);
			}
		}
		else
		{
			m_puzzleModel.CheckRewindState();
		}
	}

	public void OnResetDisplayed()
	{
		m_puzzleView.EnableAllControls();

		// In a tutorial, the category display starts and the black fill fades in after each reset;
		// FinishTutorialCategory fades it out again.
		if(m_tutorialStep != TutorialStep.NONE)
		{
			m_puzzleView.StartTutorialCategory(m_tutorialStep);
			m_levelTransitionManager.FadeInBlackFill();
		}
	}

	public void OnFreezeDisplayed()
	{
		// While rewinding, each displayed effect hands control back to CheckRewindState. Only
		// OnRewindCompleted clears the flag and re-enables controls.
		if(m_rewinding)
		{
			m_puzzleModel.CheckRewindState();
		}
		else
		{
			EnableControls();

			//Notifies model that an item was used, necessary for the freeze tutorial step
			if(m_tutorialStep != TutorialStep.NONE)
			{
				m_puzzleModel.SendTutorialEvent(TutorialEvent.FREEZE_USED);
			}
		}
	}

	public void OnUnfreezeDisplayed()
	{
		// Outside a rewind, an unfreeze needs no follow-up here.
		if(m_rewinding)
		{
			m_puzzleModel.CheckRewindState();
		}
	}

	public void OnTeleportEffectDisplayed()
	{
		if(m_rewinding)
		{
			m_puzzleModel.CheckRewindState();
		}
		else
		{
			m_puzzleModel.CheckSolvability();

			if(m_tutorialStep != TutorialStep.NONE)
			{
				m_puzzleModel.SendTutorialEvent(TutorialEvent.TELEPORT_TARGET_SELECTED);
			}
		}
	}

	public void OnGameOver()
	{
		m_puzzleView.DisableAllControls(true);
		// When this transition completes, the GAME_OVER case in OnTransitionCompleteHandler resets
		// the puzzle.
		m_levelTransitionManager.StartTransition(TransitionType.GAME_OVER);

		if (PlayerPrefs.GetInt(GameConstants.PRIVACY_ANALYTICS_TOGGLE) == 1)
		{
			Answers.LogContentView ("Game Over");
		}
	}

	public void OnGameWon()
	{
		m_puzzleView.DisableAllControls(true);
		// The result is sent before the transition. Its LEVEL_COMPLETE case then closes the puzzle
		// and shows the analysis.
		m_puzzleModel.SendPuzzleResult();
		m_levelTransitionManager.StartTransition(TransitionType.LEVEL_COMPLETE);
	}
	#endregion Input Events

	#region Output Events
	//handles display of a default turn
	public void OnDefaultTurnComputed(int touchedTokenIndex, List<int> tokenIndicesToFlip, bool killHint, bool frozenTokens)
	{
		AudioManager.instance.Play ("Flip1");
		m_puzzleView.ShowDefaultTurn(touchedTokenIndex, tokenIndicesToFlip, killHint, frozenTokens);
	}

	//Handles cases of solvability change
	public void OnSolvabilityCheckComputed(bool solvable, bool previouslySolvable = true)
	{
		// previouslySolvable defaults to true, so a call passing only solvable = false lands in
		// this first branch and opens the dialog.
		if(previouslySolvable && !solvable)
		{
			//did decline being solvable, show dialog
			m_puzzleView.DisableAllControls(true);
			// IgnoreUnsolvability is passed ahead of the ignore label and Rewind ahead of the yes
			// label.
			m_dialogController.ShowYesNoDialog(DialogController.DialogType.YES_NO, I2.Loc.LocalizationManager.GetTranslation(LocalizationKeys.UNSOLVABILITY_DIALOG_DESCRIPTION), IgnoreUnsolvability, I2.Loc.LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_IGNORE_BUTTON), Rewind, I2.Loc.LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_YES_BUTTON));
		}
		else if(previouslySolvable && solvable)
		{
			//no change in solvability status, just re-enable controls
			m_puzzleView.EnableAllControls();
		}
		else if(!previouslySolvable && !solvable)
		{
			//still unsolvable: re-enable controls and hide the hint button
			m_puzzleView.EnableAllControls();
			m_puzzleView.DisableHintButton();
		}
		else if(!previouslySolvable && solvable)
		{
			//solvable again: re-enable controls and leave the unsolvable state
			m_puzzleView.EnableAllControls();
			m_puzzleView.ShowUnsolvableState(false);
		}
	}

	//Displays results of a reset or rewind computation
	public void OnResetComputed(List<int> resetDelta, bool turnPlayed, bool ignoreStarCounterReset, bool recommendHint)
	{
		if(recommendHint)
		{
			m_puzzleView.HighlightHint();
		}

		// An empty delta with turnPlayed false leaves nothing to animate, so only controls are
		// re-enabled. A delta of, for example, three indices, or any played turn, plays the reset
		// sound and view reset.
		if(resetDelta.Count > 0 || turnPlayed)
		{
			AudioManager.instance.Play("Reset");
			m_puzzleView.Reset(resetDelta, ignoreStarCounterReset);
		}
		else
		{
			m_puzzleView.EnableAllControls();
		}
	}

	public void OnItemActivationComputed(ItemType itemType)
	{
		m_puzzleView.SelectItem(itemType);
	}

	public void OnItemBarDeselectionComputed()
	{
		m_puzzleView.DeselectItembar();
	}

	public void OnFreezeComputed(List<int> indices)
	{
		// The item is deselected before the freeze animation; OnFreezeDisplayed later re-enables
		// controls or continues a rewind.
		m_puzzleModel.DeselectItem(true);
		m_puzzleView.DisableAllControls(true);
		m_puzzleView.FreezeTokens(indices);
	}

	public void OnUnfreezeComputed(List<int> indices)
	{
		AudioManager.instance.Play("Unfreeze1");
		AudioManager.instance.Play("Unfreeze2");

		m_puzzleView.UnfreezeTokens(indices);

		if (PlayerPrefs.GetInt(GameConstants.PRIVACY_ANALYTICS_TOGGLE) == 1)
		{
			// Item use is logged only once the tutorial puzzle is completed and the toggle is 1,
			// so uses during the tutorial are not counted.
			if(DataManager.Instance.PlayerData.tutorialPuzzleCompleted)
			{
				Answers.LogCustom ("Freeze used");
			}
		}
	}

	public void OnTeleportOriginComputed(int index)
	{
		m_puzzleView.ShowTeleportSelection(index);
		m_puzzleView.EnableAllControls();

		//Notifies model that teleport origin was selected, necessary for the teleport tutorial step
		if(m_tutorialStep != TutorialStep.NONE)
		{
			m_puzzleModel.SendTutorialEvent(TutorialEvent.TELEPORT_ORIGIN_SELECTED);
		}
	}

	public void OnTeleportDeselectComputed(int index)
	{
		m_puzzleView.DeselectTeleportOrigin(index);
		m_puzzleView.EnableAllControls();
	}

	public void OnTeleportComputed(int originIndex, int destinationIndex, TokenState originTargetState, TokenState destinationTargetState)
	{
		m_puzzleModel.DeselectItem(true);
		m_puzzleView.DisableAllControls(true);
		m_puzzleView.ShowTeleport(originIndex, destinationIndex, originTargetState, destinationTargetState);

		if (PlayerPrefs.GetInt(GameConstants.PRIVACY_ANALYTICS_TOGGLE) == 1)
		{
			if(DataManager.Instance.PlayerData.tutorialPuzzleCompleted)
			{
				Answers.LogCustom ("Teleport used");
			}
		}
	}

	public void OnLightningFlipComputed(int index)
	{
		m_puzzleModel.DeselectItem(true);
		m_puzzleView.DisableAllControls(true);
		m_puzzleView.ShowLightningFlip(index);

		if (PlayerPrefs.GetInt(GameConstants.PRIVACY_ANALYTICS_TOGGLE) == 1)
		{
			if(DataManager.Instance.PlayerData.tutorialPuzzleCompleted)
			{
				Answers.LogCustom ("Lightning used");
			}
		}
	}

	public void OnStarLimitExceedanceComputed(StarLimitType starLimitType)
	{
		m_puzzleView.OnStarLimitExceeded(starLimitType);
	}

	public void OnHintsComputed(HashSet<int> hintIndices)
	{
		// Restores the controls disabled in OnHintTouched before the hints are shown.
		EnableControls();
		m_puzzleView.ShowHints(hintIndices);
	}

	public void OnHintClearanceComputed(HashSet<int> hintIndices)
	{
		m_puzzleView.ClearHints(hintIndices);
	}

	public void OnRewindCompleted()
	{
		// Clearing the flag returns the display callbacks to their normal branches.
		m_rewinding = false;
		m_puzzleView.EnableAllControls();
	}

	private void IgnoreUnsolvability()
	{
		m_puzzleView.EnableAllControls();
		// The unsolvable state stays visible until a later solvability check reports solvable
		// again.
		m_puzzleView.ShowUnsolvableState(true);
	}

	private void Rewind()
	{
		// The flag is set before CheckRewindState so callbacks triggered by the rewind already see
		// it.
		m_rewinding = true;
		m_puzzleModel.CheckRewindState();
	}

	public void OnLevelBuildComplete(List<Token> tokens, int freezeItems, int teleportItems, int lightningItems, bool tutorial, TutorialStep tutorialStep, List<int> tutorialArrowIndices)
	{
		m_puzzleView.PreparePuzzle(tokens, freezeItems, teleportItems, lightningItems);

		m_tutorialStep = tutorialStep;

		//activates star counter in all but the first tutorial step (category index 0)
		m_puzzleView.ActivateStarCounter(!tutorial || (tutorial && tutorialStep > TutorialStep.DEFAULT_TURN));
		m_puzzleView.Tutorial = tutorial;

		if(tutorial)
		{
			m_puzzleView.PrepareTutorialCategory(m_tutorialStep, tutorialArrowIndices);
		}

		// OnTokenDropAnimationFinished continues the flow once this animation ends.
		m_puzzleView.StartDropAnimation();
	}

	public void StartTutorial()
	{
		if(!m_tokenPoolInitialized)
		{
			m_puzzleModel.CreateTokenPool(m_puzzleView.tokenPoolTransform);
			m_tokenPoolInitialized = true;
		}

		m_puzzleView.Show(); //Shows the puzzle on top of the player panel, so that it is visible during the building process
		m_puzzleView.DisableAllControls(true); //Prevents player from touching tokens before drop animation starts
		m_puzzleModel.ComputeTutorial(m_puzzleView.tokenParentTransform);
	}

	public void ComputeTutorialStep()
	{
		// Steps within the current category with false. FinishTutorialCategory passes true to move
		// to the next category.
		m_puzzleModel.NavigateTutorial(false);
		m_puzzleModel.ComputeTutorial(m_puzzleView.tokenParentTransform);
	}

	public void ShowTutorialStep(TutorialStep tutorialStep, int pointerIndex)
	{
		m_puzzleView.EnableTokenInput();
		m_puzzleView.ShowTutorialStep(tutorialStep, pointerIndex);
	}

	public void RemoveTokenHighlight(int index)
	{
		m_puzzleView.RemoveTokenArrow(index);
	}

	/// <summary>
	/// Performs cleanup and reveals the next category or returns to the player panel
	/// </summary>
	public void FinishTutorialCategory(bool lastCategory = false)
	{
		m_puzzleView.PrepareTutorialCategorySwitch();
		// The fade-out runs before the transition. TUTORIAL_CATEGORY_COMPLETE then leads back to
		// StartTutorial, and TUTORIAL_BASICS_COMPLETE closes the puzzle and shows the player
		// panel.
		m_levelTransitionManager.FadeOutBlackFill();

		//All but the last category continue with the next tutorial category
		if(!lastCategory)
		{
			m_puzzleModel.NavigateTutorial(true);
			m_levelTransitionManager.StartTransition(TransitionType.TUTORIAL_CATEGORY_COMPLETE);
		}
		else
		{
			m_levelTransitionManager.StartTransition(TransitionType.TUTORIAL_BASICS_COMPLETE);
		}
	}
	#endregion Output Events
}
