/// <summary>
/// Contract whose UpdateFunds is called so the listener can refresh its funds.
/// </summary>
public interface IPlayerDataFundsListener
{
	void UpdateFunds();
}
