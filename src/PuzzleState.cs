/// <summary>
/// Nine puzzle phases valued NONE 0 through GAME_OVER 8 in declared order.
/// </summary>
public enum PuzzleState {NONE, READY, BUILDING_LEVEL, LEVEL_ANIMATION, TURN, RESET, HINT_CALCULATION, REWINDING, GAME_OVER}
