/// <summary>
/// Sends one CarInfo to buy. The Builder accepts either a CarInfo or a CarInfo.Builder, and builds
/// the latter first.
/// </summary>
public sealed class MsgBuyCarReq : PBMessage<MsgBuyCarReq, MsgBuyCarReq.Builder>
{
	[PBField(1)] public CarInfo CarInfo => Get<CarInfo>();

	public sealed class Builder : PBBuilder<MsgBuyCarReq, Builder>
	{
		public Builder SetCarInfo(CarInfo v) => Set(v);
		public Builder SetCarInfo(CarInfo.Builder v) => Set(v.Build());
	}
}
