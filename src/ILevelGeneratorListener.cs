/*
 * Level generation callbacks: one delivering prepared tokens as a list, one signalling completion.
 */
using System.Collections.Generic;

public interface ILevelGeneratorListener
{
	void OnLevelGenerationPrepared(List<LevelGenerationToken> result);
	void OnLevelGenerationComplete();
}
