/// <summary>
/// Two-button dialog callbacks, one for the positive choice, one for the negative.
/// </summary>
public interface IYesNoDialogListener
{
	void PositiveAction();
	void NegativeAction();
}
