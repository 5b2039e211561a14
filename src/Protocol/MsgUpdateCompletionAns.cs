/*
 * Reply with an optional UserInfo, a list of CarInfo and a list of ItemInfo in fields 1 to 3. Only
 * the car list has an indexed getter, while both lists expose a count.
 */
using System.Collections.Generic;

public sealed class MsgUpdateCompletionAns : PBMessage<MsgUpdateCompletionAns, MsgUpdateCompletionAns.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(2)] public IList<CarInfo> CarInfoList => Get<IList<CarInfo>>();
	public int CarInfoCount => CarInfoList.Count;
	/// <summary>
	/// The index goes straight to the list indexer, so valid values run from 0 to CarInfoCount - 1.
	/// </summary>
	public CarInfo GetCarInfo(int i) => CarInfoList[i];
	[PBField(3)] public IList<ItemInfo> ItemInfoList => Get<IList<ItemInfo>>();
	public int ItemInfoCount => ItemInfoList.Count;

	public sealed class Builder : PBBuilder<MsgUpdateCompletionAns, Builder>
	{
	}
}
