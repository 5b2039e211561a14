/// <summary>
/// A fuel purchase request with no fields and no Builder setters.
/// </summary>
public sealed class MsgBuyFuelReq : PBMessage<MsgBuyFuelReq, MsgBuyFuelReq.Builder>
{
	public sealed class Builder : PBBuilder<MsgBuyFuelReq, Builder>
	{
	}
}
