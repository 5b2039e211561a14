/// <summary>
/// Single-field message carrying only a Placeid.
/// </summary>
public sealed class DatingState : PBMessage<DatingState, DatingState.Builder>
{
	[PBField(1)] public int Placeid => Get<int>();

	public sealed class Builder : PBBuilder<DatingState, Builder>
	{
	}
}
