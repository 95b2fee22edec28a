using TMPro;
using UnityEngine;

/// <summary>
/// Login screen shown while the player signs in and the player data loads. It fades in through
/// iTween and is closed by the LoginController once the data is read.
/// </summary>
public class Login : MonoBehaviour
{
    public CanvasGroup     CanvasGroup;
    public TextMeshProUGUI StatusText;

    private LoginController m_loginController;

    public void SetLoginController(LoginController controller)
    {
        m_loginController = controller;
    }

    public void Show()
    {
        // Activated first so the scene has filled the fields; alpha starts at zero within the same
        // frame, so the screen doesn't flash fully visible.
        gameObject.SetActive(true);
        CanvasGroup.alpha = 0;
        StatusText.text = I2.Loc.LocalizationManager.GetTermTranslation(LocalizationKeys.LOGIN_SIGNING_IN);

        // iTween calls OnFadeCallback by name through SendMessage.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", 0.5f, "onupdate", "OnFadeCallback", "easetype", iTween.EaseType.easeOutQuad));
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    private void OnFadeCallback(float value)
    {
        CanvasGroup.alpha = value;
    }
}
