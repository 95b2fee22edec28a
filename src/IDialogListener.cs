/// <summary>
/// Callbacks for an analysis step and a rewards step completing.
/// </summary>
public interface IDialogListener
{
	void OnAnalysisComplete();
	void OnRewardsComplete();
}
