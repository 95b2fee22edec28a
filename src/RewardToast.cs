/*
 * Plays a one-shot reward notification. Show sets a sprite and localized text for the reward, then
 * starts three iTween value tweens: one drops the toast from above, one shrinks it from double
 * size and one fades it in. When the scale tween ends, sounds play, effect objects turn on and a
 * white overlay fades out. The end of that fade starts a 1.5 second fade-out of the whole toast,
 * which hides the object and raises ToastComplete. iTween finds every callback by its method name,
 * so renaming any callback method breaks this chain.
 */
using I2.Loc;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RewardToast : MonoBehaviour
{
    /// <summary>
    /// Raised when the fade-out ends. The toast is only hidden and m_animating is only cleared when
    /// at least one handler is attached. NonSerialized keeps Unity from serializing the delegate.
    /// </summary>
    [NonSerialized]
    public Action          ToastComplete;

    public CanvasGroup     CanvasGroup;
    public Image           WhiteFill;
    public RectTransform   RectTransform;
    public Image           RewardImage;
    public TextMeshProUGUI Description;
    public GameObject      FreezeEffect;
    public GameObject      TeleportEffect;
    public GameObject      LightningEffect;
    public GameObject      GeneralEffect;

    /// <summary>
    /// True from the start of Show until Reset or a handled fade-out. Show reads it to decide
    /// whether to interrupt a running toast.
    /// </summary>
    private bool           m_animating;

    /// <summary>
    /// These three defaults are the values every tween returns to.
    /// </summary>
    private float          m_rectTransformYPosDefault;
    private float          m_whiteFillAlphaDefault;
    private float          m_scaleDefault;
    /// <summary>
    /// Kept so OnScalingCompleteCallback, which runs after the tweens, knows which extra effect to
    /// turn on.
    /// </summary>
    private RewardType     m_rewardType;

    //---------------------------------------------------------------------------------------------
    void Awake()
    {
        // Read here, before any tween changes them, so that Reset and Fill restore the designed
        // values. Awake must therefore run before the first Show.
        m_whiteFillAlphaDefault = WhiteFill.color.a;
        m_rectTransformYPosDefault = RectTransform.anchoredPosition.y;

        // Scale is not read from the transform, so the scale tween always ends at 1.
        m_scaleDefault = 1.0f;
    }

    //---------------------------------------------------------------------------------------------
    public void Show(RewardType rewardType)
    {
        // Activated first so the tweens can run. In the interrupt branch, Reset deactivates the
        // object again and the recursive call reactivates it.
        gameObject.SetActive(true);

        if (m_animating)
        {
            // Stops every iTween on this object, including the fill and the fade-out, so no stale
            // oncomplete fires into the new run.
            iTween.Stop(gameObject);

            Reset();
            // The recursion goes only one level deep, because Reset cleared m_animating.
            Show(rewardType);
        }
        else
        {
            m_animating = true;

            // Item effects left on by the previous reward are turned off. GeneralEffect is not
            // touched here.
            FreezeEffect.SetActive(false);
            TeleportEffect.SetActive(false);
            LightningEffect.SetActive(false);
            
            // Start offset above the resting Y, scaled by the height factor. For example, a factor
            // of 1.5 starts the toast 150 units higher.
            float displacement = 100.0f * AspectRatioFitter.GetScaleHeight();
            float animationTime = 0.3f;
            // The fade-in lasts 0.25 s and finishes before the 0.3 s move and scale.
            float animationFadeInTime = 0.25f;

            m_rewardType = rewardType;

            // A reward type with no case keeps the previous sprite and text.
            switch (rewardType)
            {
                case RewardType.COINS_100:
                    RewardImage.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_COINS);
                    Description.text = "100 " + LocalizationManager.GetTermTranslation(LocalizationKeys.COINS);
                    break;
                case RewardType.COINS_200:
                    RewardImage.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_COINS);
                    Description.text = "200 " + LocalizationManager.GetTermTranslation(LocalizationKeys.COINS);
                    break;
                case RewardType.COINS_500:
                    RewardImage.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_COINS);
                    Description.text = "500 " + LocalizationManager.GetTermTranslation(LocalizationKeys.COINS);
                    break;
                case RewardType.FREEZE:
                    RewardImage.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_FREEZE);
                    Description.text = LocalizationManager.GetTermTranslation(LocalizationKeys.A_FREEZE_ITEM);
                    break;
                case RewardType.TELEPORT:
                    RewardImage.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_TELEPORT);
                    Description.text = LocalizationManager.GetTermTranslation(LocalizationKeys.A_TELEPORT_ITEM);
                    break;
                case RewardType.LIGHTNING:
                    RewardImage.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_LIGHTNING);
                    Description.text = LocalizationManager.GetTermTranslation(LocalizationKeys.A_LIGHTNING_ITEM);
                    break;
                case RewardType.FORTUNA:
                    RewardImage.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_FORTUNA);
                    Description.text = LocalizationManager.GetTermTranslation(LocalizationKeys.A_FORTUNA_COIN);
                    break;
                case RewardType.SUPER_FORTUNA:
                    RewardImage.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_SUPER_FORTUNA);
                    Description.text = LocalizationManager.GetTermTranslation(LocalizationKeys.A_SUPER_FORTUNA_COIN);
                    break;
            }

            // Tweens the anchored Y from default plus displacement down to the default.
            // OnPositionCallback writes only the Y component.
            iTween.ValueTo(gameObject, iTween.Hash("from",          m_rectTransformYPosDefault + displacement,
                                                   "to",            m_rectTransformYPosDefault,
                                                   "time",          animationTime,
                                                   "onupdate",      "OnPositionCallback",
                                                   "oncomplete",    "OnFallCompleteCallback",
                                                   "easetype",      iTween.EaseType.easeInOutQuart));


            // Scales from twice the default down to the default. This tween's completion, not the
            // move's, moves the sequence on.
            iTween.ValueTo(gameObject, iTween.Hash("from",          m_scaleDefault*2.0f,
                                                   "to",            m_scaleDefault,
                                                   "time",          animationTime,
                                                   "onupdate",      "OnScalingCalback",
                                                   "oncomplete",    "OnScalingCompleteCallback",
                                                   "easetype",      iTween.EaseType.easeInOutQuart));

            // Has no oncomplete. It only drives the CanvasGroup alpha from 0 to 1.
            iTween.ValueTo(gameObject, iTween.Hash("from",          0,
                                                   "to",            1.0f,
                                                   "time",          animationFadeInTime,
                                                   "onupdate",      "OnAlphaCallback",
                                                   "easetype",      iTween.EaseType.easeInOutQuart));

        }
    }

    //---------------------------------------------------------------------------------------------
    void Reset()
    {
        // Returns the toast to its hidden start state: Y at its default, fully transparent, white
        // fill hidden at its original alpha, object inactive and not animating. X and scale are
        // left as they are.
        RectTransform.anchoredPosition = new Vector2(RectTransform.anchoredPosition.x, m_rectTransformYPosDefault); ;
        CanvasGroup.alpha = 0.0f;

        WhiteFill.gameObject.SetActive(false);
        WhiteFill.color = new Color(WhiteFill.color.r, WhiteFill.color.g, WhiteFill.color.b, m_whiteFillAlphaDefault);

        gameObject.SetActive(false);

        m_animating = false;
    }

    //---------------------------------------------------------------------------------------------
    void OnScalingCompleteCallback()
    {
        // Runs when the scale tween ends. Both toast sounds play, then the white flash starts.
        AudioManager.instance.Play("RewardToast1");
        AudioManager.instance.Play("RewardToast2");


        // Fill starts the overlay's fade. Its completion begins the fade-out of the whole toast.
        Fill();

        WhiteFill.gameObject.SetActive(true);

        // GeneralEffect shows for every reward. Only freeze, teleport and lightning add their own
        // effect; coin and fortuna rewards add none.
        GeneralEffect.SetActive(true);
        if (m_rewardType == RewardType.FREEZE)
        {
            FreezeEffect.SetActive(true);
        }
        else if (m_rewardType == RewardType.TELEPORT)
        {

            TeleportEffect.SetActive(true);
        }
        else if (m_rewardType == RewardType.LIGHTNING)
        {
            LightningEffect.SetActive(true);
        }
    }

    //---------------------------------------------------------------------------------------------
    void FadeOutReward()
    {
        // Fades the whole toast from opaque to transparent over 1.5 s with an ease-in cubic curve,
        // so it lingers before it vanishes. OnFadeOutComplete ends the toast.
        iTween.ValueTo(gameObject, iTween.Hash("from",          1.0f,
                                               "to",            0.0f,
                                               "time",          1.50f,
                                               "onupdate",      "OnAlphaCallback",
                                               "oncomplete",    "OnFadeOutComplete",
                                               "easetype",      iTween.EaseType.easeInCubic));
    }

    //---------------------------------------------------------------------------------------------
    void Fill()
    {
        // Takes the white overlay from its designed alpha to 0 over 0.25 s, with OnFillCallback
        // writing each value.
        iTween.ValueTo(gameObject, iTween.Hash("from",          m_whiteFillAlphaDefault,
                                               "to",            0.0f,
                                               "time",          0.25f,
                                               "onupdate",      "OnFillCallback",
                                               "oncomplete",    "OnFillComplete",
                                               "easetype",      iTween.EaseType.easeInCubic));
    }

    //---------------------------------------------------------------------------------------------
    void OnFadeOutComplete()
    {
        // With no handler attached, the toast stays active and m_animating stays true, so the next
        // Show stops and resets it first.
        if (ToastComplete != null)
        {
            m_animating = false;

            gameObject.SetActive(false);
            ToastComplete();
        }
    }

    //---------------------------------------------------------------------------------------------
    void OnFillCallback(float value)
    {
        // Only alpha changes; the red, green and blue channels are kept from the Image.
        WhiteFill.color = new Color(WhiteFill.color.r, WhiteFill.color.g, WhiteFill.color.b, value);
    }

    //---------------------------------------------------------------------------------------------
    void OnFillComplete()
    {
        // Starts the fade-out and plays the pickup sound at the same moment.
        FadeOutReward();

        AudioManager.instance.Play("CoinsPickup");
    }

    //---------------------------------------------------------------------------------------------
    void OnAlphaCallback(float value)
    {
        // Written by both the fade-in and the fade-out.
        CanvasGroup.alpha = value;
    }

    //---------------------------------------------------------------------------------------------
    void OnPositionCallback(float value)
    {
        RectTransform.anchoredPosition = new Vector2(RectTransform.anchoredPosition.x, value);
    }

    //---------------------------------------------------------------------------------------------
    void OnScalingCalback(float value)
    {
        // Z stays at 1, so only the 2D size changes.
        RectTransform.localScale = new Vector3(value, value, 1.0f);
    }
}
