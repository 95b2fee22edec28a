/*
 * Decides what the ad-options dialog offers for each reward type and what happens when it closes.
 * Show records the reward and close callbacks and maps the mode to a layout, a title and a coin
 * price. The dialog closes through its fade-out, which calls OnCloseComplete. Button handlers pick
 * the outcome by setting m_closeAction to the reward, to a shop visit, or back to the caller's
 * original action before closing. Coin purchases report back through the IPurchaseListener
 * methods.
 */
using UnityEngine;
using I2.Loc;

public class AdOptionsController : IPurchaseListener {

	public enum AdOptionsMode {
		HINT,
		DOUBLE_XP,
		FORTUNA_SPIN,
		SUPER_FORTUNA_SPIN
	}

	private AdOptions m_adOptionsView;
	private ShopController m_shopController;
	private DialogController m_dialogController;
	private System.Action m_rewardAction;
	private AdOptionsMode m_mode;
	/// <summary>
	/// The caller's close action, kept so it can be restored after a cancelled ad and handed to the
	/// shop as the shop's own close action.
	/// </summary>
	private System.Action m_originalCloseAction;
	/// <summary>
	/// Runs once the dialog has faded out; handlers overwrite it to choose the outcome.
	/// </summary>
	private System.Action m_closeAction;

	public void SetAdOptionsView(AdOptions view) {
		m_adOptionsView = view;
	}

	public void SetShopController(ShopController controller) {
		m_shopController = controller;
	}

	public void SetDialogController(DialogController controller) {
		m_dialogController = controller;
	}

	/// <summary>
	/// Spin modes pass int.MinValue as the price, since they show no coin option.
	/// </summary>
	public void Show(AdOptionsMode mode, System.Action rewardAction, System.Action closeAction) {
		m_rewardAction = rewardAction;
		m_closeAction = closeAction;
		m_originalCloseAction = closeAction;
		m_mode = mode;
		switch (mode) {
			case AdOptionsMode.HINT: {
					m_adOptionsView.Show(AdOptions.LayoutMode.AD_AND_GOLD_ONLY, LocalizationManager.GetTermTranslation(LocalizationKeys.AD_OPTIONS_TITLE_HINT), ShopConstants.HINT_PRICE);
				}
				break;
			case AdOptionsMode.DOUBLE_XP: {
					m_adOptionsView.Show(AdOptions.LayoutMode.AD_AND_GOLD_ONLY, LocalizationManager.GetTermTranslation(LocalizationKeys.AD_OPTIONS_TITLE_DOUBLE_XP), ShopConstants.DOUBLE_XP_PRICE);
				}
				break;
			case AdOptionsMode.FORTUNA_SPIN: {
					m_adOptionsView.Show(AdOptions.LayoutMode.AD_AND_SHOP_ONLY, LocalizationManager.GetTermTranslation(LocalizationKeys.AD_OPTIONS_TITLE_FORTUNA), int.MinValue);
				}
				break;
			case AdOptionsMode.SUPER_FORTUNA_SPIN: {
					m_adOptionsView.Show(AdOptions.LayoutMode.AD_AND_SHOP_ONLY, LocalizationManager.GetTermTranslation(LocalizationKeys.AD_OPTIONS_TITLE_SUPER_FORTUNA), int.MinValue);
				}
				break;
		}
	}

	public void OnCloseComplete() {
		if (m_closeAction != null) {
			m_closeAction();
		}
	}

	/// <summary>
	/// Only HINT and DOUBLE_XP sell for coins, matching the modes that show the coin row; the
	/// controller passes itself as the purchase listener.
	/// </summary>
	public void OnBuyButtonCoinsTouched() {
		m_adOptionsView.DisableControls();
		if (m_mode == AdOptionsMode.HINT) {
			PurchaseManager.Instance.PurchaseItemWithCoins(OfferType.HINT, ShopConstants.SHOP_AMOUNT_DEFAULT, ShopConstants.HINT_PRICE, this);
		}
		else if (m_mode == AdOptionsMode.DOUBLE_XP) {
			PurchaseManager.Instance.PurchaseItemWithCoins(OfferType.DOUBLE_XP, ShopConstants.SHOP_AMOUNT_DEFAULT, ShopConstants.DOUBLE_XP_PRICE, this);
		}
	}

	public void OnWatchAdButtonTouched() {
		// Set before the ad so that closing the dialog after the reward runs the reward action; in
		// the editor the reward is granted at once without an ad.
		m_closeAction = m_rewardAction;
		if (Application.isEditor) {
			m_adOptionsView.Close();
		}
		else {
			AdManager.Instance.RewardedAdAction = m_adOptionsView.Close;
			// On cancel, the watch button goes back to polling and the caller's own close action
			// is restored, so a later close grants nothing.
			AdManager.Instance.CancelAction = delegate {
				m_adOptionsView.CheckAdStatus();
				m_closeAction = m_originalCloseAction;
			};
			AdManager.Instance.ShowRewardedAd(m_mode);
		}
	}

	public void OnDetailsNoAdsButtonTouched() {
		// The dialog's OK callback turns the controls back on.
		m_adOptionsView.DisableControls();
		m_dialogController.ShowYesNoDialog(DialogController.DialogType.YES_ONLY, LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_DETAILS_NO_ADS), null, string.Empty, m_adOptionsView.EnableControls, LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_OKAY_BUTTON));
	}

	public void OnBuyNoAdsButtonTouched() {
		PurchaseManager.Instance.PurchaseItem(EasyMobile.EM_IAPConstants.Product_No_Ads, this);
	}

	public void OnVisitStoreButtonTouched() {
		// For spin modes the shop opens only after this dialog has faded out, and the caller's
		// original close action runs when the shop closes; other modes close with the current
		// action.
		if (m_mode == AdOptionsMode.FORTUNA_SPIN) {
			m_closeAction = delegate {
				m_shopController.Show(m_originalCloseAction, OfferType.FORTUNA, true);
			};
		}
		else if (m_mode == AdOptionsMode.SUPER_FORTUNA_SPIN) {
			m_closeAction = delegate {
				m_shopController.Show(m_originalCloseAction, OfferType.SUPER_FORTUNA, true);
			};
		}
		m_adOptionsView.Close();
	}

	public void OnPurchaseSuccessful() {
		AudioManager.instance.Play("Purchase");
		// Setting the reward action as the close action makes the fade-out grant the bought item.
		m_closeAction = m_rewardAction;
		m_adOptionsView.Close();
	}

	public void OnPurchaseFailed(PurchaseMessage msg) {
		switch (msg) {
			case PurchaseMessage.FAIL_INSUFFICIENT_FUNDS: {
					// After OK, the coin shop opens; when it closes, UpdateInfo re-enables the
					// dialog and shows the new coin total.
					m_dialogController.ShowYesNoDialog(DialogController.DialogType.YES_ONLY, LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_PURCHASE_FAILED_INSUFFICIENT_FUNDS), null, string.Empty, delegate {
						m_shopController.Show(UpdateInfo, OfferType.COINS, true);
					}, LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_OKAY_BUTTON));
				}
				break;
			case PurchaseMessage.FAIL_NO_INTERNET: {
					m_dialogController.ShowYesNoDialog(DialogController.DialogType.YES_ONLY, LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_PURCHASE_FAILED_NO_INTERNET), null, string.Empty, m_adOptionsView.EnableControls, LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_OKAY_BUTTON));
				}
				break;
		}
	}

	private void UpdateInfo() {
		m_adOptionsView.EnableControls();
		m_adOptionsView.UpdateFunds();
	}

}
