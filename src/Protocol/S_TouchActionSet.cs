/// <summary>
/// Holds only the GradeID enum, in which G4, not G1, takes the value 0.
/// </summary>
public sealed class S_TouchActionSet : PBMessage<S_TouchActionSet, S_TouchActionSet.Builder>
{

	public static class Types
	{
		public enum GradeID
		{
			G4 = 0,
			G1 = 1,
			G2 = 2,
			G3 = 3,
		}
	}

	public sealed class Builder : PBBuilder<S_TouchActionSet, Builder>
	{
	}
}
