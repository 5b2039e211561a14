/*
 * Snapshot of a player's profile: a Version, lists of ItemInfo and CarInfo, a UserInfo, a
 * WorldTourRecord, and the main and passenger girls as MyGirlInfo. TourResult and WRank each embed
 * one of these.
 */
using System.Collections.Generic;

public sealed class VisitInfo : PBMessage<VisitInfo, VisitInfo.Builder>
{
	[PBField(1)] public int Version => Get<int>();
	public bool HasVersion => Has();
	/// <summary>
	/// The Builder below has AddCarInfo but no counterpart for items.
	/// </summary>
	[PBField(2)] public IList<ItemInfo> ItemInfoList => Get<IList<ItemInfo>>();
	public int ItemInfoCount => ItemInfoList.Count;
	public ItemInfo GetItemInfo(int i) => ItemInfoList[i];
	[PBField(3)] public IList<CarInfo> CarInfoList => Get<IList<CarInfo>>();
	public int CarInfoCount => CarInfoList.Count;
	public CarInfo GetCarInfo(int i) => CarInfoList[i];
	[PBField(4)] public UserInfo UserInfo => Get<UserInfo>();
	[PBField(5)] public WorldTourRecord WorldTourRec => Get<WorldTourRecord>();
	/// <summary>
	/// Here the main and passenger girls are full MyGirlInfo messages, while UserInfo holds them as
	/// the int fields MainGirl and PassengerGirl.
	/// </summary>
	[PBField(6)] public MyGirlInfo MainGirl => Get<MyGirlInfo>();
	public bool HasMainGirl => Has();
	[PBField(7)] public MyGirlInfo PassengerGirl => Get<MyGirlInfo>();
	public bool HasPassengerGirl => Has();

	public sealed class Builder : PBBuilder<VisitInfo, Builder>
	{
		/// <summary>
		/// Each field takes either a built message or a builder, which is built before it is
		/// stored.
		/// </summary>
		public Builder AddCarInfo(CarInfo v) => Add(v);
		public Builder AddCarInfo(CarInfo.Builder v) => Add(v.Build());
		public Builder SetUserInfo(UserInfo v) => Set(v);
		public Builder SetUserInfo(UserInfo.Builder v) => Set(v.Build());
		public Builder SetWorldTourRec(WorldTourRecord v) => Set(v);
		public Builder SetWorldTourRec(WorldTourRecord.Builder v) => Set(v.Build());
		public Builder SetMainGirl(MyGirlInfo v) => Set(v);
		public Builder SetMainGirl(MyGirlInfo.Builder v) => Set(v.Build());
		public Builder SetPassengerGirl(MyGirlInfo v) => Set(v);
		public Builder SetPassengerGirl(MyGirlInfo.Builder v) => Set(v.Build());
	}
}
