/*
 * Asks to combine parts into the item with id Itemid, listing the long ids of the parts to
 * consume, each added through AddConsumeParts.
 */
using System.Collections.Generic;

public sealed class MsgCombinePartsReq : PBMessage<MsgCombinePartsReq, MsgCombinePartsReq.Builder>
{
	[PBField(1)] public long Itemid => Get<long>();
	[PBField(2)] public IList<long> ConsumePartsList => Get<IList<long>>();

	public sealed class Builder : PBBuilder<MsgCombinePartsReq, Builder>
	{
		public Builder SetItemid(long v) => Set(v);
		public Builder AddConsumeParts(long v) => Add(v);
	}
}
