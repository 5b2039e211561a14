/*
 * Request to use an item, carrying the ItemInfo, a list of CarInfo, a MyGirlInfo and an int
 * ItemAmount in fields 1 to 4. The builder adds cars one per AddCarInfo call, while each of the
 * other three fields takes a single Set.
 */
using System.Collections.Generic;

public sealed class MsgUseItemReq : PBMessage<MsgUseItemReq, MsgUseItemReq.Builder>
{
	[PBField(1)] public ItemInfo Item => Get<ItemInfo>();
	[PBField(2)] public IList<CarInfo> CarInfoList => Get<IList<CarInfo>>();
	[PBField(3)] public MyGirlInfo GirlInfo => Get<MyGirlInfo>();
	[PBField(4)] public int ItemAmount => Get<int>();

	public sealed class Builder : PBBuilder<MsgUseItemReq, Builder>
	{
		public Builder SetItem(ItemInfo v) => Set(v);
		public Builder SetItem(ItemInfo.Builder v) => Set(v.Build());
		public Builder AddCarInfo(CarInfo v) => Add(v);
		public Builder AddCarInfo(CarInfo.Builder v) => Add(v.Build());
		public Builder SetGirlInfo(MyGirlInfo v) => Set(v);
		public Builder SetGirlInfo(MyGirlInfo.Builder v) => Set(v.Build());
		public Builder SetItemAmount(int v) => Set(v);
	}
}
