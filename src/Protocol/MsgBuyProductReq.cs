/*
 * Requests a store purchase with an item id, a transaction id, a buy count and a repeated
 * HspItemInfo list, each filled through chained Builder calls.
 */
using System.Collections.Generic;

public sealed class MsgBuyProductReq : PBMessage<MsgBuyProductReq, MsgBuyProductReq.Builder>
{
	[PBField(1)] public int StoreItemId => Get<int>();
	[PBField(2)] public string TransactionId => Get<string>();
	[PBField(3)] public IList<HspItemInfo> HspItemInfoList => Get<IList<HspItemInfo>>();
	[PBField(4)] public int Buycount => Get<int>();

	public sealed class Builder : PBBuilder<MsgBuyProductReq, Builder>
	{
		public Builder SetStoreItemId(int v) => Set(v);
		public Builder SetTransactionId(string v) => Set(v);
		/// <summary>
		/// AddHspItemInfo goes through Add rather than Set, because the field is repeated. The
		/// Builder overload builds the item before adding it.
		/// </summary>
		public Builder AddHspItemInfo(HspItemInfo v) => Add(v);
		public Builder AddHspItemInfo(HspItemInfo.Builder v) => Add(v.Build());
		public Builder SetBuycount(int v) => Set(v);
	}
}
