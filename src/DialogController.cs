/*
 * Routes dialog requests to the yes/no dialog, buy dialog, ad options and tutorial controllers
 * passed to the constructor. Each method fills its target and then shows it.
 */
using I2.Loc;
using System;
using UnityEngine;

public class DialogController {
    public enum DialogType {
        YES_NO,
        YES_ONLY
    }

    private YesNoDialog m_yesNoDialog;
    private BuyDialog m_buyDialog;
    private TutorialDialogController m_tutorialDialogController;
    private AdOptionsController m_adOptionsController;

    public DialogController(YesNoDialog yesNoDialog, BuyDialog buyDialog, TutorialDialogController tutorialDialogController, AdOptionsController adOptionsController) {
        m_yesNoDialog = yesNoDialog;
        m_buyDialog = buyDialog;
        m_tutorialDialogController = tutorialDialogController;
        m_adOptionsController = adOptionsController;
    }

    /// <summary>
    /// YES_ONLY sets only the positive side and hides the negative button. The negative arguments
    /// are ignored, and any negative action or text left by an earlier YES_NO call stays on the
    /// dialog.
    /// </summary>
    public void ShowYesNoDialog(DialogType type, string dialogText, Action negativeAction, string negativeButtonText, Action positiveAction, string positiveButtonText) {
        switch (type) {
            case DialogType.YES_NO:
                m_yesNoDialog.SetNegativeAction(negativeAction);
                m_yesNoDialog.SetPositiveAction(positiveAction);
                m_yesNoDialog.SetNegativeButtonText(negativeButtonText);
                m_yesNoDialog.SetPositiveButtonText(positiveButtonText);
                m_yesNoDialog.ShowNegativeButton(true);
                break;
            case DialogType.YES_ONLY:
                m_yesNoDialog.SetPositiveAction(positiveAction);
                m_yesNoDialog.SetPositiveButtonText(positiveButtonText);
                m_yesNoDialog.ShowNegativeButton(false);
                break;
        }
        m_yesNoDialog.SetDescription(dialogText);
        m_yesNoDialog.Show();
    }

    /// <summary>
    /// SetContent goes before Show, the order BuyDialog needs because its fade-in completion reads
    /// the stored offer type.
    /// </summary>
    public void ShowBuyDialog(OfferType type, int amount, float price, Action cancelAction, Action buyAction) {
        m_buyDialog.SetContent(type, amount, price, cancelAction, buyAction);
        m_buyDialog.Show();
    }

    public void ShowAdOptions(AdOptionsController.AdOptionsMode type, Action rewardAction, Action closeAction) {
        m_adOptionsController.Show(type, rewardAction, closeAction);
    }

    /// <summary>
    /// The fade-in time defaults to TUTORIAL_DIALOG_FADE_IN_OUT_TIME when the caller omits it.
    /// </summary>
    public void ShowTutorialDialog(TutorialStep step, Action completeAction, float fadeInTime = GameConstants.TUTORIAL_DIALOG_FADE_IN_OUT_TIME) {
        m_tutorialDialogController.Show(step, completeAction, fadeInTime);
    }
}
