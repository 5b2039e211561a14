/*
 * Holds a list of MyWRank entries in field 1, read by count and by index; the builder adds no
 * setters.
 */
using System.Collections.Generic;

public sealed class MyWRaceRec : PBMessage<MyWRaceRec, MyWRaceRec.Builder>
{
	[PBField(1)] public IList<MyWRank> MyRankList => Get<IList<MyWRank>>();
	public int MyRankCount => MyRankList.Count;
	public MyWRank GetMyRank(int i) => MyRankList[i];

	public sealed class Builder : PBBuilder<MyWRaceRec, Builder>
	{
	}
}
