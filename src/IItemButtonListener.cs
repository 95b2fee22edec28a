/// <summary>
/// Receives item button clicks with the clicked button and its activated flag.
/// </summary>
public interface IItemButtonListener
{
	void OnItemButtonClicked(ItemButton itemButton, bool activated);
}
