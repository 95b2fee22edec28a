/// <summary>
/// Purchase outcome callbacks: success, or failure with a PurchaseMessage reason.
/// </summary>
public interface IPurchaseListener
{
	void OnPurchaseSuccessful();
	void OnPurchaseFailed(PurchaseMessage msg);
}
