/// <summary>
/// Groups shop numbers as compile-time constants on a struct, read as ShopConstants.NAME with no
/// instance: difficulty unlock costs, item prices in four sizes, coin pack amounts, item and
/// voucher pack sizes, and hint and double-XP prices. Item prices are floats; every other value is
/// an int. The normal prices are written as products, giving 2250 for freeze, 1800 for teleport and
/// 2700 for lightning. For the small, normal and huge sizes, teleport, freeze and lightning prices
/// stand at 4:5:6, for example 600, 750 and 900. UNLOCK_NOVICE and UNLOCK_EXPERT are both 1000.
/// </summary>
public struct ShopConstants
{
	#region UNLOCK

	public const int UNLOCK_NOVICE = 1000;
	public const int UNLOCK_EXPERT = 1000;
    public const int UNLOCK_MASTER = 3000;
    public const int UNLOCK_LEGEND = 5000;
    public const int UNLOCK_DIVINITY = 10000;
	#endregion UNLOCK

	#region ITEMS

	public const float FREEZE_SMALL_PRICE = 750f;
	public const float FREEZE_NORMAL_PRICE = 225f * 10f;
	public const float FREEZE_BIG_PRICE = 3185f;
	public const float FREEZE_HUGE_PRICE = 5000f;

	public const float TELEPORT_SMALL_PRICE = 600f;
	public const float TELEPORT_NORMAL_PRICE = 180f * 10f;
	public const float TELEPORT_BIG_PRICE = 2550f;
	public const float TELEPORT_HUGE_PRICE = 4000f;

	public const float LIGHTNING_SMALL_PRICE = 900f;
	public const float LIGHTNING_NORMAL_PRICE = 270f * 10f;
	public const float LIGHTNING_BIG_PRICE = 3825f;
	public const float LIGHTNING_HUGE_PRICE = 6000f;
	#endregion ITEMS

	#region COINS

	public const int COINS_SMALL_AMOUNT = 1000;
	public const int COINS_NORMAL_AMOUNT = 2500;
	public const int COINS_BIG_AMOUNT = 10000;
	public const int COINS_HUGE_AMOUNT = 25000;

	#endregion COINS

	#region AMOUNTS

	public const int ITEM_SMALL_AMOUNT = 3;
	public const int ITEM_NORMAL_AMOUNT = 10;
	public const int ITEM_BIG_AMOUNT = 15;
	public const int ITEM_HUGE_AMOUNT = 25;

	public const int VOUCHER_SMALL_AMOUNT = 5;
	public const int VOUCHER_NORMAL_AMOUNT = 10;
	public const int VOUCHER_BIG_AMOUNT = 50;
	public const int VOUCHER_HUGE_AMOUNT = 100;

	public const int SHOP_AMOUNT_DEFAULT = 1;
	#endregion AMOUNTS

	public const int HINT_PRICE = 80;
	public const int DOUBLE_XP_PRICE = 150;
}
