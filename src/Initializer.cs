using UnityEngine;

using I2.Loc;

/// <summary>
/// Creates and initializes all the game classes and individual UI elements.
/// </summary>
public class Initializer : MonoBehaviour
{
    [SerializeField] public Login login;
    [SerializeField] public PlayerPanel playerPanel;
    [SerializeField] public Puzzle puzzle;
    [SerializeField] public YesNoDialog yesNoDialog;
    [SerializeField] public BuyDialog buyDialog;
    [SerializeField] public TutorialDialog tutorialDialog;
    [SerializeField] public AdOptions adOptions;
    [SerializeField] public Analysis analysisDialog;
    [SerializeField] public WheelOfFortune wheelOfFortune;
    [SerializeField] public Shop shop;
    [SerializeField] public RewardToast rewardToast;

    private GameController m_gameController;

    private void Awake()
    {
        // The frame rate is capped at 60 frames per second before any game objects are created.
        Application.targetFrameRate = 60;

        // Set standard localization
        LocalizationManager.SetLanguageAndCode("English", "en");
        // Check for german localization
        if (Application.systemLanguage == SystemLanguage.German)
        {
            LocalizationManager.SetLanguageAndCode("German", "de");
        }

        // The controller is built in Awake and initialized in Start, so the serialized views have
        // run their own Awake before they are wired.
        m_gameController = new GameController(
            login, playerPanel, puzzle, yesNoDialog, buyDialog, tutorialDialog, adOptions, analysisDialog, wheelOfFortune, shop, rewardToast);
    }

    // Use this for initialization
    private void Start()
    {
        m_gameController.Initialize();
    }
    
    // Update is called once per frame
    private void Update()
    {
        m_gameController.Update();
    }
}
