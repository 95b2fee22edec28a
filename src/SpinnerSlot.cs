/*
 * Each slot reads and writes its size and position as anchored UI coordinates on the RectTransform
 * that RequireComponent adds. rewardType changes only through SetRewardType, which also swaps the
 * icon, and the two particle effects are started and stopped on request.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One slot of the wheel of fortune strip: shows a reward icon, and plays the win and super spin
/// effects. WheelOfFortune positions it by its anchored position.
/// </summary>
[RequireComponent (typeof (RectTransform))]
public class SpinnerSlot : MonoBehaviour
{
    public Image           RewardImage;
    public ParticleSystem  RewardFX;
    public ParticleSystem  FortunaFX;

    /// <summary>
    /// Callers may set index freely; nothing in this class reads it.
    /// </summary>
    public int index { get; set; }
    public RewardType rewardType { get; private set; }

    public void SetSize(Vector2 size)
    {
        GetComponent<RectTransform>().sizeDelta = size;
    }

    public void SetPosition(Vector2 position)
    {
        GetComponent<RectTransform>().anchoredPosition = position;
    }

    public Vector2 GetPosition()
    {
        return GetComponent<RectTransform>().anchoredPosition;
    }

    /// <summary>
    /// The three coin rewards share one icon.
    /// </summary>
    public void SetRewardType(RewardType type)
    {
        rewardType = type;

        // A type with no case below changes rewardType but keeps the previous sprite.
        switch (type)
        {
            case RewardType.COINS_100:
            case RewardType.COINS_200:
            case RewardType.COINS_500:
                RewardImage.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_COINS);
                break;
            case RewardType.FREEZE:
                RewardImage.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_FREEZE);
                break;
            case RewardType.TELEPORT:
                RewardImage.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_TELEPORT);
                break;
            case RewardType.LIGHTNING:
                RewardImage.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_LIGHTNING);
                break;
            case RewardType.FORTUNA:
                RewardImage.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_FORTUNA);
                break;
            case RewardType.SUPER_FORTUNA:
                RewardImage.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.REWARD_SUPER_FORTUNA);
                break;
        }
    }

    public void ShowRewardFX()
    {
        RewardFX.Play();
    }

    public void HideRewardFX()
    {
        // Stop ends emission and Clear removes particles that are already alive, so the effect
        // vanishes at once instead of fading out.
        RewardFX.Stop();
        RewardFX.Clear();
    }

    public void ShowFortunaFX(bool show)
    {
        if (show)
        {
            FortunaFX.Play();
        }
        else
        {
            // Turning the effect off stops and clears it the same way HideRewardFX does.
            FortunaFX.Stop();
            FortunaFX.Clear();
        }
    }
}
