/// <summary>
/// Contract for objects that fade in and fade out on request.
/// </summary>
public interface IFadeable
{
	void FadeIn();
	void FadeOut();
}
