/// <summary>
/// THREE is 0 and the default value.
/// </summary>
public enum StarLimitType {THREE, TWO, ONE, NONE}
