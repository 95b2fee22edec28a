using System.Collections.Generic;

/// <summary>
/// Tracks the panel tutorial position and persists it; the step order in m_tutorialSteps is fixed,
/// so the saved index maps back to a step.
/// </summary>
public class PlayerPanelModel
{
    private PlayerPanelController m_playerPanelController;

    private int m_difficultyIndex;
    /// <summary>
    /// int.MinValue marks that the index has not yet been loaded from the save file.
    /// </summary>
    private int m_currentTutorialStepIndex = int.MinValue;
    private List<TutorialStep> m_tutorialSteps;
    private TutorialStep[] m_tutorialStepEnumArray;
    private bool m_tutorialsLoaded = false;

    public PlayerPanelModel() { }

    public void SetPlayerPanelController(PlayerPanelController controller)
    {
        m_playerPanelController = controller;
    }

    public void NavigateTutorial()
    {
        m_currentTutorialStepIndex++;

        // After difficulty is purchased, tutorial step is not stored in save file since it will
        // be recomputed after the game controller starts to determine if the player is finished
        // with the panel tutorial or not.
        if (m_tutorialSteps[m_currentTutorialStepIndex] < TutorialStep.PANEL_PURCHASE_DIFFICULTY)
        {
            DataManager.Instance.PlayerData.tutorialPlayerPanelStep = m_currentTutorialStepIndex;
        }

        DataManager.Instance.SavePlayerData();
    }

    public void ComputeTutorial()
    {
        // Panel tutorial steps is consistent so it can store into a list, this optimizes the
        // desired tutorial step.
        if (!m_tutorialsLoaded)
        {
            m_tutorialSteps = new List<TutorialStep>();
            m_tutorialSteps.Add(TutorialStep.PANEL_UNLOCK_EXPLANATION);
            m_tutorialSteps.Add(TutorialStep.PANEL_DIFFICULTY_EXPLANATION);
            m_tutorialSteps.Add(TutorialStep.PANEL_UPGRADE_EXPLANATION);
            m_tutorialSteps.Add(TutorialStep.PANEL_UNLOCK_DIFFICULTY);
            m_tutorialSteps.Add(TutorialStep.PANEL_PURCHASE_DIFFICULTY);
            m_tutorialSteps.Add(TutorialStep.PANEL_START_DIFFICULTY);
            m_tutorialSteps.Add(TutorialStep.COMPLETED);

            m_tutorialsLoaded = true;
        }

        // Starter rewards of 1000 coins and three of each power-up are granted once; the flag is
        // saved with them so a restart cannot grant them twice.
        if (!DataManager.Instance.PlayerData.tutorialRewardsReceived)
        {
            DataManager.Instance.ModifyPlayerDataFunds(GameConstants.TUTORIAL_REWARD_COINS, DataManager.DataType.COINS);
            DataManager.Instance.ModifyPlayerDataFunds(GameConstants.TUTORIAL_REWARD_ITEMS, DataManager.DataType.FREEZE);
            DataManager.Instance.ModifyPlayerDataFunds(GameConstants.TUTORIAL_REWARD_ITEMS, DataManager.DataType.TELEPORT);
            DataManager.Instance.ModifyPlayerDataFunds(GameConstants.TUTORIAL_REWARD_ITEMS, DataManager.DataType.LIGHTNING);
            DataManager.Instance.PlayerData.tutorialRewardsReceived = true;
            DataManager.Instance.SavePlayerData();
        }

        if (m_currentTutorialStepIndex == int.MinValue)
        {
            m_currentTutorialStepIndex = DataManager.Instance.PlayerData.tutorialPlayerPanelStep;
        }

        // Index must stay within the seven steps; advancing past COMPLETED would throw.
        m_playerPanelController.ShowTutorialStep(m_tutorialSteps[m_currentTutorialStepIndex]);
    }

    #region EventHandlers

    public void SendTutorialEvent(TutorialEvent tutorialEvent)
    {
        if (!DataManager.Instance.PlayerData.tutorialPlayerPanelCompleted)
        {
            // This particular event happens outside of the Panel controller flow, this event is fired
            // if and only if the player completed the entire tutorial and closed the tutorial dialogue;
            // otherwise events are handled as usual.
            if (tutorialEvent == TutorialEvent.DIFFICULTY_STARTED)
            {
                m_currentTutorialStepIndex++;
                // This flag will now break out of the panels general tutorial so the player can only
                // see the next tutorial steps when the specific puzzle badge is clicked for the first time.
                DataManager.Instance.PlayerData.tutorialPlayerPanelCompleted = true;
                DataManager.Instance.SavePlayerData();
                m_playerPanelController.FinishTutorial();
            }
            else
            {
                ComputeTutorialStep();
            }
        }
    }

    /// <summary>
    /// Advance must come before compute so the next step, not the current one, is shown.
    /// </summary>
    public void ComputeTutorialStep()
    {
        NavigateTutorial();
        ComputeTutorial();
    }

    #endregion
}
