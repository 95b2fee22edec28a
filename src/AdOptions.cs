/*
 * Runs a dialog that offers one reward three ways: paying coins, watching a rewarded ad, or
 * visiting the shop. Show picks which option rows are visible, sizes the window to fit them and
 * fades the dialog in, with controls kept off until the fade-in completes. Ad readiness and store
 * initialization are polled from Update until each reports ready. Button presses go to the
 * AdOptionsController set through SetAdOptionsController, which must be assigned before the first
 * Show. Once the fade-out ends, that controller is told the dialog has closed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using EasyMobile;
using I2.Loc;

public class AdOptions : TouchComponent, IFadeable {

	/// <summary>
	/// Chooses which option rows Show activates. The watch-ad row is shown in every mode; DEFAULT
	/// and AD_AND_GOLD_ONLY add the coin row, and AD_AND_SHOP_ONLY adds the shop row.
	/// </summary>
	public enum LayoutMode {
		DEFAULT,
		AD_AND_SHOP_ONLY,
		AD_AND_GOLD_ONLY
	}

	public CanvasGroup CanvasGroup;
	public RectTransform WindowRectTransform;
	public ParticleSystem WatchAdSpinner;
	public TextMeshProUGUI TitleText;
	public TextMeshProUGUI FundsText;
	public TextMeshProUGUI PriceInCoinsText;
	public TextMeshProUGUI WatchAdDescriptionText;
	public RectTransform GoldOptionRectTransform;
	public RectTransform WatchAdOptionRectTransform;
	public RectTransform ShopOptionRectTransform;
	public TouchComponent BuyButtonCoins;
	public TouchComponent WatchAdButton;
	public TouchComponent VisitShopButton;

	private AdOptionsController m_adOptionsController;

	private VerticalLayoutGroup m_windowLayout;
	private RectTransform m_titleRectTransform;
	/// <summary>
	/// Window height in pixels, rebuilt from zero by SetWindowToFittingSize on each Show.
	/// </summary>
	private float m_windowHeight;

	/// <summary>
	/// Time.time when the last ad check began; while the flag below is set, Update calls
	/// CheckAdStatus again once AD_REFRESH_INTERVAL has passed since this time.
	/// </summary>
	private float m_startTimeToCheckAds;
	/// <summary>
	/// True while no rewarded ad is ready; it also keeps EnableControls from turning the watch
	/// button on.
	/// </summary>
	private bool m_checkingForAdsAvailability;
	private float m_startTimeToCheckForStore;
	private bool m_checkingForShopAvailability;

	private bool m_initialized;

	/// <summary>
	/// Each retry resets its own start time, so checks repeat once per interval until the ad or the
	/// store reports ready.
	/// </summary>
	private void Update() {
		if (m_checkingForAdsAvailability && Time.time - m_startTimeToCheckAds > GameConstants.AD_REFRESH_INTERVAL) {
			CheckAdStatus();
		}
		if (m_checkingForShopAvailability && Time.time - m_startTimeToCheckForStore > GameConstants.SHOP_AVAILABILITY_REFRESH_TIME) {
			CheckShopAvailability();
		}
	}

	public void SetAdOptionsController(AdOptionsController controller) {
		m_adOptionsController = controller;
	}

	/// <summary>
	/// Its body runs only on the first Show, so m_adOptionsController must already be set by then;
	/// a click on this component itself calls Close.
	/// </summary>
	private void InitializeIfNecessary() {
		if (!m_initialized) {
			SetOnClick(Close);
			BuyButtonCoins.SetOnClick(m_adOptionsController.OnBuyButtonCoinsTouched);
			WatchAdButton.SetOnClick(m_adOptionsController.OnWatchAdButtonTouched);
			VisitShopButton.SetOnClick(m_adOptionsController.OnVisitStoreButtonTouched);
			m_windowLayout = WindowRectTransform.GetComponent<VerticalLayoutGroup>();
			m_titleRectTransform = TitleText.GetComponent<RectTransform>();
			m_initialized = true;
		}
	}

	public void Show(LayoutMode mode, string titleText, int priceInCoins) {
		InitializeIfNecessary();
		// Controls stay off until OnFadeInComplete enables them, so nothing can be pressed
		// mid-fade.
		DisableControls();
		// All rows are reset first so rows from a previous mode don't stay visible.
		GoldOptionRectTransform.gameObject.SetActive(false);
		WatchAdOptionRectTransform.gameObject.SetActive(true);
		ShopOptionRectTransform.gameObject.SetActive(false);
		TitleText.text = titleText;
		FundsText.text = LocalizationManager.GetTermTranslation(LocalizationKeys.FUNDS) + ": " + DataManager.Instance.PlayerData.coins.ToString();
		PriceInCoinsText.text = LocalizationManager.GetTermTranslation(LocalizationKeys.PRICE) + ": " + priceInCoins.ToString();
		switch (mode) {
			case LayoutMode.DEFAULT: {
					GoldOptionRectTransform.gameObject.SetActive(true);
				}
				break;
			case LayoutMode.AD_AND_SHOP_ONLY: {
					ShopOptionRectTransform.gameObject.SetActive(true);
					m_windowHeight += ShopOptionRectTransform.sizeDelta.y;
					m_windowHeight += m_windowLayout.spacing;
				}
				break;
			case LayoutMode.AD_AND_GOLD_ONLY: {
					GoldOptionRectTransform.gameObject.SetActive(true);
					m_windowHeight += GoldOptionRectTransform.sizeDelta.y;
					m_windowHeight += m_windowLayout.spacing;
				}
				break;
		}
		// Recomputes the height from the rows now active. Example: coin and ad rows of 100 each,
		// spacing 10, padding 20 top and bottom, and a title of 60 give 100+10+100+10+20+20+60 =
		// 320.
		SetWindowToFittingSize();
		gameObject.SetActive(true);
		// Each check starts polling in Update if its service is not ready yet.
		CheckAdStatus();
		CheckShopAvailability();
		FadeIn();
	}

	private void SetWindowToFittingSize() {
		m_windowHeight = 0;
		if (GoldOptionRectTransform.gameObject.activeSelf) {
			m_windowHeight += GoldOptionRectTransform.sizeDelta.y;
			m_windowHeight += m_windowLayout.spacing;
		}
		if (WatchAdOptionRectTransform.gameObject.activeSelf) {
			m_windowHeight += WatchAdOptionRectTransform.sizeDelta.y;
			m_windowHeight += m_windowLayout.spacing;
		}
		if (ShopOptionRectTransform.gameObject.activeSelf) {
			m_windowHeight += ShopOptionRectTransform.sizeDelta.y;
			m_windowHeight += m_windowLayout.spacing;
		}
		m_windowHeight += m_windowLayout.padding.top;
		m_windowHeight += m_windowLayout.padding.bottom;
		m_windowHeight += m_titleRectTransform.sizeDelta.y;
		WindowRectTransform.sizeDelta = new Vector2(WindowRectTransform.sizeDelta.x, m_windowHeight);
	}

	public void CheckAdStatus() {
		// The watch button stays disabled until a rewarded ad is ready (in the editor at once),
		// and while the dialog's controls are off for a fade.
		WatchAdButton.Disable(true);
		m_checkingForAdsAvailability = true;
		WatchAdDescriptionText.text = LocalizationManager.GetTermTranslation(LocalizationKeys.AD_OPTIONS_DESCRIPTION_WATCH_AD_LOADING);
		m_startTimeToCheckAds = Time.time;
		WatchAdSpinner.gameObject.SetActive(true);
		if (AdManager.Instance.IsRewardedAdReady() || Application.isEditor) {
			m_checkingForAdsAvailability = false;
			WatchAdDescriptionText.text = LocalizationManager.GetTermTranslation(LocalizationKeys.AD_OPTIONS_DESCRIPTION_WATCH_AD_READY);
			if (!IsLocked()) {
				WatchAdButton.Enable();
			}
			WatchAdSpinner.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Called when the fade-in ends and after nested dialogs close; the watch button is left off
	/// while an ad is still loading.
	/// </summary>
	public void EnableControls() {
		Enable();
		BuyButtonCoins.Enable();
		if (!m_checkingForAdsAvailability) {
			WatchAdButton.Enable();
		}
		VisitShopButton.Enable();
	}

	public void DisableControls() {
		Disable(true);
		BuyButtonCoins.Disable(true);
		WatchAdButton.Disable(true);
		VisitShopButton.Disable(true);
	}

	/// <summary>
	/// The spinner is hidden and input is cut before fading, so no second press can act during the
	/// fade-out.
	/// </summary>
	public void Close() {
		WatchAdSpinner.gameObject.SetActive(false);
		DisableControls();
		FadeOut();
	}

	public void UpdateFunds() {
		FundsText.text = LocalizationManager.GetTermTranslation(LocalizationKeys.FUNDS) + ": " + DataManager.Instance.PlayerData.coins.ToString();
	}

	/// <summary>
	/// Polls like CheckAdStatus: the flag stays set, and Update retries every
	/// SHOP_AVAILABILITY_REFRESH_TIME, until the purchasing system reports initialized.
	/// </summary>
	private void CheckShopAvailability() {
		m_checkingForShopAvailability = true;
		m_startTimeToCheckForStore = Time.time;
		if (InAppPurchasing.IsInitialized()) {
			m_checkingForShopAvailability = false;
			string id = InAppPurchasing.GetIAPProductByName(EM_IAPConstants.Product_No_Ads).StoreSpecificIds[0].id;
			decimal price = InAppPurchasing.StoreController.products.WithStoreSpecificID(id).metadata.localizedPrice;
			string currencyCode = InAppPurchasing.StoreController.products.WithStoreSpecificID(id).metadata.isoCurrencyCode;
		}
	}

	/// <summary>
	/// iTween calls the update and completion handlers by their string names, so renaming
	/// OnFadeCallback, OnFadeInComplete or OnFadeOutComplete breaks the fade.
	/// </summary>
	public void FadeIn() {
		CanvasGroup.alpha = 0;
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", GameConstants.DIALOG_FADE_IN_OUT_TIME, "onupdate", "OnFadeCallback", "oncomplete", "OnFadeInComplete", "easetype", iTween.EaseType.easeOutQuad));
	}

	public void FadeOut() {
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", GameConstants.DIALOG_FADE_IN_OUT_TIME, "onupdate", "OnFadeCallback", "oncomplete", "OnFadeOutComplete", "easetype", iTween.EaseType.easeOutQuad));
	}

	void OnFadeCallback(float value) {
		CanvasGroup.alpha = value;
	}

	void OnFadeInComplete() {
		EnableControls();
	}

	/// <summary>
	/// The controller's close action runs only after the window has been hidden.
	/// </summary>
	void OnFadeOutComplete() {
		gameObject.SetActive(false);
		m_adOptionsController.OnCloseComplete();
	}
}
