using UnityEngine;
using EasyMobile;


/// <summary>
/// Singleton that shows interstitials at most every GameConstants.AD_INTERVAL_IN_SECONDS and
/// rewarded ads, and runs the caller's action when an ad has closed.
/// </summary>
public class AdManager
{
    //##############################################################################################################
    //# INSTANCES
    //##############################################################################################################

    private static AdManager m_instance;

    public static AdManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new AdManager();
            }
            return m_instance;
        }
    }

    //##############################################################################################################
    //# ACTIONS
    //##############################################################################################################

    /// <summary>
    /// Runs when the interstitial has closed, or at once when no interstitial is due.
    /// </summary>
    public System.Action InterstitialAction;

    /// <summary>
    /// Runs when a rewarded ad was watched to the end.
    /// </summary>
    public System.Action RewardedAdAction;

    /// <summary>
    /// Runs when a rewarded ad was skipped, so no reward is given.
    /// </summary>
    public System.Action CancelAction;

    //##############################################################################################################
    //# PRIVATE CLASS VARIABLES
    //##############################################################################################################

    private bool m_interstitialShown;
    private float m_lastInterstitialTime;

    private AdManager()
    {
        Advertising.InterstitialAdCompleted += OnInterstitialAdCompleted;
        Advertising.RewardedAdCompleted += OnRewardedAdCompleted;
        Advertising.RewardedAdSkipped += OnRewardedAdSkipped;
    }

    //##############################################################################################################
    //# PUBLIC SECTION
    //##############################################################################################################

    public void ShowInterstitial()
    {
        // The first interstitial is due at once, every later one after the interval.
        bool due = !m_interstitialShown || Time.time - m_lastInterstitialTime >= GameConstants.AD_INTERVAL_IN_SECONDS;
        if (due && Advertising.IsInterstitialAdReady())
        {
            m_interstitialShown = true;
            m_lastInterstitialTime = Time.time;
            Debug.Log("Showing interstitial ad");
            Advertising.ShowInterstitialAd();
        }
        else
        {
            RunAction(InterstitialAction);
        }
    }

    public bool IsRewardedAdReady()
    {
        return Advertising.IsRewardedAdReady();
    }

    /// <summary>
    /// The mode is only logged; the caller's RewardedAdAction grants the reward.
    /// </summary>
    public void ShowRewardedAd(AdOptionsController.AdOptionsMode mode)
    {
        Debug.Log("Showing rewarded ad for " + mode);
        Advertising.ShowRewardedAd();
    }

    //##############################################################################################################
    //# ADVERTISING EVENTS - PRIVATE SECTION
    //##############################################################################################################

    private void OnInterstitialAdCompleted(InterstitialAdNetwork network, AdPlacement placement)
    {
        RunAction(InterstitialAction);
    }

    private void OnRewardedAdCompleted(RewardedAdNetwork network, AdPlacement placement)
    {
        RunAction(RewardedAdAction);
    }

    private void OnRewardedAdSkipped(RewardedAdNetwork network, AdPlacement placement)
    {
        RunAction(CancelAction);
    }

    private void RunAction(System.Action action)
    {
        if (action != null)
        {
            action();
        }
    }
}
