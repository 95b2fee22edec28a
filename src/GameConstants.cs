/*
 * Collects the game's fixed numbers and strings in one struct. These cover the build code, timings
 * for menus, analysis, items and the fortune wheel, grid bounds, token ranges per difficulty,
 * tutorial level paths, privacy keys, frame targets and fortune reward chances. Two static helpers
 * turn a difficulty into its unlock price from ShopConstants and a star count into the frame
 * thresholds around it. It holds no instance state, so every member is reached through the type
 * name.
 */
using UnityEngine;

public struct GameConstants
{
    public const int BUILD_VERSION_CODE = 27;
    public const string GOOGLE_PLAY_URL = "https://play.google.com/store/apps/details?id=com.example.aztec.flip";

    //##############################################################################################################
    //# COMMON CONSTANDS
    //##############################################################################################################

    public const float AD_REFRESH_INTERVAL = 0.5f;
    public const float AD_INTERVAL_IN_SECONDS = 90f;
    public const float SHOP_AVAILABILITY_REFRESH_TIME = 0.5f;
    public const string LAYER_NAME_FOREGROUND = "Foreground";
    public const string LAYER_NAME_HIGHLIGHT = "Highlight";
    /// <summary>
    /// DataManager joins this name to the desktop folder in the editor, or to persistentDataPath on
    /// device.
    /// </summary>
    public const string FILE_NAME_PLAYER_DATA = "playerData.json";
    public const string TUTORIAL_LEVEL_PATH_DEFAULT_TURN = "Levels/Tutorial_Default_Turn";
    public const string TUTORIAL_LEVEL_PATH_STAR_COUNTER = "Levels/Tutorial_Star_Counter";
    public const string TUTORIAL_LEVEL_PATH_TURN_COUNTER = "Levels/Tutorial_Turn_Counter";
    public const string TUTORIAL_LEVEL_PATH_STAR_O_METER = "Levels/Tutorial_Star_O_Meter";
    public const string TUTORIAL_LEVEL_PATH_FREEZE = "Levels/Tutorial_Freeze";
    public const string TUTORIAL_LEVEL_PATH_TELEPORT = "Levels/Tutorial_Teleport";
    public const string TUTORIAL_LEVEL_PATH_LIGHTNING = "Levels/Tutorial_Lightning";
    public const string TUTORIAL_LEVEL_PATH_HINTS = "Levels/Tutorial_Default_Hints";

    //##############################################################################################################
    //# LEVEL
    //##############################################################################################################

    public const int MIN_COLS = 2;
    /// <summary>
    /// Grid bounds run from 2 to 8 per side, so a grid holds between 4 and 64 cells.
    /// </summary>
    public const int MIN_ROWS = 2;
    public const int MAX_ROWS = 8;
    public const int MAX_COLS = 8;
    public const float TOKEN_ANIMATION_STEP_TIME = 0.025f;
    public const string TOKEN_PREFAB_PATH = "Prefabs/Token";
    /// <summary>
    /// Token count ranges per difficulty run on without gaps; the divinity cap of 64 equals MAX_ROWS
    /// times MAX_COLS.
    /// </summary>
    public const int LEVEL_MIN_TOKENS_NOVICE = 9;
    public const int LEVEL_MAX_TOKENS_NOVICE = 15;
    public const int LEVEL_MIN_TOKENS_EXPERT = 16;
    public const int LEVEL_MAX_TOKENS_EXPERT = 20;
    public const int LEVEL_MIN_TOKENS_MASTER = 21;
    public const int LEVEL_MAX_TOKENS_MASTER = 30;
    public const int LEVEL_MIN_TOKENS_LEGEND = 31;
    public const int LEVEL_MAX_TOKENS_LEGEND = 40;
    public const int LEVEL_MIN_TOKENS_DIVINITY = 41;
    public const int LEVEL_MAX_TOKENS_DIVINITY = 64;

    //##############################################################################################################
    //# PLAYER
    //##############################################################################################################

