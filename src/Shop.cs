/*
 * Shop window that builds six category panels of four offer slots each in Awake. Coins, fortuna
 * and super fortuna are sold for real money through in-app purchasing; freeze, teleport and
 * lightning items have fixed in-game prices. Show slides the window in with iTween and fades in a
 * black backdrop; its callback scrolls to a requested category and turns input back on. Close
 * reverses this and reports to ShopController. Real-money slots stay disabled until Update sees
 * PurchaseManager report IAP ready, and then receive store prices and discount percentages.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using I2.Loc;
using System;
using MagneticScrollView;
using TMPro;
using System.Linq;
using EasyMobile;

public class Shop : MonoBehaviour, IFocusable, IPlayerDataFundsListener
{
    public GameObject ShopWindow;
    public MagneticScrollRect magnetScrollView;
    public Transform viewPortTransform;
    public GameObject shopPanelPrefab;
    public GameObject offerSlotPrefab;
    public TouchComponent closeButton;
    public TextMeshProUGUI freezesDisplayText;
    public TextMeshProUGUI teleportsDisplayText;
    public TextMeshProUGUI lightningsDisplayText;
    public TextMeshProUGUI fortunasDisplayText;
    public TextMeshProUGUI superFortunasDisplayText;
    public TextMeshProUGUI coinsDisplayText;


    private ShopController m_shopController;

    public List<ShopCategoryButton> categoryButtons;

    private GameObject m_shopPanelCache;

    private OfferSlot m_offerSlotCache;
    private ShopCategoryButton m_activeButton;
    private int m_currentIndex;
    private bool m_shopBuilt;
    /// <summary>
    /// Each list holds four {amount, price} pairs built by CreateOffers.
    /// </summary>
    private List<float[]> m_coinPrices;
    private List<float[]> m_freezePrices;
    private List<float[]> m_teleportPrices;
    private List<float[]> m_lightningPrices;
    private List<float[]> m_fortunaPrices;
    private List<float[]> m_superFortunaPrices;
    private List<OfferSlot> m_offerSlotsTotal;

    /// <summary>
    /// The coin, fortuna and super fortuna slots, whose availability follows in-app purchasing
    /// readiness.
    /// </summary>
    private List<OfferSlot> m_dependingOffers;
    /// <summary>
    /// Grouped by type for the per-category discount calculation.
    /// </summary>
    private List<OfferSlot> m_coinOffers;
    private List<OfferSlot> m_fortunaOffers;
    private List<OfferSlot> m_superFortunaOffers;

    /// <summary>
    /// Categories in build order. Index i matches panel i, category button i and the scroll view's
    /// page index.
    /// </summary>
    private List<OfferType> m_offerTypes;
    private Dictionary<GameObject, CanvasGroup> m_shopPanelDictionary;
    private List<GameObject> m_shopPanels;

    private bool m_initialized;
    /// <summary>
    /// Category requested in Show and applied once the opening tween ends.
    /// </summary>
    private OfferType m_scrollTarget;
    private bool m_enableControlsOnStart;
    private bool m_onlineShopInitialized;
    /// <summary>
    /// Set during the slide-in so that Update does not enable real-money slots while all controls
    /// are meant to stay off.
    /// </summary>
    private bool m_isInOpeningAnimation;
    private Image m_blackFill;
    private RectTransform m_rectTransform;


    private void Awake()
    {

        // m_initialized also keeps EnableDependingOffers from running before the slots exist.
        if (!m_initialized)
        {
            m_blackFill = GetComponent<Image>();
            m_rectTransform = GetComponent<RectTransform>();

            for (int i = 0, numButtons = categoryButtons.Count; i < numButtons; i++)
            {
                // A copy is made on each iteration, so every lambda captures its own index rather
                // than the shared loop variable.
                int index = i;
                categoryButtons[i].SetOnClick(() =>
                {
                    AudioManager.instance.Play("Button");
                    ScrollToOfferAtIndex(index);
                });
            }

            m_offerSlotsTotal = new List<OfferSlot>();

            m_dependingOffers = new List<OfferSlot>();
            m_coinOffers = new List<OfferSlot>();
            m_fortunaOffers = new List<OfferSlot>();
            m_superFortunaOffers = new List<OfferSlot>();

            m_shopPanels = new List<GameObject>();
            m_shopPanelDictionary = new Dictionary<GameObject, CanvasGroup>();
            m_offerTypes = new List<OfferType>();
            // m_shopController must already be set through SetShopController, because its method
            // is bound here.
            closeButton.SetOnClick(m_shopController.OnCloseTouched);


            CreateOffers();

            if (!m_shopBuilt)
            {
                // Build order fixes the category indices: coins 0, fortuna 1, super fortuna 2,
                // freeze 3, teleport 4, lightning 5. The categoryButtons list must follow this
                // order. The realMoney flag marks the store-priced categories.
                BuildOffer("CoinsPanel", OfferType.COINS, LocalizationManager.GetTermTranslation(LocalizationKeys.COINS), "CoinsOffer", true, m_coinPrices);
                BuildOffer("FortunaPanel", OfferType.FORTUNA, LocalizationManager.GetTermTranslation(LocalizationKeys.FORTUNA), "FortunaOffer", true, m_fortunaPrices);
                BuildOffer("SuperFortunaPanel", OfferType.SUPER_FORTUNA, LocalizationManager.GetTermTranslation(LocalizationKeys.SUPER_FORTUNA), "SuperFortunaOffer", true, m_superFortunaPrices);
                BuildOffer("FreezePanel", OfferType.FREEZE, LocalizationManager.GetTermTranslation(LocalizationKeys.FREEZE), "FreezeOffer", false, m_freezePrices);
                BuildOffer("TeleportPanel", OfferType.TELEPORT, LocalizationManager.GetTermTranslation(LocalizationKeys.TELEPORT), "TeleportOffer", false, m_teleportPrices);
                BuildOffer("LightningPanel", OfferType.LIGHTNING, LocalizationManager.GetTermTranslation(LocalizationKeys.LIGHTNING), "LightningOffer", false, m_lightningPrices);

                m_shopBuilt = true;
            }

            // Only the first panel is revealed here; OnFinishedAligningElements reveals the
            // others.
            m_shopPanels[0].SetActive(true);

            CanvasGroup canvasGroupCache = null;

            try
            {
                // A missing key leaves canvasGroupCache null. The alpha write then throws and
                // lands in the catch, which only logs.
                m_shopPanelDictionary.TryGetValue(m_shopPanels[0], out canvasGroupCache);
                canvasGroupCache.alpha = 1.0f;
            }
            catch (Exception e)
            {
                Debug.LogError("Could not find panel in dictionary: " + e);
            }

            m_initialized = true;
        }
    }

    private void Update()
    {
        // Polled every frame until IAP readiness is first seen, then latched until the next
        // OnEnable.
        if (!m_isInOpeningAnimation && !m_onlineShopInitialized && PurchaseManager.Instance.IsReadyForIAP())
        {
            m_onlineShopInitialized = true;
            EnableDependingOffers();
        }
    }

    private void OnEnable()
    {
        // Every activation restarts the wait: real-money slots are disabled, and Update turns them
        // back on once IAP is ready.
        m_onlineShopInitialized = false;
        DisableDependingOffers();
    }

    public void UpdateFunds()
    {
        // Refreshes all six balance labels from player data when the funds listener is notified.
        freezesDisplayText.text = DataManager.Instance.PlayerData.freezeItems.GetTwoDigitNumberString();
        teleportsDisplayText.text = DataManager.Instance.PlayerData.teleportItems.GetTwoDigitNumberString();
        lightningsDisplayText.text = DataManager.Instance.PlayerData.lightningItems.GetTwoDigitNumberString();
        fortunasDisplayText.text = DataManager.Instance.PlayerData.fortunaCoins.GetTwoDigitNumberString();
        superFortunasDisplayText.text = DataManager.Instance.PlayerData.superFortunaCoins.GetTwoDigitNumberString();
        coinsDisplayText.text = DataManager.Instance.PlayerData.coins.GetTwoDigitNumberString();
    }

    public void Show(OfferType offerType, bool enableControlsOnStart = true)
    {
        // Stored for ShopStartAnimationCallback, which runs after the slide-in.
        m_enableControlsOnStart = enableControlsOnStart;
        gameObject.SetActive(true);
        magnetScrollView.ResetScroll();

        FadeInBlackFill();

        // Selection returns to the first category to match ResetScroll, and the previously active
        // button is deselected first.
        m_currentIndex = 0;
        if (m_activeButton != null)
        {
            m_activeButton.Deselect();
        }
        m_activeButton = categoryButtons[m_currentIndex];
        m_activeButton.Select();

        m_scrollTarget = offerType;

        // Input stays off during the slide-in.
        DisableAllControls();

        m_isInOpeningAnimation = true;
        // Tweens ShopWindow to y = 0. The callback target is this object, because the tween runs
        // on ShopWindow.
        iTween.MoveTo(ShopWindow, iTween.Hash(  "y",                0,
                                                "time",             GameConstants.SHOP_OPEN_CLOSE_TIME,
                                                "oncomplete",       "ShopStartAnimationCallback",
                                                "oncompletetarget", gameObject,
                                                "easetype",         iTween.EaseType.easeOutBack));
    }

    public void Close()
    {
        DisableAllControls();
        FadeOutBlackFill();

        // Moves the window to y equal to this rect's height, then OnShopClosed hides the shop and
        // notifies the controller.
        iTween.MoveTo(ShopWindow, iTween.Hash(  "y",                m_rectTransform.rect.height,
                                                "time",             GameConstants.SHOP_OPEN_CLOSE_TIME,
                                                "oncomplete",       "OnShopClosed",
                                                "oncompletetarget", gameObject,
                                                "easetype",         iTween.EaseType.easeInBack));
    }

    private void ShopStartAnimationCallback()
    {
        // Clearing this lets Update enable real-money slots from the next frame on.
        m_isInOpeningAnimation = false;

        // OfferType.NONE stays on the first category.
        if (m_scrollTarget != OfferType.NONE)
        {
            ScrollToOffer(m_scrollTarget);
        }

        // When this is false, controls stay disabled until EnableAllControls is called.
        if (m_enableControlsOnStart)
        {
            EnableAllControls();
        }
    }

    public void OnFinishedAligningElements()
    {
        // Starts at 1 because Awake already revealed panel 0.
        for (int i = 1, numPanels = m_shopPanels.Count; i < numPanels; i++)
        {
            CanvasGroup canvasGroupCache = null;

            try
            {
                m_shopPanelDictionary.TryGetValue(m_shopPanels[i], out canvasGroupCache);
                canvasGroupCache.alpha = 1.0f;
            }
            catch (Exception e)
            {
                Debug.LogError("Could not find panel in dictionary: " + e);
            }
        }
    }

    public void DisableDependingOffers()
    {
        for (int i = 0, numSlots = m_dependingOffers.Count; i < numSlots; i++)
        {
            m_dependingOffers[i].Disable(false);
        }
    }

    public void EnableDependingOffers()
    {
        string id = string.Empty;
        decimal localizedPrice = 0M;

        // Does nothing until Awake has built the slots.
        if (m_initialized)
        {
            for (int i = 0, numSlots = m_dependingOffers.Count; i < numSlots; i++)
            {
                m_dependingOffers[i].Enable();

                // On a device, the price and currency code come from the store metadata for the
                // product's first store-specific id. In the editor, the currency code still comes
                // from the store, but the amount comes from the fixed table below.
                if (!Application.isEditor)
                {
                    // RealValueSet makes the lookup happen once per slot, so later calls only
                    // re-enable the slot.
                    if (!m_dependingOffers[i].RealValueSet)
                    {

                        id = InAppPurchasing.GetIAPProductByName(m_dependingOffers[i].GetProductName()).StoreSpecificIds[0].id;
                        localizedPrice = InAppPurchasing.StoreController.products.WithStoreSpecificID(id).metadata.localizedPrice;
                        string isoCurrencyCode = InAppPurchasing.StoreController.products.WithStoreSpecificID(id).metadata.isoCurrencyCode;

                        m_dependingOffers[i].SetPrice((float)localizedPrice, true, isoCurrencyCode);

                        m_dependingOffers[i].RealValueSet = true;
                    }
                }
                else
                {
                    if (!m_dependingOffers[i].RealValueSet)
                    {
                        id = InAppPurchasing.GetIAPProductByName(m_dependingOffers[i].GetProductName()).StoreSpecificIds[0].id;
                        string isoCurrencyCode = InAppPurchasing.StoreController.products.WithStoreSpecificID(id).metadata.isoCurrencyCode;

                        // Matched by amount. An amount missing from the table keeps the price left
                        // by the previous slot, or 0 for the first slot.
                        if (m_dependingOffers[i].type == OfferType.COINS)
                        {
                            if (m_dependingOffers[i].Amount == ShopConstants.COINS_SMALL_AMOUNT)
                                localizedPrice = 1.29M;
                            else if (m_dependingOffers[i].Amount == ShopConstants.COINS_NORMAL_AMOUNT)
                                localizedPrice = 2.99M;
                            else if (m_dependingOffers[i].Amount == ShopConstants.COINS_BIG_AMOUNT)
                                localizedPrice = 10.99M;
                            else if (m_dependingOffers[i].Amount == ShopConstants.COINS_HUGE_AMOUNT)
                                localizedPrice = 25.99M;
                        }
                        else if (m_dependingOffers[i].type == OfferType.FORTUNA)
                        {
                            // Fortuna and super fortuna share the voucher amounts but have
                            // separate price tables.
                            if (m_dependingOffers[i].Amount == ShopConstants.VOUCHER_SMALL_AMOUNT)
                                localizedPrice = 1.99M;
                            else if (m_dependingOffers[i].Amount == ShopConstants.VOUCHER_NORMAL_AMOUNT)
                                localizedPrice = 3.49M;
                            else if (m_dependingOffers[i].Amount == ShopConstants.VOUCHER_BIG_AMOUNT)
                                localizedPrice = 16.49M;
                            else if (m_dependingOffers[i].Amount == ShopConstants.VOUCHER_HUGE_AMOUNT)
                                localizedPrice = 31.49M;
                        }
                        else if (m_dependingOffers[i].type == OfferType.SUPER_FORTUNA)
                        {
                            if (m_dependingOffers[i].Amount == ShopConstants.VOUCHER_SMALL_AMOUNT)
                                localizedPrice = 2.59M;
                            else if (m_dependingOffers[i].Amount == ShopConstants.VOUCHER_NORMAL_AMOUNT)
                                localizedPrice = 4.69M;
                            else if (m_dependingOffers[i].Amount == ShopConstants.VOUCHER_BIG_AMOUNT)
                                localizedPrice = 22.49M;
                            else if (m_dependingOffers[i].Amount == ShopConstants.VOUCHER_HUGE_AMOUNT)
                                localizedPrice = 38.99M;
                        }

                        m_dependingOffers[i].SetPrice((float)localizedPrice, true, isoCurrencyCode);

                        m_dependingOffers[i].RealValueSet = true;
                    }
                }
            }

            // Discounts need every real-money price, so they are computed after the loop, and
            // again on every call.
            SetDiscountForDependingOffers();
        }
    }

    private void SetDiscountForDependingOffers()
    {
        SetDiscountForDependingOffer(m_coinOffers, ShopConstants.COINS_SMALL_AMOUNT);
        SetDiscountForDependingOffer(m_fortunaOffers, ShopConstants.VOUCHER_SMALL_AMOUNT);
        SetDiscountForDependingOffer(m_superFortunaOffers, ShopConstants.VOUCHER_SMALL_AMOUNT);
    }

    private void SetDiscountForDependingOffer(List<OfferSlot> list, int baseAmount)
    {
        // The reference is the single slot holding baseAmount. SingleOrDefault expects exactly one
        // such slot.
        m_offerSlotCache = list.SingleOrDefault(slot => slot.Amount == baseAmount);
        float baseIndividualPrice = m_offerSlotCache.Price / m_offerSlotCache.Amount;

        foreach (OfferSlot slot in list)
        {
            if (slot.Amount != baseAmount)
            {
                float currentIndividualPrice = slot.Price / slot.Amount;
                // The discount is the percentage saved per unit against the base slot. Example:
                // 100 for 1.00 costs 0.01 each, and 500 for 4.00 costs 0.008 each, so (1 - 0.8) *
                // 100 gives 20. The base slot itself gets no discount here.
                slot.SetDiscount(true, (int)Mathf.Round((1 - currentIndividualPrice / baseIndividualPrice) * 100.0f));
            }
        }
    }

    public void EnableAllControls()
    {
        magnetScrollView.SetScrollDetection(true);

        // Only slots of the current category are enabled here.
        foreach (OfferSlot slot in m_offerSlotsTotal.Where(t => t.type == m_offerTypes[m_currentIndex]))
        {
            slot.Enable();

        }

        for (int i = 0, numButtons = categoryButtons.Count; i < numButtons; i++)
        {
            categoryButtons[i].Enable();
        }

        // If the store is not ready yet, this disables again the real-money slots enabled above.
        if (!PurchaseManager.Instance.IsReadyForIAP())
        {
            DisableDependingOffers();
        }
    }

    public void DisableAllControls()
    {
        magnetScrollView.SetScrollDetection(false);

        for (int i = 0, numSlots = m_offerSlotsTotal.Count; i < numSlots; i++)
        {
            m_offerSlotsTotal[i].Disable(true);
        }

        for (int i = 0, numButtons = categoryButtons.Count; i < numButtons; i++)
        {
            categoryButtons[i].Disable(true);
        }
    }

    public void ScrollToOffer(OfferType type)
    {
        gameObject.SetActive(true);
        // Converts the type to its build index; IndexOf returns -1 for a type that was never
        // built.
        magnetScrollView.ScrollTo(m_offerTypes.IndexOf(type));
    }

    public void ScrollToOfferAtIndex(int index)
    {
        // Tapping the current category does nothing. Otherwise controls stay off during the
        // scroll, and MoveIndicator re-enables them when the index changes.
        if (m_currentIndex != index)
        {
            DisableAllControls();
            magnetScrollView.ScrollTo(index);
        }
    }

    void OnShopClosed()
    {
        gameObject.SetActive(false);
        // Hands control back to the controller once the close tween has ended.
        m_shopController.OnShopCloseAnimationDisplayed();
    }

    void CreateOffers()
    {
        m_coinPrices = new List<float[]>();
        // Real-money categories start with float.MinValue as their price, and
        // EnableDependingOffers later sets the store price.
        CreateOffer(ShopConstants.COINS_SMALL_AMOUNT, float.MinValue, ShopConstants.COINS_NORMAL_AMOUNT, float.MinValue, ShopConstants.COINS_BIG_AMOUNT, float.MinValue, ShopConstants.COINS_HUGE_AMOUNT, float.MinValue, m_coinPrices);

        m_freezePrices = new List<float[]>();
        CreateOffer(ShopConstants.ITEM_SMALL_AMOUNT, ShopConstants.FREEZE_SMALL_PRICE, ShopConstants.ITEM_NORMAL_AMOUNT, ShopConstants.FREEZE_NORMAL_PRICE, ShopConstants.ITEM_BIG_AMOUNT, ShopConstants.FREEZE_BIG_PRICE, ShopConstants.ITEM_HUGE_AMOUNT, ShopConstants.FREEZE_HUGE_PRICE, m_freezePrices);

        m_teleportPrices = new List<float[]>();
        CreateOffer(ShopConstants.ITEM_SMALL_AMOUNT, ShopConstants.TELEPORT_SMALL_PRICE, ShopConstants.ITEM_NORMAL_AMOUNT, ShopConstants.TELEPORT_NORMAL_PRICE, ShopConstants.ITEM_BIG_AMOUNT, ShopConstants.TELEPORT_BIG_PRICE, ShopConstants.ITEM_HUGE_AMOUNT, ShopConstants.TELEPORT_HUGE_PRICE, m_teleportPrices);

        m_lightningPrices = new List<float[]>();
        CreateOffer(ShopConstants.ITEM_SMALL_AMOUNT, ShopConstants.LIGHTNING_SMALL_PRICE, ShopConstants.ITEM_NORMAL_AMOUNT, ShopConstants.LIGHTNING_NORMAL_PRICE, ShopConstants.ITEM_BIG_AMOUNT, ShopConstants.LIGHTNING_BIG_PRICE, ShopConstants.ITEM_HUGE_AMOUNT, ShopConstants.LIGHTNING_HUGE_PRICE, m_lightningPrices);

        m_fortunaPrices = new List<float[]>();
        CreateOffer(ShopConstants.VOUCHER_SMALL_AMOUNT, float.MinValue, ShopConstants.VOUCHER_NORMAL_AMOUNT, float.MinValue, ShopConstants.VOUCHER_BIG_AMOUNT, float.MinValue, ShopConstants.VOUCHER_HUGE_AMOUNT, float.MinValue, m_fortunaPrices);

        m_superFortunaPrices = new List<float[]>();
        CreateOffer(ShopConstants.VOUCHER_SMALL_AMOUNT, float.MinValue, ShopConstants.VOUCHER_NORMAL_AMOUNT, float.MinValue, ShopConstants.VOUCHER_BIG_AMOUNT, float.MinValue, ShopConstants.VOUCHER_HUGE_AMOUNT, float.MinValue, m_superFortunaPrices);
    }

    void CreateOffer(float amount1, float price1, float amount2, float price2, float amount3, float price3, float amount4, float price4, List<float[]> offerList)
    {
        // Appends four {amount, price} pairs in argument order. Each pair is a new array, so
        // entries never share storage.
        float[] data = new float[2];

        data[0] = amount1;
        data[1] = price1;
        offerList.Add(data);

        data = new float[2];

        data[0] = amount2;
        data[1] = price2;
        offerList.Add(data);

        data = new float[2];

        data[0] = amount3;
        data[1] = price3;
        offerList.Add(data);

        data = new float[2];

        data[0] = amount4;
        data[1] = price4;
        offerList.Add(data);
    }

    void BuildOffer(string panelName, OfferType type, string title, string name, bool realMoney, List<float[]> offers)
    {
        m_offerTypes.Add(type);

        m_shopPanelCache = Instantiate(shopPanelPrefab);
        // SetParent with worldPositionStays false keeps the prefab's local layout under the
        // viewport.
        m_shopPanelCache.transform.SetParent(viewPortTransform, false);
        m_shopPanelCache.name = panelName;
        m_shopPanels.Add(m_shopPanelCache);
        // The canvas group is recorded for the reveals in Awake and OnFinishedAligningElements.
        m_shopPanelDictionary.Add(m_shopPanelCache, m_shopPanelCache.GetComponent<CanvasGroup>());

        int amount = 0;
        float price = 0;

        for (int i = 0, numOffers = offers.Count; i < numOffers; i++)
        {
            m_offerSlotCache = Instantiate(offerSlotPrefab).GetComponent<OfferSlot>();
            m_offerSlotCache.transform.SetParent(m_shopPanelCache.transform);
            m_offerSlotCache.SetZPosition(0);


            m_offerSlotCache.SetShopController(m_shopController);
            m_offerSlotCache.SetTitle(title);
            m_offerSlotCache.SetSymbol(type);

            // The amount is truncated to int; it names the slot and selects the product name.
            amount = (int)offers[i][0];
            price = offers[i][1];
            m_offerSlotCache.SetAmount(amount);
            m_offerSlotCache.SetPrice(price, realMoney, string.Empty);

            m_offerSlotCache.name = name + amount.ToString();
            // The first slot and all real-money slots get no discount here, since real-money
            // discounts wait for store prices. Item example: a first pair of 3 for 30 costs 10
            // each, and 10 for 80 costs 8 each, so (1 - 0.8) * 100 gives 20 percent.
            if (i == 0 || realMoney)
            {
                m_offerSlotCache.SetDiscount(false, int.MinValue);
            }
            else if (!realMoney)
            {
                float baseIndividualPrice = offers[0][1] / offers[0][0];
                float currentIndividualPrice = offers[i][1] / offers[i][0];

                m_offerSlotCache.SetDiscount(true, (int)Mathf.Round((1 - currentIndividualPrice / baseIndividualPrice) * 100.0f));
            }


            // Links each slot to its purchasable product by amount; EnableDependingOffers looks
            // these names up in the store.
            if (type == OfferType.COINS)
            {
                if (amount == ShopConstants.COINS_SMALL_AMOUNT)
                {
                    m_offerSlotCache.SetProductName(EM_IAPConstants.Product_Coins_Small);
                }
                else if (amount == ShopConstants.COINS_NORMAL_AMOUNT)
                {
                    m_offerSlotCache.SetProductName(EM_IAPConstants.Product_Coins_Normal);
                }
                else if (amount == ShopConstants.COINS_BIG_AMOUNT)
                {
                    m_offerSlotCache.SetProductName(EM_IAPConstants.Product_Coins_Big);
                }
                else if (amount == ShopConstants.COINS_HUGE_AMOUNT)
                {
                    m_offerSlotCache.SetProductName(EM_IAPConstants.Product_Coins_Huge);
                }

                m_coinOffers.Add(m_offerSlotCache);
            }
            else if (type == OfferType.FORTUNA)
            {
                if (amount == ShopConstants.VOUCHER_SMALL_AMOUNT)
                {
                    m_offerSlotCache.SetProductName(EM_IAPConstants.Product_Fortuna_Small);
                }
                else if (amount == ShopConstants.VOUCHER_NORMAL_AMOUNT)
                {
                    m_offerSlotCache.SetProductName(EM_IAPConstants.Product_Fortuna_Normal);
                }
                else if (amount == ShopConstants.VOUCHER_BIG_AMOUNT)
                {
                    m_offerSlotCache.SetProductName(EM_IAPConstants.Product_Fortuna_Big);
                }
                else if (amount == ShopConstants.VOUCHER_HUGE_AMOUNT)
                {
                    m_offerSlotCache.SetProductName(EM_IAPConstants.Product_Fortuna_Huge);
                }

                m_fortunaOffers.Add(m_offerSlotCache);
            }
            else if (type == OfferType.SUPER_FORTUNA)
            {
                if (amount == ShopConstants.VOUCHER_SMALL_AMOUNT)
                {
                    m_offerSlotCache.SetProductName(EM_IAPConstants.Product_Super_Fortuna_Small);
                }
                else if (amount == ShopConstants.VOUCHER_NORMAL_AMOUNT)
                {
                    m_offerSlotCache.SetProductName(EM_IAPConstants.Product_Super_Fortuna_Normal);
                }
                else if (amount == ShopConstants.VOUCHER_BIG_AMOUNT)
                {
                    m_offerSlotCache.SetProductName(EM_IAPConstants.Product_Super_Fortuna_Big);
                }
                else if (amount == ShopConstants.VOUCHER_HUGE_AMOUNT)
                {
                    m_offerSlotCache.SetProductName(EM_IAPConstants.Product_Super_Fortuna_Huge);
                }

                m_superFortunaOffers.Add(m_offerSlotCache);
            }

            m_offerSlotsTotal.Add(m_offerSlotCache);


            // Every real-money slot is also tracked for enabling once IAP is ready.
            if (type == OfferType.COINS || type == OfferType.FORTUNA || type == OfferType.SUPER_FORTUNA)
            {   
                m_dependingOffers.Add(m_offerSlotCache);
            }
        }
    }

    public void SetShopController(ShopController controller)
    {
        m_shopController = controller;
        // The scroll view receives the same controller.
        magnetScrollView.ShopController = m_shopController;
    }

    public void MoveIndicator(int index, bool invertOrder)
    {
        // Inverted order maps index 0 to the last button. For example, with 6 buttons, index 1
        // becomes 4.
        if (invertOrder)
        {
            index = categoryButtons.Count - 1 - index;
        }

        // The same index leaves the selection and the controls unchanged.
        if (m_currentIndex != index)
        {
            m_activeButton.Deselect();

            m_currentIndex = index;
            m_activeButton = categoryButtons[m_currentIndex];
            m_activeButton.Select();

            EnableAllControls();
        }
    }

    public void FadeInBlackFill()
    {
        // The backdrop fades to 0.75 alpha, not to full black.
        iTween.ValueTo(gameObject, iTween.Hash(   "from",         0.0f,
                                                  "to",           0.75f,
                                                  "time",         GameConstants.BACKGROUND_BLACK_FILL_FADE_IN_OUT_TIME,
                                                  "onupdate",     "BlackFillAlphaCallback",
                                                  "easetype",     iTween.EaseType.easeOutQuad));
    }

    public void FadeOutBlackFill()
    {
        // Mirrors FadeInBlackFill with the same duration and curve.
        iTween.ValueTo(gameObject, iTween.Hash(   "from",         0.75f,
                                                  "to",           0.0f,
                                                  "time",         GameConstants.BACKGROUND_BLACK_FILL_FADE_IN_OUT_TIME,
                                                  "onupdate",     "BlackFillAlphaCallback",
                                                  "easetype",     iTween.EaseType.easeOutQuad));
    }

    void BlackFillAlphaCallback(float value)
    {
        m_blackFill.color = new Color(m_blackFill.color.r, m_blackFill.color.g, m_blackFill.color.b, value);
    }
}
