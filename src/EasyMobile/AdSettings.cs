/*
 * Defines the enumerations for advertising configuration: networks, ad formats, automatic loading
 * modes, banner networks and positions, child-directed treatment, orientation, and EEA countries,
 * region status and region-check methods. The types hold no logic; only BannerAdNetwork ties its
 * values to another enum.
 */
using UnityEngine;

namespace EasyMobile
{
    public enum AdNetwork
    {
        None,
        AdColony,
        AdMob,
        AudienceNetwork,
        Chartboost,
        Heyzap,
        IronSource,
        MoPub,
        TapJoy,
        UnityAds
    }

    public enum AdType
    {
        Banner,
        Interstitial,
        Rewarded
    }

    public enum AutoAdLoadingMode
    {
        None,
        LoadDefaultAds,
        LoadAllDefinedPlacements
    }

    /// <summary>
    /// Each member equals the AdNetwork member of the same name, so a cast keeps the network:
    /// (AdNetwork)BannerAdNetwork.Heyzap is AdNetwork.Heyzap, value 5, while Chartboost, 4, has no
    /// banner counterpart.
    /// </summary>
    public enum BannerAdNetwork
    {
        None = AdNetwork.None,
        AdMob = AdNetwork.AdMob,
        AudienceNetwork = AdNetwork.AudienceNetwork,
        Heyzap = AdNetwork.Heyzap,
        IronSource = AdNetwork.IronSource,
        MoPub = AdNetwork.MoPub
    }

    public enum BannerAdPosition
    {
        Top,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }

    /// <summary>
    /// Explicit values keep Unspecified at 0, so an unset value means Unspecified.
    /// </summary>
    public enum AdChildDirectedTreatment
    {
        // The publisher has not selected if they want to mark their content as child-directed.
        Unspecified = 0,

        // The publisher has indicated that they do want their content treated as child-directed.
        Yes = 1,

        // The publisher has indicated that they don't want their content treated as child-directed.
        No = 2
    }

    public enum AdOrientation
    {
        AdOrientationPortrait,
        AdOrientationLandscape,
        AdOrientationAll
    }

    /// <summary>
    /// None is member 0, so an unset value reads None rather than a country.
    /// </summary>
    public enum EEACountries
    {
        None,
        AT,
        BE,
        BG,
        HR,
        CY,
        CZ,
        DK,
        EE,
        FI,
        FR,
        DE,
        GR,
        HU,
        IE,
        IT,
        LV,
        LT,
        LU,
        MT,
        NL,
        PL,
        PT,
        RO,
        SK,
        SI,
        ES,
        SE,
        GB,
        GF,
        PF,
        TF,
        EL,
        UK,
        IS,
        LI,
        NO,
        CH,
        AL,
        BA,
        MK,
        XK,
        ME,
        RS,
        TR
    }

    /// <summary>
    /// Unknown is 0, the value an unset status holds.
    /// </summary>
    public enum EEARegionStatus
    {
        Unknown,
        InEEA,
        NotInEEA
    }

    public enum EEARegionValidationMethods
    {
        GoogleService,
        Telephony,
        Timezone,
        Locale
    }
}
