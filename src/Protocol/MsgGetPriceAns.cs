/// <summary>
/// Answer carrying one Cost in field 1 plus HasCost; its builder defines no setters.
/// </summary>
public sealed class MsgGetPriceAns : PBMessage<MsgGetPriceAns, MsgGetPriceAns.Builder>
{
	[PBField(1)] public Cost Cost => Get<Cost>();
	public bool HasCost => Has();

	public sealed class Builder : PBBuilder<MsgGetPriceAns, Builder>
	{
	}
}
