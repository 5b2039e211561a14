/// <summary>
/// Request carrying one ItemInfo in field 1; the builder takes a finished ItemInfo or builds one
/// from its builder.
/// </summary>
public sealed class MsgGetPriceReq : PBMessage<MsgGetPriceReq, MsgGetPriceReq.Builder>
{
	[PBField(1)] public ItemInfo ItemInfo => Get<ItemInfo>();

	public sealed class Builder : PBBuilder<MsgGetPriceReq, Builder>
	{
		public Builder SetItemInfo(ItemInfo v) => Set(v);
		public Builder SetItemInfo(ItemInfo.Builder v) => Set(v.Build());
	}
}
