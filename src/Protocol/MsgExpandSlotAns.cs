/// <summary>
/// Answer with an optional UserInfo in field 1 and an optional MyGirlInfo in field 2, each paired
/// with a Has check.
/// </summary>
public sealed class MsgExpandSlotAns : PBMessage<MsgExpandSlotAns, MsgExpandSlotAns.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(2)] public MyGirlInfo GirlInfo => Get<MyGirlInfo>();
	public bool HasGirlInfo => Has();

	public sealed class Builder : PBBuilder<MsgExpandSlotAns, Builder>
	{
	}
}
