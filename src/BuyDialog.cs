/*
 * Modal purchase confirmation for one offer. SetContent fills the title, icon, effect object,
 * funds and coin price, and stores the buy and cancel callbacks. Show fades the dialog in with
 * both buttons disabled until the fade completes. A tap on either button disables both, fades out,
 * and once hidden runs the chosen callback. iTween reaches OnFadeCallback, OnFadeInComplete and
 * OnFadeOutComplete only by their string names, so renaming them stops the fades from updating or
 * finishing.
 */
using I2.Loc;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuyDialog : MonoBehaviour, IFadeable {

    /// <summary>
    /// Its alpha is driven from 0 to 1 and back by the iTween fades.
    /// </summary>
    public CanvasGroup CanvasGroup;
    public Image symbol;
    public GameObject priceCoinsGameObject;
    public GameObject priceRealMoneyGameObject;
    public GameObject generalVFXGameObject;
    public GameObject freezeVFXGameObject;
    public GameObject teleportVFXGameObject;
    public GameObject lightningVFXGameObject;
    public TextMeshProUGUI itemTitle;
    public TextMeshProUGUI fundsText;
    public TextMeshProUGUI priceRealMoney;
    public TextMeshProUGUI priceCoins;
    public ImageButton cancelButton;
    public ImageButton buyButton;

    private Action m_buyAction;
    private Action m_cancelAction;
    private Action m_closeAction;
    private OfferType m_type;

    private void Start() {
        InputController.AddTouchableToDictionary(cancelButton);
        InputController.AddTouchableToDictionary(buyButton);

        // Cancel closes with false and buy with true; Close picks the stored callback from that
        // flag.
        cancelButton.SetOnClick(() => Close(false));
        buyButton.SetOnClick(() => Close(true));
    }
    

    /// <summary>
    /// The same instance is reused, so shared state is reset first: symbol shown, every effect
    /// object hidden, buy pointer off. Each case then changes only what it needs.
    /// </summary>
    public void SetContent(OfferType type, int amount, float price, Action cancelAction, Action buyAction) {
        symbol.gameObject.SetActive(true);
        freezeVFXGameObject.SetActive(false);
        teleportVFXGameObject.SetActive(false);
        lightningVFXGameObject.SetActive(false);
        buyButton.ShowPointer(false);
        m_cancelAction = cancelAction;
        m_buyAction = buyAction;
        m_type = type;

        switch (type) {
            case OfferType.UNLOCK_NOVICE:
                // The novice unlock is the only case that disables cancel and shows the buy
                // pointer; OnFadeInComplete leaves cancel disabled for it.
                symbol.gameObject.SetActive(false);
                itemTitle.text = LocalizationManager.GetTermTranslation(LocalizationKeys.ITEM_TITLE_UNLOCK_NOVICE);
                cancelButton.Disable();
                buyButton.ShowPointer(true);
                break;
            case OfferType.UNLOCK_EXPERT:
                symbol.gameObject.SetActive(false);
                itemTitle.text = LocalizationManager.GetTermTranslation(LocalizationKeys.ITEM_TITLE_UNLOCK_EXPERT);
                break;
            case OfferType.UNLOCK_MASTER:
                itemTitle.text = LocalizationManager.GetTermTranslation(LocalizationKeys.ITEM_TITLE_UNLOCK_MASTER);
                symbol.gameObject.SetActive(false);
                break;
            case OfferType.UNLOCK_LEGEND:
                itemTitle.text = LocalizationManager.GetTermTranslation(LocalizationKeys.ITEM_TITLE_UNLOCK_LEGEND);
                symbol.gameObject.SetActive(false);
                break;
            case OfferType.UNLOCK_DIVINITY:
                itemTitle.text = LocalizationManager.GetTermTranslation(LocalizationKeys.ITEM_TITLE_UNLOCK_DIVINITY);
                symbol.gameObject.SetActive(false);
                break;
            case OfferType.COINS:
                // Counted items append a TextMeshPro smallcaps tag holding "x" and the amount
                // formatted by GetTwoDigitNumberString.
                itemTitle.text = LocalizationManager.GetTermTranslation(LocalizationKeys.ITEM_TITLE_COINS) + " <smallcaps>x" + amount.GetTwoDigitNumberString() + "</smallcaps>";
                symbol.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_COINS);
                break;
            case OfferType.FORTUNA:
                itemTitle.text = LocalizationManager.GetTermTranslation(LocalizationKeys.ITEM_TITLE_FORTUNA) + " <smallcaps>x" + amount.GetTwoDigitNumberString() + "</smallcaps>";
                symbol.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_FORTUNA);
                break;
            case OfferType.SUPER_FORTUNA:
                itemTitle.text = LocalizationManager.GetTermTranslation(LocalizationKeys.ITEM_TITLE_SUPER_FORTUNA) + " <smallcaps>x" + amount.GetTwoDigitNumberString() + "</smallcaps>";
                symbol.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_SUPER_FORTUNA);
                break;
            // Freeze, teleport and lightning each switch on their own effect object; the rest keep
            // all three hidden from the reset above.
            case OfferType.FREEZE:
                itemTitle.text = LocalizationManager.GetTermTranslation(LocalizationKeys.ITEM_TITLE_FREEZE) + " <smallcaps>x" + amount.GetTwoDigitNumberString() + "</smallcaps>";
                symbol.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_FREEZE);
                freezeVFXGameObject.SetActive(true);
                break;
            case OfferType.TELEPORT:
                itemTitle.text = LocalizationManager.GetTermTranslation(LocalizationKeys.ITEM_TITLE_TELEPORT) + " <smallcaps>x" + amount.GetTwoDigitNumberString() + "</smallcaps>";
                symbol.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_TELEPORT);
                teleportVFXGameObject.SetActive(true);
                break;
            case OfferType.LIGHTNING:
                itemTitle.text = LocalizationManager.GetTermTranslation(LocalizationKeys.ITEM_TITLE_LIGHTNING) + " <smallcaps>x" + amount.GetTwoDigitNumberString() + "</smallcaps>";
                symbol.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_LIGHTNING);
                lightningVFXGameObject.SetActive(true);
                break;
            case OfferType.HINT:
                itemTitle.text = LocalizationManager.GetTermTranslation(LocalizationKeys.ITEM_TITLE_HINT);
                symbol.gameObject.SetActive(false);
                break;
            case OfferType.DOUBLE_XP:
                itemTitle.text = LocalizationManager.GetTermTranslation(LocalizationKeys.ITEM_TITLE_DOUBLE_XP);
                symbol.gameObject.SetActive(false);
                break;
        }
        // Funds show the player's coin balance at the time SetContent runs.
        fundsText.text = LocalizationManager.GetTermTranslation(LocalizationKeys.FUNDS) + ": " + DataManager.Instance.PlayerData.coins;

        // The coin price is shown for every offer type, and the real-money price object is always
        // hidden here.
        priceCoinsGameObject.SetActive(true);
        priceRealMoneyGameObject.SetActive(false);
        // coins
        priceCoins.text = LocalizationManager.GetTermTranslation(LocalizationKeys.PRICE) + ": " + price;
    }

    /// <summary>
    /// SetContent must come first, because the fade-in completion reads the stored offer type to
    /// decide on the cancel button.
    /// </summary>
    public void Show() {
        gameObject.SetActive(true);
        cancelButton.Disable();
        buyButton.Disable();
        FadeIn();
    }

    public void FadeIn() {
        // Linear fade from 0 to 1 over DIALOG_FADE_IN_OUT_TIME, reported to OnFadeCallback each
        // update.
        iTween.ValueTo(gameObject, iTween.Hash(
                "from", 0f,
                "to", 1f,
                "time", GameConstants.DIALOG_FADE_IN_OUT_TIME,
                "onupdate", "OnFadeCallback",
                "oncomplete", "OnFadeInComplete",
                "easetype", iTween.EaseType.linear));
    }

    public void FadeOut() {
        iTween.ValueTo(gameObject, iTween.Hash(
                "from", 1f,
                "to", 0f,
                "time", GameConstants.DIALOG_FADE_IN_OUT_TIME,
                "onupdate", "OnFadeCallback",
                "oncomplete", "OnFadeOutComplete",
                "easetype", iTween.EaseType.linear));
    }

    private void Close(bool buying) {
        // Disabled at once, so a second tap during the fade-out cannot switch or repeat the action.
        cancelButton.Disable();
        buyButton.Disable();
        if (buying) {
            m_closeAction = m_buyAction;
        } else {
            m_closeAction = m_cancelAction;
        }
        FadeOut();
    }

    private void OnFadeCallback(float value) {
        CanvasGroup.alpha = value;
    }

    private void OnFadeInComplete() {
        // The novice unlock keeps its cancel button disabled, as SetContent left it.
        if (m_type != OfferType.UNLOCK_NOVICE) {
            cancelButton.Enable();
        }
        buyButton.Enable();
    }

    /// <summary>
    /// The dialog hides before the callback runs, so the callback can call SetContent and Show
    /// again. A null action passed to SetContent throws here.
    /// </summary>
    private void OnFadeOutComplete() {
        gameObject.SetActive(false);
        m_closeAction();
    }
}
