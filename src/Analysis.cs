/*
 * Runs the end-of-puzzle results screen. Stars drop in one after another, the XP counter updates
 * per star, and collecting runs a two-second tween that counts the counter down while it fills the
 * experience bar, flashing and firing fireworks on each level-up. PrepareAnimations must run
 * before Show, because Show and every animation read the result and level thresholds it stores.
 * The steps chain through iTween callbacks named by string: each star's fade tween ends in
 * ShowStarExplosion, which drops the next star or re-enables the buttons. When the reward tween
 * ends, Update waits a fixed delay and then reports to the AnalysisController, which calls
 * SwitchButtonSets to swap in the navigation buttons.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using TMPro;

public class Analysis : MonoBehaviour {
	
	public TextMeshProUGUI xpCount;
	public Image fillingImage;
	public Star starLeft;
	public Star starMiddle;
	public Star starRight;
	// BUTTONS
	public GameObject collectButtonsWrapper;
	/// <summary>
	/// Shown in place of collectButtonsWrapper once SwitchButtonSets runs; Show brings the collect
	/// set back.
	/// </summary>
	public GameObject controllButtonsWrapper;
	public TouchComponent WheelOfFortuneButton;
	public TextMeshProUGUI WheelButtonText;
	public TextMeshProUGUI WheelNotificationText;
	public TouchComponent ShopButton;
	public TextMeshProUGUI ShopButtonText;
	public TouchComponent RemoveAdsButton;
	public TextMeshProUGUI RemoveAdsText;
	public ImageButton collectButton;
	public ImageButton doubleButton;
	public ImageButton menuButton;
	public ImageButton againButton;
	public ImageButton nextButton;
	/// <summary>
	/// Assigned through SetAnalysisController; it must already be set when Awake runs, since Awake
	/// binds every button to its handlers.
	/// </summary>
	private AnalysisController m_analysisController;
	//Stars
	private RectTransform m_starLeftRectTransform;
	private Image m_starLeftImage;
	private Image m_starMiddleImage;
	private Image m_starRightImage;
	/// <summary>
	/// The star object DropStar is animating; all three of its tweens target it.
	/// </summary>
	private GameObject m_starCache;
	/// <summary>
	/// Shared cursor over the three stars: DropStar sets it, FadeInStar reads it to pick the image
	/// to fade, and ShowStarExplosion moves it from LEFT to MIDDLE to RIGHT, where it stays.
	/// </summary>
	private StarType m_currentStar;
	private Image m_currentStarImage;
	private enum StarType {
		LEFT,
		MIDDLE,
		RIGHT
	}
	// Reward
	public Image leftReward;
	public Image rightReward;
	public Image LeftWhiteFill;
	public Image RightWhiteFill;
	public Image ExperienceBarWhiteFill;
	public GameObject LeftFireworks;
	public GameObject RightFireworks;

	// Internal
	private bool m_replayAnalysis = false;
	/// <summary>
	/// Method names handed to iTween as callbacks, which it invokes by name, so renaming
	/// ShowStarExplosion or OnRewardAnimationComplete breaks the chain without a compile error;
	/// Show sets both.
	/// </summary>
	private string m_showStarExplosionName;
	private AnalysisResult m_analysisResult;
	/// <summary>
	/// Stars still to drop in this showing; ShowStarExplosion decrements it and stops dropping at
	/// zero.
	/// </summary>
	private int m_starsRemainingForDrop;
	/// <summary>
	/// Explosions played so far; AddStarRewards multiplies the per-star XP by it.
	/// </summary>
	private int m_starDropAnimationsPlayed;
	private string m_rewardAnimationCompleteName;
	/// <summary>
	/// Set by OnRewardAnimationComplete together with the time below and polled in Update, which
	/// clears it so completion is reported once.
	/// </summary>
	private bool m_analysisComplete;
	private float m_analysisEndingTime;
	private int m_displayedXP;
	/// <summary>
	/// Bar thresholds: total XP at the start of the current star level, total XP to reach the next,
	/// and the span of this level; PrepareAnimations sets them and LevelUp recomputes them.
	/// </summary>
	private int m_requiredTotalXPPreviousLevel;
	private int m_requiredTotalXPToLevelUp;
	private int m_requiredCollectedXPToLevelUp;
	/// <summary>
	/// Kept as a float so the fill division stays fractional instead of integer.
	/// </summary>
	private float m_xpBarDisplayedCurrentXP;
	private int m_starLevel;
	/// <summary>
	/// The result's XP when PrepareAnimations ran; the reward tween adds its progress to this fixed
	/// base rather than accumulating.
	/// </summary>
	private int m_xpAtAnimationStart;
	private bool m_progressAudioStarted;
	/// <summary>
	/// True while a level-up flash is fading, so a second level-up can cut it short.
	/// </summary>
	private bool m_animatingRewardFill;
	//Buttons
	private RectTransform m_wheelButtonRectTransform;
	/// <summary>
	/// Resting positions captured in Awake; OnEnable offsets the buttons from them and
	/// SwitchButtonSets slides them back.
	/// </summary>
	private Vector2 m_wheelButtonDefaultPos;
	private RectTransform m_shopButtonRectTransform;
	private Vector2 m_shopButtonDefaultPos;

	void Awake() {
		collectButton.SetOnClick(m_analysisController.OnCollectTouched);
		doubleButton.SetOnClick(m_analysisController.OnDoubleTouched);
		menuButton.SetOnClick(m_analysisController.OnMenuTouched);
		againButton.SetOnClick(m_analysisController.OnAgainTouched);
		nextButton.SetOnClick(m_analysisController.OnNextTouched);

		// Caches the star images and the buttons' resting positions; OnEnable reads them, and
		// Unity runs it after Awake on first activation.
		m_starLeftRectTransform = starLeft.GetComponent<RectTransform>();
		m_starLeftImage = starLeft.GetComponent<Image>();
		m_starMiddleImage = starMiddle.GetComponent<Image>();
		m_starRightImage = starRight.GetComponent<Image>();
		
		// Setup Buttons
		WheelButtonText.text = I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.WHEEL_OF_FORTUNE_BUTTON);
		WheelOfFortuneButton.SetOnClick(m_analysisController.OnWheelOfFortuneTouched);
		m_wheelButtonRectTransform = WheelOfFortuneButton.GetComponent<RectTransform>();
		m_wheelButtonDefaultPos = m_wheelButtonRectTransform.anchoredPosition;

		// Setup Shop
		ShopButtonText.text = I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.SHOP_BUTTON);
		ShopButton.SetOnClick(m_analysisController.OnShopButtonTouched);
		m_shopButtonRectTransform = ShopButton.GetComponent<RectTransform>();
		m_shopButtonDefaultPos = m_shopButtonRectTransform.anchoredPosition;

		// Setup Remove Ads
		RemoveAdsButton.SetOnClick(m_analysisController.OnRemoveAdsClicked);
		RemoveAdsText.text = I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.REMOVE_ADS_BUTTON);
	}
	
	void Update() {
		// Completion is reported ANALYSIS_ENDING_DELAY seconds after the reward tween ends;
		// clearing the flag first keeps OnAnalysisComplete from firing on every later frame.
		if (m_analysisComplete && Time.time - m_analysisEndingTime > GameConstants.ANALYSIS_ENDING_DELAY) {
			m_analysisComplete = false;
			m_analysisController.OnAnalysisComplete();
		}
	}

	/// <summary>
	/// Runs on every activation, including the one inside Show: both collect buttons start disabled
	/// and all stars fully transparent, so each drop fades in from invisible.
	/// </summary>
	void OnEnable() {
		collectButton.Disable(true);
		doubleButton.Disable(true);
	
		// Setup Stars
		m_starLeftImage.color = new Color(m_starLeftImage.color.r, m_starLeftImage.color.g, m_starLeftImage.color.b, 0);
		m_starMiddleImage.color = new Color(m_starMiddleImage.color.r, m_starMiddleImage.color.g, m_starMiddleImage.color.b, 0);
		m_starRightImage.color = new Color(m_starRightImage.color.r, m_starRightImage.color.g, m_starRightImage.color.b, 0);
		
		// Buttons
		m_wheelButtonRectTransform.anchoredPosition = new Vector2(m_wheelButtonDefaultPos.x + m_wheelButtonRectTransform.sizeDelta.x, m_wheelButtonDefaultPos.y);
		m_shopButtonRectTransform.anchoredPosition = new Vector2(m_shopButtonDefaultPos.x - m_shopButtonRectTransform.sizeDelta.x, m_shopButtonDefaultPos.y);
		UpdateWheelNotification();
		CheckAdsStatus();
	}

	/// <summary>
	/// Stopping the slide tweens means a button caught mid-slide is simply repositioned by the next
	/// OnEnable.
	/// </summary>
	void OnDisable() {
		LeftFireworks.SetActive(false);
		RightFireworks.SetActive(false);
		iTween.Stop(WheelOfFortuneButton.gameObject);
		iTween.Stop(ShopButton.gameObject);
	}

	/// <summary>
	/// Passed to the wheel and shop screens as their return callback, so the buttons come back and
	/// the coin badge reflects coins spent there.
	/// </summary>
	public void UpdateAndEnable() {
		EnableAll();
		UpdateWheelNotification();
	}

	public void CheckAdsStatus() {
		// Only hides the button; nothing in this class shows it again.
		if (DataManager.Instance.PlayerData.noAds) {
			RemoveAdsButton.gameObject.SetActive(false);
		}
	}

	public void SetAnalysisController(AnalysisController controller) {
		m_analysisController = controller;
	}

	/// <summary>
	/// Derives the bar from the result's total XP. Example: at star level 3, with a total of 400
	/// required by level 2 and 200 more for level 3, 450 XP puts 50 in the bar for a fill of 0.25.
	/// </summary>
	public void PrepareAnimations(AnalysisResult analysisResult) {
		m_analysisResult = analysisResult;

		m_starLevel = PlayerData.GetStarLevelByXP(m_analysisResult.xp);
		m_requiredTotalXPPreviousLevel = PlayerData.GetTotalRequiredXPByStarLevel(m_starLevel - 1);
		m_requiredCollectedXPToLevelUp = PlayerData.GetRequiredXPByStarLevel(m_starLevel);
		m_xpBarDisplayedCurrentXP = m_analysisResult.xp - m_requiredTotalXPPreviousLevel;
		m_xpAtAnimationStart = m_analysisResult.xp;
		m_requiredTotalXPToLevelUp = PlayerData.GetTotalRequiredXPByStarLevel(m_starLevel);

		UpdateRewardSprites();
	}

	/// <summary>
	/// Resets the counter to zero and activates the object, which runs OnEnable, then either plays
	/// the star sequence or enables the buttons.
	/// </summary>
	public void Show() {
		collectButtonsWrapper.gameObject.SetActive(true);
		controllButtonsWrapper.gameObject.SetActive(false);

		m_progressAudioStarted = false;
		m_rewardAnimationCompleteName = "OnRewardAnimationComplete";
		m_showStarExplosionName = "ShowStarExplosion";

		xpCount.text = I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.FORTUNA_DUST) + ": " + 0;
		m_replayAnalysis = m_analysisResult.replayedPuzzle;

		gameObject.SetActive(true);

		// Start by showing the data before the update
		fillingImage.fillAmount = m_xpBarDisplayedCurrentXP / m_requiredCollectedXPToLevelUp;
		
		// initialize
		m_starsRemainingForDrop = m_analysisResult.starsCollected;
		m_starDropAnimationsPlayed = 0;
		m_currentStar = StarType.LEFT;

		if (m_replayAnalysis) {
			// Shows the old best without animation. Example: a highscore of 3 with a delta of 2
			// means one earlier star, so only the left star shines and the cursor moves to MIDDLE;
			// the two new stars then drop into MIDDLE and RIGHT.
			ShowPreviousStars(m_analysisResult.starsCollectedHighscore - m_analysisResult.starsCollectedDelta);
			
			if (m_analysisResult.improvedResult) {
				m_starsRemainingForDrop = m_analysisResult.starsCollectedDelta;
				DropStar(m_currentStar);
			} else {
				// Since we replayed a puzzle that had no more stars than before
				// the player may only close the scene or replay it
				collectButton.Enable();
				doubleButton.Disable(true);
			}
		} else {
			// Add rewards without bouncing count up since the first star always rewards
			AddStarRewards(false);
			
			// Each explosion updates the counter, and the last one re-enables the buttons.
			if (m_analysisResult.starsCollected > 0) {
				DropStar(m_currentStar);
			} else {
				// For new puzzles there is always at least one star, but we never know
				EnableAll();
			}
		}
	}

	public void DisableRemoveAdsButton() {
		RemoveAdsButton.Disable(true);
	}

	/// <summary>
	/// Leaves the remove-ads button alone; callers that open other screens disable it separately.
	/// </summary>
	public void DisableNavigationControls() {
		collectButton.Disable(true);
		doubleButton.Disable(true);
		menuButton.Disable(true);
		againButton.Disable(true);
		nextButton.Disable(true);
	}

	/// <summary>
	/// Turns back on every control that DisableNavigationControls and DisableRemoveAdsButton turn
	/// off.
	/// </summary>
	public void EnableAll() {
		collectButton.Enable();
		doubleButton.Enable();
		menuButton.Enable();
		againButton.Enable();
		nextButton.Enable();
		RemoveAdsButton.Enable();
	}

	/// <summary>
	/// Makes the first stars stars opaque and shining without a drop and moves m_currentStar to the
	/// first star still dark; any value above two lights all three.
	/// </summary>
	private void ShowPreviousStars(int stars) {
		if (stars > 0) {
			m_starLeftImage.color = new Color(m_starLeftImage.color.r, m_starLeftImage.color.g, m_starLeftImage.color.b, 1);
			starLeft.gameObject.SetActive(true);
			starLeft.Shine();
			m_currentStar = StarType.MIDDLE;
		}
		
		if (stars > 1) {
			m_starMiddleImage.color = new Color(m_starMiddleImage.color.r, m_starMiddleImage.color.g, m_starMiddleImage.color.b, 1);
			starMiddle.gameObject.SetActive(true);
			starMiddle.Shine();
			m_currentStar = StarType.RIGHT;
		}
		
		if (stars > 2) {
			m_starRightImage.color = new Color(m_starRightImage.color.r, m_starRightImage.color.g, m_starRightImage.color.b, 1);
			starRight.gameObject.SetActive(true);
			starRight.Shine();
		}
	}

	/// <summary>
	/// The shop tween starts 0.25 seconds after the wheel's, so the two buttons arrive staggered.
	/// </summary>
	public void SwitchButtonSets() {
		AudioManager.instance.Play("MenuChange");

		collectButtonsWrapper.gameObject.SetActive(false);
		controllButtonsWrapper.gameObject.SetActive(true);
		EnableAll();

		// animation
		iTween.MoveTo(WheelOfFortuneButton.gameObject, iTween.Hash(
			"x", m_wheelButtonDefaultPos.x,
			"oncompletetarget", gameObject,
			"easetype", iTween.EaseType.easeOutQuart,
			"time", GameConstants.MENU_BUTTON_SLIDE_IN_TIME
		));

		iTween.MoveTo(ShopButton.gameObject, iTween.Hash(
			"x", m_shopButtonDefaultPos.x,
			"oncompletetarget", gameObject,
			"easetype", iTween.EaseType.easeOutQuart,
			"time", GameConstants.MENU_BUTTON_SLIDE_IN_TIME,
			"delay", 0.25f
		));
	}

	public void Close() {
		// Stars go back to transparent before deactivation, which also runs OnDisable.
		m_starLeftImage.color = new Color(m_starLeftImage.color.r, m_starLeftImage.color.g, m_starLeftImage.color.b, 0);
		m_starMiddleImage.color = new Color(m_starMiddleImage.color.r, m_starMiddleImage.color.g, m_starMiddleImage.color.b, 0);
		m_starRightImage.color = new Color(m_starRightImage.color.r, m_starRightImage.color.g, m_starRightImage.color.b, 0);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// The shown amount is collectedXP times the explosions so far, plus one for new puzzles.
	/// Example: with collectedXP 10 on a new puzzle, Show displays 10 and the first explosion shows
	/// 20; on a replay the first explosion shows 10.
	/// </summary>
	public void AddStarRewards(bool shake = true) {

		int xp = 0;

		if (!m_replayAnalysis) {
			xp = m_analysisResult.collectedXP * (m_starDropAnimationsPlayed + 1);
		} else {
			xp = m_analysisResult.collectedXP * (m_starDropAnimationsPlayed);
		}

		xpCount.text = I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.FORTUNA_DUST) + ": " + xp;
		
		if (shake) {
			ShakeRewards();
		}
	}

	private void ShakeRewards() {
		// A half-second shake on the z axis draws attention to the new counter value.
		iTween.ShakeRotation(xpCount.gameObject, iTween.Hash(
			"z", 5,
			"time", 0.5f
		));
	}

	private void DropStar(StarType star) {
		// All three tweens run for ANALYSIS_STAR_DROP_TIME, so the fall, shrink and fade end
		// together.
		m_currentStar = star;
		
		switch (star) {
		case StarType.LEFT:
			m_starCache = starLeft.gameObject; 
			break;
		case StarType.MIDDLE:
			m_starCache = starMiddle.gameObject;
			break;
		case StarType.RIGHT:
			m_starCache = starRight.gameObject;
			break;
		}

		// MoveFrom starts the star ANALYSIS_STAR_DROP_HEIGHT above the left star's anchored y and
		// eases it down to where it rests; every star uses the left star's y as that base.
		iTween.MoveFrom(m_starCache, iTween.Hash(
			"y", m_starLeftRectTransform.anchoredPosition.y + GameConstants.ANALYSIS_STAR_DROP_HEIGHT,
			"oncompletetarget", gameObject, 
			"easetype", iTween.EaseType.easeInQuart,
			"time", GameConstants.ANALYSIS_STAR_DROP_TIME
		));
		
		iTween.ScaleFrom(m_starCache, iTween.Hash(
			"x", GameConstants.ANALYSIS_STAR_DROP_SCALE,
		 	"y", GameConstants.ANALYSIS_STAR_DROP_SCALE,
			"easetype", iTween.EaseType.easeInQuart,
			"time", GameConstants.ANALYSIS_STAR_DROP_TIME
		));

		// This tween drives the sequence: its 0-to-1 value feeds FadeInStar on this component, and
		// its completion calls ShowStarExplosion, which continues the sequence.
		iTween.ValueTo(m_starCache, iTween.Hash(
			"from", 0,
			"to", 1,
		 	"onupdatetarget", gameObject,
			"onupdate", "FadeInStar",
			"oncompletetarget", gameObject,
			"oncomplete", m_showStarExplosionName,
			"easetype", iTween.EaseType.easeInQuart,
			"time", GameConstants.ANALYSIS_STAR_DROP_TIME
		));
	}

	public void ShowStarExplosion() {
		// iTween invokes this when a star's fade ends. The counters change before AddStarRewards
		// reads them, and the cursor moves on after every explosion except the right one.
		m_starsRemainingForDrop--;
		m_starDropAnimationsPlayed++;
		
		AudioManager.instance.Play("StarDrop");
		AudioManager.instance.Play("StarDrop2");
		
		if (m_currentStar == StarType.LEFT) {
			AddStarRewards();
			starLeft.Explode();
			m_currentStar = StarType.MIDDLE;
		} else if (m_currentStar == StarType.MIDDLE) {
			AddStarRewards();
			starMiddle.Explode();
			m_currentStar = StarType.RIGHT;
		} else if (m_currentStar == StarType.RIGHT) {
			AddStarRewards();
			starRight.Explode();
		}

		// Either drops the next star or, when none remain, hands control to the player.
		if (m_starsRemainingForDrop > 0) {
			DropStar(m_currentStar);
		} else {
			EnableAll();
		}
	}

	private void FadeInStar(float value) {
		// Receives the fade value on each tween step and applies it as alpha to the image
		// m_currentStar names.
		switch (m_currentStar) {
		case StarType.LEFT:
			m_currentStarImage = m_starLeftImage;
			break;
		
		case StarType.MIDDLE:
			m_currentStarImage = m_starMiddleImage;
			break;
		
		case StarType.RIGHT:
			m_currentStarImage = m_starRightImage;
			break;
		}

		m_currentStarImage.color = new Color(m_currentStarImage.color.r, m_currentStarImage.color.g, m_currentStarImage.color.b, value);
	}

	public void CollectReward(bool doubleRewards) {
		// A plain collect runs the tween only for new puzzles or improved replays; an unimproved
		// replay reports completion at once, bypassing Update's delay. Doubling first updates and
		// shakes the counter, then starts the tween after half a second.
		if (!doubleRewards) {
			if (!m_analysisResult.replayedPuzzle || (m_analysisResult.replayedPuzzle && m_analysisResult.improvedResult)) {
				StartRewardAnimation();
			} else {
				m_analysisController.OnAnalysisComplete();
			}
		} else {
			AddStarRewards();
			StartRewardAnimation(0.5f);
		}
	}

	private void StartRewardAnimation(float delay = 0) {
		// Tweens a value from 1 to 0 over two seconds on this object; each step calls
		// OnRewardAnimationCallback and the end calls OnRewardAnimationComplete, both by name.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 1,
			"to", 0,
			"delay", delay,
		 	"onupdate", "OnRewardAnimationCallback",
			"oncomplete", m_rewardAnimationCompleteName,
			"easetype", iTween.EaseType.easeOutQuad,
			"time", 2.0f
		));
	}

	private void OnRewardAnimationCallback(float value) {
		// The ticking sound starts on the first step only; Show clears the flag for the next
		// showing.
		if (!m_progressAudioStarted) {
			AudioManager.instance.Play("ProgressTicks");
			m_progressAudioStarted = true;
		}
		
		// The counter counts down while the bar counts up. Example: with totalCollectedXP 100 at
		// value 0.25, the counter reads 25 while the bar has received 75.
		m_displayedXP = (int)(value * m_analysisResult.totalCollectedXP);
		
		xpCount.text = I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.FORTUNA_DUST) + ": " + m_displayedXP;
		
		ComputeXPBarProgress(value);
	}

	private void ComputeXPBarProgress(float value) {
		// Example: a start of 450 XP, a total of 100 and value 0.25 give 525 XP; against
		// thresholds of 400 and 200 the fill is 0.625.
		float actualRewardValue = (1 - value) * m_analysisResult.totalCollectedXP;

		// Recomputed from the fixed start on every step, so uneven frame timing cannot make the
		// gain drift.
		m_analysisResult.xp = (int)(m_xpAtAnimationStart + actualRewardValue);
		
		// Only one level is checked per step; the next step rechecks against the raised
		// thresholds.
		if (m_analysisResult.xp >= m_requiredTotalXPToLevelUp) {
			LevelUp();
		}
		
		m_xpBarDisplayedCurrentXP = m_analysisResult.xp - m_requiredTotalXPPreviousLevel;
		fillingImage.fillAmount = m_xpBarDisplayedCurrentXP / m_requiredCollectedXPToLevelUp;
		
		if (value == 0) {
			m_displayedXP = 0;
		}
		
		xpCount.text = I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.FORTUNA_DUST) + ": " + m_displayedXP;
	}

	/// <summary>
	/// Raises the level thresholds and reward icons, then flashes the white overlays with a
	/// two-second fade.
	/// </summary>
	private void LevelUp() {
		// Play levelUp sound
		AudioManager.instance.Play("LevelUp");

		// increase star level
		m_starLevel++;
		// update xp bars
		m_requiredTotalXPToLevelUp = PlayerData.GetTotalRequiredXPByStarLevel(m_starLevel);
		m_requiredTotalXPPreviousLevel = PlayerData.GetTotalRequiredXPByStarLevel(m_starLevel - 1);
		m_requiredCollectedXPToLevelUp = PlayerData.GetRequiredXPByStarLevel(m_starLevel);

		// check rewards for level up
		UpdateRewardSprites();

		// A flash still fading is stopped and reset first, so the new one starts at full opacity.
		if (m_animatingRewardFill) {
			iTween.Stop(LeftWhiteFill.gameObject);
			OnRewardFillComplete();
		}

		LeftWhiteFill.gameObject.SetActive(true);
		RightWhiteFill.gameObject.SetActive(true);
		ExperienceBarWhiteFill.gameObject.SetActive(true);

		iTween.ValueTo(LeftWhiteFill.gameObject, iTween.Hash(
			"from", 1.0f,
			"to", 0.0f,
			"onupdatetarget", gameObject,
			"oncompletetarget", gameObject,
			"onupdate", "OnRewardFillCallback",
			"oncomplete", "OnRewardFillComplete",
			"easetype", iTween.EaseType.easeOutQuart,
			"time", 2f
		));

		m_animatingRewardFill = true;

		// Fireworks are switched on once and stay on until OnDisable turns them off.
		if (!LeftFireworks.activeSelf && !RightFireworks.activeSelf) {
			LeftFireworks.SetActive(true);
			RightFireworks.SetActive(true);
		}
	}

	private void OnRewardFillCallback(float value) {
		// Applies the flash value as alpha to all three overlays together.
		LeftWhiteFill.color = new Color(LeftWhiteFill.color.r, LeftWhiteFill.color.g, LeftWhiteFill.color.b, value);
		RightWhiteFill.color = new Color(RightWhiteFill.color.r, RightWhiteFill.color.g, RightWhiteFill.color.b, value);
		ExperienceBarWhiteFill.color = new Color(ExperienceBarWhiteFill.color.r, ExperienceBarWhiteFill.color.g, ExperienceBarWhiteFill.color.b, value);
	}

	private void OnRewardFillComplete() {
		// Hides the overlays and restores full alpha, so the next flash starts opaque.
		LeftWhiteFill.gameObject.SetActive(false);
		RightWhiteFill.gameObject.SetActive(false);
		ExperienceBarWhiteFill.gameObject.SetActive(false);
		LeftWhiteFill.color = new Color(LeftWhiteFill.color.r, LeftWhiteFill.color.g, LeftWhiteFill.color.b, 1);
		RightWhiteFill.color = new Color(RightWhiteFill.color.r, RightWhiteFill.color.g, RightWhiteFill.color.b, 1);
		ExperienceBarWhiteFill.color = new Color(ExperienceBarWhiteFill.color.r, ExperienceBarWhiteFill.color.g, ExperienceBarWhiteFill.color.b, 1);

		m_animatingRewardFill = false;
	}

	private void OnRewardAnimationComplete() {
		// Starts the wait that Update measures before it reports completion.
		m_analysisComplete = true;
		m_analysisEndingTime = Time.time;
	}
	
	private void UpdateRewardSprites() {
		// The left icon shows the current level's reward and the right the next level's; any other
		// reward type leaves the sprite unchanged.
		if (PlayerData.GetRewardByStarLevel(m_starLevel) == RewardType.FORTUNA) {
			leftReward.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_FORTUNA);
		} else if (PlayerData.GetRewardByStarLevel(m_starLevel) == RewardType.SUPER_FORTUNA) {
			leftReward.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_SUPER_FORTUNA);
		}
		
		if (PlayerData.GetRewardByStarLevel(m_starLevel + 1) == RewardType.FORTUNA) {
			rightReward.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_FORTUNA);
		} else if (PlayerData.GetRewardByStarLevel(m_starLevel + 1) == RewardType.SUPER_FORTUNA) {
			rightReward.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_SUPER_FORTUNA);
		}
	}

	private void UpdateWheelNotification() {
		// The badge, which is the text's parent object, shows only when the player holds coins of
		// either kind, and it displays their sum.
		int totalCoins = DataManager.Instance.PlayerData.fortunaCoins + DataManager.Instance.PlayerData.superFortunaCoins;
		if (totalCoins > 0) {
			WheelNotificationText.transform.parent.gameObject.SetActive(true);
			WheelNotificationText.text = totalCoins.ToString();
		} else {
			WheelNotificationText.transform.parent.gameObject.SetActive(false);
		}
	}
}
