/// <summary>
/// Parameterless callback contract invoked on a level-up.
/// </summary>
public interface ILevelUpListener
{
	void OnLevelUp();
}
