/*
 * Request carrying a list of long item ids, filled by calling AddItemid once per id.
 */
using System.Collections.Generic;

public sealed class MsgSellGirlItemReq : PBMessage<MsgSellGirlItemReq, MsgSellGirlItemReq.Builder>
{
	[PBField(1)] public IList<long> ItemidList => Get<IList<long>>();

	public sealed class Builder : PBBuilder<MsgSellGirlItemReq, Builder>
	{
		public Builder AddItemid(long v) => Add(v);
	}
}
