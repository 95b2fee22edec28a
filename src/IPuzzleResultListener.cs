/// <summary>
/// Receives a puzzle result as the number of stars collected.
/// </summary>
public interface IPuzzleResultListener
{
	void SetPuzzleResult(int starsCollected);
}
