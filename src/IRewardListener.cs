/// <summary>
/// Callback contract notified when rewards are complete.
/// </summary>
public interface IRewardListener
{
	void OnRewardsComplete();
}
