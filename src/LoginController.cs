using EasyMobile;
using I2.Loc;

/// <summary>
/// Shows the login screen, signs the player in through the game services and loads the player
/// data; the game starts once the data is read. A failed sign-in offers to try again.
/// </summary>
public class LoginController
{
    private Login m_loginView;
    private DialogController m_dialogController;
    private GameController m_gameController;

    public void SetLoginView(Login view)
    {
        m_loginView = view;
    }

    public void SetDialogController(DialogController controller)
    {
        m_dialogController = controller;
    }

    public void SetGameController(GameController controller)
    {
        m_gameController = controller;
    }

    public void Show()
    {
        m_loginView.Show();
        SignIn();
    }

    private void SignIn()
    {
        if (GameServices.IsInitialized())
        {
            OnUserLoginSucceeded();
        }
        else
        {
            // Both handlers are removed again by whichever answer comes, so a retry adds them once.
            GameServices.UserLoginSucceeded += OnUserLoginSucceeded;
            GameServices.UserLoginFailed += OnUserLoginFailed;
            GameServices.Init();
        }
    }

    private void OnUserLoginSucceeded()
    {
        GameServices.UserLoginSucceeded -= OnUserLoginSucceeded;
        GameServices.UserLoginFailed -= OnUserLoginFailed;

        // DataManager raises both events without a null check, so both are set before loading.
        DataManager.Instance.OpeningSaveSuccessful = OnOpeningSaveSuccessful;
        DataManager.Instance.ReadingDataSuccessful = OnReadingDataSuccessful;
        DataManager.Instance.LoadPlayerData();
    }

    private void OnUserLoginFailed()
    {
        GameServices.UserLoginSucceeded -= OnUserLoginSucceeded;
        GameServices.UserLoginFailed -= OnUserLoginFailed;

        m_dialogController.ShowYesNoDialog(DialogController.DialogType.YES_ONLY,
            LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_LOGIN_FAILED),
            null, string.Empty, SignIn, LocalizationManager.GetTranslation(LocalizationKeys.DIALOG_TRY_AGAIN_BUTTON));
    }

    private void OnOpeningSaveSuccessful()
    {
        // Nothing to do until the data is read; the login screen stays up meanwhile.
    }

    private void OnReadingDataSuccessful()
    {
        m_loginView.Close();
        m_gameController.StartGame();
    }
}
