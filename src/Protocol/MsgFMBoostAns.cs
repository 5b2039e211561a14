/// <summary>
/// Answer with an int Result, a NeededPresentName string, an int NeededSGirlItemID, and optional
/// MyGirlInfo and UserInfo in fields 4 and 5, each with a Has check.
/// </summary>
public sealed class MsgFMBoostAns : PBMessage<MsgFMBoostAns, MsgFMBoostAns.Builder>
{
	[PBField(1)] public int Result => Get<int>();
	[PBField(2)] public string NeededPresentName => Get<string>();
	[PBField(3)] public int NeededSGirlItemID => Get<int>();
	[PBField(4)] public MyGirlInfo GirlInfo => Get<MyGirlInfo>();
	public bool HasGirlInfo => Has();
	[PBField(5)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();

	public sealed class Builder : PBBuilder<MsgFMBoostAns, Builder>
	{
	}
}