    public const float TRY_AGAIN_TEXT_FADE_IN_TIME = 1.25f;
    public const float TRY_AGAIN_TEXT_FADE_OUT_TIME = 0.75f;
    public const float ANALYSIS_STAR_DROP_TIME = 0.5f;
    public const float ANALYSIS_STAR_DROP_SCALE = 10f;
    public const float ANALYSIS_STAR_DROP_HEIGHT = 1000f;
    public const float ANALYSIS_REWARD_TIME = 3.0f;
    public const float ANALYSIS_REWARD_DELAY = 0.75f;
    public const float ANALYSIS_ENDING_DELAY = 0.5f;
    public const int PLAYER_MAX_REQUIRED_XP = 3000;
    public const int PLAYER_XP_INCREASE_CAP_LEVEL = 100;
    /// <summary>
    /// Returns the ShopConstants price for each known difficulty; any other value gets
    /// int.MaxValue, the highest price an int can hold.
    /// </summary>
    public static int GetUnlockPrice(Difficulty difficulty)
    {
        switch (difficulty)
        {
            case Difficulty.NOVICE: return ShopConstants.UNLOCK_NOVICE;

            case Difficulty.EXPERT: return ShopConstants.UNLOCK_EXPERT;

            case Difficulty.MASTER: return ShopConstants.UNLOCK_MASTER;

            case Difficulty.LEGEND: return ShopConstants.UNLOCK_LEGEND;

            case Difficulty.DIVINITY: return ShopConstants.UNLOCK_DIVINITY;

            default: return int.MaxValue;
        }
    }

    /// <summary>
    /// Returns the next frame threshold above the star count: 0 or 100 gives 125, 125 or 300 gives
    /// 375, 400 gives 875, and 875 or more gives int.MaxValue because there is no higher frame.
    /// Negative counts fall through to 125.
    /// </summary>
    public static int GetCurrentFrameTarget(int collectedStars)
    {
        if(collectedStars >= GameConstants.GOLD_FRAME_TARGET)
        {
            return int.MaxValue;
        }
        else if(collectedStars >= GameConstants.SILVER_FRAME_TARGET && collectedStars < GameConstants.GOLD_FRAME_TARGET)
        {
            return GameConstants.GOLD_FRAME_TARGET;
        }
        else if(collectedStars >= GameConstants.BRONZE_FRAME_TARGET && collectedStars < GameConstants.SILVER_FRAME_TARGET)
        {
            return GameConstants.SILVER_FRAME_TARGET;
        }
        return GameConstants.BRONZE_FRAME_TARGET;
    }

    /// <summary>
    /// Returns the threshold already reached, or 0 below bronze. With GetCurrentFrameTarget it
    /// brackets progress: 200 stars gives 125 here and 375 there, and 900 gives 875 and
    /// int.MaxValue.
    /// </summary>
    public static int GetPreviousFrameTarget(int collectedStars)
    {
        if (collectedStars >= GameConstants.GOLD_FRAME_TARGET)
        {
            return GameConstants.GOLD_FRAME_TARGET;
        }
        else if (collectedStars >= GameConstants.SILVER_FRAME_TARGET && collectedStars < GameConstants.GOLD_FRAME_TARGET)
        {
            return GameConstants.SILVER_FRAME_TARGET;
        }
        else if (collectedStars >= GameConstants.BRONZE_FRAME_TARGET && collectedStars < GameConstants.SILVER_FRAME_TARGET)
        {
            return GameConstants.BRONZE_FRAME_TARGET;
        }
        return 0;
    }

    //##############################################################################################################
    //# SPINNER
    //##############################################################################################################

    public const int SPINNER_MAX_SIZE = 400;

    //##############################################################################################################
    //# ITEMS
    //##############################################################################################################

    public const float TELEPORT_ANIMATION_SWAP_DELAY = 2f;
    public const float LIGHTNING_FLIP_TURN_DELAY = 0.85f;
    public const float LIGHTNING_STRIKE_DELAY = 0.50f;

    //##############################################################################################################
    //# WHEEL OF FORTUNE
    //##############################################################################################################

