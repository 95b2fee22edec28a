/*
 * Connects the analysis view and model to the other screens. Every collaborator comes in through
 * the setters and must be set before Show or any handler runs. Show has the model collect the base
 * reward and primes the view's animations, then starts the fortuna tutorial if it is unfinished,
 * shows an interstitial when ads are on, or shows the view directly. The collect and double paths
 * end in OnRewardComputed, which re-primes the view and starts its reward animation; the view then
 * calls OnAnalysisComplete, which shows the reward toasts and swaps the button sets. The class
 * also listens for the remove-ads purchase result.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class AnalysisController : IPurchaseListener {

	public enum Mode {
		NEW_PUZZLE,
		REPLAYED_PUZZLE
	}

	private GameController m_gameController;
	private Analysis m_analysisView;
	private AnalysisModel m_analysisModel;
	private RewardToastController m_rewardController;
	private DialogController m_dialogController;
	private WheelOfFortuneController m_wheelOfFortuneController;
	private ShopController m_shopController;

	public void SetGameController(GameController controller) {
		m_gameController = controller;
	}

	public void SetAnalysisView(Analysis view) {
		m_analysisView = view;
	}

	public void SetAnalysisModel(AnalysisModel model) {
		m_analysisModel = model;
	}

	public void SetRewardToastController(RewardToastController controller) {
		m_rewardController = controller;
	}

	public void SetDialogController(DialogController controller) {
		m_dialogController = controller;
	}

	public void SetWheelOfFortuneController(WheelOfFortuneController controller) {
		m_wheelOfFortuneController = controller;
	}

	public void SetShopController(ShopController controller) {
		m_shopController = controller;
	}

	public void Show() {
		m_analysisModel.CollectReward(false);
		m_analysisView.PrepareAnimations(m_analysisModel.AnalysisResult);
		// The tutorial branch does not show the view; OnFortunaTutorialComplete does.
		if (!DataManager.Instance.PlayerData.fortunaTutorialCompleted) {
			m_analysisModel.CheckTutorialStep();
		} else {
			//Show Interstital
			if(!DataManager.Instance.PlayerData.noAds) {
				// The view appears only once the ad calls back through InterstitialAction.
				AdManager.Instance.InterstitialAction = m_analysisView.Show;
				AdManager.Instance.ShowInterstitial();
			} else {
				m_analysisView.Show();
			}
		}
	}
	
	public void OnAnalysisComplete() {
		// The view calls this after its post-animation delay, or directly for an unimproved
		// replay.
		m_rewardController.Show(m_analysisModel.AnalysisResult.rewards);
		m_analysisView.SwitchButtonSets();
	}

	public void OnWheelOfFortuneTouched() {
		// Controls stay disabled while the wheel is open, and the view's UpdateAndEnable is its
		// return callback.
		m_analysisView.DisableNavigationControls();
		m_analysisView.DisableRemoveAdsButton();
		m_wheelOfFortuneController.Show(m_analysisView.UpdateAndEnable);
		// GetInt returns 0 when the key is missing, so nothing is logged until the toggle is
		// stored as 1.
		if (PlayerPrefs.GetInt(GameConstants.PRIVACY_ANALYTICS_TOGGLE) == 1) {			
			Fabric.Answers.Answers.LogContentView("Wheel of Fortune (Analysis)");
		}
	}

	public void OnShopButtonTouched() {
		m_analysisView.DisableNavigationControls();
		m_analysisView.DisableRemoveAdsButton();
		m_shopController.Show(m_analysisView.UpdateAndEnable, OfferType.NONE, true);
		if (PlayerPrefs.GetInt(GameConstants.PRIVACY_ANALYTICS_TOGGLE) == 1) {			
			Fabric.Answers.Answers.LogContentView("Shop (Analysis)");
		}
	}

	public void OnRemoveAdsClicked() {
		// Passes this controller as the listener, so the result arrives in OnPurchaseSuccessful or
		// OnPurchaseFailed.
		PurchaseManager.Instance.PurchaseItem(EasyMobile.EM_IAPConstants.Product_No_Ads, this);
	}

	public void OnCollectTouched() {
		m_analysisView.DisableNavigationControls();
		// Collecting goes straight to the single-reward animation with no ad.
		OnRewardComputed(false);
	}

	public void OnDoubleTouched() {
		m_analysisView.DisableNavigationControls();
		
		// The first delegate plays a sound and asks the model to collect a doubled reward; the
		// second is the view's EnableAll, which restores the buttons disabled above.
		m_dialogController.ShowAdOptions(AdOptionsController.AdOptionsMode.DOUBLE_XP, delegate {
			AudioManager.instance.Play("DoubleButton");
			m_analysisModel.CollectReward(true);
		}, m_analysisView.EnableAll);

		if (PlayerPrefs.GetInt(GameConstants.PRIVACY_ANALYTICS_TOGGLE) == 1) {			
			Fabric.Answers.Answers.LogContentView("Double XP");
		}
	}

	public void OnMenuTouched() {
		// Closing first resets the stars and deactivates the view, then the menu takes over.
		m_analysisView.Close();
		m_gameController.ShowMenu();
	}

	public void OnAgainTouched() {
		m_analysisView.Close();
		//Start the same puzzle again
		m_gameController.StartPuzzle(true, Difficulty.NONE);
	}

	public void OnNextTouched() {
		m_analysisView.Close();
		//Start random new puzzle
		m_gameController.StartPuzzle(false, Difficulty.NONE);
	}

	public void SetMode(Mode mode) {
		// Maps the mode onto the model's boolean replay flag.
		switch(mode) {
		case Mode.NEW_PUZZLE:
			m_analysisModel.SetReplayedMode(false);
			break;
		case Mode.REPLAYED_PUZZLE:	
			m_analysisModel.SetReplayedMode(true);
			break;
		}
	}

	public void ShowTutorialStep(TutorialStep step) {
		// Each known step opens a dialog whose completion sends the matching event back to the
		// model; any other step only logs a warning.
		switch(step) {
		case TutorialStep.FORTUNA_DUST_EXPLANATION:
			m_dialogController.ShowTutorialDialog(step, delegate {
				m_analysisModel.SendTutorialEvent(TutorialEvent.FORTUNA_DUST_EXPLANATION_COMPLETED);
			}, GameConstants.TUTORIAL_DIALOG_FADE_IN_OUT_TIME);
			break;
		case TutorialStep.FORTUNA_PROGRESS_EXPLANATION:
			m_dialogController.ShowTutorialDialog(step, delegate {
				m_analysisModel.SendTutorialEvent(TutorialEvent.FORTUNA_PROGRESS_EXPLANATION_COMPLETE);
			}, GameConstants.TUTORIAL_DIALOG_FADE_IN_OUT_TIME);
			break;
		default:
			Debug.LogWarning("Tutorialstep: " + step + " could not be found!");
			break;
		}
	}
	
	public void OnFortunaTutorialComplete() {
		// Shows the view without the interstitial that Show uses.
		m_analysisView.Show();
		if (PlayerPrefs.GetInt(GameConstants.PRIVACY_ANALYTICS_TOGGLE) == 1) {			
			Fabric.Answers.Answers.LogCustom("Fortuna tutorial complete");
		}
	}

	public void OnRewardComputed(bool doubleRewards) {
		// Re-primes the view from the model's current result first, so the thresholds and start XP
		// match that moment.
		m_analysisView.DisableNavigationControls();
		m_analysisView.PrepareAnimations(m_analysisModel.AnalysisResult);
		m_analysisView.CollectReward(doubleRewards);
	}

	public void OnPurchaseSuccessful() {
		AudioManager.instance.Play("Purchase");

		// Rechecks the noAds flag, and the view hides the remove-ads button if it is set.
		m_analysisView.CheckAdsStatus();
	}

	public void OnPurchaseFailed(PurchaseMessage msg) {

	}
}
