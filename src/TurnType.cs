/// <summary>
/// NONE is the default; DEFAULT_TURN is a separate, non-zero value.
/// </summary>
public enum TurnType { NONE, FREEZE, UNFREEZE, TELEPORT, LIGHTNING, DEFAULT_TURN }
