/// <summary>
/// Difficulty tiers valued NOVICE 0 through DIVINITY 4, then TUTORIAL 5 and NONE 6.
/// </summary>
public enum Difficulty
{
	NOVICE = 0, EXPERT = 1, MASTER = 2, LEGEND = 3, DIVINITY = 4, TUTORIAL = 5, NONE = 6
}
