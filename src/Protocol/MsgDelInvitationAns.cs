/// <summary>
/// Answer whose only field, number 1, holds a FriendInfo; the builder has no setters.
/// </summary>
public sealed class MsgDelInvitationAns : PBMessage<MsgDelInvitationAns, MsgDelInvitationAns.Builder>
{
	[PBField(1)] public FriendInfo Friend => Get<FriendInfo>();

	public sealed class Builder : PBBuilder<MsgDelInvitationAns, Builder>
	{
	}
}
