/// <summary>
/// Answers opening a car slot with a CarInfo, an int Result and a UserInfo. The two objects have
/// Has checks, and unlike most answers its Builder can set CarInfo and Result.
/// </summary>
public sealed class MsgCarSlotOpenAns : PBMessage<MsgCarSlotOpenAns, MsgCarSlotOpenAns.Builder>
{
	[PBField(1)] public CarInfo CarInfo => Get<CarInfo>();
	public bool HasCarInfo => Has();
	[PBField(2)] public int Result => Get<int>();
	[PBField(3)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();

	public sealed class Builder : PBBuilder<MsgCarSlotOpenAns, Builder>
	{
		public Builder SetCarInfo(CarInfo v) => Set(v);
		public Builder SetCarInfo(CarInfo.Builder v) => Set(v.Build());
		public Builder SetResult(int v) => Set(v);
	}
}
