/// <summary>
/// Answer with a MyGirlInfo, a DateReward, user info and a RacePresetSet; all but DateReward carry
/// Has flags, and the builder declares no setters for any of them.
/// </summary>
public sealed class MsgScriptProgressAns : PBMessage<MsgScriptProgressAns, MsgScriptProgressAns.Builder>
{
	[PBField(1)] public MyGirlInfo GirlInfo => Get<MyGirlInfo>();
	public bool HasGirlInfo => Has();
	[PBField(2)] public DateReward DateReward => Get<DateReward>();
	[PBField(3)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(4)] public RacePresetSet RacePresetSet => Get<RacePresetSet>();
	public bool HasRacePresetSet => Has();

	public sealed class Builder : PBBuilder<MsgScriptProgressAns, Builder>
	{
	}
}
