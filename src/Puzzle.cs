/*
 * Drives the puzzle screen's view: it wires the buttons to a PuzzleController, animates token
 * flips, drops, freezes and teleports, and steps through the tutorial overlays. The controller
 * calls the Show and Prepare methods, and the tokens, star counter and item bar call back when
 * their effects finish. Update advances the flip animation one step each
 * GameConstants.TOKEN_ANIMATION_STEP_TIME: first on the touched token, then on its neighbours
 * together. Completion is reported through OnFlipDisplayed, OnResetDisplayed,
 * OnTokenDropAnimationFinished and the freeze callbacks. The controller must be set and
 * PreparePuzzle called before tokens are touched or tutorials start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using TMPro;

public class Puzzle : MonoBehaviour, IPlayerDataFundsListener {
	public GameObject puzzleUICanvas;
	public Image BlackFill;
	public Transform tokenPoolTransform;
	public Transform tokenParentTransform;
	public GameObject questBox;
	public RectTransform questBoxRectTransform;
	public CanvasGroup questboxCanvasGroup;
	public TextMeshProUGUI questText;

	public ImageButton backButton;
	public ImageButton hintButton;
	public ImageButton resetButton;
	public StarCounter starCounter;
	public ItemBar itemBar;
	public TouchComponent background;

	public Canvas AudioButtonCanvas;
	public SwitchButton musicButton;
	public SwitchButton soundButton;

	public GameObject HighlightHintFX;

	private List<int> m_tutorialArrowIndices;

	private PuzzleController m_puzzleController;
	private LevelBuilder m_levelBuilder;

	private List<Token> m_tokens;
	/// <summary>
	/// When true, touches still play token touch feedback but are not forwarded to the controller.
	/// </summary>
	private bool m_tokenInputLocked = false;
	/// <summary>
	/// Remembered so that EnableAllControls does not turn the hint button back on while the puzzle
	/// is flagged unsolvable.
	/// </summary>
	private bool m_unsolvableState = false;

	/// <summary>
	/// The flip fields below form the state machine run by Update: m_singleFlip animates the
	/// touched token, then m_multipleFlip animates every index in m_tokenIndicesToFlip, and
	/// m_flipAnimation gates both.
	/// </summary>
	private int m_touchedTokenIndex;
	private List<int> m_tokenIndicesToFlip;
	private int m_indicesToFlipCount;
	private float m_flipAnimationTime = 0f;
	private bool m_flipAnimation = false;
	/// <summary>
	/// True when a turn has neighbour tokens to flip after the touched one, which also decides
	/// whether finishing the multiple phase reports OnFlipDisplayed.
	/// </summary>
	private bool m_defaultFlip = false;
	private bool m_singleFlip = false;
	private bool m_multipleFlip = false;
	private bool m_countedTurn;

	/// <summary>
	/// m_freezeCount, m_unfreezeCount and m_tokensAwaitingDrop are countdowns set to the number of
	/// animated tokens and decremented by per-token callbacks until they reach zero.
	/// </summary>
	private int m_freezeCount;
	private int m_unfreezeCount;
	private int m_tokensAwaitingDrop;
	private ItemType m_itemTypeCache;

	private TutorialStep m_tutorialStep;
	private Canvas m_puzzleUICanvas;
	private bool m_initialized = false;

	public bool Tutorial { private get; set; }

	private void Awake() {
		starCounter.SetPuzzleView(this);
		itemBar.SetPuzzleView(this);

		m_tokenIndicesToFlip = new List<int>();
		m_puzzleUICanvas = puzzleUICanvas.GetComponent<Canvas>();
	}

	/// <summary>
	/// Binds the controller's handlers once, so SetPuzzleController must be called before the first
	/// Show; a later controller change does not rebind these buttons.
	/// </summary>
	private void InitializeIfNecessary() {
		if (!m_initialized) {
			resetButton.SetOnClick (m_puzzleController.OnResetTouched);
			hintButton.SetOnClick (m_puzzleController.OnHintTouched);
			background.SetOnClick (m_puzzleController.OnBackgroundTouched);
			backButton.SetOnClick (m_puzzleController.OnBackTouched);

			musicButton.ActivatingAction = delegate() {
				AudioManager.instance.SetMuteBackgroundMusic(false);
			};

			musicButton.DeactivatingAction = delegate () {
				AudioManager.instance.SetMuteBackgroundMusic(true);
			};

			soundButton.ActivatingAction = delegate () {
				AudioManager.instance.SetMuteSoundEffects(false);
			};

			soundButton.DeactivatingAction = delegate () {
				AudioManager.instance.SetMuteSoundEffects(true);
			};

			m_initialized = true;
		}
	}

	private void Update() {
		// Advances at most one step per interval, e.g. with a step time of 0.1 and the last step
		// at 2.0, the next step runs on the first frame after 2.1.
		if (m_flipAnimation && (Time.time - m_flipAnimationTime > GameConstants.TOKEN_ANIMATION_STEP_TIME)) {
			m_flipAnimationTime = Time.time;

			if (m_singleFlip) {
				// ShowNextState is called once per step and returns true when the token has
				// reached its final state.
				bool singleFlipped = m_tokens [m_touchedTokenIndex].ShowNextState ();

				if (singleFlipped) {
					m_singleFlip = false;
					if (m_defaultFlip) {
						// The touched token is done, so the neighbours start flipping on the next
						// step instead of the animation ending.
						m_multipleFlip = true;
					} else {
						m_multipleFlip = false;
						m_flipAnimation = false;

						if (m_countedTurn) {
							starCounter.OnDefaultTurnDisplayed ();
						}

						// Turns affected by frozen tokens are passed as uncounted, so the star
						// counter is not advanced for them.
						m_puzzleController.OnFlipDisplayed (m_countedTurn);
					}
				}
			} else if (m_multipleFlip) {
				int multipleFlippedCount = 0;

				// All listed tokens advance in lockstep; the phase ends only on a step where every
				// one of them reports done, e.g. three indices need a pass returning three trues.
				for (int i = 0; i < m_indicesToFlipCount; ++i) {
					bool multipleFlipped = m_tokens [m_tokenIndicesToFlip [i]].ShowNextState ();
					{
						if (multipleFlipped) {
							++multipleFlippedCount;
						}
					}
				}

				if (multipleFlippedCount == m_indicesToFlipCount) {
					m_multipleFlip = false;
					m_flipAnimation = false;

					// A reset also runs this phase with m_defaultFlip false, so it ends silently
					// here without OnFlipDisplayed.
					if (m_defaultFlip) {
						if (m_countedTurn) {
							starCounter.OnDefaultTurnDisplayed ();
						}

						m_puzzleController.OnFlipDisplayed (m_countedTurn);
					}
				}
			}
		}

		// Pressing N replays the hint highlight effect.
		if (Input.GetKeyDown(KeyCode.N)) {
			HighlightHint ();
		}
	}

	void OnEnable()
	{
		HighlightHintFX.SetActive (false);
		// Keeps the fill's RGB and only zeroes alpha, so the black overlay starts invisible each
		// time the view is enabled.
		BlackFill.color = new Color(BlackFill.color.r, BlackFill.color.g, BlackFill.color.b, 0);
	}

	public void SetPuzzleController(PuzzleController controller) {
		m_puzzleController = controller;
	}

	public void SetStarLimits(int threeStarLimit, int twoStarLimit, int oneStarLimit, int maxAvailableTurns) {
		starCounter.SetLimits (threeStarLimit, twoStarLimit, oneStarLimit, maxAvailableTurns);
	}

	public void Show() {
		InitializeIfNecessary();

		// Until the tutorial puzzle is completed both the audio buttons and the puzzle UI sit on
		// the highlight layer; afterwards they use the foreground layer.
		AudioButtonCanvas.sortingLayerName = DataManager.Instance.PlayerData.tutorialPuzzleCompleted ? GameConstants.LAYER_NAME_FOREGROUND : GameConstants.LAYER_NAME_HIGHLIGHT;
		// SetState takes "active", so the stored muted flags are negated.
		musicButton.SetState(!DataManager.Instance.PlayerData.backgroundMusicMuted);
		soundButton.SetState(!DataManager.Instance.PlayerData.soundsMuted);
		gameObject.SetActive (true);
		questBox.SetActive(false);

		m_puzzleUICanvas.sortingLayerName = DataManager.Instance.PlayerData.tutorialPuzzleCompleted ? GameConstants.LAYER_NAME_FOREGROUND : GameConstants.LAYER_NAME_HIGHLIGHT;
	}

	public void Close() {
		puzzleUICanvas.SetActive(false);
		gameObject.SetActive(false);
	}

	#region InputTokens
	/// <summary>
	/// The touch feedback only plays for tokens in the SOLVED or UNSOLVED state and plays even
	/// while input is locked.
	/// </summary>
	public void OnTokenTouched(int index) {
		if ((m_tokens [index].state == TokenState.SOLVED) || (m_tokens [index].state == TokenState.UNSOLVED)) {
			m_tokens [index].ShowTouch ();
		}

		if (!m_tokenInputLocked) {
			m_puzzleController.OnTokenTouched (index);
		}
	}

	/// <summary>
	/// The list is stored by reference and read by Update until the animation ends, so the caller
	/// should not change it meanwhile.
	/// </summary>
	public void ShowDefaultTurn(int touchedTokenIndex, List<int> tokenIndicesToFlip, bool killHint, bool frozenTokens) {
		m_tokenIndicesToFlip = tokenIndicesToFlip;
		m_indicesToFlipCount = m_tokenIndicesToFlip.Count;

		m_touchedTokenIndex = touchedTokenIndex;
		m_flipAnimation = true;
		m_singleFlip = true;
		// With no neighbours to flip, the turn ends right after the touched token's own animation.
		m_defaultFlip = m_indicesToFlipCount > 0;
		// Touches involving frozen tokens are not counted as turns.
		m_countedTurn = !frozenTokens;

		//if the player touches the hint step token, the effect must stop
		if (killHint) {
			m_tokens [touchedTokenIndex].KillHint ();
		}
	}

	public void EnableHintButton() {
		hintButton.Enable ();
	}

	public void DisableHintButton() {
		hintButton.Disable ();
	}

	public void EnableResetButton() {
		resetButton.Enable ();
	}

	public void DisableResetButton() {
		resetButton.Disable ();
	}

	public void EnableTokenInput() {
		m_tokenInputLocked = false;
	}

	public void DisableTokenInput() {
		m_tokenInputLocked = true;
	}

	public void EnableBackButton () {
		backButton.Enable ();
	}

	/// <summary>
	/// Outside the tutorial every control comes back, except the hint button in the unsolvable
	/// state; inside it only the item for the current category is enabled, chosen by ranges of
	/// TutorialStep that rely on the enum's declared order.
	/// </summary>
	public void EnableAllControls() {
		if (m_tokenInputLocked) {
			m_tokenInputLocked = false;
		}

		if (!Tutorial) {
			if (!m_unsolvableState) {
				hintButton.Enable ();
			}

			resetButton.Enable ();
			backButton.Enable ();

			itemBar.EnableAllAvailable ();
		}
		else {
			if ((m_tutorialStep >= TutorialStep.FREEZE_INITIAL) && (m_tutorialStep < TutorialStep.TELEPORT_INITIAL)) {
				itemBar.EnableItem(ItemType.FREEZE);

			} else if ((m_tutorialStep >= TutorialStep.TELEPORT_INITIAL) && (m_tutorialStep < TutorialStep.LIGHTNING_INITIAL)) {
				itemBar.EnableItem(ItemType.TELEPORT);

			} else if(m_tutorialStep >= TutorialStep.LIGHTNING_INITIAL) {
				itemBar.EnableItem(ItemType.LIGHTNING);
			}
		}
	}

	/// <summary>
	/// Acts only while token input is unlocked, so after DisableTokenInput this call leaves the
	/// buttons and item bar as they are.
	/// </summary>
	public void DisableAllControls(bool showDisabledState = true) {
		if (!m_tokenInputLocked) {
			m_tokenInputLocked = true;
		
			hintButton.Disable (showDisabledState);
			resetButton.Disable (showDisabledState);
			itemBar.DisableAll (showDisabledState);
			backButton.Disable (showDisabledState);
		}
	}
	#endregion


	#region Setup
	/// <summary>
	/// Each token gets this view as its callback target and is shown in its current state before
	/// being activated.
	/// </summary>
	public void PreparePuzzle(List<Token> tokens, int freezeItems, int teleportItems, int lightningItems) {
		puzzleUICanvas.SetActive(true);
		hintButton.gameObject.SetActive(true);
		backButton.gameObject.SetActive(true);
		resetButton.gameObject.SetActive(true);
		itemBar.Show(freezeItems, teleportItems, lightningItems);

		m_tokens = tokens;
		for (int i = 0, count = m_tokens.Count; i < count; ++i) {
			tokens [i].SetPuzzleView (this);
			tokens [i].ShowState (tokens [i].state);
			tokens [i].gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Replays the flip animation on the given tokens through the multiple phase only; with an
	/// empty list the phase ends on the first step.
	/// </summary>
	public void Reset(List<int> tokenIndices, bool ignoreStarCounterReset) {
		EZCameraShake.CameraShaker.Instance.ShakeOnce(3f, 15f, 0.1f, 1f);

		m_tokenIndicesToFlip = tokenIndices;
		m_indicesToFlipCount = m_tokenIndicesToFlip.Count;
		m_flipAnimation = true;
		m_singleFlip = false;
		m_multipleFlip = true;
		m_defaultFlip = false;
		m_unsolvableState = false;

		// When the star counter is reset instead, OnStarCounterFillUpComplete forwards the same
		// OnResetDisplayed notice.
		if (ignoreStarCounterReset) {
			m_puzzleController.OnResetDisplayed ();
		} else {
			starCounter.Reset ();
		}
	}

	public void OnBackgroundTouched() {
		m_puzzleController.OnBackgroundTouched ();
	}

	/// <summary>
	/// Turning an already active effect off first makes it go through activation again, so the
	/// effect restarts on every call.
	/// </summary>
	public void HighlightHint()
	{
		if (HighlightHintFX.activeSelf)
		{
			HighlightHintFX.SetActive(false);
		}
		HighlightHintFX.SetActive(true);
	}

	public void StartDropAnimation() {
		AudioManager.instance.Play ("LevelStart");
		// The countdown is set to the token count before any drop starts; each token reports back
		// through DecreaseTokenDropCount, and the controller is told when it reaches zero.
		m_tokensAwaitingDrop = m_tokens.Count;

		for (int i = 0; i < m_tokensAwaitingDrop; ++i) {
			// Each token gets a random delay from the value divided by 100, e.g. 42 becomes 0.42,
			// so tokens land at staggered times.
			m_tokens [i].Drop (RandomNumber.Between(0, 75) / 100f);
		}
	}

	/// <summary>
	/// Each call marks one token as landed. Extra calls past zero never fire the callback again.
	/// </summary>
	public void DecreaseTokenDropCount() {
		m_tokensAwaitingDrop--;
		if (m_tokensAwaitingDrop == 0) {
			m_puzzleController.OnTokenDropAnimationFinished ();
		}
	}
	#endregion

	public void OnStarLimitExceeded(StarLimitType starLimit) {
		starCounter.BlinkFadeOutLimit (starLimit);
	}

	public void OnStarCounterFillUpComplete() {
		m_puzzleController.OnResetDisplayed ();
	}

	/// <summary>
	/// The state is kept so that later EnableAllControls calls respect it.
	/// </summary>
	public void ShowUnsolvableState(bool state) {
		m_unsolvableState = state;

		if (m_unsolvableState) {
			hintButton.Disable (true);
		} else {
			hintButton.Enable ();
		}
	}

	public void ShowHints(HashSet<int> hintIndices)
	{
		foreach (var index in hintIndices)
		{
			m_tokens[index].ShowHint();
		}
	}

	public void ClearHints(HashSet<int> hintIndices)
	{
		foreach (var index in hintIndices)
		{
			m_tokens[index].KillHint();
		}
	}

	public void OnItemButtonClicked(ItemType itemType) {
		AudioManager.instance.Play ("ItemButton");
		m_puzzleController.OnItemButtonTouched (itemType);
	}

	public void SelectItem(ItemType itemType) {
		itemBar.Select(itemType);
	}

	public void DeselectItembar() {
		itemBar.Deselect ();
	}

	public void UpdateItemBar(int freezeItems, int teleportItems, int lightningItems) {
		itemBar.Show (freezeItems, teleportItems, lightningItems);
	}

	/// <summary>
	/// Called as a funds listener; item counts are refreshed from player data only after the
	/// tutorial puzzle is done, so tutorial item bar settings stay intact.
	/// </summary>
	public void UpdateFunds() {
		if (DataManager.Instance.PlayerData.tutorialPuzzleCompleted) {
			itemBar.Show(DataManager.Instance.PlayerData.freezeItems, DataManager.Instance.PlayerData.teleportItems, DataManager.Instance.PlayerData.lightningItems);
		}
	}

	#region Items
	#region Freeze
	/// <summary>
	/// A new call overwrites the pending count, so each token's OnFreezeEffectCompleted is expected
	/// once per token listed here.
	/// </summary>
	public void FreezeTokens(List<int> indices) {
		m_freezeCount = indices.Count;

		for (int i = 0; i < m_freezeCount; ++i) {
			m_tokens [indices [i]].ShowFreeze ();
		}
	}

	public void UnfreezeTokens(List<int> indices) {
		m_unfreezeCount = indices.Count;

		for (int i = 0; i < m_unfreezeCount; ++i) {
			m_tokens [indices [i]].ShowUnfreeze ();
		}
	}

	/// <summary>
	/// Reports OnFreezeDisplayed when the last frozen token's effect finishes, e.g. for three
	/// tokens, on the third call.
	/// </summary>
	public void OnFreezeEffectCompleted() {
		m_freezeCount--;

		if (m_freezeCount == 0) {
			m_puzzleController.OnFreezeDisplayed ();
		}
	}

	public void OnUnfreezeEffectCompleted() {
		m_unfreezeCount--;

		if (m_unfreezeCount == 0) {
			m_puzzleController.OnUnfreezeDisplayed ();
		}
	}
	#endregion

	#region Teleport
	public void OnTeleportEffectCompleted() {
		m_puzzleController.OnTeleportEffectDisplayed();
	}

	/// <summary>
	/// Controls are re-enabled after marking the origin so the player can pick the destination.
	/// </summary>
	public void ShowTeleportSelection(int index) {
		AudioManager.instance.Play ("TeleportSelection");
		m_tokens [index].ShowTeleportSelection ();
		m_puzzleController.EnableControls();
	}

	public void DeselectTeleportOrigin(int index) {
		m_tokens [index].StopTeleportSelection ();
		m_puzzleController.EnableControls();
	}

	/// <summary>
	/// The origin's selection effect is stopped before both tokens animate; the bool distinguishes
	/// the origin from the destination.
	/// </summary>
	public void ShowTeleport(int originIndex, int destinationIndex, TokenState originTargetState, TokenState destinationTargetState) {
		m_tokens [originIndex].StopTeleportSelection ();
		m_tokens [originIndex].ShowTeleport (originTargetState, true);
		m_tokens [destinationIndex].ShowTeleport (destinationTargetState, false);
	}
	#endregion

	#region Lightning
	public void ShowLightningFlip(int index) {
		m_tokens [index].ShowLightningFlip();
	}

	/// <summary>
	/// Sets up a single-token flip that is neither a default turn nor counted. The step timer is
	/// reset so the first step waits a full interval.
	/// </summary>
	public void LightningFlipDisplayed(int index) {
		m_touchedTokenIndex = index;
		m_flipAnimation = true;
		m_singleFlip = true;
		m_defaultFlip = false;
		m_countedTurn = false;
		m_flipAnimationTime = Time.time;
	}
	#endregion
	#endregion

	public void ActivateStarCounter(bool activate) {
		starCounter.Updating = activate;
	}

	/// <summary>
	/// Must follow PreparePuzzle because it highlights m_tokens; it also stores the arrow indices
	/// that StartTutorialCategory later reads. The comparisons assume TutorialStep values are
	/// declared in tutorial order.
	/// </summary>
	public void PrepareTutorialCategory(TutorialStep tutorialStep, List<int> tutorialArrowIndices) {		
		m_tutorialStep = tutorialStep;
		m_tutorialArrowIndices = tutorialArrowIndices;

		starCounter.Show (false, false);
		itemBar.gameObject.SetActive (false);
		hintButton.gameObject.SetActive (false);
		backButton.gameObject.SetActive (false);
		resetButton.gameObject.SetActive (false);

		questText.gameObject.SetActive (true);
		// The quest box is recentred first and only shifted left from STAR_COUNTER onward, so
		// repeated calls do not accumulate offsets.
		questBoxRectTransform.anchoredPosition = new Vector2(0, questBoxRectTransform.anchoredPosition.y);

		if(tutorialStep >= TutorialStep.STAR_COUNTER) {
			questBoxRectTransform.anchoredPosition = new Vector2(-125, questBoxRectTransform.anchoredPosition.y);
		}

		if (tutorialStep == TutorialStep.STAR_COUNTER) {
			starCounter.Show (true, false);
		} else if (tutorialStep >= TutorialStep.TURN_COUNTER) {
			starCounter.Show (true, true);
		}

		if (tutorialStep >= TutorialStep.FREEZE_INITIAL) {
			itemBar.gameObject.SetActive (true);
		}

		for (int i = 0, count = m_tokens.Count; i < count; ++i) {
			m_tokens[i].Highlight(true, false, false);
		}

		// The item bar only becomes visible from FREEZE_INITIAL on; it then starts with no
		// highlights, every item disabled and counts hidden.
		if(itemBar.gameObject.activeSelf) {
			itemBar.DehighlightAll ();
			itemBar.DisableAll (true);
			itemBar.ShowItemCount (false);
		}

		if (tutorialStep >= TutorialStep.FREEZE_INITIAL) {
			itemBar.SetItemHighlight (ItemType.FREEZE, true, false);
			itemBar.SetItemHighlight (ItemType.TELEPORT, true, false);
			itemBar.SetItemHighlight (ItemType.LIGHTNING, true, false);
		}
	}

	void FadeQuestBox(float value) {
		questboxCanvasGroup.alpha = value;
	}

	/// <summary>
	/// Expects PrepareTutorialCategory to have run for the same step, since it uses the arrow
	/// indices stored there.
	/// </summary>
	public void StartTutorialCategory(TutorialStep tutorialStep) {
		Fabric.Answers.Answers.LogContentView ("Tutorial Category: " + tutorialStep.ToString (), "Tutorial Step", "TUT");

		questBox.SetActive (true);
		questBoxRectTransform.anchoredPosition = new Vector2(questBoxRectTransform.anchoredPosition.x, -425);
		// MoveFrom animates from y -500 to the -425 set just above, easing in from below the
		// screen.
		iTween.MoveFrom(questBox, iTween.Hash("y", -500f, "time", GameConstants.QUEST_BOX_MOVE_IN_OUT_TIME, "onupdatetarget", questBox, "easeType", iTween.EaseType.easeOutBack));
		// iTween calls FadeQuestBox by name on every update, so renaming that method breaks the
		// fade.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", GameConstants.QUEST_BOX_FADE_IN_TIME, "onupdate", "FadeQuestBox", "easetype", iTween.EaseType.easeOutQuad));

		switch(tutorialStep) {
		case TutorialStep.DEFAULT_TURN:
			questText.text = I2.Loc.LocalizationManager.GetTranslation(LocalizationKeys.TUTORIAL_QUEST_DEFAULT_TURN);
			break;

		case TutorialStep.STAR_COUNTER:
			questText.text = I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.TUTORIAL_QUEST_STAR_COUNTER);
			break;

		case TutorialStep.TURN_COUNTER:
			questText.text = I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.TUTORIAL_QUEST_TURN_COUNTER);
			break;

		case TutorialStep.FREEZE_INITIAL:
			questText.text = I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.TUTORIAL_QUEST_FREEZE);
			break;

		case TutorialStep.TELEPORT_INITIAL:
			questText.text = I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.TUTORIAL_QUEST_TELEPORT);
			break;
				
		case TutorialStep.LIGHTNING_INITIAL:
			questText.text = I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.TUTORIAL_QUEST_LIGHTNING);
			break;
		}

		// Arrows on tokens are only placed for the steps up to TURN_COUNTER; the item steps get
		// their pointer through ShowTutorialStep.
		if (tutorialStep <= TutorialStep.TURN_COUNTER) {
			for (int i = 0, count = m_tutorialArrowIndices.Count; i < count; ++i) {
				m_tokens[m_tutorialArrowIndices[i]].Highlight(true, true, true);
			}
		}

		if (tutorialStep == TutorialStep.STAR_COUNTER) {
			starCounter.Highlight (true, true, false);
		} else if (tutorialStep == TutorialStep.TURN_COUNTER) {
			starCounter.Highlight (true, false, true);
		} else {
			starCounter.Highlight (true, true, false);
		}

		// The item categories hand control back to the controller, which computes the next
		// concrete step.
		if (tutorialStep == TutorialStep.FREEZE_INITIAL || tutorialStep == TutorialStep.TELEPORT_INITIAL || tutorialStep == TutorialStep.LIGHTNING_INITIAL) {
			m_puzzleController.ComputeTutorialStep ();
		}
	}

	public void ShowTutorialStep(TutorialStep tutorialStep, int pointerIndex) {
		// All three items are reset to the base highlight, then only the item for the current
		// select step gets the emphasised highlight and is enabled.
		itemBar.SetItemHighlight (ItemType.FREEZE, true, false);
		itemBar.SetItemHighlight (ItemType.TELEPORT, true, false);
		itemBar.SetItemHighlight (ItemType.LIGHTNING, true, false);

		if (tutorialStep == TutorialStep.FREEZE_SELECT_ITEM) {
			itemBar.SetItemHighlight (ItemType.FREEZE, true, true); 
			itemBar.EnableItem (ItemType.FREEZE);

		} else if (tutorialStep == TutorialStep.TELEPORT_SELECT_ITEM) {
			itemBar.SetItemHighlight (ItemType.TELEPORT, true, true);
			itemBar.EnableItem (ItemType.TELEPORT);

		} else if (tutorialStep == TutorialStep.LIGHTNING_SELECT_ITEM) {
			itemBar.SetItemHighlight (ItemType.LIGHTNING, true, true);
			itemBar.EnableItem (ItemType.LIGHTNING);
		}

		for (int i = 0, count = m_tokens.Count; i < count; ++i) {
			m_tokens [i].Highlight (true, false, false);
		}

		// Int32.MinValue is the sentinel for "no token to point at".
		if (pointerIndex != Int32.MinValue) {
			m_tokens [pointerIndex].Highlight (true, true, true); 
		}

		// This step logging only runs when the stored analytics preference equals 1.
		if(PlayerPrefs.GetInt(GameConstants.PRIVACY_ANALYTICS_TOGGLE) == 1) {
			Fabric.Answers.Answers.LogContentView(tutorialStep.ToString(), null, null);
		}
	}

	/// <summary>
	/// Clears every highlight and slides the quest box down to y -700 while fading it out, the
	/// reverse of StartTutorialCategory.
	/// </summary>
	public void PrepareTutorialCategorySwitch() {
		for (int i = 0, count = m_tokens.Count; i < count; ++i) {
			m_tokens [i].Highlight (false, false, false);
		}
		starCounter.Highlight (false, false, false);
		itemBar.DehighlightAll ();

		iTween.MoveTo(questBox, iTween.Hash("y", -700f, "time", GameConstants.QUEST_BOX_MOVE_IN_OUT_TIME, "onupdatetarget", questBox, "easeType", iTween.EaseType.easeInBack));
		iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", GameConstants.QUEST_BOX_FADE_OUT_TIME, "onupdate", "FadeQuestBox", "easetype", iTween.EaseType.easeInQuad));
	}

	/// <summary>
	/// Returns the token to the base highlight used for all tokens in a tutorial, removing its
	/// arrow.
	/// </summary>
	public void RemoveTokenArrow(int index) {
		m_tokens [index].Highlight (true, false, false);
	}
}
