/*
 * Holds a list of GirlItemInfo entries, with count and index readers on both the message and the
 * Builder. The Builder's readers go through Msg. Its replace-by-index and append methods accept
 * either a built GirlItemInfo or a builder that they build at call time.
 */
using System.Collections.Generic;

public sealed class GirlItems : PBMessage<GirlItems, GirlItems.Builder>
{
	[PBField(1)] public IList<GirlItemInfo> GirlItemInfoList => Get<IList<GirlItemInfo>>();
	public int GirlItemInfoCount => GirlItemInfoList.Count;
	public GirlItemInfo GetGirlItemInfo(int i) => GirlItemInfoList[i];

	public sealed class Builder : PBBuilder<GirlItems, Builder>
	{
		public IList<GirlItemInfo> GirlItemInfoList => Msg.GirlItemInfoList;
		public int GirlItemInfoCount => Msg.GirlItemInfoList.Count;
		/// <summary>
		/// The valid index for GetGirlItemInfo is 0 to GirlItemInfoCount minus one, as with the
		/// list itself.
		/// </summary>
		public GirlItemInfo GetGirlItemInfo(int i) => Msg.GirlItemInfoList[i];
		public Builder SetGirlItemInfo(int i, GirlItemInfo v) => SetAt(i, v);
		public Builder SetGirlItemInfo(int i, GirlItemInfo.Builder v) => SetAt(i, v.Build());
		public Builder AddGirlItemInfo(GirlItemInfo v) => Add(v);
		public Builder AddGirlItemInfo(GirlItemInfo.Builder v) => Add(v.Build());
	}
}
