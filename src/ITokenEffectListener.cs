/// <summary>
/// Notified when a token effect of an item type completes; unfreeze defaults to false.
/// </summary>
public interface ITokenEffectListener
{
	void OnEffectCompleted(ItemType itemType, bool unfreeze = false);
}
