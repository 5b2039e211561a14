/*
 * Answers a store purchase with the same store item id, buy count and transaction id fields the
 * request sends. It also carries the result, reward, store state, user info, property set and
 * HspItemInfo list. Optional objects and the transaction id have Has flags, and the Builder offers
 * no setters.
 */
using System.Collections.Generic;

public sealed class MsgBuyProductAns : PBMessage<MsgBuyProductAns, MsgBuyProductAns.Builder>
{
	[PBField(1)] public int StoreItemId => Get<int>();
	[PBField(2)] public int Buycount => Get<int>();
	[PBField(3)] public RewardInfo RewardInfo => Get<RewardInfo>();
	public bool HasRewardInfo => Has();
	[PBField(4)] public StoreSet StoreSet => Get<StoreSet>();
	public bool HasStoreSet => Has();
	[PBField(5)] public int Result => Get<int>();
	[PBField(6)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(7)] public string TransactionId => Get<string>();
	public bool HasTransactionId => Has();
	[PBField(8)] public CharPropertySet PropertySet => Get<CharPropertySet>();
	public bool HasPropertySet => Has();
	[PBField(9)] public IList<HspItemInfo> HspItemInfoList => Get<IList<HspItemInfo>>();

	public sealed class Builder : PBBuilder<MsgBuyProductAns, Builder>
	{
	}
}
