using System;

using UnityEngine;

[Serializable]
public class PlayerData
{
    /// <summary>
    /// Id from google or apple login.
    /// </summary>
    public string       id;

    /// <summary>
    /// Username from google or apple login.
    /// </summary>
    public string       userName;

    /// <summary>
    /// Bool to check if we should play background music.
    /// </summary>
    public bool         backgroundMusicMuted    = false;

    /// <summary>
    /// Bool to check if we should play sounds.
    /// </summary>
    public bool         soundsMuted             = false;

    /// <summary>
    /// Was the puzzle tutorial already shown?
    /// </summary>
    public bool         tutorialPuzzleCompleted = false;

    /// <summary>
    /// Was the player panel tutorial already shown?
    /// </summary>
    public bool         tutorialPlayerPanelCompleted = false;

    /// <summary>
    /// Was the rewards tutorial already rewarded?
    /// </summary>
    public bool         tutorialRewardsReceived = false;

    public int          tutorialPuzzleStep      = 0;

    public int          tutorialPlayerPanelStep  = 0;

    /// <summary>
    /// Was the Fortuna tutorial shown?
    /// </summary>
    public bool         fortunaTutorialCompleted = false;

    /// <summary>
    /// Was the Wheel of Fortuna tutorial shown?
    /// </summary>
    public bool         wheelTutorialCompleted   = false;

    /// <summary>
    /// No Ads!!
    /// </summary>
    public bool         noAds                   = false;

    /// <summary>
    /// Standard currency.
    /// </summary>
    public int          coins                   = 0;

    /// <summary>
    /// Used in the wheel and shop.
    /// </summary>
    public int          fortunaCoins            = 0;

    /// <summary>
    /// Used in the wheel and shop.
    /// </summary>
    public int          superFortunaCoins       = 0;

    /// <summary>
    /// Freeze power up.
    /// </summary>
    public int          freezeItems             = 0;

    /// <summary>
    /// Teleport power up.
    /// </summary>
    public int          teleportItems           = 0;

    /// <summary>
    /// Lightning power up.
    /// </summary>
    public int          lightningItems          = 0;

    /// <summary>
    /// Global player level.
    /// </summary>
    public int          puzzleLevel             = 1;

    /// <summary>
    /// Gathered XP needed for the star level.
    /// </summary>
    public int          xp                      = 1650;

    /// <summary>
    /// Elo-rating.
    /// </summary>
    public int          skillRating             = 0;

    /// <summary>
    /// PuzzleCompleted counter per difficulty.
    /// </summary>
    public int          puzzleCompletedNovice;
    public int          puzzleCompletedExpert;
    public int          puzzleCompletedMaster;
    public int          puzzleCompletedLegend;
    public int          puzzleCompletedDivinity;

    /// <summary>
    /// Collected stars per difficulty.
    /// </summary>
    public int          starsNovice;
    public int          starsExpert;
    public int          starsMaster;
    public int          starsLegend;
    public int          starsDivinity;

    /// <summary>
    /// Difficulty-states: locked or unlocked.
    /// </summary>
    public bool[]       difficultyStates        = new Boolean[System.Enum.GetValues(typeof(Difficulty)).Length - 2];

    /// <summary>
    /// Arithmetic-series level formula.
    /// </summary>
    /// <param name="starLevel"></param>
    /// <returns></returns>
    public static int GetRequiredXPByStarLevel(int starLevel)
    {
        int result = 0;

        if (starLevel < GameConstants.PLAYER_XP_INCREASE_CAP_LEVEL)
        {
            result = starLevel * 30;
        }
        else
        {
            result = GameConstants.PLAYER_MAX_REQUIRED_XP;
        }

        return result;
    }

