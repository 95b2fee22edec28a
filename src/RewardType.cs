/// <summary>
/// Eight reward kinds: three coin amounts, three items, and two Fortuna kinds.
/// </summary>
public enum RewardType {COINS_100, COINS_200, COINS_500, FREEZE, TELEPORT, LIGHTNING, FORTUNA, SUPER_FORTUNA}
