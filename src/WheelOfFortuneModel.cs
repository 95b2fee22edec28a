/*
 * Holds the wheel's two weighted reward pools and the player-data side of a spin. It spends a
 * voucher when a spin starts and adds the won reward to the player's funds, saving after each. It
 * also walks the three-step tutorial: it asks the controller to show the current step and marks
 * the tutorial done after the last one. Calls go controller, then model, then back to the
 * controller, so SetWheelOfFortuneController must run before StartSpin or the tutorial.
 */
using System.Collections.Generic;
using UnityEngine;

public class WheelOfFortuneModel
{
    private WheelOfFortuneController m_wheelOfFortuneController = null;
    private WheelMode m_wheelMode = WheelMode.NORMAL;
    /// <summary>
    /// Built once in the constructor; the view shuffles these same list objects in place on every
    /// draw.
    /// </summary>
    private List<RewardType> m_rewardPool = new List<RewardType>();
    private List<RewardType> m_rewardPoolSuper = new List<RewardType>();
    private bool m_tutorialsLoaded = false;
    private List<TutorialStep> m_tutorialSteps = null;
    /// <summary>
    /// Kept only in this object, so a new model begins the tutorial at its first step.
    /// </summary>
    private int m_currentTutorialStepIndex = 0;

    public WheelOfFortuneModel()
    {
        CreateRewardPools(WheelMode.NORMAL, m_rewardPool);
        CreateRewardPools(WheelMode.SUPER, m_rewardPoolSuper);
    }

    public void SetWheelOfFortuneController(WheelOfFortuneController controller)
    {
        m_wheelOfFortuneController = controller;
    }

    public void StartSpin(WheelMode wheelMode)
    {
        // Expects the caller to have checked for a voucher or granted one. One voucher of the
        // chosen kind is taken and saved before the view starts spinning.
        m_wheelMode = wheelMode;
        AudioManager.instance.Play("WheelStart");

        switch (m_wheelMode)
        {
            case WheelMode.NORMAL:
                DataManager.Instance.ModifyPlayerDataFunds(-1, DataManager.DataType.FORTUNA);
                break;

            case WheelMode.SUPER:
                DataManager.Instance.ModifyPlayerDataFunds(-1, DataManager.DataType.SUPER_FORTUNA);
                break;
        }

        DataManager.Instance.SavePlayerData();

        if (m_wheelMode == WheelMode.NORMAL)
        {   
            m_wheelOfFortuneController.StartSpin(m_wheelMode, m_rewardPool);
        }
        else
        {
            m_wheelOfFortuneController.StartSpin(m_wheelMode, m_rewardPoolSuper);
        }
    }

    public void SaveReward(RewardType rewardType)
    {
        // Coin rewards add their face value and items add one. A type not listed adds nothing, but
        // a save still follows.
        switch (rewardType)
        {
            case RewardType.COINS_100:
                DataManager.Instance.ModifyPlayerDataFunds(100, DataManager.DataType.COINS);
                break;

            case RewardType.COINS_200:
                DataManager.Instance.ModifyPlayerDataFunds(200, DataManager.DataType.COINS);
                break;

            case RewardType.COINS_500:
                DataManager.Instance.ModifyPlayerDataFunds(500, DataManager.DataType.COINS);
                break;

            case RewardType.FREEZE:
                DataManager.Instance.ModifyPlayerDataFunds(1, DataManager.DataType.FREEZE);
                break;

            case RewardType.TELEPORT:
                DataManager.Instance.ModifyPlayerDataFunds(1, DataManager.DataType.TELEPORT);
                break;

            case RewardType.LIGHTNING:
                DataManager.Instance.ModifyPlayerDataFunds(1, DataManager.DataType.LIGHTNING);
                break;
        }

        DataManager.Instance.SavePlayerData();
    }

