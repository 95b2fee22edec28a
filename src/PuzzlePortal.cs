/*
 * Portal for one difficulty on the player panel. UpdateState picks one of three looks from the
 * player data: not available, unlocked or locked. It sets the localized name and button text and
 * points the button at the panel controller's start or unlock handler. For unlocked portals
 * SetProgress picks the frame and background from the total stars and fills the progress bar for
 * the current frame tier. SetPlayerPanelController must be called before the button is clicked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class PuzzlePortal : MonoBehaviour
{
    [Range(0,1)]
    public float StartPercentage;
    [Range(0,1)]
    public float EndPercentage;
    public Image Filling;
    public Image BackgroundImage;
    public Color DefaultBackgroundColor;
    public Color BronzeBackgroundColor;
    public Color SilverBackgroundColor;
    public Color GoldBackgroundColor;
    public Image Frame;
    public GameObject LockedState;
    public GameObject UnlockedState;
    public TextMeshProUGUI ProgressText;
    public TextMeshProUGUI NameText;
    public TextMeshProUGUI PortalText;
    public TouchComponent Button;

    private Difficulty m_difficulty;
    private PlayerPanelController m_playerPanelController;
    private bool m_initialized = false;
    private Dictionary<Difficulty, string> m_names;

    public void UpdateState(Difficulty difficulty)
    {
        m_difficulty = difficulty;
        LockedState.SetActive(false);
        UnlockedState.SetActive(false);
        InitializeIfNecessary();
        string text;
        // Names come from a table translated once, on the first call; a difficulty missing from it
        // leaves the previous name on screen.
        m_names.TryGetValue(difficulty, out text);
        if(!string.IsNullOrEmpty(text))
        {
            NameText.text = text;
        }
        // An unavailable difficulty leaves both states hidden and the text empty, and the button
        // keeps whatever click handler it had before.
        if(!DataManager.Instance.PlayerData.IsDifficultyAvailable(difficulty))
        {
            PortalText.text = string.Empty;
        }
        else if(DataManager.Instance.PlayerData.IsDifficultyUnlocked(difficulty))
        {
            UnlockedState.SetActive(true);
            PortalText.text = LocalizationManager.GetTermTranslation(LocalizationKeys.START);
            SetProgress();
            // The handler reads m_difficulty when clicked, so it uses the difficulty from the
            // latest UpdateState.
            Button.SetOnClick(()=>{
                m_playerPanelController.OnStartClicked(m_difficulty);
            });
        }
        else
        {
            LockedState.SetActive(true);
            PortalText.text = LocalizationManager.GetTermTranslation(LocalizationKeys.UNLOCK);
            Button.SetOnClick(()=>{
                m_playerPanelController.OnUnlockTouched(m_difficulty);
            });
        }
    }

    private void InitializeIfNecessary()
    {
        if(!m_initialized)
        {
            m_names = new Dictionary<Difficulty, string>();
            m_names.Add(Difficulty.NOVICE, LocalizationManager.GetTranslation(LocalizationKeys.NOVICE));
            m_names.Add(Difficulty.EXPERT, LocalizationManager.GetTranslation(LocalizationKeys.EXPERT));
            m_names.Add(Difficulty.MASTER, LocalizationManager.GetTranslation(LocalizationKeys.MASTER));
            m_names.Add(Difficulty.LEGEND, LocalizationManager.GetTranslation(LocalizationKeys.LEGEND));
            m_names.Add(Difficulty.DIVINITY, LocalizationManager.GetTranslation(LocalizationKeys.DIVINITY));
            m_initialized = true;
        }
    }

    public void SetPlayerPanelController(PlayerPanelController controller)
    {
        m_playerPanelController = controller;
    }

    public void Enable()
    {
        Button.Enable();
    }

    public void Disable()
    {
        Button.Disable(true);
    }

    private void SetProgress()
    {
        int currentCollectedStars = DataManager.Instance.PlayerData.GetCurrentCollectedStars(m_difficulty);
        // Progress is measured within the current frame tier: frameTarget is the size of the tier
        // and collectedStarsForFrame is the number of stars gathered past the previous tier's
        // target.
        int frameTarget = GameConstants.GetCurrentFrameTarget(currentCollectedStars) - GameConstants.GetPreviousFrameTarget(currentCollectedStars);
        int collectedStarsForFrame = currentCollectedStars - GameConstants.GetPreviousFrameTarget(currentCollectedStars);

        Frame.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.FRAME_DEFAULT);
        BackgroundImage.color = DefaultBackgroundColor;
        // Frame and color start at the default and move up to bronze, silver or gold as the total
        // passes each tier target; below the bronze target the default stays.
        if(currentCollectedStars >= GameConstants.BRONZE_FRAME_TARGET && currentCollectedStars < GameConstants.SILVER_FRAME_TARGET)
        {
            Frame.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.FRAME_BRONZE);
            BackgroundImage.color = BronzeBackgroundColor;
        }
        else if(currentCollectedStars >= GameConstants.SILVER_FRAME_TARGET && currentCollectedStars < GameConstants.GOLD_FRAME_TARGET)
        {
            Frame.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.FRAME_SILVER);
            BackgroundImage.color = SilverBackgroundColor;
        }
        else if(currentCollectedStars >= GameConstants.GOLD_FRAME_TARGET)
        {
            Frame.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.FRAME_GOLD);
            BackgroundImage.color = GoldBackgroundColor;
        }

        // Below 875 the text reads collected/target and the bar fills between StartPercentage and
        // EndPercentage. For example, with 0.1 and 0.9, 5 of 20 stars gives 0.8 × 0.25 + 0.1 =
        // 0.3. At 875 or more the text shows the total and the bar is full.
        if(frameTarget < 875)
        {
            ProgressText.text = collectedStarsForFrame.ToString() + "/" + frameTarget.ToString();
            Filling.fillAmount = (EndPercentage - StartPercentage) * ((float)collectedStarsForFrame / (float)frameTarget) + StartPercentage;
        }
        else
        {
            ProgressText.text = currentCollectedStars.ToString();
            Filling.fillAmount = 1.0f;
        }
    }
}
