/*
 * Builds the game's controllers and models, wires them to each other and to the scene views, and
 * gates startup behind a privacy consent dialog. The constructor stores the views. Initialize then
 * either shows the consent dialog, whose completion handler saves the choices and calls Initialize
 * again, or starts the mobile runtime, creates and links every controller and model, and shows the
 * login. The login, player panel and analysis controllers are each handed this instance. The last
 * chosen difficulty carries over between StartPuzzle calls, and the debug keys in Update rely on
 * the architecture already being built.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SocialPlatforms;

using EasyMobile;
using I2.Loc;

public class GameController
{
    /// <summary>
    /// Static guard claimed by the first GameController constructed; nothing in this class resets
    /// it.
    /// </summary>
    private static GameController instance;

    private Login            m_loginView;
    private LoginController  m_loginController;

    private PlayerPanel             m_playerPanelView;
    private Puzzle                  m_puzzleView;
    private PuzzleController        m_puzzleController;
    private PuzzleModel             m_puzzleModel;
    private PlayerPanelController   m_playerPanelController;
    private PlayerPanelModel        m_playerPanelModel;

    private YesNoDialog             m_yesNoDialog;
    private BuyDialog               m_buyDialog;
    private TutorialDialog          m_tutorialDialog;
    private TutorialDialogController m_tutorialDialogController;

    private AdOptions               m_adOptions;
    private AdOptionsController     m_adOptionsController;
    private DialogController        m_dialogController;

    private Analysis                m_analysisView;
    private AnalysisController      m_analysisController;
    private AnalysisModel           m_analysisModel;
    private RewardToast             m_rewardToast;
    private RewardToastController   m_rewardToastController;

    private WheelOfFortune               m_wheelOfFortune;
    private WheelOfFortuneController     m_wheelOfFortuneController;
    private WheelOfFortuneModel          m_wheelOfFortuneModel;

    private Shop                    m_shopView;
    private ShopController          m_shopController;

    private ConsentDialog           m_consentDialog;
    private ConsentDialog.Toggle    m_advertisementToggle;
    private ConsentDialog.Toggle    m_analyticsToggle;
    private ConsentDialog.Toggle    m_marketingToggle;
    private ConsentDialog.Button    m_acceptButton;

    /// <summary>
    /// Result map of the consent dialog, keyed by the same toggle ids BuildConsentDialog looks up;
    /// set only when consent completes.
    /// </summary>
    private Dictionary<string, bool> m_toggleValues;

    /// <summary>
    /// Difficulty that StartPuzzle falls back to when it is called without one; holds the enum's
    /// default value until a difficulty other than NONE is passed.
    /// </summary>
    private Difficulty m_lastChosenDifficulty;

    public GameController(Login login, PlayerPanel playerPanel, Puzzle puzzle, YesNoDialog yesNoDialog, BuyDialog buyDialog, TutorialDialog tutorialDialog, AdOptions adOptions, Analysis analysisDialog, WheelOfFortune wheelOfFortune, Shop shop, RewardToast rewardToast)
    {
        // Only the first instance stores the views; a later construction skips every assignment
        // and leaves all its view fields null.
        if (instance == null)
        {
            m_loginView     = login;
            m_playerPanelView = playerPanel;
            m_puzzleView    = puzzle;
            m_yesNoDialog   = yesNoDialog;
            m_buyDialog     = buyDialog;
            m_tutorialDialog = tutorialDialog;
            m_adOptions     = adOptions;
            m_analysisView  = analysisDialog;
            m_wheelOfFortune = wheelOfFortune;
            m_shopView      = shop;
            m_rewardToast   = rewardToast;
            instance        = this;
        }
    }

    /// <summary>
    /// This must run only after Initialize has built the architecture. Before that,
    /// m_rewardToastController is null and any key from 1 to 8 throws.
    /// </summary>
    public void Update()
    {
        // DEBUG
        if(Input.GetKeyDown(KeyCode.Alpha1))
            m_rewardToastController.ShowSingle(RewardType.COINS_100);

        if(Input.GetKeyDown(KeyCode.Alpha2))
            m_rewardToastController.ShowSingle(RewardType.COINS_200);

        if(Input.GetKeyDown(KeyCode.Alpha3))
            m_rewardToastController.ShowSingle(RewardType.COINS_500);

        if (Input.GetKeyDown(KeyCode.Alpha4))
            m_rewardToastController.ShowSingle(RewardType.FREEZE);

        if (Input.GetKeyDown(KeyCode.Alpha5))
            m_rewardToastController.ShowSingle(RewardType.TELEPORT);

        if (Input.GetKeyDown(KeyCode.Alpha6))
            m_rewardToastController.ShowSingle(RewardType.LIGHTNING);

        if (Input.GetKeyDown(KeyCode.Alpha7))
            m_rewardToastController.ShowSingle(RewardType.FORTUNA);

        if (Input.GetKeyDown(KeyCode.Alpha8))
            m_rewardToastController.ShowSingle(RewardType.SUPER_FORTUNA);

        // Key 9 does not use the reward toast controller, so unlike keys 1 to 8 it does not depend
        // on SetupGameArchitecture having run.
        if (Input.GetKeyDown(KeyCode.Alpha9))
            AudioManager.instance.Play("StarDrop");
    }

    public void Initialize()
    {
        // When the EasyMobile runtime is already initialized nothing happens, so a repeated call
        // neither rebuilds the controllers nor shows the login again.
        if (!RuntimeManager.IsInitialized())
        {
            // On first launch the consent dialog asks first; ConsentCompleteHandler stores the
            // choices, marks consent as given and calls Initialize again.
            if (PlayerPrefs.GetInt(GameConstants.PRIVACY_CONSENT_GIVEN) == 0)
            {
                BuildConsentDialog();
                // The handler is attached before Show so that it is in place whenever the player
                // accepts.
                m_consentDialog.Completed += ConsentCompleteHandler;
                m_consentDialog.Show(false);
            }
            else
            {
                // The order matters: the runtime starts, then the controllers are created and
                // wired, and only then the login is shown, because m_loginController is null until
                // SetupGameArchitecture runs.
                EasyMobile.RuntimeManager.Init();
                SetupGameArchitecture();
                m_loginController.Show();
            }           
        }
    }

    public void StartGame()
    {
        AudioManager.instance.StartAudio();

        // PlayerPrefs.GetInt returns 0 for a missing key, so a player with no stored analytics
        // choice is treated as having declined, and the player data then carries an empty id and
        // userName instead of the platform identity.
        if (PlayerPrefs.GetInt(GameConstants.PRIVACY_ANALYTICS_TOGGLE) == 1)
        {
            DataManager.Instance.PlayerData.id          = Social.localUser.id;
            DataManager.Instance.PlayerData.userName    = Social.localUser.userName;
        }
        else
        {
            DataManager.Instance.PlayerData.id          = string.Empty;
            DataManager.Instance.PlayerData.userName    = string.Empty;
        }

        // A first run goes to the puzzle tutorial instead of the menu; both paths use controllers
        // built in SetupGameArchitecture.
        if (!DataManager.Instance.PlayerData.tutorialPuzzleCompleted)
        {
            ShowPuzzleTutorial();
        }
        else
        {
            ShowMenu();
        }
    }

    public void ShowPuzzleTutorial()
    {
        m_puzzleController.StartTutorial();
    }

    public void ShowMenu()
    {
        m_playerPanelController.Show();
    }

    public void StartPuzzle(bool sameLevel = false, Difficulty difficulty = Difficulty.NONE)
    {
        // NONE means "keep the previous choice": StartPuzzle(false, Difficulty.EXPERT) stores
        // EXPERT and starts an EXPERT puzzle, and a later StartPuzzle() starts EXPERT again.
        if(difficulty != Difficulty.NONE)
        {
            m_lastChosenDifficulty = difficulty;
        }

        // For a replay the puzzle controller gets NONE plus true instead of the stored difficulty;
        // both branches close the player panel first.
        if (sameLevel)
        {
            m_playerPanelController.ClosePlayerPanel();
            m_puzzleController.StartPuzzle(Difficulty.NONE, true);
        }
        else
        {
            m_playerPanelController.ClosePlayerPanel();
            m_puzzleController.StartPuzzle(m_lastChosenDifficulty, false);
        }
    }

    private void ConsentCompleteHandler(ConsentDialog dialog, ConsentDialog.CompletedResults results)
    {
        m_toggleValues = results.toggleValues;

        // The defaults are false, so a toggle that is missing from the map, or that is not read
        // because an earlier lookup threw, counts as declined.
        bool advertisement = false;
        bool analytics = false;
        bool marketing = false;

        // If the map is null, TryGetValue throws; the catch logs the error and continues with
        // whatever values were read before the failure.
        try
        {
            m_toggleValues.TryGetValue(GameConstants.PRIVACY_ADVERTISING_TOGGLE, out advertisement);
            m_toggleValues.TryGetValue(GameConstants.PRIVACY_ANALYTICS_TOGGLE, out analytics);
            m_toggleValues.TryGetValue(GameConstants.PRIVACY_MARKETING_TOGGLE, out marketing);
        }
        catch (System.Exception e)
        {
            Debug.Log("KB: could not get value, failed with error: " + e);
        }

        // Passes the advertising choice to EasyMobile's ad consent, granting or revoking it.
        if (advertisement)
        {
            Advertising.GrantDataPrivacyConsent();
        }
        else
        {
            Advertising.RevokeDataPrivacyConsent();
        }

        // Choices are stored as 1 or 0; StartGame reads the analytics value back to decide whether
        // to keep the platform identity.
        PlayerPrefs.SetInt(GameConstants.PRIVACY_ADVERTISING_TOGGLE, advertisement == true ? 1 : 0);
        PlayerPrefs.SetInt(GameConstants.PRIVACY_ANALYTICS_TOGGLE, analytics == true ? 1 : 0);
        PlayerPrefs.SetInt(GameConstants.PRIVACY_MARKETING_TOGGLE, marketing == true ? 1 : 0);

        m_consentDialog.Completed -= ConsentCompleteHandler;
        // The flag is set before Initialize is called again, so that call takes the branch that
        // starts the runtime instead of rebuilding and showing the consent dialog.
        PlayerPrefs.SetInt(GameConstants.PRIVACY_CONSENT_GIVEN, 1);

        Initialize();
    }

    /// <summary>
    /// Only creates objects; no references are linked until SetupScreens and SetupDialogs run.
    /// DialogController takes the tutorial dialog and ad options controllers in its constructor, so
    /// both are created before it.
    /// </summary>
    private void SetupGameArchitecture()
    {
        m_loginController       = new LoginController();

        m_puzzleController      = new PuzzleController();
        m_puzzleModel           = new PuzzleModel();

        m_playerPanelController = new PlayerPanelController();
        m_playerPanelModel      = new PlayerPanelModel();

        m_adOptionsController = new AdOptionsController();
        
        m_tutorialDialogController = new TutorialDialogController();
        m_dialogController    = new DialogController(m_yesNoDialog, m_buyDialog, m_tutorialDialogController, m_adOptionsController);
        
        m_analysisController     = new AnalysisController();
        m_analysisModel          = new AnalysisModel();

        m_rewardToastController    = new RewardToastController();

        m_wheelOfFortuneController = new WheelOfFortuneController();
        m_wheelOfFortuneModel = new WheelOfFortuneModel();

        m_shopController = new ShopController();

        SetupScreens();
        SetupDialogs();
    }
    
    /// <summary>
    /// Links each screen in both directions: every controller gets its view, model and
    /// collaborators, and each view and model gets its controller back. The player panel controller
    /// is linked to the wheel, shop and dialog controllers.
    /// </summary>
    private void SetupScreens()
    {
        // LOGIN SCREEN
        m_loginView.SetLoginController(m_loginController);
        m_loginController.SetLoginView(m_loginView);
        m_loginController.SetDialogController(m_dialogController);
        m_loginController.SetGameController(this);

        // PUZZLE SCREEN
        m_puzzleController.SetPlayerPanelController(m_playerPanelController);
        m_puzzleController.SetPuzzleView(m_puzzleView);
        m_puzzleController.SetPuzzleModel(m_puzzleModel);
        m_puzzleModel.SetPuzzleController(m_puzzleController);
        // Puzzle results flow from the puzzle model to the analysis model, which connects the
        // puzzle screen to the analysis dialog at the model level.
        m_puzzleModel.SetPuzzleResultListener(m_analysisModel);

        m_puzzleView.SetPuzzleController(m_puzzleController);

        m_puzzleController.SetAnalysisController(m_analysisController);
        m_puzzleController.SetDialogController(m_dialogController);

        m_playerPanelController.SetGameController(this);
        m_playerPanelController.SetPlayerPanelView(m_playerPanelView);
        m_playerPanelController.SetPlayerPanelModel(m_playerPanelModel);
        m_playerPanelController.SetWheelOfFortuneController(m_wheelOfFortuneController);
        m_playerPanelController.SetShopController(m_shopController);
        m_playerPanelController.SetDialogController(m_dialogController);

        m_playerPanelModel.SetPlayerPanelController(m_playerPanelController);

        m_playerPanelView.SetPlayerPanelController(m_playerPanelController);

        // The puzzle, shop and wheel views are registered with DataManager as listeners for player
        // funds, once per call of this method.
        DataManager.Instance.AddPlayerDataFundsListener(m_puzzleView);
        DataManager.Instance.AddPlayerDataFundsListener(m_shopView);
        DataManager.Instance.AddPlayerDataFundsListener(m_wheelOfFortune);
    }

    /// <summary>
    /// Applies the same two-way controller, view and model linking to the ad options, analysis,
    /// wheel of fortune, tutorial and shop dialogs.
    /// </summary>
    private void SetupDialogs()
    {
        // AD OPTIONS
        m_adOptionsController.SetAdOptionsView(m_adOptions);
        m_adOptionsController.SetDialogController(m_dialogController);
        m_adOptionsController.SetShopController(m_shopController);

        m_adOptions.SetAdOptionsController(m_adOptionsController);

        // ANALYSIS
        m_analysisController.SetGameController(this);
        m_analysisController.SetAnalysisView(m_analysisView);
        m_analysisController.SetAnalysisModel(m_analysisModel);
        m_analysisController.SetDialogController(m_dialogController);
        m_analysisController.SetWheelOfFortuneController(m_wheelOfFortuneController);
        m_analysisController.SetShopController(m_shopController);

        m_analysisModel.SetAnalysisController(m_analysisController);

        m_analysisView.SetAnalysisController(m_analysisController);

        // A single reward toast controller is shared by the analysis and wheel of fortune
        // controllers.
        m_rewardToastController.SetRewardToastView(m_rewardToast);
        m_analysisController.SetRewardToastController(m_rewardToastController);

        // WHEEL OF FORTUNE
        m_wheelOfFortuneController.SetWheelOfFortuneView(m_wheelOfFortune);
        m_wheelOfFortuneController.SetWheelOfFortuneModel(m_wheelOfFortuneModel);
        m_wheelOfFortuneController.SetRewardToastController(m_rewardToastController);
        m_wheelOfFortuneController.SetAdOptionsController(m_adOptionsController);
        m_wheelOfFortuneController.SetDialogController(m_dialogController);

        m_wheelOfFortuneModel.SetWheelOfFortuneController(m_wheelOfFortuneController);

        m_wheelOfFortune.SetWheelOfFortuneController(m_wheelOfFortuneController);

        // TutorialDialog
        m_tutorialDialog.SetTutorialDialogController(m_tutorialDialogController);

        // The tutorial dialog controller was already passed to DialogController at construction;
        // its view is linked only here.
        m_tutorialDialogController.SetTutorialDialogView(m_tutorialDialog);

        // SHOP
        m_shopController.SetShopView(m_shopView);
        m_shopController.SetDialogController(m_dialogController);

        m_shopView.SetShopController(m_shopController);
    }

    /// <summary>
    /// Takes EasyMobile's default consent dialog and fills in localized texts. The toggle ids are
    /// the same GameConstants keys that ConsentCompleteHandler reads from the result map and uses
    /// as PlayerPrefs keys, so one id ties all three together.
    /// </summary>
    private void BuildConsentDialog()
    {
        // Get the default consent dialog
        m_consentDialog = Privacy.GetDefaultConsentDialog();

        // Customize the dialog
        m_consentDialog.Title = LocalizationManager.GetTranslation(LocalizationKeys.CONSENT_DIALOG_TITLE);
        m_consentDialog.Content = LocalizationManager.GetTranslation(LocalizationKeys.CONSENT_DIALOG_CONTENT);

        // Customize advertisement toggle
        m_advertisementToggle = m_consentDialog.FindToggleWithId(GameConstants.PRIVACY_ADVERTISING_TOGGLE);
        m_advertisementToggle.Title = LocalizationManager.GetTranslation(LocalizationKeys.CONSENT_DIALOG_ADVERTISEMENT_TITLE);
        m_advertisementToggle.OnDescription = LocalizationManager.GetTranslation(LocalizationKeys.CONSENT_DIALOG_ADVERTISEMENT_TOGGLE_ON);
        m_advertisementToggle.OffDescription = LocalizationManager.GetTranslation(LocalizationKeys.CONSENT_DIALOG_ADVERTISEMENT_TOGGLE_OFF);

        // Customize analytics toggle
        m_analyticsToggle = m_consentDialog.FindToggleWithId(GameConstants.PRIVACY_ANALYTICS_TOGGLE);
        m_analyticsToggle.Title = LocalizationManager.GetTranslation(LocalizationKeys.CONSENT_DIALOG_ANALYTICS_TITLE);
        m_analyticsToggle.OnDescription = LocalizationManager.GetTranslation(LocalizationKeys.CONSENT_DIALOG_ANALYTICS_TOGGLE_ON);
        m_analyticsToggle.OffDescription = LocalizationManager.GetTranslation(LocalizationKeys.CONSENT_DIALOG_ANALYTICS_TOGGLE_OFF);

        // Customize marketing toggle
        m_marketingToggle = m_consentDialog.FindToggleWithId(GameConstants.PRIVACY_MARKETING_TOGGLE);
        m_marketingToggle.Title = LocalizationManager.GetTranslation(LocalizationKeys.CONSENT_DIALOG_MARKETING_TITLE);
        m_marketingToggle.OnDescription = LocalizationManager.GetTranslation(LocalizationKeys.CONSENT_DIALOG_MARKETING_TOGGLE_ON);
        m_marketingToggle.OffDescription = LocalizationManager.GetTranslation(LocalizationKeys.CONSENT_DIALOG_MARKETING_TOGGLE_OFF);

        m_acceptButton = m_consentDialog.FindButtonWithId(GameConstants.PRIVACY_ACCEPT_BUTTON);
        m_acceptButton.Title = LocalizationManager.GetTranslation(LocalizationKeys.CONSENT_DIALOG_ACCEPT);
    }
}
