/*
 * Answer carrying two FriendInfo lists, InvitationsList in field 1 and FriendsList in field 3,
 * with an int MaxFriend between them. The message and its builder both offer count and indexed
 * getters over the two lists, and the builder can append only to FriendsList.
 */
using System.Collections.Generic;

public sealed class MsgFriendListAns : PBMessage<MsgFriendListAns, MsgFriendListAns.Builder>
{
	[PBField(1)] public IList<FriendInfo> InvitationsList => Get<IList<FriendInfo>>();
	public int InvitationsCount => InvitationsList.Count;
	public FriendInfo GetInvitations(int i) => InvitationsList[i];
	/// <summary>
	/// A plain int with no check against the length of either list.
	/// </summary>
	[PBField(2)] public int MaxFriend => Get<int>();
	[PBField(3)] public IList<FriendInfo> FriendsList => Get<IList<FriendInfo>>();
	public int FriendsCount => FriendsList.Count;
	public FriendInfo GetFriends(int i) => FriendsList[i];

	public sealed class Builder : PBBuilder<MsgFriendListAns, Builder>
	{
		/// <summary>
		/// These builder getters go through Msg and mirror the message's own list getters, so an
		/// index must stay below the matching count.
		/// </summary>
		public IList<FriendInfo> InvitationsList => Msg.InvitationsList;
		public int InvitationsCount => Msg.InvitationsList.Count;
		public FriendInfo GetInvitations(int i) => Msg.InvitationsList[i];
		public IList<FriendInfo> FriendsList => Msg.FriendsList;
		public int FriendsCount => Msg.FriendsList.Count;
		public FriendInfo GetFriends(int i) => Msg.FriendsList[i];
		/// <summary>
		/// Appends to field 3 only; nothing here adds to InvitationsList.
		/// </summary>
		public Builder AddFriends(FriendInfo v) => Add(v);
		/// <summary>
		/// Builds the FriendInfo.Builder first and appends the result.
		/// </summary>
		public Builder AddFriends(FriendInfo.Builder v) => Add(v.Build());
	}
}