    public const float WHEEL_OF_FORTUNE_MAX_SPEED = 4000f;
    public const float WHEEL_OF_FORTUNE_TIME_TO_MAX_SPEED = 0.5f;
    public const float WHEEL_OF_FORTUNE_TIME_TO_STOP = 4f;
    public const float WHEEL_OF_FORTUNE_BRAKING_SPEED_THRESHOLD = 5f;
    public const float WHEEL_OF_FORTUNE_REWARD_DELAY = 0.5f;

    //##############################################################################################################
    //# OPEN/CLOSE TIME
    //##############################################################################################################

    public const float WHEEL_OF_FORTUNE_OPEN_CLOSE_TIME = 1f;
    public const float MENU_BUTTON_SLIDE_IN_TIME = 0.75f;
    public const float SHOP_OPEN_CLOSE_TIME = 1f;
    public const float BACKGROUND_BLACK_FILL_FADE_IN_OUT_TIME = 1f;
    public const float DIALOG_FADE_IN_OUT_TIME = 0.25f;
    public const float TUTORIAL_DIALOG_FADE_IN_OUT_TIME = 0.25f;
    public const float ANALYSIS_FADE_IN_OUT_TIME = 1f;
    public const float QUEST_BOX_MOVE_IN_OUT_TIME = 1f;
    public const float QUEST_BOX_FADE_IN_TIME = 1f;
    public const float QUEST_BOX_FADE_OUT_TIME = 0.875f;

    public const int TUTORIAL_REWARD_COINS = 1000;
    public const int TUTORIAL_REWARD_ITEMS = 3;

    //##############################################################################################################
    //# PRIVACY COMPONENT
    //##############################################################################################################

    public const string PRIVACY_ADVERTISING_TOGGLE = "advertising.toggle";
    public const string PRIVACY_ANALYTICS_TOGGLE = "analytics.toggle";
    public const string PRIVACY_MARKETING_TOGGLE = "marketing.toggle";
    public const string PRIVACY_ACCEPT_BUTTON = "accept.button";
    public const string PRIVACY_CONSENT_GIVEN = "consentGiven";

    //##############################################################################################################
    //# PROGRESS FRAME
    //##############################################################################################################

    public const int BRONZE_FRAME_TARGET = 125;
    /// <summary>
    /// The frame helpers assume bronze &lt; silver &lt; gold; reordering these values changes which
    /// branch matches first.
    /// </summary>
    public const int SILVER_FRAME_TARGET = 375;
    public const int GOLD_FRAME_TARGET = 875;

    //##############################################################################################################
    //# FORTUNA
    //##############################################################################################################

    public const int LEVELS_REQUIRED_FOR_SUPER_FORTUNA = 3;

    //NORMAL
    public const float COINS_100_CHANCE_NORMAL = 0.6f;
    /// <summary>
    /// The six normal chances add up to 1.0 (0.6 + 0.2 + 0.08 + 0.05 + 0.04 + 0.03).
    /// </summary>
    public const float COINS_200_CHANCE_NORMAL = 0.2f;
    public const float COINS_500_CHANCE_NORMAL = 0.08f;
    public const float TELEPORT_CHANCE_NORMAL = 0.05f;
    public const float FREEZE_CHANCE_NORMAL = 0.04f;
    public const float LIGHTNING_CHANCE_NORMAL = 0.03f;

    //SUPER_FORTUNA
    public const float COINS_100_CHANCE_SUPER = 0.0f;
    /// <summary>
    /// The super chances also total 1.0 (0 + 0.6 + 0.2 + 0.067 + 0.067 + 0.066), with no weight on
    /// 100 coins. The three item chances share 0.2.
    /// </summary>
    public const float COINS_200_CHANCE_SUPER = 0.6f;
    public const float COINS_500_CHANCE_SUPER = 0.2f;
    public const float TELEPORT_CHANCE_SUPER = 0.067f;
    public const float FREEZE_CHANCE_SUPER = 0.067f;
    public const float LIGHTNING_CHANCE_SUPER = 0.066f;
}
