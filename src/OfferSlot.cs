/*
 * One shop offer tile. Setters fill the title, icon, amount, price, discount badge and product
 * name, and the two buttons forward the stored values to the ShopController. The click handlers
 * read type, Amount, Price, m_realMoney and m_productName at tap time, so setters called after
 * Awake still take effect. SetShopController must be called before any tap.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OfferSlot : MonoBehaviour {

    public RectTransform rectTransform;
    public Image symbol;
    public TextMeshProUGUI TitleText;
    public TextMeshProUGUI AmountText;
    public TextMeshProUGUI PriceRealMoneyText;
    public TextMeshProUGUI PriceCoinsText;
    public GameObject priceRealMoneyGameObject;
    public GameObject priceCoinsGameObject;
    public GameObject DiscountDisplay;
    public TouchComponent detailsButton;
    public TouchComponent buyButton;

    /// <summary>
    /// Set by SetSymbol or directly; the details and buy handlers pass it to the controller.
    /// </summary>
    public OfferType type { get; set; }
    private ShopController m_shopController;

    public int Amount { get; private set; }
    public float Price { get; private set; }
    public bool RealValueSet { get; set; }

    private string m_productName = string.Empty;
    private bool m_realMoney;
    private TextMeshProUGUI m_discountText;

    private void Awake() {
        detailsButton.SetOnClick(() => {
            m_shopController.OnDetailsTouched(type);
        });

        buyButton.SetOnClick(() => {
            m_shopController.OnBuyTouched(type, Amount, Price, m_realMoney, m_productName);
        });
        // The discount text is the first TextMeshProUGUI found on or under DiscountDisplay.
        // SetDiscount writes to it.
        m_discountText = DiscountDisplay.transform.GetComponentInChildren<TextMeshProUGUI>();
    }

    public void SetShopController(ShopController controller) {
        m_shopController = controller;
    }

    public void SetTitle(string title) {
        TitleText.text = title;
    }

    public void SetSymbol(OfferType offerType) {
        type = offerType;

        // Types without a case, such as the unlocks, hint and double XP, keep whatever sprite the
        // symbol already had.
        switch (offerType) {
            case OfferType.COINS:
                symbol.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_COINS);
                break;
            case OfferType.FORTUNA:
                symbol.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_FORTUNA);
                break;
            case OfferType.SUPER_FORTUNA:
                symbol.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_SUPER_FORTUNA);
                break;
            case OfferType.FREEZE:
                symbol.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_FREEZE);
                break;
            case OfferType.TELEPORT:
                symbol.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_TELEPORT);
                break;
            case OfferType.LIGHTNING:
                symbol.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_LIGHTNING);
                break;
        }

    }

    public void SetZPosition(float z) {
        // Only depth changes; x and y keep their current local values.
        rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, rectTransform.localPosition.y, z);
    }

    public void SetAmount(int amount) {
        Amount = amount;
        string amountString = string.Empty;
        // Amounts below 10 get a leading zero: 7 shows as "x 07" and 12 as "x 12".
        if (amount < 10) {
            amountString = "0" + amount;
        }
        else {
            amountString = amount.ToString();
        }
        AmountText.text = "x " + amountString;
    }

    public void SetProductName(string name) {
        m_productName = name;
    }

    public void SetPrice(float price, bool realMoney, string currencyIsoCode = "") {
        Price = price;
        m_realMoney = realMoney;
        if (realMoney) {
            priceCoinsGameObject.SetActive(false);
            priceRealMoneyGameObject.SetActive(true);
            // float.MinValue marks a real-money price that is not known, shown as "-".
            if (price == float.MinValue) {
                PriceRealMoneyText.text = "-";
            } else {
                PriceRealMoneyText.text = price.ToString()+ " " + currencyIsoCode;
            }
            
        }
        else {
            priceCoinsGameObject.SetActive(true);
            priceRealMoneyGameObject.SetActive(false);
            // Coin prices use the default float text with any dot turned into a comma: 1.5 shows
            // as "1,5".
            PriceCoinsText.text = price.ToString().Replace(".", ",");
        }
    }

    public void SetDiscount(bool discount, int discountPercent) {
        DiscountDisplay.SetActive(discount);
        // The text is written only when the badge is shown; a hidden badge keeps its old text.
        if (discount) {
            m_discountText.text = LocalizationManager.GetTermTranslation(LocalizationKeys.SAVE_UP) + " " + discountPercent + "%";
        }
    }

    /// <summary>
    /// Disable(false) turns off only the buy button, so details stay tappable.
    /// </summary>
    public void Disable(bool disableDetails = true) {
        if (disableDetails) {
            detailsButton.Disable();
        }
        
        buyButton.Disable();
    }

    public void Enable() {
        detailsButton.Enable();
        buyButton.Enable();
    }

    public string GetProductName() {
        return m_productName;
    }
}
