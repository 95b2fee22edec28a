// Stand-in for EasyMobile's Advertising: a plain ad network whose interstitial and rewarded ads are
// always loaded; a shown interstitial closes at once (InterstitialAdCompleted) and a shown rewarded
// ad is watched to the end (RewardedAdCompleted). RewardedAdSkipped is never raised.
using System;

namespace EasyMobile
{
    /// <summary>
    /// Only None and UnityAds are declared here; EasyMobile's enum also lists its other supported
    /// ad networks.
    /// </summary>
    public enum InterstitialAdNetwork
    {
        None = AdNetwork.None,
        UnityAds = AdNetwork.UnityAds
    }

    public enum RewardedAdNetwork
    {
        None = AdNetwork.None,
        UnityAds = AdNetwork.UnityAds
    }

    public class AdPlacement
    {
        public static readonly AdPlacement Default = new AdPlacement("Default");

        private AdPlacement(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public static class Advertising
    {
        public static event Action<InterstitialAdNetwork, AdPlacement> InterstitialAdCompleted;
        public static event Action<RewardedAdNetwork, AdPlacement> RewardedAdCompleted;
        public static event Action<RewardedAdNetwork, AdPlacement> RewardedAdSkipped;

        private static ConsentStatus s_dataPrivacyConsent = ConsentStatus.Unknown;

        public static ConsentStatus DataPrivacyConsent
        {
            get { return s_dataPrivacyConsent; }
        }

        public static void GrantDataPrivacyConsent()
        {
            s_dataPrivacyConsent = ConsentStatus.Granted;
        }

        public static void RevokeDataPrivacyConsent()
        {
            s_dataPrivacyConsent = ConsentStatus.Revoked;
        }

        public static bool IsInterstitialAdReady()
        {
            return true;
        }

        public static void ShowInterstitialAd()
        {
            if (InterstitialAdCompleted != null)
            {
                // This is raised inside the call, before ShowInterstitialAd returns, while
                // EasyMobile raises it only after the player closes the ad.
                InterstitialAdCompleted(InterstitialAdNetwork.UnityAds, AdPlacement.Default);
            }
        }

        public static bool IsRewardedAdReady()
        {
            return true;
        }

        public static void ShowRewardedAd()
        {
            if (RewardedAdCompleted != null)
            {
                RewardedAdCompleted(RewardedAdNetwork.UnityAds, AdPlacement.Default);
            }
        }
    }
}
