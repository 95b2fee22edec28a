/*
 * Turns a finished puzzle into result-screen data. It records stars, keeps the best star count
 * across replays, adds XP and level-up currency to the shared player data, and walks a two-step
 * tutorial through the controller. Callers set the replay mode before SetPuzzleResult, then call
 * CollectReward. The stored highscore lives only in this instance, so replays compare against
 * earlier calls on the same object. SetAnalysisController must run before CollectReward with
 * doubled rewards or any tutorial method, because those call the controller.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnalysisModel : IPuzzleResultListener {

    private AnalysisController m_analysisController;

    /// <summary>
    /// Set by SetReplayedMode; decides whether a result resets the highscore or is compared against
    /// it.
    /// </summary>
    private bool m_replayedPuzzle;
    private int m_starsCollected;
    private int m_starsCollectedHighscore;
    private int m_starsCollectedHighscoreDelta;

    private List<TutorialStep> m_tutorialSteps;
    /// <summary>
    /// Index into m_tutorialSteps, starting at 0; CheckTutorialStep reads it without a range check,
    /// so it must stay below the list's two entries.
    /// </summary>
    private int m_currentTutorialStepIndex;

    public AnalysisModel() {
        AnalysisResult = new AnalysisResult();
        m_tutorialSteps = new List<TutorialStep>();
        m_tutorialSteps.Add(TutorialStep.FORTUNA_DUST_EXPLANATION);
        m_tutorialSteps.Add(TutorialStep.FORTUNA_PROGRESS_EXPLANATION);
    }

    public AnalysisResult AnalysisResult {
        get;
        private set;
    }

    public void SetAnalysisController(AnalysisController controller) {
        m_analysisController = controller;
    }

    public void SetPuzzleResult(int starsCollected) {
        // First play: highscore and delta both become the result, e.g. 3 stars gives highscore 3
        // and delta 3.
        if (!m_replayedPuzzle) {
            m_starsCollectedHighscore = 0;
            m_starsCollectedHighscoreDelta = 0;

            m_starsCollectedHighscore = starsCollected;
            m_starsCollectedHighscoreDelta = starsCollected;
        }

        m_starsCollected = starsCollected;
        AnalysisResult.starsCollected = m_starsCollected;

        // Replay: delta is new minus best. With best 2 and now 3, delta is 1 and the best becomes
        // 3. With now 1, delta is -1, the best stays 2 and the shown delta is 0.
        if (m_replayedPuzzle) {
            m_starsCollectedHighscoreDelta = m_starsCollected - m_starsCollectedHighscore;
            if (m_starsCollectedHighscoreDelta > 0) {
                m_starsCollectedHighscore = m_starsCollected;
            }
            else {
                AnalysisResult.starsCollectedDelta = 0;
            }
        }
    }

    public void CollectReward(bool doubledRewards) {
        // Level is read before XP is added, so CheckLevelUpRewards can count how many levels this
        // reward crossed.
        int previousStarLevel = PlayerData.GetStarLevelByXP(DataManager.Instance.PlayerData.xp);

        int collectedXP = 0;
        int totalCollectedXP = 0;

        // Snapshot of XP before this reward; a doubled-rewards call leaves the earlier snapshot in
        // place.
        if (!doubledRewards) {
            AnalysisResult.xp = DataManager.Instance.PlayerData.xp;
        }

        if (!m_replayedPuzzle) {
            // Per-star XP is skillRating times 5, doubled with full consent. The total counts one
            // extra star: skill 4 with consent and 2 stars gives 40 × 3 = 120.
            collectedXP = DataManager.Instance.PlayerData.skillRating * 5;
            if (ExtensionClasses.FullConsentGiven()) {
                collectedXP = (int)(collectedXP * 2f);
            }
            totalCollectedXP = collectedXP * (m_starsCollected + 1);
            AnalysisResult.replayedPuzzle = false;
            AnalysisResult.starsCollectedHighscore = m_starsCollectedHighscore;
        }
        else {
            if (PlayerPrefs.GetInt(GameConstants.PRIVACY_ANALYTICS_TOGGLE) == 1) {
                Fabric.Answers.Answers.LogCustom("Player finished replayed puzzle");
            }
            AnalysisResult.replayedPuzzle = true;
            if (m_starsCollectedHighscoreDelta > 0) {
                AnalysisResult.improvedResult = true;
                AnalysisResult.starsCollectedHighscore = m_starsCollectedHighscore;
                AnalysisResult.starsCollectedDelta = m_starsCollectedHighscoreDelta;

                // Only the improvement is paid, and it is halved without consent: skill 4, no
                // consent, delta 1 gives 20 × 1 = 20, then 10.
                collectedXP = DataManager.Instance.PlayerData.skillRating * 5;
                if (ExtensionClasses.FullConsentGiven()) {
                    collectedXP = (int)(collectedXP * 2f);
                }
                totalCollectedXP = collectedXP * m_starsCollectedHighscoreDelta;

                if (!ExtensionClasses.FullConsentGiven()) {
                    totalCollectedXP = (int)(totalCollectedXP / 2f);
                }
            }
            else {
                AnalysisResult.improvedResult = false;
            }
        }

        // XP must be added before the level check reads it, and both must finish before the data
        // is saved.
        SaveRewards(collectedXP, totalCollectedXP, doubledRewards);
        CheckLevelUpRewards(previousStarLevel);
        DataManager.Instance.SavePlayerData();
        if (doubledRewards) {
            m_analysisController.OnRewardComputed(doubledRewards);
        }
    }

    public void SetReplayedMode(bool replayed) {
        m_replayedPuzzle = replayed;
    }

    public void SendTutorialEvent(TutorialEvent e) {
        if (e == TutorialEvent.FORTUNA_PROGRESS_EXPLANATION_COMPLETE) {
            DataManager.Instance.PlayerData.fortunaTutorialCompleted = true;
            DataManager.Instance.SavePlayerData();
            m_analysisController.OnFortunaTutorialComplete();
        }
        else {
            m_currentTutorialStepIndex++;
            DataManager.Instance.SavePlayerData();
            CheckTutorialStep();
        }
    }

    public void CheckTutorialStep() {
        m_analysisController.ShowTutorialStep(m_tutorialSteps[m_currentTutorialStepIndex]);
    }

    /// <summary>
    /// In the doubled branch, the shown amounts are twice the computed ones, but player XP rises by
    /// totalCollectedXP once, the same as in the normal branch.
    /// </summary>
    private void SaveRewards(int collectedXP, int totalCollectedXP, bool doubleRewards) {
        if (!doubleRewards) {
            AnalysisResult.collectedXP = collectedXP;
            AnalysisResult.totalCollectedXP = totalCollectedXP;
            DataManager.Instance.PlayerData.xp += totalCollectedXP;
        }
        else {
            AnalysisResult.collectedXP = collectedXP * 2;
            AnalysisResult.totalCollectedXP = totalCollectedXP * 2;
            DataManager.Instance.PlayerData.xp += totalCollectedXP;
        }
    }

    private void CheckLevelUpRewards(int previousStarLevel) {
        int currentStarLevel = PlayerData.GetStarLevelByXP(DataManager.Instance.PlayerData.xp);
        int levelUps = currentStarLevel - previousStarLevel;
        if (levelUps > 0) {
            ComputeLevelUpRewards(AnalysisResult.rewards, previousStarLevel, levelUps);
        }
    }

    private void ComputeLevelUpRewards(Queue<RewardType> rewards, int starLevel, int levelUps) {
        // Checks each newly reached level in turn: from level 3 with two level-ups it checks
        // levels 4 and 5. Levels whose reward is neither kind add nothing.
        for (int i = 1; i <= levelUps; i++) {
            if (PlayerData.GetRewardByStarLevel(starLevel + i) == RewardType.FORTUNA) {
                DataManager.Instance.ModifyPlayerDataFunds(1, DataManager.DataType.FORTUNA);
                rewards.Enqueue(RewardType.FORTUNA);
            }
            else if (PlayerData.GetRewardByStarLevel(starLevel + i) == RewardType.SUPER_FORTUNA) {
                DataManager.Instance.ModifyPlayerDataFunds(1, DataManager.DataType.SUPER_FORTUNA);
                rewards.Enqueue(RewardType.SUPER_FORTUNA);
            }
        }
    }
}
