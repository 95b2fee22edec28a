/// <summary>
/// Callback contract notified when a lightning strike occurs.
/// </summary>
public interface ILightningEffectListener
{
	void OnLightningStrike();
}
