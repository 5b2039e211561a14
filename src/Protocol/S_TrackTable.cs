using System.Collections.Generic;

/// <summary>Static data file S_TrackTable.pb: the race tracks.</summary>
public sealed class S_TrackTable : PBMessage<S_TrackTable, S_TrackTable.Builder>
{
	[PBField(1)] public IList<TrackInfo> TrackList => Get<IList<TrackInfo>>();

	public sealed class Builder : PBBuilder<S_TrackTable, Builder>
	{
	}
}
