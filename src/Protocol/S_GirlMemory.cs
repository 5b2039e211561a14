/// <summary>
/// Describes one girl memory entry: its Id and GirlId, a reward item and value, Scriptname and
/// Girlscript strings, and an Eventcategory string.
/// </summary>
public sealed class S_GirlMemory : PBMessage<S_GirlMemory, S_GirlMemory.Builder>
{
	[PBField(1)] public int Id => Get<int>();
	[PBField(2)] public int Rewarditem => Get<int>();
	[PBField(3)] public int Rewardvalue => Get<int>();
	[PBField(4)] public string Scriptname => Get<string>();
	[PBField(5)] public string Girlscript => Get<string>();
	[PBField(6)] public int GirlId => Get<int>();
	[PBField(7)] public string Eventcategory => Get<string>();

	public sealed class Builder : PBBuilder<S_GirlMemory, Builder>
	{
	}
}
