/// <summary>
/// Request carrying one CarInfo; SetCarInfo accepts only a finished CarInfo, not a builder.
/// </summary>
public sealed class MsgLockCarReq : PBMessage<MsgLockCarReq, MsgLockCarReq.Builder>
{
	[PBField(1)] public CarInfo CarInfo => Get<CarInfo>();

	public sealed class Builder : PBBuilder<MsgLockCarReq, Builder>
	{
		public Builder SetCarInfo(CarInfo v) => Set(v);
	}
}