    public void SendTutorialEvent(TutorialEvent tutorialEvent)
    {
        if (DataManager.Instance.PlayerData.wheelTutorialCompleted == false)
        {
            // Any other event advances to the next step and shows it, so events must arrive in
            // step-list order. Once the tutorial is completed, every event is ignored.
            if (tutorialEvent != TutorialEvent.WHEEL_DROP_CHANCE_EXPLANATION_COMPLETED)
            {
                NavigateTutorial();                              
                ComputeTutorial();
            }
            else
            {
                DataManager.Instance.PlayerData.wheelTutorialCompleted = true;
                DataManager.Instance.SavePlayerData();
                m_wheelOfFortuneController.OnTutorialCompleted();
            }
        }
    }

    public void NavigateTutorial()
    {
        m_currentTutorialStepIndex++;
        DataManager.Instance.SavePlayerData();
    }

    public void ComputeTutorial()
    {
        // The step list is built on first use. The index is used without a bound check, so it must
        // stay within 0 to 2.
        if (m_tutorialsLoaded == false)
        {
            m_tutorialSteps = new List<TutorialStep>();
            m_tutorialSteps.Add(TutorialStep.WHEEL_MODES_EXPLANATION);
            m_tutorialSteps.Add(TutorialStep.WHEEL_EXTRA_EXPLANATION);
            m_tutorialSteps.Add(TutorialStep.WHEEL_DROPCHANGE_EXPLANATION);
            m_tutorialsLoaded = true;
        }

        m_wheelOfFortuneController.ShowTutorialStep(m_tutorialSteps[m_currentTutorialStepIndex]);
    }

    /// <summary>
    /// Builds a pool with one entry per tenth of a percent, so 6.7 gives 67 entries and each pool
    /// holds 1000.
    /// </summary>
    private void CreateRewardPools(WheelMode mode, List<RewardType> rewardList)
    {
        float coins100 = 0f;
        float coins200 = 0f;
        float coins500 = 0f;
        float teleport = 0f;
        float freeze = 0f;
        float lightning = 0f;

        switch (mode)
        {
            case WheelMode.NORMAL:
                coins100 = GameConstants.COINS_100_CHANCE_NORMAL * 100f;
                coins200 = GameConstants.COINS_200_CHANCE_NORMAL * 100f;
                coins500 = GameConstants.COINS_500_CHANCE_NORMAL * 100f;
                teleport = GameConstants.TELEPORT_CHANCE_NORMAL * 100f;
                freeze = GameConstants.FREEZE_CHANCE_NORMAL * 100f;
                lightning = GameConstants.LIGHTNING_CHANCE_NORMAL * 100f;
                break;

            case WheelMode.SUPER:
                coins100 = GameConstants.COINS_100_CHANCE_SUPER * 100f;
                coins200 = GameConstants.COINS_200_CHANCE_SUPER * 100f;
                coins500 = GameConstants.COINS_500_CHANCE_SUPER * 100f;
                teleport = GameConstants.TELEPORT_CHANCE_SUPER * 100f;
                freeze = GameConstants.FREEZE_CHANCE_SUPER * 100f;
                lightning = GameConstants.LIGHTNING_CHANCE_SUPER * 100f;
                break;
        }

        // Clear makes the call repeatable on the same list without doubling its entries.
        rewardList.Clear();

        // Each count is chance × 1000, rounded. A chance of 0.125 gives 12.5, then 125 entries,
        // and 0.1234 gives 123. The six counts are appended in this order, so the pool's size is
        // their rounded sum.
        for (int i = 0; i < Mathf.RoundToInt(coins100 * 10); i++)
        {
            rewardList.Add(RewardType.COINS_100);
        }

        for (int i = 0; i < Mathf.RoundToInt(coins200 * 10); i++)
        {
            rewardList.Add(RewardType.COINS_200);
        }

        for (int i = 0; i < Mathf.RoundToInt(coins500 * 10); i++)
        {
            rewardList.Add(RewardType.COINS_500);
        }

        for (int i = 0; i < Mathf.RoundToInt(teleport * 10); i++)
        {
            rewardList.Add(RewardType.TELEPORT);
        }

        for (int i = 0; i < Mathf.RoundToInt(freeze * 10); i++)
        {
            rewardList.Add(RewardType.FREEZE);
        }

        for (int i = 0; i < Mathf.RoundToInt(lightning * 10); i++)
        {
            rewardList.Add(RewardType.LIGHTNING);
        }
    }
}
