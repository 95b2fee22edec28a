/*
 * Drives the player panel screen: it passes the PlayerPanel view's button presses to the shop,
 * wheel of fortune, dialog and game controllers, and runs a privacy consent dialog whose choices
 * it stores in PlayerPrefs. Collaborators are injected through setters. Show must run before the
 * privacy button is used, because its first call builds the consent dialog. While the panel
 * tutorial is unfinished, Show hands control to PlayerPanelModel, which picks the current step and
 * calls ShowTutorialStep back; tutorial dialogs, unlock presses and purchases report progress
 * through the model's SendTutorialEvent. Fabric analytics calls are made only when the stored
 * analytics toggle equals 1.
 */
using System.Collections.Generic;
using UnityEngine;

using I2.Loc;

/// <summary>
/// Implements IPurchaseListener so it can be passed to PurchaseManager as the listener for coin
/// purchases of difficulty unlocks; OnPurchaseSuccessful and OnPurchaseFailed handle the two
/// outcomes.
/// </summary>
public class PlayerPanelController : IPurchaseListener
{
    private GameController m_gameController;
    private PlayerPanel m_playerPanelView;
    private PlayerPanelModel m_playerPanelModel;

    private WheelOfFortuneController m_wheelOfFortuneController;
    private ShopController m_shopController;
    private DialogController m_dialogController;

    /// <summary>
    /// The constructor leaves every collaborator null, so all setters below must be called before
    /// Show or any event handler, since these use the fields directly.
    /// </summary>
    public PlayerPanelController() { }

    public void SetGameController(GameController gameController)
    {
        m_gameController = gameController;
    }

    public void SetWheelOfFortuneController(WheelOfFortuneController controller)
    {
        m_wheelOfFortuneController = controller;
    }

    public void SetShopController(ShopController controller)
    {
        m_shopController = controller;
    }

    public void SetDialogController(DialogController controller)
    {
        m_dialogController = controller;
    }

    public void SetPlayerPanelView(PlayerPanel view)
    {
        m_playerPanelView = view;
    }

    public void SetPlayerPanelModel(PlayerPanelModel model)
    {
        m_playerPanelModel = model;
    }

    /// <summary>
    /// Setup runs only on the first call for each instance: a login event is logged if analytics
    /// consent is stored, then the consent dialog is built; later calls skip both.
    /// PlayerPrefs.GetInt returns 0 for a missing key, so a player who never answered the consent
    /// dialog counts as having analytics off.
    /// </summary>
    public void Show()
    {
        if (!m_analyticsInitialized)
        {
            if (PlayerPrefs.GetInt(GameConstants.PRIVACY_ANALYTICS_TOGGLE) == 1)
            {
                // The attribute dictionary is created only here, so if analytics were off on the
                // first Show it stays null for this controller's lifetime, and OnStartClicked then
                // passes null as its custom attributes.
                m_analyticsCustomAttributes = new Dictionary<string, object>();
                m_analyticsCustomAttributes.Add("User Name", DataManager.Instance.PlayerData.userName);
                m_analyticsCustomAttributes.Add("User ID", DataManager.Instance.PlayerData.id);

                Fabric.Answers.Answers.LogLogin("Automatic Login - Google Play", null, m_analyticsCustomAttributes);
            }

            BuildConsentDialog();
            m_analyticsInitialized = true;
        }
        // The view is not shown while the panel tutorial is unfinished; instead the model grants
        // the tutorial rewards if they were never received, resumes at the saved step and calls
        // ShowTutorialStep.
        if (!DataManager.Instance.PlayerData.tutorialPlayerPanelCompleted)
        {
            m_playerPanelModel.ComputeTutorial();
        }
        else
        {
            m_playerPanelView.Show();
            // The first argument is true when any consent is missing; the second is the combined
            // coin count, for example 30 fortunaCoins plus 5 superFortunaCoins gives 35.
            m_playerPanelView.UpdateNotifications(!ExtensionClasses.FullConsentGiven(), DataManager.Instance.PlayerData.fortunaCoins + DataManager.Instance.PlayerData.superFortunaCoins);

        }
    }

