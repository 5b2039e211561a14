/// <summary>
/// Defines one car part: name, icon, Setid, grade and LevelMax, plus a CarAttributes block of the
/// same type S_Car uses. It also holds category, a function index and amount, sell price,
/// restriction and id. Setid and FunctionIdx have Has companions. The Builder sets only Attributes.
/// </summary>
public sealed class S_Part : PBMessage<S_Part, S_Part.Builder>
{
	[PBField(1)] public string Name => Get<string>();
	[PBField(2)] public int IconImg => Get<int>();
	[PBField(3)] public int Setid => Get<int>();
	public bool HasSetid => Has();
	[PBField(4)] public int Grade => Get<int>();
	[PBField(5)] public int LevelMax => Get<int>();
	[PBField(6)] public CarAttributes Attributes => Get<CarAttributes>();
	[PBField(7)] public int Category => Get<int>();
	[PBField(8)] public int FunctionIdx => Get<int>();
	public bool HasFunctionIdx => Has();
	[PBField(9)] public float FunctionAmount => Get<float>();
	[PBField(10)] public int SellPrice => Get<int>();
	[PBField(11)] public int Restriction => Get<int>();
	[PBField(12)] public int Id => Get<int>();

	public sealed class Builder : PBBuilder<S_Part, Builder>
	{
		public Builder SetAttributes(CarAttributes v) => Set(v);
	}
}
