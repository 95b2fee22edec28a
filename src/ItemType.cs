/// <summary>
/// Item kinds, with NONE 0 and FREEZE, TELEPORT and LIGHTNING as 1 to 3.
/// </summary>
public enum ItemType {NONE = 0, FREEZE = 1, TELEPORT = 2, LIGHTNING = 3}
