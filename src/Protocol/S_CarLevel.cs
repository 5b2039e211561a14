/// <summary>
/// Holds CarExp, Level and Grade as three integers for one car level row.
/// </summary>
public sealed class S_CarLevel : PBMessage<S_CarLevel, S_CarLevel.Builder>
{
	[PBField(1)] public int CarExp => Get<int>();
	[PBField(2)] public int Level => Get<int>();
	[PBField(3)] public int Grade => Get<int>();

	public sealed class Builder : PBBuilder<S_CarLevel, Builder>
	{
	}
}
