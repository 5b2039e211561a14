/*
 * Reply with an optional UserInfo, a GirlMemorySet and a list of updated MyGirlInfo entries in
 * fields 1 to 3. The list is read by count and by index, and the builder adds no setters.
 */
using System.Collections.Generic;

public sealed class MsgUpdateGirlMemoryAns : PBMessage<MsgUpdateGirlMemoryAns, MsgUpdateGirlMemoryAns.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(2)] public GirlMemorySet GirlMemorySet => Get<GirlMemorySet>();
	[PBField(3)] public IList<MyGirlInfo> UpdateGirlInfoList => Get<IList<MyGirlInfo>>();
	public int UpdateGirlInfoCount => UpdateGirlInfoList.Count;
	/// <summary>
	/// The index is passed unchecked to the list indexer; the valid range is 0 to
	/// UpdateGirlInfoCount - 1.
	/// </summary>
	public MyGirlInfo GetUpdateGirlInfo(int i) => UpdateGirlInfoList[i];

	public sealed class Builder : PBBuilder<MsgUpdateGirlMemoryAns, Builder>
	{
	}
}
