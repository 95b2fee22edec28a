/// <summary>
/// Callback notified when an analysis finishes, receiving the number of level-ups.
/// </summary>
public interface IAnalysisListener
{
	void OnAnalysisComplete(int levelups);
}
