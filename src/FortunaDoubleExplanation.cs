/// <summary>
/// Tutorial dialog that adds nothing to the base wrapper's behavior.
/// </summary>
public class FortunaDoubleExplanation : TutorialDialogWrapper
{
}
