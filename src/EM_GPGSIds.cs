/// <summary>
/// Holds achievement identifier string constants, here one named achievement_test.
/// </summary>
public static class EM_GPGSIds
{
	public const string achievement_test = "YOUR_ACHIEVEMENT_ID";
}
