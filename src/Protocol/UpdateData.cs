/*
 * Bundle of changed data: an optional UserInfo, RewardInfo and GGraph patch, plus lists of girls,
 * cars, items, girl items and race zones. Each optional single field has its own presence test.
 * Every list has a count helper, but only MyGirlInfo also has an index getter. The Builder
 * declares no setters, so instances are only read.
 */
using System.Collections.Generic;

public sealed class UpdateData : PBMessage<UpdateData, UpdateData.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(2)] public IList<MyGirlInfo> MyGirlInfoList => Get<IList<MyGirlInfo>>();
	public int MyGirlInfoCount => MyGirlInfoList.Count;
	public MyGirlInfo GetMyGirlInfo(int i) => MyGirlInfoList[i];
	[PBField(3)] public GGraph GgraphPatch => Get<GGraph>();
	public bool HasGgraphPatch => Has();
	[PBField(4)] public RewardInfo RewardInfo => Get<RewardInfo>();
	public bool HasRewardInfo => Has();
	[PBField(5)] public IList<CarInfo> CarInfoList => Get<IList<CarInfo>>();
	public int CarInfoCount => CarInfoList.Count;
	[PBField(6)] public IList<ItemInfo> ItemInfoList => Get<IList<ItemInfo>>();
	public int ItemInfoCount => ItemInfoList.Count;
	[PBField(7)] public IList<GirlItemInfo> GirlItemInfoList => Get<IList<GirlItemInfo>>();
	public int GirlItemInfoCount => GirlItemInfoList.Count;
	[PBField(8)] public IList<RaceZoneInfo> RaceZoneList => Get<IList<RaceZoneInfo>>();
	public int RaceZoneCount => RaceZoneList.Count;

	public sealed class Builder : PBBuilder<UpdateData, Builder>
	{
	}
}
