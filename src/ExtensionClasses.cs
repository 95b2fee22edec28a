using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Small helpers shared by views and models.
/// </summary>
public static class ExtensionClasses
{
    /// <summary>
    /// True only while all three consent toggles are stored as 1; a missing key reads as 0.
    /// </summary>
    public static bool FullConsentGiven()
    {
        return PlayerPrefs.GetInt(GameConstants.PRIVACY_ADVERTISING_TOGGLE) == 1
            && PlayerPrefs.GetInt(GameConstants.PRIVACY_ANALYTICS_TOGGLE) == 1
            && PlayerPrefs.GetInt(GameConstants.PRIVACY_MARKETING_TOGGLE) == 1;
    }

    /// <summary>
    /// At least two digits: 5 gives "05", 12 gives "12", 150 gives "150".
    /// </summary>
    public static string GetTwoDigitNumberString(this int value)
    {
        return value.ToString("00");
    }

    /// <summary>
    /// Fisher-Yates shuffle in place. Uses RandomNumber, since LevelGeneratorUtil shuffles on a
    /// worker thread where UnityEngine.Random may not be used.
    /// </summary>
    public static void Shuffle<T>(this List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = RandomNumber.Between(0, i);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
    }
}
