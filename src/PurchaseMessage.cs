/// <summary>
/// Purchase outcomes: none, success, or failure for no internet or insufficient funds.
/// </summary>
public enum PurchaseMessage
{
	NONE,
	SUCCESS,
	FAIL_NO_INTERNET,
	FAIL_INSUFFICIENT_FUNDS
}
