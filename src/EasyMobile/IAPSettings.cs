/*
 * Enumerates purchase stores, an Android store subset, and product kinds. IAPAndroidStore lists
 * GooglePlay through XiaomiMiPay in IAPStore's order, so those five share values 0 to 4.
 */
using UnityEngine;

namespace EasyMobile
{
    public enum IAPStore
    {
        GooglePlay,
        AmazonAppStore,
        CloudMoolah,
        SamsungApps,
        XiaomiMiPay,
        MacAppStore,
        AppleAppStore,
        WinRT,
        TizenStore,
        FacebookStore
    }

    public enum IAPAndroidStore
    {
        GooglePlay,
        AmazonAppStore,
        CloudMoolah,
        SamsungApps,
        XiaomiMiPay,
        NotSpecified
    }

    public enum IAPProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }
}
