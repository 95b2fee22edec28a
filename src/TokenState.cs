/// <summary>
/// Serializable enums store their integer value, so reordering changes saved and Inspector values.
/// </summary>
[System.Serializable]
public enum TokenState {SOLVED, UNSOLVED, BLOCK, TRANSPARENT, FROZEN}
