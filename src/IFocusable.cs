/// <summary>
/// Contract for objects that fade a black fill in and out.
/// </summary>
public interface IFocusable
{
	void FadeInBlackFill();
	void FadeOutBlackFill();
}