    #region Consent
        /// <summary>
        /// Built once by BuildConsentDialog during the first Show and reused for every later
        /// privacy prompt.
        /// </summary>
        private EasyMobile.ConsentDialog m_consentDialog;
        private EasyMobile.ConsentDialog.Toggle m_advertisementToggle;
        private EasyMobile.ConsentDialog.Toggle m_analyticsToggle;
        private EasyMobile.ConsentDialog.Toggle m_marketingToggle;
        private EasyMobile.ConsentDialog.Button m_acceptButton;

        /// <summary>
        /// Toggle results from the last completed consent dialog, keyed by the GameConstants toggle
        /// ids.
        /// </summary>
        private Dictionary<string, bool> m_toggleValues;

        /// <summary>
        /// Last confirmed consent choices. They start false, and ConsentDismissHandler writes them
        /// back into the toggles when the dialog is dismissed without completing.
        /// </summary>
        private bool m_advertising;
        private bool m_analytics;
        private bool m_marketing;

        private Dictionary<string, object> m_analyticsCustomAttributes;
        /// <summary>
        /// Set by the first Show, so the login event and the dialog build happen once per
        /// controller instance.
        /// </summary>
        private bool m_analyticsInitialized;
    #endregion

    #region Player Panel Events

    public void ClosePlayerPanel()
    {
        m_playerPanelView.Close();
    }

    public void OnShopButtonTouched()
    {
        // Controls stay disabled while the shop is open; UpdatePlayerPanel is the shop's close
        // callback, which re-enables them and refreshes the notifications.
        m_playerPanelView.DisableAllControls();
        m_shopController.Show(new System.Action(UpdatePlayerPanel), OfferType.NONE, true);

        if (PlayerPrefs.GetInt(GameConstants.PRIVACY_ANALYTICS_TOGGLE) == 1)
            Fabric.Answers.Answers.LogContentView("Shop (Player Panel)", null, null, null);
    }

    public void OnAddButtonTouched(OfferType offerType)
    {
        m_playerPanelView.DisableAllControls();
        // Same flow as the shop button, except the shop opens on the given offer type and no
        // analytics event is logged.
        m_shopController.Show(new System.Action(UpdatePlayerPanel), offerType, true);
    }

    public void OnPrivacyTouched()
    {
        m_playerPanelView.DisableAllControls();
        // The toggles are reset from PlayerPrefs before showing, so the dialog opens on the saved
        // choices; a missing key reads as 0 and shows as off.
        m_consentDialog.FindToggleWithId(GameConstants.PRIVACY_ADVERTISING_TOGGLE).IsOn = PlayerPrefs.GetInt(GameConstants.PRIVACY_ADVERTISING_TOGGLE) == 1;
        m_consentDialog.FindToggleWithId(GameConstants.PRIVACY_ANALYTICS_TOGGLE).IsOn = PlayerPrefs.GetInt(GameConstants.PRIVACY_ANALYTICS_TOGGLE) == 1;
        m_consentDialog.FindToggleWithId(GameConstants.PRIVACY_MARKETING_TOGGLE).IsOn = PlayerPrefs.GetInt(GameConstants.PRIVACY_MARKETING_TOGGLE) == 1;

        m_consentDialog.Show(true);
        // Handlers are added on every open, and whichever answer comes removes both.
        m_consentDialog.Completed += ConsentCompleteHandler;
        m_consentDialog.Dismissed += ConsentDismissHandler;
    }

    private void ConsentDismissHandler(EasyMobile.ConsentDialog dialog)
    {
        // Dismissing discards the player's edits: the toggles go back to the values from the last
        // completion. Both handlers are then removed so the next OnPrivacyTouched does not stack a
        // second subscription, and panel controls return.
        m_consentDialog.FindToggleWithId(GameConstants.PRIVACY_ADVERTISING_TOGGLE).IsOn = m_advertising;
        m_consentDialog.FindToggleWithId(GameConstants.PRIVACY_ANALYTICS_TOGGLE).IsOn = m_analytics;
        m_consentDialog.FindToggleWithId(GameConstants.PRIVACY_MARKETING_TOGGLE).IsOn = m_marketing;

        m_consentDialog.Dismissed -= ConsentDismissHandler;
        m_consentDialog.Completed -= ConsentCompleteHandler;
        m_playerPanelView.EnableAllControls();
    }

