/// <summary>
/// Read-only reference to a StoreItemId, with a double ExipreTime and an int DisplaySpot.
/// </summary>
public sealed class SpotSaleInfo : PBMessage<SpotSaleInfo, SpotSaleInfo.Builder>
{
	[PBField(1)] public int StoreItemId => Get<int>();
	[PBField(2)] public double ExipreTime => Get<double>();
	[PBField(3)] public int DisplaySpot => Get<int>();

	public sealed class Builder : PBBuilder<SpotSaleInfo, Builder>
	{
	}
}
