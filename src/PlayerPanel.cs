/*
 * Wires the panel's buttons to a PlayerPanelController and to audio mute toggles, fades the panel
 * in, and keeps puzzle portals and glowing lines in step with the difficulties the player has
 * unlocked. SetPlayerPanelController should be called before Start and before the first Show,
 * because Start subscribes controller methods and the one-time initialization hands the controller
 * to every portal. Show disables all controls while an iTween value tween drives the CanvasGroup
 * alpha from 0 to 1, then re-enables them when the tween completes. Tutorial steps reuse Show and
 * toggle a pointer effect, and UpdateNotifications sets the privacy and wheel badges.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class PlayerPanel : MonoBehaviour
{
    public TouchComponent shopButton;
    public TouchComponent wheelOfFortuneButton;
    public TouchComponent privacyButton;
    public TextMeshProUGUI privacyButtonText;
    public TextMeshProUGUI wheelOfFortuneButtonText;
    public TextMeshProUGUI shopButtonText;
    public SwitchButton musicButton;
    public SwitchButton soundButton;
    public GameObject PointerFX;
    public List<GameObject> GlowingLines;
    public List<PuzzlePortal> Portals;
    public TextMeshProUGUI PrivacyNotificationText;
    public TextMeshProUGUI WheelNotificationText;

    private PlayerPanelController m_playerPanelController;
    private CanvasGroup m_canvasGroup;
    private bool m_initialized = false;
    /// <summary>
    /// Cached from Portals.Count in InitializeIfNecessary and 0 until then, so enabling, disabling
    /// or updating portals before the first Show touches no portal.
    /// </summary>
    private int m_portalCount;

    private void Start()
    {
        shopButton.SetOnClick(m_playerPanelController.OnShopButtonTouched);
        wheelOfFortuneButton.SetOnClick(m_playerPanelController.OnWheelOfFortuneClicked);
        privacyButton.SetOnClick(m_playerPanelController.OnPrivacyTouched);

        // Turning the switch on unmutes and turning it off mutes, so the switch means "audio on".
        musicButton.ActivatingAction = delegate { AudioManager.instance.SetMuteBackgroundMusic(false); };
        musicButton.DeactivatingAction = delegate { AudioManager.instance.SetMuteBackgroundMusic(true); };

        soundButton.ActivatingAction = delegate { AudioManager.instance.SetMuteSoundEffects(false); };
        soundButton.DeactivatingAction = delegate { AudioManager.instance.SetMuteSoundEffects(true); };

        privacyButtonText.text = I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.PRIVACY_BUTTON);
        wheelOfFortuneButtonText.text = I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.WHEEL_OF_FORTUNE_BUTTON);
        shopButtonText.text = I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.SHOP_BUTTON);
    }

    public void SetPlayerPanelController(PlayerPanelController controller)
    {
        m_playerPanelController = controller;
    }

    public void Show()
    {
        InitializeIfNecessary();

        m_canvasGroup.alpha = 0;
        gameObject.SetActive(true);

        UpdatePuzzlePortals();

        // The switch state is the inverse of the stored muted flag, so a muted track shows as off.
        musicButton.SetState(!DataManager.Instance.PlayerData.backgroundMusicMuted);
        soundButton.SetState(!DataManager.Instance.PlayerData.soundsMuted);

        // Controls stay disabled until OnFadeInComplete, so nothing can be tapped during the
        // half-second fade.
        DisableAllControls();

        // iTween invokes OnFadeCallback and OnFadeInComplete by name on this gameObject, so
        // renaming those methods stops the fade without a compile error.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", 0.5f, "onupdate", "OnFadeCallback", "oncomplete", "OnFadeInComplete", "easetype", iTween.EaseType.easeOutQuad));
    }

    private void OnFadeCallback(float value)
    {
        m_canvasGroup.alpha = value;
    }

    private void OnFadeInComplete()
    {
        EnableAllControls();
    }

    public void EnableAllControls()
    {
        musicButton.Enable();
        soundButton.Enable();
        shopButton.Enable();
        wheelOfFortuneButton.Enable();
        privacyButton.Enable();
        for (int i = 0; i < m_portalCount; i++)
        {
            Portals[i].Enable();
        }
    }

    public void DisableAllControls()
    {
        musicButton.Disable(true);
        soundButton.Disable(true);
        shopButton.Disable(true);
        wheelOfFortuneButton.Disable(true);
        privacyButton.Disable(true);
        for (int i = 0; i < m_portalCount; i++)
        {
            Portals[i].Disable();
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void UpdatePuzzlePortals()
    {
        for (int i = 0; i < m_portalCount; i++)
        {
            // Portal i gets the i-th Difficulty value in declaration order, so the Portals list
            // must follow the enum's order and have no more entries than the enum has values.
            Portals[i].UpdateState(((Difficulty[])System.Enum.GetValues(typeof(Difficulty)))[i]);
        }

        int lineCount = GlowingLines.Count;
        for (int i = 0; i < lineCount; i++)
        {
            GlowingLines[i].SetActive(DataManager.Instance.PlayerData.IsDifficultyUnlocked(((Difficulty[])System.Enum.GetValues(typeof(Difficulty)))[i + 1]));
        }
    }

    public void ShowTutorialStep(TutorialStep tutorialStep)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        switch (tutorialStep)
        {
            case TutorialStep.PANEL_UNLOCK_DIFFICULTY:
                // Show restarts the fade, which re-enables all controls once it completes.
                Show();

                //Wheel of fortune notification:
                UpdateNotifications(!ExtensionClasses.FullConsentGiven(), DataManager.Instance.PlayerData.fortunaCoins + DataManager.Instance.PlayerData.superFortunaCoins);
                PointerFX.SetActive(true);
                break;
            case TutorialStep.PANEL_PURCHASE_DIFFICULTY:
                PointerFX.SetActive(false);
                break;
            case TutorialStep.PANEL_START_DIFFICULTY:
                PointerFX.SetActive(true);
                // Enables controls at once instead of waiting for a fade.
                EnableAllControls();
                break;
        }
    }

    public void FinishTutorial()
    {
        PointerFX.SetActive(false);
    }

    public void UpdateNotifications(bool showPrivacyNotification, int fortunaCount)
    {
        PrivacyNotificationText.transform.parent.gameObject.SetActive(showPrivacyNotification);
        // The badge appears only for a positive count; zero or a negative count hides it.
        if (fortunaCount > 0)
        {
            WheelNotificationText.transform.parent.gameObject.SetActive(true);
            WheelNotificationText.text = fortunaCount.ToString();
        }
        else
        {
            WheelNotificationText.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs once; each portal receives whatever controller is held at that moment, so a controller
    /// set later never reaches the portals.
    /// </summary>
    private void InitializeIfNecessary()
    {
        if (!m_initialized)
        {
            m_canvasGroup = GetComponent<CanvasGroup>();
            m_portalCount = Portals.Count;
            for (int i = 0; i < m_portalCount; i++)
            {
                Portals[i].SetPlayerPanelController(m_playerPanelController);
            }
            m_initialized = true;
        }
    }
}
