/// <summary>
/// Two game states, PLAYER_PANEL and PUZZLE, valued 0 and 1.
/// </summary>
public enum GameState {PLAYER_PANEL, PUZZLE}
