/*
 * Loads the game's sprites from Resources once and serves them by SpriteEnum key. GetInstance
 * creates one shared instance on first call, whose constructor runs LoadSprites; later calls
 * return that same object. LoadSprites fills a dictionary of 23 entries, also keeping each sprite
 * in its own field, and GetSprite reads only from that dictionary. The token tile map is kept as a
 * list that GetTokenSprites hands out whole.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteManager
{
	/// <summary>
	/// Created by GetInstance on its first call; null until then.
	/// </summary>
	static SpriteManager instance;

	/// <summary>
	/// Paths are relative to a Resources folder and carry no file extension, as Resources.Load
	/// expects.
	/// </summary>
	string m_TokenAssetPath = "Sprites/Token/tokenTileMap";
	string m_BlockAssetPath = "Sprites/Token/block";
	string m_TransparentAssetPath = "Sprites/Token/transparent";
	string m_FrozenTokenSolvedAssetPath = "Sprites/Token/token_frozen_solved";
	string m_FrozenTokenUnsolvedAssetPath = "Sprites/Token/token_frozen_unsolved";

	string m_rewardCoinsPath = "Sprites/coin";
	string m_rewardFreezePath = "Sprites/skull_token_freeze";
	string m_rewardTeleportPath = "Sprites/skull_token_teleport";
	string m_rewardLightningPath = "Sprites/skull_token_lightning";
	string m_rewardVoucherPath = "Sprites/voucher_normal";
	string m_rewardSuperVoucherPath = "Sprites/voucher_super";

	string m_frameDefaultPath = "Sprites/frame_default";
	string m_frameBronzePath = "Sprites/frame_bronze";
	string m_frameSilverPath = "Sprites/frame_silver";
	string m_frameGoldPath = "Sprites/frame_gold";

	string m_dailyProgressBarLeftPath = "Sprites/daily_progress_left_part";
	string m_dailyProgressBarCenterPath = "Sprites/daily_progress_center_part";
	string m_dailyProgressBarRightPath = "Sprites/daily_progress_right_part";

	string m_dailyProgressBarInactiveLeftPath = "Sprites/daily_progress_left_part_grey";
	string m_dailyProgressBarInactiveCenterPath = "Sprites/daily_progress_center_part_grey";
	string m_dailyProgressBarInactiveRightPath = "Sprites/daily_progress_right_part_grey";

	string m_arrowPath = "Sprites/down_arrow";

	/// <summary>
	/// Lookup table behind GetSprite; LoadSprites adds each key once, since Dictionary.Add throws
	/// on a repeated key.
	/// </summary>
	Dictionary<SpriteEnum, Sprite> m_spriteDictionary = new Dictionary<SpriteEnum, Sprite>();

	/// <summary>
	/// Every sprite found under the token tile map path; its first and last entries also back
	/// SOLVED and UNSOLVED.
	/// </summary>
	List<Sprite> m_TokenSprites = new List<Sprite>();
	Sprite m_BlockSprite;
	Sprite m_TransparentSprite;
	Sprite m_FrozenTokenSolvedSprite;
	Sprite m_FrozenTokenUnsolvedSprite;

	Sprite m_rewardCoinsSprite;
	Sprite m_rewardFreezeSprite;
	Sprite m_rewardTeleportSprite;
	Sprite m_rewardLightningSprite;
	Sprite m_rewardVoucherSprite;
	Sprite m_rewardSuperVoucherSprite;

	Sprite m_frameDefault;
	Sprite m_frameBronze;
	Sprite m_frameSilver;
	Sprite m_frameGold;

	Sprite m_dailyProgressBarLeft;
	Sprite m_dailyProgressBarCenter;
	Sprite m_dailyProgressBarRight;

	Sprite m_dailyProgressBarInactiveLeft;
	Sprite m_dailyProgressBarInactiveCenter;
	Sprite m_dailyProgressBarInactiveRight;

	Sprite m_arrow;

	/// <summary>
	/// Private, so instances come only from GetInstance, and each instance loads its sprites here.
	/// </summary>
	SpriteManager()
	{
		LoadSprites();
	}
	// singleton implementation
	public static SpriteManager GetInstance()
	{
		// The null check makes later calls reuse the loaded sprites instead of loading them again.
		if(instance == null)
		{
			instance = new SpriteManager();
		}

		return instance;
	}
	// obtain the token sprites
	public List<Sprite> GetTokenSprites()
	{
		// Returns the stored list itself, so a change one caller makes to it is seen by every
		// other caller.
		return m_TokenSprites;
	}

	/// <summary>
	/// Output target for TryGetValue, shared by all GetSprite calls; it keeps the last sprite
	/// found.
	/// </summary>
	Sprite m_SpriteCache;
	// obtain a certain sprite
	public Sprite GetSprite(SpriteEnum spriteEnum)
	{
		// A key stored with a null value, as when Resources.Load found nothing, returns null here
		// without logging.
		if(m_spriteDictionary.ContainsKey(spriteEnum))
		{
			m_spriteDictionary.TryGetValue(spriteEnum, out m_SpriteCache);
			return m_SpriteCache;
		}

		// Only keys absent from the dictionary reach this log; the caller gets null and must
		// handle it.
		Debug.LogError("Sprite " + spriteEnum + " could not be found in dictionary!");

		return null;
	}
	// loads the sprites from the source folder
	void LoadSprites()
	{
		// LoadAll returns every sprite at the path; if it returns none, index 0 below throws and
		// construction fails.
		m_TokenSprites = new List<Sprite>(Resources.LoadAll<Sprite>(m_TokenAssetPath));
		// SOLVED takes the first sprite and UNSOLVED the last; with one sprite, both keys map to
		// the same sprite.
		m_spriteDictionary.Add(SpriteEnum.SOLVED, m_TokenSprites[0]);
		m_spriteDictionary.Add(SpriteEnum.UNSOLVED, m_TokenSprites[m_TokenSprites.Count - 1]);

		// Resources.Load returns null for a missing asset, and that null is still stored under its
		// key.
		m_BlockSprite = Resources.Load<Sprite>(m_BlockAssetPath);
		m_spriteDictionary.Add(SpriteEnum.BLOCK, m_BlockSprite);

		m_TransparentSprite = Resources.Load<Sprite>(m_TransparentAssetPath);
		m_spriteDictionary.Add(SpriteEnum.TRANSPARENT, m_TransparentSprite);

		m_FrozenTokenSolvedSprite = Resources.Load<Sprite>(m_FrozenTokenSolvedAssetPath);
		m_spriteDictionary.Add(SpriteEnum.FROZEN_TOKEN_SOLVED, m_FrozenTokenSolvedSprite);

		m_FrozenTokenUnsolvedSprite = Resources.Load<Sprite>(m_FrozenTokenUnsolvedAssetPath);
		m_spriteDictionary.Add(SpriteEnum.FROZEN_TOKEN_UNSOLVED, m_FrozenTokenUnsolvedSprite);

		m_rewardCoinsSprite = Resources.Load<Sprite>(m_rewardCoinsPath);
		m_spriteDictionary.Add(SpriteEnum.REWARD_COINS, m_rewardCoinsSprite);

		m_rewardFreezeSprite = Resources.Load<Sprite>(m_rewardFreezePath);
		m_spriteDictionary.Add(SpriteEnum.REWARD_FREEZE, m_rewardFreezeSprite);

		m_rewardTeleportSprite = Resources.Load<Sprite>(m_rewardTeleportPath);
		m_spriteDictionary.Add(SpriteEnum.REWARD_TELEPORT, m_rewardTeleportSprite);

		m_rewardLightningSprite = Resources.Load<Sprite>(m_rewardLightningPath);
		m_spriteDictionary.Add(SpriteEnum.REWARD_LIGHTNING, m_rewardLightningSprite);

		m_rewardVoucherSprite = Resources.Load<Sprite>(m_rewardVoucherPath);
		// The Fortuna reward keys use the voucher sprites: REWARD_FORTUNA the normal one,
		// REWARD_SUPER_FORTUNA the super one.
		m_spriteDictionary.Add(SpriteEnum.REWARD_FORTUNA, m_rewardVoucherSprite);

		m_rewardSuperVoucherSprite = Resources.Load<Sprite>(m_rewardSuperVoucherPath);
		m_spriteDictionary.Add(SpriteEnum.REWARD_SUPER_FORTUNA, m_rewardSuperVoucherSprite);

		m_frameDefault = Resources.Load<Sprite>(m_frameDefaultPath);
		m_spriteDictionary.Add(SpriteEnum.FRAME_DEFAULT, m_frameDefault);

		m_frameBronze = Resources.Load<Sprite>(m_frameBronzePath);
		m_spriteDictionary.Add(SpriteEnum.FRAME_BRONZE, m_frameBronze);

		m_frameSilver = Resources.Load<Sprite>(m_frameSilverPath);
		m_spriteDictionary.Add(SpriteEnum.FRAME_SILVER, m_frameSilver);

		m_frameGold = Resources.Load<Sprite>(m_frameGoldPath);
		m_spriteDictionary.Add(SpriteEnum.FRAME_GOLD, m_frameGold);

		// The daily progress bar comes as left, center and right pieces, in active and grey
		// inactive sets.
		m_dailyProgressBarLeft = Resources.Load<Sprite>(m_dailyProgressBarLeftPath);
		m_spriteDictionary.Add(SpriteEnum.DAILY_PROGRESS_BAR_LEFT, m_dailyProgressBarLeft);

		m_dailyProgressBarCenter = Resources.Load<Sprite>(m_dailyProgressBarCenterPath);
		m_spriteDictionary.Add(SpriteEnum.DAILY_PROGRESS_BAR_CENTER, m_dailyProgressBarCenter);

		m_dailyProgressBarRight = Resources.Load<Sprite>(m_dailyProgressBarRightPath);
		m_spriteDictionary.Add(SpriteEnum.DAILY_PROGRESS_BAR_RIGHT, m_dailyProgressBarRight);

		m_dailyProgressBarInactiveLeft = Resources.Load<Sprite>(m_dailyProgressBarInactiveLeftPath);
		m_spriteDictionary.Add(SpriteEnum.DAILY_PROGRESS_BAR_LEFT_INACTIVE, m_dailyProgressBarInactiveLeft);

		m_dailyProgressBarInactiveCenter = Resources.Load<Sprite>(m_dailyProgressBarInactiveCenterPath);
		m_spriteDictionary.Add(SpriteEnum.DAILY_PROGRESS_BAR_CENTER_INACTIVE, m_dailyProgressBarInactiveCenter);

		m_dailyProgressBarInactiveRight = Resources.Load<Sprite>(m_dailyProgressBarInactiveRightPath);
		m_spriteDictionary.Add(SpriteEnum.DAILY_PROGRESS_BAR_RIGHT_INACTIVE, m_dailyProgressBarInactiveRight);

		// ARROW is the 23rd and last key added.
		m_arrow = Resources.Load<Sprite>(m_arrowPath);
		m_spriteDictionary.Add(SpriteEnum.ARROW, m_arrow);
	}
}
