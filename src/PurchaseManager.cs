/*
 * Coin purchases finish inside PurchaseItemWithCoins: the price is checked and taken, the offer is
 * granted, the data is saved and the listener is answered before the method returns. Store
 * purchases are split in two. PurchaseItem keeps the caller's listener in m_storeListener and asks
 * InAppPurchasing to buy, and the answer comes back through the completed or failed handler, which
 * grants, saves and hands the result to that listener. The handlers are subscribed once, when
 * Instance first builds the singleton, and they stay subscribed from then on.
 */
using UnityEngine;
using EasyMobile;


/// <summary>
/// Singleton that charges coin purchases and buys real-money products through the store, grants
/// what was bought to the player's data, saves it and answers the purchase's listener.
/// </summary>
public class PurchaseManager
{
    //##############################################################################################################
    //# INSTANCES
    //##############################################################################################################

    private static PurchaseManager m_instance;

    /// <summary>
    /// The first read builds the instance, and with it the store event subscriptions; every later
    /// read returns that same object, so the handlers are never subscribed twice.
    /// </summary>
    public static PurchaseManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new PurchaseManager();
            }
            return m_instance;
        }
    }

    //##############################################################################################################
    //# PRIVATE CLASS VARIABLES
    //##############################################################################################################

    /// <summary>
    /// Listener of the store purchase in progress; the store answers each purchase once.
    /// </summary>
    private IPurchaseListener m_storeListener;

    private PurchaseManager()
    {
        // Nothing unsubscribes these, so the singleton handles every store answer, including
        // answers to purchases not started through PurchaseItem.
        InAppPurchasing.PurchaseCompleted += OnStorePurchaseCompleted;
        InAppPurchasing.PurchaseFailed += OnStorePurchaseFailed;
    }

    //##############################################################################################################
    //# PUBLIC SECTION
    //##############################################################################################################

    public bool IsReadyForIAP()
    {
        // Only the store's initialization is checked here; PurchaseItem reports a false result as
        // FAIL_NO_INTERNET.
        return InAppPurchasing.IsInitialized();
    }

    /// <summary>
    /// HINT and DOUBLE_XP grant nothing here; the caller runs their action on success.
    /// </summary>
    public void PurchaseItemWithCoins(OfferType type, int amount, float price, IPurchaseListener listener)
    {
        PlayerData playerData = DataManager.Instance.PlayerData;
        // Having exactly the price is enough: 50 coins buy a 50-coin offer and leave 0.
        if (playerData.coins < price)
        {
            listener.OnPurchaseFailed(PurchaseMessage.FAIL_INSUFFICIENT_FUNDS);
            return;
        }

        // The price is cast to int, dropping any fraction, so a price of 120.7 takes 120 coins;
        // the change is kept only by SavePlayerData below.
        DataManager.Instance.ModifyPlayerDataFunds(-(int)price, DataManager.DataType.COINS);

        switch (type)
        {
            // The five unlock offers write straight into playerData, the object the funds check
            // read, indexing difficultyStates by the offer's enum value.
            case OfferType.UNLOCK_NOVICE:
            case OfferType.UNLOCK_EXPERT:
            case OfferType.UNLOCK_MASTER:
            case OfferType.UNLOCK_LEGEND:
            case OfferType.UNLOCK_DIVINITY:
                {
                    // The UNLOCK_ offers run in the same order as the difficulties.
                    playerData.difficultyStates[(int)type] = true;
                    break;
                }

            case OfferType.FREEZE:
                {
                    // amount is the number of items added to that stock, e.g. 3 freezes on top of
                    // what the player already holds.
                    DataManager.Instance.ModifyPlayerDataFunds(amount, DataManager.DataType.FREEZE);
                    break;
                }

            case OfferType.TELEPORT:
                {
                    DataManager.Instance.ModifyPlayerDataFunds(amount, DataManager.DataType.TELEPORT);
                    break;
                }

            case OfferType.LIGHTNING:
                {
                    DataManager.Instance.ModifyPlayerDataFunds(amount, DataManager.DataType.LIGHTNING);
                    break;
                }

            // Any other offer type lands here: its coins are still taken and saved, and the
            // listener still hears success.
            default:
                {
                    break;
                }
        }

        // Saving after both the deduction and the grant stores them together, and the listener is
        // answered only after the save call.
        DataManager.Instance.SavePlayerData();
        listener.OnPurchaseSuccessful();
    }

    /// <summary>
    /// productName is one of the EM_IAPConstants product names.
    /// </summary>
    public void PurchaseItem(string productName, IPurchaseListener listener)
    {
        // Refusing before the listener is stored leaves any pending store listener untouched.
        if (!IsReadyForIAP())
        {
            listener.OnPurchaseFailed(PurchaseMessage.FAIL_NO_INTERNET);
            return;
        }

        // Only one store purchase is tracked: a second call before the store answers replaces this
        // listener, which then gets no answer.
        m_storeListener = listener;
        // The listener is stored first because the answer, through the handlers subscribed in the
        // constructor, may come before Purchase returns.
        InAppPurchasing.Purchase(productName);
    }

    //##############################################################################################################
    //# STORE - PRIVATE SECTION
    //##############################################################################################################

    private void OnStorePurchaseCompleted(IAPProduct product)
    {
        // Fortuna and Super Fortuna products use the same VOUCHER_ amounts and differ only in the
        // fund they fill.
        switch (product.Name)
        {
            case EM_IAPConstants.Product_Coins_Small:
                DataManager.Instance.ModifyPlayerDataFunds(ShopConstants.COINS_SMALL_AMOUNT, DataManager.DataType.COINS);
                break;
            case EM_IAPConstants.Product_Coins_Normal:
                DataManager.Instance.ModifyPlayerDataFunds(ShopConstants.COINS_NORMAL_AMOUNT, DataManager.DataType.COINS);
                break;
            case EM_IAPConstants.Product_Coins_Big:
                DataManager.Instance.ModifyPlayerDataFunds(ShopConstants.COINS_BIG_AMOUNT, DataManager.DataType.COINS);
                break;
            case EM_IAPConstants.Product_Coins_Huge:
                DataManager.Instance.ModifyPlayerDataFunds(ShopConstants.COINS_HUGE_AMOUNT, DataManager.DataType.COINS);
                break;

            case EM_IAPConstants.Product_Fortuna_Small:
                DataManager.Instance.ModifyPlayerDataFunds(ShopConstants.VOUCHER_SMALL_AMOUNT, DataManager.DataType.FORTUNA);
                break;
            case EM_IAPConstants.Product_Fortuna_Normal:
                DataManager.Instance.ModifyPlayerDataFunds(ShopConstants.VOUCHER_NORMAL_AMOUNT, DataManager.DataType.FORTUNA);
                break;
            case EM_IAPConstants.Product_Fortuna_Big:
                DataManager.Instance.ModifyPlayerDataFunds(ShopConstants.VOUCHER_BIG_AMOUNT, DataManager.DataType.FORTUNA);
                break;
            case EM_IAPConstants.Product_Fortuna_Huge:
                DataManager.Instance.ModifyPlayerDataFunds(ShopConstants.VOUCHER_HUGE_AMOUNT, DataManager.DataType.FORTUNA);
                break;

            case EM_IAPConstants.Product_Super_Fortuna_Small:
                DataManager.Instance.ModifyPlayerDataFunds(ShopConstants.VOUCHER_SMALL_AMOUNT, DataManager.DataType.SUPER_FORTUNA);
                break;
            case EM_IAPConstants.Product_Super_Fortuna_Normal:
                DataManager.Instance.ModifyPlayerDataFunds(ShopConstants.VOUCHER_NORMAL_AMOUNT, DataManager.DataType.SUPER_FORTUNA);
                break;
            case EM_IAPConstants.Product_Super_Fortuna_Big:
                DataManager.Instance.ModifyPlayerDataFunds(ShopConstants.VOUCHER_BIG_AMOUNT, DataManager.DataType.SUPER_FORTUNA);
                break;
            case EM_IAPConstants.Product_Super_Fortuna_Huge:
                DataManager.Instance.ModifyPlayerDataFunds(ShopConstants.VOUCHER_HUGE_AMOUNT, DataManager.DataType.SUPER_FORTUNA);
                break;

            case EM_IAPConstants.Product_No_Ads:
                DataManager.Instance.PlayerData.noAds = true;
                break;

            // An unknown product is logged, but the data is still saved and the listener is still
            // told of success.
            default:
                Debug.LogWarning("Purchased product " + product.Name + " grants nothing!");
                break;
        }

        DataManager.Instance.SavePlayerData();

        // The field is read and cleared before calling out, so a listener that starts a new
        // purchase from its callback keeps its new listener. With no listener pending, the grant
        // and save still happen.
        IPurchaseListener listener = m_storeListener;
        m_storeListener = null;
        if (listener != null)
        {
            listener.OnPurchaseSuccessful();
        }
    }

    /// <summary>
    /// An unpaid or failed store purchase has no message of its own, so listeners get NONE.
    /// </summary>
    private void OnStorePurchaseFailed(IAPProduct product, string reason)
    {
        Debug.Log("Store purchase failed: " + reason);

        // Same hand-off as on completion; nothing was granted, so nothing is saved.
        IPurchaseListener listener = m_storeListener;
        m_storeListener = null;
        if (listener != null)
        {
            listener.OnPurchaseFailed(PurchaseMessage.NONE);
        }
    }
}
