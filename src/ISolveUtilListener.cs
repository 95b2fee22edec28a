/*
 * Receives solver results: solvability alone, or hint indices with solvability and computation
 * time.
 */
using System.Collections.Generic;

public interface ISolveUtilListener
{
	void OnReceiveSolvabilityResult(bool solvable);
	void OnReceiveHintResults(HashSet<int> indices, bool solvable, long computationTime);
}
