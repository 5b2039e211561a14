/// <summary>
/// Answers a car combine with the resulting CarInfo, user info and race preset set. Each is
/// optional with its own Has check, and the Builder has no setters.
/// </summary>
public sealed class MsgCombineCarAns : PBMessage<MsgCombineCarAns, MsgCombineCarAns.Builder>
{
	[PBField(1)] public CarInfo ResultCarInfo => Get<CarInfo>();
	public bool HasResultCarInfo => Has();
	[PBField(2)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(3)] public RacePresetSet RacePresetSet => Get<RacePresetSet>();
	public bool HasRacePresetSet => Has();

	public sealed class Builder : PBBuilder<MsgCombineCarAns, Builder>
	{
	}
}