    /// <summary>
    /// This is the cumulative XP through starLevel. For example, level 3 needs 30+60+90 = 180, and
    /// level 100 needs 30*5050 = 151500, plus 3000 for every level above 100.
    /// </summary>
    public static int GetTotalRequiredXPByStarLevel(int starLevel)
    {
        int multiplier = 30;
        int result = 0;

        if (starLevel < GameConstants.PLAYER_XP_INCREASE_CAP_LEVEL)
        {
            for (int i = 1; i <= starLevel; i++)
            {
                result = result + (i * multiplier);
            }
        }
        else
        {
            for (int i = 1; i <= GameConstants.PLAYER_XP_INCREASE_CAP_LEVEL; i++)
            {
                result = result + (i * multiplier);
            }

            for (int i = 0; i < starLevel - GameConstants.PLAYER_XP_INCREASE_CAP_LEVEL; i++)
            {
                result = result + GameConstants.PLAYER_MAX_REQUIRED_XP;
            }
        }

        return result;
    }

    public static int GetStarLevelByXP(int xp)
    {
        int levelResult;

        // Calculate simple arithmetic series before level 100.
        int multiplier = 30;
        int resultBeforeHundred = 0;
        // This sums only levels 1 to 99, giving 30*4950 = 148500. Any XP at or above that counts
        // as level 100 or more.
        for(int i = 1; i < GameConstants.PLAYER_XP_INCREASE_CAP_LEVEL; i++)
        {
            resultBeforeHundred = resultBeforeHundred + (i * multiplier);
        }

        if(xp >= resultBeforeHundred)
        {
            levelResult = GameConstants.PLAYER_XP_INCREASE_CAP_LEVEL + ((xp - resultBeforeHundred) / GameConstants.PLAYER_MAX_REQUIRED_XP);
        }
        else
        {
            // This inverts the series 30*n(n+1)/2 = xp to solve for n, then adds 1 to get the
            // current level. For example, xp 180 gives n = 3 and level 4, and xp 0 gives level 1.
            float rest = ((float)xp / (float)multiplier) * 2f;
            levelResult = (int)(-0.5f + Mathf.Sqrt(0.25f + rest)) + 1;
            levelResult = Mathf.Clamp(levelResult, 1, int.MaxValue);
        }

        return levelResult;
    }

    public static RewardType GetRewardByStarLevel(int starLevel)
    {
        // Every third star level grants a super fortuna reward. All other levels grant a normal
        // fortuna reward.
        if(starLevel % GameConstants.LEVELS_REQUIRED_FOR_SUPER_FORTUNA == 0)
        {
            return RewardType.SUPER_FORTUNA;
        }
        else
        {
            return RewardType.FORTUNA;
        }
    }

    /// <summary>
    /// Method to check if the difficulty is already unlocked.
    /// </summary>
    /// <param name="difficulty"></param>
    /// <returns></returns>
    public bool IsDifficultyAvailable(Difficulty difficulty)
    {
        // NOVICE is always available. Any other difficulty is available once the slot one below
        // its own enum value is unlocked.
        if(difficulty == Difficulty.NOVICE)
        {
            return true;
        }

        return difficultyStates[(int)difficulty - 1];
    }

    public bool IsDifficultyUnlocked(Difficulty difficulty)
    {
        return difficultyStates[(int)difficulty];
    }

    /// <summary>
    /// Method to get the data by puzzle difficulty.
    /// </summary>
    /// <param name="difficulty"></param>
    /// <returns></returns>
    public int GetCurrentCollectedStars(Difficulty difficulty)
    {
        switch (difficulty)
        {
            case Difficulty.NOVICE:
            {
                return starsNovice;
            }
            case Difficulty.EXPERT:
            {
                return starsExpert;
            }
            case Difficulty.MASTER:
            {
                return starsMaster;
            }
            case Difficulty.LEGEND:
            {
                return starsLegend;
            }
            case Difficulty.DIVINITY:
            {
                return starsDivinity;
            }
            default:
            {
                // Unknown difficulties return int.MinValue as a sentinel, not 0.
                return int.MinValue;
            }
        }
    }
}

[Serializable]
/// <summary>
/// Locking-state for one puzzle and its difficulties.
/// </summary>
public class LockingInfo
{
    public bool[] difficulties = new bool[5];

    public LockingInfo()
    {
        // This resets all five slots to locked, which is the same as the default value of a new
        // bool array.
        int size = difficulties.Length;
        for(int i = 0; i < size; i++)
        {
            difficulties[i] = false;
        }
    }
}
