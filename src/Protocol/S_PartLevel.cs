/// <summary>
/// Holds one part level row: Exp, SellPrice, MixExp, Grade and Level, all integers.
/// </summary>
public sealed class S_PartLevel : PBMessage<S_PartLevel, S_PartLevel.Builder>
{
	[PBField(1)] public int Exp => Get<int>();
	[PBField(2)] public int SellPrice => Get<int>();
	[PBField(3)] public int MixExp => Get<int>();
	[PBField(4)] public int Grade => Get<int>();
	[PBField(5)] public int Level => Get<int>();

	public sealed class Builder : PBBuilder<S_PartLevel, Builder>
	{
	}
}
