/// <summary>
/// LEVEL_COMPLETE is 0 and the default value.
/// </summary>
public enum TransitionType
{
	LEVEL_COMPLETE,
	GAME_OVER,
	TUTORIAL_CATEGORY_COMPLETE,
	TUTORIAL_BASICS_COMPLETE
}
