/// <summary>
/// Request carrying one CarInfo; SetCarInfo takes a finished message or a builder, which it builds
/// first.
/// </summary>
public sealed class MsgSetCurrentCarReq : PBMessage<MsgSetCurrentCarReq, MsgSetCurrentCarReq.Builder>
{
	[PBField(1)] public CarInfo CarInfo => Get<CarInfo>();

	public sealed class Builder : PBBuilder<MsgSetCurrentCarReq, Builder>
	{
		public Builder SetCarInfo(CarInfo v) => Set(v);
		public Builder SetCarInfo(CarInfo.Builder v) => Set(v.Build());
	}
}
