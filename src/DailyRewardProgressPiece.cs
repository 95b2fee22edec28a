/*
 * One segment of the daily reward progress bar. ShowState picks the arrow and piece sprites from
 * the locked, active and orientation flags. SetReward writes the reward amount as text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardProgressPiece : MonoBehaviour {

    public enum Orientation {
        LEFT,
        CENTER,
        RIGHT
    }

    public Image Arrow;
    public Image ProgressPiece;
    public TextMeshProUGUI CurrencyText;

    public void ShowState(bool locked, bool active, Orientation orientation) {
        // A locked piece never shows an arrow. Every orientation loads the same BLOCK sprite in
        // both branches, so orientation changes nothing visible.
        if (locked) {
            Arrow.sprite = null;
            switch (orientation) {
                case Orientation.LEFT:
                    ProgressPiece.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.BLOCK);
                    break;
                case Orientation.CENTER:
                    ProgressPiece.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.BLOCK);
                    break;
                case Orientation.RIGHT:
                    ProgressPiece.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.BLOCK);
                    break;
            }

        } else {
            // An unlocked piece shows the arrow only when it is active; otherwise the arrow sprite
            // is cleared.
            if (active) {
                Arrow.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.BLOCK);
            } else {
                Arrow.sprite = null;
            }
            switch (orientation) {
                case Orientation.LEFT:
                    ProgressPiece.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.BLOCK);
                    break;
                case Orientation.CENTER:
                    ProgressPiece.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.BLOCK);
                    break;
                case Orientation.RIGHT:
                    ProgressPiece.sprite = SpriteManager.GetInstance().GetSprite(SpriteEnum.BLOCK);
                    break;
            }
        }
    }

    public void SetReward(int reward) {
        // Plain ToString with no padding, so 5 shows as "5", unlike OfferSlot.SetAmount.
        CurrencyText.text = reward.ToString();
    }
}