    private void ConsentCompleteHandler(EasyMobile.ConsentDialog dialog, EasyMobile.ConsentDialog.CompletedResults results)
    {
        m_toggleValues = results.toggleValues;
        // Handle response
        try {
            // TryGetValue writes false into the field when an id is absent, so a missing toggle
            // counts as declined. If the results dictionary is null, the first lookup throws
            // before assigning anything; the catch logs it, and all three fields keep their
            // previous values.
            m_toggleValues.TryGetValue(GameConstants.PRIVACY_ADVERTISING_TOGGLE, out m_advertising);
            m_toggleValues.TryGetValue(GameConstants.PRIVACY_ANALYTICS_TOGGLE, out m_analytics);
            m_toggleValues.TryGetValue(GameConstants.PRIVACY_MARKETING_TOGGLE, out m_marketing);
        }
        catch(System.Exception e)
        {
            Debug.Log("JD: could not get value, failed with error: " + e);
        }

        // The advertising choice is forwarded to EasyMobile before the three choices are
        // persisted.
        if (m_advertising)
        {
            EasyMobile.Advertising.GrantDataPrivacyConsent();
        }
        else
        {
            EasyMobile.Advertising.RevokeDataPrivacyConsent();
        }

        // Stored as 1 or 0; this class reads the analytics key with == 1 to gate each Fabric call,
        // so a new choice takes effect on the next event.
        PlayerPrefs.SetInt(GameConstants.PRIVACY_ADVERTISING_TOGGLE, m_advertising? 1 : 0);
        PlayerPrefs.SetInt(GameConstants.PRIVACY_ANALYTICS_TOGGLE, m_analytics ? 1 : 0);
        PlayerPrefs.SetInt(GameConstants.PRIVACY_MARKETING_TOGGLE, m_marketing ? 1 : 0);

        // Both handlers are removed, as on the dismiss path, so each OnPrivacyTouched adds exactly
        // one pair.
        m_consentDialog.Completed -= ConsentCompleteHandler;
        m_consentDialog.Dismissed -= ConsentDismissHandler;

        // Both branches show a single-button dialog whose OK re-enables panel controls; only the
        // message differs, depending on whether full consent is now given.
        if (ExtensionClasses.FullConsentGiven())
        {
            m_dialogController.ShowYesNoDialog(DialogController.DialogType.YES_ONLY, 
                LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_CONSENT_UPDATE_WARNING_DOUBLE_XP),
                null, string.Empty, new System.Action(m_playerPanelView.EnableAllControls), LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_OKAY_BUTTON));
        }
        else
        {
            m_dialogController.ShowYesNoDialog(DialogController.DialogType.YES_ONLY,
                LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_CONSENT_UPDATE_WARNING_NO_DOUBLE_XP),
                null, string.Empty, new System.Action(m_playerPanelView.EnableAllControls), LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_OKAY_BUTTON));
        }
        // The notifications refresh at once with the new consent state, while the confirmation
        // dialog is still open.
        m_playerPanelView.UpdateNotifications(!ExtensionClasses.FullConsentGiven(), DataManager.Instance.PlayerData.fortunaCoins + DataManager.Instance.PlayerData.superFortunaCoins);
    }

    public void OnUnlockTouched(Difficulty difficulty)
    {
        m_playerPanelView.DisableAllControls();

        // Each case shows a buy dialog for the matching unlock offer at the default amount.
        // Cancelling re-enables controls; confirming buys with coins and passes this controller as
        // the purchase listener. Only NOVICE also reports a tutorial event.
        switch (difficulty)
        {
            case Difficulty.NOVICE:

                m_dialogController.ShowBuyDialog(
                    OfferType.UNLOCK_NOVICE,
                    ShopConstants.SHOP_AMOUNT_DEFAULT,
                    ShopConstants.UNLOCK_NOVICE,
                    new System.Action(m_playerPanelView.EnableAllControls),
                    delegate
                    {
                        PurchaseManager.Instance.PurchaseItemWithCoins(
                            OfferType.UNLOCK_NOVICE, 
                            ShopConstants.SHOP_AMOUNT_DEFAULT,
                            ShopConstants.UNLOCK_NOVICE,
                            this);
                    });

                // The model advances one tutorial step for any event other than DIFFICULTY_STARTED
                // while the tutorial is unfinished, and ignores events once it is finished.
                m_playerPanelModel.SendTutorialEvent(TutorialEvent.DIFFULTY_UNLOCK_PRESSED);
                break;
            case Difficulty.EXPERT:

                m_dialogController.ShowBuyDialog(
                    OfferType.UNLOCK_EXPERT,
                    ShopConstants.SHOP_AMOUNT_DEFAULT,
                    ShopConstants.UNLOCK_EXPERT,
                    new System.Action(m_playerPanelView.EnableAllControls),
                    delegate
                    {
                        PurchaseManager.Instance.PurchaseItemWithCoins(
                            OfferType.UNLOCK_EXPERT,
                            ShopConstants.SHOP_AMOUNT_DEFAULT,
                            ShopConstants.UNLOCK_EXPERT,
                            this);
                    });

                break;
            case Difficulty.MASTER:

                m_dialogController.ShowBuyDialog(
                    OfferType.UNLOCK_MASTER,
                    ShopConstants.SHOP_AMOUNT_DEFAULT,
                    ShopConstants.UNLOCK_MASTER,
                    new System.Action(m_playerPanelView.EnableAllControls),
                    delegate
                    {
                        PurchaseManager.Instance.PurchaseItemWithCoins(
                            OfferType.UNLOCK_MASTER,
                            ShopConstants.SHOP_AMOUNT_DEFAULT,
                            ShopConstants.UNLOCK_MASTER,
                            this);
                    });

                break;
            case Difficulty.LEGEND:

                m_dialogController.ShowBuyDialog(
                    OfferType.UNLOCK_LEGEND,
                    ShopConstants.SHOP_AMOUNT_DEFAULT,
                    ShopConstants.UNLOCK_LEGEND,
                    new System.Action(m_playerPanelView.EnableAllControls),
                    delegate
                    {
                        PurchaseManager.Instance.PurchaseItemWithCoins(
                            OfferType.UNLOCK_LEGEND,
                            ShopConstants.SHOP_AMOUNT_DEFAULT,
                            ShopConstants.UNLOCK_LEGEND,
                            this);
                    });

                break;
            case Difficulty.DIVINITY:

                m_dialogController.ShowBuyDialog(
                    OfferType.UNLOCK_DIVINITY,
                    ShopConstants.SHOP_AMOUNT_DEFAULT,
                    ShopConstants.UNLOCK_DIVINITY,
                    new System.Action(m_playerPanelView.EnableAllControls),
                    delegate
                    {
                        PurchaseManager.Instance.PurchaseItemWithCoins(
                            OfferType.UNLOCK_DIVINITY,
                            ShopConstants.SHOP_AMOUNT_DEFAULT,
                            ShopConstants.UNLOCK_DIVINITY,
                            this);
                    });

                break;
        }
    }

    public void OnPurchaseSuccessful()
    {
        AudioManager.instance.Play("Purchase");
        AudioManager.instance.Play("Unlock");

        // During the tutorial, controls are left to the tutorial flow and the model moves to the
        // next step instead; afterwards they are simply re-enabled. The puzzle portals are
        // refreshed in both cases so the new unlock appears.
        if (!DataManager.Instance.PlayerData.tutorialPlayerPanelCompleted)
        {
            m_playerPanelModel.SendTutorialEvent(TutorialEvent.DIFFICULTY_UNLOCK_PURCHASED);
        }
        else
        {
            m_playerPanelView.EnableAllControls();
        }

        m_playerPanelView.UpdatePuzzlePortals();
    }

    public void OnPurchaseFailed(PurchaseMessage msg)
    {
        switch (msg)
        {
            case PurchaseMessage.FAIL_INSUFFICIENT_FUNDS:
                // After the player confirms this notice, the shop opens on the coins offer, and
                // closing the shop re-enables panel controls.
                m_dialogController.ShowYesNoDialog(DialogController.DialogType.YES_ONLY, LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_PURCHASE_FAILED_INSUFFICIENT_FUNDS),
                    null, string.Empty,
                    new System.Action(delegate {
                        m_shopController.Show(new System.Action(m_playerPanelView.EnableAllControls), OfferType.COINS, true);
                    }), 
                    LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_OKAY_BUTTON));
                break;
            case PurchaseMessage.FAIL_NO_INTERNET:
                m_dialogController.ShowYesNoDialog(DialogController.DialogType.YES_ONLY, LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_PURCHASE_FAILED_NO_INTERNET),
                    null, string.Empty, new System.Action(m_playerPanelView.EnableAllControls), LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_OKAY_BUTTON));
                break;
        }
    }

    public void OnWheelOfFortuneClicked()
    {
        // The log is written before the wheel opens; as with the shop, UpdatePlayerPanel runs when
        // the wheel closes.
        if (PlayerPrefs.GetInt(GameConstants.PRIVACY_ANALYTICS_TOGGLE) == 1)
            Fabric.Answers.Answers.LogContentView("Wheel of Fortune (Player Panel)", null, null, null);
        m_playerPanelView.DisableAllControls();
        m_wheelOfFortuneController.Show(new WheelOfFortuneController.CloseAction(UpdatePlayerPanel));
    }

    public void OnDailyVoucherClicked()
    {
        Debug.Log("JD: player opened daily voucher gift!");
    }

    public void OnStartClicked(Difficulty difficulty)
    {
        // The difficulty's enum name is used as the level name.
        if (PlayerPrefs.GetInt(GameConstants.PRIVACY_ANALYTICS_TOGGLE) == 1)
            Fabric.Answers.Answers.LogLevelStart(difficulty.ToString(), m_analyticsCustomAttributes);

        // Sent every time. While the tutorial is unfinished the model treats this event specially:
        // it marks the tutorial complete, saves, and calls FinishTutorial before the puzzle
        // starts.
        m_playerPanelModel.SendTutorialEvent(TutorialEvent.DIFFICULTY_STARTED);
        m_gameController.StartPuzzle(false, difficulty);
    }

    #endregion

    #region Tutorial

    public void ShowTutorialStep(TutorialStep tutorialStep)
    {
        // The two explanation steps and the upgrade step appear as fading dialogs. Closing the
        // first two sends PANEL_TUTORIAL_STEP_COMPLETED and the upgrade one sends
        // PANEL_TUTORIAL_CATEGORY_COMPLETED, but the model advances one step for either; so after
        // the upgrade dialog the next step is PANEL_UNLOCK_DIFFICULTY, which the view shows.
        if (tutorialStep == TutorialStep.PANEL_UNLOCK_EXPLANATION || tutorialStep == TutorialStep.PANEL_DIFFICULTY_EXPLANATION)
        {
            m_dialogController.ShowTutorialDialog(tutorialStep, new System.Action(delegate 
            {
                m_playerPanelModel.SendTutorialEvent(TutorialEvent.PANEL_TUTORIAL_STEP_COMPLETED);
            }), GameConstants.TUTORIAL_DIALOG_FADE_IN_OUT_TIME);
        }
        else if (tutorialStep == TutorialStep.PANEL_UPGRADE_EXPLANATION)
        {
            m_dialogController.ShowTutorialDialog(tutorialStep, new System.Action(delegate
            {
                m_playerPanelModel.SendTutorialEvent(TutorialEvent.PANEL_TUTORIAL_CATEGORY_COMPLETED);
            }), GameConstants.TUTORIAL_DIALOG_FADE_IN_OUT_TIME);
        }
        else
        {
            m_playerPanelView.ShowTutorialStep(tutorialStep);
        }
    }

    public void FinishTutorial()
    {
        m_playerPanelView.FinishTutorial();

        // Logged only once the view has finished its tutorial display, and only with analytics
        // consent.
        if (PlayerPrefs.GetInt(GameConstants.PRIVACY_ANALYTICS_TOGGLE) == 1)
            Fabric.Answers.Answers.LogCustom("Finished Basic Tutorial", null);
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Shared close callback for the shop and the wheel; it re-reads the coin totals so that
    /// changes made on those screens show at once.
    /// </summary>
    private void UpdatePlayerPanel()
    {
        m_playerPanelView.EnableAllControls();
        m_playerPanelView.UpdateNotifications(!ExtensionClasses.FullConsentGiven(), DataManager.Instance.PlayerData.fortunaCoins + DataManager.Instance.PlayerData.superFortunaCoins);
    }

    private void BuildConsentDialog()
    {
        // Starts from EasyMobile's default consent dialog and localizes its title, content, three
        // toggles and accept button. The ids looked up below must match the ids defined in that
        // dialog, because the returned toggles and button are used directly.
        m_consentDialog = EasyMobile.Privacy.GetDefaultConsentDialog();
        m_consentDialog.Title = LocalizationManager.GetTranslation(LocalizationKeys.CONSENT_DIALOG_TITLE);
        m_consentDialog.Content = LocalizationManager.GetTranslation(LocalizationKeys.CONSENT_DIALOG_CONTENT);

        // Advertising toggle
        m_advertisementToggle = m_consentDialog.FindToggleWithId(GameConstants.PRIVACY_ADVERTISING_TOGGLE);
        m_advertisementToggle.Title = LocalizationManager.GetTranslation(LocalizationKeys.CONSENT_DIALOG_ADVERTISEMENT_TITLE);
        m_advertisementToggle.OnDescription = LocalizationManager.GetTranslation(LocalizationKeys.CONSENT_DIALOG_ADVERTISEMENT_TOGGLE_ON);
        m_advertisementToggle.OffDescription = LocalizationManager.GetTranslation(LocalizationKeys.CONSENT_DIALOG_ADVERTISEMENT_TOGGLE_OFF);

        // Analytics toggle
        m_analyticsToggle = m_consentDialog.FindToggleWithId(GameConstants.PRIVACY_ANALYTICS_TOGGLE);
        m_analyticsToggle.Title = LocalizationManager.GetTranslation(LocalizationKeys.CONSENT_DIALOG_ANALYTICS_TITLE);
        m_analyticsToggle.OnDescription = LocalizationManager.GetTranslation(LocalizationKeys.CONSENT_DIALOG_ANALYTICS_TOGGLE_ON);
        m_analyticsToggle.OffDescription = LocalizationManager.GetTranslation(LocalizationKeys.CONSENT_DIALOG_ANALYTICS_TOGGLE_OFF);

        // Marketing toggle
        m_marketingToggle = m_consentDialog.FindToggleWithId(GameConstants.PRIVACY_MARKETING_TOGGLE);
        m_marketingToggle.Title = LocalizationManager.GetTranslation(LocalizationKeys.CONSENT_DIALOG_MARKETING_TITLE);
        m_marketingToggle.OnDescription = LocalizationManager.GetTranslation(LocalizationKeys.CONSENT_DIALOG_MARKETING_TOGGLE_ON);
        m_marketingToggle.OffDescription = LocalizationManager.GetTranslation(LocalizationKeys.CONSENT_DIALOG_MARKETING_TOGGLE_OFF);

        // Accept button
        m_acceptButton = m_consentDialog.FindButtonWithId(GameConstants.PRIVACY_ACCEPT_BUTTON);
        m_acceptButton.Title = LocalizationManager.GetTranslation(LocalizationKeys.CONSENT_DIALOG_ACCEPT);
    }

    #endregion
}
