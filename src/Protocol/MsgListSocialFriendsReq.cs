/*
 * Request sending a list of SocialMemberInfo entries, filled one AddMember call at a time.
 */
using System.Collections.Generic;

public sealed class MsgListSocialFriendsReq : PBMessage<MsgListSocialFriendsReq, MsgListSocialFriendsReq.Builder>
{
	[PBField(1)] public IList<SocialMemberInfo> MemberList => Get<IList<SocialMemberInfo>>();

	public sealed class Builder : PBBuilder<MsgListSocialFriendsReq, Builder>
	{
		/// <summary>
		/// Each AddMember call adds one entry; the builder overload calls Build on its argument
		/// first.
		/// </summary>
		public Builder AddMember(SocialMemberInfo v) => Add(v);
		public Builder AddMember(SocialMemberInfo.Builder v) => Add(v.Build());
	}
}
