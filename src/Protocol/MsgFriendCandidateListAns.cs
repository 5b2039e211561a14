/*
 * Answer whose field 1 is a repeated FriendInfo list, with helpers for its count and for single
 * items.
 */
using System.Collections.Generic;

public sealed class MsgFriendCandidateListAns : PBMessage<MsgFriendCandidateListAns, MsgFriendCandidateListAns.Builder>
{
	[PBField(1)] public IList<FriendInfo> FriendsList => Get<IList<FriendInfo>>();
	public int FriendsCount => FriendsList.Count;
	/// <summary>
	/// i must be below FriendsCount; GetFriends(0) is the first entry in the list.
	/// </summary>
	public FriendInfo GetFriends(int i) => FriendsList[i];

	public sealed class Builder : PBBuilder<MsgFriendCandidateListAns, Builder>
	{
	}
}
