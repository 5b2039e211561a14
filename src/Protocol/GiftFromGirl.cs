/*
 * Holds a gift bundle of optional Cash, Coin and Charexp ints plus three lists: ItemInfo,
 * GirlItemInfo and CarInfo. Each list has a count and an index accessor that go straight to it, so
 * valid indexes run from 0 to the count minus one. The Builder declares no setters.
 */
using System.Collections.Generic;

public sealed class GiftFromGirl : PBMessage<GiftFromGirl, GiftFromGirl.Builder>
{
	[PBField(1)] public int Cash => Get<int>();
	public bool HasCash => Has();
	[PBField(2)] public int Coin => Get<int>();
	public bool HasCoin => Has();
	[PBField(3)] public int Charexp => Get<int>();
	public bool HasCharexp => Has();
	[PBField(4)] public IList<ItemInfo> ItemInfoList => Get<IList<ItemInfo>>();
	public int ItemInfoCount => ItemInfoList.Count;
	public ItemInfo GetItemInfo(int i) => ItemInfoList[i];
	[PBField(5)] public IList<GirlItemInfo> GirlItemInfoList => Get<IList<GirlItemInfo>>();
	public int GirlItemInfoCount => GirlItemInfoList.Count;
	public GirlItemInfo GetGirlItemInfo(int i) => GirlItemInfoList[i];
	[PBField(6)] public IList<CarInfo> CarInfoList => Get<IList<CarInfo>>();
	public int CarInfoCount => CarInfoList.Count;
	public CarInfo GetCarInfo(int i) => CarInfoList[i];

	public sealed class Builder : PBBuilder<GiftFromGirl, Builder>
	{
	}
}
