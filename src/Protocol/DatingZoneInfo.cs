/*
 * Groups DatingPlaceInfo entries in one list, with count and index helpers that go straight to it.
 */
using System.Collections.Generic;

public sealed class DatingZoneInfo : PBMessage<DatingZoneInfo, DatingZoneInfo.Builder>
{
	[PBField(1)] public IList<DatingPlaceInfo> PlaceList => Get<IList<DatingPlaceInfo>>();
	public int PlaceCount => PlaceList.Count;
	public DatingPlaceInfo GetPlace(int i) => PlaceList[i];

	public sealed class Builder : PBBuilder<DatingZoneInfo, Builder>
	{
	}
}
