/*
 * Plain record of one puzzle's outcome: star counts and deltas, XP and coin tallies, two flags,
 * and a reward queue that the constructor creates empty.
 */
using System.Collections;
using System.Collections.Generic;

public class AnalysisResult 
{
	public int starsCollected;
	public int starsCollectedHighscore;
	public int starsCollectedDelta;

	public int xp;
	public int collectedXP;
	public int collectedCoins;
	public int totalCollectedXP;
	public int totalCollectedCoins;

	public Queue<RewardType> rewards;

	public bool replayedPuzzle;
	public bool improvedResult;

	public AnalysisResult()
	{
		rewards = new Queue<RewardType>();
	}
}
