/*
 * Request with two separate repeated fields, item ids as longs and item counts as ints.
 */
using System.Collections.Generic;

public sealed class MsgSellPartsReq : PBMessage<MsgSellPartsReq, MsgSellPartsReq.Builder>
{
	[PBField(1)] public IList<long> ItemidList => Get<IList<long>>();
	[PBField(2)] public IList<int> ItemcntList => Get<IList<int>>();

	public sealed class Builder : PBBuilder<MsgSellPartsReq, Builder>
	{
		/// <summary>
		/// ItemidCount and GetItemid read ItemidList through Msg, letting callers inspect ids from
		/// the builder.
		/// </summary>
		public int ItemidCount => Msg.ItemidList.Count;
		public long GetItemid(int i) => Msg.ItemidList[i];
		public Builder AddItemid(long v) => Add(v);
		/// <summary>
		/// AddItemid and AddItemcnt fill separate lists independently; nothing here ties their
		/// lengths together.
		/// </summary>
		public Builder AddItemcnt(int v) => Add(v);
	}
}
