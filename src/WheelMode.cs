/// <summary>
/// NORMAL is 0 and the default value.
/// </summary>
public enum WheelMode {NORMAL, SUPER}
