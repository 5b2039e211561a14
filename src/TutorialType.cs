/// <summary>
/// Its only member is Tutorial_None, with the value 0.
/// </summary>
public enum TutorialType
{
	Tutorial_None,
}
