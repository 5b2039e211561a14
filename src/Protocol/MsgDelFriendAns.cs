/// <summary>
/// Answer holding one FriendInfo in field 1; its builder adds no setters.
/// </summary>
public sealed class MsgDelFriendAns : PBMessage<MsgDelFriendAns, MsgDelFriendAns.Builder>
{
	[PBField(1)] public FriendInfo Friend => Get<FriendInfo>();

	public sealed class Builder : PBBuilder<MsgDelFriendAns, Builder>
	{
	}
}
