/// <summary>
/// Steps within a tutorial (GameData.tutorialState).
/// </summary>
public static class TUTORIALSTATE
{
	/// <summary>
	/// The memory tutorial's third step.
	/// </summary>
	public const int MEMORY3 = 3;
}
