/// <summary>
/// Defines one car in static data: grade, name, attributes, upgrade factor, slot and flags, model
/// and colour settings, collection and price values, and a start RPM pair. Attributes, ColorTable,
/// Id, ColorIndex and PriceCash have Has companions. The Builder sets exactly the first four of
/// these and calls Build on a builder Attributes first. FlagType declares no values, so CarFlag
/// stays a plain int. StartMinRPM and StartMaxRPM are separate floats and are not checked against
/// each other.
/// </summary>
public sealed class S_Car : PBMessage<S_Car, S_Car.Builder>
{
	[PBField(1)] public int Grade => Get<int>();
	[PBField(2)] public string Name => Get<string>();
	[PBField(3)] public bool UniqueCar => Get<bool>();
	[PBField(4)] public CarAttributes Attributes => Get<CarAttributes>();
	public bool HasAttributes => Has();
	[PBField(5)] public double UpgradeFactor => Get<double>();
	[PBField(6)] public int Slot => Get<int>();
	[PBField(7)] public int CarFlag => Get<int>();
	[PBField(8)] public string ModelHigh => Get<string>();
	[PBField(9)] public string ColorTable => Get<string>();
	public bool HasColorTable => Has();
	[PBField(10)] public int ColorType => Get<int>();
	[PBField(11)] public int CoreCount => Get<int>();
	[PBField(12)] public int CarCollectionShow => Get<int>();
	[PBField(13)] public int Id => Get<int>();
	public bool HasId => Has();
	[PBField(14)] public int SpecifyColor => Get<int>();
	[PBField(15)] public int ColorIndex => Get<int>();
	public bool HasColorIndex => Has();
	[PBField(16)] public int PriceCash => Get<int>();
	public bool HasPriceCash => Has();
	[PBField(17)] public int PriceCoin => Get<int>();
	[PBField(18)] public float StartMinRPM => Get<float>();
	[PBField(19)] public float StartMaxRPM => Get<float>();

	public static class Types
	{
		public enum FlagType
		{
		}
	}

	public sealed class Builder : PBBuilder<S_Car, Builder>
	{
		public Builder SetAttributes(CarAttributes v) => Set(v);
		public Builder SetAttributes(CarAttributes.Builder v) => Set(v.Build());
		public Builder SetColorTable(string v) => Set(v);
		public Builder SetId(int v) => Set(v);
		public Builder SetColorIndex(int v) => Set(v);
	}
}
