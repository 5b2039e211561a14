/*
 * Builds a graph from a GNode list and a GLink list, each with its own count and indexer. The
 * Builder exposes only the node list, reading and replacing nodes by index through SetAt. Links
 * have no access through the Builder, and nothing can be added to either list.
 */
using System.Collections.Generic;

public sealed class GGraph : PBMessage<GGraph, GGraph.Builder>
{
	[PBField(1)] public IList<GNode> GnodeList => Get<IList<GNode>>();
	public int GnodeCount => GnodeList.Count;
	public GNode GetGnode(int i) => GnodeList[i];
	[PBField(2)] public IList<GLink> GlinkList => Get<IList<GLink>>();
	public int GlinkCount => GlinkList.Count;
	public GLink GetGlink(int i) => GlinkList[i];

	public sealed class Builder : PBBuilder<GGraph, Builder>
	{
		public int GnodeCount => Msg.GnodeList.Count;
		public GNode GetGnode(int i) => Msg.GnodeList[i];
		public Builder SetGnode(int i, GNode v) => SetAt(i, v);
		public Builder SetGnode(int i, GNode.Builder v) => SetAt(i, v.Build());
	}
}
