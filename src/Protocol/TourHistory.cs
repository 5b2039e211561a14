/*
 * Read-only list of TourResult entries with count and index helpers, plus one int Version for the
 * whole history.
 */
using System.Collections.Generic;

public sealed class TourHistory : PBMessage<TourHistory, TourHistory.Builder>
{
	[PBField(1)] public IList<TourResult> TourResultList => Get<IList<TourResult>>();
	public int TourResultCount => TourResultList.Count;
	public TourResult GetTourResult(int i) => TourResultList[i];
	[PBField(2)] public int Version => Get<int>();

	public sealed class Builder : PBBuilder<TourHistory, Builder>
	{
	}
}
