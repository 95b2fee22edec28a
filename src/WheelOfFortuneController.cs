/*
 * Coordinates the wheel window. It forwards clicks from the WheelOfFortune view to the
 * WheelOfFortuneModel and passes the model's reward pool back to the view for spinning. A finished
 * spin becomes a saved reward, a toast and a view reset. It also builds the drop-chance texts for
 * the info boxes, offers an ad when no voucher is left, and steps through the tutorial dialogs.
 * After the close animation it calls the close action given to Show. Collaborators come from the
 * setters and are never checked for null.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class WheelOfFortuneController
{
    public delegate void CloseAction();

    private CloseAction m_closeAction = null;
    private WheelOfFortune m_wheelOfFortuneView = null;
    private WheelOfFortuneModel m_wheelOfFortuneModel = null;
    private RewardToastController m_rewardToastController = null;
    private AdOptionsController m_adOptionsController = null;
    private DialogController m_dialogController = null;
    private string m_dropTableFortuna = null;
    private string m_dropTableSuperFortuna = null;

    /// <summary>
    /// The odds text is built once, when the controller is made, from the same chances as the
    /// pools in WheelOfFortuneModel.CreateRewardPools.
    /// </summary>
    public WheelOfFortuneController()
    {
        // Each chance is a fraction shown as a percent with two decimals: 0.6 becomes 60.00%, and
        // 0.067 becomes 6.70%.
        m_dropTableFortuna = I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.TITLE_FORTUNA_DROPCHANCE)
                           + "100 " + I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.COINS) + ": " + string.Format("{0:0.00}", GameConstants.COINS_100_CHANCE_NORMAL * 100f) + "%\n"
                           + "200 " + I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.COINS) + ": " + string.Format("{0:0.00}", GameConstants.COINS_200_CHANCE_NORMAL * 100f) + "%\n"
                           + "500 " + I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.COINS) + ": " + string.Format("{0:0.00}", GameConstants.COINS_500_CHANCE_NORMAL * 100f) + "%\n"
                           + I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.A_FREEZE_ITEM) + ": " + string.Format("{0:0.00}", GameConstants.FREEZE_CHANCE_NORMAL * 100f) + "%\n"
                           + I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.A_TELEPORT_ITEM) + ": " + string.Format("{0:0.00}", GameConstants.TELEPORT_CHANCE_NORMAL * 100f) + "%\n"
                           + I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.A_LIGHTNING_ITEM) + ": " + string.Format("{0:0.00}", GameConstants.LIGHTNING_CHANCE_NORMAL * 100f) + "%\n";
        
        // Super weights: the three items hold 6.7, 6.7 and 6.6 percent of the pool.
        m_dropTableSuperFortuna = I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.TITLE_SUPER_FORTUNA_DROPCHANCE)
                                + "100 " + I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.COINS) + ": " + string.Format("{0:0.00}", GameConstants.COINS_100_CHANCE_SUPER * 100f) + "%\n"
                                + "200 " + I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.COINS) + ": " + string.Format("{0:0.00}", GameConstants.COINS_200_CHANCE_SUPER * 100f) + "%\n"
                                + "500 " + I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.COINS) + ": " + string.Format("{0:0.00}", GameConstants.COINS_500_CHANCE_SUPER * 100f) + "%\n"
                                + I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.A_FREEZE_ITEM) + ": " + string.Format("{0:0.00}", GameConstants.FREEZE_CHANCE_SUPER * 100f) + "%\n"
                                + I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.A_TELEPORT_ITEM) + ": " + string.Format("{0:0.00}", GameConstants.TELEPORT_CHANCE_SUPER * 100f) + "%\n"
                                + I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.A_LIGHTNING_ITEM) + ": " + string.Format("{0:0.00}", GameConstants.LIGHTNING_CHANCE_SUPER * 100f) + "%\n";
    }

    public void SetWheelOfFortuneView(WheelOfFortune view)
    {
        m_wheelOfFortuneView = view;
    }

    public void SetWheelOfFortuneModel(WheelOfFortuneModel model)
    {
        m_wheelOfFortuneModel = model;
    }

    public void SetRewardToastController(RewardToastController controller)
    {
        m_rewardToastController = controller;
    }

    public void SetAdOptionsController(AdOptionsController controller)
    {
        m_adOptionsController = controller;
    }

    public void SetDialogController(DialogController controller)
    {
        m_dialogController = controller;
    }

    /// <summary>
    /// The close action is kept until the close animation ends. OnWheelCloseAnimationDisplayed
    /// invokes it unchecked, so Show must run before the window closes.
    /// </summary>
    public void Show(CloseAction closeAction)
    {
        m_closeAction = closeAction;
        m_wheelOfFortuneView.Show();
    }

    public void CheckForTutorial()
    {
        // Called when the drop-in ends. A player who has not finished the tutorial gets its first
        // pending step, and controls come back when it completes; anyone else gets controls
        // enabled at once through Reset.
        if (DataManager.Instance.PlayerData.wheelTutorialCompleted == false)
        {
            m_wheelOfFortuneModel.ComputeTutorial();
        }
        else
        {
            m_wheelOfFortuneView.Reset();
        }
    }

    public void OnSpinClicked()
    {
        // With no voucher, controls are locked while the ad offer is open. The first callback
        // grants one voucher and starts the spin, which spends it again, so the balance ends where
        // it began. The second callback re-enables the controls.
        if (DataManager.Instance.PlayerData.fortunaCoins > 0)
        {
            m_wheelOfFortuneModel.StartSpin(WheelMode.NORMAL);
        }
        else
        {
            m_wheelOfFortuneView.DisableAllControls();

            m_adOptionsController.Show(AdOptionsController.AdOptionsMode.FORTUNA_SPIN,
                () => {
                    DataManager.Instance.ModifyPlayerDataFunds(1, DataManager.DataType.FORTUNA);
                    m_wheelOfFortuneModel.StartSpin(WheelMode.NORMAL);
                },
                m_wheelOfFortuneView.EnableAllControls);
        }
    }

    public void OnSuperSpinClicked()
    {
        if (DataManager.Instance.PlayerData.superFortunaCoins > 0)
        {
            m_wheelOfFortuneModel.StartSpin(WheelMode.SUPER);
        }
        else
        {
            m_wheelOfFortuneView.DisableAllControls();

            m_adOptionsController.Show(AdOptionsController.AdOptionsMode.SUPER_FORTUNA_SPIN, 
                () => { 
                    DataManager.Instance.ModifyPlayerDataFunds(1, DataManager.DataType.SUPER_FORTUNA); 
                    m_wheelOfFortuneModel.StartSpin(WheelMode.SUPER);
                },
                m_wheelOfFortuneView.EnableAllControls);
        }
    }

    public void OnFortunaInfoClicked(bool superFortuna)
    {
        // Controls stay locked until the dialog's only button runs EnableAllControls.
        m_wheelOfFortuneView.DisableAllControls();

        if (superFortuna == true)
        {
            m_dialogController.ShowYesNoDialog(DialogController.DialogType.YES_ONLY,
                                               m_dropTableSuperFortuna,
                                               null,
                                               string.Empty,
                                               m_wheelOfFortuneView.EnableAllControls,
                                               LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_OKAY_BUTTON));
        }
        else
        {
            m_dialogController.ShowYesNoDialog(DialogController.DialogType.YES_ONLY,
                                               m_dropTableFortuna,
                                               null,
                                               string.Empty,
                                               m_wheelOfFortuneView.EnableAllControls,
                                               LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_OKAY_BUTTON));
        }
    }

    public void StartSpin(WheelMode mode, List<RewardType> rewardPool)
    {
        m_wheelOfFortuneView.Spin(mode, rewardPool);
    }

    public void OnStopClicked()
    {
        // Lets braking start from outside, besides the automatic brake in the view's FixedUpdate.
        m_wheelOfFortuneView.Brake();
    }

    public void OnSpinCompleted(RewardType rewardType)
    {
        // The reward is saved before the toast and the reset, so funds are already updated when
        // controls come back.
        m_wheelOfFortuneModel.SaveReward(rewardType);
        m_rewardToastController.ShowSingle(rewardType);
        m_wheelOfFortuneView.Reset();
    }

    public void OnWheelCloseAnimationDisplayed()
    {
        m_closeAction();
    }

    public void OnCloseTouched()
    {
        m_wheelOfFortuneView.DisableAllControls();
        m_wheelOfFortuneView.Close();
    }

    public void ShowTutorialStep(TutorialStep step)
    {
        // Each step's dialog callback sends the matching completion event. The model then shows
        // the next step or, for the drop-chance step, ends the tutorial.
        if (step == TutorialStep.WHEEL_MODES_EXPLANATION)
        {
            m_dialogController.ShowTutorialDialog(step,
               () => { m_wheelOfFortuneModel.SendTutorialEvent(TutorialEvent.WHEEL_MODES_EXPLANATION_COMPLETED); },
               GameConstants.TUTORIAL_DIALOG_FADE_IN_OUT_TIME);
        }
        else if (step == TutorialStep.WHEEL_EXTRA_EXPLANATION)
        {
            m_dialogController.ShowTutorialDialog(step,
               () => { m_wheelOfFortuneModel.SendTutorialEvent(TutorialEvent.WHEEL_EXTRA_EXPLANATION_COMPLETED); },
               GameConstants.TUTORIAL_DIALOG_FADE_IN_OUT_TIME);
        }
        else if (step == TutorialStep.WHEEL_DROPCHANGE_EXPLANATION)
        {
            m_dialogController.ShowTutorialDialog(step,
               () => { m_wheelOfFortuneModel.SendTutorialEvent(TutorialEvent.WHEEL_DROP_CHANCE_EXPLANATION_COMPLETED); },
               GameConstants.TUTORIAL_DIALOG_FADE_IN_OUT_TIME);
        }
    }

    public void OnTutorialCompleted()
    {
        m_wheelOfFortuneView.Reset();

        // PlayerPrefs.GetInt returns 0 for a missing key, so nothing is logged unless the toggle
        // was stored as 1.
        if (PlayerPrefs.GetInt(GameConstants.PRIVACY_ANALYTICS_TOGGLE) == 1)
        {
            Fabric.Answers.Answers.LogCustom("Wheel of Fortune tutorial complete", null);
        }
    }
}
