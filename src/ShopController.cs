/*
 * Connects the shop view, the dialog controller and the purchase manager. Show stores the close
 * action and opens the view, but that action runs only when OnShopCloseAnimationDisplayed is
 * called. Detail and buy requests disable all shop controls first. Every result dialog passes the
 * view's EnableAllControls as its OK callback, so controls return only when the player dismisses
 * the message. SetShopView and SetDialogController must be called before any other method.
 */
using System;
using UnityEngine;

public class ShopController : IPurchaseListener
{
	private DialogController m_dialogController;

	private Shop m_shopView;

	/// <summary>
	/// Invoked without a null check, so Show must receive a non-null action before
	/// OnShopCloseAnimationDisplayed is called.
	/// </summary>
	private Action m_closeAction;

	/// <summary>
	/// Holds the offer passed to the last Show, which is NONE when the caller gives none.
	/// </summary>
	private OfferType m_offerType;

	public void SetShopView(Shop view)
	{
		m_shopView = view;
	}

	public void SetDialogController(DialogController controller)
	{
		m_dialogController = controller;
	}

	public void Show(Action closeAction, OfferType offerType = OfferType.NONE, bool enableControlsOnStart = true)
	{
		m_closeAction = closeAction;
		m_shopView.UpdateFunds();
		m_offerType = offerType;
		m_shopView.Show(m_offerType, enableControlsOnStart);
	}

	public void OnCloseTouched()
	{
		// This only starts the view's closing; m_closeAction runs later, from
		// OnShopCloseAnimationDisplayed.
		m_shopView.Close();
	}

	public void OnShopCloseAnimationDisplayed()
	{
		m_closeAction();
	}

	public void MoveIndicator(int index, bool invertOrder)
	{
		m_shopView.MoveIndicator(index, invertOrder);
	}

	public void OnFinishedAlignment()
	{
		m_shopView.OnFinishedAligningElements();
	}

	public void OnDetailsTouched(OfferType type)
	{
		string detailsText = string.Empty;
		switch (type)
		{
		case OfferType.COINS:
			detailsText = I2.Loc.LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_DETAILS_COINS);
			break;
		case OfferType.FREEZE:
			detailsText = I2.Loc.LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_DETAILS_FREEZE);
			break;
		case OfferType.TELEPORT:
			detailsText = I2.Loc.LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_DETAILS_TELEPORT);
			break;
		case OfferType.LIGHTNING:
			detailsText = I2.Loc.LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_DETAILS_LIGHTNING);
			break;
		case OfferType.FORTUNA:
			detailsText = I2.Loc.LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_DETAILS_FORTUNA);
			break;
		case OfferType.SUPER_FORTUNA:
			detailsText = I2.Loc.LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_DETAILS_SUPER_FORTUNA);
			break;
		// Any type without its own case, such as NONE, gets the default details text.
		default:
			detailsText = I2.Loc.LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_DETAILS_DEFAULT);
			break;
		}
		// Controls stay disabled while the details dialog is open, and the dialog's OK callback
		// enables them again.
		m_shopView.DisableAllControls();
		m_dialogController.ShowYesNoDialog(DialogController.DialogType.YES_ONLY, detailsText, null, string.Empty, m_shopView.EnableAllControls, I2.Loc.LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_OKAY_BUTTON));
	}

	public void OnBuyTouched(OfferType type, int amount, float price, bool realMoney, string productID)
	{
		m_shopView.DisableAllControls();
		// A coin purchase first shows a confirmation dialog. Cancelling enables the controls
		// again, and confirming spends coins with this controller as the listener. A real-money
		// purchase skips the dialog and passes only the product ID, so amount and price are not
		// used.
		if (!realMoney)
		{
			m_dialogController.ShowBuyDialog(type, amount, price, m_shopView.EnableAllControls, delegate
			{
				PurchaseManager.Instance.PurchaseItemWithCoins(type, amount, price, this);
			});
		}
		else
		{
			PurchaseManager.Instance.PurchaseItem(productID, this);
		}
	}

	public void OnPurchaseSuccessful()
	{
		// Plays the purchase sound, then shows a message whose OK enables the controls that
		// OnBuyTouched disabled.
		AudioManager.instance.Play("Purchase");
		string translation = I2.Loc.LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_PURCHASE_SUCCESSFUL);
		m_dialogController.ShowYesNoDialog(DialogController.DialogType.YES_ONLY, translation, null, string.Empty, m_shopView.EnableAllControls, I2.Loc.LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_OKAY_BUTTON));
	}

	public void OnPurchaseFailed(PurchaseMessage msg)
	{
		switch (msg)
		{
		case PurchaseMessage.FAIL_NO_INTERNET:
		{
			string translation = I2.Loc.LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_PURCHASE_FAILED_NO_INTERNET);
			m_dialogController.ShowYesNoDialog(DialogController.DialogType.YES_ONLY, translation, null, string.Empty, m_shopView.EnableAllControls, I2.Loc.LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_OKAY_BUTTON));
			break;
		}
		case PurchaseMessage.FAIL_INSUFFICIENT_FUNDS:
		{
			// Scrolls to the coin offers before the message appears, so they are in view once it
			// is dismissed.
			m_shopView.ScrollToOffer(OfferType.COINS);
			string translation = I2.Loc.LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_PURCHASE_FAILED_INSUFFICIENT_FUNDS);
			m_dialogController.ShowYesNoDialog(DialogController.DialogType.YES_ONLY, translation, null, string.Empty, m_shopView.EnableAllControls, I2.Loc.LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_OKAY_BUTTON));
			break;
		}
		default:
		{
			// Every other failure uses the generic purchase-failed term translation.
			string termTranslation = I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.ERROR_PURCHASE_FAILED);
			m_dialogController.ShowYesNoDialog(DialogController.DialogType.YES_ONLY, termTranslation, null, string.Empty, m_shopView.EnableAllControls, I2.Loc.LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_OKAY_BUTTON));
			break;
		}
		}
	}
}
