/*
 * Bundles one reward result: lists of CarInfo, MyGirlInfo and ItemInfo entries, an optional
 * UserInfo, and integer grade, display and Charexp values. Each list has count and index helpers.
 * UserInfo, Display and Charexp have Has companions for callers that must know whether a value was
 * sent.
 */
using System.Collections.Generic;

public sealed class RewardInfo : PBMessage<RewardInfo, RewardInfo.Builder>
{
	[PBField(1)] public IList<CarInfo> CarInfoList => Get<IList<CarInfo>>();
	public int CarInfoCount => CarInfoList.Count;
	public CarInfo GetCarInfo(int i) => CarInfoList[i];
	[PBField(2)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(3)] public IList<MyGirlInfo> UpdateGirlInfoList => Get<IList<MyGirlInfo>>();
	public int UpdateGirlInfoCount => UpdateGirlInfoList.Count;
	public MyGirlInfo GetUpdateGirlInfo(int i) => UpdateGirlInfoList[i];
	[PBField(4)] public IList<ItemInfo> ItemInfoList => Get<IList<ItemInfo>>();
	public int ItemInfoCount => ItemInfoList.Count;
	public ItemInfo GetItemInfo(int i) => ItemInfoList[i];
	[PBField(5)] public int ContainerGrade => Get<int>();
	[PBField(6)] public int Display => Get<int>();
	public bool HasDisplay => Has();
	[PBField(7)] public int Charexp => Get<int>();
	public bool HasCharexp => Has();

	/// <summary>
	/// No accessor here applies EnumGrade. ContainerGrade stays a plain int, so it must be cast
	/// before it can be compared with these values.
	/// </summary>
	public static class Types
	{
		public enum EnumGrade
		{
			Normal = 0,
			Gold = 1,
			Platinum = 2,
		}
	}

	public sealed class Builder : PBBuilder<RewardInfo, Builder>
	{
	}
}
